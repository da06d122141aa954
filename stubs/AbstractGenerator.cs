// Stand-in for the outside generator framework assembly (torneTec.FlexRayMM.AbstractGenerator):
// the base classes, parameters and the code-file creator with only the members the generator calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// A named generator setting whose value the host sets.
    /// </summary>
    public interface IGeneratorParameter
    {
        string Id { get; }
        object Value { get; set; }
    }

    /// <summary>
    /// A code file whose lines are collected per section until the creator flushes them.
    /// </summary>
    public interface ICodeFile
    {
        void AddCodeLine(ECodeSection section, string line);
    }

    public enum EFileType
    {
        eMATLABCode
    }

    public enum ECodeSection
    {
        eFunctionBody
    }
}

namespace torneTec.FlexRayMM.AbstractGenerator
{
    /// <summary>
    /// Base of every generator: holds the message sink, the settings and the code-file creator.
    /// </summary>
    public class Generator
    {
        protected SendMessage m_SendMessage;
        protected GeneratorSettings m_GeneratorSettings;
        protected CodeFileCreator m_CodeFileCreator = new CodeFileCreator();

        public Generator(SendMessage sendMessage)
        {
            m_SendMessage = sendMessage;
        }

        /// <summary>
        /// Starts a generation run with a fresh code-file creator.
        /// </summary>
        public virtual void GenerateCode(IKMatrixData kMatrixData, IBusCfgData busCfgData)
        {
            m_CodeFileCreator = new CodeFileCreator();
        }

        /// <summary>
        /// Resets the generator; a derived generator sets its own default settings.
        /// </summary>
        public virtual void ClearDataStructure()
        {
        }

        /// <summary>
        /// The settings through which the host reads and sets the generator's parameters.
        /// </summary>
        public GeneratorSettings GetGeneratorSettings()
        {
            return m_GeneratorSettings;
        }
    }

    /// <summary>
    /// The parameters every generator has (Id, Version, RelativePath, AbsolutePath), kept by id.
    /// </summary>
    [Serializable()]
    public class GeneratorSettings : ISerializable
    {
        protected SendMessage m_SendMessage;
        protected IDictionary<string, IGeneratorParameter> m_GeneratorParametersCollection = new Dictionary<string, IGeneratorParameter>();
        protected IGeneratorParameter m_Id;
        protected IGeneratorParameter m_Version;
        protected IGeneratorParameter m_RelativePath;
        protected IGeneratorParameter m_AbsolutePath;

        public GeneratorSettings(SendMessage sendMessage)
        {
            m_SendMessage = sendMessage;
            CreateBaseParameters(string.Empty, string.Empty, string.Empty, string.Empty);
        }

        protected GeneratorSettings(SerializationInfo info, StreamingContext context)
        {
            CreateBaseParameters(info.GetString("Id"), info.GetString("Version"),
                                 info.GetString("RelativePath"), info.GetString("AbsolutePath"));
        }

        private void CreateBaseParameters(string id, string version, string relativePath, string absolutePath)
        {
            m_Id = AddBaseParameter("Id", id);
            m_Version = AddBaseParameter("Version", version);
            m_RelativePath = AddBaseParameter("RelativePath", relativePath);
            m_AbsolutePath = AddBaseParameter("AbsolutePath", absolutePath);
        }

        private IGeneratorParameter AddBaseParameter(string id, string value)
        {
            IGeneratorParameter parameter = new GeneratorParameter(id, typeof(string), value, true, m_SendMessage);
            m_GeneratorParametersCollection.Add(parameter.Id, parameter);
            return parameter;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", m_Id.Value);
            info.AddValue("Version", m_Version.Value);
            info.AddValue("RelativePath", m_RelativePath.Value);
            info.AddValue("AbsolutePath", m_AbsolutePath.Value);
        }

        /// <summary>
        /// The parameter of this id; throws KeyNotFoundException for an unknown id.
        /// </summary>
        public IGeneratorParameter GetParameter(string id)
        {
            return m_GeneratorParametersCollection[id];
        }
    }

    /// <summary>
    /// A named setting value.
    /// </summary>
    [Serializable()]
    public class GeneratorParameter : IGeneratorParameter
    {
        public GeneratorParameter(string name, Type type, object value, bool isVisible, SendMessage sendMessage)
        {
            Id = name;
            Value = value;
        }

        public string Id { get; private set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Creates code files, keeps their lines in memory and writes them to disk on FlushCode.
    /// </summary>
    public class CodeFileCreator
    {
        private readonly List<CodeFile> m_CodeFiles = new List<CodeFile>();

        public ICodeFile InstantiateCodeFile(EFileType fileType, string path)
        {
            var codeFile = new CodeFile(path);
            m_CodeFiles.Add(codeFile);
            return codeFile;
        }

        /// <summary>
        /// Writes every open code file, its sections in enum order.
        /// </summary>
        public void FlushCode()
        {
            foreach (CodeFile codeFile in m_CodeFiles)
            {
                var lines = new List<string>();
                foreach (ECodeSection section in Enum.GetValues(typeof(ECodeSection)))
                {
                    if (codeFile.Sections.TryGetValue(section, out List<string> sectionLines))
                        lines.AddRange(sectionLines);
                }
                File.WriteAllLines(codeFile.Path, lines);
            }
        }

        /// <summary>
        /// Drops a code file from memory; a null or unknown file is ignored.
        /// </summary>
        public void DeleteCodeFile(ICodeFile codeFile)
        {
            m_CodeFiles.Remove(codeFile as CodeFile);
        }

        private class CodeFile : ICodeFile
        {
            public CodeFile(string path)
            {
                Path = path;
            }

            public string Path { get; private set; }

            public Dictionary<ECodeSection, List<string>> Sections { get; } = new Dictionary<ECodeSection, List<string>>();

            public void AddCodeLine(ECodeSection section, string line)
            {
                if (!Sections.TryGetValue(section, out List<string> lines))
                    Sections[section] = lines = new List<string>();
                lines.Add(line);
            }
        }
    }

    /// <summary>
    /// Raised when a generation run fails; wraps the cause.
    /// </summary>
    public class IncompletedCodeGenerationException : Exception
    {
        public IncompletedCodeGenerationException(Exception innerException)
            : base("The code generation was not completed: " + innerException.Message, innerException)
        {
        }
    }
}
