/*
 * Pairs one frame with a port's monitoring flag, its send direction and the first application task
 * reached through the port's first communication-connector parent, so that frame/port combinations
 * can be compared by value. The constructor reads everything from the port once, and the
 * properties only return the stored fields.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;



namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal struct FramePortPair : IEquatable<FramePortPair>
    {
        /// <summary>
        /// The port must carry an "IsMonitored" parameter holding a boxed bool, or the cast throws.
        /// Only a SendConfigPort counts as sent; any other port type gives false.
        /// </summary>
        public FramePortPair(IElement frame, IElement port) {
            this.frame = frame;
            this.isMonitored = (bool)port.GetParameter("IsMonitored").Value;
            this.isSended = port.Type == EElementType.SendConfigPort;

            // A struct constructor must assign every field. The task stays null when the port has
            // no connector or the connector has no task.
            this.connectedApplicationTask = null;

            IList<IElement> commConns = port.GetParents(EElementType.CommunicationConnector);
            if (commConns != null && commConns.Count > 0)
            {
                IList<IElement> appTasks = commConns[0].GetParents(EElementType.ApplicationTask);
                if (appTasks != null && appTasks.Count > 0)
                {
                    this.connectedApplicationTask = appTasks[0];
                }
            }
        }


        public IElement Frame
        {
            get { return this.frame; }
        }

        public bool IsMonitored
        {
            get { return this.isMonitored; }
        }

        public bool IsSended
        {
            get { return this.isSended; }
        }

        public IElement ConnectedApplicationTask
        {
            get { return this.connectedApplicationTask; }
        }


        /// <summary>
        /// Frames and tasks are matched by Id rather than by reference, so pairs built from
        /// different element objects with equal Ids are equal. When either task is null, both must
        /// be null to match.
        /// </summary>
        public bool Equals(FramePortPair other)
        {
            bool appTaskEqual;
            if (other.connectedApplicationTask != null && this.connectedApplicationTask != null)
            {
                appTaskEqual = other.connectedApplicationTask.Id.Equals(
                                      this.connectedApplicationTask.Id);
            }
            else
            {
                appTaskEqual = other.connectedApplicationTask == this.connectedApplicationTask;
            }

            return (other.frame.Id.Equals(this.frame.Id) &&
                        other.isMonitored == this.isMonitored &&
                        other.isSended == this.isSended &&
                        appTaskEqual);
        }

        IElement frame;
        bool isMonitored;
        bool isSended;
        IElement connectedApplicationTask;

    }
}
