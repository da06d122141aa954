// Stand-in for the outside bus data model assembly: the entity interfaces of the bus configuration and the
// K-matrix, each with only the data and relation accessors the generator reads. Every accessor is generic:
// a data accessor reads the value of its own name, a relation accessor follows the links of its own name.
using System;
using System.Collections.Generic;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel
{
    /// <summary>
    /// The entities of the bus configuration model.
    /// </summary>
    public class BusCfgEntities : EntitySet
    {
        internal BusCfgEntities(BusModel model) : base(model) { }

        public IBusCfgCommunicationController CommunicationController => Entity();
        public IBusCfgECU ECU => Entity();
        public IBusCfgProjectSettings ProjectSettings => Entity();
        public IBusCfgCCBuffer CCBuffer => Entity();
        public IBusCfgFrame Frame => Entity();
        public IBusCfgAbstractPort AbstractPort => Entity();
        public IBusCfgOutPort OutPort => Entity();
        public IBusCfgInPort InPort => Entity();
        public IBusCfgCluster Cluster => Entity();
        public IBusCfgGroundStateTask GroundStateTask => Entity();
        public IBusCfgCommunicationTask CommunicationTask => Entity();
        public IBusCfgApplicationTask ApplicationTask => Entity();
        public IBusCfgAbstractTask AbstractTask => Entity();
        public IBusCfgChannel Channel => Entity();
        public IBusCfgECUMembership ECUMembership => Entity();
        public IBusCfgSignalInstance SignalInstance => Entity();
        public IBusCfgSignal Signal => Entity();
        public IBusCfgElement Element => Entity();
    }

    /// <summary>
    /// The entities of the K-matrix model.
    /// </summary>
    public class KMatrixEntities : EntitySet
    {
        internal KMatrixEntities(BusModel model) : base(model) { }

        public IKMatrixRoot Root => Entity();
        public IKMatrixCluster Cluster => Entity();
        public IKMatrixFrame Frame => Entity();
        public IKMatrixAbstractPort AbstractPort => Entity();
        public IKMatrixChannel Channel => Entity();
        public IKMatrixFrameMultiplexer FrameMultiplexer => Entity();
        public IKMatrixAbsolutelyScheduledTiming AbsolutelyScheduledTiming => Entity();
        public IKMatrixSubFrame SubFrame => Entity();
        public IKMatrixOutPort OutPort => Entity();
        public IKMatrixSignal Signal => Entity();
        public IKMatrixSignalInstance SignalInstance => Entity();
        public IKMatrixCoding Coding => Entity();
        public IKMatrixECU ECU => Entity();
        public IKMatrixTransmissionModeDeclaration TransmissionModeDeclaration => Entity();
        public IKMatrixTransmissionModeTiming TransmissionModeTiming => Entity();
        public IKMatrixCyclicControlledTiming CyclicControlledTiming => Entity();
        public IKMatrixIPDUTiming IPDUTiming => Entity();
        public IKMatrixLPDU LPDU => Entity();
        public IKMatrixElement Element => Entity();
    }

    public interface IBusCfgCommunicationController : IAbstractBusEntity
    {
        BusCfgCommunicationControllerData Data => new BusCfgCommunicationControllerData();
        BusCfgCommunicationControllerRelations Relations => new BusCfgCommunicationControllerRelations();
    }

    public class BusCfgCommunicationControllerData : EntityData
    {
        public IDataAccessor<uint?> BoardNo => Field<uint?>();
        public IDataAccessor<uint?> BuffersNumber => Field<uint?>();
        public IDataAccessor<ECCType?> CCType => Field<ECCType?>();
        public IDataAccessor<uint?> ControllerNo => Field<uint?>();
        public IDataAccessor<uint?> PWakeupPattern => Field<uint?>();
        public IDataAccessor<int?> TerminationMode => Field<int?>();
    }

    public class BusCfgCommunicationControllerRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfBusCfgChannel => Relation();
        public IRelationAccessor IsChildOfBusCfgECU => Relation();
        public IRelationAccessor IsParentOfBusCfgCCBuffer => Relation();
    }

    public interface IBusCfgECU : IAbstractBusEntity
    {
        BusCfgECUData Data => new BusCfgECUData();
        BusCfgECURelations Relations => new BusCfgECURelations();
    }

    public class BusCfgECUData : EntityData
    {
        public IDataAccessor<ESupportedBoardType?> BoardType => Field<ESupportedBoardType?>();
        public IDataAccessor<EIOBoardType?> IOBoardType => Field<EIOBoardType?>();
        public IDataAccessor<string> Id => Field<string>();
    }

    public class BusCfgECURelations : EntityRelations
    {
        public IRelationAccessor IsParentOfBusCfgOutPort => Relation();
    }

    public interface IBusCfgProjectSettings : IAbstractBusEntity
    {
        BusCfgProjectSettingsData Data => new BusCfgProjectSettingsData();
    }

    public class BusCfgProjectSettingsData : EntityData
    {
        public IDataAccessor<uint?> ConfigurationId => Field<uint?>();
        public IDataAccessor<bool?> PreparedForMultipleBussesOnCN => Field<bool?>();
    }

    public interface IBusCfgCCBuffer : IAbstractBusEntity
    {
        BusCfgCCBufferRelations Relations => new BusCfgCCBufferRelations();
    }

    public class BusCfgCCBufferRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfBusCfgCommunicationController => Relation();
        public IRelationAccessor IsParentOfBusCfgFrame => Relation();
    }

    public interface IBusCfgFrame : IAbstractBusEntity
    {
        BusCfgFrameData Data => new BusCfgFrameData();
        BusCfgFrameRelations Relations => new BusCfgFrameRelations();
    }

    public class BusCfgFrameData : EntityData
    {
        public IDataAccessor<uint?> DefaultCyclicSwitchCode => Field<uint?>();
        public IDataAccessor<uint?> DefaultEventSwitchCode => Field<uint?>();
        public IDataAccessor<bool?> EnableTXTransmissionModesSLInterface => Field<bool?>();
        public IDataAccessor<EFlexRayKeySlotType?> FlexRayKeyFrameType => Field<EFlexRayKeySlotType?>();
        public IDataAccessor<string> Id => Field<string>();
        public IDataAccessor<bool?> IgnoreUpdateBit => Field<bool?>();
        public IDataAccessor<bool?> InitSLModelStartHWEnable => Field<bool?>();
        public IDataAccessor<bool?> InitSLModelStartSWEnable => Field<bool?>();
        public IDataAccessor<bool?> IsHWDisableable => Field<bool?>();
        public IDataAccessor<bool?> IsRXPayloadLengthManipulable => Field<bool?>();
        public IDataAccessor<bool?> IsSWDisableable => Field<bool?>();
        public IDataAccessor<bool?> IsTXPayloadLengthManipulable => Field<bool?>();
        public IDataAccessor<uint?> MaxNumberOfSLRXRawDataBytes => Field<uint?>();
        public IDataAccessor<uint?> MaxNumberOfSLTXRawDataBytes => Field<uint?>();
        public IDataAccessor<int?> RXCRCAlgorithmId => Field<int?>();
        public IDataAccessor<bool?> RXCRCCalculationEnabled => Field<bool?>();
        public IDataAccessor<bool?> RXRawDataSLGeneration => Field<bool?>();
        public IDataAccessor<int?> TXCRCAlgorithmId => Field<int?>();
        public IDataAccessor<bool?> TXCRCCalculationEnabled => Field<bool?>();
        public IDataAccessor<bool?> TXRawDataSLGeneration => Field<bool?>();
    }

    public class BusCfgFrameRelations : EntityRelations
    {
        public IRelationAccessor DefaultTransmissionModeTiming => Relation();
        public IRelationAccessor ECUFrameRef => Relation();
        public IRelationAccessor IsChildOfBusCfgCCBuffer => Relation();
        public IRelationAccessor IsChildOfBusCfgInPort => Relation();
        public IRelationAccessor IsChildOfBusCfgOutPort => Relation();
        public IRelationAccessor IsParentOfBusCfgSignalInstance => Relation();
        public IRelationAccessor RelatedHILFrameOnTheSecondChannel => Relation();
    }

    public interface IBusCfgAbstractPort : IAbstractBusEntity
    {
        BusCfgAbstractPortData Data => new BusCfgAbstractPortData();
        BusCfgAbstractPortRelations Relations => new BusCfgAbstractPortRelations();
    }

    public class BusCfgAbstractPortData : EntityData
    {
        public IDataAccessor<int?> CCMembership => Field<int?>();
        public IDataAccessor<bool?> IsMonitored => Field<bool?>();
        public IDataAccessor<bool?> SLBlockGeneration => Field<bool?>();
    }

    public class BusCfgAbstractPortRelations : EntityRelations
    {
        public IRelationAccessor ECURef => Relation();
        public IRelationAccessor IsChildOfBusCfgCommunicationTask => Relation();
        public IRelationAccessor IsParentOfBusCfgFrame => Relation();
        public IRelationAccessor IsParentOfBusCfgSignalInstance => Relation();
    }

    public interface IBusCfgOutPort : IAbstractBusEntity
    {
        BusCfgOutPortData Data => new BusCfgOutPortData();
        BusCfgOutPortRelations Relations => new BusCfgOutPortRelations();
    }

    public class BusCfgOutPortData : EntityData
    {
        public IDataAccessor<bool?> TXPayloadLengthPort => Field<bool?>();
    }

    public class BusCfgOutPortRelations : EntityRelations
    {
        public IRelationAccessor ECURef => Relation();
        public IRelationAccessor IsChildOfBusCfgCommunicationTask => Relation();
        public IRelationAccessor IsChildOfBusCfgECUMembership => Relation();
        public IRelationAccessor IsParentOfBusCfgFrame => Relation();
    }

    public interface IBusCfgInPort : IAbstractBusEntity
    {
        BusCfgInPortData Data => new BusCfgInPortData();
        BusCfgInPortRelations Relations => new BusCfgInPortRelations();
    }

    public class BusCfgInPortData : EntityData
    {
        public IDataAccessor<bool?> RXPayloadLengthPort => Field<bool?>();
        public IDataAccessor<bool?> ReadStatusPort => Field<bool?>();
    }

    public class BusCfgInPortRelations : EntityRelations
    {
        public IRelationAccessor IsParentOfBusCfgFrame => Relation();
    }

    public interface IBusCfgCluster : IAbstractBusEntity
    {
        BusCfgClusterData Data => new BusCfgClusterData();
    }

    public class BusCfgClusterData : EntityData
    {
        public IDataAccessor<double?> GdCycle => Field<double?>();
        public IDataAccessor<double?> GdMacrotick => Field<double?>();
        public IDataAccessor<uint?> GdWakeupSymbolTxIdle => Field<uint?>();
        public IDataAccessor<uint?> GdWakeupSymbolTxLow => Field<uint?>();
        public IDataAccessor<string> XCPMasterNodeId => Field<string>();
    }

    public interface IBusCfgGroundStateTask : IAbstractBusEntity
    {
        BusCfgGroundStateTaskData Data => new BusCfgGroundStateTaskData();
    }

    public class BusCfgGroundStateTaskData : EntityData
    {
        public IDataAccessor<uint?> BaseCycle => Field<uint?>();
        public IDataAccessor<string> CCode => Field<string>();
        public IDataAccessor<uint?> CycleRepetition => Field<uint?>();
        public IDataAccessor<IList<string>> EntryCCode => Field<IList<string>>();
        public IDataAccessor<string> Id => Field<string>();
        public IDataAccessor<bool?> IsShifted => Field<bool?>();
        public IDataAccessor<uint?> Offset => Field<uint?>();
        public IDataAccessor<int?> PhaseShift => Field<int?>();
        public IDataAccessor<string> ShortName => Field<string>();
        public IDataAccessor<EStartupSyncMode?> StartupSyncMode => Field<EStartupSyncMode?>();
        public IDataAccessor<uint?> WCET => Field<uint?>();
    }

    public interface IBusCfgCommunicationTask : IAbstractBusEntity
    {
        BusCfgCommunicationTaskData Data => new BusCfgCommunicationTaskData();
        BusCfgCommunicationTaskRelations Relations => new BusCfgCommunicationTaskRelations();
    }

    public class BusCfgCommunicationTaskData : EntityData
    {
        public IDataAccessor<uint?> BaseCycle => Field<uint?>();
        public IDataAccessor<string> CCode => Field<string>();
        public IDataAccessor<uint?> CycleRepetition => Field<uint?>();
        public IDataAccessor<string> Id => Field<string>();
        public IDataAccessor<uint?> Offset => Field<uint?>();
        public IDataAccessor<string> ShortName => Field<string>();
        public IDataAccessor<ECommunciationTaskType?> TaskType => Field<ECommunciationTaskType?>();
        public IDataAccessor<uint?> WCET => Field<uint?>();
    }

    public class BusCfgCommunicationTaskRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfBusCfgApplicationTask => Relation();
        public IRelationAccessor IsParentOfBusCfgInPort => Relation();
        public IRelationAccessor IsParentOfBusCfgOutPort => Relation();
    }

    public interface IBusCfgApplicationTask : IAbstractBusEntity
    {
        BusCfgApplicationTaskData Data => new BusCfgApplicationTaskData();
        BusCfgApplicationTaskRelations Relations => new BusCfgApplicationTaskRelations();
    }

    public class BusCfgApplicationTaskData : EntityData
    {
        public IDataAccessor<uint?> BaseCycle => Field<uint?>();
        public IDataAccessor<string> CCode => Field<string>();
        public IDataAccessor<uint?> CycleRepetition => Field<uint?>();
        public IDataAccessor<int?> DataCaptureId => Field<int?>();
        public IDataAccessor<string> Id => Field<string>();
        public IDataAccessor<uint?> Offset => Field<uint?>();
        public IDataAccessor<IList<uint>> OffsetsVector => Field<IList<uint>>();
        public IDataAccessor<bool?> RTTTrigger => Field<bool?>();
        public IDataAccessor<string> ShortName => Field<string>();
        public IDataAccessor<uint?> WCET => Field<uint?>();
    }

    public class BusCfgApplicationTaskRelations : EntityRelations
    {
        public IRelationAccessor IsParentOfBusCfgCommunicationTask => Relation();
    }

    public interface IBusCfgAbstractTask : IAbstractBusEntity
    {
        BusCfgAbstractTaskData Data => new BusCfgAbstractTaskData();
    }

    public class BusCfgAbstractTaskData : EntityData
    {
        public IDataAccessor<uint?> Offset => Field<uint?>();
    }

    public interface IBusCfgChannel : IAbstractBusEntity
    {
        BusCfgChannelData Data => new BusCfgChannelData();
    }

    public class BusCfgChannelData : EntityData
    {
        public IDataAccessor<char?> FlexRayChannelName => Field<char?>();
    }

    public interface IBusCfgECUMembership : IAbstractBusEntity
    {
        BusCfgECUMembershipData Data => new BusCfgECUMembershipData();
    }

    public class BusCfgECUMembershipData : EntityData
    {
        public IDataAccessor<int?> TxCCMembership => Field<int?>();
    }

    public interface IBusCfgSignalInstance : IAbstractBusEntity
    {
        BusCfgSignalInstanceRelations Relations => new BusCfgSignalInstanceRelations();
    }

    public class BusCfgSignalInstanceRelations : EntityRelations
    {
        public IRelationAccessor ECUSignalInstanceRef => Relation();
        public IRelationAccessor IsChildOfBusCfgFrame => Relation();
        public IRelationAccessor IsChildOfBusCfgInPort => Relation();
        public IRelationAccessor IsChildOfBusCfgOutPort => Relation();
        public IRelationAccessor IsChildOfBusCfgSignal => Relation();
    }

    public interface IBusCfgSignal : IAbstractBusEntity
    {
        BusCfgSignalData Data => new BusCfgSignalData();
        BusCfgSignalRelations Relations => new BusCfgSignalRelations();
    }

    public class BusCfgSignalData : EntityData
    {
        public IDataAccessor<object> CodedDefaultValue => Field<object>();
        public IDataAccessor<EDataTypeTypes?> DefaultSLDataType => Field<EDataTypeTypes?>();
        public IDataAccessor<object> PhysicalDefaultValue => Field<object>();
        public IDataAccessor<bool?> ValidityPort => Field<bool?>();
    }

    public class BusCfgSignalRelations : EntityRelations
    {
        public IRelationAccessor ECUSignalRef => Relation();
        public IRelationAccessor IsParentOfBusCfgSignalInstance => Relation();
    }

    public interface IKMatrixRoot : IAbstractBusEntity
    {
        KMatrixRootData Data => new KMatrixRootData();
    }

    public class KMatrixRootData : EntityData
    {
        public IDataAccessor<string> ECUNetworkFileFormat => Field<string>();
        public IDataAccessor<bool?> ECUNetworkFileIsPDUBased => Field<bool?>();
        public IDataAccessor<string> ECUNetworkFileName => Field<string>();
        public IDataAccessor<DateTime?> ECUNetworkFileTime => Field<DateTime?>();
        public IDataAccessor<string> ECUNetworkFileVersion => Field<string>();
        public IDataAccessor<string> LongNameEn => Field<string>();
        public IDataAccessor<string> RevisionLabel => Field<string>();
    }

    public interface IKMatrixCluster : IAbstractBusEntity
    {
        KMatrixClusterRelations Relations => new KMatrixClusterRelations();
    }

    public class KMatrixClusterRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfKMatrixRoot => Relation();
    }

    public interface IKMatrixFrame : IAbstractBusEntity
    {
        KMatrixFrameData Data => new KMatrixFrameData();
        KMatrixFrameRelations Relations => new KMatrixFrameRelations();
    }

    public class KMatrixFrameData : EntityData
    {
        public IDataAccessor<int?> BaseCycle => Field<int?>();
        public IDataAccessor<int?> CycleRepetition => Field<int?>();
        public IDataAccessor<EFrameContentType?> FrameContentType => Field<EFrameContentType?>();
        public IDataAccessor<EFrameTriggeringType?> FrameTriggeringType => Field<EFrameTriggeringType?>();
        public IDataAccessor<EFrameTriggeringType?> FrameTriggeringTypeCh2 => Field<EFrameTriggeringType?>();
        public IDataAccessor<string> Id => Field<string>();
        public IDataAccessor<int?> PayloadLength => Field<int?>();
        public IDataAccessor<double?> RepeatingTimeRange => Field<double?>();
        public IDataAccessor<double?> RepeatingTimeRangeCh2 => Field<double?>();
        public IDataAccessor<string> ShortName => Field<string>();
        public IDataAccessor<int?> SlotId => Field<int?>();
    }

    public class KMatrixFrameRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfKMatrixAbstractPort => Relation();
        public IRelationAccessor IsChildOfKMatrixInPort => Relation();
        public IRelationAccessor IsChildOfKMatrixLPDU => Relation();
        public IRelationAccessor IsChildOfKMatrixOutPort => Relation();
        public IRelationAccessor IsParentOfKMatrixAbsolutelyScheduledTiming => Relation();
        public IRelationAccessor IsParentOfKMatrixFrameMultiplexer => Relation();
        public IRelationAccessor IsParentOfKMatrixTransmissionModeDeclaration => Relation();
    }

    public interface IKMatrixAbstractPort : IAbstractBusEntity
    {
        KMatrixAbstractPortRelations Relations => new KMatrixAbstractPortRelations();
    }

    public class KMatrixAbstractPortRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfKMatrixChannel => Relation();
        public IRelationAccessor IsChildOfKMatrixECU => Relation();
        public IRelationAccessor IsParentOfKMatrixFrame => Relation();
    }

    public interface IKMatrixChannel : IAbstractBusEntity
    {
        KMatrixChannelData Data => new KMatrixChannelData();
        KMatrixChannelRelations Relations => new KMatrixChannelRelations();
    }

    public class KMatrixChannelData : EntityData
    {
        public IDataAccessor<char?> FlexRayChannelName => Field<char?>();
    }

    public class KMatrixChannelRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfKMatrixCluster => Relation();
    }

    public interface IKMatrixFrameMultiplexer : IAbstractBusEntity
    {
        KMatrixFrameMultiplexerRelations Relations => new KMatrixFrameMultiplexerRelations();
    }

    public class KMatrixFrameMultiplexerRelations : EntityRelations
    {
        public IRelationAccessor IsParentOfKMatrixSubFrame => Relation();
    }

    public interface IKMatrixAbsolutelyScheduledTiming : IAbstractBusEntity
    {
        KMatrixAbsolutelyScheduledTimingData Data => new KMatrixAbsolutelyScheduledTimingData();
    }

    public class KMatrixAbsolutelyScheduledTimingData : EntityData
    {
        public IDataAccessor<int?> PDUUpdateBitPosition => Field<int?>();
    }

    public interface IKMatrixSubFrame : IAbstractBusEntity
    {
        KMatrixSubFrameData Data => new KMatrixSubFrameData();
    }

    public class KMatrixSubFrameData : EntityData
    {
        public IDataAccessor<int?> SwitchCode => Field<int?>();
    }

    public interface IKMatrixOutPort : IAbstractBusEntity
    {
        KMatrixOutPortRelations Relations => new KMatrixOutPortRelations();
    }

    public class KMatrixOutPortRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfKMatrixECU => Relation();
    }

    public interface IKMatrixSignal : IAbstractBusEntity
    {
        KMatrixSignalData Data => new KMatrixSignalData();
        KMatrixSignalRelations Relations => new KMatrixSignalRelations();
    }

    public class KMatrixSignalData : EntityData
    {
        public IDataAccessor<string> Id => Field<string>();
    }

    public class KMatrixSignalRelations : EntityRelations
    {
        public IRelationAccessor IsParentOfKMatrixCoding => Relation();
    }

    public interface IKMatrixSignalInstance : IAbstractBusEntity
    {
        KMatrixSignalInstanceData Data => new KMatrixSignalInstanceData();
        KMatrixSignalInstanceRelations Relations => new KMatrixSignalInstanceRelations();
    }

    public class KMatrixSignalInstanceData : EntityData
    {
        public IDataAccessor<int?> UpdateBitPosition => Field<int?>();
    }

    public class KMatrixSignalInstanceRelations : EntityRelations
    {
        public IRelationAccessor IsChildOfKMatrixFrame => Relation();
        public IRelationAccessor IsChildOfKMatrixSubFrame => Relation();
    }

    public interface IKMatrixCoding : IAbstractBusEntity
    {
        KMatrixCodingData Data => new KMatrixCodingData();
    }

    public class KMatrixCodingData : EntityData
    {
        public IDataAccessor<uint?> CodedBitLength => Field<uint?>();
        public IDataAccessor<EDataTypes?> CodedDataType => Field<EDataTypes?>();
        public IDataAccessor<object> CodedInvalidValue => Field<object>();
        public IDataAccessor<object> CodedMaxValue => Field<object>();
        public IDataAccessor<object> CodedMinValue => Field<object>();
        public IDataAccessor<ECodedToPhysConversionType?> CodedToPhysConversionType => Field<ECodedToPhysConversionType?>();
        public IDataAccessor<bool?> IsPhysicalDataTypeUsable => Field<bool?>();
        public IDataAccessor<double?> N0 => Field<double?>();
        public IDataAccessor<double?> N1 => Field<double?>();
        public IDataAccessor<object> PhysInvalidValue => Field<object>();
        public IDataAccessor<EDataTypes?> PhysicalDataType => Field<EDataTypes?>();
        public IDataAccessor<object> PhysicalMaxValue => Field<object>();
        public IDataAccessor<object> PhysicalMinValue => Field<object>();
        public IDataAccessor<string> UnitDisplayName => Field<string>();
    }

    public interface IKMatrixECU : IAbstractBusEntity
    {
        KMatrixECUData Data => new KMatrixECUData();
        KMatrixECURelations Relations => new KMatrixECURelations();
    }

    public class KMatrixECUData : EntityData
    {
        public IDataAccessor<string> Id => Field<string>();
    }

    public class KMatrixECURelations : EntityRelations
    {
        public IRelationAccessor IsParentOfKMatrixAbstractPort => Relation();
    }

    public interface IKMatrixTransmissionModeDeclaration : IAbstractBusEntity
    {
        KMatrixTransmissionModeDeclarationRelations Relations => new KMatrixTransmissionModeDeclarationRelations();
    }

    public class KMatrixTransmissionModeDeclarationRelations : EntityRelations
    {
        public IRelationAccessor IsParentOfKMatrixTransmissionModeTiming => Relation();
    }

    public interface IKMatrixTransmissionModeTiming : IAbstractBusEntity
    {
        KMatrixTransmissionModeTimingData Data => new KMatrixTransmissionModeTimingData();
        KMatrixTransmissionModeTimingRelations Relations => new KMatrixTransmissionModeTimingRelations();
    }

    public class KMatrixTransmissionModeTimingData : EntityData
    {
        public IDataAccessor<EFrameTriggeringType?> FrameTriggeringType => Field<EFrameTriggeringType?>();
        public IDataAccessor<uint?> TransmissionMode => Field<uint?>();
    }

    public class KMatrixTransmissionModeTimingRelations : EntityRelations
    {
        public IRelationAccessor IsParentOfKMatrixCyclicControlledTiming => Relation();
    }

    public interface IKMatrixCyclicControlledTiming : IAbstractBusEntity
    {
        KMatrixCyclicControlledTimingData Data => new KMatrixCyclicControlledTimingData();
    }

    public class KMatrixCyclicControlledTimingData : EntityData
    {
        public IDataAccessor<double?> RepeatingTimeRangeValue => Field<double?>();
    }

    public interface IKMatrixIPDUTiming : IAbstractBusEntity
    {
    }

    public interface IKMatrixLPDU : IAbstractBusEntity
    {
        KMatrixLPDUData Data => new KMatrixLPDUData();
    }

    public class KMatrixLPDUData : EntityData
    {
        public IDataAccessor<bool?> IsDynamicFlexRayFrame => Field<bool?>();
    }

    public interface IBusCfgElement : IAbstractBusEntity
    {
        BusCfgElementData Data => new BusCfgElementData();
    }

    public class BusCfgElementData : EntityData
    {
        public IDataAccessor<string> Id => Field<string>();
        public IDataAccessor<string> ShortName => Field<string>();
    }

    public interface IKMatrixElement : IAbstractBusEntity
    {
        KMatrixElementData Data => new KMatrixElementData();
    }

    public class KMatrixElementData : EntityData
    {
        public IDataAccessor<string> ShortName => Field<string>();
    }

    /// <summary>
    /// One entity of a model: the objects of one kind.
    /// </summary>
    internal partial class BusEntity : IBusCfgCommunicationController, IBusCfgECU, IBusCfgProjectSettings, IBusCfgCCBuffer, IBusCfgFrame, IBusCfgAbstractPort, IBusCfgOutPort, IBusCfgInPort, IBusCfgCluster, IBusCfgGroundStateTask, IBusCfgCommunicationTask, IBusCfgApplicationTask, IBusCfgAbstractTask, IBusCfgChannel, IBusCfgECUMembership, IBusCfgSignalInstance, IBusCfgSignal, IKMatrixRoot, IKMatrixCluster, IKMatrixFrame, IKMatrixAbstractPort, IKMatrixChannel, IKMatrixFrameMultiplexer, IKMatrixAbsolutelyScheduledTiming, IKMatrixSubFrame, IKMatrixOutPort, IKMatrixSignal, IKMatrixSignalInstance, IKMatrixCoding, IKMatrixECU, IKMatrixTransmissionModeDeclaration, IKMatrixTransmissionModeTiming, IKMatrixCyclicControlledTiming, IKMatrixIPDUTiming, IKMatrixLPDU, IBusCfgElement, IKMatrixElement
    {
    }
}
