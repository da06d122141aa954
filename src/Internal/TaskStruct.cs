/*
 * Builds the list of named attribute rows that describe one task of a timetable, read from the bus
 * configuration data model. The constructor stores the task object, its ETaskType, the owning
 * timetable, a message callback, the SmartHIL flag and the accessor set, and resolves a
 * configuration id once. GetAttributeRows reads name, offsets, cycles and WCET through the
 * accessor interface that matches the task type. It then derives start-delay and deadline vectors
 * and appends C code strings built by the private helpers. Ground-state tasks take entry code from
 * their own entry code list. Other tasks take it from child communication tasks named "EntryCode"
 * or "ExitCode", and may append RTT script service calls.
 */
namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    using TorneTec.Hbc.Data;
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.Common.Foundation.BasicDataStructureInterfaces;
    using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
    using torneTec.FlexRayMM.MessageManager.Interfaces;
    using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Every field is assigned only in the constructor, so repeated calls to GetAttributeRows
    /// differ only by what the accessors return at that time.
    /// </summary>
    internal class TaskStruct : IWritable
    {
        /// <summary>
        /// Read through the accessor interface chosen by m_Type in each switch, so the object and
        /// the type value must describe the same kind of task.
        /// </summary>
        private readonly IObjectBase m_Task;
        private readonly ETaskType m_Type;
        private readonly TimetableStruct m_Timetable;
        /// <summary>
        /// Callback invoked by IsRTTTriggerTask with this instance as sender when an RTT trigger
        /// task meets the FlexRayBusCard board type.
        /// </summary>
        private readonly SendMessage sendMessage;
        /// <summary>
        /// When true, RTT script service calls are not appended to entry and exit code, and
        /// TaskCCode does not append "();".
        /// </summary>
        private readonly bool m_smartHilHardwareSelected;
        /// <summary>
        /// Zero keeps the plain task name and enables the sync-task deadline rule in
        /// GetAttributeRows; any other value suffixes the name and disables that rule.
        /// </summary>
        private uint m_configId;
        private IBusCfgData m_busCfgData;
        private BDASAccessors m_accessorObj;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskStruct"/> class.
        /// </summary>
        public TaskStruct(IBusCfgData lbusCfgData, IObjectBase Task, ETaskType Type,
            TimetableStruct  timetable, SendMessage  sendMessage, bool  SmartHilHardwareSelected, BDASAccessors p_accessorObj)
        {
            this.m_accessorObj = p_accessorObj;
            this.m_Task = Task;
            this.m_Type = Type;
            this.m_Timetable = timetable;
            this.sendMessage = sendMessage;
            this.m_smartHilHardwareSelected = SmartHilHardwareSelected;
            // m_accessorObj must already be assigned above, because it is passed to the
            // configuration id lookup here.
            this.m_configId = CommonHelper.GetConfigurationId(lbusCfgData, this.m_accessorObj);
            this.m_busCfgData = lbusCfgData;
        }

        /// <summary>
        /// This method creats the Structure 
        /// </summary>
        /// <returns>a list of attribute rows</returns>
        public IList<IAttributeRow> GetAttributeRows()
        {
            // These defaults stay in place if m_Type matches no switch case, giving an empty name
            // and zero timing values; offsetsVector stays empty for every type but
            // ApplicationTask.
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();
            string name = "";
            uint offset = 0;
            IList<uint> offsetsVector = new List<uint>();
            uint wCET = 0;
            uint baseCycle = 0;
            uint cycleRepetition = 0;

            // Each branch reads the same fields through a different interface; CommunicationTask
            // and DynamicTask share the communication task interface, and the cycle values are
            // cast to uint.
            switch (this.m_Type)
            {
                case ETaskType.GroundStateTask:
                    {
                        name = this.m_accessorObj.BusCfgGroundStateTaskIfc.Data.ShortName.GetValue(this.m_Task);
                        offset = this.m_accessorObj.BusCfgGroundStateTaskIfc.Data.Offset.GetValue(this.m_Task).Value;
                        baseCycle = (uint)this.m_accessorObj.BusCfgGroundStateTaskIfc.Data.BaseCycle.GetValue(this.m_Task).Value;
                        cycleRepetition = (uint)this.m_accessorObj.BusCfgGroundStateTaskIfc.Data.CycleRepetition.GetValue(this.m_Task).Value;
                        wCET = this.m_accessorObj.BusCfgGroundStateTaskIfc.Data.WCET.GetValue(this.m_Task).Value;
                        break;
                    }
                case ETaskType.CommunicationTask:
                case ETaskType.DynamicTask:
                    {
                        name = this.m_accessorObj.BusCfgCommunicationTaskIfc.Data.ShortName.GetValue(this.m_Task);
                        offset = this.m_accessorObj.BusCfgCommunicationTaskIfc.Data.Offset.GetValue(this.m_Task).Value;
                        baseCycle = (uint)this.m_accessorObj.BusCfgCommunicationTaskIfc.Data.BaseCycle.GetValue(this.m_Task).Value;
                        cycleRepetition = (uint)this.m_accessorObj.BusCfgCommunicationTaskIfc.Data.CycleRepetition.GetValue(this.m_Task).Value;
                        wCET = this.m_accessorObj.BusCfgCommunicationTaskIfc.Data.WCET.GetValue(this.m_Task).Value;
                        break;
                    }
                case ETaskType.ApplicationTask:
                    {
                        name = this.m_accessorObj.BusCfgApplicationTaskIfc.Data.ShortName.GetValue(this.m_Task);
                        offset = this.m_accessorObj.BusCfgApplicationTaskIfc.Data.Offset.GetValue(this.m_Task).Value;
                        // Only application tasks carry additional offsets; they are appended after
                        // the main offset when the start-delay vector is built.
                        offsetsVector = this.m_accessorObj.BusCfgApplicationTaskIfc.Data.OffsetsVector.GetValue(this.m_Task);
                        baseCycle = (uint)this.m_accessorObj.BusCfgApplicationTaskIfc.Data.BaseCycle.GetValue(this.m_Task).Value;
                        cycleRepetition = (uint)this.m_accessorObj.BusCfgApplicationTaskIfc.Data.CycleRepetition.GetValue(this.m_Task).Value;
                        wCET = this.m_accessorObj.BusCfgApplicationTaskIfc.Data.WCET.GetValue(this.m_Task).Value;
                        break;
                    }
            }

            // The element id joins the timetable id and the task name with an underscore, so
            // timetable "TT1" and task "Task" give "TT1_Task".
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("elementID", this.m_Timetable.TimetableID + "_" + name, RowType.String));

            // With configuration id 0 the name "Task" is written unchanged; with id 2 it becomes
            // "Task_T2".
            if (this.m_configId.Equals(0))
            {
                attributeRows.Add(AttributeRowFactory.CreateAttributeRow("taskName", name, RowType.String));
            }
            else
            {
                attributeRows.Add(AttributeRowFactory.CreateAttributeRow("taskName", name + "_T" + this.m_configId.ToString(), RowType.String));
            }

            // The main offset always comes first, so offset 100 with an offsets vector of 300 and
            // 500 gives the start delays [100, 300, 500].
            List<uint> startDelayVec = new List<uint>();
            startDelayVec.Add(offset);

            if (this.m_Type.Equals(ETaskType.ApplicationTask))
            {
                startDelayVec.AddRange(offsetsVector);
            }

            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("startDelayVec", startDelayVec.ToArray(), RowType.Array));

            List<uint> deadlineVec = new List<uint>();

            // The deadline vector always has one entry per start delay; for a ground-state task
            // each deadline is the start plus WCET, so starts [100, 300] with WCET 20 give [120,
            // 320].
            if (this.m_Type.Equals(ETaskType.GroundStateTask))
            {
                foreach (uint singleOffset in startDelayVec)
                {
                    deadlineVec.Add(singleOffset + wCET);
                }
            }
            else
            {
                foreach (uint singleOffset in startDelayVec)
                {
                    // For all other types a deadline is 0, except a start equal to the timetable's
                    // LastOffsetBeforeSyncTask while the configuration id is 0; starts [100, 300],
                    // last offset 300 and sync offset 400 give [0, 395], and each matching start
                    // gets that value.
                    if (singleOffset == this.m_Timetable.LastOffsetBeforeSyncTask && this.m_configId == 0)
                    {
                        deadlineVec.Add(this.m_Timetable.SyncTaskOffset - 5);
                    }
                    else
                    {
                        deadlineVec.Add(0);
                    }
                }
            }

            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("deadlineVec", deadlineVec.ToArray(), RowType.Array));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("baseCycle", baseCycle, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("cycleRepetition", cycleRepetition, RowType.Number));
            // endCycle is written as the same constant for every task, whatever its type or cycle
            // values.
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("endCycle", 63, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("taskType", this.GetTaskType(), RowType.String));
            // Entry is built before exit; for non-ground-state tasks each call reads
            // IsRTTTriggerTask, so its message side effect can happen once per call.
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("taskEntryCCode", this.GetCCodeString(EComTaskType.Entry, m_busCfgData), RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("taskExitCCode", this.GetCCodeString(EComTaskType.Exit, m_busCfgData), RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("taskCCode", this.TaskCCode, RowType.String));
            // Zero is written for non-application tasks and for application tasks without a data
            // capture id.
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("dataCaptureServiceNo", this.DataCaptureServiceId, RowType.Number));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("WCET", wCET, RowType.Number));

            return attributeRows;
        }

        /// <summary>
        /// This method gets the CCode String
        /// </summary>
        /// <param name="eComTaskType">the entry or exit task type</param> 
        /// <param name="lbusCfgData">tbusCfgData value of BusCfgData</param>
        /// <returns>an string value of the command string</returns>
        private string GetCCodeString(EComTaskType eComTaskType, IBusCfgData lbusCfgData)
        {
            // Ground-state tasks take entry code from their entry code list and always get a fixed
            // placeholder comment as exit code.
            if (this.m_Type.Equals(ETaskType.GroundStateTask))
            {
                if (eComTaskType.Equals(EComTaskType.Entry))
                {
                    return GetSyncTaskEntryCCodeString(lbusCfgData);
                }
                else
                {
                    return "/* No task exit code required */";
                }
            }
            // The base code is a call to the matching child communication task's C function, or
            // empty when none is found.
            string codeString = GetApplicationCFunction(this.m_Task, eComTaskType);
            // A call such as "MyEntry();" becomes
            // "MyEntry();dsrtt_script_service_pre_computation();" for an RTT trigger task without
            // SmartHIL hardware; the getter runs first and may send the hardware error message.
            if (this.IsRTTTriggerTask && (!this.IsSmartHILHardwareSelected))
            {
                if (eComTaskType.Equals(EComTaskType.Entry))
                {
                    codeString += "dsrtt_script_service_pre_computation();";
                }
                else
                {
                    codeString += "dsrtt_script_service_post_computation();";
                }
            }

            // The placeholder makes sure a non-ground-state task never yields an empty entry or
            // exit string.
            if (string.IsNullOrEmpty(codeString))
            {
                codeString = "/* --None-- */";
            }
            return codeString;
        }

        /// <summary>
        /// Gets a value indicating whether IsRTT trigger task
        /// </summary>
        private bool IsRTTTriggerTask
        {
            get
            {
                // The result is true only for an application task whose RTTTrigger flag is set and
                // whose board type is not FlexRayBusCard; in that board case it reports a
                // HardwareError and falls through to false.
                if (this.m_Type.Equals(ETaskType.ApplicationTask))
                {
                    bool? rttTrigger = this.m_accessorObj.BusCfgApplicationTaskIfc.Data.RTTTrigger.GetValue(this.m_Task);
                    if (rttTrigger.HasValue && rttTrigger.GetValueOrDefault())
                    {
                        if (this.IsProcessorBoardType1401)
                        {
                            this.sendMessage(MessageIDList.HardwareError, MessagePriority.HighPriority, this, null);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsSmartHILHardware selected
        /// </summary>
        private bool IsSmartHILHardwareSelected
        {
            get
            {
                return this.m_smartHilHardwareSelected;
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsProcessorBoardType 1401
        /// </summary>
        private bool IsProcessorBoardType1401
        {
            get
            {
                // The board type is read from the first top node; LINQ First throws when there is
                // no top node.
                IObjectBase mainNode = this.m_accessorObj.BusCfgDatadSPACENodeIfc.TopNodes.First();
                ESupportedBoardType boardtype = this.m_accessorObj.BusCfgDatadSPACENodeIfc.Data.BoardType.GetValue(mainNode).Value;
                return (boardtype.Equals(ESupportedBoardType.FlexRayBusCard));
            }
        }

        /// <summary>
        /// Gets the data capture service id of an application task
        /// </summary>
        private int DataCaptureServiceId
        {
            get
            {
                if (this.m_Type.Equals(ETaskType.ApplicationTask))
                {
                    // A missing data capture id is turned into 0 by the null-coalescing operator.
                    return this.m_accessorObj.BusCfgApplicationTaskIfc.Data.DataCaptureId.GetValue(this.m_Task) ?? 0;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// This method gets the entry or exit communication task of the given applTask
        /// </summary>
        private static IObjectBase GetCorrectComTask(IObjectBase applTask, EComTaskType eComTaskType, BDASAccessors accessorObj)
        {
            // The child communication task is chosen by short name "EntryCode" or "ExitCode".
            string comTaskName = (eComTaskType.Equals(EComTaskType.Entry) ? "EntryCode" : "ExitCode");
            IObjectBase theTask = null;
            // A null applTask, or an object that the application task entity does not accept,
            // yields null; if several children match, the last one in enumeration order wins
            // because the loop does not stop.
            if (applTask != null)
            {
                if (accessorObj.BusCfgDataIfc.Entities.ApplicationTask.CanHandleEntity(applTask))
                {
                    IEnumerable<IObjectBase> comTaskList = accessorObj.BusCfgApplicationTaskIfc.Relations.IsParentOfBusCfgCommunicationTask.Children(applTask);
                    foreach (IObjectBase comTask in comTaskList)
                    {
                        if (accessorObj.BusCfgCommunicationTaskIfc.Data.ShortName.GetValue(comTask).Equals(comTaskName))
                        {
                            theTask = comTask;
                        }
                    }
                }
            }
            return theTask;
        }

        /// <summary>
        /// This method gets the C-function of the given applTask
        /// </summary>
        /// <param name="applTask">the application task</param> 
        /// <param name="eComTaskType">the entry or exit task type</param> 
        /// <returns>an string value of the task string</returns>
        private string GetApplicationCFunction(IObjectBase applTask, EComTaskType eComTaskType)
        {
            // A found child with non-empty C code such as "InitComm" yields "InitComm();"; a
            // missing child or empty code yields an empty string.
            IObjectBase theTask = GetCorrectComTask(applTask, eComTaskType, this.m_accessorObj);
            if (theTask != null)
            {
                string cCodeStr = this.m_accessorObj.BusCfgCommunicationTaskIfc.Data.CCode.GetValue(theTask);
                if (!string.IsNullOrEmpty(cCodeStr))
                {
                    return cCodeStr + "();";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// This method gets the SyncTaskEntryC-CodeString
        /// </summary>
        /// <param name="lbusCfgData">tbusCfgData value of BusCfgData</param>
        /// <returns>an string value of the SyncTaskEntryCCode string</returns>
        private string GetSyncTaskEntryCCodeString(IBusCfgData lbusCfgData)
        {
            // Each listed name becomes a call, so ["A", "B"] gives "A();B();"; an empty list falls
            // back to the placeholder below.
            IList<string> entryCode = this.m_accessorObj.BusCfgGroundStateTaskIfc.Data.EntryCCode.GetValue(this.m_Task);
            StringBuilder strBldr = new StringBuilder();
            foreach (string code in entryCode)
            {
                strBldr.Append(code);
                strBldr.Append("();");
            }
            if (strBldr.Length == 0)
            {
                strBldr.Append("/* No task entry code required */");
            }
            return strBldr.ToString();
        }

        /// <summary>
        /// This method gets the TaskType
        /// </summary>
        /// <returns>an string value of the task type</returns>
        private string GetTaskType()
        {
            // Application and ground state tasks both map to "application", DynamicTask maps
            // to "dynamic", and every other type, CommunicationTask included, maps to "static".
            if (this.m_Type.Equals(ETaskType.ApplicationTask) || this.m_Type.Equals(ETaskType.GroundStateTask))
            {
                return "application";
            }
            else if (this.m_Type.Equals(ETaskType.DynamicTask))
            {
                return "dynamic";
            }
            else
            {
                return "static";
            }
        }

        /// <summary>
        /// This method gets the Task C-Code
        /// </summary>
        /// <returns>an string value of the C-Code string</returns>
        private string TaskCCode
        {
            get
            {
                // A type matching no case leaves the empty string, which then becomes the
                // placeholder.
                string cCodeStr = "";
                switch (this.m_Type)
                {
                    case ETaskType.GroundStateTask:
                        cCodeStr = this.m_accessorObj.BusCfgGroundStateTaskIfc.Data.CCode.GetValue(this.m_Task);
                        break;

                    case ETaskType.CommunicationTask:
                    case ETaskType.DynamicTask:
                        cCodeStr = this.m_accessorObj.BusCfgCommunicationTaskIfc.Data.CCode.GetValue(this.m_Task);
                        break;

                    case ETaskType.ApplicationTask:
                        cCodeStr = this.m_accessorObj.BusCfgApplicationTaskIfc.Data.CCode.GetValue(this.m_Task);
                        break;
                }
                // Empty code becomes the placeholder; otherwise a name such as "Step" becomes
                // "Step();", or stays "Step" when SmartHIL hardware is selected.
                if (cCodeStr.Length == 0)
                {
                    cCodeStr = "/* --None-- */";
                }
                else
                {
                    if (!this.IsSmartHILHardwareSelected)
                        cCodeStr += "();";
                }
                return cCodeStr;
            }
        }        
    }
}
