/*
 * Checks the order of the frame list and its transmit count, the hardware and software transmit
 * lists with their channel names, the extensions added to signal element ids, and the parent frame
 * references and switch codes of ports. FrameIds reads frameID values from frameList(1) upward and
 * stops at the first index that has no row, so the order of the generated list can be compared as
 * a whole. Each test changes the example model as JSON where it needs a second case.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace SLDataGenerator.Tests
{
    /// <summary>
    /// The rules of the frame list, the disableable lists and the signals' parent frames.
    /// </summary>
    public class FrameAndSignalTests
    {
        private static string[] FrameIds(Generation run)
        {
            // Takes at most 20 entries and stops at the first gap, so a list longer than 20 or one
            // with a missing index would be cut short.
            return Enumerable.Range(1, 20).Select(i => "configParam.frameList(" + i + ").frameID")
                .TakeWhile(run.Has).Select(name => run[name]).ToArray();
        }

        [Fact]
        public void DynamicEventSendFramesComeFirstAndAreCountedTheRestSortsBySlot()
        {
            Generation run = Generation.Run();
            // Frame 70, the only dynamic event frame that is sent, comes first; the rest follow in
            // ascending order.
            Assert.Equal(new[] { "70", "3", "5", "7", "9", "60" }, FrameIds(run));
            // The frame type is written as a one-element cell array.
            Assert.Equal("{'DE'}", run["configParam.frameList(1).frameType"]);
            Assert.Equal("1", run["configParam.txFrameCount"]);

            // Removing the second parent of hf_dyn_B turns the frame into a received-only frame;
            // the index depends on the parent order in model.json.
            Generation receivedOnly = Generation.Run(model =>
                Generation.Find(model, "hf_dyn_B")["parents"].AsArray().RemoveAt(1));
            // Without a sender the frame loses its leading place and sorts with the others, and
            // the count of leading transmitted frames drops to zero.
            Assert.Equal(new[] { "3", "5", "7", "9", "60", "70" }, FrameIds(receivedOnly));
            Assert.Equal("0", receivedOnly["configParam.txFrameCount"]);
        }

        [Fact]
        public void DisableableListsNameACommonBufferPairOnceAsAB()
        {
            Generation run = Generation.Run();
            // Frame 2 is sent on both channels through one buffer pair, so it is listed once with
            // channel AB.
            Assert.Equal("[2]", run["configParam.txStaticFrameHW"]);
            Assert.Equal("{'AB'}", run["configParam.txStaticFrameHWCh"]);
            // The software list holds the same frame plus frame 3, which is sent on channel A
            // only.
            Assert.Equal("[2, 3]", run["configParam.txStaticFrameSW"]);
            Assert.Equal("{'AB', 'A'}", run["configParam.txStaticFrameSWCh"]);

            // Pointing hf_engine_B's first parent at bc_buf6 gives channel B a buffer of its own,
            // so frame 2 is listed once per channel with A and B.
            Generation ownBuffers = Generation.Run(model => Generation.Find(model, "hf_engine_B")["parents"][0] = "bc_buf6");
            Assert.Equal("[2, 2]", ownBuffers["configParam.txStaticFrameHW"]);
            Assert.Equal("{'A', 'B'}", ownBuffers["configParam.txStaticFrameHWCh"]);
        }

        [Fact]
        public void NmSignalsAndSignalsOfSeveralSendersGetTheSendingEcuAsNameExtension()
        {
            // Adds a signal instance that also places ks_temp in kf_brake, giving EngineTemp a
            // second sending ECU.
            Generation run = Generation.Run(model => model["kMatrix"].AsArray().Add(JsonNode.Parse(
                "{\"id\": \"ks_temp_i1\", \"kind\": \"SignalInstance\", \"parents\": [\"ks_temp\", \"kf_brake\"]}")));

            Assert.Equal("'EngineSpeed'", run["configParam.signalList(1).elementID"]);
            // BrakeCtrl sends EngineTemp on channel A too; on channel B EngineCtrl is its only sender.
            Assert.Equal("'EngineTemp_<EngineCtrl>'", run["configParam.signalList(2).elementID"]);
            Assert.Equal("'EngineTemp'", run["configParam.signalList(3).elementID"]);
            // The NM signal gets the extension even though this run gives it no second sender.
            Assert.Equal("'NmVote_<EngineCtrl>'", run["configParam.signalList(6).elementID"]);
            // signalNameExt holds only the suffix; elementID is the signal name followed by that
            // suffix.
            Assert.Equal("'_<EngineCtrl>'", run["configParam.signalList(6).signalNameExt"]);
        }

        [Fact]
        public void ParentFramesFollowTheMappingOfTheGroup()
        {
            Generation run = Generation.Run();

            // Frame mapping (PDU frame): the signal's own frame.
            Assert.Equal("5", run["configParam.ecu(1).static.tx(2).frameRef"]);
            Assert.Equal("{[5]}", run["configParam.ecu(1).static.tx(2).parentFrameRef"]);
            // With no multiplexing the switch code is -1, nested one level deeper than the frame
            // reference.
            Assert.Equal("{{[-1]}}", run["configParam.ecu(1).static.tx(2).parentSwitchCodes"]);
            // ECU mapping with a multiplexed frame: one switch code per subframe.
            Assert.Equal("{[4], [4]}", run["configParam.ecu(2).task.ecuSub(1).tx(2).parentFrameRef"]);
            // Both subframes refer to frame 4; their codes 0 and 1 match the switch codes and the
            // two subframe types in that frame's own row.
            Assert.Equal("{{[0]}, {[1]}}", run["configParam.ecu(2).task.ecuSub(1).tx(2).parentSwitchCodes"]);
            Assert.Equal("[0, 1]", run["configParam.frameList(4).switchCodes"]);
            Assert.Equal("{'SSC', 'SSE'}", run["configParam.frameList(4).subFrameType"]);
        }
    }
}
