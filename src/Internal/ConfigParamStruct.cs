/*
 * Builds one configuration parameter structure from K-matrix data and bus configuration data, and
 * hands it to the writer as a fixed sequence of attribute rows. The constructor fills every part
 * once: the frame, XCP frame, signal, ECU, XCP ECU and membership lists, plus CRC, controller,
 * sync and timetable data, and the disableable static transmit frame tables. Build order matters.
 * Frames and Signals feed the ECU list, Frames feeds CrcStruct and the disableable-frame lookups,
 * and xcpFrames feeds the XCP ECU list. When the cluster names an XCP master node, frames, signals
 * and ports that carry only XCP content are filtered out of the regular lists. GetAttributeRows
 * then emits the parts in a fixed order, most of them under a section heading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.SLAccess;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    /// <summary>
    /// Implements IWritable, so everything it holds reaches the output through GetAttributeRows;
    /// all fields are set during construction and not changed afterwards.
    /// </summary>
    class ConfigParamStruct : IWritable
    {
        #region private members
        private InfoStruct Info;
        private SyncStruct Sync;
        private IList<IWritable> Controllers;
        private IList<IWritable> Timetables;
        /// <summary>
        /// Number of entries in Frames whose IsDynamicEventSendFrame is true; set as a side effect
        /// of CreateSortedFrameList.
        /// </summary>
        private int txFrameCount;
        /// <summary>
        /// 1-based positions in Frames of hardware-disableable frames that are sent by a task;
        /// entry i belongs with entry i of txStaticFrameHWChannelID.
        /// </summary>
        private int[] txStaticFrameHW;
        /// <summary>
        /// Software-disableable counterpart of txStaticFrameHW, built the same way and paired with
        /// txStaticFrameSWChannelID.
        /// </summary>
        private int[] txStaticFrameSW;
        /// <summary>
        /// Channel ID for each entry of txStaticFrameHW, either a single channel name or "AB" for a
        /// common-buffer frame.
        /// </summary>
        private string[] txStaticFrameHWChannelID;
        private string[] txStaticFrameSWChannelID;
        private IList<IWritable> Frames;
        private IList<IWritable> Signals;
        private IList<IWritable> ECUs;
        private IList<IWritable> Memberships;
        private CrcStruct crc;
        private IList<IWritable> xcpFrames;
        private IList<IWritable> xcpECUs;
        /// <summary>
        /// Accessor bundle used for every data model lookup in this class; it must be assigned
        /// before any helper method runs.
        /// </summary>
        private BDASAccessors accessorObj;
        #endregion

        #region constructor

        /// <summary>
        /// Each step below reads the results of the steps before it, so the order of these calls
        /// must be kept when adding or moving parts.
        /// </summary>
        public ConfigParamStruct( SLDataGeneratorSettings Settings,
                                                  IKMatrixData lkMatrixData,
                                                  IBusCfgData lbusCfgData,
                                                  SendMessage sendMessage,
                                                  BDASAccessors p_accessorObj)
        {
            // Assigned first because InfoStruct and every helper method called below read
            // this.accessorObj.
            this.accessorObj = p_accessorObj;
            List<int> statTxFramesHWList = new List<int>();
            List<string> statTxFramesHWChannelList = new List<string>();
            List<int> statTxFramesSWList = new List<int>();
            List<string> statTxFramesSWChannelList = new List<string>();

            Info = new InfoStruct(Settings, lkMatrixData, lbusCfgData, this.accessorObj);

            // Also sets txFrameCount, and must come before CreateECUList, CrcStruct and
            // CreateDisableableFrameList, which all use Frames.
            Frames = CreateSortedFrameList(lkMatrixData, lbusCfgData);  // returns a sorted list of frames 
            // Must run before CreateXcpECUList, which passes this.xcpFrames to each XcpECUStruct.
            xcpFrames = CreateSortedXCPFrameList(lkMatrixData);
            Signals = CreateSignalList(lbusCfgData, Settings);   // returns a list of signals  
            ECUs = CreateECUList(lkMatrixData, lbusCfgData, Settings, this.accessorObj);    // creates a sorted list of ECUs
            xcpECUs = CreateXcpECUList(lkMatrixData, lbusCfgData);
            Memberships = CreateSortedMembershipList(lbusCfgData);
            crc = new CrcStruct(lkMatrixData, Settings, lbusCfgData, Frames, sendMessage, this.accessorObj);
            
            // Both calls append to their own pair of local lists in step, one index and one
            // channel ID per accepted frame, so each index list and its channel list stay the same
            // length before being turned into arrays.
            CreateDisableableFrameList(lkMatrixData, false, lbusCfgData, statTxFramesHWList, statTxFramesHWChannelList);    // hardware disableable
            CreateDisableableFrameList(lkMatrixData, true, lbusCfgData, statTxFramesSWList, statTxFramesSWChannelList);     // software disableable
            txStaticFrameHW = statTxFramesHWList.ToArray();
            txStaticFrameSW = statTxFramesSWList.ToArray();
            txStaticFrameHWChannelID = statTxFramesHWChannelList.ToArray();
            txStaticFrameSWChannelID = statTxFramesSWChannelList.ToArray();
            Controllers = new List<IWritable>();
            // A null top-node collection leaves the controller list empty instead of failing.
            IEnumerable<IObjectBase> controllersList = lbusCfgData.Entities.CommunicationController.TopNodes;

            if (controllersList != null)
            {
                foreach (IObjectBase controllerObj in controllersList)
                {
                    Controllers.Add(new ControllerStruct(lkMatrixData, lbusCfgData, controllerObj, this.accessorObj));
                }
            }
            (Controllers as List<IWritable>).Sort();

            Sync = new SyncStruct(lkMatrixData, lbusCfgData, this.accessorObj);
            Timetables = new List<IWritable>();

            // Two timetables are always built, first with the flag true and then with it false,
            // and they are written in that order.
            Timetables.Add(new TimetableStruct(lbusCfgData, true, sendMessage, this.accessorObj));
            Timetables.Add(new TimetableStruct(lbusCfgData, false, sendMessage, this.accessorObj));
        }
        #endregion

        #region private helpers

        /// <summary>
        /// Walks every bus-config frame and keeps those that are disableable in the requested mode
        /// and sent by a task. For each one it appends the frame's 1-based position in Frames and a
        /// channel ID. A frame whose FrameStruct has no equal in Frames (IndexOf gives -1) adds
        /// nothing to either list.
        /// </summary>
        private void CreateDisableableFrameList(IKMatrixData lkMatrixData, 
                                                                         bool softwareDisable, 
                                                                         IBusCfgData lbusCfgData, 
                                                                         List<int> idxList, 
                                                                         List<string> channelIDList)
        {
            // Collects the second-channel partners of common-buffer frames already handled, so
            // each pair is reported only once.
            IList<IObjectBase> secondChannelFrames = new List<IObjectBase>();

            foreach (IObjectBase configFrame in lbusCfgData.Entities.Frame.TopNodes)
            {
                bool isDisableable;
                if (CommonDMChecker.GetCommonBufferModeFrom(configFrame))
                {
                    // When this frame was recorded earlier as the partner of another common-buffer
                    // frame, it is skipped entirely and neither list grows.
                    if (secondChannelFrames.Contains(configFrame))
                    {
                        continue;
                    }
                    else
                    {
                        // First throws InvalidOperationException when the relation yields nothing,
                        // so every common-buffer frame needs a related frame on the second
                        // channel.
                        IObjectBase secondChannelFrame = this.accessorObj.BusCfgFrameIfc.Relations.RelatedHILFrameOnTheSecondChannel.Children(configFrame).First();
                        secondChannelFrames.Add(secondChannelFrame);
                    }
                }
                if (softwareDisable)
                {
                    isDisableable = (bool)this.accessorObj.BusCfgFrameIfc.Data.IsSWDisableable.GetValue(configFrame);

                }
                else
                {
                    isDisableable = (bool)this.accessorObj.BusCfgFrameIfc.Data.IsHWDisableable.GetValue(configFrame);
                }
                // Both conditions are required: a disableable frame on an out port with no
                // communication task is left out.
                if ((isDisableable == true) && (true == this.IsConnectedWithTaskAndSending(configFrame)))
                {
                    // A fresh FrameStruct is built only to find its equal in Frames, so the match
                    // depends on FrameStruct's equality, not on object identity.
                    FrameStruct frameStruct = new FrameStruct(lbusCfgData, lkMatrixData, configFrame, this.accessorObj);
                    {
                        int posInList = Frames.IndexOf(frameStruct);
                        if (posInList > -1)
                        {
                            // Positions are stored 1-based: a frame found at index 0 is written as
                            // 1, one at index 4 as 5.
                            idxList.Add(posInList + 1);
                            if (CommonDMChecker.GetCommonBufferModeFrom(configFrame))
                            {
                                // A common-buffer frame gets the combined ID "AB" instead of a
                                // single channel name.
                                channelIDList.Add("AB");    // common buffer
                            }
                            else
                            {
                                channelIDList.Add(CommonDMChecker.GetFlexRayChannelNameOf(configFrame));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any out port that holds the frame has at least one communication
        /// task parent. A null port list, no ports, or only ports without tasks all give false.
        /// </summary>
        private bool IsConnectedWithTaskAndSending(IObjectBase configFrame)
        {
            IEnumerable<IObjectBase> bcfgPortList = accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgOutPort.Children(configFrame);
            if (bcfgPortList != null)
            {
                foreach (IObjectBase bcfgPort in bcfgPortList)
                {
                    IEnumerable<IObjectBase> bcfgCommTaskList = accessorObj.BusCfgOutPortIfc.Relations.IsChildOfBusCfgCommunicationTask.Children(bcfgPort);
                    if ((bcfgCommTaskList != null) &&
                        (bcfgCommTaskList.Count() > 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Produces one sorted MembershipStruct per membership value that has a controller entry,
        /// passes the slot check and also has an ECU entry. Only keys of the controller dictionary
        /// are visited, so a value that appears only on abstract ports is never exported.
        /// </summary>
        private IList<IWritable> CreateSortedMembershipList(IBusCfgData lbusCfgData)
        {
            List<IWritable>  memberShipList = new List<IWritable>();
            IDictionary<int, IList<IObjectBase>> controllerMembershipDictionary = GetMembershipControllerDictionary(lbusCfgData);
            IDictionary<int, IList<IObjectBase>> ecuMembershipDictionary = GetMembershipEcuDictionary(lbusCfgData, this.accessorObj);

            foreach (KeyValuePair<int, IList<IObjectBase>> controllerkeyValue in controllerMembershipDictionary)
            {
                int memVal = controllerkeyValue.Key;

                // Only membership values of 0 or more are used. The controller dictionary never
                // holds 0.
                if (memVal > -1)
                {
                    bool exportMembership = true;   
                    // Starts true and is cleared when any controller in this group is used for
                    // membership operation.
                    bool hasMembership = true;  // general channel: new frames if a controller with this membership value is used.
                    foreach (IObjectBase controller in controllerkeyValue.Value)
                    {
                        if (true == CommonDMChecker.ControllerIsUsedForMembershipOperation(controller))
                        {
                            hasMembership = false;
                        }
                    }

                    if (controllerkeyValue.Value.Count == 0)   // no controller uses this membership: 
                    {
                        hasMembership = false;  
                        // CDDS-10051: modification in general channel membership ESDL instances: export e.g. old memberships without controller source.
                    }
                    
                    // Receiving, buffer-operated slot IDs for this membership value, queried with
                    // channel name Unknown.
                    IEnumerable<uint> slotList = CommonDMChecker.GetBufferOperatedSlotIdsByMembership(lbusCfgData, memVal,
                        EMembershipDirection.Receiving, EFlexRayChannelName.Unknown);
                    // A membership is dropped only when no controller of the group is used for
                    // membership operation and it has no receiving slots. For example, value 3
                    // with one such unused controller and an empty slot list is skipped. If that
                    // controller is used for membership operation, value 3 is kept, provided the
                    // ECU dictionary also has 3.
                    if ((hasMembership == true) && ((slotList.Any() == false)))
                    {
                        exportMembership = false;    // ignore membership (general channel), if there is no frame that is send by a controller to this memberships
                    }            
                            
                    IList<IObjectBase> value;
                    // Also requires at least one abstract port with this membership value; the ECU
                    // list found there is passed to MembershipStruct together with the controller
                    // list.
                    if ((exportMembership == true) && ecuMembershipDictionary.TryGetValue(memVal, out value))
                    {
                        memberShipList.Add(new MembershipStruct(lbusCfgData, memVal, ecuMembershipDictionary[memVal], controllerkeyValue.Value, this.accessorObj));
                    }
                }
            }
            // Order comes from MembershipStruct's comparison, not from dictionary order.
            memberShipList.Sort();
            return memberShipList;
        }

        /// <summary>
        /// Groups the ECUs referenced by abstract ports under each port's CCMembership value,
        /// listing each ECU once per value. Unlike the controller dictionary, 0 is not filtered out
        /// here. First throws when a port has no ECU reference.
        /// </summary>
        private static IDictionary<int, IList<IObjectBase>> GetMembershipEcuDictionary(IBusCfgData lbusCfgData, BDASAccessors accessorObj)
        {
            IDictionary<int, IList<IObjectBase>> ecuMembershipDict = new Dictionary<int, IList<IObjectBase>>();
            foreach (IObjectBase bcfgAbsPort in lbusCfgData.Entities.AbstractPort.TopNodes)
            {
                int memVal = accessorObj.BusCfgAbstractPortIfc.Data.CCMembership.GetValue(bcfgAbsPort).Value;

                IList<IObjectBase> ecuList;
                if (false == ecuMembershipDict.TryGetValue(memVal, out ecuList))
                {
                    ecuList = new List<IObjectBase>();
                    ecuMembershipDict.Add(memVal, ecuList);
                }
                IObjectBase busCfgECU = accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(bcfgAbsPort).First();
                if (false == ecuList.Contains(busCfgECU))
                {
                    ecuList.Add(busCfgECU);
                }
            }
            return ecuMembershipDict;
        }

        /// <summary>
        /// Groups controllers under each nonzero membership ID they report, listing each controller
        /// once per ID. For example, controller A with IDs {0, 2, 5} and controller B with {2} give
        /// {2: [A, B], 5: [A]}. Every list holds at least one controller, because it is created
        /// only when a controller is about to be added.
        /// </summary>
        private static IDictionary<int, IList<IObjectBase>> GetMembershipControllerDictionary(IBusCfgData lbusCfgData)
        {
            IDictionary<int, IList<IObjectBase>> controllerMembershipDict = new Dictionary<int, IList<IObjectBase>>();
            foreach (IObjectBase controller in lbusCfgData.Entities.CommunicationController.TopNodes)
            {
                IEnumerable<int> memVals = CommonDMChecker.GetMembershipIdsByController(controller);
                foreach (int memVal in memVals)
                {
                    if (0 != memVal)
                    {
                        IList<IObjectBase> controllerList;
                        if (false == controllerMembershipDict.TryGetValue(memVal, out controllerList))
                        {
                            controllerList = new List<IObjectBase>();
                            controllerMembershipDict.Add(memVal, controllerList);
                        }

                        if (false == controllerList.Contains(controller))
                        {
                            controllerList.Add(controller);
                        }
                    }
                }
            }
            return controllerMembershipDict;
        }

        /// <summary>
        /// Collects the frames of every communication task, in-port frames before out-port frames,
        /// keeping only one FrameStruct per equal frame. A frame reached through several ports or
        /// tasks is therefore listed once. The list is sorted by FrameStruct's comparison before
        /// being returned.
        /// </summary>
        private IList<IWritable> CreateSortedFrameList(IKMatrixData lkMatrixData, IBusCfgData lbusCfgData)
        {
            // When an XCP master is defined, XCP command and response frames are left out here and
            // appear only in xcpFrames.
            bool isXcpMasterEcuDefined = IsXcpMasterEcuDefined(lbusCfgData);
            List<IWritable> frameList = new List<IWritable>();
            foreach (IObjectBase taskObjBase in this.accessorObj.BusCfgCommunicationTaskIfc.TopNodes)
            {
                InsertFramesUnderTaskConnectedWithPortsOfTypeIntoList(lbusCfgData, lkMatrixData, frameList, taskObjBase, true, isXcpMasterEcuDefined, this.accessorObj);
                InsertFramesUnderTaskConnectedWithPortsOfTypeIntoList(lbusCfgData, lkMatrixData, frameList, taskObjBase, false, isXcpMasterEcuDefined, this.accessorObj);
            }
            
            // Counted before sorting; the order has no effect on the count. The foreach cast holds
            // because only FrameStruct objects are added above.
            this.txFrameCount = 0;
            foreach (FrameStruct frame in frameList)
            {
                if (frame.IsDynamicEventSendFrame())
                {
                    this.txFrameCount++;
                }
            }

            frameList.Sort();
            return frameList;
        }

        /// <summary>
        /// Builds the XCP frame list from K-matrix frames, not bus-config frames, and does so
        /// whether or not an XCP master is defined. Duplicates are removed by XCPFrameStruct
        /// equality and the result is sorted.
        /// </summary>
        private IList<IWritable> CreateSortedXCPFrameList(IKMatrixData lkMatrixData)
        {
            List<IWritable> xcpFrameList = new List<IWritable>();
            foreach (IObjectBase kMatrixFrame in lkMatrixData.Entities.Frame.TopNodes)
            {
                EFrameContentType cType = this.accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(kMatrixFrame).Value;
                if (cType.Equals(EFrameContentType.XCPResponse) || cType.Equals(EFrameContentType.XCPCommand))
                {
                    XCPFrameStruct xcp = new XCPFrameStruct(lkMatrixData, kMatrixFrame, this.accessorObj);
                    if (false == xcpFrameList.Contains(xcp))
                    {
                        xcpFrameList.Add(xcp);
                    }
                }                
            }
            xcpFrameList.Sort();
            return xcpFrameList;
        }

        /// <summary>
        /// Collects signals per communication task, in-port signals before out-port signals,
        /// without duplicates by SignalStruct equality. Unlike the other lists, this one is not
        /// sorted, so its order follows task and port enumeration.
        /// </summary>
        private IList<IWritable> CreateSignalList(IBusCfgData lbusCfgData, SLDataGeneratorSettings settings)
        {
            bool isXcpMasterEcuDefined = IsXcpMasterEcuDefined(lbusCfgData);
            List<IWritable> list = new List<IWritable>();
            foreach (IObjectBase taskObjBase in lbusCfgData.Entities.CommunicationTask.TopNodes)
            {
                InsertSignalsUnderTaskConnectedWithPortsOfTypeIntoList(list, taskObjBase, true, settings, isXcpMasterEcuDefined, this.accessorObj);
                InsertSignalsUnderTaskConnectedWithPortsOfTypeIntoList(list, taskObjBase, false, settings, isXcpMasterEcuDefined, this.accessorObj);
            }
            return list;         
        }

        /// <summary>
        /// Groups the ports of all tasks under their K-matrix ECU Id, in ports before out ports,
        /// then builds one ECUStruct per group and sorts the result. ECUStruct receives Frames and
        /// Signals, so both must already be built.
        /// </summary>
        private IList<IWritable> CreateECUList(IKMatrixData lkMatrixData, IBusCfgData lbusCfgData, SLDataGeneratorSettings settings, BDASAccessors accessorObj)
        {
            bool isXcpMasterEcuDefined = IsXcpMasterEcuDefined(lbusCfgData);
            IDictionary<string, IList<IObjectBase>> portsByEcu = new Dictionary<string, IList<IObjectBase>>();
            foreach (IObjectBase taskObjBase in lbusCfgData.Entities.CommunicationTask.TopNodes)
            {
                InsertECUPortsUnderTaskConnectedWithPortsOfTypeIntoDictionary(portsByEcu, taskObjBase, false, isXcpMasterEcuDefined, this.accessorObj);
                InsertECUPortsUnderTaskConnectedWithPortsOfTypeIntoDictionary(portsByEcu, taskObjBase, true, isXcpMasterEcuDefined, this.accessorObj);
            }

            List<IWritable> ecuList = new List<IWritable>();


            foreach (IList<IObjectBase> bcfgPorts in portsByEcu.Values)
            {
                // The group's first port names its ECU; First cannot fail here, because each group
                // gets a port as soon as it is created.
                IObjectBase kmatECU = this.accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(bcfgPorts.First()).First();
                ecuList.Add(new ECUStruct(lbusCfgData, lkMatrixData, kmatECU, bcfgPorts, Frames, Signals, settings, this.accessorObj));
            }
            ecuList.Sort();
            return ecuList;
        }

        /// <summary>
        /// Keeps each K-matrix ECU that owns at least one port carrying an XCP command or response
        /// frame. Every kept ECU is given the already built xcpFrames list.
        /// </summary>
        private IList<IWritable> CreateXcpECUList(IKMatrixData lkMatrixData, IBusCfgData lbusCfgData)
        {
            List<IWritable> xcpEcuList = new List<IWritable>();
            foreach (IObjectBase kmatECU in lkMatrixData.Entities.ECU.TopNodes)
            {
                if (ECUHandlesXCPFrames(kmatECU))
                {
                    XcpECUStruct xcpECU = new XcpECUStruct(lkMatrixData, kmatECU, this.xcpFrames, this.accessorObj);
                    xcpEcuList.Add(xcpECU);
                }
            }
            xcpEcuList.Sort();
            return xcpEcuList;
        }

        /// <summary>
        /// Returns true on the first XCP command or response frame found under any of the ECU's
        /// K-matrix ports, and false if there are none.
        /// </summary>
        private bool ECUHandlesXCPFrames(IObjectBase ecu)
        {
            IEnumerable<IObjectBase> ports = this.accessorObj.KMatrixECUIfc.Relations.IsParentOfKMatrixAbstractPort.Children(ecu);
            foreach (IObjectBase port in ports)
            {
                IEnumerable<IObjectBase> frames = this.accessorObj.KMatrixAbstractPortIfc.Relations.IsParentOfKMatrixFrame.Children(port);
                foreach (IObjectBase frame in frames)
                {
                    EFrameContentType cType = this.accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(frame).Value;
                    if (cType.Equals(EFrameContentType.XCPCommand) || cType.Equals(EFrameContentType.XCPResponse))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
       
        /// <summary>
        /// Adds every port of the task in the chosen direction to the list of its ECU, keyed by the
        /// K-matrix ECU Id. A new list is created the first time an Id is seen.
        /// </summary>
        private static void InsertECUPortsUnderTaskConnectedWithPortsOfTypeIntoDictionary(IDictionary<string, IList<IObjectBase>> ECUPorts, IObjectBase Task, bool isOutPortType, bool isXcpMasterEcuDefined, BDASAccessors accessorObj)
        {
            IEnumerable<IObjectBase> portsList;
            if (isOutPortType)
            {
                portsList = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsParentOfBusCfgOutPort.Children(Task);
            }
            else
            {
                portsList = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsParentOfBusCfgInPort.Children(Task);
            }

            foreach (IObjectBase portObjBase in portsList)
            {
                // IsOnlyXcpPort is also true for a port with no frames, so with an XCP master
                // defined, such empty ports are skipped as well.
                if ((isXcpMasterEcuDefined && (IsOnlyXcpPort(portObjBase, accessorObj))))
                {
                    continue;
                }

                IObjectBase kMatrixECU = accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(portObjBase).First();
                IList<IObjectBase> portlist;
                if (ECUPorts.ContainsKey(accessorObj.KMatrixECUIfc.Data.Id.GetValue(kMatrixECU)))
                {
                    portlist = ECUPorts[accessorObj.KMatrixECUIfc.Data.Id.GetValue(kMatrixECU)];
                }
                else
                {
                    portlist = new List<IObjectBase>();
                    ECUPorts.Add(accessorObj.KMatrixECUIfc.Data.Id.GetValue(kMatrixECU), portlist);
                }
                portlist.Add(portObjBase);
            }
        }

        /// <summary>
        /// The in-port and out-port branches differ only in which relation supplies the ports and
        /// frames. Each frame goes through the same XCP filter and duplicate check as in
        /// CreateSortedFrameList.
        /// </summary>
        private static void InsertFramesUnderTaskConnectedWithPortsOfTypeIntoList(IBusCfgData lbusCfgData,
                    IKMatrixData lkMatrixData,
                    List<IWritable> FrameList,
                    IObjectBase Task,
                    bool isInPortType, 
                    bool isXcpMasterEcuDefined,
                    BDASAccessors accessorObj)
        {
            if (isInPortType)
            {
                IEnumerable<IObjectBase> portsList = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsParentOfBusCfgInPort.Children(Task);
                foreach (IObjectBase portObjBase in portsList)
                {
                    IEnumerable<IObjectBase> framesList = accessorObj.BusCfgInPortIfc.Relations.IsParentOfBusCfgFrame.Children(portObjBase);

                    foreach (IObjectBase frameObjBase in framesList)
                    {
                        if (isXcpMasterEcuDefined && IsXcpFrame(frameObjBase, accessorObj))
                        {
                            continue;   // export this frame elsewhere
                        }
                        FrameStruct frm = new FrameStruct(lbusCfgData, lkMatrixData, frameObjBase, accessorObj);
                        if (false == FrameList.Contains(frm))
                        {
                            FrameList.Add(frm);
                        }
                    }
                }
            }
            else
            {
                IEnumerable<IObjectBase> portsList = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsParentOfBusCfgOutPort.Children(Task);
                foreach (IObjectBase portObjBase in portsList)
                {
                    IEnumerable<IObjectBase> framesList = accessorObj.BusCfgOutPortIfc.Relations.IsParentOfBusCfgFrame.Children(portObjBase);

                    foreach (IObjectBase frameObjBase in framesList)
                    {
                        if (isXcpMasterEcuDefined && IsXcpFrame(frameObjBase, accessorObj))
                        {
                            continue;   // export this frame elsewhere
                        }
                        FrameStruct frm = new FrameStruct(lbusCfgData, lkMatrixData, frameObjBase, accessorObj);
                        if (false == FrameList.Contains(frm))
                        {
                            FrameList.Add(frm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies a bus-config frame by the content type of the first K-matrix frame it
        /// references; First throws when there is no reference.
        /// </summary>
        private static bool IsXcpFrame(IObjectBase configFrame, BDASAccessors accessorObj)
        {
            IObjectBase kFrame = accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(configFrame).First();
            EFrameContentType cType = accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(kFrame).Value;
            return cType.Equals(EFrameContentType.XCPResponse) || cType.Equals(EFrameContentType.XCPCommand);
        }

        /// <summary>
        /// The cluster counts as having an XCP master when the first bus-config cluster's
        /// XCPMasterNodeId value is not null. First throws when there is no cluster at all.
        /// </summary>
        private bool IsXcpMasterEcuDefined(IBusCfgData lbusCfgData)
        {
            IObjectBase busCfgCluster = this.accessorObj.BusCfgClusterIfc.TopNodes.First();
            return this.accessorObj.BusCfgClusterIfc.Data.XCPMasterNodeId.GetValue(busCfgCluster) != null;
        }

        /// <summary>
        /// Adds one SignalStruct per signal instance under each port of the task in the chosen
        /// direction, skipping duplicates by SignalStruct equality. SignalStruct is built from both
        /// the instance and its port.
        /// </summary>
        private static void InsertSignalsUnderTaskConnectedWithPortsOfTypeIntoList(List<IWritable> SignalList,
                                                                        IObjectBase Task,
                                                                        bool isInPortType,
                                                                        SLDataGeneratorSettings settings, 
                                                                        bool isXcpMasterEcuDefined,
                                                                        BDASAccessors accessorObj)
        {
            IEnumerable<IObjectBase> portsList;
            if (isInPortType)
            {
                portsList = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsParentOfBusCfgInPort.Children(Task);
            }
            else
            {
                portsList = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsParentOfBusCfgOutPort.Children(Task);
            }

            foreach (IObjectBase portObjBase in portsList)
            {
                IEnumerable<IObjectBase> signalInstancesList = accessorObj.BusCfgAbstractPortIfc.Relations.IsParentOfBusCfgSignalInstance.Children(portObjBase);

                foreach (IObjectBase signalInstanceObjBase in signalInstancesList)
                {
                    // An instance is skipped only when every instance of its signal sits in an XCP
                    // frame. A signal also carried by a regular frame therefore keeps all of its
                    // instances, including those in XCP frames.
                    if (isXcpMasterEcuDefined && IsOnlyXcpSignalInstance(signalInstanceObjBase, accessorObj))
                    {
                        continue;   // export this signal elsewhere
                    }
                    SignalStruct sis = new SignalStruct(signalInstanceObjBase, portObjBase, settings, accessorObj);
                    if (false == SignalList.Contains(sis))
                    {
                        SignalList.Add(sis);
                    }
                }

            }
        }

        /// <summary>
        /// Goes up to the signal that owns this instance and checks every instance of that signal,
        /// returning false at the first one whose frame is not an XCP frame.
        /// </summary>
        private static bool IsOnlyXcpSignalInstance(IObjectBase configSigInst, BDASAccessors accessorObj)
        {
            IObjectBase configSignal = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgSignal.Children(configSigInst).First();
            foreach (IObjectBase configSignalInstance in accessorObj.BusCfgSignalIfc.Relations.IsParentOfBusCfgSignalInstance.Children(configSignal))
            {
                IObjectBase frame = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(configSignalInstance).First();
                if (IsXcpFrame(frame, accessorObj) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false at the first non-XCP frame under the port, and true otherwise, including
        /// for a port with no frames.
        /// </summary>
        private static bool IsOnlyXcpPort(IObjectBase configPort, BDASAccessors accessorObj)
        {
            foreach (IObjectBase configFrame in accessorObj.BusCfgAbstractPortIfc.Relations.IsParentOfBusCfgFrame.Children(configPort))
            {
                if (IsXcpFrame(configFrame, accessorObj) == false)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region IWritable members

        /// <summary>
        /// Returns the rows in a fixed order, each under its output key. Parts that start a new
        /// section pass a heading text, while the count and the four disableable-frame arrays use
        /// the shorter overload without one. Each index array is directly followed by its parallel
        /// channel ID array.
        /// </summary>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> Attributes = new List<IAttributeRow>();
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("info",
                                                   Info,
                                                   RowType.Writable,
                                                   "PROJECT INFORMATION",
                                                   null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("frameList",
                                                   Frames,
                                                   RowType.Array,
                                                   "FRAME DEFINITION",
                                                   null));
            // Written as a plain number: the count of dynamic event send frames worked out in
            // CreateSortedFrameList.
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("txFrameCount",
                                                   this.txFrameCount,
                                                   RowType.Number));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("txStaticFrameHW",
                                                   txStaticFrameHW,
                                                   RowType.Array));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("txStaticFrameHWCh",
                                                   txStaticFrameHWChannelID,
                                                   RowType.Array));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("txStaticFrameSW",
                                                   txStaticFrameSW,
                                                   RowType.Array));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("txStaticFrameSWCh",
                                                   txStaticFrameSWChannelID,
                                                   RowType.Array));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("xcpFrameList",
                                                     xcpFrames,
                                                     RowType.Array,
                                                     "XCP FRAME DEFINITION",
                                                     null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("signalList",
                                                   Signals,
                                                   RowType.Array,
                                                   "SIGNAL DEFINITION",
                                                   null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("sync",
                                                   Sync,
                                                   RowType.Writable,
                                                   "SYNCSERVICE DEFINITION",
                                                   null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("controller",
                                                   Controllers,
                                                   RowType.Array,
                                                   "CONTROLLER DEFINITION",
                                                   null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("timeTable",
                                                   Timetables,
                                                   RowType.Array,
                                                   "TIMETABLE DEFINITION",
                                                   null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("ecu",
                                                   ECUs,
                                                   RowType.Array,
                                                   "ECU DEFINITION",
                                                   null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("xcpECU",
                                                   xcpECUs,
                                                   RowType.Array,
                                                   "XCP ECU DEFINITION",
                                                   null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("membership",
                                                   Memberships,
                                                   RowType.Array,
                                                   "MEMBERSHIP DEFINITION",
                                                   null));
            Attributes.Add(AttributeRowFactory.CreateAttributeRow("crc",
                                                   crc,
                                                   RowType.Writable,
                                                   "CRC DEFINITION",
                                                   null));
            return Attributes;
        }

        #endregion
        
        /// <summary>
        /// Counts only the regular ECU list, so ECUs skipped because all their ports carry only XCP
        /// frames are not included, and neither is xcpECUs.
        /// </summary>
        public int ECUCount
        {
            get
            {
                return ECUs.Count;
            }
        }
    }
}
