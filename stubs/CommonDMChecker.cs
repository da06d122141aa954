// Stand-in for the helpers of the outside generator framework (torneTec.FlexRayMM.AbstractGenerator.CommonHelpers):
// each result is computed from the data model objects passed in, which know their model.
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.FlexRayMM.AbstractGenerator.CommonHelpers
{
    /// <summary>
    /// Data model questions the generators share.
    /// </summary>
    public static class CommonDMChecker
    {
        /// <summary>
        /// The channel ("A" or "B") of one HIL frame copy: the frame's own FlexRayChannelName, "A" when it has none.
        /// </summary>
        public static string GetFlexRayChannelNameOf(IObjectBase hilFrame)
        {
            return (Value<char?>(hilFrame, "FlexRayChannelName") ?? 'A').ToString();
        }

        /// <summary>
        /// The postfix of a parameter name for the channel of a HIL frame, for example "_chB".
        /// </summary>
        public static string GetFlexRayChannelPostfix(IObjectBase hilFrame, int direction)
        {
            return "_ch" + GetFlexRayChannelNameOf(hilFrame);
        }

        /// <summary>
        /// True when a HIL frame and its copy on the second channel sit in one CC buffer.
        /// </summary>
        public static bool GetCommonBufferModeFrom(IObjectBase hilFrame)
        {
            IObjectBase twin = Related(hilFrame, "RelatedHILFrameOnTheSecondChannel").FirstOrDefault();
            IObjectBase buffer = Buffer(hilFrame);
            return twin != null && buffer != null && buffer == Buffer(twin);
        }

        /// <summary>
        /// True when the frames of the K-matrix are sent on both channels A and B.
        /// </summary>
        public static bool MoreThanOneChannelIsUsed(IKMatrixData kMatrixData)
        {
            return UsedChannelNames(kMatrixData).Count > 1;
        }

        /// <summary>
        /// True when a frame of the K-matrix is sent on channel B.
        /// </summary>
        public static bool IsChannelB_Used(IKMatrixData kMatrixData)
        {
            return UsedChannelNames(kMatrixData).Contains("B");
        }

        /// <summary>
        /// "_c" and the configuration id when the project is prepared for several busses and the id is not 0;
        /// otherwise empty.
        /// </summary>
        public static string GetConfigIdAsVariablePostfix(IBusCfgData busCfgData)
        {
            IObjectBase projectSettings = busCfgData.Entities.ProjectSettings.TopNodes.First();
            bool? preparedForMultipleBusses = Value<bool?>(projectSettings, "PreparedForMultipleBussesOnCN");
            uint configId = preparedForMultipleBusses == true ? Convert.ToUInt32(Value<object>(projectSettings, "ConfigurationId")) : 0;
            return configId == 0 ? string.Empty : "_c" + configId;
        }

        /// <summary>
        /// True when all frames of the controller belong to one membership, so the membership is switched by
        /// switching the controller as a whole (the RX pool, -1, is left aside).
        /// </summary>
        public static bool ControllerIsUsedForMembershipOperation(IObjectBase controller)
        {
            return GetMembershipIdsByController(controller).Where(id => id != -1).Distinct().Count() == 1;
        }

        /// <summary>
        /// The CC memberships of the ports of the frames in the controller's buffers, in first-seen order.
        /// </summary>
        public static IEnumerable<int> GetMembershipIdsByController(IObjectBase controller)
        {
            return Related(controller, "IsParentOfBusCfgCCBuffer")
                .SelectMany(buffer => Related(buffer, "IsParentOfBusCfgFrame"))
                .SelectMany(frame => Related(frame, "IsChildOfBusCfgOutPort").Concat(Related(frame, "IsChildOfBusCfgInPort")))
                .Select(port => Value<int?>(port, "CCMembership"))
                .Where(membership => membership != null)
                .Select(membership => membership.Value)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The ascending slot ids of the frames in CC buffers whose ports of the direction carry the membership;
        /// channel Unknown takes frames of both channels.
        /// </summary>
        public static IEnumerable<uint> GetBufferOperatedSlotIdsByMembership(IBusCfgData busCfgData, int membership, EMembershipDirection direction, EFlexRayChannelName channel)
        {
            string portRelation = direction == EMembershipDirection.Receiving ? "IsChildOfBusCfgInPort" : "IsChildOfBusCfgOutPort";
            return busCfgData.Entities.Frame.TopNodes
                .Where(frame => Buffer(frame) != null)
                .Where(frame => channel == EFlexRayChannelName.Unknown || GetFlexRayChannelNameOf(frame) == channel.ToString())
                .Where(frame => Related(frame, portRelation).Any(port => Value<int?>(port, "CCMembership") == membership))
                .Select(frame => Value<int?>(Related(frame, "ECUFrameRef").FirstOrDefault(), "SlotId"))
                .Where(slotId => slotId != null)
                .Select(slotId => (uint)slotId.Value)
                .Distinct()
                .OrderBy(slotId => slotId)
                .ToList();
        }

        /// <summary>
        /// The distinct ECUs that send (or receive) any instance of a K-matrix signal on the channel; an empty
        /// channel name takes both channels.
        /// </summary>
        public static IEnumerable<IObjectBase> GetSendingEcusOfKmatrixSignal(IObjectBase kMatrixSignal, bool isSending, string channelName)
        {
            return Related(kMatrixSignal, "IsParentOfKMatrixSignalInstance")
                .SelectMany(instance => GetSendingEcuOfKmatrixSignalInstance(instance, isSending, channelName))
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The distinct ECUs that send (or receive) the frame carrying a K-matrix signal instance on the channel,
        /// in relation order; an empty channel name takes both channels.
        /// </summary>
        public static IEnumerable<IObjectBase> GetSendingEcuOfKmatrixSignalInstance(IObjectBase kMatrixSignalInstance, bool isSending, string channelName)
        {
            string portRelation = isSending ? "IsChildOfKMatrixOutPort" : "IsChildOfKMatrixInPort";
            return Related(kMatrixSignalInstance, "IsChildOfKMatrixFrame")
                .SelectMany(frame => Related(frame, portRelation))
                .Where(port => string.IsNullOrEmpty(channelName)
                    || Related(port, "IsChildOfKMatrixChannel").Any(channel => Value<char?>(channel, "FlexRayChannelName").ToString() == channelName))
                .SelectMany(port => Related(port, "IsChildOfKMatrixECU"))
                .Distinct()
                .ToList();
        }

        private static HashSet<string> UsedChannelNames(IKMatrixData kMatrixData)
        {
            return new HashSet<string>(kMatrixData.Entities.Frame.TopNodes
                .SelectMany(frame => Related(frame, "IsChildOfKMatrixAbstractPort"))
                .SelectMany(port => Related(port, "IsChildOfKMatrixChannel"))
                .Select(channel => Value<char?>(channel, "FlexRayChannelName"))
                .Where(channelName => channelName != null)
                .Select(channelName => channelName.Value.ToString()));
        }

        private static IObjectBase Buffer(IObjectBase hilFrame)
        {
            return Related(hilFrame, "IsChildOfBusCfgCCBuffer").FirstOrDefault();
        }

        private static IEnumerable<IObjectBase> Related(IObjectBase obj, string relation)
        {
            return new RelationAccessor(relation).Children(obj);
        }

        private static T Value<T>(IObjectBase obj, string field)
        {
            return new DataAccessor<T>(field).GetValue(obj);
        }
    }
}
