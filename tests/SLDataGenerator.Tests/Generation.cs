/*
 * Loads model.json from the test output folder, lets the test change it as JSON, writes it to a
 * new temporary folder and reads it back through ModelFile, so every change goes through the same
 * loading step as a real model file. Run then creates the generator with a message callback, sets
 * the library name, output folder and CRC table, applies the test's own setting changes and calls
 * GenerateCode; Lines is filled only after that succeeds, so a failed generation throws out of
 * Run. The indexer and Has look up generated rows by name, while Find, Values and Remove edit the
 * kMatrix and busCfg arrays of objects that carry an id, values and parents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.AbstractGenerator;

namespace SLDataGenerator.Tests
{
    /// <summary>
    /// One generation run as the host does it: example/model.json, changed by the test, through GenerateCode.
    /// </summary>
    internal sealed class Generation
    {
        public string FilePath { get; private set; }
        public string[] Lines { get; private set; }
        /// <summary>
        /// Each entry reads "id: p1, p2", built by the callback passed to the generator.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// The right-hand side of the assignment to a name, for example this["configParam.info.configID"] is "0".
        /// </summary>
        public string this[string name]
        {
            // Single fails if the name is assigned zero or several times; adding 3 skips " = ", so
            // "configParam.txFrameCount = 1;" gives "1".
            get { return Lines.Single(line => line.StartsWith(name + " = ")).Substring(name.Length + 3).TrimEnd(';'); }
        }

        public bool Has(string name)
        {
            // A struct with only member rows counts too; the trailing " = " or "." stops
            // "frameList(1)" from matching "frameList(10)".
            return Lines.Any(line => line.StartsWith(name + " = ") || line.StartsWith(name + "."));
        }

        public static Generation Run(Action<JsonObject> changeModel = null, Action<GeneratorSettings> changeSettings = null)
        {
            // Read fresh on every call, so one test's changes never reach the next.
            JsonObject model = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "model.json"))).AsObject();
            changeModel?.Invoke(model);
            // Each run gets its own folder; nothing here deletes it afterwards.
            string folder = Directory.CreateTempSubdirectory("sldata").FullName;
            string modelPath = Path.Combine(folder, "model.json");
            File.WriteAllText(modelPath, model.ToJsonString());
            ModelFile modelFile = ModelFile.Load(modelPath);

            var run = new Generation();
            var generator = new torneTec.FlexRayMM.SLDataGenerator.SLDataGenerator(
                (id, priority, sender, parameters) => run.Messages.Add(id + ": " + string.Join(", ", parameters ?? new object[0])));
            GeneratorSettings settings = generator.GetGeneratorSettings();
            // With LibraryName set to "Lib" the output file is Lib_data.m, which FilePath expects.
            settings.GetParameter("LibraryName").Value = "Lib";
            settings.GetParameter("AbsolutePath").Value = folder;
            settings.GetParameter("CrcAlgorithms").Value = new Dictionary<int, string> { { 1, "CRC8" }, { 2, "CRC16" } };
            // Runs after the defaults above, so a test can override them or read the folder.
            changeSettings?.Invoke(settings);
            run.FilePath = Path.Combine(folder, "Lib_data.m");
            generator.GenerateCode(modelFile.KMatrix, modelFile.BusCfg);
            run.Lines = File.ReadAllLines(run.FilePath);
            return run;
        }

        /// <summary>
        /// The object of this id in either model.
        /// </summary>
        public static JsonObject Find(JsonObject model, string id)
        {
            // Single throws when the id is missing or appears more than once across both arrays.
            return model["kMatrix"].AsArray().Concat(model["busCfg"].AsArray()).Single(o => (string)o["id"] == id).AsObject();
        }

        public static JsonObject Values(JsonObject model, string id)
        {
            return Find(model, id)["values"].AsObject();
        }

        /// <summary>
        /// Removes the object of this id and the parent links to it.
        /// </summary>
        public static void Remove(JsonObject model, string id)
        {
            foreach (JsonArray objects in new[] { model["kMatrix"].AsArray(), model["busCfg"].AsArray() })
            {
                objects.Remove(objects.FirstOrDefault(o => (string)o["id"] == id));
                foreach (JsonNode obj in objects)
                    obj["parents"]?.AsArray().Remove(obj["parents"].AsArray().FirstOrDefault(p => (string)p == id));
            }
        }
    }
}
