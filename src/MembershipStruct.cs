/*
 * Describes one membership group as attribute rows: a number, plus the ECUs and HIL controllers
 * that belong to it. The ecu and controller entries are nested name rows. Instances sort by
 * membership number.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using System.Globalization;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator {
	class MembershipStruct : IWritable, IComparable<MembershipStruct>, IComparable {
		private int membership;
		private IList<IElement> ecus;
		private IList<IElement> hilControllers;

        public MembershipStruct(int membership, IList<IElement> ecus, IList<IElement> hilControllers) {
			// Both lists must be non-null and must hold at least one element. An empty list throws
			// IndexOutOfRangeException.
			if(ecus == null)
				throw new ArgumentNullException("hilPorts");
			if(ecus.Count == 0)
				throw new IndexOutOfRangeException();
			if(hilControllers == null)
				throw new ArgumentNullException("hilPorts");
			if(hilControllers.Count == 0)
				throw new IndexOutOfRangeException();
			this.ecus = ecus;
			this.hilControllers = hilControllers;
			this.membership = membership;
		}

		#region IWritable Members
		public IList<IAttributeRow> GetAttributeRows() {
			IList<IAttributeRow> rows = new List<IAttributeRow>();
			rows.Add(AttributeRowFactory.CreateAttributeRow("id", Membership, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("ecu", Ecus, RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("controller", Controllers, RowType.Array));
			return rows;
		}
		#endregion

		private String Membership {
			get {
				// The value -1 marks the RX pool. Any other number is written with invariant
				// digits, so 12 becomes "12".
				if(membership == -1)
					return "RX Pool";
				else
					return membership.ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		private IList<IWritable> Ecus {
			get {
				// A new list of name-only wrappers is built on each read, so each row holds just
				// the elements' short names.
				IList<IWritable> list = new List<IWritable>();
				foreach(IElement element in ecus) {
					list.Add(new NamedElementStruct(element));
				}
				return list;
			}
		}

		private IList<IWritable> Controllers {
			get {
				IList<IWritable> list = new List<IWritable>();
                foreach(IElement element in hilControllers) {
					list.Add(new NamedElementStruct(element));
				}
				return list;
			}
		}

        public int CompareTo(MembershipStruct other) {
			// Sorts ascending by number, so the RX pool (-1) comes ahead of group 0. Comparing -1
			// with 2 gives -3.
			return membership - other.membership;
        }

		public int CompareTo(Object obj) {
			MembershipStruct other = obj as MembershipStruct;
			if(other != null)
				return CompareTo(other);
			else
				return -1;
		}
	}
}
