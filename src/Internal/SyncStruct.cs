/*
 * Produces the attribute rows of a single synchronization service entry from cluster timing and
 * the ground state task. The constructor resolves the first K-matrix cluster and the first
 * bus-configuration ground state task once. Either may be null, in which case each insert helper
 * falls back to fixed defaults. GetAttributeRows writes the rows in a fixed order: the element id,
 * the three cluster timing values, a constant maximum cycle counter value of 1, and then the three
 * ground state values.
 */
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using TorneTec.Hbc.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
  internal class SyncStruct : IWritable
  {
    #region Constructor

    /// <summary>
    /// The cluster comes from the K-matrix data, while the ground state task comes from the bus
    /// configuration.
    /// </summary>
    public SyncStruct(IKMatrixData lkMatrixData, IBusCfgData lbusCfgData, BDASAccessors p_accessorObj)
    {
      this.accessorObj = p_accessorObj;
      this.cluster = GetCluster(lkMatrixData);
      this.groundStateTask = GetGroundStateTask(lbusCfgData);
    }

    #endregion Constructor

    #region IWritable Members

    public IList<IAttributeRow> GetAttributeRows()
    {
      IList<IAttributeRow> ret = new List<IAttributeRow>();

      ret.Add(AttributeRowFactory.CreateAttributeRow("elementID", "SyncService", RowType.String));

      InsertClusterInfoInList(ret);

      ret.Add(AttributeRowFactory.CreateAttributeRow("maxCycleCounterValue", 1, RowType.Number));

      InsertGroundStateTaskInfoInList(ret);

      return ret;
    }


    #endregion IWritable Members

    /// <summary>
    /// Without a cluster, all three timing rows are written as 0. comRoundLength and
    /// dispRoundLength both receive the same GdCycle value.
    /// </summary>
    private void InsertClusterInfoInList(IList<IAttributeRow> Rows)
    {
      double macrotickLength;
      double commRoundLength;

      if (cluster != null)
      {
        macrotickLength = Convert.ToDouble(accessorObj.BusCfgClusterIfc.Data.GdMacrotick.GetValue(cluster));
        commRoundLength = Convert.ToDouble(accessorObj.BusCfgClusterIfc.Data.GdCycle.GetValue(cluster));
      }
      else
      {
        macrotickLength = 0d;
        commRoundLength = 0d;
      }

      Rows.Add(AttributeRowFactory.CreateAttributeRow("macrotickLength", macrotickLength, RowType.Number));
      Rows.Add(AttributeRowFactory.CreateAttributeRow("comRoundLength", commRoundLength, RowType.Number));
      Rows.Add(AttributeRowFactory.CreateAttributeRow("dispRoundLength", commRoundLength, RowType.Number));
    }

    /// <summary>
    /// Returns the first top-level cluster, or null when the list is null or empty; any further
    /// clusters are ignored.
    /// </summary>
    private static IObjectBase GetCluster(IKMatrixData kMatrixData)
    {
      IEnumerable<IObjectBase> clusterList = kMatrixData.Entities.Cluster.TopNodes;
      if (clusterList != null && clusterList.Count() > 0)
      {
        return clusterList.First();
      }
      return null;
    }

    /// <summary>
    /// Same first-or-null rule as GetCluster, applied to ground state tasks of the bus
    /// configuration.
    /// </summary>
    private static IObjectBase GetGroundStateTask(IBusCfgData lbusCfgData)
    {
      IEnumerable<IObjectBase> groundStateTasks = lbusCfgData.Entities.GroundStateTask.TopNodes;
      if (groundStateTasks != null && groundStateTasks.Count() > 0)
      {
        return groundStateTasks.First();
      }
      return null;
    }

    /// <summary>
    /// With no ground state task, the defaults apply: not shifted, phase shift 0 and startup sync
    /// mode 1. A task whose startup sync mode is DoNotSend gives 0, Trigger gives 1, and any other
    /// enum value keeps the default 1.
    /// </summary>
    private void InsertGroundStateTaskInfoInList(IList<IAttributeRow> Rows)
    {
      string isShifted = "DSFLEXRAY_IS_NOT_SHIFTED";
      int phaseShift = 0;
      int startUpSyncMode = 1;

      if (groundStateTask != null)
      {
        if (accessorObj.BusCfgGroundStateTaskIfc.Data.IsShifted.GetValue(groundStateTask).Value)
        {
          isShifted = "DSFLEXRAY_IS_SHIFTED";
        }

        phaseShift = accessorObj.BusCfgGroundStateTaskIfc.Data.PhaseShift.GetValue(groundStateTask).Value;

        switch (accessorObj.BusCfgGroundStateTaskIfc.Data.StartupSyncMode.GetValue(groundStateTask).Value)
        {
          case EStartupSyncMode.DoNotSend:
            startUpSyncMode = 0;
            break;
          case EStartupSyncMode.Trigger:
            startUpSyncMode = 1;
            break;
        }
      }

      Rows.Add(AttributeRowFactory.CreateAttributeRow("isShifted", isShifted, RowType.String));
      Rows.Add(AttributeRowFactory.CreateAttributeRow("phaseShift", phaseShift, RowType.Number));
      Rows.Add(AttributeRowFactory.CreateAttributeRow("startUpSyncMode", startUpSyncMode, RowType.Number));
    }
    #region Data

    private IObjectBase groundStateTask;
    private IObjectBase cluster;
    private BDASAccessors accessorObj;

    #endregion Data
  }
}
