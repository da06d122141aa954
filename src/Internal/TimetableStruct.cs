/*
 * Builds one timetable for a FlexRay bus configuration and writes it out as attribute rows. The
 * constructor reads the configuration through the accessor object and takes the first ground-state
 * task as the sync task. A sync timetable holds only that task. Otherwise it collects the
 * application tasks, plus communication tasks that have ports and no parent application task.
 * While collecting, it tracks the largest task offset below the sync task's offset. Each child
 * TaskStruct gets this instance, and GetAttributeRows writes the collected tasks as arrays.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    internal class TimetableStruct : IWritable
    {
        /// <summary>
        /// Holds the single ground-state task for a sync timetable, or the application tasks
        /// otherwise; written as the "task" array.
        /// </summary>
        private IList<IWritable> m_Tasks;
        /// <summary>
        /// Holds only the standalone communication tasks of a non-sync timetable, so it stays empty
        /// when m_IsSync is true; written as the "ftcomTask" array.
        /// </summary>
        private IList<IWritable> m_FTComTasks;

        private torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel.IBusCfgData m_ConfigurationDataStructure;

        private bool m_IsSync;
        /// <summary>
        /// Read from the ground-state task in both modes, because it is the upper bound for
        /// lastOffsetBeforeSyncTask.
        /// </summary>
        private uint syncTaskOffset;
        /// <summary>
        /// Only grows, and always stays strictly below syncTaskOffset; its final value is known
        /// only once the constructor has finished.
        /// </summary>
        private uint lastOffsetBeforeSyncTask;
        /// <summary>
        /// A value of zero selects the default timetable ID in TimetableID.
        /// </summary>
        private uint m_configId;

        private BDASAccessors accessorObj;

        public TimetableStruct(torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel.IBusCfgData lbusCfgData, bool IsSync
                                , torneTec.FlexRayMM.MessageManager.Interfaces.SendMessage sendMessage, BDASAccessors p_accessorObj)
        {
            accessorObj = p_accessorObj; 
            m_ConfigurationDataStructure = lbusCfgData;
            m_IsSync = IsSync;
            m_Tasks = new List<IWritable>();
            m_FTComTasks = new List<IWritable>();
            m_configId = CommonHelper.GetConfigurationId(lbusCfgData, accessorObj);

            IObjectBase SyncTask = GetSyncTask();
            // GetSyncTask must run before any task is collected, since every offset comparison
            // uses syncTaskOffset.
            syncTaskOffset = accessorObj.BusCfgGroundStateTaskIfc.Data.Offset.GetValue(SyncTask).Value;
            lastOffsetBeforeSyncTask = 0;

            if (IsSync)
            {
                // A sync timetable gets only the sync task, so the offset tracking below never
                // runs and lastOffsetBeforeSyncTask stays 0.
                m_Tasks.Add(new TaskStruct(lbusCfgData, SyncTask, ETaskType.GroundStateTask, this, sendMessage, CommonHelper.SmartHILHardwareSelected(lbusCfgData, accessorObj), accessorObj));
            }
            else
            {

                IEnumerable<IObjectBase> iApplicationTasks = accessorObj.BusCfgDataIfc.Entities.ApplicationTask.TopNodes;
                if (iApplicationTasks != null)
                {
                    foreach (IObjectBase ApplicationTask in iApplicationTasks)
                    {
                        // The offset bound is updated before the task is wrapped, so it already
                        // includes every task processed so far.
                        SetLastOffsetBeforeSyncTask(ApplicationTask);
                        m_Tasks.Add(new TaskStruct(lbusCfgData, ApplicationTask, ETaskType.ApplicationTask, this, sendMessage, CommonHelper.SmartHILHardwareSelected(lbusCfgData, accessorObj), accessorObj));
                    }
                }

                IEnumerable<IObjectBase> iCommunicationTasks = accessorObj.BusCfgDataIfc.Entities.CommunicationTask.TopNodes;
                if (iCommunicationTasks != null)
                {
                    foreach (IObjectBase communicationTask in iCommunicationTasks)
                    {
                        // Skips communication tasks that have application-task children in the
                        // relation, and tasks with neither an in-port nor an out-port.
                        if (!IsUnderApplicationTask(communicationTask, accessorObj) && IsConnectedWithPorts(communicationTask, accessorObj))
                        {
                            SetLastOffsetBeforeSyncTask(communicationTask);

                            ECommunciationTaskType ctType = accessorObj.BusCfgCommunicationTaskIfc.Data.TaskType.GetValue(communicationTask).Value;
                            // Rx, handshake and status tasks become communication tasks, written as "static".
                            // Every other communication task type becomes a dynamic task, written as "dynamic".
                            ETaskType tType = (ctType == ECommunciationTaskType.Rx_Task || ctType == ECommunciationTaskType.Handshake_Task || ctType == ECommunciationTaskType.Status_Task)
                                                ? ETaskType.CommunicationTask : ETaskType.DynamicTask;

                            m_FTComTasks.Add(new TaskStruct(lbusCfgData, communicationTask, tType, this, sendMessage, CommonHelper.SmartHILHardwareSelected(lbusCfgData, accessorObj), accessorObj));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Both helpers keep a running maximum under the same bounds, so calling them in the other
        /// order gives the same result.
        /// </summary>
        private void SetLastOffsetBeforeSyncTask(IObjectBase Task)
        {
            SetLastOffsetBeforeSyncTaskFromOffsetVector(Task);
            SetLastOffsetBeforeSyncTaskFromOffset(Task);
        }

        private void SetLastOffsetBeforeSyncTaskFromOffset(IObjectBase Task)
        {
            uint offset = accessorObj.BusCfgAbstractTaskIfc.Data.Offset.GetValue(Task).Value;
            // Strict comparisons: with syncTaskOffset 500 and offsets 100, 600, 500 and 300, the
            // value becomes 100, ignores 600 and 500, then becomes 300.
            if (offset > lastOffsetBeforeSyncTask && offset < syncTaskOffset)
            {
                lastOffsetBeforeSyncTask = offset;
            }
        }

        private void SetLastOffsetBeforeSyncTaskFromOffsetVector(IObjectBase Task)
        {
            // Only entities the application-task interface can handle have an offsets vector;
            // communication tasks and null vectors skip this step.
            if (accessorObj.BusCfgApplicationTaskIfc.CanHandleEntity(Task) && accessorObj.BusCfgApplicationTaskIfc.Data.OffsetsVector.GetValue(Task) != null)
            {
                foreach (uint offset in accessorObj.BusCfgApplicationTaskIfc.Data.OffsetsVector.GetValue(Task))
                {
                    if (offset > lastOffsetBeforeSyncTask && offset < syncTaskOffset)
                    {
                        lastOffsetBeforeSyncTask = offset;
                    }
                }
            }
        }

        private IObjectBase GetSyncTask()
        {
            // First() throws on an empty sequence, so null comes back only when the first element
            // itself is null.
            IObjectBase syncTask = accessorObj.BusCfgGroundStateTaskIfc.TopNodes.First();
            if (syncTask != null)
            {
                return syncTask;
            }

            return null;
        }

        /// <summary>
        /// Returns true when the relation yields at least one element for a communication task; any
        /// other entity gives false.
        /// </summary>
        private static bool IsUnderApplicationTask(IObjectBase Task, BDASAccessors accessorObj)
        {
            if (accessorObj.BusCfgCommunicationTaskIfc.CanHandleEntity(Task))
            {
                IEnumerable<IObjectBase> parentApplicationTasks = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsChildOfBusCfgApplicationTask.Children(Task);
                if (parentApplicationTasks != null && parentApplicationTasks.Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsConnectedWithPorts(IObjectBase Task, BDASAccessors accessorObj)
        {
            // True if the task has any in-port or any out-port; the in-port check runs first and
            // short-circuits.
            return IsConnectedWithPorts(Task, true, accessorObj) || IsConnectedWithPorts(Task, false, accessorObj);
        }

        /// <summary>
        /// isInPortType picks the relation: in-ports when true, out-ports when false.
        /// </summary>
        private static bool IsConnectedWithPorts(IObjectBase Task, bool isInPortType, BDASAccessors accessorObj)
        {
            if (accessorObj.BusCfgCommunicationTaskIfc.CanHandleEntity(Task))
            {
                IEnumerable<IObjectBase> iPorts = null;
                if (isInPortType)
                {
                    iPorts = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsParentOfBusCfgInPort.Children(Task);
                }
                else
                {
                    iPorts = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsParentOfBusCfgOutPort.Children(Task);
                }

                if (iPorts != null && iPorts.Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }


        #region "IWritable"

        /// <summary>
        /// A sync timetable gives "FRSyncTask". Otherwise a config id of 0 gives "ApplMode0", and
        /// for example id 7 gives "ApMode0_c7".
        /// </summary>
        public string TimetableID
        {
            get
            {
                String applicationMode = "ApplMode0";
                if (!m_configId.Equals(0))
                {
                    applicationMode = "ApMode0_c" + m_configId.ToString();
                }
                string result = this.m_IsSync ? "FRSyncTask" : applicationMode;
                return result;
            }
        }

        public uint LastOffsetBeforeSyncTask
        {
            get { return lastOffsetBeforeSyncTask; }
        }

        public uint SyncTaskOffset
        {
            get { return syncTaskOffset; }
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> result = new List<IAttributeRow>();
            
            // A timetable with no collected tasks writes no rows at all, for example a non-sync
            // configuration without application tasks or qualifying communication tasks.
            if( this.m_Tasks.Count > 0 || this.m_FTComTasks.Count > 0)
            {
                // The same ID is written as both elementID and timeTableID.
                result.Add(AttributeRowFactory.CreateAttributeRow("elementID", this.TimetableID, RowType.String));
                result.Add(AttributeRowFactory.CreateAttributeRow("timeTableID", this.TimetableID, RowType.String));
                // The boolean flag is written as a Number row.
                result.Add(AttributeRowFactory.CreateAttributeRow("isSync", this.m_IsSync, RowType.Number));
                result.Add(AttributeRowFactory.CreateAttributeRow("task", this.m_Tasks, RowType.Array));
                result.Add(AttributeRowFactory.CreateAttributeRow("ftcomTask", this.m_FTComTasks, RowType.Array));
                // The cycle count is the constant 64, whatever the configuration holds.
                result.Add(AttributeRowFactory.CreateAttributeRow("numCycle", 64, RowType.Number));
            }
            return result;
        }       
        #endregion
    }
}
