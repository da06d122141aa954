/*
 * Produces the attribute rows for the single SyncService element from the first cluster of one
 * data structure and the first config sync service of another. Both elements are looked up once in
 * the constructor and may be null, in which case default values are written. Rows come out in a
 * fixed order: the ID, three cluster timing values, the cycle counter limit and three startup
 * values.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;


namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class SyncStruct : IWritable
    {
        IElement groundStateTask;
        IElement cluster;

        public SyncStruct(IDataStructure FIBEXDS, IDataStructure ConfigDS)
        {
            this.cluster = GetCluster(FIBEXDS);
            this.groundStateTask = GetGroundStateTask(ConfigDS);
        }


        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> rows = new List<IAttributeRow>();

            rows.Add(AttributeRowFactory.CreateAttributeRow("elementID", "SyncService", RowType.String));
            InsertClusterInfoInList(rows);
            // This value is the constant 1, whatever the configuration.
            rows.Add(AttributeRowFactory.CreateAttributeRow("maxCycleCounterValue", 1, RowType.Number));
            InsertGroundStateTaskInfoInList(rows);

            return rows;
        }

        /// <summary>
        /// gdMacrotick and gdCycle are converted to double, and both are 0 when there is no
        /// cluster. The cycle value is written twice, as comRoundLength and as dispRoundLength.
        /// </summary>
        private void InsertClusterInfoInList(IList<IAttributeRow> Rows)
        {
            double MacroTick = 0;
            double cycleLength = 0;

            if (this.cluster != null)
            {
                MacroTick = Convert.ToDouble(this.cluster.GetParameter("gdMacrotick").Value);
                cycleLength = Convert.ToDouble(this.cluster.GetParameter("gdCycle").Value);
            }

            Rows.Add(AttributeRowFactory.CreateAttributeRow("macrotickLength", MacroTick, RowType.Number));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("comRoundLength", cycleLength, RowType.Number));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("dispRoundLength", cycleLength, RowType.Number));
        }

        private static IElement GetCluster(IDataStructure FIBEXDS)
        {
            IList<IElement> clusters = FIBEXDS.GetElements(EElementType.Cluster);

            if ((clusters != null) && (clusters.Count > 0))
                return clusters[0];

            return null;
        }


        private static IElement GetGroundStateTask(IDataStructure ConfigDS)
        {
            IList<IElement> configSyncServices = ConfigDS.GetElements(EElementType.ConfigSyncService);

            if (configSyncServices != null && configSyncServices.Count > 0)
                return configSyncServices[0];

            return null;
        }

        /// <summary>
        /// Defaults apply when there is no config sync service: not shifted, phase shift 0 and sync
        /// mode 1. PhaseShift must hold a boxed int for the cast to succeed. A StartupSyncMode
        /// other than External or Internal keeps the default of 1.
        /// </summary>
        private void InsertGroundStateTaskInfoInList(IList<IAttributeRow> Rows)
        {
            // Default-Value init
            string startupMode = "DSFLEXRAY_IS_NOT_SHIFTED";
            int phaseShift = 0;
            int startUpSync = 1;


            if (this.groundStateTask != null)
            {
                if ((bool)this.groundStateTask.GetParameter("IsShifted").Value)
                    startupMode = "DSFLEXRAY_IS_SHIFTED";

                phaseShift = (int)this.groundStateTask.GetParameter("PhaseShift").Value;

                switch ((EStartupSyncMode)this.groundStateTask.GetParameter("StartupSyncMode").Value)
                {
                    case EStartupSyncMode.External:
                        startUpSync = 0;
                        break;
                    case EStartupSyncMode.Internal:
                        startUpSync = 1;
                        break;
                }


            }

            Rows.Add(AttributeRowFactory.CreateAttributeRow("isShifted", startupMode, RowType.String));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("phaseShift", phaseShift, RowType.Number));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("startUpSyncMode", startUpSync, RowType.Number));
        }

    }
    
}
