using System;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using System.Linq;
using System.Collections.Generic;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    /// <summary>
    /// Contains all additional attributes.
    /// </summary>
    /// <since version="0.8.4.0"/>
    public enum RowType
    {
        String,
        Number,
        Array,
        Writable
    }

    /// <summary>
    /// Contains information to determine the used parent object when setting the attribute value.
    /// </summary>
    /// <since version="0.8.4.0"/>
    internal enum ParentFrameMapping
    {
        Frame,
        ECU,
        Configuration
    }

    /// <summary>
    /// The task type.
    /// </summary>
    /// <since version="0.8.4.0"/>
    internal enum EComTaskType
    {
        Entry,
        Exit
    }

    /// <summary>
    /// A structure containing a frame and a port.
    /// </summary>
    /// <since version="0.8.4.0"/>
    internal struct FramePortPair : IEquatable<FramePortPair>
    {
        private IObjectBase frame;
        private bool isMonitored;
        private bool isSended;
        private IObjectBase connectedApplicationTask;
        private BDASAccessors accessorObj;

        public FramePortPair(IObjectBase frame, IObjectBase port, BDASAccessors accessorObj)
        {
            this.frame = frame;
            this.accessorObj = accessorObj;
            // Calls .Value on the monitored flag of the port directly, so this constructor expects
            // the port to carry that value.
            this.isMonitored = accessorObj.BusCfgAbstractPortIfc.Data.IsMonitored.GetValue(port).Value;
            // A port counts as sending when the out-port accessor can handle it; any other port is
            // treated as not sending.
            this.isSended = accessorObj.BusCfgOutPortIfc.CanHandleEntity(port);
            this.connectedApplicationTask = null;
            IEnumerable<IObjectBase> connectedCommTasks = accessorObj.BusCfgAbstractPortIfc.Relations.IsChildOfBusCfgCommunicationTask.Children(port);
            // Only the first communication task of the port is followed, and within it only the
            // first application task. Later matches are ignored, and with none found the task
            // stays null.
            if((connectedCommTasks != null) && connectedCommTasks.Count() > 0)
            {
                IEnumerable<IObjectBase> appTasks = accessorObj.BusCfgCommunicationTaskIfc.Relations.IsChildOfBusCfgApplicationTask.Children(connectedCommTasks.First());
                if((appTasks != null) && appTasks.Count() > 0)
                {
                    this.connectedApplicationTask = appTasks.First();
                }
            }
        }

        /// <summary>
        /// The frame.
        /// </summary>
        /// <since version="0.8.4.0"/>
        public IObjectBase Frame
        {
            get { return this.frame; }
        }

        /// <summary>
        /// Gets whether the port is monitored.
        /// </summary>
        /// <since version="0.8.4.0"/>
        public bool IsMonitored
        {
            get { return this.isMonitored; }
        }

        /// <summary>
        /// Gets whether the published frames are sent.
        /// </summary>
        /// <since version="0.8.4.0"/>
        public bool IsSended
        {
            get { return this.isSended; }
        }

        /// <summary>
        /// Gets the application task connected with this port either by communication task or directly.
        /// </summary>
        /// <since version="0.8.4.0"/>
        public IObjectBase ConnectedApplicationTask
        {
            get { return this.connectedApplicationTask; }
        }

        /// <summary>
        /// Comparing the values of the structure.
        /// </summary>
        /// <since version="0.8.4.0"/>
        public bool Equals(FramePortPair other)
        {
            //Check if connectedApplication task are the same
            bool sameApplicationTask = false;
            // Ids are compared only when both pairs have a task; if either is missing, the pairs
            // match only when both are null.
            if (other.connectedApplicationTask != null && connectedApplicationTask != null)
            {
                string otherTaskId = accessorObj.BusCfgApplicationTaskIfc.Data.Id.GetValue(other.connectedApplicationTask);
                string taskId = accessorObj.BusCfgApplicationTaskIfc.Data.Id.GetValue(connectedApplicationTask);
                sameApplicationTask = otherTaskId.Equals(taskId);
            }
            else
            {
                sameApplicationTask = other.connectedApplicationTask == connectedApplicationTask;
            }
            // Frames are compared by id rather than by reference, so two pairs built from
            // different objects for the same frame still count as equal. The accessors of this
            // instance are used for both sides.
            string otherFrameID = accessorObj.BusCfgFrameIfc.Data.Id.GetValue(other.frame);
            string frameID = accessorObj.BusCfgFrameIfc.Data.Id.GetValue(frame);
            // All four parts must match. Since GetHashCode is not overridden to match this, hashed
            // collections should not rely on this equality.
            return (otherFrameID.Equals(frameID) && other.isMonitored == isMonitored && other.isSended == isSended && sameApplicationTask);
        }
    }
	
}
