/*
 * Describes one frame as seen by one ECU and application task, in one direction and one monitoring
 * mode, and writes it out as attribute rows. The constructor wraps the configuration frame in a
 * FrameStruct and finds its 1-based position in the supplied frame list. It picks a channel, then
 * walks the frame's signal instances and keeps those whose ports match the task, the monitoring
 * flag and the ECU and which also appear in the signal list. For each kept signal it records its
 * reference, its configuration, its parent frames and their switch codes, with the parent frames
 * chosen by the requested mapping. GetAttributeRows emits these lists, and CompareTo orders
 * instances by frame ID and then FrameBC.
 */
using System;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using BDAS = torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using System.Linq;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    internal class FrameSignalStruct : IWritable, IComparable<FrameSignalStruct>, IComparable
    {
        /// <summary>
        /// Wrapped frame; it supplies the ID and FrameBC used for ordering, the default switch
        /// codes and the raw data byte limits.
        /// </summary>
        private FrameStruct frameStructRef;
        /// <summary>
        /// 1-based position of the frame in FrameList; it is 0 when the frame is not found, because
        /// IndexOf returns -1.
        /// </summary>
        private int frameRef;
        /// <summary>
        /// 1-based, distinct signal positions in SignalList, in the order they were found. Entry i
        /// lines up with entry i of signalCfg, parentFrameRef and switchCodes.
        /// </summary>
        private List<int> signalRef;
        private List<List<int>> signalCfg;
        private List<int> pduCfg;
        private int pduMergeRef;
        private int pduMergeRawRef;
        private string channelID;
        private bool isReceivingFrame;
        /// <summary>
        /// One ascending list of 1-based parent frame references per kept signal.
        /// </summary>
        private List<List<int>> parentFrameRef;
        /// <summary>
        /// Per signal, one switch code list for each parent frame, in the same order as that
        /// signal's parentFrameRef list.
        /// </summary>
        private List<List<List<int>>> switchCodes;
        private BDASAccessors accessorObj;
        private BDAS.IKMatrixData kMatrixData;


        /// <summary>
        /// Recomputed from the K-matrix data and the configuration frame on every read; the value
        /// is not cached.
        /// </summary>
        public int[] DefaultSwitchCodes
        {
            get
            {
                return CommonHelper.GetDefaultSwitchCodes(kMatrixData, frameStructRef.ConfigFrame, accessorObj);
            }
        }

        /// <summary>
        /// Starts at -1 and keeps that value unless it is assigned through this setter.
        /// </summary>
        public int PDUMergeRef
        {
            get { return pduMergeRef; }
            set { pduMergeRef = value; }
        }

        public int PDUMergeRawRef
        {
            get { return pduMergeRawRef; }
            set { pduMergeRawRef = value; }
        }

        /// <summary>
        /// Fixed in the constructor. It is "AB" only for a transmitting, non-monitoring frame in
        /// common buffer mode; otherwise it is the frame's own FlexRay channel name.
        /// </summary>
        public string ChannelID
        {
            get { return channelID; }
        }

        public bool IsReceivingFrame
        {
            get { return isReceivingFrame; }
            set { isReceivingFrame = value; }
        }

        public int FrameRef
        {
            get { return frameRef; }
        }

        /// <summary>
        /// Receiving picks the in ports or the out ports at every step. The position of a signal in
        /// SignalList decides whether it is kept, and Mapping decides how its parent frames are
        /// collected.
        /// </summary>
        public FrameSignalStruct(BDAS.IBusCfgData lbusCfgData,
            BDAS.IKMatrixData lkMatrixData, IObjectBase ConfigFrame, IObjectBase ECU,
            IObjectBase ApplTask, bool Receiving, bool monitoring, ParentFrameMapping mapping, IList<IWritable> FrameList,
            IList<IWritable> SignalList, SLDataGeneratorSettings settings, BDASAccessors p_accessorObj)
        {
            accessorObj = p_accessorObj;

            // -1 marks that no merge reference has been given, and GetAttributeRows writes it out
            // unchanged.
            pduMergeRef = -1;
            pduMergeRawRef = -1;

            frameStructRef = new FrameStruct(lbusCfgData, lkMatrixData, ConfigFrame, accessorObj);
            // IndexOf looks for an element equal to this newly built FrameStruct, so the match
            // depends on how FrameStruct defines equality.
            frameRef = FrameList.IndexOf(frameStructRef) + 1;
            signalRef = new List<int>();
            isReceivingFrame = Receiving;
            kMatrixData = lkMatrixData;
            if (torneTec.FlexRayMM.AbstractGenerator.CommonHelpers.CommonDMChecker.GetCommonBufferModeFrom(ConfigFrame)
                 && !monitoring && !Receiving)
            {
                channelID = "AB";
            }
            else
            {
                channelID = torneTec.FlexRayMM.AbstractGenerator.CommonHelpers.CommonDMChecker.GetFlexRayChannelNameOf(ConfigFrame);
            }
            signalCfg = new List<List<int>>();
            // The PDU flags are taken for the sending side exactly when the frame is not
            // receiving.
            pduCfg = GetPDUConfig(frameStructRef, !Receiving);
            parentFrameRef = new List<List<int>>();
            switchCodes = new List<List<List<int>>>();

            // Each signal instance in the frame is checked through each of its ports for the
            // chosen direction.
            foreach (IObjectBase item in accessorObj.BusCfgFrameIfc.Relations.IsParentOfBusCfgSignalInstance.Children(ConfigFrame))
            {
                IEnumerable<IObjectBase> portList = null;

                if (Receiving)
                {
                    portList = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgInPort.Children(item);
                }
                else
                {
                    portList = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgOutPort.Children(item);
                }

                if (portList != null)
                {
                    foreach (IObjectBase port in portList)
                    {
                        // The task, monitoring and ECU filters must all pass before a SignalStruct
                        // is built for the port.
                        if (IsApplicationTaskPortConnectionCorrect(ApplTask, port, p_accessorObj))
                        {
                            if (accessorObj.BusCfgAbstractPortIfc.Data.IsMonitored.GetValue(port).Value == monitoring)
                            {
                                if (accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(port).First() == ECU)
                                {
                                    SignalStruct signalStruct = new SignalStruct(item, port, settings, accessorObj);
                                    // A signal that is not in SignalList is skipped entirely. A
                                    // found index is shifted by one to make it 1-based.
                                    int signalRefCandidate = SignalList.IndexOf(signalStruct);
                                    if (signalRefCandidate > -1)
                                    {
                                        signalRefCandidate += 1;

                                        // A signal reached through several matching ports is
                                        // recorded once. This keeps the four per-signal lists the
                                        // same length.
                                        if (!signalRef.Contains(signalRefCandidate))
                                        {
                                            List<List<int>> currentSwitchCodes = new List<List<int>>();
                                            signalRef.Add(signalRefCandidate);
                                            signalCfg.Add(signalStruct.SignalConfiguration);
                                            // A signal with a name extension is always mapped to
                                            // its own frame, whatever mapping was requested.
                                            parentFrameRef.Add(GetParentFrameRefList(lbusCfgData, lkMatrixData,
                                                                                        item, Receiving,
                                                                                        signalStruct.NameExtension.Length == 0 ?
                                                                                            mapping :
                                                                                            ParentFrameMapping.Frame,
                                                                                        FrameList, ECU, out currentSwitchCodes, p_accessorObj));
                                            // The switch codes come from the out parameter of the
                                            // call above, so they line up with the parent frame
                                            // list just added.
                                            switchCodes.Add(currentSwitchCodes);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the port to its first communication task and then to that task's first
        /// application task, and matches when that is ApplTask. A port with no communication task,
        /// or a task with no application task, matches only a null ApplTask.
        /// </summary>
        private static bool IsApplicationTaskPortConnectionCorrect(IObjectBase ApplTask, IObjectBase Port, BDASAccessors accessorObj)
        {
            IEnumerable<IObjectBase> commTaskList = accessorObj.BusCfgAbstractPortIfc.Relations.IsChildOfBusCfgCommunicationTask.Children(Port);
            if (commTaskList != null &&
                commTaskList.Count() > 0)
            {
                IEnumerable<IObjectBase> applTaskList = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsChildOfBusCfgApplicationTask.Children(commTaskList.First());
                if (applTaskList != null &&
                    applTaskList.Count() > 0)
                {
                    return ApplTask == applTaskList.First();
                }
            }
            return ApplTask == null;
        }

        /// <summary>
        /// Collects the switch code of every instance of the signal that sits in ConfigFrame, drops
        /// duplicates and sorts them. For example, codes 3, -1 and 3 give [-1, 3].
        /// </summary>
        private static List<int> GetSwitchCodes(IObjectBase ConfigSignal, IObjectBase ConfigFrame, BDASAccessors accessorObj)
        {
            List<int> selectedSwitchCodes = new List<int>();
            foreach (IObjectBase signalInstance in accessorObj.BusCfgSignalIfc.Relations.IsParentOfBusCfgSignalInstance.Children(ConfigSignal))
            {
                if (accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(signalInstance).First() == ConfigFrame)
                {
                    int switchCode = GetSwitchCode(signalInstance, accessorObj);
                    if (!selectedSwitchCodes.Contains(switchCode))
                    {
                        selectedSwitchCodes.Add(switchCode);
                    }
                }
            }

            selectedSwitchCodes.Sort();

            return selectedSwitchCodes;
        }

        /// <summary>
        /// Looks at only the first sub-frame of the instance's ECU signal instance. It returns -1
        /// when there is no sub-frame, -99 when the sub-frame has no switch code, and the code
        /// itself otherwise.
        /// </summary>
        private static int GetSwitchCode(IObjectBase ConfigSigInst, BDASAccessors accessorObj)
        {
            IObjectBase ecuSignalInstance = accessorObj.BusCfgSignalInstanceIfc.Relations.ECUSignalInstanceRef.Children(ConfigSigInst).First();

            IEnumerable<IObjectBase> subFrames = accessorObj.KMatrixSignalInstanceIfc.Relations.IsChildOfKMatrixSubFrame.Children(ecuSignalInstance);

            if (subFrames != null && subFrames.Count() > 0)
            {
                int? switchCode = accessorObj.KMatrixSubFrameIfc.Data.SwitchCode.GetValue(subFrames.First());
                if (switchCode == null)
                    return -99;
                return (int)switchCode;
            }

            return -1;
        }

        /// <summary>
        /// Returns the parent frame references of one signal instance and, through the out
        /// parameter, one switch code list per reference at the same index.
        /// </summary>
        private static List<int> GetParentFrameRefList(BDAS.IBusCfgData lbusCfgData,
            BDAS.IKMatrixData lkMatrixData, IObjectBase ConfigSignalInstance, bool Receiving,
            ParentFrameMapping Mapping, IList<IWritable> FrameList,
            IObjectBase ECU, out List<List<int>> SwitchCodesPerFrame, BDASAccessors accessorObj)
        {
            List<int> parentFrameRef = new List<int>();
            SwitchCodesPerFrame = new List<List<int>>();
            // Frame mapping lists only the frame of this very instance with its single switch
            // code; that reference can be 0 if the frame is not in FrameList.
            if (Mapping == ParentFrameMapping.Frame)
            {
                IObjectBase parentFrame = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(ConfigSignalInstance).First();
                FrameStruct currentFrameStruct = new FrameStruct(lbusCfgData, lkMatrixData, parentFrame, accessorObj);
                parentFrameRef.Add(FrameList.IndexOf(currentFrameStruct) + 1);
                List<int> switchCodes = new List<int>();
                switchCodes.Add(GetSwitchCode(ConfigSignalInstance, accessorObj));
                SwitchCodesPerFrame.Add(switchCodes);
            }
            else
            {
                // Every instance of the same signal is considered, so a signal placed in several
                // frames yields several parent frames.
                IObjectBase signal = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgSignal.Children(ConfigSignalInstance).First();
                foreach (IObjectBase instance in accessorObj.BusCfgSignalIfc.Relations.IsParentOfBusCfgSignalInstance.Children(signal))
                {
                    // Configuration mapping takes the frames of every instance, ECU mapping only
                    // those of instances in this ECU.
                    if ((Mapping == ParentFrameMapping.ECU &&
                             IsSignalInstanceInECU(instance, ECU, Receiving, accessorObj)) ||
                        (Mapping == ParentFrameMapping.Configuration))
                    {
                        IObjectBase parentFrame = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(instance).First();
                        // A parent frame counts only if it has at least one port in the same
                        // direction as this frame.
                        if (IsFrameWithDirectionInConfiguration(Receiving, parentFrame, accessorObj))
                        {
                            int nextParentFrameRef = FrameList.IndexOf(new FrameStruct(lbusCfgData, lkMatrixData, parentFrame, accessorObj)) + 1;
                            // Frames missing from FrameList, which give a reference of 0, are
                            // dropped, and so are repeats.
                            if (nextParentFrameRef > 0 &&
                                !parentFrameRef.Contains(nextParentFrameRef))
                            {
                                // The returned position is used for the switch codes too, so both
                                // lists stay aligned. For example, adding 3 to [2, 5] returns 1,
                                // which gives [2, 3, 5] with the codes inserted at index 1.
                                int insertIndex = InsertSorted(parentFrameRef, nextParentFrameRef);
                                SwitchCodesPerFrame.Insert(insertIndex, GetSwitchCodes(signal, parentFrame, accessorObj));
                            }
                        }
                    }
                }
            }
            return parentFrameRef;
        }

        /// <summary>
        /// Inserts item before the first larger element, or appends it if none is larger, and
        /// returns where it went. A value equal to an existing one goes after it; for [1, 4],
        /// inserting 4 appends it at index 2.
        /// </summary>
        private static int InsertSorted(IList<int> list, int item)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] > item)
                {
                    list.Insert(i, item);
                    return i;
                }
            }
            list.Add(item);
            return list.Count - 1;
        }

        /// <summary>
        /// True when the frame has at least one in port (receiving) or out port (transmitting).
        /// </summary>
        private static bool IsFrameWithDirectionInConfiguration(bool Receiving, IObjectBase ConfigFrame, BDASAccessors accessorObj)
        {
            IEnumerable<IObjectBase> ports = null;
            if (Receiving)
            {
                ports = accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgInPort.Children(ConfigFrame);
            }
            else
            {
                ports = accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgOutPort.Children(ConfigFrame);
            }
            if (ports != null &&
                ports.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True as soon as one port of the instance in the chosen direction belongs to ECU. It is
        /// false when there are no such ports.
        /// </summary>
        private static bool IsSignalInstanceInECU(IObjectBase ConfigSigInst, IObjectBase ECU, bool Receiving, BDASAccessors accessorObj)
        {
            IEnumerable<IObjectBase> portList = null;
            if (Receiving)
            {
                portList = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgInPort.Children(ConfigSigInst);
            }
            else
            {
                portList = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgOutPort.Children(ConfigSigInst);
            }
            if (portList != null)
            {
                foreach (IObjectBase port in portList)
                {
                    if (accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(port).First() == ECU)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds thirteen 0/1 flags in a fixed order, which is the order written to the pduCfg
        /// row. HasUpdateBitAccess is the only flag that does not depend on the direction.
        /// </summary>
        internal static List<int> GetPDUConfig(FrameStruct frameStruct, bool isSended)
        {
            List<int> pdu = new List<int>();
            pdu.Add(Convert.ToInt32(frameStruct.HasRawDataAccess(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasPayloadLengthAccess(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasCRCAccess(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasTXCRCTypeAccess(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasUpdateBitAccess));
            pdu.Add(Convert.ToInt32(frameStruct.HasSubFrames(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasEventControl(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasDynamicCyclicControl(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasHWEnableControl(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasSWEnableControl(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasReceiveStatus(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasTransmitStatus(isSended)));
            pdu.Add(Convert.ToInt32(frameStruct.HasTMSelector(isSended)));
            return pdu;
        }

        public List<int> PDUCfg
        {
            get { return pduCfg; }
        }
        /// <summary>
        /// Returns a single nested list holding the frame's maximum raw data byte count for the
        /// receive or transmit side.
        /// </summary>
        public static List<List<int>> PDUCfgData(FrameStruct frameStruct, bool isReceiving)
        {
            List<List<int>> pduData = new List<List<int>>();
            List<int> data = new List<int>();
            if (isReceiving)
            {
                data.Add(frameStruct.MaxNumberOfSLRXRawDataBytes);
            }
            else
            {
                data.Add(frameStruct.MaxNumberOfSLTXRawDataBytes);
            }
            pduData.Add(data);
            return pduData;
        }

        /// <summary>
        /// Emits eleven rows in a fixed order. Nested lists are flattened by
        /// CommonHelper.ConvertListToArray, while signalRef is written directly as an array.
        /// </summary>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> Rows = new List<IAttributeRow>();
            Rows.Add(AttributeRowFactory.CreateAttributeRow("frameRef", frameRef, RowType.Number));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("signalRef", signalRef.ToArray(), RowType.Array));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("parentFrameRef", CommonHelper.ConvertListToArray(parentFrameRef), RowType.Array));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("parentSwitchCodes", CommonHelper.ConvertListToArray(switchCodes), RowType.Array));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("defaultSwitchCodes", DefaultSwitchCodes, RowType.Array));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("signalCfg", CommonHelper.ConvertListToArray(signalCfg), RowType.Array));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("pduCfg", CommonHelper.ConvertListToArray(pduCfg), RowType.Array));
            // This row uses the IsReceivingFrame value at the time of the call. pduCfg and the
            // signal lists, by contrast, were fixed in the constructor from the original Receiving
            // argument.
            Rows.Add(AttributeRowFactory.CreateAttributeRow("pduCfgData", CommonHelper.ConvertListToArray(PDUCfgData(frameStructRef, IsReceivingFrame)), RowType.Array));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("pduMergeRef", pduMergeRef, RowType.Number));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("pduMergeRawRef", pduMergeRawRef, RowType.Number));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("channelID", channelID, RowType.String));

            return Rows;
        }

        /// <summary>
        /// Orders by frame ID and then by FrameBC, using subtraction. For example, IDs 10 and 12
        /// give -2, so this instance sorts first; equal IDs fall through to the FrameBC difference.
        /// </summary>
        public int CompareTo(FrameSignalStruct other)
        {
            int result = frameStructRef.FrameID - other.frameStructRef.FrameID;
            if (result == 0)
            {
                result = frameStructRef.FrameBC - other.frameStructRef.FrameBC;
            }
            return result;
        }

        #region IComparable Members

        /// <summary>
        /// Any object that is not a FrameSignalStruct, null included, compares as -1, so this
        /// instance sorts before it.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is FrameSignalStruct)
            {
                return CompareTo((FrameSignalStruct)obj);
            }
            return -1;
        }

        #endregion
    }
}
