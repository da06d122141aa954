/*
 * Each test runs the generator through Generation.Run, optionally passing a delegate that edits
 * the model data or the settings first. It then checks the written parameters, read by their full
 * left-hand name through the indexer, Has, Lines and Messages. Indices in those names start at 1,
 * and each value is compared as its written text, such as a quoted string or a bracketed list.
 */
using System;
using System.IO;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.SLDataGenerator;
using torneTec.FlexRayMM.SLDataGenerator.Internal;
using Xunit;

namespace SLDataGenerator.Tests
{
    /// <summary>
    /// The rules of the controllers, the memberships, the CRC tables and the XCP frames and ECUs.
    /// </summary>
    public class ControllerMembershipCrcXcpTests
    {
        /// <summary>
        /// Checks the default model first, then two edits of it: detaching bc_cc2 from its second
        /// parent, and additionally renaming the K-matrix channel km_chB to A so that the matrix
        /// defines one channel only.
        /// </summary>
        [Fact]
        public void ControllersWriteTerminationPerChannelAndTheirKeySlots()
        {
            Generation run = Generation.Run();
            Assert.Equal("[1, 1]", run["configParam.controller(1).termEnable"]);
            Assert.Equal("1", run["configParam.controller(1).isSync"]);
            Assert.Equal("0", run["configParam.controller(1).isStartup"]);
            Assert.Equal("1", run["configParam.controller(2).isStartup"]);

            // A controller on channel A only: in a two-channel matrix its mode stands for both channels.
            Generation monoChannel = Generation.Run(model => Generation.Find(model, "bc_cc2")["parents"].AsArray().RemoveAt(1));
            Assert.Equal("[2, 2]", monoChannel["configParam.controller(2).termEnable"]);

            Generation monoChannelMatrix = Generation.Run(model =>
            {
                Generation.Find(model, "bc_cc2")["parents"].AsArray().RemoveAt(1);
                Generation.Values(model, "km_chB")["FlexRayChannelName"] = "A";
            });
            // With one channel left in the matrix, the second termination entry is expected as -1
            // rather than a copy of the first.
            Assert.Equal("[2, -1]", monoChannelMatrix["configParam.controller(2).termEnable"]);
            Assert.Equal("1", monoChannelMatrix["configParam.info.fibexDefinedChannels"]);
            Assert.Equal("'A'", monoChannelMatrix["configParam.info.usedChannels"]);
        }

        /// <summary>
        /// Checks the naming and controller mode of memberships, then that they are renumbered when
        /// one is dropped, and finally that ControllerMembershipStruct.CompareTo is antisymmetric.
        /// </summary>
        [Fact]
        public void MembershipsNameTheirEcusAndControllersAndDropAGeneralChannelWithoutReceiveSlot()
        {
            Generation run = Generation.Run();
            Assert.Equal("'1'", run["configParam.membership(1).id"]);
            Assert.Equal("'EngineCtrl'", run["configParam.membership(1).ecu(1).name"]);
            Assert.Equal("'Tester'", run["configParam.membership(1).ecu(2).name"]);
            Assert.Equal("'CC_Engine'", run["configParam.membership(1).controller(1).name"]);
            Assert.Equal("0", run["configParam.membership(1).controller(1).isControllerMode"]);
            // CC_Brake carries membership 2 alone, so it is switched as a whole.
            Assert.Equal("'CC_Brake'", run["configParam.membership(2).controller(2).name"]);
            Assert.Equal("1", run["configParam.membership(2).controller(2).isControllerMode"]);
            Assert.Equal("1", run["configParam.frameList(3).isControllerMode"]);
            Assert.Equal("0", run["configParam.frameList(2).isControllerMode"]);

            // Membership 1 is served only by buffers; without a port receiving in it, it is left out.
            Generation withoutReceiver = Generation.Run(model =>
            {
                Generation.Values(model, "bc_in_engine_xcp")["CCMembership"] = -1;
                Generation.Values(model, "bc_in_tester_xcp")["CCMembership"] = -1;
            });
            // The former membership 2 moves up to index 1, so no second membership remains.
            Assert.Equal("'2'", withoutReceiver["configParam.membership(1).id"]);
            Assert.False(withoutReceiver.Has("configParam.membership(2)"));

            // Controller records of different names order one way round.
            ModelFile modelFile = ModelFile.Load(Path.Combine(AppContext.BaseDirectory, "model.json"));
            var accessors = new BDASAccessors(modelFile.BusCfg, modelFile.KMatrix);
            ControllerMembershipStruct[] controllers = modelFile.BusCfg.Entities.CommunicationController.TopNodes
                .Select(controller => new ControllerMembershipStruct(modelFile.BusCfg, controller, accessors)).ToArray();
            // Antisymmetry example: if controllers[0] compares as -1 against controllers[1], the
            // reverse comparison must be positive, so -Math.Sign(1) equals Math.Sign(-1).
            Assert.Equal(-Math.Sign(controllers[1].CompareTo(controllers[0])), Math.Sign(controllers[0].CompareTo(controllers[1])));
        }

        /// <summary>
        /// Under the default settings, the CRC lists for channel A and channel B are written
        /// separately, their indices are merged into indexList, and Msg_1200_FileNotFound is
        /// reported.
        /// </summary>
        [Fact]
        public void CrcTablesSplitByChannelAndWarnOfMissingPaths()
        {
            Generation run = Generation.Run();
            Assert.Equal("[2]", run["configParam.crc.tx"]);
            Assert.Equal("[1]", run["configParam.crc.txIndex"]);
            Assert.Equal("[2]", run["configParam.crc.txChB"]);
            Assert.Equal("[3]", run["configParam.crc.rx"]);
            Assert.Equal("[2]", run["configParam.crc.rxIndex"]);
            Assert.Equal("[]", run["configParam.crc.rxChB"]);
            Assert.Equal("[1, 2]", run["configParam.crc.indexList"]);
            Assert.Contains(run.Messages, m => m.StartsWith("Msg_1200_FileNotFound"));

            // GetTempFileName creates the file, so the header path exists; the run is then
            // expected to write it in quotes and to report no message starting with Msg_12.
            string header = Path.GetTempFileName();
            Generation withHeader = Generation.Run(changeSettings: settings => settings.GetParameter("CrcHeaderPath").Value = header);
            Assert.Equal("'" + header + "'", withHeader["configParam.crc.crcHeaderPath"]);
            Assert.DoesNotContain(withHeader.Messages, m => m.StartsWith("Msg_12"));
        }

        /// <summary>
        /// With XCPMasterNodeId set on the cluster, the XCP frames are expected only in
        /// xcpFrameList, in the order command, response, DAQ. Removing that value brings kf_xcpcmd
        /// back into frameList and takes the master role away from Tester.
        /// </summary>
        [Fact]
        public void XcpFramesLeaveTheFrameListOnlyWhenAMasterIsDefined()
        {
            Generation run = Generation.Run();
            // Generated lines have the form name = value; this matches any frameList fibexID whose
            // value starts with kf_xcp.
            Assert.DoesNotContain(run.Lines, line => line.StartsWith("configParam.frameList(") && line.Contains(".fibexID = 'kf_xcp"));
            Assert.Equal(new[] { "'kf_xcpcmd'", "'kf_xcpres'", "'kf_xcpdaq'" },
                Enumerable.Range(1, 3).Select(i => run["configParam.xcpFrameList(" + i + ").fibexID"]));
            Assert.Equal("'XCPCommand'", run["configParam.xcpFrameList(1).xcpFrameType"]);
            Assert.Equal("'EngineCtrl'", run["configParam.xcpECU(1).name"]);
            Assert.Equal("0", run["configParam.xcpECU(1).isXCPMaster"]);
            Assert.Equal("'RX'", run["configParam.xcpECU(1).xcpFrame(1).possibleDir"]);
            Assert.Equal("'YES (RX)'", run["configParam.xcpECU(1).xcpFrame(1).configured"]);
            Assert.Equal("'NO'", run["configParam.xcpECU(1).xcpFrame(3).configured"]);
            Assert.Equal("'Tester'", run["configParam.xcpECU(2).name"]);
            Assert.Equal("1", run["configParam.xcpECU(2).isXCPMaster"]);
            Assert.Equal("'YES (TX)'", run["configParam.xcpECU(2).xcpFrame(1).configured"]);

            Generation noMaster = Generation.Run(model => Generation.Values(model, "bc_cluster").Remove("XCPMasterNodeId"));
            Assert.Contains(noMaster.Lines, line => line.StartsWith("configParam.frameList(") && line.EndsWith(".fibexID = 'kf_xcpcmd';"));
            Assert.Equal("0", noMaster["configParam.xcpECU(2).isXCPMaster"]);
            Assert.Equal("'NO'", noMaster["configParam.xcpECU(2).xcpFrame(1).configured"]);
        }
    }
}
