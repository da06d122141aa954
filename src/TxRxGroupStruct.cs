/*
 * Divides frame/port pairs by direction into received and sent frames. Each direction is then
 * split into frames written with signals and raw frames, using MonitorStruct helpers to build and
 * add the entries. All four lists are sorted once filling is done. ApplStruct derives from this
 * class and puts a name row ahead of these four rows.
 */
using System.Collections.Generic;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.DataManager.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class TxRxGroupStruct : IWritable
    {
        /// <summary>
        /// rx and tx receive the entries from the with-signals helper; rxRaw and txRaw receive the
        /// entries from the raw-frame helper.
        /// </summary>
        private List<IWritable> rx, tx, rxRaw, txRaw;

        #region class constructor
        /// <summary>
        /// Creates a new instance of the TxRxGroupStruct class.
        /// </summary>
        /// <param name="ECU">
        /// The ECU to convert.
        /// </param>
        /// <param name="ConfigFrames">
        /// List with the assigned frames that should be mapped to the lists tx and rx.
        /// </param>
        /// <param name="FrameList">
        /// The list with all frames of the StatusLogger model. Needed to identiy 
        /// the unique position of the frame in the xml.
        /// </param>
        public TxRxGroupStruct(IElement ECU, IList<FramePortPair> ConfigFrames, IList<IWritable> FrameList, IList<IWritable> SignalList, SLDataGeneratorSettings settings)
        {
            rx = new List<IWritable>();
            tx = new List<IWritable>();
            rxRaw = new List<IWritable>();
            txRaw = new List<IWritable>();

            foreach (FramePortPair FP in ConfigFrames)
            {
                IList<IWritable> FrameWithSignalListResult;
                IList<IWritable> FramewithoutSignalListResult;
                // A pair that is not sent counts as received. Each pair is offered to both
                // helpers, each with the list that matches its direction.
                if (!FP.IsSended)
                {
                    FrameWithSignalListResult = rx;
                    FramewithoutSignalListResult = rxRaw;
                }
                else
                {
                    FrameWithSignalListResult = tx;
                    FramewithoutSignalListResult = txRaw;
                }
                // The parent mapping passed here depends on the pair's content type and direction,
                // as chosen in GetParentFrameMapping.
                MonitorStruct.InsertInListIfFrameWithSignals(FP.Frame, ECU, FP.ConnectedApplicationTask, !FP.IsSended, FP.IsMonitored, GetParentFrameMapping(FP), FrameList, SignalList, settings, FrameWithSignalListResult);
                MonitorStruct.InsertInListIfRawFrame(FP.Frame, !FP.IsSended, FrameList, FramewithoutSignalListResult);
            }
            // Sorting uses each entry's own comparison, so the output order does not depend on the
            // order of the ports or PDUs in ConfigFrames.
            rx.Sort();
            tx.Sort();
            txRaw.Sort();
            rxRaw.Sort();
        }

        /// <summary>
        /// An NM frame maps to Frame whatever its direction. Any other frame maps to ECU when sent
        /// and to Configuration when received; for example, a received static frame gets
        /// Configuration.
        /// </summary>
        private static ParentFrameMapping GetParentFrameMapping(FramePortPair FramePair)
        {
            if (MonitorStruct.GetFrameContentType(FramePair.Frame) == EFrameContentType.NM)
            {
                return ParentFrameMapping.Frame;
            }
            else
            {
                if (FramePair.IsSended)
                {
                    return ParentFrameMapping.ECU;
                }
                else
                {
                    return ParentFrameMapping.Configuration;
                }
            }
        }

        #endregion

        /// <summary>
        /// Virtual so ApplStruct can prepend its name row. A new list is built on each call, so
        /// inserting into the result leaves the stored lists untouched.
        /// </summary>
        public virtual IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();

            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("tx", tx, RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("rx", rx, RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("txRaw", txRaw, RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("rxRaw", rxRaw, RowType.Array));

            return attributeRows;
        }
    }
}
