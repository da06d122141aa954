/*
 * Groups an ECU's task-connected frame/port pairs by application task short name, keeping
 * monitored and unmonitored pairs apart. Each task's pairs become an ApplStruct named after the
 * task. All grouping happens in the constructor, and GetAttributeRows only exposes the two
 * resulting lists as the ecuSub and monSub arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.DataManager.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class TaskGroupStruct : IWritable
    {
        /// <summary>
        /// MonitorTasks comes from monitored pairs and ECUTasks from the rest; after construction
        /// each list holds at least one ApplStruct.
        /// </summary>
        private IList<IWritable> MonitorTasks, ECUTasks;

        #region class constructor
        /// <summary>
        /// Creates a new instance of the TaskGroupStruct class.
        /// </summary>
        /// <param name="ECU">The ECU to convert.</param>
        /// <param name="ConfigFrames">
        /// List with the assigned frames that are needed to determin application tasks.
        /// </param>
        /// <param name="FrameList">
        /// The list with all frames of the StatusLogger model. Needed to identiy 
        /// the unique position of the frame in the xml.
        /// </param>
        public TaskGroupStruct(IElement ECU, IList<FramePortPair> ConfigFrames, IList<IWritable> FrameList, IList<IWritable> SignalList, SLDataGeneratorSettings settings)
        {
            IDictionary<string, IList<FramePortPair>> EcuTaskStruct = new Dictionary<string, IList<FramePortPair>>();
            IDictionary<string, IList<FramePortPair>> mTaskStruct = new Dictionary<string, IList<FramePortPair>>();
            foreach (FramePortPair fp in ConfigFrames)
            {
                // InsertInList reads ShortName from this task, so every pair passed in must have a
                // non-null connected task.
                IElement connectedApplTask = fp.ConnectedApplicationTask;
                if (fp.IsMonitored)
                {
                    InsertInList(fp, connectedApplTask, mTaskStruct);
                }
                else
                {
                    InsertInList(fp, connectedApplTask, EcuTaskStruct);
                }
            }
            // When no pair falls into a group, one entry with an empty name and an empty frame
            // list is added, so the group still writes a single ApplStruct. For example, if all
            // pairs are unmonitored, monSub holds one ApplStruct named "".
            if (EcuTaskStruct.Count == 0)
            {
                IList<FramePortPair> list = new List<FramePortPair>();
                EcuTaskStruct.Add("", list);
            }
            if (mTaskStruct.Count == 0)
            {
                IList<FramePortPair> list = new List<FramePortPair>();
                mTaskStruct.Add("", list);
            }
            MonitorTasks = new List<IWritable>();
            ECUTasks = new List<IWritable>();
            foreach (KeyValuePair<string, IList<FramePortPair>> Kvp in mTaskStruct)
            {
                MonitorTasks.Add(new ApplStruct(Kvp.Key, ECU, Kvp.Value, FrameList, SignalList, settings));
            }
            foreach (KeyValuePair<string, IList<FramePortPair>> Kvp in EcuTaskStruct)
            {
                ECUTasks.Add(new ApplStruct(Kvp.Key, ECU, Kvp.Value, FrameList, SignalList, settings));
            }
        }

        /// <summary>
        /// Keys by the task's short name, so two task elements with equal short names share one
        /// list. Within a task, a pair already listed by FramePortPair equality is not added again.
        /// </summary>
        private static void InsertInList(FramePortPair FPPair, IElement ApplicationTask, IDictionary<string, IList<FramePortPair>> List)
        {
            IList<FramePortPair> TaskTransFrames;
            string tr = ApplicationTask.ShortName;
            if (!List.ContainsKey(tr))
            {
                TaskTransFrames = new List<FramePortPair>();
                List.Add(tr, TaskTransFrames);
            }
            else
            {
                TaskTransFrames = List[tr];
            }
            if (!TaskTransFrames.Contains(FPPair))
            {
                TaskTransFrames.Add(FPPair);
            }
        }
        #endregion

        //AttributeRow
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();
            // ecuSub is written before monSub, and each holds one ApplStruct per task key.
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("ecuSub", ECUTasks, RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("monSub", MonitorTasks, RowType.Array));
            return attributeRows;
        }
    }
}
