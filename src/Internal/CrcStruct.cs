/*
 * Collects, for each FlexRay channel, the frames that have a transmit or receive CRC algorithm set
 * and whose ports lead to a communication task, and turns them into parallel integer lists for
 * attribute output. The constructor builds all twelve lists once through CreateFrameIndexLists and
 * then checks the configured header file and include folder, raising warnings through the supplied
 * callback. Frames are identified by their 1-based position in the shared writable frame list,
 * found by looking up a freshly built FrameStruct in it. GetAttributeRows only reads the prepared
 * lists and the settings, so repeated calls give the same rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    internal class CrcStruct : IWritable
    {
        private SLDataGeneratorSettings settings;

        private IList<IWritable> frameList;

        /// <summary>
        /// The twelve lists form four groups: tx and rx on channel A and on channel B. Within a
        /// group, the frame, algorithm and enable lists share one order, ascending by frame index,
        /// so position i in each list describes the same frame.
        /// </summary>
        private List<int> txFramesChA;

        private List<int> rxFramesChA;

        private List<int> txFramesAlgorithmChA;

        private List<int> rxFramesAlgorithmChA;

        private List<int> txCRCCalculationEnableChA;

        private List<int> rxCRCCalculationEnableChA;

        private List<int> txFramesChB;

        private List<int> rxFramesChB;

        private List<int> txFramesAlgorithmChB;

        private List<int> rxFramesAlgorithmChB;

        private List<int> txCRCCalculationEnableChB;

        private List<int> rxCRCCalculationEnableChB;

        private IKMatrixData kMatrixData;

        private IBusCfgData busCfgData;

        private BDASAccessors accessorObj;

        public CrcStruct(IKMatrixData lkMatrixData, SLDataGeneratorSettings settings, IBusCfgData lbusCfgData, IList<IWritable> frameList, SendMessage sendMessage, BDASAccessors accessorObj) : base()
        {
            this.settings = settings;
            this.frameList = frameList;
            this.kMatrixData = lkMatrixData;
            this.busCfgData = lbusCfgData;
            this.accessorObj = accessorObj;
            // This must run after frameList and accessorObj are assigned, because the index lookup
            // and the task check read them.
            this.CreateFrameIndexLists(lbusCfgData, out this.txFramesChA, out this.rxFramesChA, out this.txCRCCalculationEnableChA, out this.rxCRCCalculationEnableChA, out this.txFramesAlgorithmChA, out this.rxFramesAlgorithmChA, out this.txFramesChB, out this.rxFramesChB, out this.txCRCCalculationEnableChB, out this.rxCRCCalculationEnableChB, out this.txFramesAlgorithmChB, out this.rxFramesAlgorithmChB);
            // The warnings depend only on the settings, so each instance reports them once, during
            // construction.
            this.SendWarningsIfNecessary(settings, sendMessage);
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attrList = new List<IAttributeRow>();
            attrList.Add(AttributeRowFactory.CreateAttributeRow("tx", this.txFramesChA.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("txIndex", this.txFramesAlgorithmChA.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("txCRCCalculationEnable", this.txCRCCalculationEnableChA.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rx", this.rxFramesChA.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rxIndex", this.rxFramesAlgorithmChA.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rxCRCCalculationEnable", this.rxCRCCalculationEnableChA.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("txChB", this.txFramesChB.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("txIndexChB", this.txFramesAlgorithmChB.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("txCRCCalculationEnableChB", this.txCRCCalculationEnableChB.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rxChB", this.rxFramesChB.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rxIndexChB", this.rxFramesAlgorithmChB.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rxCRCCalculationEnableChB", this.rxCRCCalculationEnableChB.ToArray(), RowType.Array));
            // typeList and indexList come from the Values and Keys of the same dictionary, so
            // position i pairs an algorithm entry with its id.
            attrList.Add(AttributeRowFactory.CreateAttributeRow("typeList", ConvertToArray(this.settings.CrcAlgorithms.Values), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("indexList", ConvertToArray(this.settings.CrcAlgorithms.Keys), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("crcHeaderPath", this.settings.CrcHeaderPath, RowType.String));
            // Non-empty IncludePath gives true and null or "" gives false, passed as a Number row.
            attrList.Add(AttributeRowFactory.CreateAttributeRow("enableIncludePath", !string.IsNullOrEmpty(this.settings.IncludePath), RowType.Number));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("includePath", this.settings.IncludePath, RowType.String));
            return attrList;
        }

        private void CreateFrameIndexLists(IBusCfgData lbusCfgData, out List<int> txFramesChA, out List<int> rxFramesChA, out List<int> txCRCCalculationEnableChA, out List<int> rxCRCCalculationEnableChA, out List<int> txFramesAlgorithmChA, out List<int> rxFramesAlgorithmChA, out List<int> txFramesChB, out List<int> rxFramesChB, out List<int> txCRCCalculationEnableChB, out List<int> rxCRCCalculationEnableChB, out List<int> txFramesAlgorithmChB, out List<int> rxFramesAlgorithmChB)
        {
            // SortedDictionary keeps keys ascending and enumerates Values in key order, so every
            // list derived below shares that order. Each value is {algorithmId,
            // calculationEnable}.
            SortedDictionary<int, int[]> txCrcDataByFrameIndexChA = new SortedDictionary<int, int[]>();
            SortedDictionary<int, int[]> txCrcDataByFrameIndexChB = new SortedDictionary<int, int[]>();
            SortedDictionary<int, int[]> rxCrcDataByFrameIndexChA = new SortedDictionary<int, int[]>();
            SortedDictionary<int, int[]> rxCrcDataByFrameIndexChB = new SortedDictionary<int, int[]>();
            foreach (TorneTec.Hbc.Data.IObjectBase frame in GetNotNullList(lbusCfgData.Entities.Frame.TopNodes))
            {
                int? crcAlgoId = this.accessorObj.BusCfgFrameIfc.Data.TXCRCAlgorithmId.GetValue(frame);
                // A transmit entry needs both a TX algorithm id and an out port connected to a
                // communication task. A frame can qualify for tx, for rx, or for both.
                if ((crcAlgoId != null) && IsConnectedWithTask(frame, true))
                {
                    int crcAlgorithmId = this.accessorObj.BusCfgFrameIfc.Data.TXCRCAlgorithmId.GetValue(frame).Value;
                    // A missing enable value counts as false, giving 0, and true gives 1.
                    int crcCalculationEnable = Convert.ToInt32(this.accessorObj.BusCfgFrameIfc.Data.TXCRCCalculationEnabled.GetValue(frame) ?? false);
                    // Any channel name other than "A" routes the frame to the channel B
                    // dictionaries.
                    if (CommonDMChecker.GetFlexRayChannelNameOf(frame) == "A")
                    {
                        // Add throws ArgumentException if another frame already produced the same
                        // index on this channel, for example two frames both absent from frameList
                        // and both yielding 0.
                        txCrcDataByFrameIndexChA.Add(GetFrameListIndex(lbusCfgData, kMatrixData, frame), new int[2] { crcAlgorithmId, crcCalculationEnable });
                    }
                    else
                    {
                        txCrcDataByFrameIndexChB.Add(GetFrameListIndex(lbusCfgData, kMatrixData, frame), new int[2] { crcAlgorithmId, crcCalculationEnable });
                    }
                }

                int? rxCrcAlgoId = this.accessorObj.BusCfgFrameIfc.Data.RXCRCAlgorithmId.GetValue(frame);
                // The receive side mirrors the transmit side but reads the RX attributes and
                // checks in ports instead of out ports.
                if ((rxCrcAlgoId != null) && IsConnectedWithTask(frame, false))
                {
                    int rxCrcAlgorithmId = this.accessorObj.BusCfgFrameIfc.Data.RXCRCAlgorithmId.GetValue(frame).Value;
                    int rxCrcCalculationEnable =
                        Convert.ToInt32(this.accessorObj.BusCfgFrameIfc.Data.RXCRCCalculationEnabled.GetValue(frame) ?? false);
                    if (CommonDMChecker.GetFlexRayChannelNameOf(frame) == "A")
                    {
                        rxCrcDataByFrameIndexChA.Add(GetFrameListIndex(lbusCfgData, kMatrixData, frame), new int[2] { rxCrcAlgorithmId, rxCrcCalculationEnable });
                    }
                    else
                    {
                        rxCrcDataByFrameIndexChB.Add(GetFrameListIndex(lbusCfgData, kMatrixData, frame), new int[2] { rxCrcAlgorithmId, rxCrcCalculationEnable });
                    }
                }
            }

            txFramesChA = new List<int>(txCrcDataByFrameIndexChA.Keys);
            txFramesChB = new List<int>(txCrcDataByFrameIndexChB.Keys);
            rxFramesChA = new List<int>(rxCrcDataByFrameIndexChA.Keys);
            rxFramesChB = new List<int>(rxCrcDataByFrameIndexChB.Keys);
            // Position 0 of each value array is the algorithm id and position 1 is the enable
            // flag. Because every array has two entries, all three lists in a group have as many
            // items as the keys.
            txFramesAlgorithmChA = new List<int>(GetIntAtPosition(0, txCrcDataByFrameIndexChA.Values));
            txFramesAlgorithmChB = new List<int>(GetIntAtPosition(0, txCrcDataByFrameIndexChB.Values));
            rxFramesAlgorithmChA = new List<int>(GetIntAtPosition(0, rxCrcDataByFrameIndexChA.Values));
            rxFramesAlgorithmChB = new List<int>(GetIntAtPosition(0, rxCrcDataByFrameIndexChB.Values));
            txCRCCalculationEnableChA = new List<int>(GetIntAtPosition(1, txCrcDataByFrameIndexChA.Values));
            txCRCCalculationEnableChB = new List<int>(GetIntAtPosition(1, txCrcDataByFrameIndexChB.Values));
            rxCRCCalculationEnableChA = new List<int>(GetIntAtPosition(1, rxCrcDataByFrameIndexChA.Values));
            rxCRCCalculationEnableChB = new List<int>(GetIntAtPosition(1, rxCrcDataByFrameIndexChB.Values));
        }

        private int GetFrameListIndex(IBusCfgData lbusCfgData, IKMatrixData lkMatrixData, TorneTec.Hbc.Data.IObjectBase hilFrame)
        {
            // A match is found only if frameList treats the new FrameStruct as equal to the stored
            // one. Adding 1 makes the index 1-based, so a frame that is not found gives -1 + 1 =
            // 0.
            return this.frameList.IndexOf(new FrameStruct(lbusCfgData, lkMatrixData, hilFrame, this.accessorObj)) + 1;
        }

        /// <summary>
        /// Returns true at the first port (out ports when isSended, otherwise in ports) that has at
        /// least one communication task child. No ports, or no tasks on any port, gives false.
        /// </summary>
        private bool IsConnectedWithTask(TorneTec.Hbc.Data.IObjectBase hilFrame, bool isSended)
        {
            IEnumerable<TorneTec.Hbc.Data.IObjectBase> ports;
            if (isSended)
            {
                ports = this.accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgOutPort.Children(hilFrame);
            }
            else
            {
                ports = this.accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgInPort.Children(hilFrame);
            }

            foreach (TorneTec.Hbc.Data.IObjectBase port in GetNotNullList(ports))
            {
                if (GetNotNullList(this.accessorObj.BusCfgAbstractPortIfc.Relations.IsChildOfBusCfgCommunicationTask.Children(port)).Count() > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null relation results become an empty list, so the foreach and Count() calls that use
        /// this never see null.
        /// </summary>
        private static IEnumerable<T> GetNotNullList<T>(IEnumerable<T> list)
        {
            if (list == null)
            {
                return new List<T>();
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// Materialises the dictionary key or value collection into a plain array for the Array
        /// row.
        /// </summary>
        private static T[] ConvertToArray<T>(IEnumerable<T> enumeration)
        {
            return new List<T>(enumeration).ToArray();
        }

        private void SendWarningsIfNecessary(SLDataGeneratorSettings genSettings, SendMessage sendMessage)
        {
            // Checks run only when at least one CRC algorithm is configured, so a setup without
            // CRC never gets these warnings.
            if (genSettings.CrcAlgorithms.Count > 0)
            {
                if (!System.IO.File.Exists(GetAbsolutePath(genSettings, genSettings.CrcHeaderPath)))
                {
                    // The message carries the path as configured, not the resolved absolute path.
                    // Only a warning is sent, and construction continues.
                    sendMessage(MessageIDList.Msg_1200_FileNotFound, MessagePriority.Warning, this, new object[] { genSettings.CrcHeaderPath });
                }

                if (!System.IO.Directory.Exists(GetAbsolutePath(genSettings, genSettings.IncludePath)))
                {
                    // The include folder is checked with Directory.Exists, so an existing file at
                    // that path still triggers the warning.
                    sendMessage(MessageIDList.Msg_1201_IncludePathFolderNotFound, MessagePriority.Warning, this, new object[] { genSettings.IncludePath });
                }
            }
        }

        /// <summary>
        /// Rooted paths are returned unchanged, and relative ones are joined to
        /// settings.AbsolutePath, e.g. "inc" with AbsolutePath "C:\proj" gives "C:\proj\inc".
        /// </summary>
        private static string GetAbsolutePath(SLDataGeneratorSettings settings, string path)
        {
            if (System.IO.Path.IsPathRooted(path))
            {
                return path;
            }
            else
            {
                return System.IO.Path.Combine(settings.AbsolutePath, path);
            }
        }

        /// <summary>
        /// Arrays too short to hold pos are skipped, so the output can be shorter than input. Here
        /// every array has two entries, so nothing is dropped.
        /// </summary>
        private static IList<int> GetIntAtPosition(int pos, ICollection<int[]> input)
        {
            IList<int> outputData = new List<int>();
            foreach (int[] data in input)
            {
                if (data.Length > pos)
                {
                    outputData.Add(data[pos]);
                }
            }

            return outputData;
        }
    }
}
