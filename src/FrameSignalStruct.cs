using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    /// <summary>
    /// Represents the frame section in the ConfigurationData.m with all relevant information used by Simulink
    /// </summary>
    internal class FrameSignalStruct : IWritable, IComparable<FrameSignalStruct>, IComparable
    {
        private FrameStruct frameStructRef;
        private int frameRef;
        private List<int> signalRef;
        private List<List<int>> parentFrameRef;
        private List<List<List<int>>> switchCodes;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameSignalStruct"/> class.
        /// </summary>
        /// <param name="ConfigFrame">Frame element of the configuration data structure.</param>
        /// <param name="ECU">ECU element of the application data structure.</param>
        /// <param name="ApplTask">(Optional) The application task.</param>
        /// <param name="Receiving">Whether the connections should be receiving or sending.</param>
        /// <param name="monitoring">Whether the connections should be monitored.</param>
        /// <param name="mapping">The mapping of parent frames.</param>
        /// <param name="FrameList">The frame list.</param>
        /// <param name="SignalList">The signal list.</param>
        /// <param name="settings">The settings.</param>
        public FrameSignalStruct(IElement ConfigFrame, IElement ECU, IElement ApplTask, bool Receiving, bool monitoring, ParentFrameMapping mapping, IList<IWritable> FrameList, IList<IWritable> SignalList, SLDataGeneratorSettings settings)
        {
            frameStructRef = new FrameStruct(ConfigFrame);
            // References are 1-based indexes into the frame list, so a frame that is not found
            // gives 0.
            frameRef = FrameList.IndexOf(frameStructRef) + 1;
            signalRef = new List<int>();
            parentFrameRef = new List<List<int>>();
            switchCodes = new List<List<List<int>>>();
            EElementType PortType = GetPortType(Receiving);
            IList<IElement> portList;
            SignalStruct signalStruct;
            int signalIndex;
            List<List<int>> switchCodesPerSignal;
            foreach (IElement ConfigSigInst in ConfigFrame.GetChilds(EElementType.SignalInstance))
            {
                // Only ports of the requested direction are considered, and a signal instance can
                // have several of them.
                portList = ConfigSigInst.GetParents(PortType);
                if (portList != null)
                {
                    foreach (IElement port in portList)
                    {
                        //Rejects the signal instance if it doesn't have a port belonging to the given application task and the given Monitoring and receiving/sending flag.
                        if (IsApplicationTaskPortConnectionCorrect(ApplTask, port) && (bool)port.GetParameter("IsMonitored").Value == monitoring
                            && port.GetParameter("ECURef").Value == ECU)
                        {
                            signalStruct = new SignalStruct(ConfigSigInst, port, settings);
                            // SignalStruct equality decides the match; a signal missing from the
                            // list is skipped, and a found one is shifted to its 1-based index.
                            signalIndex = SignalList.IndexOf(signalStruct);
                            if (signalIndex > -1)
                            {
                                signalIndex++;

                                //Rejects the signal if it was already added before -> could happen if a Port consumes multiple Signal Instances with one signal!
                                if (!signalRef.Contains(signalIndex))
                                {
                                    switchCodesPerSignal = new List<List<int>>();

                                    // signalRef, parentFrameRef and switchCodes are kept in step:
                                    // entry i of each describes the same signal.
                                    signalRef.Add(signalIndex);
                                    //Get all frames of a signal instance
                                    parentFrameRef.Add
                                    (
                                        GetParentFrameRefList(ConfigSigInst, Receiving, 
                                                            signalStruct.NameExtension.Length == 0 ? mapping : ParentFrameMapping.Frame, 
                                                            FrameList, ECU, out switchCodesPerSignal)
                                    );
                                    switchCodes.Add(switchCodesPerSignal);
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Checks if the ports are missing an application task or if the port is connected directly with the correct application task.
        /// </summary>
        /// <param name="ApplTask">The application task of the port.</param>
        /// <param name="Port">The configuration port.</param>
        /// <returns>
        ///  <c>true</c> if port and application task match; otherwise, <c>false</c>.
        /// </returns>
        private bool IsApplicationTaskPortConnectionCorrect(IElement ApplTask, IElement Port)
        {
            IList<IElement> taskList = Port.GetParents(EElementType.FtcomTask);                             // Ports have to be connected with a FTCom-Task
            if (taskList != null && taskList.Count > 0)
            {
                IList<IElement> applicationTaskList = taskList[0].GetParents(EElementType.Task);            // FTCom-Task has to be connected with a Application-Task
                if (applicationTaskList != null && applicationTaskList.Count > 0)
                {
                    // Only the first FTCom task parent and its first application task parent are
                    // checked.
                    return ApplTask == applicationTaskList[0];                                              // Check if the found application task is the same task as the condition
                }
            }
            // A port with no application task matches only when no task was requested, so a call
            // with a null task collects exactly the ports that have none.
            return ApplTask == null;                                                                        // If the port has no application-task: condition must also be null
        }

        /// <summary>
        /// Gets the switch codes.
        /// </summary>
        /// <param name="ConfigSignal">The signal of the configuration data structure.</param>
        /// <param name="ConfigFrame">The frame of the configuration data structure.</param>
        /// <returns>
        ///     Collection of the switch codes of a signal used in the frame
        /// </returns>
        private static List<int> GetSwitchCodes(IElement ConfigSignal, IElement ConfigFrame)
        {
            List<int> switchCodes = new List<int>();
            int switchCode;
            foreach (IElement ConfigSigInst in ConfigSignal.GetChilds(EElementType.SignalInstance))
            {
                // This assumes each signal instance has a frame parent; instances in other frames
                // are skipped, and duplicate codes collapse to one value in ascending order.
                if (ConfigSigInst.GetParents(EElementType.Frame)[0] == ConfigFrame)
                {
                    switchCode = GetSwitchCode(ConfigSigInst);
                    if (!switchCodes.Contains(switchCode))
                    {
                        switchCodes.Add(switchCode);
                    }
                }
            }
            switchCodes.Sort();
            return switchCodes;
        }

        /// <summary>
        /// Gets the switch code of the signal instance.
        /// </summary>
        /// <param name="ConfigSigInst">The signal instance of the configuration data structure.</param>
        /// <returns>
        ///     The switch code
        /// </returns>
        private static int GetSwitchCode(IElement ConfigSigInst)
        {
            IList<IElement> frameList = ((IElement)ConfigSigInst.GetParameter("ECUSignalInstanceRef").Value).GetParents(EElementType.ECUFrame);
            if (frameList != null && frameList.Count > 0)
            {
                // The switch code comes from the first ECU frame of the referenced ECU signal
                // instance; a signal with no ECU frame gets -1.
                return (int)frameList[0].GetParameter("SwitchCode").Value;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Gets the type of the port.
        /// </summary>
        /// <param name="Receiving">if set to <c>true</c> the receiving port type will get returned.</param>
        /// <returns>The desired port type</returns>
        private static EElementType GetPortType(bool Receiving)
        {
            EElementType PortType;
            if (Receiving)
            {
                PortType = EElementType.SoftwarePortReceiver;
            }
            else
            {
                PortType = EElementType.SoftwarePortSender;
            }
            return PortType;
        }

        /// <summary>
        /// Gets all parent frames of the signal instance.
        /// </summary>
        /// <param name="ConfigSignalInstance">The signal instance of the configuration data structure.</param>
        /// <param name="Receiving">Whether the frames are receiving or sending.</param>
        /// <param name="Mapping">The parent frame mapping.</param>
        /// <param name="FrameList">The frame list.</param>
        /// <param name="ECU">The ECU of the signal instance.</param>
        /// <param name="switchCodesPerFrame">The switch codes per frame.</param>
        /// <returns>
        ///     List of parent frame reference of a signal in the ConfigurationData.
        /// </returns>
        private List<int> GetParentFrameRefList(IElement ConfigSignalInstance, bool Receiving, ParentFrameMapping Mapping, IList<IWritable> FrameList, IElement ECU, 
                                                out List<List<int>> switchCodesPerFrame)
        {
            List<int> parentFrameList = new List<int>();
            switchCodesPerFrame = new List<List<int>>();

            if (Mapping == ParentFrameMapping.Frame)
            {   // Get the current Frame
                // In frame mapping, only the instance's own frame is used, with its single switch
                // code; a frame missing from the list gives a reference of 0 here.
                IElement ConfigFrame = ConfigSignalInstance.GetParents(EElementType.Frame)[0];
                FrameStruct currentFrameStruct = new FrameStruct(ConfigFrame);
                parentFrameList.Add(FrameList.IndexOf(currentFrameStruct) + 1);
                List<int> switchCodes = new List<int> { GetSwitchCode(ConfigSignalInstance) };
                switchCodesPerFrame.Add(switchCodes);
            }
            else
            {
                // Get all connected Signals
                IElement ConfigSignal = ConfigSignalInstance.GetParents(EElementType.Signal)[0];
                foreach (IElement SignalInstance in ConfigSignal.GetChilds(EElementType.SignalInstance))
                {
                    // ECU mapping keeps the instances whose ports of this direction belong to the
                    // ECU, while configuration mapping keeps every instance of the signal.
                    if ((Mapping == ParentFrameMapping.ECU && IsSignalInstanceInECU(SignalInstance, ECU, Receiving)) || (Mapping == ParentFrameMapping.Configuration))
                    {
                        IElement ConfigFrame = SignalInstance.GetParents(EElementType.Frame)[0];
                        if (IsFrameWithDirectionInConfiguration(Receiving, ConfigFrame))
                        {
                            int frameIndex = FrameList.IndexOf(new FrameStruct(ConfigFrame)) + 1;
                            // Frames missing from the list or already added are skipped, so each
                            // frame reference appears only once.
                            if (frameIndex > 0 && !parentFrameList.Contains(frameIndex))
                            {
                                // The switch codes are inserted at the same position as the frame,
                                // keeping both lists sorted together by frame reference.
                                int index = InsertSorted(parentFrameList, frameIndex);
                                switchCodesPerFrame.Insert(index, GetSwitchCodes(ConfigSignal, ConfigFrame));
                            }
                        }
                    }
                }
            }

            return parentFrameList;
        }

        /// <summary>
        /// Inserts before the first larger element and returns the position, e.g. 5 into 2, 7 goes
        /// to index 1, giving 2, 5, 7.
        /// </summary>
        int InsertSorted(IList<int> list, int item)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] > item)
                {
                    list.Insert(i, item);
                    return i;
                }
            }
            list.Add(item);
            return list.Count - 1;
        }

        /// <summary>
        /// Checks if frame connected with a port of the correct type.
        /// </summary>
        /// <param name="Receiving">if set to <c>true</c> checks for receiving ports otherwise sending ports.</param>
        /// <param name="ConfigFrame">The frame element of the configuration.</param>
        /// <returns>
        ///  <c>true</c> if frame is connected; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsFrameWithDirectionInConfiguration(bool Receiving, IElement ConfigFrame)
        {
            IList<IElement> portList = ConfigFrame.GetParents(GetPortType(Receiving));
            if (portList != null && portList.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if signal instance is connected with a port belonging the the given ECU.
        /// </summary>
        /// <param name="ConfigSigInst">The signal-instance element of the configuration.</param>
        /// <param name="ECU">The ECU element of the application.</param>
        /// <param name="Receiving">if set to <c>true</c> checks for receiving ports otherwise sending ports.</param>
        /// <returns>
        ///  <c>true</c> if signal instance is connected with a port belonging the to given ECU; otherwise, <c>false</c>.
        /// </returns>
        private bool IsSignalInstanceInECU(IElement ConfigSigInst, IElement ECU, bool Receiving)
        {
            IList<IElement> portList = ConfigSigInst.GetParents(GetPortType(Receiving));
            if (portList != null)
            {
                foreach (IElement port in portList)
                {
                    // Reference equality is used for the ECU, so only the same element instance
                    // matches.
                    if (port.GetParameter("ECURef").Value == ECU)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region IWritable Member

        /// <summary>
        /// Gets the rows of a single entry.
        /// </summary>
        /// <returns>Rows of one entry</returns>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> rows = new List<IAttributeRow>();
            rows.Add(AttributeRowFactory.CreateAttributeRow("frameRef", frameRef, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalRef", signalRef.ToArray(), RowType.Array));
            // The nested lists are turned into jagged object arrays so the writer gets arrays at
            // every level.
            rows.Add(AttributeRowFactory.CreateAttributeRow("parentFrameRef", ConvertListToArray(parentFrameRef), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("parentSwitchCodes", ConvertListToArray(switchCodes), RowType.Array));
            return rows;
        }

        private static IT[][] ConvertToArray<IT>(List<List<IT>> ListOfList)
        {
            IT[][] array = new IT[ListOfList.Count][];
            int i = 0;
            foreach (List<IT> list in ListOfList)
            {
                array[i] = list.ToArray();
                i++;
            }
            return array;
        }

        private static object[] ConvertListToArray(IList List)
        {
            object[] array = new object[List.Count];
            int i = 0;
            foreach (object item in List)
            {
                if (item is IList)
                {
                    array[i] = ConvertListToArray((IList)item);
                }
                else
                {
                    array[i] = item;
                }
                i++;
            }
            return array;
        }

        #endregion IWritable Member

        #region IComparable<FrameSignalStruct> Member

        public int CompareTo(FrameSignalStruct other)
        {
            // Entries are ordered by frame ID, then by base cycle, using subtraction, which is
            // exact only while the differences stay within int range.
            int result = this.frameStructRef.FrameID - other.frameStructRef.FrameID;
            if (result == 0)
            {
                result = this.frameStructRef.FrameBC - other.frameStructRef.FrameBC;
            }
            return result;
        }

        #endregion IComparable<FrameSignalStruct> Member

        #region IComparable Member

        public int CompareTo(object obj)
        {
            if (obj is FrameSignalStruct)
                return this.CompareTo((FrameSignalStruct)obj);

            // Any object that is not a FrameSignalStruct, including null, compares as smaller.
            return -1;
        }

        #endregion
    }
}
