/*
 * Wraps the base transmit/receive grouping with an application name, so its attribute rows begin
 * with a "name" row followed by the inherited tx, rx, txRaw and rxRaw rows.
 */
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using IObjectBase = TorneTec.Hbc.Data.IObjectBase;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    internal class ApplStruct : TxRxGroupStruct, IWritable
    {
        private string applName;

        public ApplStruct(IBusCfgData busCfgData, IKMatrixData kMatrixData, string ApplName, IObjectBase ECU, IList<FramePortPair> ConfigFrames, IList<IWritable> FrameList, IList<IWritable> SignalList, SLDataGeneratorSettings settings, BDASAccessors accessorObj) : base(busCfgData, kMatrixData, ECU, ConfigFrames, FrameList, SignalList, settings, accessorObj)
        {
            this.applName = ApplName;
        }

        public override IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attrList = base.GetAttributeRows();
            // Inserting at index 0 rather than appending keeps "name" ahead of every inherited
            // row.
            attrList.Insert(0, AttributeRowFactory.CreateAttributeRow("name", applName, RowType.String));
            return attrList;
        }
    }
}
