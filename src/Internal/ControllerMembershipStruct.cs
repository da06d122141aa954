/*
 * Wraps one bus-configuration controller as a writable record with two attribute rows: its name
 * and a 0/1 membership flag. Records sort by that name. The name is built once in the constructor
 * and only read afterwards, so the output rows and the sort order always use the same value.
 */
namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    using System;
    using System.Collections.Generic;
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
    using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
    using TorneTec.Hbc.Data;

    internal class ControllerMembershipStruct : IWritable, IComparable<ControllerMembershipStruct>, IComparable
    {
        private IObjectBase m_Controller;
        private string m_ControllerName;
        private BDASAccessors m_accessorObj;
        private IBusCfgData m_busCfgData;
        
        public ControllerMembershipStruct(IBusCfgData lbusCfgData, IObjectBase hilController, BDASAccessors accessorObj)
        {
            // The configuration-derived postfix is appended once here. Every later row and
            // comparison uses this combined name, never the bare short name.
            string variable_postfix = CommonDMChecker.GetConfigIdAsVariablePostfix(lbusCfgData);
            this.m_ControllerName = accessorObj.BusCfgShortNameAccessor.GetValue(hilController) + variable_postfix;
            this.m_Controller = hilController;
            this.m_accessorObj = accessorObj;
            this.m_busCfgData = lbusCfgData;
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("name", this.m_ControllerName, RowType.String));
            // The flag is evaluated on each call rather than cached, so it reflects the
            // controller's state at the moment the rows are built.
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("isControllerMode", this.IsControllerMode, RowType.Number));
            return attributeRows;
        }

        /// <summary>
        /// Gives 1 when CommonDMChecker reports the controller as used for membership operation,
        /// otherwise 0. It is written as a number row.
        /// </summary>
        private int IsControllerMode
        {
            get
            {
                if (CommonDMChecker.ControllerIsUsedForMembershipOperation(this.m_Controller))
                {
                    return 1;
                }
                return 0;
            }
        }

        private string ControllerName
        {
            get
            { 
                return this.m_ControllerName;
            }
        }

        /// <summary>
        /// Orders by controller name, compared ordinally; equal names give 0.
        /// </summary>
        public int CompareTo(ControllerMembershipStruct other)
        {
            return String.CompareOrdinal(this.ControllerName, other.ControllerName);
        }

        public int CompareTo(object obj)
        {
            ControllerMembershipStruct controller = obj as ControllerMembershipStruct;
            if (controller != null)
            {
                return this.CompareTo(controller);
            }

            // Null or any object of another type gives -1, which places this instance before that
            // object.
            return -1;
        }
    }    
}
