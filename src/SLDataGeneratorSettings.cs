/*
 * Holds generator-specific parameters on top of the base generator settings, each registered as a
 * named parameter in the inherited parameter collection. One constructor builds every parameter
 * from explicit arguments; the other rebuilds them from a stream written by GetObjectData. Only
 * the six string values and the physical-data-type flag go through the stream. The CRC algorithm
 * map, the CRC header path and the include path come back as empty defaults after deserialization.
 * Typed read-only accessors cast the stored values back, and SendMessage forwards messages through
 * the delegate supplied at construction.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;


namespace torneTec.FlexRayMM.SLDataGenerator
{
    /// <summary>
    /// Keeps the generator specific parameters.
    /// </summary>
    [Serializable()]
    internal class SLDataGeneratorSettings : GeneratorSettings, ISerializable
    {
        protected IGeneratorParameter m_LibraryGUID;
        protected IGeneratorParameter m_LibraryName;
        protected IGeneratorParameter m_ToolName;
        protected IGeneratorParameter m_ToolVersion;
        protected IGeneratorParameter m_UserText;
        protected IGeneratorParameter m_ProjectName;
        protected IGeneratorParameter m_UsePhysicalDataType;
        protected IGeneratorParameter m_CrcAlgorithms;
        protected IGeneratorParameter m_CrcHeaderPath;
        protected IGeneratorParameter m_IncludePath;

        protected SendMessage sendMessage;


        /// <summary>
        /// This constructor is for using the generator within the FlexRayMessageManager.
        /// </summary>
        /// <param name="sendMessage"></param>
        /// <param name="id"></param>
        /// <param name="libraryGUID"></param>
        /// <param name="libraryName"></param>
        /// <param name="toolName"></param>
        /// <param name="toolVersion"></param>
        /// <param name="userText"></param>
        /// <param name="projectName"></param>
        /// <param name="relativePath"></param>
        /// <param name="absolutePath"></param>
        /// <param name="usePhysicalDataType"></param>
        public SLDataGeneratorSettings(SendMessage sendMessage, string id, string version, string relativePath, string absolutePath, string libraryGUID, string libraryName, string toolName, string toolVersion, string userText, string projectName, bool usePhysicalDataType, IDictionary<int, string> algorithms, string crcHeaderPath, string includePath)
            : base(sendMessage)
        {
            // m_Id, m_Version, m_RelativePath and m_AbsolutePath are inherited. They are set
            // through Value here rather than created with CreateParameter.
            this.m_Id.Value = id;
            this.m_Version.Value = version;
            this.m_RelativePath.Value = relativePath;
            this.m_AbsolutePath.Value = absolutePath;

            // Stored for SendMessage below, which invokes this delegate with this settings object
            // as the sender.
            this.sendMessage = sendMessage;
            
            // A null string argument or a null algorithms map makes CreateParameter throw
            // ArgumentNullException, and any parameters created before it stay registered.
            this.m_LibraryGUID = CreateParameter("LibraryGUID", libraryGUID);
            this.m_LibraryName = CreateParameter("LibraryName", libraryName);
            this.m_ToolName = CreateParameter("ToolName", toolName);
            this.m_ToolVersion = CreateParameter("ToolVersion", toolVersion);
            this.m_UserText = CreateParameter("UserText", userText);
            this.m_ProjectName = CreateParameter("ProjectName", projectName);
            this.m_UsePhysicalDataType = CreateParameter("UsePhysicalDataType", usePhysicalDataType);
            this.m_CrcAlgorithms = CreateParameter("CrcAlgorithms", algorithms);
            this.m_CrcHeaderPath = CreateParameter("CrcHeaderPath", crcHeaderPath);
            this.m_IncludePath = CreateParameter("IncludePath", includePath);
        }


        /// <summary>
        /// This constructor is for serialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SLDataGeneratorSettings(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_LibraryGUID = CreateParameter("LibraryGUID", info.GetString("LibraryGUID"));
            this.m_LibraryName = CreateParameter("LibraryName", info.GetString("LibraryName"));
            this.m_ToolName = CreateParameter("ToolName", info.GetString("ToolName"));
            this.m_ToolVersion = CreateParameter("ToolVersion", info.GetString("ToolVersion"));
            this.m_UserText = CreateParameter("UserText", info.GetString("UserText"));
            this.m_ProjectName = CreateParameter("ProjectName", info.GetString("ProjectName"));
            
            // A stream without the UsePhysicalDataType entry makes GetBoolean throw
            // SerializationException. The flag then defaults to false, so such streams still load.
            try
            {
                this.m_UsePhysicalDataType = CreateParameter("UsePhysicalDataType", info.GetBoolean("UsePhysicalDataType"));
            }
            catch (SerializationException)
            {
                this.m_UsePhysicalDataType = CreateParameter("UsePhysicalDataType", false);
            }

            // These three values are not part of the serialized data, so a deserialized instance
            // starts with an empty algorithm map and empty paths.
            this.m_CrcAlgorithms = CreateParameter("CrcAlgorithms", new Dictionary<int, string>());
            this.m_CrcHeaderPath = CreateParameter("CrcHeaderPath", string.Empty);
            this.m_IncludePath = CreateParameter("IncludePath", string.Empty);
        }

        /// <summary>
        /// Wraps value in a GeneratorParameter typed by value's runtime type and registers it in
        /// the inherited collection under the parameter's Id. It returns the parameter so the
        /// caller can keep a field reference. Null is rejected because no runtime type can be taken
        /// from it.
        /// </summary>
        private IGeneratorParameter CreateParameter(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            IGeneratorParameter parameter = new GeneratorParameter(name, value.GetType(), value, true, m_SendMessage);
            this.m_GeneratorParametersCollection.Add(parameter.Id, parameter);
            return parameter;
        }

        /// <summary>
        /// This method adds the generator specific parameters to the data 
        /// which should be serialized.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys added below must match the names read back in the deserialization
            // constructor.
            base.GetObjectData(info, context);

            info.AddValue("LibraryGUID", this.LibraryGUID);
            info.AddValue("LibraryName", this.LibraryName);
            info.AddValue("ToolName", this.ToolName);
            info.AddValue("ToolVersion", this.ToolVersion);
            info.AddValue("UserText", this.UserText);
            info.AddValue("ProjectName", this.ProjectName);
            // CrcAlgorithms, CrcHeaderPath and IncludePath are not written, which matches the
            // empty defaults set on deserialization.
            info.AddValue("UsePhysicalDataType", this.UsePhysicalDataType);
        }

        /// <summary>
        /// Passes this object as the sender argument, between the priority and the extra
        /// parameters.
        /// </summary>
        internal void SendMessage(MessageIDList id, MessagePriority priority, params object[] parameters)
        {
            this.sendMessage(id, priority, this, parameters);
        }

        /// <summary>
        /// This is the only property with a setter. It writes through to the registered parameter,
        /// so a new value is also what GetObjectData serializes.
        /// </summary>
        internal string LibraryGUID
        {
            get
            {

                return (string)this.m_LibraryGUID.Value;
            }
            set
            {
                this.m_LibraryGUID.Value = value;
            }
        }
        internal string LibraryName { get { return (string)m_LibraryName.Value; } }

        internal string ToolVersion { get { return (string)m_ToolVersion.Value; } }

        internal string ToolName { get { return (string)m_ToolName.Value; } }

        internal string UserText { get { return (string)m_UserText.Value; } }

        internal string ProjectName { get { return (string)m_ProjectName.Value; } }

        internal string RelativePath { get { return (string)m_RelativePath.Value; } }

        internal string AbsolutePath { get { return (string)m_AbsolutePath.Value; } }


        /// <summary>
        /// These casts assume each parameter still holds the type it was created with; any other
        /// boxed type throws InvalidCastException.
        /// </summary>
        internal bool UsePhysicalDataType { get { return (bool)m_UsePhysicalDataType.Value; } }
        /// <summary>
        /// Returns a fresh empty dictionary when the stored value is not an IDictionary&lt;int,
        /// string&gt;, so callers never get null. Changes made to that fallback are not kept.
        /// </summary>
        internal IDictionary<int, string> CrcAlgorithms { get { return this.m_CrcAlgorithms.Value as IDictionary<int, string> ?? new Dictionary<int, string>(); } }
        internal string CrcHeaderPath { get { return (string)m_CrcHeaderPath.Value; } }
        internal string IncludePath { get { return (string)m_IncludePath.Value; } }
        
    }
}
