/*
 * Builds the row set for one ECU: its short name, a 1 or 0 master flag, and a sorted array of
 * XcpECUFrameStruct entries. There is one entry per distinct frame on the ECU's receive and
 * transmit ports whose content type is Config or Payload_And_Config. The constructor gathers those
 * frames, wraps each with the shared XCP frame list and data structure, and sorts them. It then
 * compares the ECU's Id with the first cluster's XCPMasterNodeId. ECUs order by short name.
 */
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using System;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class XcpECUStruct : IWritable, IComparable<XcpECUStruct>, IComparable
    {
        private IElement ecu;

        private IList<IWritable> xcpFrameList;

        private IDataStructure torneTecNodeDS;

        private IList<IWritable> xcpFrames;

        /// <summary>
        /// Stored as uint 1 or 0 so that it is written as a Number row.
        /// </summary>
        private uint isXCPMaster;

        public XcpECUStruct(IElement ecu, IList<IWritable> xcpFrameList, IDataStructure torneTecNodeDS)
        {
            this.ecu = ecu;
            this.xcpFrameList = xcpFrameList;
            this.torneTecNodeDS = torneTecNodeDS;
            this.xcpFrames = new List<IWritable> ();
            this.CreateXcpECUFrameStructure ();
            this.isXCPMaster = this.IsECUConfiguredAsMaster ();
        }

        private uint IsECUConfiguredAsMaster()
        {
            IElement element = this.torneTecNodeDS.GetElements (EElementType.FlexRayCluster) [0];
            // When no master is set the value is null, Equals returns false and the flag is 0.
            string configXCPMaster = (string)element.GetParameter ("XCPMasterNodeId").Value;
            uint result;
            if (this.ecu.Id.Equals (configXCPMaster)) {
                result = 1u;
            } else {
                result = 0u;
            }
            return result;
        }

        public int CompareTo(XcpECUStruct other)
        {
            // Uses the culture-sensitive string CompareTo on short names.
            return this.ecu.ShortName.CompareTo(other.ecu.ShortName);
        }

        public int CompareTo(object obj)
        {
            XcpECUStruct xcpECUStruct = obj as XcpECUStruct;
            int result;
            // Null or any other type yields 1, which places this instance after it.
            if (xcpECUStruct == null) {
                result = 1;
            } else {
                result = this.CompareTo(xcpECUStruct);
            }
            return result;
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> list = new List<IAttributeRow> ();
            list.Add (AttributeRowFactory.CreateAttributeRow ("name", this.ecu.ShortName, RowType.String));
            list.Add (AttributeRowFactory.CreateAttributeRow ("isXCPMaster", this.isXCPMaster, RowType.Number));
            list.Add (AttributeRowFactory.CreateAttributeRow ("xcpFrame", this.xcpFrames, RowType.Array));
            return list;
        }

        private void CreateXcpECUFrameStructure()
        {
            foreach (IElement current in this.GetHandledXCPFrames()) {
                XcpECUFrameStruct item = new XcpECUFrameStruct (current, this.ecu, this.xcpFrameList, this.torneTecNodeDS);
                this.xcpFrames.Add (item);
            }
            (this.xcpFrames as List<IWritable>).Sort ();
        }

        private IList<IElement> GetHandledXCPFrames()
        {
            IList<IElement> list = new List<IElement> ();
            // Receive ports are scanned before transmit ports.
            EElementType[] portTypes = {
                EElementType.Receive_Port,
                EElementType.Transmit_Port
            };
            foreach (EElementType eType in portTypes) {
                IList<IElement> ports = this.ecu.GetChilds(eType);
                foreach (IElement port in ports) {
                    IList<IElement> frames = port.GetChilds(EElementType.ECU_Frame);
                    foreach (IElement frame in frames) {
                        EFrameContentType eFrameContentType = (EFrameContentType)frame.GetParameter("FrameContentType").Value;
                        // Only frames with Config or Payload_And_Config content are kept. Contains
                        // stops a frame reached through both a receive and a transmit port from
                        // being wrapped twice.
                        if (eFrameContentType == EFrameContentType.Config ||
                            eFrameContentType == EFrameContentType.Payload_And_Config) {
                            if (!list.Contains(frame)) {
                                list.Add(frame);
                            }
                        }
                    }
                }
            }
            return list;
        }
    }
}
