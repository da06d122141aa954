/*
 * Holds the generator's options as IGeneratorParameter objects registered in the base class's
 * parameter collection, and lets them be saved and restored through ISerializable. The main
 * constructor fills the base Id, Version and path parameters and creates the rest through
 * CreateParameter. The deserializing constructor restores the six strings and the
 * physical-data-type flag. GetObjectData does not write the CRC algorithm map, the CRC header path
 * or the include path, so those come back empty. Typed internal properties read the stored values
 * back with casts.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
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

      public SLDataGeneratorSettings(SendMessage sendMessage,
                                      string id,
                                      string version, 
                                      string relativePath,
                                      string absolutePath, 
                                      string libraryGUID, 
                                      string libraryName, 
                                      string toolName, 
                                      string toolVersion, 
                                      string userText, 
                                      string projectName,
                                      bool usePhysicalDataType,
                                      IDictionary<int, string> algorithms,
                                      string crcHeaderPath,
                                      string includePath)
         : base(sendMessage)
      {
         // These four parameters belong to the base class and are set through their Value setters
         // rather than created here.
         m_Id.Value = id;
         m_Version.Value = version;
         m_RelativePath.Value = relativePath;
         m_AbsolutePath.Value = absolutePath;

         this.sendMessage = sendMessage;
         // Each CreateParameter call both builds and registers a parameter, so every argument must
         // be non-null; a null libraryName, for example, throws ArgumentNullException.
         m_LibraryGUID = CreateParameter("LibraryGUID", libraryGUID);
         m_LibraryName = CreateParameter("LibraryName", libraryName);
         m_ToolName    = CreateParameter("ToolName", toolName);
         m_ToolVersion = CreateParameter("ToolVersion", toolVersion);
         m_UserText = CreateParameter("UserText", userText);
         m_ProjectName = CreateParameter("ProjectName", projectName);
         // The bool is boxed, so this parameter's recorded type is System.Boolean.
         m_UsePhysicalDataType = CreateParameter("UsePhysicalDataType", usePhysicalDataType);

         // The recorded type is the runtime type of the dictionary passed in, for example
         // Dictionary<int, string>.
         m_CrcAlgorithms = CreateParameter("CrcAlgorithms", algorithms);
         m_CrcHeaderPath = CreateParameter("CrcHeaderPath", crcHeaderPath);
         m_IncludePath = CreateParameter("IncludePath", includePath);
      }

      public SLDataGeneratorSettings(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
         m_LibraryGUID = CreateParameter("LibraryGUID", info.GetString("LibraryGUID"));
         m_LibraryName = CreateParameter("LibraryName", info.GetString("LibraryName"));
         m_ToolName    = CreateParameter("ToolName", info.GetString("ToolName"));
         m_ToolVersion = CreateParameter("ToolVersion", info.GetString("ToolVersion"));
         m_UserText = CreateParameter("UserText", info.GetString("UserText"));
         m_ProjectName = CreateParameter("ProjectName", info.GetString("ProjectName"));
         // GetBoolean raises SerializationException when the stream has no UsePhysicalDataType
         // entry, and the flag then defaults to false.
         try
         {
            m_UsePhysicalDataType = CreateParameter("UsePhysicalDataType", info.GetBoolean("UsePhysicalDataType"));
         }
         catch(SerializationException)
         {
            // Fail save for backwards compatibility to settings from version 1.0.8
            m_UsePhysicalDataType = CreateParameter("UsePhysicalDataType", false);
         }
         // GetObjectData never stores these three, so a deserialized instance always starts with
         // an empty algorithm map and empty paths.
         m_CrcAlgorithms = CreateParameter("CrcAlgorithms", new Dictionary<int, string>());
         m_CrcHeaderPath = CreateParameter("CrcHeaderPath", string.Empty);
         m_IncludePath = CreateParameter("IncludePath", string.Empty);
      }

      /// <summary>
      /// The parameter's type comes from value.GetType(), which is why null is rejected: without an
      /// object there is no type to record. The new parameter is added to
      /// m_GeneratorParametersCollection under its Id.
      /// </summary>
      private IGeneratorParameter CreateParameter(string name, object value)
      {
         if (value == null)
         {
            throw new ArgumentNullException("value");
         }
         IGeneratorParameter parameter = new GeneratorParameter(name, value.GetType(), value, true, m_SendMessage);
         m_GeneratorParametersCollection.Add(parameter.Id, parameter);
         return parameter;
      }

      /// <summary>
      /// Writes the base data first, then the six strings and the flag read through the typed
      /// properties. These keys must match the ones the deserializing constructor reads.
      /// </summary>
      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         base.GetObjectData(info, context);
         info.AddValue("LibraryGUID", LibraryGUID);
         info.AddValue("LibraryName", LibraryName);
         info.AddValue("ToolName", ToolName);
         info.AddValue("ToolVersion", ToolVersion);
         info.AddValue("UserText", UserText);
         info.AddValue("ProjectName", ProjectName);
         info.AddValue("UsePhysicalDataType", UsePhysicalDataType);
      }

      /// <summary>
      /// Forwards to the delegate given to the main constructor and passes this settings object as
      /// the sender.
      /// </summary>
      internal void SendMessage(MessageIDList id, MessagePriority priority, params object[] parameters)
      {
         sendMessage(id, priority, this, parameters);
      }

      /// <summary>
      /// The only property with a setter; it writes through to the stored parameter.
      /// </summary>
      internal string LibraryGUID
      {
         get { return (string)m_LibraryGUID.Value; }
         set { m_LibraryGUID.Value = value; }
      }

      internal string LibraryName
      {
         get { return (string)m_LibraryName.Value; }
      }

      internal string ToolVersion
      {
         get { return (string)m_ToolVersion.Value; }
      }

      internal string ToolName
      {
         get { return (string)m_ToolName.Value; }
      }

      internal string UserText
      {
         get { return (string)m_UserText.Value; }
      }

      internal string ProjectName
      {
         get { return (string)m_ProjectName.Value; }
      }

      internal string RelativePath
      {
         get { return (string)m_RelativePath.Value; }
      }

      internal string AbsolutePath
      {
         get { return (string)m_AbsolutePath.Value; }
      }

      internal bool UsePhysicalDataType
      {
         get { return (bool)m_UsePhysicalDataType.Value; }
      }

      /// <summary>
      /// If the stored value is not an IDictionary&lt;int, string&gt;, a new empty dictionary is
      /// returned on each call and is not stored, so additions to it are lost.
      /// </summary>
      internal IDictionary<int, string> CrcAlgorithms
      {
         get
         {
            IDictionary<int, string> dict = m_CrcAlgorithms.Value as IDictionary<int, string>;
            if (dict != null)
            {
               return dict;
            }
            return new Dictionary<int, string>();
         }
      }

      internal string CrcHeaderPath
      {
         get { return (string)m_CrcHeaderPath.Value; }
      }

      internal string IncludePath
      {
         get { return (string)m_IncludePath.Value; }
      }
   }
}
