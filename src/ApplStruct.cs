using System.Collections.Generic;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.DataManager.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    /// <summary>
    /// A TxRxGroupStruct for one application task, written with the task name as its first
    /// attribute.
    /// </summary>
    internal class ApplStruct : TxRxGroupStruct, IWritable
    {
        #region class constructor
        /// <summary>
        /// Creates a new instance of the ApplStruct class.
        /// </summary>
        /// <param name="ApplName">
        /// The shortname of the application task. 
        /// It sets the attribut-value of "application".
        /// </param>
        /// <param name="ECU">
        /// The ECU which owns the application task.
        /// </param>
        /// <param name="ConfigFrames">
        /// List with the assigned frames that should be mapped to the lists tx and rx.
        /// </param>
        /// <param name="FrameList">
        /// The list with all frames of the StatusLogger model. Needed to identiy 
        /// the unique position of the frame in the xml.
        /// </param>
        public ApplStruct(string ApplName, IElement ECU, IList<FramePortPair> ConfigFrames, IList<IWritable> FrameList, IList<IWritable> SignalList, SLDataGeneratorSettings settings) : base(ECU, ConfigFrames, FrameList, SignalList, settings)
        {
            // The name may be an empty string when TaskGroupStruct creates a placeholder for an
            // empty group.
            applName = ApplName;
        }
        private string applName;
        #endregion

        /// <summary>
        /// Returns a list of attribute rows.
        /// </summary>
        /// <returns>
        /// A list of attribute rows.
        /// </returns>
        public override IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = base.GetAttributeRows();
            // Inserted at index 0 so "name" precedes the tx/rx arrays inherited from the base
            // rows.
            attributeRows.Insert(0, AttributeRowFactory.CreateAttributeRow("name", applName, RowType.String));
            return attributeRows;
        }
    }
}
