/*
 * Holds the short name of one configuration element and writes it as a single "name" attribute
 * row. Instances sort by that name.
 */
namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    using System;
    using System.Collections.Generic;
    using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
    using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
    using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
    using TorneTec.Hbc.Data;
    
    internal class NamedElementStruct : IWritable,  IComparable<NamedElementStruct>, IComparable
    {
        private string name;
        public NamedElementStruct(IObjectBase element, BDASAccessors accessorObj)
        {
            // The name is read once here; after construction it changes only through the Name
            // setter.
            this.name = accessorObj.BusCfgShortNameAccessor.GetValue(element);
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributes = new List<IAttributeRow>();

            attributes.Add(AttributeRowFactory.CreateAttributeRow("name", this.name, RowType.String));
            return attributes;
        }

        public int CompareTo(NamedElementStruct other)
        {
            // This is a culture-sensitive string comparison, so the order can depend on the
            // current culture. Assigning Name later changes where an instance sorts.
            return this.name.CompareTo(other.name);
        }

        public int CompareTo(object obj)
        {
            NamedElementStruct other = obj as NamedElementStruct;
            if (other != null)
            {
                return this.CompareTo(other);
            }

            // Null or any other type gives -1, placing this instance first.
            return -1;
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }
    }
}
