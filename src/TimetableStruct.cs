/*
 * Collects the tasks of a configuration into one timetable and writes it as rows. In sync mode it
 * holds only the sync task. Otherwise it holds every application task plus each FTCom task that
 * has no parent application task and consumes at least one software port. While collecting, it
 * records the largest task offset that still lies below the sync task's offset. The TaskStruct
 * objects created here read that value back when they build their deadline rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    /// <summary>
    /// Represents a timetable of the ConfigurationData.m
    /// </summary>
    internal class TimetableStruct : IWritable
    {
        private IList<IWritable> m_Tasks;
        private IList<IWritable> m_FTComTasks;
        private IDataStructure m_ConfigurationDataStructure;
        private bool m_IsSync;
        /// <summary>
        /// Taken from the sync task before any task is scanned, because every offset comparison
        /// needs it as the upper bound.
        /// </summary>
        private uint syncTaskOffset;
        /// <summary>
        /// Starts at 0 and only rises to offsets strictly between its current value and the sync
        /// offset, so it stays 0 in sync mode or when no such offset exists.
        /// </summary>
        private uint lastOffsetBeforeSyncTask;

        public uint LastOffsetBeforeSyncTask 
        {
            get { return this.lastOffsetBeforeSyncTask; }
        }

        public uint SyncTaskOffset 
        {
            get { return this.syncTaskOffset; }
        }

        /// <summary>
        /// Gets the name of this timetable.
        /// </summary>
        public string TimetableID
        {
            get
            {
                string name;

                // Also serves as the prefix of each task's elementID.
                if (m_IsSync)
                {
                    name = "FRSyncTask";
                }
                else
                {
                    name = "ApplMode0";
                }

                return name;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimetableStruct"/> class.
        /// </summary>
        /// <param name="ConfigDS">The configuration data structure.</param>
        /// <param name="IsSync">Whether the structure has to be generated for the sync task only or for the application and communication tasks.</param>
        /// <param name="sendMessage">The message callback.</param>
        public TimetableStruct(IDataStructure ConfigDS, bool IsSync, SendMessage sendMessage)
        {
            StringBuilder idBuilder = new StringBuilder();
            m_ConfigurationDataStructure = ConfigDS;
            m_IsSync = IsSync;
            m_Tasks = new List<IWritable>();
            m_FTComTasks = new List<IWritable>();

            // The sync task's offset must be known before SetLastOffsetBeforeSyncTask runs on any
            // task.
            IElement syncTask = GetSyncTask();
            this.syncTaskOffset = (uint)syncTask.GetParameter("Offset").Value;
            this.lastOffsetBeforeSyncTask = 0;

            if (IsSync)
            {
                idBuilder.Append(syncTask.Id);
                // Sync mode adds just the sync task and leaves lastOffsetBeforeSyncTask at 0; sync
                // task deadlines use WCET instead.
                m_Tasks.Add(new TaskStruct(syncTask, ETaskType.Sync, this, sendMessage));
            }
            else
            {
                IList<IElement> applTaskList = ConfigDS.GetElements(EElementType.Task);
                if (applTaskList != null)
                {
                    foreach (IElement applTask in applTaskList)
                    {
                        // Updated before the TaskStruct is made, though TaskStruct reads the final
                        // value later anyway.
                        SetLastOffsetBeforeSyncTask(applTask);

                        idBuilder.Append(applTaskList[0].Id);
                        m_Tasks.Add(new TaskStruct(applTask, ETaskType.Application, this, sendMessage));
                    }
                }

                applTaskList = ConfigDS.GetElements(EElementType.FtcomTask);
                if (applTaskList != null)
                {
                    foreach (IElement ftComTask in applTaskList)
                    {
                        // FTCom tasks under an application task are not listed separately;
                        // TaskStruct reaches the entry and exit ones through their application
                        // task.
                        if (IsUnderApplicationTask(ftComTask) == false && IsConnectedWithPorts(ftComTask) == true)
                        {
                            SetLastOffsetBeforeSyncTask(ftComTask);

                            ETaskType type;
                            // Transmit, high-priority transmit and monitored transmit become Tx,
                            // which is written as "dynamic"; every other communication type is Rx.
                            switch ((ECommunciationTaskType)ftComTask.GetParameter("TaskType").Value)
                            {
                                case ECommunciationTaskType.Transmit:
                                case ECommunciationTaskType.TransmitHighPriority:
                                case ECommunciationTaskType.MonitoredTransmit:
                                    type = ETaskType.FTComTaskTx;
                                    break;
                                default:
                                    type = ETaskType.FTComTaskRx;
                                    break;
                            }

                            idBuilder.Append(applTaskList[0].Id);
                            m_FTComTasks.Add(new TaskStruct(ftComTask, type, this, sendMessage));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both helpers keep the largest qualifying offset, so calling them in the other order
        /// gives the same result.
        /// </summary>
        void SetLastOffsetBeforeSyncTask(IElement Task)
        {
            SetLastOffsetBeforeSyncTaskFromOffsetVector(Task);
            SetLastOffsetBeforeSyncTaskFromOffset(Task);
        }

        void SetLastOffsetBeforeSyncTaskFromOffset(IElement Task)
        {
            uint currentOffset = (uint)Task.GetParameter("Offset").Value;
            // E.g. with sync offset 500, offsets 100, 300 and 600 leave 300, since 600 is not
            // below 500.
            if (currentOffset > lastOffsetBeforeSyncTask && currentOffset < syncTaskOffset)
            {
                this.lastOffsetBeforeSyncTask = currentOffset;
            }
        }

        void SetLastOffsetBeforeSyncTaskFromOffsetVector(IElement Task)
        {
            // Only tasks whose parameters include OffsetsVector contribute vector entries;
            // communication tasks may have only Offset.
            if (Task.GetParameters().ContainsKey("OffsetsVector"))
            {
                IList<uint> offsetVec = (IList<uint>)Task.GetParameter("OffsetsVector").Value;

                foreach (uint currentOffset in offsetVec)
                {
                    if (currentOffset > lastOffsetBeforeSyncTask && currentOffset < syncTaskOffset)
                    {
                        this.lastOffsetBeforeSyncTask = currentOffset;
                    }
                }
            }
        }

        

        private IElement GetSyncTask()
        {
            IList<IElement> syncTaskList = m_ConfigurationDataStructure.GetElements(EElementType.SyncTask);
            if (syncTaskList != null && syncTaskList.Count > 0)
            {
                // Only the first sync task in the configuration is used.
                return syncTaskList[0];
            }
            return null;
        }

        private static bool IsUnderApplicationTask(IElement Task)
        {
            // Any parent of type Task counts as being under an application task.
            IList<IElement> appltasks = Task.GetParents(EElementType.Task);
            if (appltasks != null && appltasks.Count > 0)
            {
                return true;
            }
            return false;
        }
        private static bool IsConnectedWithPorts(IElement Task)
        {
            // Either a receiver or a sender port child is enough.
            return IsConnectedWithPorts(Task, EElementType.SoftwarePortReceiver) || IsConnectedWithPorts(Task, EElementType.SoftwarePortSender);
        }
        private static bool IsConnectedWithPorts(IElement Task, EElementType PortType)
        {
            IList<IElement> consumedPorts = Task.GetChilds(PortType);
            if (consumedPorts != null && consumedPorts.Count > 0)
            {
                return true;
            }
            return false;
        }

        #region IWritable Member

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> rows = new List<IAttributeRow>();
            // With no tasks of either kind, an empty row list is returned and nothing is written
            // for this timetable.
            if (m_Tasks.Count > 0 || m_FTComTasks.Count > 0)
            {
                rows.Add(AttributeRowFactory.CreateAttributeRow("elementID", this.TimetableID, RowType.String));
                rows.Add(AttributeRowFactory.CreateAttributeRow("timeTableID", this.TimetableID, RowType.String));
                rows.Add(AttributeRowFactory.CreateAttributeRow("isSync", this.m_IsSync, RowType.Number));
                rows.Add(AttributeRowFactory.CreateAttributeRow("task", this.m_Tasks, RowType.Array));
                rows.Add(AttributeRowFactory.CreateAttributeRow("ftcomTask", this.m_FTComTasks, RowType.Array));
                rows.Add(AttributeRowFactory.CreateAttributeRow("numCycle", 64, RowType.Number));
            }
            return rows;
        }

        #endregion
    }
}
