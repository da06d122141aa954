/*
 * Describes one frame from the viewpoint of one ECU. It records the frame's 1-based position in
 * the shared XCP frame list, the directions in which the ECU's ports carry it, and whether HIL
 * ports tied to a ComTask and to this ECU are wired to it. All three values are computed once in
 * the constructor and then only read back, so later changes to the data structure are not
 * reflected. Ordering delegates to the XCPFrameStruct held at that position in the shared list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class XcpECUFrameStruct : IWritable, IComparable<XcpECUFrameStruct>, IComparable
    {
        private IElement xcpFrame;

        private IElement ecu;

        /// <summary>
        /// Shared list whose entries are expected to be XCPFrameStruct instances; frameRef indexes
        /// into it.
        /// </summary>
        private IList<IWritable> xcpFrameList;

        private IDataStructure torneTecNodeDS;

        /// <summary>
        /// The 1-based position of xcpFrame in xcpFrameList, or 0 when the frame is not in the
        /// list.
        /// </summary>
        private int frameRef;

        private string possibleDirection;

        private string configured;

        public XcpECUFrameStruct(IElement xcpFrame, IElement ecu, IList<IWritable> xcpFrameList, IDataStructure ds)
        {
            this.xcpFrame = xcpFrame;
            this.ecu = ecu;
            this.xcpFrameList = xcpFrameList;
            this.torneTecNodeDS = ds;
            // The list must be assigned before the index lookup, and the data structure before the
            // configured status, so these calls come after the assignments.
            this.frameRef = this.GetIndexOfFrameInList();
            this.possibleDirection = this.GetPossibleDirection();
            this.configured = this.GetConfiguredStatus();
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> list = new List<IAttributeRow> ();
            list.Add(AttributeRowFactory.CreateAttributeRow("xcpFrameRef", this.FrameRef, RowType.Number));
            list.Add(AttributeRowFactory.CreateAttributeRow("possibleDir", this.PossibleDirection, RowType.String));
            list.Add(AttributeRowFactory.CreateAttributeRow("configured", this.Configured, RowType.String));
            return list;
        }

        public int CompareTo(XcpECUFrameStruct other)
        {
            // Subtracting one turns the position back into a list index, so frameRef must be at
            // least 1. If either entry is not an XCPFrameStruct, the two compare as equal.
            XCPFrameStruct thisFrame = this.xcpFrameList [this.frameRef - 1] as XCPFrameStruct;
            XCPFrameStruct otherFrame = other.xcpFrameList [other.frameRef - 1] as XCPFrameStruct;
            int result;
            if (thisFrame != null && otherFrame != null) {
                result = thisFrame.CompareTo(otherFrame);
            } else {
                result = 0;
            }
            return result;
        }

        public int CompareTo(object obj)
        {
            XcpECUFrameStruct xcpECUFrameStruct = obj as XcpECUFrameStruct;
            int result;
            // Null or any other type yields 1, which places this instance after it.
            if (xcpECUFrameStruct == null) {
                result = 1;
            } else {
                result = this.CompareTo(xcpECUFrameStruct);
            }
            return result;
        }

        private string GetConfiguredStatus()
        {
            bool txConnected = false;
            bool rxConnected = false;
            bool masterDefined = this.IsXcpMasterEcuDefined(this.torneTecNodeDS);
            StringBuilder stringBuilder = new StringBuilder();
            // Without an XCP master on the first cluster, the status is "NO" whatever the port
            // wiring.
            if (masterDefined) {
                IList<IElement> receivePorts = this.torneTecNodeDS.GetElements(EElementType.Hil_Receive_Port);
                IList<IElement> transmitPorts = this.torneTecNodeDS.GetElements(EElementType.Hil_Transmit_Port);
                rxConnected = this.XCPECUFrameIsConnectedWithPortsAndTasks(receivePorts, this.xcpFrame);
                txConnected = this.XCPECUFrameIsConnectedWithPortsAndTasks(transmitPorts, this.xcpFrame);
                if (txConnected) {
                    stringBuilder.Append("YES (TX");
                }
                if (rxConnected) {
                    if (txConnected) {
                        stringBuilder.Append("/RX");
                    } else {
                        stringBuilder.Append("YES (RX");
                    }
                }
                // Possible results are "YES (TX)", "YES (RX)", "YES (TX/RX)" and "NO". For
                // example, TX alone appends "YES (TX" and then the closing parenthesis.
                if (txConnected || rxConnected) {
                    stringBuilder.Append(")");
                } else {
                    stringBuilder.Append("NO");
                }
            } else {
                stringBuilder.Append("NO");
            }
            return stringBuilder.ToString();
        }

        private bool XCPECUFrameIsConnectedWithPortsAndTasks(IList<IElement> hilPorts, IElement xcpFrame)
        {
            IList<IElement> list = new List<IElement> ();
            // The first pass keeps only ports that have at least one ComTask parent and whose
            // ECURef parameter equals this ECU.
            foreach (IElement hilPort in hilPorts) {
                IList<IElement> parents = hilPort.GetParents(EElementType.ComTask);
                if (parents.Count > 0 && hilPort.GetParameter("ECURef").Value.Equals(this.ecu)) {
                    list.Add(hilPort);
                }
            }
            foreach (IElement connectedPort in list) {
                IList<IElement> childs = connectedPort.GetChilds(EElementType.Port_Signal);
                foreach (IElement portSignal in childs) {
                    // Matches against the xcpFrame field and returns at the first Port_Signal that
                    // references it.
                    if (portSignal.GetParameter("ECUFrameRef").Value.Equals(this.xcpFrame)) {
                        return true;
                    }
                }
            }
            return false;
        }

        private string GetPossibleDirection()
        {
            bool isTx = false;
            bool isRx = false;
            IList<IElement> receivePorts = this.xcpFrame.GetParents(EElementType.Receive_Port);     //input port of ecu frame
            IList<IElement> transmitPorts = this.xcpFrame.GetParents(EElementType.Transmit_Port);   //output port of ecu frame
            // The frame counts as received if any of its receive-port parents belongs to this ECU,
            // and as sent in the same way for transmit ports; each loop stops at the first match.
            foreach (IElement port in receivePorts) {
                if (this.PortIsConnectedWithECU(port, this.ecu)) {
                    isRx = true;
                    break;
                }
            }
            foreach (IElement port in transmitPorts) {
                if (this.PortIsConnectedWithECU(port, this.ecu)) {
                    isTx = true;
                    break;
                }
            }
            string result;
            StringBuilder stringBuilder = new StringBuilder ();
            if (isTx) {
                stringBuilder.Append ("TX");
            }
            if (isRx) {
                if (isTx) {
                    stringBuilder.Append ("/RX");
                } else {
                    stringBuilder.Append ("RX");
                }
            }
            // Results are "TX", "RX", "TX/RX" or "NONE".
            if (!isRx && !isTx) {
                stringBuilder.Append ("NONE");
            }
            result = stringBuilder.ToString ();
            return result;
        }

        private bool PortIsConnectedWithECU(IElement port, IElement ecu)
        {
            // A port belongs to the ECU when the ECU is among its Network_Node parents.
            IList<IElement> parents = port.GetParents(EElementType.Network_Node);
            return parents.Contains(ecu);
        }

        private bool IsXcpMasterEcuDefined(IDataStructure configDataStructure)
        {
            // Checks only the first FlexRayCluster; a master is defined when XCPMasterNodeId holds
            // any non-null value.
            IElement element = configDataStructure.GetElements(EElementType.FlexRayCluster) [0];
            return !(element.GetParameter("XCPMasterNodeId").Value == null);
        }

        private int GetIndexOfFrameInList()
        {
            // The probe matches by element Id, and the -1 that IndexOf returns for a missing frame
            // becomes 0.
            return this.xcpFrameList.IndexOf(new XCPFrameStruct(this.xcpFrame)) + 1;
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
    }
}
