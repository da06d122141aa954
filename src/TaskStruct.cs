/*
 * Builds the rows of one timetable entry for a sync task, application task or communication task.
 * The owning TimetableStruct supplies the entry's ID prefix and the two sync-task offsets that
 * feed the deadlines. GetAttributeRows reads every task parameter each time it runs, so values the
 * timetable sets after this object is created still show up in the output. The C code strings come
 * from helpers that look at the task's element type, its FTCom child tasks named "EntryCode" or
 * "ExitCode", and its RTT trigger flag.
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
    /// Supports the representation of a timetable entry of the ConfigurationData.m
    /// </summary>
    internal class TaskStruct : IWritable
    {
        private IElement m_Task;
        private ETaskType m_Type;
        /// <summary>
        /// Shared back-reference: the timetable's ID, LastOffsetBeforeSyncTask and SyncTaskOffset
        /// are read only inside GetAttributeRows, so they reflect the timetable's state once it has
        /// finished collecting tasks.
        /// </summary>
        private TimetableStruct m_Timetable;
        /// <summary>
        /// Used only to report the RTT-trigger case on a DS1401 board.
        /// </summary>
        SendMessage sendMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskStruct"/> class.
        /// </summary>
        /// <param name="Task">The task element.</param>
        /// <param name="Type">The type of the task like "static", "dynamic" or "application".</param>
        /// <param name="timetable">The timetable.</param>
        /// <param name="sendMessage">The message callback.</param>
        public TaskStruct(IElement Task, ETaskType Type, TimetableStruct timetable, SendMessage sendMessage)
        {
            this.m_Task = Task;
            this.m_Type = Type;
            this.m_Timetable = timetable;
            this.sendMessage = sendMessage;
        }

        /// <summary>
        /// Get the rows of the timetable entry of the ConfigurationData.m
        /// </summary>
        /// <returns>The rows of the timetable entry</returns>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> rows = new List<IAttributeRow>();

            // Prefixes the task name with the timetable ID, e.g. "ApplMode0" and "Task1" give
            // "ApplMode0_Task1".
            rows.Add(AttributeRowFactory.CreateAttributeRow("elementID", m_Timetable.TimetableID + "_" + m_Task.ShortName, RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("taskName", m_Task.ShortName, RowType.String));
            List<uint> offsets = new List<uint>();
            // The single Offset always comes first; application tasks append their OffsetsVector
            // after it, e.g. Offset 100 and vector [300, 500] give [100, 300, 500].
            offsets.Add((uint)m_Task.GetParameter("Offset").Value);
            if(m_Type == ETaskType.Application)
            {
                offsets.AddRange((IList<uint>)m_Task.GetParameter("OffsetsVector").Value);
            }
            rows.Add(AttributeRowFactory.CreateAttributeRow("startDelayVec", offsets.ToArray(), RowType.Array));

            List<uint> deadlines = new List<uint>();
            // Sync tasks get one deadline per offset, equal to offset plus WCET, e.g. offset 100
            // with WCET 20 gives 120.
            if (m_Type == ETaskType.Sync)
            {
                uint WCET = (uint)m_Task.GetParameter("WCET").Value;
                foreach (uint offset in offsets)
                {
                    deadlines.Add(offset + WCET);
                }
            }
            else
            {
                // Any other task gets deadline 0 for each offset except the one equal to the
                // timetable's last offset before the sync task. That offset's deadline is 5 below
                // the sync offset, e.g. offsets [0, 400] with last 400 and sync 500 give [0, 495].
                foreach (uint offset in offsets)
                {
                    if (offset == this.m_Timetable.LastOffsetBeforeSyncTask)
                    {
                        deadlines.Add(this.m_Timetable.SyncTaskOffset - 5);
                    }
                    else
                    {
                        deadlines.Add(0);
                    }
                }
            }

            rows.Add(AttributeRowFactory.CreateAttributeRow("deadlineVec", deadlines.ToArray(), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("baseCycle", m_Task.GetParameter("BaseCycle").Value, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("cycleRepetition", m_Task.GetParameter("CycleRepetition").Value, RowType.Number));
            // Written as a fixed value whatever the task.
            rows.Add(AttributeRowFactory.CreateAttributeRow("endCycle", 63, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("taskType", GetTaskType(), RowType.String));

            {
                // The task's own C function: an empty name becomes a placeholder comment,
                // otherwise a call, e.g. "step" becomes "step();".
                var ccode = (string)m_Task.GetParameter("CCode").Value;
                if (ccode.Length == 0)
                    ccode = "/* --None-- */";
                else
                    ccode += "();";

                // Entry and exit code come from GetCCodeString, which handles sync tasks
                // differently from other tasks.
                rows.Add(AttributeRowFactory.CreateAttributeRow("taskEntryCCode", GetCCodeString(ComTaskType.Entry), RowType.String));
                rows.Add(AttributeRowFactory.CreateAttributeRow("taskExitCCode", GetCCodeString(ComTaskType.Exit), RowType.String));
                rows.Add(AttributeRowFactory.CreateAttributeRow("taskCCode", ccode, RowType.String));

                // Zero unless the task is an application task with an integer DataCaptureId.
                rows.Add(AttributeRowFactory.CreateAttributeRow("dataCaptureServiceNo", DataCaptureServiceId, RowType.Number));
                return rows;
            }
        }

        #region string generators
        private string GetCCodeString(ComTaskType comTaskType)
        {
            // Sync tasks have no FTCom children to draw from: entry code is the list from their
            // EntryCCode parameter, and exit code is always a fixed comment.
            if (m_Task.Type == EElementType.SyncTask)
            {
                if (comTaskType != ComTaskType.Entry)
                    return "/* No task exit code required */";
                else
                    return GetSyncTaskEntryCCodeString();
            }

            var cCode = GetApplicationCFunction(m_Task, comTaskType);

            // This is re-evaluated on each call, so for a DS1401 board the info message can be
            // sent once for the entry string and again for the exit string.
            if (IsRTTTriggerTask)
            {
                if (comTaskType == ComTaskType.Entry)
                    cCode += "dsrtt_script_service_pre_computation();";
                else
                    cCode += "dsrtt_script_service_post_computation();";
            }

            // Reached when there is neither an FTCom entry or exit function nor an RTT call.
            if (string.IsNullOrEmpty(cCode))
                cCode = "/* --None-- */";

            return cCode;
        }

        bool IsRTTTriggerTask
        {
            get
            {
                if (m_Task.Type == EElementType.Task)
                {
                    // The "as bool?" cast yields null for a missing or non-boolean value, which
                    // counts as not triggered.
                    var rttTrigger = m_Task.GetParameter("RTTTrigger").Value as bool?;
                    if (rttTrigger.HasValue && rttTrigger.GetValueOrDefault())
                    {
                        bool isProcessorBoardType1401 = IsProcessorBoardType1401;
                        if (isProcessorBoardType1401 == false)
                            return true;

                        // On a DS1401 board the trigger is reported and the property returns
                        // false, so no RTT service calls are appended.
                        sendMessage(MessageIDList.MMSGDG0701, MessagePriority.Info, this, null);
                    }
                }

                return false;
            }
        }

        bool IsProcessorBoardType1401
        {
            get
            {
                // Takes the first ECU parent; the board type parameter decides the result.
                var ecu = m_Task.GetParents(EElementType.ECU)[0];
                var boardType = (ESupportedBoardType)ecu.GetParameter("BoardType").Value;
                return boardType == ESupportedBoardType.DS1401;
            }
        }

        int DataCaptureServiceId 
        {
            get 
            {
                if (m_Task.Type == EElementType.Task)
                {
                    // A non-integer or null value becomes null through "as int?" and maps to 0.
                    var dataCaptureId = m_Task.GetParameter("DataCaptureId").Value as int?;
                    if (dataCaptureId == null)
                        return 0;
                    else
                        return dataCaptureId.GetValueOrDefault();
                }
                
                return 0;
            }
        }

        static IElement GetCorrectComTask(IElement applTask, ComTaskType comTaskType)
        {
            // The FTCom child is picked by its exact short name, "EntryCode" or "ExitCode"; the
            // first match wins, and non-application tasks get null.
            string entryOrExit = comTaskType == ComTaskType.Entry ? "EntryCode" : "ExitCode";

            if (applTask.Type == EElementType.Task)
            {
                IList<IElement> comTasksList = applTask.GetChilds(EElementType.FtcomTask);

                foreach (IElement ft in comTasksList)
                {
                    if (ft.ShortName.Equals(entryOrExit))
                    {
                        return ft;
                    }
                }
            }
            return null;
        }

        static string GetApplicationCFunction(IElement applTask, ComTaskType comTaskType)
        {
            IElement ft = GetCorrectComTask(applTask, comTaskType);

            // ft can be null if tasks isn't connected with a software port
            if (ft != null)
            {
                // A non-empty CCode becomes a call such as "send();"; otherwise the result is an
                // empty string, which GetCCodeString later turns into the placeholder.
                var ccode = ft.GetParameter("CCode").Value as string;
                if (!string.IsNullOrEmpty(ccode))
                    return (ccode + "();");
                else
                    return string.Empty;
            }

            return string.Empty;
        }

        string GetSyncTaskEntryCCodeString()
        {
            var ccodes = m_Task.GetParameter("EntryCCode").Value as IList<string>;

            StringBuilder sb = new StringBuilder();
            // Calls are concatenated with no separator, e.g. ["a", "b"] gives "a();b();".
            foreach (var code in ccodes)
            {
                sb.Append(code);
                sb.Append("();");
            }
            if (sb.Length == 0)
                sb.Append("/* No task entry code required */");

            return sb.ToString();
        }

        string GetTaskType()
        {
            // Sync tasks are listed with application tasks; transmit FTCom tasks are "dynamic",
            // and everything else, i.e. receive FTCom tasks, is "static".
            if (m_Type == ETaskType.Application || m_Type == ETaskType.Sync)
            {
                return "application";
            }
            else
            {
                if (m_Type == ETaskType.FTComTaskTx)
                {
                    return "dynamic";
                }
                else
                {
                    return "static";
                }
            }
        }
        #endregion
    }
}
