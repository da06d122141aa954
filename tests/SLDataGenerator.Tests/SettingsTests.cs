/*
 * Checks that generator settings survive the host's save and restore: SaveGeneratorSettings sets
 * every parameter through a fresh generator and writes them into a SerializationInfo with
 * GetObjectData, and the tests rebuild SLDataGeneratorSettings through its serialization
 * constructor. One test shows which values come back and which return empty; the other shows the
 * value used when UsePhysicalDataType is absent from the saved data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.SLDataGenerator.Internal;
using Xunit;

namespace SLDataGenerator.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The host's save: the settings of a generator whose parameters the host has set.
        /// </summary>
        private static SerializationInfo SaveGeneratorSettings()
        {
            // The message callback ignores everything; only the settings are needed here.
            var generator = new torneTec.FlexRayMM.SLDataGenerator.SLDataGenerator(delegate { });
            GeneratorSettings settings = generator.GetGeneratorSettings();
            var values = new Dictionary<string, object>
            {
                { "LibraryGUID", "guid" }, { "LibraryName", "Lib" }, { "ToolName", "Tool" }, { "ToolVersion", "9.9" },
                { "UserText", "note" }, { "ProjectName", "Project" }, { "UsePhysicalDataType", true },
                { "RelativePath", "rel" }, { "AbsolutePath", "/abs" }, { "CrcAlgorithms", new Dictionary<int, string> { { 1, "crc8" } } },
                { "CrcHeaderPath", "/crc.h" }, { "IncludePath", "/include" }
            };
            // Every parameter is set by name, including those the restore later returns empty.
            foreach (KeyValuePair<string, object> value in values)
                settings.GetParameter(value.Key).Value = value.Value;
            var info = new SerializationInfo(settings.GetType(), new FormatterConverter());
            // GetObjectData fills info with one entry per saved value.
            settings.GetObjectData(info, new StreamingContext());
            return info;
        }

        [Fact]
        public void RoundTripKeepsTheSavedValuesAndEmptiesTheUnsavedOnes()
        {
            var restored = new SLDataGeneratorSettings(SaveGeneratorSettings(), new StreamingContext());

            Assert.Equal(new object[] { "guid", "Lib", "Tool", "9.9", "note", "Project", true, "rel", "/abs" },
                new object[] { restored.LibraryGUID, restored.LibraryName, restored.ToolName, restored.ToolVersion,
                               restored.UserText, restored.ProjectName, restored.UsePhysicalDataType,
                               restored.RelativePath, restored.AbsolutePath });
            // These three were set before saving but come back empty, not as the values given.
            Assert.Empty(restored.CrcAlgorithms);
            Assert.Equal("", restored.CrcHeaderPath);
            Assert.Equal("", restored.IncludePath);
        }

        [Fact]
        public void SettingsSavedWithoutPhysicalDataTypeRestoreItAsFalse()
        {
            // Copies every saved entry except UsePhysicalDataType, giving saved settings that lack
            // that entry.
            var older = new SerializationInfo(typeof(SLDataGeneratorSettings), new FormatterConverter());
            foreach (SerializationEntry entry in SaveGeneratorSettings())
            {
                if (entry.Name != "UsePhysicalDataType")
                    older.AddValue(entry.Name, entry.Value);
            }

            // The missing entry is restored as false rather than causing the constructor to fail.
            Assert.False(new SLDataGeneratorSettings(older, new StreamingContext()).UsePhysicalDataType);
        }
    }
}
