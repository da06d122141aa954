namespace torneTec.FlexRayMM.SLDataGenerator.Interfaces
{
    /// <summary>
    /// Defines the common interface of all additional attributes.
    /// </summary>
    /// <since version="1.9.0.0"/>
    public interface IAttributeRow
    {
        /// <summary>
        /// Gets the name of the attribute.
        /// </summary>
        /// <since version="0.8.4.0"/>
        string Name { get; }

        /// <summary>
        /// Gets the value of the attribute.
        /// </summary>
        /// <since version="0.8.4.0"/>
        object Value { get; }

        /// <summary>
        /// Gets the title of the attribute.
        /// </summary>
        /// <since version="0.8.4.0"/>
        string Title { get; }

        /// <summary>
        /// Gets the comment of the attribute.
        /// </summary>
        /// <since version="0.8.4.0"/>
        string Comment { get; }
    }
}
