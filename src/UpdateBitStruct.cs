/*
 * Gathers, for a set of HIL ports, the 1-based positions of frames whose first PDU instance has an
 * update bit position, keeping transmit and receive positions apart. The constructor does all the
 * work. It follows each port's Port_Signal children to their ECU frame, finds that frame in the
 * shared writable frame list with a FrameStruct probe, and stores each position once.
 * GetAttributeRows then emits the two sorted lists as "tx" and "rx" array rows.
 */
using torneTec.FlexRayMM.DataManager.Interfaces;
using System.Collections.Generic;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class UpdateBitStruct : IWritable
    {
        /// <summary>
        /// Holds the positions in writableFrames, plus one, of frames reached through transmit
        /// ports; they are ascending and free of duplicates once the constructor ends.
        /// </summary>
        private List<int> txFrameIndices;

        private List<int> rxFrameIndices;

        public UpdateBitStruct(IEnumerable<IElement> ecuHilPorts, IList<IWritable> writableFrames)
        {
            this.txFrameIndices = new List<int> ();
            this.rxFrameIndices = new List<int> ();
            foreach (IElement hilPort in ecuHilPorts) {
                IList<int> list;
                // Every port whose type is not Hil_Transmit_Port is treated as a receive port.
                if (hilPort.Type == EElementType.Hil_Transmit_Port) {
                    list = this.txFrameIndices;
                } else {
                    list = this.rxFrameIndices;
                }
                IList<IElement> childs = hilPort.GetChilds (EElementType.Port_Signal);
                if (childs != null) {
                    foreach (IElement portSignal in childs) {
                        IElement ecuFrame = portSignal.GetParameter ("ECUFrameRef").Value as IElement;
                        // Only the first PDU instance is checked, so each referenced frame needs
                        // at least one.
                        IElement pduInstance = ecuFrame.GetChilds (EElementType.PDU_Instance) [0];
                        short? updateBitPosition = pduInstance.GetParameter ("PDUUpdateBitPosition").Value as short?;
                        if (updateBitPosition.HasValue) {
                            // IndexOf finds the entry equal to the probe and one is added, so the
                            // third entry gives 3 and a frame missing from the list gives 0.
                            int frameIndex = writableFrames.IndexOf (new FrameStruct (portSignal)) + 1;
                            if (!list.Contains (frameIndex)) {
                                list.Add (frameIndex);
                            }
                        }
                    }
                }
            }
            this.txFrameIndices.Sort ();
            this.rxFrameIndices.Sort ();
        }

        public bool UpdateBitsExists
        {
            get
            {
                // True when at least one port reached a frame that has an update bit position.
                return this.txFrameIndices.Count > 0 || this.rxFrameIndices.Count > 0;
            }
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> list = new List<IAttributeRow> ();
            // Both rows are always added, even when a list is empty.
            list.Add (AttributeRowFactory.CreateAttributeRow ("tx", this.txFrameIndices.ToArray (), RowType.Array));
            list.Add (AttributeRowFactory.CreateAttributeRow ("rx", this.rxFrameIndices.ToArray (), RowType.Array));
            return list;
        }
    }
}
