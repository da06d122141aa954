using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Interfacing;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Internal;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using System.Reflection;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using System.Globalization;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using FrameOnHILBDAS = TorneTec.Hbc.Data.IObjectBase;
using FrameOnECUBDAS = TorneTec.Hbc.Data.IObjectBase;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    /// <summary>
    /// Specialized Generator for the generation the frame data block <i>Name</i>_data.m.
    /// </summary>
    public class SLDataGenerator : Generator
    {
        /// <summary>
        /// Reference to dynamic generated code
        /// </summary>
        private ICodeFile codeFile;

        /// <summary>
        /// Stores the last written name's prefix 
        /// </summary>
        private string lastWrittenNamePrefix = "";

        /// <summary>
        /// Basic constructor for SLDataGenerator instance.
        /// </summary>
        /// <param name="sendMessage"></param>
        public SLDataGenerator(SendMessage sendMessage)
            : base(sendMessage)
        {
            ClearDataStructure();
        }


        /// <see cref="torneTec.FlexRayMM.AbstractGenerator.Generator.GenerateCode(IKMatrixData,IBusCfgData)"/>
        public override void GenerateCode(IKMatrixData kMatrixData, IBusCfgData busCfgData)
        {
            // Any failure while building or writing the script is rethrown wrapped in
            // IncompletedCodeGenerationException, so callers see one exception type for every
            // generation failure.
            try
            {
                // The accessors are built before the base call so that a data model with no root
                // or cluster top node fails here, before any file is created.
                BDASAccessors accessorObj = new BDASAccessors(busCfgData, kMatrixData);
                base.GenerateCode(kMatrixData, busCfgData);
                // A fresh GUID is assigned on every run, so two generations from identical input
                // never give the same library identifier.
                Settings.LibraryGUID = Guid.NewGuid().ToString();

                // The parameter structure is built completely before the code file exists; the
                // MATLAB text is produced from it afterwards in one pass.
                var configParam = new ConfigParamStruct(Settings, kMatrixData, busCfgData, m_SendMessage,accessorObj);

                // The code file must exist before the first WriteCodeLine call, because every
                // written line goes into it.
                codeFile = m_CodeFileCreator.InstantiateCodeFile(EFileType.eMATLABCode, GetFilePath());

                // Order matters: header comments, then the function signature, then the struct
                // creation call, and only then the field assignments that refer to configParam.
                WriteFileHeader(Path.GetFileName(GetFilePath()));
                WriteFunctionHeader();
                WriteStructureInitialization(configParam, busCfgData,accessorObj);

                // Walks the whole structure recursively and emits one assignment per leaf value,
                // for example configParam.ecu(1).name = 'X';
                PrintObject("configParam", configParam);

                // The closing return is added only after all assignments, so it always ends the
                // function body.
                WriteCodeLine("return");
                // Lines are collected in memory and written to disk here; a failure before this
                // point writes nothing.
                m_CodeFileCreator.FlushCode();
                m_SendMessage(MessageIDList.SingleArgumentFileCreationSuccessfull,
                    MessagePriority.Message_Normal, this, GetFilePath());
                
            }
            catch (Exception exc)
            {
                  throw new IncompletedCodeGenerationException(exc);
            }
            finally
            {
                // The in-memory code file is released whether generation succeeded or failed.
                m_CodeFileCreator.DeleteCodeFile(codeFile); 
            }
        }

        /// <summary>
        /// Provides the <i>SLDataGeneratorSettings</i> by the template method
        /// <see cref="Generator.m_GeneratorSettings"/>.
        /// </summary>
        /// <returns>The tailored <i>SLDataGeneratorSettings</i>.</returns>
        private Internal.SLDataGeneratorSettings Settings
        {
            // Null if the base class holds settings of another type; every use of Settings would
            // then throw.
            get { return m_GeneratorSettings as Internal.SLDataGeneratorSettings; }
        }

        /// <summary>
        /// Writes the file header (copyright and a short description) based on file name and creation time of the source file to a stream.
        /// </summary>
        /// <param name="fileName"></param>
        private void WriteFileHeader(string fileName)
        {
            var sb = new StringBuilder();
            
            WriteCodeLine("% ======================================================================");
            sb.AppendFormat("% File: {0}", fileName);
            WriteCodeLine(sb.ToString());
            WriteCodeLine("%");
            sb.Length = 0;
            // The timestamp uses the current culture's calendar and digits, so its text can vary
            // between machines.
            sb.AppendFormat("% Creation time: {0}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            WriteCodeLine(sb.ToString());
            WriteCodeLine("%");
            WriteCodeLine("% (c) Copyright 2012, torneTec GmbH. All rights reserved.");
            WriteCodeLine("% Brand names or product names are trademarks or registered trademarks");
            WriteCodeLine("% of their respective companies or organizations.");
            WriteCodeLine("% ======================================================================");
            // This blank line is not a comment line, but with no space or '=' its whole text
            // becomes the name prefix used for grouping.
            WriteCodeLine(" ");
        }

        /// <summary>
        /// Writes the function header of the generated *.m file based on configuration parameters.
        /// </summary>
        private void WriteFunctionHeader()
        {
            var sb = new StringBuilder();
            // The MATLAB function name has to match the file name from GetFilePath, LibraryName +
            // "_data", or MATLAB will not find the function.
            sb.AppendFormat("function configParam = {0}{1}()", Settings.LibraryName, "_data");
            WriteCodeLine(sb.ToString());
                        
        }

        /// <summary>
        /// Writes the Structure intitialization
        /// </summary>
        private void WriteStructureInitialization(ConfigParamStruct ConfigParam, IBusCfgData lbusCfgData, BDASAccessors accessorObj)
        {
            var sb = new StringBuilder();

            // The generated script calls the utilities of a different MATLAB package depending on
            // whether SmartHIL hardware is selected.
            string packageName = CommonHelper.SmartHILHardwareSelected(lbusCfgData, accessorObj) ? "dsfr" : "rtiflexrayconfig";
            // The struct is preallocated with one entry per ECU before the individual fields are
            // assigned.
            sb.AppendFormat("configParam = {0}_utilities('ConfigParamStructCreate', {1});", packageName, ConfigParam.ECUCount);
            WriteCodeLine(sb.ToString());
        }

        /// <summary>
        /// Returns path of data file path
        /// </summary>
        /// <returns>Path string</returns>
        private string GetFilePath()
        {
            string fileName = Settings.LibraryName + "_data.m";
            string path = Path.Combine(Settings.AbsolutePath, Settings.RelativePath);
            path = Path.Combine(path, fileName);
            return path;
        }

        /// <summary>
        /// Writes a line of Matlab-Code <i>line</i> to a stream provided by the template method
        /// <see cref="Generator.m_CodeFileCreator"/>
        /// </summary>
        /// <param name="line">A line of Matlab code</param>
        private void WriteCodeLine(string line)
        {
            // Empty strings are dropped entirely; use " " to get a visible blank line.
            if (line.Length > 0)
            {
                // Comment lines skip prefix tracking, so they never start a new group and never
                // insert a separator.
                if (line[0] != '%')
                {
                    // Index of the last character of the left-hand name; -1 means no space or '='
                    // was found, and the whole line is then taken as the name.
                    int lastNameCharIndex = line.IndexOfAny(" =".ToCharArray()) - 1;
                    if (lastNameCharIndex <= -1) lastNameCharIndex = line.Length - 1;
                    // The prefix is the name up to its last dot, so "configParam.ecu(1).name =
                    // ..." gives "configParam.ecu(1)".
                    int idx = line.LastIndexOf('.', lastNameCharIndex);
                    // With no dot, the whole name is the prefix.
                    if (idx == -1) idx = lastNameCharIndex + 1;

                    string itemPrefix = line.Substring(0, idx);
                    // A blank line is inserted whenever the prefix changes, so the assignments of
                    // each sub-structure appear as a visual block.
                    if (lastWrittenNamePrefix.Length > 0 && !itemPrefix.Equals(lastWrittenNamePrefix))
                        codeFile.AddCodeLine(ECodeSection.eFunctionBody, " ");

                    lastWrittenNamePrefix = itemPrefix;
                }

                codeFile.AddCodeLine(ECodeSection.eFunctionBody, line);
            }
        }



        /// <summary>
        /// Parses a <i>IWritable</i> element and uses its attribute rows
        /// to generate mapping code in Matlab.
        /// </summary>
        /// <param name="Name">The element name which to parse</param>
        /// <param name="Element">The <i>IWritable</i> element itself</param>
        private void Print(string Name, IWritable Element)
        {
            // Attribute rows are written in list order, which fixes the order of the fields in the
            // generated script.
            IList<IAttributeRow> attributerows = Element.GetAttributeRows();

            foreach (var attributerow in attributerows)
            {
                // A titled row gets a comment banner before its own assignment.
                if (attributerow.Title != null)
                {
                    PrintTitle(attributerow.Title);
                }

                string name = Name + "." + attributerow.Name;

                PrintObject(name, attributerow.Value);
            }
        }

        /// <summary>
        /// Parses an element base on its type and calls the corresponding functions.
        /// </summary>
        /// <param name="Name">The element name which to parse</param>
        /// <param name="obj">The element itself</param>
        private void PrintObject(string Name, object obj)
        {
            // IWritable is checked before the list and array cases, so an object implementing more
            // than one of them is always printed as a structure.
            if (obj is IWritable)
            {
                Print(Name, (IWritable)obj);
            }
            else if (obj is IList<IWritable>)
            {
                PrintList(Name, (IList<IWritable>)obj);
            }
            else if (obj.GetType().IsArray)
            {
                PrintArray(Name, (Array)obj);
            }
            else
            {
                    // Every remaining value is written as a scalar; a null value throws here at
                    // GetType.
                    WriteCodeLine(Name + " = " + GetValueAsString(obj) + ";");
            }
        }

        private static string GetValueAsString(object obj)
        {
            if (obj is String)
            {
                // Quotes inside the string are doubled for MATLAB.
                return "'" + obj.ToString().Replace("'", "''") + "'";
            }
            else
                if (obj is Boolean)
                {
                    return ((bool)obj) ? "1" : "0";
                }
                else
                    if (obj is Double)
                    {
                        // The invariant culture keeps '.' as the decimal separator, which MATLAB
                        // requires; for example 0.5 never becomes "0,5".
                        return ((double)obj).ToString(NumberFormatInfo.InvariantInfo);
                    }

            // Other numeric types rely on ToString() with the current culture.
            return obj.ToString();
        }

        /// <summary>
        /// Writes the Array variables for the output file.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="a"></param>
        private void PrintArray(string Name, Array a)
        {
            var sb = new StringBuilder();
            sb.Append(Name);
            sb.Append(" = ");
            sb.Append(GetArrayString(a));
            sb.Append(";");

            WriteCodeLine(sb.ToString());
        }

        private static string GetArrayString(Array a)
        {
            var sb = new StringBuilder();
            bool first = true;
            foreach (object o in a)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                else
                {
                    first = false;
                }

                // Nested arrays recurse, so a jagged array becomes a MATLAB cell of rows, for
                // example {[1, 2], [3]}.
                if (o.GetType().IsArray)
                {
                    sb.Append(GetArrayString((Array)o));
                }
                else
                {
                    sb.Append(GetValueAsString(o));
                }
            }

            string s = sb.ToString();
            sb.Length = 0;

            // Strings and nested arrays go into a cell array in braces, everything else into a
            // numeric vector in brackets; an empty int array gives [].
            if (IsArrayOfArrays(a) || IsArrayOfStrings(a))
            {
                sb.AppendFormat("{{{0}}}", s);
            }
            else
            {
                sb.AppendFormat("[{0}]", s);
            }

            return sb.ToString();
        }

        private static bool IsArrayOfStrings(Array a)
        {
            // Only string[] counts here; an object[] that holds strings is written in brackets.
            return a.GetType().GetElementType().ToString().Equals("System.String");
        }

        private static bool IsArrayOfArrays(Array a)
        {
            // Only the first element is inspected, so mixed arrays are classified by their first
            // entry.
            if (a.Length > 0 && a.GetValue(0).GetType().IsArray)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses the <i>IWritable</i> element items of the list and parse elements and generates Matlab code.
        /// </summary>
        /// <param name="Name">The name of the list</param>
        /// <param name="List">The list itself</param>
        private void PrintList(string Name, IList<IWritable> List)
        {
            // An empty list is still written as an explicit empty field, so the field exists in
            // the struct.
            if (List.Count > 0)
            {
                int i = 0;
                foreach (IWritable element in List)
                {
                    // MATLAB indices are 1-based, so the counter is incremented before its first
                    // use.
                    i++;

                    string currentName = Name + "(" + i.ToString() + ")";
                    this.Print(currentName, element);
                }
            }
            else
            {
                string line = Name + " = [];";
                WriteCodeLine(line);
            }
        }

        /// <summary>
        /// Writes a title block as Matlab comment lines.
        /// </summary>
        /// <param name="title">The string of title which to put</param>
        private void PrintTitle(string title)
        {
            string separatorLine = new string('=', 70);
            WriteCodeLine(" ");
            WriteCodeLine("% " + separatorLine);
            WriteCodeLine("% " + title);
            WriteCodeLine("% " + separatorLine);
        }

        /// <summary>
        /// This method synchronizes the settings to the default state
        /// </summary>
        public override void ClearDataStructure()
        {
            // Also runs from the constructor, so every generator starts with these default
            // settings.
            base.ClearDataStructure();
            // The generator version in the settings is the version of this assembly.
            AssemblyName assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
            m_GeneratorSettings = new Internal.SLDataGeneratorSettings(
                            m_SendMessage,
                            "SLDataGenerator",
                            assemblyName.Version.ToString(),
                            ".",
                            String.Empty,
                            String.Empty,
                            "FRConfiguration",
                            String.Empty,
                            String.Empty,
                            String.Empty,
                            String.Empty,
                            false,
                            new Dictionary<int, string>(),
                            String.Empty,
                            String.Empty);
        }


    }
}
