/*
 * Refers to a configuration frame by its 1-based position in the shared frame list and writes that
 * position as a single frameRef number row. Frames sort by FrameID, then by FrameBC.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator {
	class RawFrameStruct : IWritable, IComparable<RawFrameStruct>, IComparable {
		private FrameStruct frameStructRef;
		private int frameRef;

		public RawFrameStruct(IElement ConfigFrame, IList<IWritable> FrameList) {
			frameStructRef = new FrameStruct(ConfigFrame);
			// A frame with no equal entry in FrameList gets 0, because IndexOf returns -1.
			frameRef = FrameList.IndexOf(frameStructRef) + 1;
		}

		#region IWritable Members
		public IList<IAttributeRow> GetAttributeRows() {
			IList<IAttributeRow> rows = new List<IAttributeRow>();
			rows.Add(AttributeRowFactory.CreateAttributeRow("frameRef", frameRef, RowType.Number));
			return rows;
		}
		#endregion

		public int CompareTo(RawFrameStruct other) {
			// For example, two frames with ID 5 tie, so FrameBC decides: 2 against 4 gives -2,
			// which places the first frame earlier.
			int compareResult = frameStructRef.FrameID - other.frameStructRef.FrameID;
			if(compareResult == 0) {
				compareResult = frameStructRef.FrameBC - other.frameStructRef.FrameBC;
			}
			return compareResult;
		}

		public int CompareTo(Object obj) {
			if(obj is RawFrameStruct)
				return CompareTo((RawFrameStruct)obj);
			else
				return -1;
		}
	}
}
