// Stand-in for the outside FlexRay data model assembly (torneTec.FlexRayMM.FlexRayDataModel.Interfaces): the enums
// whose members the generator names, and the few members the model data needs beside them.
using System.ComponentModel;

namespace torneTec.FlexRayMM.FlexRayDataModel.Interfaces
{
    public enum EFrameContentType
    {
        Application,
        PDU,
        NM,
        NmFrame = NM,
        FIBEX_FrameNm = NM,
        XCPCommand,
        XCPResponse,
        UseAsXCPSTIM = XCPCommand,
        UseAsXCPDAQ = XCPResponse,
        FIBEX_FrameSampleFS_Transmit,
        FIBEX_FrameSampleFS_Receive
    }

    public enum EFrameTriggeringType
    {
        [Description("NONE")] NotSet = 0,
        VariableChannelToChannelSwitch,
        CyclicMasterFrame,
        CyclicChannelToChannelSwitch,
        CyclicSlaveFrame,
        CyclicNmFrame,
        EventMasterFrame,
        EventChannelToChannelSwitch,
        EventSlaveFrame,
        EventNmFrame,
        CyclicChannelToChannelSwitchAndEventMasterFrame,
        CyclicChannelToChannelSwitchAndEventSlaveFrame,
        CyclicChannelToChannelSwitchAndEventNmFrame,
        CyclicChannelToChannelSwitchAndEventChannelToChannelSwitch,
        [Description("DC")] SingleEventCondTimingControlled,
        [Description("DC")] DynamicEventCondTimingControlled,
        [Description("DE")] SingleEventTimingControlled,
        [Description("DE")] DynamicEventTimingControlled,
        [Description("DEC")] SingleEventCyclicTimingControlled,
        [Description("DEC")] DynamicEventCyclicCondTimingControlled,
        [Description("SC")] StartUpCondSyncTimingControlled,
        [Description("SC")] StartUpSyncTimingControlled,
        [Description("SE")] StartUpTimingControlled,
        [Description("SE")] StartUpCondTimingControlled,
        [Description("SEC")] StartUpCyclicTimingControlled,
        [Description("SEC")] StartUpCyclicCondTimingControlled
    }

    public enum ESupportedBoardType
    {
        FlexRayBusCard,
        FITFlex4_CC,
        SCALEXIO_BUSAPP,
        SmartHILFlexRay
    }

    public enum ECCType
    {
        ERay
    }

    public enum EIOBoardType
    {
        Standard
    }

    public enum EFlexRayKeySlotType
    {
        None,
        Sync,
        Startup
    }

    public enum EDataTypes
    {
        Default,
        Other,
        UInt8,
        UInt16,
        UInt64,
        Int64,
        ByteArray
    }

    public enum ECodedToPhysConversionType
    {
        Identical,
        Linear,
        TextTable
    }

    public enum EDataTypeTypes
    {
        Coded,
        Physical
    }

    public enum EStartupSyncMode
    {
        DoNotSend,
        Trigger
    }

    public enum ETaskType
    {
        GroundStateTask,
        ApplicationTask,
        CommunicationTask,
        DynamicTask
    }

    public enum ECommunciationTaskType
    {
        Tx_Task,
        Rx_Task,
        Handshake_Task,
        Status_Task
    }

    public enum EFrameDirection
    {
        Transmitting
    }

    public enum EMembershipDirection
    {
        Transmitting,
        Receiving
    }

    public enum EFlexRayChannelName
    {
        A,
        B,
        Unknown
    }
}
