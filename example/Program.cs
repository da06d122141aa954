// The host's part: load a model file, create the generator, set its settings, generate, print the messages.
using System;
using System.Collections.Generic;
using System.IO;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.MessageManager.Interfaces;

if (args.Length != 2)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <model.json> <output folder>");
    return 2;
}

ModelFile model = ModelFile.Load(args[0]);
var generator = new torneTec.FlexRayMM.SLDataGenerator.SLDataGenerator(
    (MessageIDList id, MessagePriority priority, object sender, object[] parameters) =>
        Console.WriteLine("{0} {1}: {2}", priority, id, string.Join(", ", parameters ?? new object[0])));
GeneratorSettings settings = generator.GetGeneratorSettings();
settings.GetParameter("LibraryName").Value = Path.GetFileNameWithoutExtension(args[0]);
settings.GetParameter("AbsolutePath").Value = Path.GetFullPath(args[1]);
// The CRC algorithm ids the model's frames use, with the algorithm names the project assigned to them.
settings.GetParameter("CrcAlgorithms").Value = new Dictionary<int, string> { { 1, "CRC8_SAE_J1850" }, { 2, "CRC16_CCITT" } };
try
{
    generator.GenerateCode(model.KMatrix, model.BusCfg);
    return 0;
}
catch (IncompletedCodeGenerationException exc)
{
    Console.Error.WriteLine(exc.Message);
    return 1;
}
