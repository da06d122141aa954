/*
 * Turns one ECU and its ports into attribute rows for the output. Each port is sorted into one of
 * five groups: task, monitor, NM, static or dynamic. The group depends on whether the port reaches
 * an application task, whether it is monitored, and otherwise on the content and triggering type
 * of each frame. Each group is wrapped in its own writable struct that shares the same frame list,
 * signal list and settings. The rows give the ECU name and then those structs, with an update-bit
 * row added only when update bits exist. The grouping is rebuilt on every GetAttributeRows call,
 * and ECUs compare by short name so a collection of them can be sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.DataManager.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class ECUStruct : IWritable, IComparable<ECUStruct>, IComparable
    {
        /// <summary>
        /// Ports walked in GetAttributeRows to build the groups; the whole list is also handed to
        /// UpdateBitStruct, whatever group each port lands in.
        /// </summary>
        private IList<IElement> ecuPortList;
        private IElement ecu;

        /// <summary>
        /// Forwarded unchanged to every group struct built in GetAttributeRows, and the monitor and
        /// task structs also receive it.
        /// </summary>
        private IList<IWritable> frameList;
        /// <summary>
        /// May be null according to the constructor documentation; it is passed on as given to the
        /// group structs.
        /// </summary>
        private IList<IWritable> signalList;

        private SLDataGeneratorSettings settings;

        #region class constructor
        /// <summary>
        /// Creates a new instance of the ECUStruct class.
        /// </summary>
        /// <param name="ecu">
        /// The ECU to convert.
        /// </param>
        /// <param name="ecuPortList">
        /// The list of ECU ports.
        /// </param>
        /// <param name="frameList">
        /// The list with all frames of the StatusLogger model. Needed to identiy the
        /// unique position of the frame in the xml.
        /// </param>
        /// <param name="signalList">
        /// The list with all signals of the StatusLogger model or null.
        /// </param>
        /// <param name="settings">
        /// The ECUStruct settings.
        /// </param>
        public ECUStruct(IElement ecu, IList<IElement> ecuPortList, IList<IWritable> frameList, IList<IWritable> signalList, SLDataGeneratorSettings settings)
        {
            this.ecu = ecu;
            this.ecuPortList = ecuPortList;
            this.frameList = frameList;
            this.signalList = signalList;
            this.settings = settings;
        }
        #endregion

        /// <summary>
        /// Walks from the port to its first parent SwComponentTypeInstance and then to that
        /// instance's first parent ApplicationTask. Only index 0 is used at each step, so a port
        /// under several instances resolves through the first one alone. It returns null when
        /// either lookup gives null or an empty list, and GetAttributeRows treats null as "no
        /// task".
        /// </summary>
        public static IElement GetConnectedApplicationTask(IElement Port)
        {
            IList<IElement> connectedSwComponentTypeInstances = Port.GetParents(EElementType.ECUAPP_SwComponentTypeInstance);
            if (connectedSwComponentTypeInstances != null && connectedSwComponentTypeInstances.Count > 0)
            {
                IList<IElement> connectedApplTask = connectedSwComponentTypeInstances[0].GetParents(EElementType.ECUAPP_ApplicationTask);
                if (connectedApplTask != null && connectedApplTask.Count > 0)
                {
                    return connectedApplTask[0];
                }
            }
            return null;
        }

        //AttributeRow
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<FramePortPair> staticFrameList = new List<FramePortPair>();
            IList<FramePortPair> dynamicFrameList = new List<FramePortPair>();
            IList<FramePortPair> nmFrameList = new List<FramePortPair>();
            IList<FramePortPair> taskList = new List<FramePortPair>();
            IList<IElement> messageMonitorList = new List<IElement>();

            // Task connection is checked before IsMonitored, so a monitored port that reaches an
            // application task still goes to the task list, not the monitor list.
            foreach (IElement ecuPort in ecuPortList)
            {
                IElement connectedApplTask = GetConnectedApplicationTask(ecuPort);

                if (connectedApplTask != null)
                {
                    InsertFramesInTaskList(taskList, ecuPort);
                }
                else
                {
                    //ist der Port ein Monitor/MessageReceivePoint?
                    bool isMonitored = (bool)ecuPort.GetParameter("IsMonitored").Value;
                    // The cast unboxes the parameter value directly, so a null or non-bool value
                    // throws here and no row is produced for the ECU.
                    if (isMonitored)
                    {
                        InsertFramesInMonitorList(messageMonitorList, ecuPort);
                    }
                    else
                    {
                        InsertFramesInStaticOrDynamicOrNMList(staticFrameList, dynamicFrameList, nmFrameList, ecuPort);
                    }
                }
            }
            // The monitor struct receives bare PDU elements rather than frame/port pairs, because
            // InsertFramesInMonitorList drops the port.
            MonitorStruct monitor = new MonitorStruct(ecu, messageMonitorList, frameList, signalList, settings);
            // Static, dynamic and NM structs are built even from empty lists, so their rows are
            // always present in the output.
            TxRxGroupStruct staticStruct = new TxRxGroupStruct(ecu, staticFrameList, frameList, signalList, settings);
            TxRxGroupStruct dynamicStruct = new TxRxGroupStruct(ecu, dynamicFrameList, frameList, signalList, settings);
            TxRxGroupStruct nmStruct = new TxRxGroupStruct(ecu, nmFrameList, frameList, signalList, settings);
            TaskGroupStruct taskStruct = new TaskGroupStruct(ecu, taskList, frameList, signalList, settings);
            UpdateBitStruct updateBitStruct = new UpdateBitStruct(ecuPortList, frameList);
            IList<IAttributeRow> attributeRows = new List<IAttributeRow>();
            // Rows are added in the order name, static, dynamic, NM, monitor, task and,
            // optionally, updateBit.
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("name", ecu.ShortName, RowType.String));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("static", staticStruct, RowType.Writable));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("dynamic", dynamicStruct, RowType.Writable));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("NM", nmStruct, RowType.Writable));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("monitor", monitor, RowType.Writable));
            attributeRows.Add(AttributeRowFactory.CreateAttributeRow("task", taskStruct, RowType.Writable));
            if (updateBitStruct.UpdateBitsExists)
            {
                attributeRows.Add(AttributeRowFactory.CreateAttributeRow("updateBit", updateBitStruct, RowType.Writable));
            }
            return attributeRows;
        }

        /// <summary>
        /// NM content is checked first and wins over the triggering type. For example, a PDU whose
        /// frame is NM and Static goes only to the NM list, and its FrameTriggeringType is never
        /// read. Any non-NM frame that is not Static goes to the dynamic list. Duplicates are
        /// skipped through Contains, which uses FramePortPair's equality.
        /// </summary>
        private static void InsertFramesInStaticOrDynamicOrNMList(IList<FramePortPair> StaticFrames, IList<FramePortPair> DynamicFrames, IList<FramePortPair> NMFrames, IElement Port)
        {
            IList<IElement> pdus = Port.GetChilds(EElementType.ECUAPP_PDU);
            foreach (IElement element in pdus)
            {
                IElement ecuFrame = (IElement)element.GetParameter("ECUFrameRef").Value;
                EFrameContentType FrameContentType = (EFrameContentType)ecuFrame.GetParameter("FrameContentType").Value;
                FramePortPair fpPair = new FramePortPair(element, Port);
                if (FrameContentType == EFrameContentType.NM)
                {
                    if (!NMFrames.Contains(fpPair))
                    {
                        NMFrames.Add(fpPair);
                    }
                    continue;
                }
                EFrameTriggeringType FrameTriggeringType = (EFrameTriggeringType)ecuFrame.GetParameter("FrameTriggeringType").Value;
                if (FrameTriggeringType == EFrameTriggeringType.Static)
                {
                    if (!StaticFrames.Contains(fpPair))
                    {
                        StaticFrames.Add(fpPair);
                    }
                    continue;
                }
                if (!DynamicFrames.Contains(fpPair))
                {
                    DynamicFrames.Add(fpPair);
                }
            }
        }

        /// <summary>
        /// Every PDU of a task-connected port goes into the one task list regardless of its content
        /// or triggering type; TaskGroupStruct later splits this list by application task.
        /// </summary>
        private static void InsertFramesInTaskList(IList<FramePortPair> TaskFrames, IElement Port)
        {
            IList<IElement> pdus = Port.GetChilds(EElementType.ECUAPP_PDU);
            foreach (IElement element in pdus)
            {
                IElement ecuFrame = (IElement)element.GetParameter("ECUFrameRef").Value;
                EFrameContentType FrameContentType = (EFrameContentType)ecuFrame.GetParameter("FrameContentType").Value;
                FramePortPair fpPair = new FramePortPair(element, Port);
                if (!TaskFrames.Contains(fpPair))
                {
                    TaskFrames.Add(fpPair);
                }
            }
        }

        /// <summary>
        /// Monitored ports contribute their PDU elements without port context, and a PDU already
        /// present from an earlier port is not added again.
        /// </summary>
        private static void InsertFramesInMonitorList(IList<IElement> MonitorFrames, IElement Port)
        {
            IList<IElement> pdus = Port.GetChilds(EElementType.ECUAPP_PDU);
            foreach (IElement element in pdus)
            {
                if (!MonitorFrames.Contains(element))
                {
                    MonitorFrames.Add(element);
                }
            }
        }

        #region IComparable<ECUStruct> Members

        /// <summary>
        /// Orders by ECU short name using string.CompareTo, which is a culture-sensitive
        /// comparison.
        /// </summary>
        public int CompareTo(ECUStruct other)
        {
            return ecu.ShortName.CompareTo(other.ecu.ShortName);
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// A null object or one that is not an ECUStruct returns 1, so this instance sorts after
        /// it.
        /// </summary>
        public int CompareTo(object obj)
        {
            ECUStruct other = obj as ECUStruct;
            if (other != null)
            {
                return this.CompareTo(other);
            }
            return 1;
        }

        #endregion
    }
}
