using System.Collections.Generic;

namespace torneTec.FlexRayMM.SLDataGenerator.Interfaces
{
    /// <summary>
    /// Provides the attribute rows of an attribute structure.
    /// </summary>
    /// <since version="0.8.4.0"/>
    public interface IWritable
    {
        /// <summary>
        /// Returns all attribute rows to this attribute structure.
        /// </summary>
        /// <returns>A list containing all attributes.</returns>
        /// <since version="1.9.0.0"/>
        IList<IAttributeRow> GetAttributeRows();
    }
}
