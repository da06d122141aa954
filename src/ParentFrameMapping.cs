/*
 * Declares three mapping choices, Frame, ECU and Configuration, with the implicit values 0, 1 and
 * 2.
 */
namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal enum ParentFrameMapping
    {
        Frame,
        ECU,
        Configuration
    }
}
