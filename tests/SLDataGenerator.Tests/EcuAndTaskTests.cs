/*
 * Checks, through full generation runs of the example model, how the generated data file puts each
 * ECU's ports into groups, lays out the timetables and adds the configuration id to names. Each
 * test calls Generation.Run, optionally with a change to the parsed model, and compares the
 * right-hand side of single assignments, found by their full configParam path. Expected strings
 * keep the file's own notation: quotes for text, square brackets for numeric vectors, braces for
 * cell arrays. Every run reads its own copy of the model and writes into its own temporary folder,
 * so a change made by one test never reaches another.
 */
using Xunit;

namespace SLDataGenerator.Tests
{
    /// <summary>
    /// The rules of the ECU groups, the timetables and the configuration id in names.
    /// </summary>
    public class EcuAndTaskTests
    {
        [Fact]
        public void PortsGoToTheTaskStaticDynamicNmOrMonitorGroup()
        {
            // The unchanged example model; the later runs in this class differ from it only by the
            // lambda they pass.
            Generation run = Generation.Run();

            // BrakeCtrl's ports sit on communication tasks without an application task.
            Assert.Equal("'BrakeCtrl'", run["configParam.ecu(1).name"]);
            Assert.Equal("3", run["configParam.ecu(1).static.tx(1).frameRef"]);
            Assert.Equal("4", run["configParam.ecu(1).static.rx(3).frameRef"]);
            Assert.Equal("1", run["configParam.ecu(1).dynamic.tx(1).frameRef"]);
            Assert.Equal("1", run["configParam.ecu(1).dynamic.txRaw(1).frameRef"]);
            Assert.Equal("6", run["configParam.ecu(1).NM.rx(1).frameRef"]);
            // The key is still written as an empty vector, so the communication-task group always
            // exists even when every port of the ECU went to the static, dynamic or NM groups.
            Assert.Equal("[]", run["configParam.ecu(1).task.ecuSub(1).tx"]);
            // EngineCtrl's ports sit on the application task's communication tasks.
            Assert.Equal("'ApplTask'", run["configParam.ecu(2).task.ecuSub(1).name"]);
            Assert.Equal("'AB'", run["configParam.ecu(2).task.ecuSub(1).tx(1).channelID"]);
            // The opposite case: EngineCtrl's static group stays empty because its ports moved
            // into the application task's group.
            Assert.Equal("[]", run["configParam.ecu(2).static.tx"]);
            // Frame 2 appears as EngineCtrl's transmitted update-bit frame and as BrakeCtrl's
            // received one, so both sides of the link carry the same frame reference.
            Assert.Equal("[2]", run["configParam.ecu(2).updateBit.tx"]);
            Assert.Equal("[2]", run["configParam.ecu(1).updateBit.rx"]);
            // Tester's monitored port.
            Assert.Equal("3", run["configParam.ecu(3).monitor.rx(1).frameRef"]);
            Assert.Equal("6", run["configParam.ecu(3).monitor.NM(1).frameRef"]);

            // A received frame with no ignore value still gets its flag, so rxIgnore stays aligned with rx.
            Generation noIgnoreValue = Generation.Run(model =>
            {
                // Both objects lose the key, so no source is left that could supply an ignore
                // value for the received frame.
                Generation.Values(model, "hf_engine_A").Remove("IgnoreUpdateBit");
                Generation.Values(model, "hf_engine_B").Remove("IgnoreUpdateBit");
            });
            // The missing value becomes 0 rather than dropping the entry, which keeps one rxIgnore
            // flag per rx entry.
            Assert.Equal("[0]", noIgnoreValue["configParam.ecu(1).updateBit.rxIgnore"]);
        }

        [Fact]
        public void TimetablesHoldTheGroundStateApplicationAndCommunicationTasks()
        {
            Generation run = Generation.Run();

            // Timetable 1 holds only the ground state task; its init code goes in taskEntryCCode
            // rather than taskCCode.
            Assert.Equal("'GroundState'", run["configParam.timeTable(1).task(1).taskName"]);
            Assert.Equal("'gst_init();'", run["configParam.timeTable(1).task(1).taskEntryCCode"]);
            Assert.Equal("[4910]", run["configParam.timeTable(1).task(1).deadlineVec"]);
            Assert.Equal("'ApplTask'", run["configParam.timeTable(2).task(1).taskName"]);
            // Two start delays mean ApplTask starts twice per round, which is why its deadlineVec
            // further down also has two entries.
            Assert.Equal("[100, 2600]", run["configParam.timeTable(2).task(1).startDelayVec"]);
            Assert.Equal("'appl_step();'", run["configParam.timeTable(2).task(1).taskCCode"]);
            // A transmit task is written as "dynamic", a receive task as "static".
            Assert.Equal("'BusTx'", run["configParam.timeTable(2).ftcomTask(1).taskName"]);
            Assert.Equal("'dynamic'", run["configParam.timeTable(2).ftcomTask(1).taskType"]);
            Assert.Equal("[400]", run["configParam.timeTable(2).ftcomTask(1).startDelayVec"]);
            Assert.Equal("'BusRx'", run["configParam.timeTable(2).ftcomTask(2).taskName"]);
            Assert.Equal("'static'", run["configParam.timeTable(2).ftcomTask(2).taskType"]);
            // Only the last start before the ground state task gets a deadline: 5 before it.
            Assert.Equal("[0, 0]", run["configParam.timeTable(2).task(1).deadlineVec"]);
            // The single deadline lands on BusRx, the receive task, and not on the application
            // task.
            Assert.Equal("[4895]", run["configParam.timeTable(2).ftcomTask(2).deadlineVec"]);
            // Has also matches member lines, so this proves there is no third communication task
            // in any form.
            Assert.False(run.Has("configParam.timeTable(2).ftcomTask(3)"));
        }

        [Fact]
        public void ConfigurationIdNamesTheControllersTasksAndTimetableOnlyWhenPrepared()
        {
            // Both settings are needed; the second run below sets only the id.
            Generation run = Generation.Run(model =>
            {
                Generation.Values(model, "bc_settings")["PreparedForMultipleBussesOnCN"] = true;
                Generation.Values(model, "bc_settings")["ConfigurationId"] = 2;
            });
            Assert.Equal("2", run["configParam.info.configID"]);
            Assert.Equal("'CC_Engine_c2'", run["configParam.controller(1).controllerName"]);
            Assert.Equal("'CC_Engine_c2'", run["configParam.frameList(2).txControllerName"]);
            Assert.Equal("'CC_Brake_c2'", run["configParam.membership(2).controller(2).name"]);
            // The prepared timetable id also changes its base name from ApplMode0 to ApMode0, not
            // only its suffix.
            Assert.Equal("'ApMode0_c2'", run["configParam.timeTable(2).timeTableID"]);
            // Task names take a _T suffix with the id, unlike the _c suffix on controllers and
            // timetables.
            Assert.Equal("'ApplTask_T2'", run["configParam.timeTable(2).task(1).taskName"]);

            // ConfigurationId alone is ignored: the configID row stays 0 and no name gets a
            // suffix.
            Generation notPrepared = Generation.Run(model => Generation.Values(model, "bc_settings")["ConfigurationId"] = 2);
            Assert.Equal("0", notPrepared["configParam.info.configID"]);
            Assert.Equal("'CC_Engine'", notPrepared["configParam.controller(1).controllerName"]);
            Assert.Equal("'ApplMode0'", notPrepared["configParam.timeTable(2).timeTableID"]);
        }
    }
}
