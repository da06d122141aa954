/*
 * Checks the generator end to end on the example model: the file header and creation call, the
 * section titles in their order, one value from each section, the closing return line and the
 * success message. A second case removes the cluster from the model and expects generation to
 * throw without leaving a data file in the output folder.
 */
using System.IO;
using System.Linq;
using torneTec.FlexRayMM.AbstractGenerator;
using Xunit;

namespace SLDataGenerator.Tests
{
    /// <summary>
    /// The generator's job: the model in, Lib_data.m out.
    /// </summary>
    public class GenerateCodeTests
    {
        [Fact]
        public void ModelGivesTheDataFileWithEverySection()
        {
            Generation run = Generation.Run();

            // Index 1 is the file's second line.
            Assert.Equal("% File: Lib_data.m", run.Lines[1]);
            Assert.Contains("function configParam = Lib_data()", run.Lines);
            Assert.Contains("configParam = rtiflexrayconfig_utilities('ConfigParamStructCreate', 3);", run.Lines);
            string[] titles = { "PROJECT INFORMATION", "FRAME DEFINITION", "XCP FRAME DEFINITION", "SIGNAL DEFINITION",
                                "SYNCSERVICE DEFINITION", "CONTROLLER DEFINITION", "TIMETABLE DEFINITION", "ECU DEFINITION",
                                "XCP ECU DEFINITION", "MEMBERSHIP DEFINITION", "CRC DEFINITION" };
            // Keeps lines that start with "% " and are entirely upper case but are not "% =" rule
            // lines, so "% File: Lib_data.m" is left out; Assert.Equal on the sequences checks
            // both the count and the order of the titles.
            Assert.Equal(titles, run.Lines.Where(line => line.StartsWith("% ") && line.ToUpper() == line && !line.StartsWith("% =")).Select(line => line.Substring(2)));
            Assert.Equal("'DemoNetwork'", run["configParam.info.fibexShortName"]);
            Assert.Equal("'EngineData'", run["configParam.frameList(2).frameName"]);
            Assert.Equal("'XcpCommand'", run["configParam.xcpFrameList(1).frameName"]);
            Assert.Equal("'EngineSpeed'", run["configParam.signalList(1).signalName"]);
            Assert.Equal("5000", run["configParam.sync.comRoundLength"]);
            Assert.Equal("'CC_Engine'", run["configParam.controller(1).controllerName"]);
            Assert.Equal("'GroundState'", run["configParam.timeTable(1).task(1).taskName"]);
            Assert.Equal("'BrakeCtrl'", run["configParam.ecu(1).name"]);
            Assert.Equal("'Tester'", run["configParam.xcpECU(2).name"]);
            Assert.Equal("'2'", run["configParam.membership(2).id"]);
            Assert.Equal("{'CRC8', 'CRC16'}", run["configParam.crc.typeList"]);
            Assert.Equal("return", run.Lines.Last());
            // Messages arrive as "id: parameters" from the callback in Generation; removing "/./"
            // lets a path reported with that segment still match FilePath.
            Assert.Contains("SingleArgumentFileCreationSuccessfull: " + run.FilePath, run.Messages.Select(m => m.Replace("/./", "/")));

            // A network file without a stored time keeps its other rows.
            Generation noFileTime = Generation.Run(model => Generation.Values(model, "km_root").Remove("ECUNetworkFileTime"));
            // The missing time gives an empty text value rather than dropping the row.
            Assert.Equal("''", noFileTime["configParam.info.fibexFileDate"]);
            Assert.Equal("'DemoNetwork.xml'", noFileTime["configParam.info.fibexFileName"]);
        }

        [Fact]
        public void ModelWithoutClusterFailsAndWritesNoFile()
        {
            // Run throws before it can return a Generation, so the folder is captured from the
            // settings callback instead.
            string folder = null;
            var exc = Assert.Throws<IncompletedCodeGenerationException>(() => Generation.Run(
                model => Generation.Remove(model, "km_cluster"),
                settings => folder = (string)settings.GetParameter("AbsolutePath").Value));

            // The generator's exception wraps the InvalidOperationException raised while reading
            // the model.
            Assert.IsType<System.InvalidOperationException>(exc.InnerException);
            // The folder itself exists because it is created before generation starts; only the .m
            // output must be missing.
            Assert.Empty(Directory.GetFiles(folder, "*.m"));
        }
    }
}
