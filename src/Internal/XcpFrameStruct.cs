/*
 * Builds writable records for XCP frames of the communication matrix, and for each pairing of such
 * a frame with an ECU. XCPFrameStruct reads slot, base cycle, repetition, name, length, sender and
 * channels from the matrix frame through the accessor object. It computes its cycle-timing table
 * once in the constructor and uses the frame's FIBEX ID as its identity in Equals and GetHashCode.
 * XcpECUFrameStruct keeps a 1-based reference into a caller-supplied list of XCPFrameStruct
 * records, found by building a fresh XCPFrameStruct and relying on that ID equality. It also
 * stores a direction string taken from the matrix ports and a configured-status string taken from
 * the bus configuration's task ports. The frame list must therefore hold the frame records before
 * any pair record is created.
 */
namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
    using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
    using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
    using TorneTec.Hbc.Data;

    internal class XCPFrameStruct : IWritable, IComparable<XCPFrameStruct>, IComparable
    {        
        private IObjectBase m_ECUFrame;
        private IKMatrixData kMatrixData;
        private BDASAccessors accessorObj;

        /// <summary>
        /// Holds one row of cycle-timing values per transmission mode considered. It is written as
        /// the frameCT array.
        /// </summary>
        private List<List<Double>> frameCT;

        public XCPFrameStruct(IKMatrixData kMatrixData, IObjectBase xcpFrame, BDASAccessors accessorObj)
        {
            this.m_ECUFrame = xcpFrame;
            this.kMatrixData = kMatrixData;
            this.accessorObj = accessorObj;
            this.frameCT = new List<List<Double>>();
            
            // With transmission modes, the mode 1 row comes first, and a mode 0 row follows unless
            // the frame has triggered subframes, giving one or two rows. Without transmission
            // modes there is a single row. GetAttributeRows repeats the same HasTransmissionModes
            // test to choose the frameType row.
            if (CommonHelper.HasTransmissionModes(kMatrixData, accessorObj))
            {
                frameCT.Add(CommonHelper.GetFrameCTList(kMatrixData, 1, this.m_ECUFrame, accessorObj));
                if (!CommonHelper.HasTriggeredSubframes(this.m_ECUFrame, kMatrixData, accessorObj))
                {
                    frameCT.Add(CommonHelper.GetFrameCTList(kMatrixData, 0, this.m_ECUFrame, accessorObj));
                }
            }
            else
            {
                // ChannelID is read inside the constructor, so m_ECUFrame and accessorObj must
                // already be assigned above this call.
                frameCT.Add(CommonHelper.GetFrameCTList_WOT(kMatrixData, this.m_ECUFrame, this.ChannelID, accessorObj));
            }
        }

        public string[] GetFrameTypes(IObjectBase ecuFrame, BDASAccessors accessorObj)
        {
            List<String> types = new List<String>();
            // The mode 1 type comes first and the mode 0 type second, the same order the
            // constructor uses for frameCT.
            types.Add(FrameTypeTMTrue);
            types.Add(FrameTypeTMFalse);
            return types.ToArray();
        }

        public string[] GetFrameTypes_WOT(IObjectBase ecuFrame, BDASAccessors accessorObj)
        {
            List<String> types = new List<String>();
            // Without transmission modes, one triggering type is derived for this record's frame
            // on its concatenated channel ID.
            EFrameTriggeringType type = CommonHelper.GetTriggeringType_WOT(this.m_ECUFrame, this.kMatrixData, this.ChannelID, accessorObj);
            types.Add(CommonHelper.EnumToString(type));
            return types.ToArray();
        }

        public string ElementID
        {
            get
            {
                String append = String.Empty;
                // Slot 10, base cycle 0 and repetition 4 give "10_0_4". For a PDU-based file
                // format with frame name F1, the ID becomes "10_0_4_F1".
                if (CommonHelper.IsPDUBasedFileFormat(this.m_ECUFrame, accessorObj))
                {
                    append = "_" + this.FrameName;
                }
                return this.FrameID + "_" + this.FrameBC + "_" + this.FrameCR + append;
            }
        }

        public string FIBEXID
        {
            get
            {
                // This ID is the same value that Equals compares and GetHashCode hashes.
                return this.accessorObj.KMatrixFrameIfc.Data.Id.GetValue(this.m_ECUFrame);
            }
        }

        public string FrameName
        {
            get
            {
                return this.accessorObj.KMatrixShortNameAccessor.GetValue(this.m_ECUFrame);
            }
        }

        public int FrameID
        {
            get
            {
                return this.accessorObj.KMatrixFrameIfc.Data.SlotId.GetValue(this.m_ECUFrame).Value;
            }
        }

        public int FrameBC
        {
            get
            {
                return this.accessorObj.KMatrixFrameIfc.Data.BaseCycle.GetValue(this.m_ECUFrame).Value;
            }
        }

        public int FrameCR
        {
            get
            {
                return this.accessorObj.KMatrixFrameIfc.Data.CycleRepetition.GetValue(this.m_ECUFrame).Value;
            }
        }

        public string ChannelID
        {
            get
            {
                // Channel names are concatenated in the order GetConnectedChannels returns them,
                // with no separator. Channels A and B give "AB", a single channel gives just its
                // name, and no channels give an empty string.
                IList<IObjectBase> connChannels = CommonHelper.GetConnectedChannels(this.m_ECUFrame, this.accessorObj);
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                foreach (IObjectBase channel in connChannels)
                {
                    builder.Append(this.accessorObj.KMatrixChannelIfc.Data.FlexRayChannelName.GetValue(channel));
                }
                return builder.ToString();
            }
        }

        public string FrameTypeTMTrue
        {
            get
            {
                // 1 and 0 select the transmission mode, the same values the constructor passes to
                // GetFrameCTList.
                EFrameTriggeringType type =  CommonHelper.GetTriggeringType(this.m_ECUFrame, 1, this.accessorObj);
                return CommonHelper.EnumToString(type);
            }
        }
        
        public string FrameTypeTMFalse
        {
            get
            {
                EFrameTriggeringType type = CommonHelper.GetTriggeringType(this.m_ECUFrame, 0, this.accessorObj);
                return CommonHelper.EnumToString(type);
            }
        }

        public string SendECUName
        {
            get
            {
                // A null port set gives "<not_defined>". Exactly one out port gives the short name
                // of that port's first ECU. Zero or several out ports give "<XCP_node>".
                IEnumerable<IObjectBase> ports = this.accessorObj.KMatrixFrameIfc.Relations.IsChildOfKMatrixOutPort.Children(this.m_ECUFrame);
                if (ports != null)
                {
                    if (ports.Count() == 1)
                    {
                        IObjectBase port = ports.First();
                        // First throws InvalidOperationException when the single out port has no
                        // ECU child.
                        IObjectBase ecu = this.accessorObj.KMatrixOutPortIfc.Relations.IsChildOfKMatrixECU.Children(port).First();
                        return this.accessorObj.KMatrixShortNameAccessor.GetValue(ecu);
                    }
                    else
                    {
                        return "<XCP_node>";
                    }
                }
                return "<not_defined>";
            }
        }

        public int FrameLength
        {
            get
            {
                return this.accessorObj.KMatrixFrameIfc.Data.PayloadLength.GetValue(this.m_ECUFrame).Value;
            }
        }

        public string XCPFrameType
        {
            get
            {
                return this.accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(this.m_ECUFrame).ToString();
            }
        }

        public string Direction
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Two records built separately for the same matrix frame are equal because their FIBEX IDs
        /// match; GetIndexOfFrameInList depends on this. other must not be null.
        /// </summary>
        public bool Equals(XCPFrameStruct other)
        {
            String otherId = this.accessorObj.KMatrixFrameIfc.Data.Id.GetValue(other.m_ECUFrame);
            String ownId = this.accessorObj.KMatrixFrameIfc.Data.Id.GetValue(this.m_ECUFrame);
            return otherId.Equals(ownId);
        }

        public override bool Equals(object obj)
        {
            return 
                obj is XCPFrameStruct && 
                this.Equals((XCPFrameStruct)obj);
        }

        /// <summary>
        /// Hashes the same ID that Equals compares, so equal records give equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.accessorObj.KMatrixFrameIfc.Data.Id.GetValue(this.m_ECUFrame).GetHashCode();
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();

            // Rows are written in a fixed order; frameCT and frameType are arrays and the rest are
            // scalars.
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("elementID", this.ElementID, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameID", this.FrameID, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameBC", this.FrameBC, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameCR", this.FrameCR, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameCT", CommonHelper.ConvertListToArray(this.frameCT), RowType.Array));
            if (CommonHelper.HasTransmissionModes(this.kMatrixData, this.accessorObj))
            {
                attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameType", this.GetFrameTypes(this.m_ECUFrame, this.accessorObj), RowType.Array));
            }
            else
            {
                attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameType", this.GetFrameTypes_WOT(this.m_ECUFrame, this.accessorObj), RowType.Array));
            }
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("sendECUName", this.SendECUName, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("channelID", this.ChannelID, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("fibexID", this.FIBEXID, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameName", this.FrameName, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameLength", this.FrameLength, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("xcpFrameType", this.XCPFrameType, RowType.String));
            
            return attributeRows;
        }

        public int CompareTo(XCPFrameStruct other)
        {
            // The primary key is the element ID string, compared culture-sensitively, so "10_0_4"
            // (slot 10) sorts before "9_0_1" (slot 9). Only when the two strings are equal does
            // the order fall back to slot ID and then base cycle, each by subtraction.
            int result = this.ElementID.CompareTo(other.ElementID);

            if (result == 0)
            {
                int otherID =  this.accessorObj.KMatrixFrameIfc.Data.SlotId.GetValue(other.m_ECUFrame).Value;
                int thisID =  this.accessorObj.KMatrixFrameIfc.Data.SlotId.GetValue(this.m_ECUFrame).Value;
                result = thisID - otherID;
                if (result == 0)
                {
                    int otherBC = this.accessorObj.KMatrixFrameIfc.Data.BaseCycle.GetValue(other.m_ECUFrame).Value;
                    int thisBC = this.accessorObj.KMatrixFrameIfc.Data.BaseCycle.GetValue(this.m_ECUFrame).Value;
                    result = thisBC - otherBC;
                }
            }

            return result;
        }

        public int CompareTo(object obj)
        {
            if (obj is XCPFrameStruct)
            {
                return this.CompareTo((XCPFrameStruct)obj);
            }

            // Null or another type gives -1 here, whereas XcpECUFrameStruct returns 1 in the same
            // case.
            return -1;
        }
    }

    /// <summary>
    /// Pairs one XCP frame with one ECU. Its rows are the frame's 1-based reference into the
    /// caller's list, the possible direction and the configured status.
    /// </summary>
    internal class XcpECUFrameStruct : IWritable, IComparable<XcpECUFrameStruct>, IComparable
    {
        private IObjectBase xcpFrame;
        private IObjectBase ecu;
        /// <summary>
        /// frameRef is fixed at construction, so reordering this list afterwards makes frameRef
        /// point at a different record. CompareTo reads from this list through frameRef.
        /// </summary>
        private IList<IWritable> xcpFrameList;
        private IKMatrixData kMatrixData;
        private BDASAccessors accessorObj;

        /// <summary>
        /// frameRef, possibleDirection and configured are computed once in the constructor and
        /// never recomputed; the public properties only return them.
        /// </summary>
        private int frameRef;
        private string possibleDirection;
        private string configured;
     
        public XcpECUFrameStruct(IKMatrixData lkMatrixData, IObjectBase xcpFrame, IObjectBase ecu, IList<IWritable> xcpFrameList, BDASAccessors accessorObj)
        {
            this.xcpFrame = xcpFrame;
            this.ecu = ecu;
            this.xcpFrameList = xcpFrameList;
            this.accessorObj = accessorObj;

            // kMatrixData must be assigned before GetIndexOfFrameInList, because that method
            // passes it to the XCPFrameStruct it builds for the lookup.
            this.kMatrixData = lkMatrixData;
            this.frameRef = this.GetIndexOfFrameInList();
            this.possibleDirection = this.GetPossibleDirection();
            this.configured = this.GetConfiguredStatus();
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();

            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("xcpFrameRef", this.FrameRef, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("possibleDir", this.PossibleDirection, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("configured", this.Configured, RowType.String));
            
            return attributeRows;
        }

        public int CompareTo(XcpECUFrameStruct other)
        {
            // frameRef - 1 turns the 1-based reference back into a list index. A frameRef of 0
            // (frame not found) gives index -1, and the indexer throws. If either entry is not an
            // XCPFrameStruct, the pair compares as equal.
            XCPFrameStruct first = this.xcpFrameList[this.frameRef - 1] as XCPFrameStruct;
            XCPFrameStruct second = other.xcpFrameList[other.frameRef - 1] as XCPFrameStruct;
            if (first != null && second != null)
            {
                return first.CompareTo(second);
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            XcpECUFrameStruct xcpECUFrameStruct = obj as XcpECUFrameStruct;
            if (xcpECUFrameStruct != null)
            {
                return this.CompareTo(xcpECUFrameStruct);
            }

            // Null or any other type gives 1, placing this instance after it.
            return 1;
        }

        public int FrameRef
        {
            get
            { 
                return this.frameRef;
            }
        }

        public string PossibleDirection
        {
            get
            { 
                return this.possibleDirection;
            }
        }

        public string Configured
        {
            get
            { 
                return this.configured;
            }
        }

        private string GetConfiguredStatus()
        {
            bool rx = false;
            bool tx = false;
            // Without an XCP master node on the cluster, the status is "NO" and no ports are
            // examined.
            bool isMaster = this.IsXcpMasterEcuDefined();
            StringBuilder status = new StringBuilder();
            if (isMaster)
            {
                // These are all top-level in and out ports of the bus configuration. Filtering to
                // this record's ECU happens inside XCPECUFrameIsConnectedWithPortsAndTasks.
                IEnumerable<IObjectBase> hilInPorts = this.accessorObj.BusCfgInPortIfc.TopNodes;
                IEnumerable<IObjectBase> hilOutPorts = this.accessorObj.BusCfgOutPortIfc.TopNodes;
                rx = this.XCPECUFrameIsConnectedWithPortsAndTasks(hilInPorts, this.xcpFrame);
                tx = this.XCPECUFrameIsConnectedWithPortsAndTasks(hilOutPorts, this.xcpFrame);

                // Possible results are "YES (TX/RX)", "YES (TX)", "YES (RX)" or "NO". For example,
                // tx true and rx false appends "YES (TX" and then ")".
                if (tx)
                {
                    status.Append("YES (TX");
                }
                if (rx)
                {
                    if (tx)
                    {
                        status.Append("/RX");
                    }
                    else
                    {
                        status.Append("YES (RX");
                    }
                }

                if (tx || rx)
                {
                    status.Append(")");
                }
                else
                {
                    status.Append("NO");
                }
            }
            else
            {
                status.Append("NO");
            }

            return status.ToString();
        }

        private bool XCPECUFrameIsConnectedWithPortsAndTasks(IEnumerable<IObjectBase> hilPorts, IObjectBase xcpFrame)
        {            
            IList<IObjectBase> taskPortsOfECU = new List<IObjectBase>();
            foreach (IObjectBase port in hilPorts)
            {
                // First throws when a port has no ECU reference, so every port passed in must
                // carry one.
                IObjectBase itsECU = this.accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(port).First();
                // Keeps only ports that are children of a communication task and whose ECU is this
                // record's ECU.
                if (this.accessorObj.BusCfgAbstractPortIfc.Relations.IsChildOfBusCfgCommunicationTask.Children(port).Count() > 0)
                {                    
                    if (itsECU.Equals(this.ecu))
                    {
                        taskPortsOfECU.Add(port);
                    }
                }                
            }

            // Second pass: returns true at the first bus frame whose matrix ECU frame is the XCP
            // frame. Every bus frame reached here must have an ECU frame reference, or First
            // throws.
            foreach (IObjectBase port in taskPortsOfECU)
            {
                IEnumerable<IObjectBase> allFrames = this.accessorObj.BusCfgAbstractPortIfc.Relations.IsParentOfBusCfgFrame.Children(port);
                foreach (IObjectBase frame in allFrames)
                {
                    IObjectBase itsEcuFrame = this.accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(frame).First();
                    if (itsEcuFrame.Equals(xcpFrame))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses only the matrix ports, independent of the bus configuration. An in port of the
        /// frame attached to this ECU means RX, and an out port means TX. The result is "TX/RX",
        /// "TX", "RX" or "NONE".
        /// </summary>
        private string GetPossibleDirection()
        {
            bool connectedWithRxPort = false;
            bool connectedWithTxPort = false;
            IEnumerable<IObjectBase> inPorts = this.accessorObj.KMatrixFrameIfc.Relations.IsChildOfKMatrixInPort.Children(this.xcpFrame);
            IEnumerable<IObjectBase> outPorts = this.accessorObj.KMatrixFrameIfc.Relations.IsChildOfKMatrixOutPort.Children(this.xcpFrame);
            foreach (IObjectBase rxPort in inPorts)
            {
                if (this.PortIsConnectedWithECU(rxPort, this.ecu))
                {
                    connectedWithRxPort = true;
                    // One matching port is enough, so the loop stops early; the transmit loop
                    // below does the same.
                    break;
                }
            }

            foreach (IObjectBase txPort in outPorts)
            {
                if (this.PortIsConnectedWithECU(txPort, this.ecu))
                {
                    connectedWithTxPort = true;
                    break;
                }
            }

            StringBuilder toReturn = new StringBuilder();
            if (connectedWithTxPort)
            {
                toReturn.Append("TX");
            }
            if (connectedWithRxPort)
            {
                if (connectedWithTxPort)
                {
                    toReturn.Append("/RX");
                }
                else
                {
                    toReturn.Append("RX");
                }
            }

            if (!connectedWithRxPort && !connectedWithTxPort)
            {
                toReturn.Append("NONE");
            }

            return toReturn.ToString();
        }

        private bool PortIsConnectedWithECU(IObjectBase port, IObjectBase ecu)
        {
            IEnumerable<IObjectBase> ecus = this.accessorObj.KMatrixAbstractPortIfc.Relations.IsChildOfKMatrixECU.Children(port);
            // The port counts as connected when any of its ECU parents equals the given ECU.
            return ecus.Contains(ecu);
        }

        private bool IsXcpMasterEcuDefined()
        {
            // Only the first cluster is consulted, and First throws when there is none. A master
            // counts as defined when its XCPMasterNodeId value is not null.
            IObjectBase cluster = this.accessorObj.BusCfgClusterIfc.TopNodes.First();
            return this.accessorObj.BusCfgClusterIfc.Data.XCPMasterNodeId.GetValue(cluster) != null;
        }
        
        private int GetIndexOfFrameInList()
        {
            // Builds a throw-away XCPFrameStruct only so IndexOf can match by FIBEX ID through
            // XCPFrameStruct.Equals; that constructor's frameCT work runs here too. The result is
            // 1-based, and 0 when the list holds no record for this frame.
            return this.xcpFrameList.IndexOf(new XCPFrameStruct(this.kMatrixData, this.xcpFrame, this.accessorObj)) + 1;
        }
    }
}
