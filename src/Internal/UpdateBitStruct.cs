/*
 * Finds which frames on an ECU's ports carry a PDU update bit and lists their 1-based positions in
 * the writable frame list, split into transmit and receive. For each receive frame it also records
 * a flag telling whether its update bit is ignored. The constructor does all the work.
 * GetAttributeRows emits the tx, rx and rxIgnore rows, and UpdateBitsExists reports whether either
 * index list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using IObjectBase = TorneTec.Hbc.Data.IObjectBase;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    internal class UpdateBitStruct : IWritable
    {
        public UpdateBitStruct(IBusCfgData lbusCfgData, IKMatrixData lkMatrixData, IEnumerable<IObjectBase> ecuHilPorts, IList<IWritable> writableFrames, BDASAccessors accessorObj)
        {
            this.txFrameIndices = new List<int>();
            this.rxFrameIndices = new List<int>();
            this.rxIgnoreUpdateBitFlags = new List<int>();

            foreach (IObjectBase ecuHilPort in ecuHilPorts)
            {
                List<int> frameIndices;
                // Ports handled by the out-port interface count as transmit, and every other port
                // counts as receive.
                if (accessorObj.BusCfgOutPortIfc.CanHandleEntity(ecuHilPort))
                {
                    frameIndices = this.txFrameIndices;
                }
                else
                {
                    frameIndices = this.rxFrameIndices;
                }

                IEnumerable<IObjectBase> frames = accessorObj.BusCfgAbstractPortIfc.Relations.IsParentOfBusCfgFrame.Children(ecuHilPort);
                // A null frame relation skips the port.
                if (frames != null)
                {
                    foreach (IObjectBase frame in frames)
                    {
                        // The frame leads to its ECU frame and then to its absolutely scheduled
                        // timing. Each First() throws if its relation is empty.
                        IObjectBase ecuFrame = accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(frame).First();
                        IObjectBase timing = accessorObj.KMatrixFrameIfc.Relations.IsParentOfKMatrixAbsolutelyScheduledTiming.Children(ecuFrame).First();
                        object position = accessorObj.KMatrixAbsolutelyScheduledTimingIfc.Data.PDUUpdateBitPosition.GetValue(timing);
                        if (position != null)
                        {
                            int updateBitPosition = Convert.ToInt32(position);
                            // A null position or -1 means the frame has no update bit. Any other
                            // value, e.g. 7, adds the frame.
                            if (updateBitPosition != -1)
                            {
                                // The index is 1-based, so a frame that is not found gives 0.
                                int frameListIdx = writableFrames.IndexOf(new FrameStruct(lbusCfgData, lkMatrixData, frame, accessorObj)) + 1;
                                // Duplicates are dropped, so a frame reached through several ports
                                // of the same direction appears once.
                                if (!frameIndices.Contains(frameListIdx))
                                {
                                    frameIndices.Add(frameListIdx);
                                }
                            }
                        }
                    }
                }
            }

            this.txFrameIndices.Sort();
            this.rxFrameIndices.Sort();
            foreach (int rxFrameIdx in this.rxFrameIndices)
            {
                // Subtracting 1 turns the 1-based index back into a list position. The entry must
                // be a FrameStruct, or the cast throws.
                FrameStruct fs = (FrameStruct)writableFrames[rxFrameIdx - 1];
                // Frames without an ignore value add 0, so rxIgnore stays aligned with rx.
                this.rxIgnoreUpdateBitFlags.Add(Convert.ToInt32(fs.IgnoreUpdateBit.GetValueOrDefault()));
            }
        }

        public bool UpdateBitsExists
        {
            get
            {
                // True when at least one transmit or receive frame has an update bit.
                return (this.txFrameIndices.Count > 0) || (this.rxFrameIndices.Count > 0);
            }
        }

        private List<int> txFrameIndices;

        private List<int> rxFrameIndices;

        /// <summary>
        /// Holds 1 where the receive frame's update bit is ignored and 0 otherwise, in the same
        /// sorted order as rxFrameIndices.
        /// </summary>
        private List<int> rxIgnoreUpdateBitFlags;

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attrList = new List<IAttributeRow>();
            attrList.Add(AttributeRowFactory.CreateAttributeRow("tx", this.txFrameIndices.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rx", this.rxFrameIndices.ToArray(), RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rxIgnore", this.rxIgnoreUpdateBitFlags.ToArray(), RowType.Array));
            return attrList;
        }
    }
}
