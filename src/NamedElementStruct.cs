/*
 * Wraps an element's short name as a single "name" row and orders such wrappers by that name.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator {
	class NamedElementStruct : IWritable, IComparable<NamedElementStruct>, IComparable {
		String name;

		public NamedElementStruct(IElement element) {
			// Only the short name is captured here. Later changes to the element do not show up in
			// this object.
			name = element.ShortName;
		}

		public IList<IAttributeRow> GetAttributeRows() {
			IList<IAttributeRow> rows = new List<IAttributeRow>();
			rows.Add(AttributeRowFactory.CreateAttributeRow("name", name, RowType.String));
			return rows;
		}

		public int CompareTo(NamedElementStruct other) {
			// Uses String.CompareTo, which compares using the current culture.
			return name.CompareTo(other.name);
		}

		/// <summary>
		/// Anything that is not a NamedElementStruct, null included, sorts after this instance.
		/// </summary>
		public int CompareTo(Object obj) {
			NamedElementStruct other = obj as NamedElementStruct;
			if(other != null)
				return CompareTo(other);
			else
				return -1;
		}
	}
}
