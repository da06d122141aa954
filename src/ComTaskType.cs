/*
 * Declares two task kinds, Entry and Exit, which take the implicit values 0 and 1.
 */
namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal enum ComTaskType
    {
        Entry,
        Exit
    }
}
