/*
 * Tags each attribute row given to AttributeRowFactory as a string, number, array or writable
 * value.
 */
namespace torneTec.FlexRayMM.SLDataGenerator
{
    public enum RowType
    {
        String,
        Number,
        Array,
        Writable
    }
}
