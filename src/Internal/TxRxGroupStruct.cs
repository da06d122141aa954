/*
 * Sorts the frames of one configuration into transmit and receive lists, each split into
 * signal-bearing entries and raw-frame entries. The constructor walks the frame/port pairs once
 * and hands each pair to CommonHelper together with the lists for its direction. It then sorts all
 * four lists and links the signal and raw lists per direction. GetAttributeRows is virtual, so a
 * derived class can add rows around the four it emits.
 */
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using IObjectBase = TorneTec.Hbc.Data.IObjectBase;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    internal class TxRxGroupStruct : IWritable
    {
        private List<IWritable> rx;

        private List<IWritable> tx;

        private List<IWritable> rxRaw;

        private List<IWritable> txRaw;

        private BDASAccessors accessorObj;

        public TxRxGroupStruct(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase ECU, IList<FramePortPair> ConfigFrames, IList<IWritable> FrameList, IList<IWritable> SignalList, SLDataGeneratorSettings settings, BDASAccessors accessorObj)
        {
            this.accessorObj = accessorObj;
            // Holds the second-channel partners of sent common-buffer frames, so that when a
            // partner appears later in ConfigFrames it is skipped instead of being listed twice.
            IList<IObjectBase> framesWithTwoChannels = new List<IObjectBase>();
            this.rx = new List<IWritable>();
            this.tx = new List<IWritable>();
            this.rxRaw = new List<IWritable>();
            this.txRaw = new List<IWritable>();

            foreach (FramePortPair FramePair in ConfigFrames)
            {
                // Only sent, unmonitored frames in common buffer mode take part in the partner
                // deduplication. Every other pair goes straight to the list insertion.
                if (CommonDMChecker.GetCommonBufferModeFrom(FramePair.Frame) && !FramePair.IsMonitored && FramePair.IsSended)
                {
                    if (framesWithTwoChannels.Contains(FramePair.Frame))
                    {
                        continue;
                    }

                    // First() throws if the frame has no related frame on the second channel.
                    framesWithTwoChannels.Add(accessorObj.BusCfgFrameIfc.Relations.RelatedHILFrameOnTheSecondChannel.Children(FramePair.Frame).First());
                }

                IList<IWritable> ioList;
                IList<IWritable> rawList;
                // A pair that is not sent goes to the rx and rxRaw lists, and a sent pair goes to
                // tx and txRaw.
                if (!FramePair.IsSended)
                {
                    ioList = this.rx;
                    rawList = this.rxRaw;
                }
                else
                {
                    ioList = this.tx;
                    rawList = this.txRaw;
                }

                CommonHelper.InsertInListIfFrameWithSignals(busCfgData, kMatrixData, FramePair.Frame, ECU, FramePair.ConnectedApplicationTask, !FramePair.IsSended, FramePair.IsMonitored, GetParentFrameMapping(FramePair, accessorObj), FrameList, SignalList, settings, ioList, accessorObj);
                CommonHelper.InsertInListIfRawFrame(busCfgData, kMatrixData, FramePair.Frame, !FramePair.IsSended, FrameList, rawList, accessorObj);
            }

            // Sorting uses the items' default comparison. The PDU/raw links are set afterwards, on
            // the final order of both lists.
            this.rx.Sort();
            this.tx.Sort();
            this.txRaw.Sort();
            this.rxRaw.Sort();
            CommonHelper.SetPDUAndPDURawRef(this.rx, this.rxRaw);
            CommonHelper.SetPDUAndPDURawRef(this.tx, this.txRaw);
        }

        /// <summary>
        /// PDU content maps to Frame regardless of direction. Otherwise a sent frame maps to ECU
        /// and a received frame maps to Configuration.
        /// </summary>
        private static ParentFrameMapping GetParentFrameMapping(FramePortPair FramePair, BDASAccessors accessorObj)
        {
            if (MonitorStruct.GetFrameContentType(FramePair.Frame, accessorObj) == EFrameContentType.PDU)
            {
                return ParentFrameMapping.Frame;
            }

            if (FramePair.IsSended)
            {
                return ParentFrameMapping.ECU;
            }

            return ParentFrameMapping.Configuration;
        }

        /// <summary>
        /// Emits the four rows in a fixed order: tx, rx, txRaw, rxRaw.
        /// </summary>
        public virtual IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attrList = new List<IAttributeRow>();
            attrList.Add(AttributeRowFactory.CreateAttributeRow("tx", this.tx, RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rx", this.rx, RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("txRaw", this.txRaw, RowType.Array));
            attrList.Add(AttributeRowFactory.CreateAttributeRow("rxRaw", this.rxRaw, RowType.Array));
            return attrList;
        }
    }
}
