/*
 * Resolves the entity interfaces and data accessors of a bus configuration model and a K-matrix
 * model once, at construction, and keeps them in read-only properties so generator classes can
 * share one set of lookups. The constructor passes both models to InitializeProperties, which is
 * the only place any property is set, so the object never changes afterwards. KMatrixRootData and
 * KMatrixClusterData hold the first top-level object of their entity rather than an interface, so
 * construction fails when the K-matrix has no root or no cluster object. TaskGroupStruct reads the
 * frame relations and the short-name accessor from here.
 */
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    /// <summary>
    /// Provides the accessors of the bus configuration and K-matrix data models.
    /// </summary>
    internal class BDASAccessors
    {
        #region Constructors
        /// <summary>
        /// Both arguments must be non-null, because InitializeProperties dereferences their
        /// Entities members at once; a null model fails here rather than on a later property read.
        /// </summary>
        public BDASAccessors(IBusCfgData busCfgData, IKMatrixData kMatrixData)
        {
            InitializeProperties(busCfgData, kMatrixData);
        }
        #endregion Constructors

        /// <summary>
        /// Every property is read straight from the models' Entities members, so the properties
        /// expose whatever objects the models return at this moment.
        /// </summary>
        private void InitializeProperties(IBusCfgData busCfgData, IKMatrixData kMatrixData)
        {
            BusCfgDataIfc = busCfgData;

            BusCfgDataCcIfc = busCfgData.Entities.CommunicationController;
            // Receives the same Entities.ECU value that BusCfgEcuIfc gets below, so both
            // properties give the same ECU accessor.
            BusCfgDatadSPACENodeIfc = busCfgData.Entities.ECU;
            BusCfgDataPrjSettingsIfc = busCfgData.Entities.ProjectSettings;
            BusCfgCcBufferIfc = busCfgData.Entities.CCBuffer;
            BusCfgFrameIfc = busCfgData.Entities.Frame;
            BusCfgAbstractPortIfc = busCfgData.Entities.AbstractPort;
            BusCfgOutPortIfc = busCfgData.Entities.OutPort;
            BusCfgInPortIfc = busCfgData.Entities.InPort;
            BusCfgEcuIfc = busCfgData.Entities.ECU;
            BusCfgClusterIfc = busCfgData.Entities.Cluster;
            BusCfgGroundStateTaskIfc = busCfgData.Entities.GroundStateTask;
            BusCfgCommunicationTaskIfc = busCfgData.Entities.CommunicationTask;
            BusCfgApplicationTaskIfc = busCfgData.Entities.ApplicationTask;
            // Id and ShortName are read through the common Element entity instead of a per-type
            // entity; TaskGroupStruct applies the short-name accessor to application task objects.
            BusCfgIdAccessor = busCfgData.Entities.Element.Data.Id;
            BusCfgShortNameAccessor = busCfgData.Entities.Element.Data.ShortName;
            BusCfgAbstractTaskIfc = busCfgData.Entities.AbstractTask;
            BusCfgChannelIfc = busCfgData.Entities.Channel;
            BusCfgECUMembershipIfc = busCfgData.Entities.ECUMembership;
            BusCfgSignalInstanceIfc = busCfgData.Entities.SignalInstance;
            BusCfgSignalIfc = busCfgData.Entities.Signal;



            KMatrixDataIfc = kMatrixData;

            KMatrixRootIfc = kMatrixData.Entities.Root;
            // Must follow the assignment of KMatrixRootIfc above. The cast throws
            // InvalidCastException if the root entity does not implement IAbstractBusEntity, and
            // First throws InvalidOperationException when TopNodes is empty, so a K-matrix without
            // a root object cannot be wrapped.
            KMatrixRootData = ((IAbstractBusEntity)KMatrixRootIfc).TopNodes.First();

            KMatrixClusterIfc = kMatrixData.Entities.Cluster;
            // Same pattern as for the root: only the first cluster top node is kept, so further
            // clusters in the K-matrix are not reachable through KMatrixClusterData.
            KMatrixClusterData = ((IAbstractBusEntity)KMatrixClusterIfc).TopNodes.First();

            KMatrixFrameIfc = kMatrixData.Entities.Frame;
            KMatrixAbstractPortIfc = kMatrixData.Entities.AbstractPort;
            KMatrixChannelIfc = kMatrixData.Entities.Channel;
            KMatrixFrameMultiplexerIfc = kMatrixData.Entities.FrameMultiplexer;
            KMatrixAbsolutelyScheduledTimingIfc = kMatrixData.Entities.AbsolutelyScheduledTiming;
            KMatrixSubFrameIfc = kMatrixData.Entities.SubFrame;
            KMatrixOutPortIfc = kMatrixData.Entities.OutPort;
            KMatrixSignalIfc = kMatrixData.Entities.Signal;
            KMatrixSignalInstanceIfc = kMatrixData.Entities.SignalInstance;
            KMatrixCodingIfc = kMatrixData.Entities.Coding;
            // The K-matrix short names come from the K-matrix model's own Element entity and are
            // kept apart from BusCfgShortNameAccessor.
            KMatrixShortNameAccessor = kMatrixData.Entities.Element.Data.ShortName;


            KMatrixECUIfc = kMatrixData.Entities.ECU;
            KMatrixTransmissionModeDeclarationIfc = kMatrixData.Entities.TransmissionModeDeclaration;
            KMatrixTransmissionModeTimingIfc = kMatrixData.Entities.TransmissionModeTiming;
            KMatrixCyclicControlledTimingIfc = kMatrixData.Entities.CyclicControlledTiming;
            KMatrixIPDUTimingIfc = kMatrixData.Entities.IPDUTiming;
            KMatrixLPDUIfc = kMatrixData.Entities.LPDU;
        }



        #region bus config relevant properties

        /// <summary>
        /// Like every property below, the setter is private and only InitializeProperties assigns
        /// it, so the values stay fixed for the object's lifetime.
        /// </summary>
        internal IBusCfgChannel BusCfgChannelIfc
        {
            get;
            private set;
        }

        internal IBusCfgAbstractTask BusCfgAbstractTaskIfc
        {
            get;
            private set;
        }

        internal IBusCfgCommunicationTask BusCfgCommunicationTaskIfc
        {
            get;
            private set;
        }

        internal IBusCfgApplicationTask BusCfgApplicationTaskIfc
        {
            get;
            private set;
        }

        internal IBusCfgGroundStateTask BusCfgGroundStateTaskIfc
        {
            get;
            private set;
        }

        internal IBusCfgCluster BusCfgClusterIfc
        {
            get;
            private set;
        }

        internal IBusCfgECUMembership BusCfgECUMembershipIfc
        {
            get;
            private set;
        }

        internal IBusCfgData BusCfgDataIfc
        {
            get;
            private set;
        }

        internal IBusCfgECU BusCfgEcuIfc
        {
            get;
            private set;
        }

        internal IBusCfgCommunicationController BusCfgDataCcIfc
        {
            get;
            private set;
        }

        internal IBusCfgECU BusCfgDatadSPACENodeIfc
        {
            get;
            private set;
        }

        internal IBusCfgProjectSettings BusCfgDataPrjSettingsIfc
        {
            get;
            private set;
        }

        internal IBusCfgCCBuffer BusCfgCcBufferIfc
        {
            get;
            private set;
        }

        /// <summary>
        /// TaskGroupStruct follows Relations.RelatedHILFrameOnTheSecondChannel from this entity to
        /// find the partner frame of a sent frame in common buffer mode.
        /// </summary>
        internal IBusCfgFrame BusCfgFrameIfc
        {
            get;
            private set;
        }

        internal IBusCfgAbstractPort BusCfgAbstractPortIfc
        {
            get;
            private set;
        }

        internal IBusCfgOutPort BusCfgOutPortIfc
        {
            get;
            private set;
        }

        internal IBusCfgInPort BusCfgInPortIfc
        {
            get;
            private set;
        }

        internal IBusCfgSignalInstance BusCfgSignalInstanceIfc
        {
            get;
            private set;
        }

        internal IBusCfgSignal BusCfgSignalIfc
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the Id of a bus configuration object as a string, taken from the common Element
        /// entity like the short-name accessor.
        /// </summary>
        internal IDataAccessor<string> BusCfgIdAccessor
        {
            get;
            private set;
        }

        /// <summary>
        /// Turns a bus configuration object into its short name; TaskGroupStruct uses the result as
        /// the dictionary key that groups frame-port pairs per application task.
        /// </summary>
        internal IDataAccessor<string> BusCfgShortNameAccessor
        {
            get;
            private set;
        }
        #endregion bus config

        #region kMatrix relevant properties

        internal IKMatrixAbsolutelyScheduledTiming KMatrixAbsolutelyScheduledTimingIfc
        {
            get;
            private set;
        }

        internal IKMatrixData KMatrixDataIfc
        {
            get;
            private set;
        }

        internal IKMatrixSubFrame KMatrixSubFrameIfc
        {
            get;
            private set;
        }

        internal IKMatrixSignal KMatrixSignalIfc
        {
            get;
            private set;
        }

        internal IKMatrixRoot KMatrixRootIfc
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds an object, not an entity interface: the first element of the root entity's
        /// TopNodes, chosen once at construction.
        /// </summary>
        internal IObjectBase KMatrixRootData
        {
            get;
            private set;
        }

        internal IKMatrixCluster KMatrixClusterIfc
        {
            get;
            private set;
        }

        /// <summary>
        /// The first element of the cluster entity's TopNodes; which node is held is decided once
        /// at construction.
        /// </summary>
        internal IObjectBase KMatrixClusterData
        {
            get;
            private set;
        }

        internal IKMatrixFrame KMatrixFrameIfc
        {
            get;
            private set;
        }

        internal IKMatrixAbstractPort KMatrixAbstractPortIfc
        {
            get;
            private set;
        }

        internal IKMatrixOutPort KMatrixOutPortIfc
        {
            get;
            private set;
        }

        internal IKMatrixChannel KMatrixChannelIfc
        {
            get;
            private set;
        }

        internal IKMatrixFrameMultiplexer KMatrixFrameMultiplexerIfc
        {
            get;
            private set;
        }

        internal IKMatrixSignalInstance KMatrixSignalInstanceIfc
        {
            get;
            private set;
        }

        internal IKMatrixCoding KMatrixCodingIfc
        {
            get;
            private set;
        }

        internal IDataAccessor<string> KMatrixShortNameAccessor
        {
            get;
            private set;
        }

        internal IKMatrixECU KMatrixECUIfc
        {
            get;
            private set;
        }

        internal IKMatrixTransmissionModeDeclaration KMatrixTransmissionModeDeclarationIfc
        {
            get;
            private set;
        }

        internal IKMatrixTransmissionModeTiming KMatrixTransmissionModeTimingIfc
        {
            get;
            private set;
        }

        internal IKMatrixCyclicControlledTiming KMatrixCyclicControlledTimingIfc
        {
            get;
            private set;
        }

        internal IKMatrixIPDUTiming KMatrixIPDUTimingIfc
        {
            get;
            private set;
        }

        internal IKMatrixLPDU KMatrixLPDUIfc
        {
            get;
            private set;
        }
        #endregion kMatrix
    }
}
