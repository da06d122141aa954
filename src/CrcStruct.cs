/*
 * Finds the HIL frames in a configuration that carry a TX or RX CRC algorithm. It exposes them as
 * attribute rows, together with the configured CRC algorithm list and the header and include
 * paths. The constructor does all the work: it walks the configuration's HIL_FRAME elements once
 * to fill the four index lists, then checks the CRC paths on disk and reports problems through the
 * sendMessage callback. A frame is identified by its 1-based position in the shared frame list, so
 * that list must already be filled when this object is built.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using System.IO;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator {
	class CrcStruct : IWritable {
		private SLDataGeneratorSettings settings;
		private IDataStructure configDataStructure;
		private IList<IWritable> frameList;
		private List<int> txFrames;
		private List<int> rxFrames;
		private List<int> txFramesAlgorithm;
		private List<int> rxFramesAlgorithm;

		public CrcStruct(SLDataGeneratorSettings settings, IDataStructure configDS, IList<IWritable> frameList, SendMessage sendMessage) {
			this.settings = settings;
			this.configDataStructure = configDS;
			this.frameList = frameList;
			CreateFrameIndexLists(out txFrames, out rxFrames, out txFramesAlgorithm, out rxFramesAlgorithm);
			SendWarningsIfNecessary(settings, sendMessage);
		}

		public IList<IAttributeRow> GetAttributeRows() {
			IList<IAttributeRow> rows = new List<IAttributeRow>();
			rows.Add(AttributeRowFactory.CreateAttributeRow("tx", txFrames.ToArray(), RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("txIndex", txFramesAlgorithm.ToArray(), RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("rx", rxFrames.ToArray(), RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("rxIndex", rxFramesAlgorithm.ToArray(), RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("typeList", ConvertToArray(settings.CrcAlgorithms.Values), RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("indexList", ConvertToArray(settings.CrcAlgorithms.Keys), RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("crcHeaderPath", settings.CrcHeaderPath, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("enableIncludePath", !String.IsNullOrEmpty(settings.IncludePath), RowType.Number));
			rows.Add(AttributeRowFactory.CreateAttributeRow("includePath", settings.IncludePath, RowType.String));
			return rows;
		}

		private void CreateFrameIndexLists(out List<int> txFrames, out List<int> rxFrames, out List<int> txFramesAlgorithm, out List<int> rxFramesAlgorithm) {
			// Keeping the frame index as the sorted key keeps the rows in step. The tx/rx lists
			// and their algorithm lists are copied from these Keys and Values below, so they stay
			// paired by position, in ascending index order.
			SortedDictionary<int, int> frameIndex2TxAlgorithm = new SortedDictionary<int, int>();
			SortedDictionary<int, int> frameIndex2RxAlgorithm = new SortedDictionary<int, int>();
			foreach(IElement hilFrame in GetNotNullList(configDataStructure.GetElements(EElementType.HIL_FRAME))) {
				// A frame is recorded only if it has an algorithm id and some task sends (or
				// receives) it. The id must be a boxed int for the cast to succeed.
				if(hilFrame.GetParameter("TXCRCAlgorithmId").Value != null && IsConnectedWithTask(hilFrame, true)) {
					// Add throws an ArgumentException if two frames yield the same index. This
					// happens, for example, when two frames are both missing from the frame list
					// and so both get 0.
					frameIndex2TxAlgorithm.Add(GetFrameListIndex(hilFrame), (int)hilFrame.GetParameter("TXCRCAlgorithmId").Value);
				}
				if(hilFrame.GetParameter("RXCRCAlgorithmId").Value != null && IsConnectedWithTask(hilFrame, false)) {
					frameIndex2RxAlgorithm.Add(GetFrameListIndex(hilFrame), (int)hilFrame.GetParameter("RXCRCAlgorithmId").Value);
				}
			}
			txFrames = new List<int>(frameIndex2TxAlgorithm.Keys);
			rxFrames = new List<int>(frameIndex2RxAlgorithm.Keys);
			txFramesAlgorithm = new List<int>(frameIndex2TxAlgorithm.Values);
			rxFramesAlgorithm = new List<int>(frameIndex2RxAlgorithm.Values);
		}

		private int GetFrameListIndex(IElement hilFrame) {
			// IndexOf gives -1 for a frame with no equal entry in the list, so the result is then
			// 0. Otherwise the result is 1-based: the third entry gives 3.
			return frameList.IndexOf(new FrameStruct(hilFrame)) + 1;
		}

		private bool IsConnectedWithTask(IElement hilFrame, bool isSended) {
			EElementType parentType = isSended ? EElementType.HIL_TX_FRAME : EElementType.HIL_RX_FRAME;
			// The frame counts as connected when any of its TX (or RX) frame parents has at least
			// one TASK parent.
			foreach(IElement sendReceiveObject in GetNotNullList(hilFrame.GetParents(parentType))) {
				if(GetNotNullList(sendReceiveObject.GetParents(EElementType.TASK)).Count > 0) {
					return true;
				}
			}
			return false;
		}

		private static IList<T> GetNotNullList<T>(IList<T> list) {
			if(list == null)
				return new List<T>();
			else
				return list;
		}

		private static T[] ConvertToArray<T>(IEnumerable<T> enumeration) {
			var list = new List<T>(enumeration);
			return list.ToArray();
		}

		private void SendWarningsIfNecessary(SLDataGeneratorSettings settings, SendMessage sendMessage) {
			// The paths are checked only when at least one CRC algorithm is configured. Failures
			// are reported as errors, but construction still completes.
			if(settings.CrcAlgorithms.Count > 0) {
				if(!File.Exists(GetAbsolutePath(settings, settings.CrcHeaderPath)))
					sendMessage(MessageIDList.SLDATAGENERATOR_INVALID_CRC_HEADER_PATH, MessagePriority.Error, this, settings.CrcHeaderPath);
				if(!Directory.Exists(GetAbsolutePath(settings, settings.IncludePath)))
					sendMessage(MessageIDList.SLDATAGENERATOR_INVALID_CRC_INCLUDE_PATH, MessagePriority.Error, this, settings.IncludePath);
			}
		}

		private static String GetAbsolutePath(SLDataGeneratorSettings settings, String path) {
			// Relative paths are resolved against the settings' AbsolutePath; rooted paths are
			// returned unchanged.
			if(Path.IsPathRooted(path))
				return path;
			else
				return Path.Combine(settings.AbsolutePath, path);
		}
	}
}
