/*
 * Builds the writable configuration tree from a FIBEX data structure and a configuration data
 * structure, and exposes it as named attribute rows for the generator. The ConfigParamStruct
 * constructor walks tasks, ports, frames, signal instances, controllers and ECUs. It filters out
 * XCP-only items when an XCP master node is set, removes duplicates and sorts most lists. Later
 * lists read earlier ones through fields, so the constructor's build order is fixed: Frames comes
 * before the disableable slot arrays, the CRC and the ECU list, Signals before ECUs, and xcpFrames
 * before xcpECUs. ControllerStruct wraps one controller element and sorts by board number, then
 * controller number.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    #region ConfigParamStruct

    /// <summary>
    /// Root writable of the generated data; all its lists are filled once in the constructor and
    /// are only read afterwards by GetAttributeRows and ECUCount.
    /// </summary>
    internal class ConfigParamStruct : IWritable
    {
        private InfoStruct Info;

        private SyncStruct Sync;

        private IList<IWritable> Controllers;

        private IList<IWritable> Timetables;

        /// <summary>
        /// Number of frames in Frames for which IsDynamicEventSendFrame returns true; set as a side
        /// effect of CreateSortedFrameList.
        /// </summary>
        private int txFrameCount;

        /// <summary>
        /// One-based positions in the sorted Frames list of hardware-disableable frames that are
        /// sent by a task, in ascending order.
        /// </summary>
        private int[] txStaticFrameHW;

        /// <summary>
        /// Same as txStaticFrameHW, but for frames marked software-disableable.
        /// </summary>
        private int[] txStaticFrameSW;

        private IList<IWritable> Frames;

        private IList<IWritable> Signals;

        private IList<IWritable> ECUs;

        /// <summary>
        /// One entry per non-negative CCMembership value found on controller configurations,
        /// sorted.
        /// </summary>
        private IList<IWritable> Memberships;

        private CrcStruct crc;

        private IList<IWritable> xcpFrames;

        private IList<IWritable> xcpECUs;

        /// <summary>
        /// ConfigDS supplies tasks, ports, frames and controllers, FIBEXDS supplies LPDUs and ECUs
        /// for the XCP lists, and sendMessage is handed to the CRC and timetable builders.
        /// </summary>
        public ConfigParamStruct(SLDataGeneratorSettings Settings, IDataStructure FIBEXDS, IDataStructure ConfigDS, SendMessage sendMessage)
        {
            Info = new InfoStruct(Settings, FIBEXDS, ConfigDS);
            // Must run first: it also sets txFrameCount, and CreateDisableableFrameList, CrcStruct
            // and CreateECUList read the Frames field it fills.
            Frames = CreateSortedFrameList(ConfigDS);
            xcpFrames = CreateSortedXCPFrameList(FIBEXDS);
            Signals = CreateSignalList(ConfigDS, Settings);
            // Reads both the Frames and Signals fields, so it must stay after the two lines that
            // fill them.
            ECUs = CreateECUList(ConfigDS, Settings);
            // Reads the xcpFrames field, so it must follow CreateSortedXCPFrameList.
            xcpECUs = CreateXcpECUList(FIBEXDS, ConfigDS);
            Memberships = CreateSortedMembershipList(ConfigDS);
            crc = new CrcStruct(Settings, ConfigDS, Frames, sendMessage);
            txStaticFrameHW = CreateDisableableFrameList(false, ConfigDS);
            txStaticFrameSW = CreateDisableableFrameList(true, ConfigDS);

            Controllers = new List<IWritable>();
            IList<IElement> controllerConfigs = ConfigDS.GetElements(EElementType.ControllerConfiguration);
            // A null controller list leaves Controllers empty.
            if (controllerConfigs != null)
            {
                foreach (IElement controller in controllerConfigs)
                {
                    Controllers.Add(new ControllerStruct(controller));
                }
            }
            (Controllers as List<IWritable>).Sort();

            Sync = new SyncStruct(FIBEXDS, ConfigDS);

            Timetables = new List<IWritable>();
            // Two timetables are built from the same configuration, first with the flag true and
            // then with it false; this is also the order in which they are written.
            Timetables.Add(new TimetableStruct(ConfigDS, true, sendMessage));
            Timetables.Add(new TimetableStruct(ConfigDS, false, sendMessage));
        }

        /// <summary>
        /// Collects the positions of frames whose IsSWDisableable or IsHWDisableable parameter is
        /// true and which hang under a send port that has a task. Each matching frame is rebuilt as
        /// a FrameStruct and located in Frames via IndexOf, which relies on FrameStruct equality.
        /// Frames not present in Frames, such as XCP frames filtered out there, are skipped.
        /// Example: a match at index 3 of the sorted Frames is stored as 4.
        /// </summary>
        private int[] CreateDisableableFrameList(bool softwareDisable, IDataStructure configDS)
        {
            List<int> slotList = new List<int>();
            string disableName = softwareDisable ? "IsSWDisableable" : "IsHWDisableable";

            foreach (IElement configFrame in configDS.GetElements(EElementType.ConfigurationFrame))
            {
                // The parameter value is cast to bool, so the element must carry a boxed bool
                // under the chosen name.
                if ((bool)configFrame.GetParameter(disableName).Value
                    && IsConnectedWithTaskAndSending(configFrame))
                {
                    FrameStruct frameStruct = new FrameStruct(configFrame);
                    int index = Frames.IndexOf(frameStruct);
                    if (index > -1)
                    {
                        slotList.Add((index + 1));
                    }
                }
            }

            // Sorting makes the array ascending, whatever order the configuration frames were
            // enumerated in.
            slotList.Sort();
            return slotList.ToArray();
        }

        /// <summary>
        /// True as soon as any send-port parent of the frame has at least one task parent. A frame
        /// with no send-port parents, or with only task-less ones, yields false.
        /// </summary>
        private bool IsConnectedWithTaskAndSending(IElement configFrame)
        {
            IList<IElement> ports = configFrame.GetParents(EElementType.SendPort);
            if (ports != null)
            {
                foreach (IElement port in ports)
                {
                    IList<IElement> tasks = port.GetParents(EElementType.Task);
                    if (tasks != null && tasks.Count > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Pairs each controller membership value with the ECUs whose ports carry the same value.
        /// Keys below zero are skipped, so -1 and lower produce no entry. Every non-negative
        /// controller membership must also appear on some send or receive port, or the
        /// ecuDictionary indexer throws KeyNotFoundException.
        /// </summary>
        private IList<IWritable> CreateSortedMembershipList(IDataStructure configDS)
        {
            List<IWritable> memberships = new List<IWritable>();
            IDictionary<int, IList<IElement>> controllerDictionary = GetMembershipControllerDictionary(configDS);
            IDictionary<int, IList<IElement>> ecuDictionary = GetMembershipEcuDictionary(configDS);
            foreach (KeyValuePair<int, IList<IElement>> controllerKeyEntry in controllerDictionary)
            {
                int key = controllerKeyEntry.Key;
                if (key > -1)
                {
                    memberships.Add(new MembershipStruct(key, ecuDictionary[key], controllerKeyEntry.Value));
                }
            }
            // Sorting relies on MembershipStruct's comparison, since the enumeration order of the
            // dictionary is not defined.
            memberships.Sort();
            return memberships;
        }

        /// <summary>
        /// Groups ECU references by the CCMembership value of send and receive ports. Each ECU is
        /// listed at most once per value, in first-seen order. Example: two send ports with
        /// membership 1 on the same ECU give one key 1 holding one ECU.
        /// </summary>
        private static IDictionary<int, IList<IElement>> GetMembershipEcuDictionary(IDataStructure configDS)
        {
            IDictionary<int, IList<IElement>> memberships = new Dictionary<int, IList<torneTec.FlexRayMM.DataManager.Interfaces.IElement>>();
            foreach (EElementType type in new EElementType[]{EElementType.SendPort, EElementType.ReceivePort})
            {
                IList<IElement> ports = configDS.GetElements(type);
                foreach (IElement port in ports)
                {
                    // The cast requires a boxed int in CCMembership.
                    int key = (int)port.GetParameter("CCMembership").Value;
                    IList<IElement> ecus;
                    if (!memberships.TryGetValue(key, out ecus))
                    {
                        ecus = new List<IElement>();
                        memberships.Add(key, ecus);
                    }
                    IElement currentEcu = port.GetParameter("ECURef").Value as IElement;
                    if (!ecus.Contains(currentEcu))
                    {
                        ecus.Add(currentEcu);
                    }
                }
            }
            return memberships;
        }

        /// <summary>
        /// Groups controller configuration elements by their CCMembership value; the Contains check
        /// keeps each controller only once per key.
        /// </summary>
        private static IDictionary<int, IList<IElement>> GetMembershipControllerDictionary(IDataStructure configDS)
        {
            IDictionary<int, IList<IElement>> memberships = new Dictionary<int, IList<torneTec.FlexRayMM.DataManager.Interfaces.IElement>>();
            IList<IElement> configControllers = configDS.GetElements(EElementType.ControllerConfiguration);
            foreach (IElement controller in configControllers)
            {
                int key = (int)controller.GetParameter("CCMembership").Value;
                IList<IElement> controllers;
                if (!memberships.TryGetValue(key, out controllers))
                {
                    controllers = new List<IElement>();
                    memberships.Add(key, controllers);
                }
                if (!controllers.Contains(controller))
                {
                    controllers.Add(controller);
                }
            }
            return memberships;
        }

        /// <summary>
        /// Gathers the configuration frames under every task's receive ports and then its send
        /// ports. It skips XCP frames when an XCP master node is defined and drops duplicates by
        /// FrameStruct equality. It counts dynamic event send frames into txFrameCount and then
        /// sorts; the count does not depend on the sort. CreateDisableableFrameList later looks
        /// frames up by their position in this sorted list.
        /// </summary>
        private IList<IWritable> CreateSortedFrameList(IDataStructure ConfigDS)
        {
            bool isXcpMasterEcuDefined = IsXcpMasterEcuDefined(ConfigDS);

            List<IWritable> FrameList = new List<IWritable>();

            IList<IElement> TaskList = ConfigDS.GetElements(EElementType.Task);
            foreach (IElement Task in TaskList)
            {
                InsertFramesUnderTaskConnectedWithPortsOfTypeIntoList(FrameList, Task, EElementType.ReceivePort,
                                                                      isXcpMasterEcuDefined);
                InsertFramesUnderTaskConnectedWithPortsOfTypeIntoList(FrameList, Task, EElementType.SendPort,
                                                                      isXcpMasterEcuDefined);
            }

            // Reset before counting so the field reflects only this list.
            txFrameCount = 0;
            // The foreach casts each item to FrameStruct, which holds because only FrameStruct
            // instances are added above.
            foreach (FrameStruct intermediateFrame in FrameList)
            {
                if (intermediateFrame.IsDynamicEventSendFrame())
                {
                    txFrameCount++;
                }
            }

            FrameList.Sort();

            return FrameList;
        }

        /// <summary>
        /// Takes each FIBEX LPDU whose FrameContentType is XcpMasterToSlave or XcpSlaveToMaster,
        /// wraps it as an XCPFrameStruct, keeps the first of any equal ones and sorts. This list is
        /// built whether or not an XCP master node is set.
        /// </summary>
        private IList<IWritable> CreateSortedXCPFrameList(IDataStructure FIBEXDS)
        {
            List<IWritable> FrameList = new List<IWritable>();

            IList<IElement> LPdus = FIBEXDS.GetElements(EElementType.Lpdu);
            foreach (IElement xcpLPdu in LPdus)
            {
                EFrameContentType contentType = (EFrameContentType)xcpLPdu.GetParameter("FrameContentType").Value;
                if ((contentType == EFrameContentType.XcpMasterToSlave) || (contentType == EFrameContentType.XcpSlaveToMaster))
                {
                    XCPFrameStruct xcpFrame = new XCPFrameStruct(xcpLPdu);
                    if (!FrameList.Contains(xcpFrame))
                    {
                        FrameList.Add(xcpFrame);
                    }
                }
            }
            FrameList.Sort();
            return FrameList;
        }

        /// <summary>
        /// Gathers signal instances under each task's receive ports and then its send ports,
        /// without duplicates by SignalStruct equality. When an XCP master node is set, instances
        /// whose mapping only reaches XCP frames are left out. The list is not sorted, so it keeps
        /// discovery order.
        /// </summary>
        private IList<IWritable> CreateSignalList(IDataStructure ConfigDS, SLDataGeneratorSettings settings)
        {
            bool isXcpMasterEcuDefined = IsXcpMasterEcuDefined(ConfigDS);

            List<IWritable> SignalList = new List<IWritable>();

            IList<IElement> TaskList = ConfigDS.GetElements(EElementType.Task);
            foreach (IElement Task in TaskList)
            {
                InsertSignalsUnderTaskConnectedWithPortsOfTypeIntoList(SignalList, Task, EElementType.ReceivePort,
                                                                       settings, isXcpMasterEcuDefined);
                InsertSignalsUnderTaskConnectedWithPortsOfTypeIntoList(SignalList, Task, EElementType.SendPort,
                                                                       settings, isXcpMasterEcuDefined);
            }
            return SignalList;
        }

        /// <summary>
        /// Groups the ports of all tasks by the Id of their ECURef and skips XCP-only ports when an
        /// XCP master node is set. It then builds one ECUStruct per group, using the Frames and
        /// Signals lists that are already built.
        /// </summary>
        private IList<IWritable> CreateECUList(IDataStructure ConfigDS, SLDataGeneratorSettings settings)
        {
            Dictionary<string, IList<IElement>> ECUPorts = new Dictionary<string, IList<IElement>>();
            List<IWritable> ECUList = new List<IWritable>();

            bool isXcpMasterEcuDefined = IsXcpMasterEcuDefined(ConfigDS);

            IList<IElement> TaskList = ConfigDS.GetElements(EElementType.Task);
            foreach (IElement Task in TaskList)
            {
                InsertECUPortsUnderTaskConnectedWithPortsOfTypeIntoDictionary(ECUPorts, Task, EElementType.ReceivePort,
                                                                              isXcpMasterEcuDefined);
                InsertECUPortsUnderTaskConnectedWithPortsOfTypeIntoDictionary(ECUPorts, Task, EElementType.SendPort,
                                                                              isXcpMasterEcuDefined);
            }

            foreach (IList<IElement> ECU in ECUPorts.Values)
            {
                // Each group holds at least one port, because a key is added only together with a
                // port, so ECU[0] always exists. Its ECURef gives the ECU shared by the whole
                // group.
                IElement ecuElement = (IElement)ECU[0].GetParameter("ECURef").Value;
                ECUList.Add(new ECUStruct(ecuElement, ECU, Frames, Signals, settings));

            }
            ECUList.Sort();
            return ECUList;
        }

        /// <summary>
        /// Builds an XcpECUStruct for every FIBEX ECU that has at least one XCP LPDU under a
        /// controller wrapper or connector, using the xcpFrames list already built, and sorts the
        /// result.
        /// </summary>
        private IList<IWritable> CreateXcpECUList(IDataStructure FIBEXDS, IDataStructure ConfigDS)
        {
            List<IWritable> XcpEcuList = new List<IWritable>();

            IList<IElement> fibexEcus = FIBEXDS.GetElements(EElementType.Ecu);
            foreach (IElement fibexEcu in fibexEcus)
            {
                if (ECUHandlesXCPFrames(fibexEcu))
                {
                    XcpECUStruct xcpEcu = new XcpECUStruct(fibexEcu, xcpFrames, ConfigDS);
                    XcpEcuList.Add(xcpEcu);
                }
            }

            XcpEcuList.Sort();
            return XcpEcuList;
        }

        /// <summary>
        /// Scans the ControllerWrapper children and then the Connector children of the ECU. It
        /// returns true on the first LPDU whose FrameContentType equals either XCP content type;
        /// Equals compares the boxed value with the enum value.
        /// </summary>
        private bool ECUHandlesXCPFrames(IElement ecu)
        {
            foreach (EElementType type in new EElementType[] { EElementType.ControllerWrapper, EElementType.Connector })
            {
                foreach (IElement connector in ecu.GetChilds(type))
                {
                    foreach (IElement xcpFrame in connector.GetChilds(EElementType.Lpdu))
                    {
                        if (xcpFrame.GetParameter("FrameContentType").Value.Equals(EFrameContentType.XcpMasterToSlave) ||
                            xcpFrame.GetParameter("FrameContentType").Value.Equals(EFrameContentType.XcpSlaveToMaster))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Appends each port of the given type under the task to the list for its ECU Id, creating
        /// that list on first use. When an XCP master node is set, ports whose frames are all XCP
        /// are skipped; a port with no frames at all also counts as XCP-only.
        /// </summary>
        private static void InsertECUPortsUnderTaskConnectedWithPortsOfTypeIntoDictionary(IDictionary<string, IList<IElement>> ECUPorts, IElement Task, EElementType PortType, bool isXcpMasterEcuDefined)
        {
            IList<IElement> TaskPortList = Task.GetChilds(PortType);
            foreach (IElement Port in TaskPortList)
            {
                if (!(isXcpMasterEcuDefined && IsOnlyXcpPort(Port)))
                {
                    IElement EcuRef = (IElement)Port.GetParameter("ECURef").Value;

                    IList<IElement> PortList;
                    if (!ECUPorts.ContainsKey(EcuRef.Id))
                    {
                        PortList = new List<IElement>();
                        ECUPorts.Add(EcuRef.Id, PortList);
                    }
                    else
                    {
                        PortList = ECUPorts[EcuRef.Id];
                    }
                    PortList.Add(Port);
                }
            }
        }

        /// <summary>
        /// Adds a FrameStruct for each configuration frame under ports of the given type, unless it
        /// is an XCP frame and an XCP master node is set. Contains uses FrameStruct equality, so a
        /// frame reachable through several ports or tasks is added once.
        /// </summary>
        private static void InsertFramesUnderTaskConnectedWithPortsOfTypeIntoList(List<IWritable> FrameList, IElement Task, EElementType PortType,
                                                                                  bool isXcpMasterEcuDefined)
        {
            IList<IElement> PortList = Task.GetChilds(PortType);
            foreach (IElement Port in PortList)
            {
                IList<IElement> FrameRefList = Port.GetChilds(EElementType.ConfigurationFrame);
                foreach (IElement FrameRef in FrameRefList)
                {
                    if (!(isXcpMasterEcuDefined && IsXcpFrame(FrameRef)))
                    {
                        FrameStruct NewFrame = new FrameStruct(FrameRef);
                        if (!FrameList.Contains(NewFrame))
                        {
                            FrameList.Add(NewFrame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the frame's ECUFrameRef to the referenced frame and checks its FrameContentType
        /// against the two XCP content types; ECUFrameRef must hold an IElement.
        /// </summary>
        private static bool IsXcpFrame(IElement configFrame)
        {
            IElement configFrameRef = configFrame.GetParameter("ECUFrameRef").Value as IElement;
            EFrameContentType contentType = (EFrameContentType)configFrameRef.GetParameter("FrameContentType").Value;
            return (contentType == EFrameContentType.XcpMasterToSlave) || (contentType == EFrameContentType.XcpSlaveToMaster);
        }

        /// <summary>
        /// Reads the first PortFolder element as the holder of global parameters, so at least one
        /// must exist. An XCP master counts as defined whenever its XCPMasterNodeId value is
        /// non-null. Each of the three list builders evaluates this separately.
        /// </summary>
        private bool IsXcpMasterEcuDefined(IDataStructure configDataStructure)
        {
            IElement globalParams = configDataStructure.GetElements(EElementType.PortFolder)[0];
            return globalParams.GetParameter("XCPMasterNodeId").Value != null;
        }

        /// <summary>
        /// For each port of the given type under the task, wraps every signal instance as a
        /// SignalStruct tied to that port. It adds the struct unless an equal one is already in the
        /// list.
        /// </summary>
        private static void InsertSignalsUnderTaskConnectedWithPortsOfTypeIntoList(List<IWritable> SignalList, IElement Task, EElementType PortType,
                                                                                   SLDataGeneratorSettings settings, bool isXcpMasterEcuDefined)
        {
            IList<IElement> PortList = Task.GetChilds(PortType);
            foreach (IElement Port in PortList)
            {
                IList<IElement> SigInstList = Port.GetChilds(EElementType.SignalInstance);
                foreach (IElement SigInst in SigInstList)
                {
                    if (!(isXcpMasterEcuDefined && IsOnlyXcpSignalInstance(SigInst)))
                    {
                        SignalStruct NewSig = new SignalStruct(SigInst, Port, settings);
                        if (!SignalList.Contains(NewSig))
                        {
                            SignalList.Add(NewSig);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Goes up to the instance's first SignalToSignalInstanceMapping parent and checks every
        /// signal instance in that mapping, taking each one's first ConfigurationFrame parent. It
        /// returns false on the first non-XCP frame and true otherwise, so the instance counts as
        /// XCP-only only when the whole mapping is carried by XCP frames.
        /// </summary>
        private static bool IsOnlyXcpSignalInstance(IElement configSigInst)
        {
            foreach (IElement siblingSigInst in configSigInst.GetParents(EElementType.SignalToSignalInstanceMapping)[0].GetChilds(EElementType.SignalInstance))
            {
                IElement frame = siblingSigInst.GetParents(EElementType.ConfigurationFrame)[0];
                if (!IsXcpFrame(frame))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when every configuration frame under the port is an XCP frame; returns false on the
        /// first other frame.
        /// </summary>
        private static bool IsOnlyXcpPort(IElement configPort)
        {
            foreach (IElement frameRef in configPort.GetChilds(EElementType.ConfigurationFrame))
            {
                if (!IsXcpFrame(frameRef))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Row order here is output order, and rows with a fourth argument carry a section heading.
        /// Lists and writables are passed as built, so the sorting done in the constructor sets the
        /// order in which their elements are written.
        /// </summary>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();

            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("info", Info, RowType.Writable, "PROJECT INFORMATION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameList", Frames, RowType.Array, "FRAME DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("txFrameCount", txFrameCount, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("txStaticFrameHW", txStaticFrameHW, RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("txStaticFrameSW", txStaticFrameSW, RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("xcpFrameList", xcpFrames, RowType.Array, "XCP FRAME DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("signalList", Signals, RowType.Array, "SIGNAL DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("sync", Sync, RowType.Writable, "SYNCSERVICE DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("controller", Controllers, RowType.Array, "CONTROLLER DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("timeTable", Timetables, RowType.Array, "TIMETABLE DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("ecu", ECUs, RowType.Array, "ECU DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("xcpECU", xcpECUs, RowType.Array, "XCP ECU DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("membership", Memberships, RowType.Array, "MEMBERSHIP DEFINITION"));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("crc", crc, RowType.Writable, "CRC DEFINITION"));

            return attributeRows;
        }

        /// <summary>
        /// Number of ECUStruct entries: one per distinct ECU Id that owns a task port not excluded
        /// as XCP-only.
        /// </summary>
        public int ECUCount
        {
            get
            {
                return ECUs.Count;
            }
        }
    }

    #endregion

    #region ControllerStruct

    /// <summary>
    /// Writable view of a controller configuration element; values are read from the element each
    /// time they are requested.
    /// </summary>
    internal class ControllerStruct : IWritable, IComparable<ControllerStruct>, IComparable
    {
        private IElement m_Controller;

        public ControllerStruct(IElement Controller)
        {
            m_Controller = Controller;
        }

        /// <summary>
        /// Writes the controller's ShortName under two keys, then its numbering, module, board
        /// type, buffer count and termination setting.
        /// </summary>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();

            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("elementID", m_Controller.ShortName, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("controllerName", m_Controller.ShortName, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("controllerNo", ControllerNo, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("boardNo", BoardNo, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("controllerModule", ControllerModule, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("IOBoardType", IOBoardType, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("bufferNo", BuffersNumber, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("termEnable", TermEnable, RowType.Number));

            return attributeRows;
        }

        /// <summary>
        /// Raw TerminationMode value, which must be a boxed uint; it is written unchanged.
        /// </summary>
        private uint TermEnable
        {
            get
            {
                return (uint)m_Controller.GetParameter("TerminationMode").Value;
            }
        }

        /// <summary>
        /// Adds 1 to the stored ControllerNo, so a stored 0 is written as 1; the cast needs a boxed
        /// uint.
        /// </summary>
        private uint ControllerNo
        {
            get
            {
                return (uint)m_Controller.GetParameter("ControllerNo").Value + 1;
            }
        }

        /// <summary>
        /// Same +1 offset as ControllerNo, applied to the stored BoardNo.
        /// </summary>
        private uint BoardNo
        {
            get
            {
                return (uint)m_Controller.GetParameter("BoardNo").Value + 1;
            }
        }

        /// <summary>
        /// Converts the CCType value to its Description text when it has one.
        /// </summary>
        private string ControllerModule
        {
            get
            {
                return EnumToString(m_Controller.GetParameter("CCType").Value);
            }
        }

        /// <summary>
        /// Takes the IOBoardType of the first ECU parent, and returns null when the controller has
        /// no ECU parent.
        /// </summary>
        private string IOBoardType
        {
            get
            {
                IList<IElement> iobList = m_Controller.GetParents(EElementType.Ecu);
                if (iobList.Count > 0)
                {
                    return EnumToString(iobList[0].GetParameter("IOBoardType").Value);
                }
                return null;
            }
        }

        private uint BuffersNumber
        {
            get
            {
                return (uint)m_Controller.GetParameter("BuffersNumber").Value;
            }
        }

        /// <summary>
        /// Orders by BoardNo, then by ControllerNo. Example: board 2 controller 3 against board 2
        /// controller 1 gives 0 for the boards, then 3 - 1 = 2, so it sorts after. Both sides add
        /// 1, so the offset cancels in each difference.
        /// </summary>
        public int CompareTo(ControllerStruct other)
        {
            int compareResult = (int)(BoardNo - other.BoardNo);
            if (compareResult == 0)
            {
                compareResult = (int)(ControllerNo - other.ControllerNo);
            }
            return compareResult;
        }

        public int CompareTo(object obj)
        {
            ControllerStruct other = obj as ControllerStruct;
            if (other != null)
            {
                return this.CompareTo(other);

            }
            // A non-ControllerStruct always sorts after this one, which keeps Sort from throwing
            // on mixed lists.
            return -1;
        }

        /// <summary>
        /// Looks up the enum field named by the value and returns the text of its
        /// DescriptionAttribute, or the plain member name when it has none. Example: a member
        /// declared with [Description("X")] returns "X".
        /// </summary>
        private string EnumToString(object e)
        {
            System.Reflection.FieldInfo fi = e.GetType().GetField(e.ToString());
            System.ComponentModel.DescriptionAttribute[] attributes = (System.ComponentModel.DescriptionAttribute[])fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            if (attributes.Length > 0)
                return attributes[0].Description;
            else
                return e.ToString();
        }

        /// <summary>
        /// Reverse of EnumToString: returns the enum member whose DescriptionAttribute text equals
        /// s. If none matches, Enum.Parse treats s as a member name and throws when no member has
        /// that name.
        /// </summary>
        private object StringToEnum(Type type, string s)
        {

            foreach (System.Reflection.FieldInfo fi in type.GetFields())
            {
                System.ComponentModel.DescriptionAttribute[] attributes = (System.ComponentModel.DescriptionAttribute[])fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if (attributes.Length > 0 && attributes[0].Description.Equals(s))
                {
                    return Enum.Parse(type, fi.Name);
                }
            }
            return Enum.Parse(type, s);

        }
    }

    #endregion
}
