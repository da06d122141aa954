/*
 * Describes one raw FlexRay frame as a writable record. The record holds a 1-based reference into
 * a caller's list of frame records, PDU configuration tables, two merge references and a channel
 * identifier. The constructor builds a FrameStruct for the configured frame, locates it in the
 * frame list and fixes the channel ID. The PDU tables are recomputed through FrameSignalStruct
 * each time rows are written. The merge references stay -1 unless a caller assigns them through
 * their setters before GetAttributeRows runs. Records sort by slot ID, then by base cycle.
 */
namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    using System;
    using System.Collections.Generic;
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
    using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
    using TorneTec.Hbc.Data;

    internal class RawFrameStruct : IWritable, IComparable<RawFrameStruct>, IComparable
    {        
        /// <summary>
        /// Built in the constructor; it supplies the PDU tables and the FrameID and FrameBC used
        /// for sorting.
        /// </summary>
        private FrameStruct frameStructRef;        
        private int frameRef;
        /// <summary>
        /// Direction flag passed to the PDU helpers; in common buffer mode it also decides the
        /// channel ID.
        /// </summary>
        private bool isSended;

        /// <summary>
        /// -1 means no merge reference has been assigned; both values are written unchanged as
        /// number rows.
        /// </summary>
        private int pduMergeRef;
        private int pduMergeRawRef;
        private string channelID;

        public int PDUMergeRef
        {
            get
            {
                return pduMergeRef;
            }

            set
            {
                pduMergeRef = value;
            }
        }

        public int PDUMergeRawRef
        {
            get
            {
                return pduMergeRawRef;
            }

            set
            {
                pduMergeRawRef = value;
            }
        }

        public string ChannelID
        {
            get
            {
                return channelID;
            }
        }

        public int FrameRef
        {
            get
            {
                return frameRef;
            }
        }

        public RawFrameStruct(IBusCfgData lbusCfgData, IKMatrixData lkMatrixData, IObjectBase configFrame, IList<IWritable> frameList, bool isSended, BDASAccessors accessorObj)
        {   
            this.frameStructRef = new FrameStruct(lbusCfgData, lkMatrixData, configFrame, accessorObj);            
            // IndexOf matches through the list elements' Equals, so the new FrameStruct must
            // compare equal to an entry already in frameList. Adding 1 makes the reference
            // 1-based: index 0 gives 1, and a frame missing from the list (IndexOf -1) gives 0.
            this.frameRef = frameList.IndexOf(this.frameStructRef) + 1;
            this.isSended = isSended;

            this.pduMergeRef = -1;
            this.pduMergeRawRef = -1;
            // In common buffer mode a sent frame is reported on both channels as "AB". A received
            // frame, or any frame outside common buffer mode, gets the channel name read from the
            // configured frame.
            if (CommonDMChecker.GetCommonBufferModeFrom(configFrame))
            {
                if (isSended)
                {
                    this.channelID = "AB";
                }
                else
                {
                    this.channelID = CommonDMChecker.GetFlexRayChannelNameOf(configFrame);
                }
            }
            else
            {
                this.channelID = CommonDMChecker.GetFlexRayChannelNameOf(configFrame);
            }
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();

            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("frameRef", this.frameRef, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("signalRef", this.SignalRef.ToArray(), RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("parentFrameRef", this.ParentFrameRef.ToArray(), RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("parentSwitchCodes", this.ParentSwitchCodes.ToArray(), RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("defaultSwitchCodes", this.DefaultSwitchCodes.ToArray(), RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("signalCfg", this.SignalCfg.ToArray(), RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("pduCfg", this.PDUCfg.ToArray(), RowType.Array));
            // PDUCfgData is a list of int lists, so it goes through
            // CommonHelper.ConvertListToArray rather than ToArray, which would yield an array of
            // lists.
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("pduCfgData", CommonHelper.ConvertListToArray(this.PDUCfgData), RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("pduMergeRef", this.pduMergeRef, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("pduMergeRawRef", this.pduMergeRawRef, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("channelID", this.channelID, RowType.String));
            return attributeRows;
        }

        private List<int> SignalRef
        {
            get 
            {
                return new List<int>();
            }
        }

        private List<int> ParentFrameRef
        {
            get 
            {
                return new List<int>();
            }
        }

        private List<int> ParentSwitchCodes
        {
            get 
            {
                return new List<int>();
            }
        }

        private List<int> DefaultSwitchCodes
        {
            get 
            {
                return new List<int>();
            }
        }
        
        private List<int> SignalCfg
        {
            get
            {
                return new List<int>();
            }
        }

        private List<int> PDUCfg
        {
            get
            {                
                // Recomputed from frameStructRef and the direction flag on each access; nothing is
                // cached between calls.
                return FrameSignalStruct.GetPDUConfig(this.frameStructRef, isSended);
            }
        }

        private List<List<int>> PDUCfgData
        {
            get 
            {                
                return FrameSignalStruct.PDUCfgData(this.frameStructRef, !isSended);
            }
        }

        public int CompareTo(RawFrameStruct other)
        {
            // Slot IDs 5 and 12 give -7, so the first record sorts earlier. Only for equal slot
            // IDs does the base cycle decide, for example 0 against 2 gives -2.
            int result = this.frameStructRef.FrameID - other.frameStructRef.FrameID;

            if (result == 0)
            {
                result = this.frameStructRef.FrameBC - other.frameStructRef.FrameBC;
            }

            return result;
        }

        public int CompareTo(object obj)
        {
            if (obj is RawFrameStruct)
            {
                return this.CompareTo((RawFrameStruct)obj);
            }

            // Null or any object that is not a RawFrameStruct gives -1.
            return -1;
        }
    }
}
