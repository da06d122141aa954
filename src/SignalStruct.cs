/*
 * Describes one configured signal instance as seen from one config port and turns it into a list
 * of named attribute rows: element ID, visibility, coded and physical data types, ranges,
 * conversion settings and port selections. The constructor fixes the element ID from the config
 * signal's short name plus a name extension. The other values are read from the element graph each
 * time GetAttributeRows or the flag properties run. Sending ECUs are found by walking from a
 * signal instance up through PDU and frame instances to the ECU, and this decides whether the name
 * gets an ECU suffix. Equality and hashing use the element ID and the two port flags.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;


namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class SignalStruct : IWritable
    {

        public SignalStruct(IElement ConfigSigInst, IElement ConfigPort, SLDataGeneratorSettings Settings)
        {
            this.settings = Settings;
            this.m_ConfigSignalInstance = ConfigSigInst;
            this.m_ConfigPort = ConfigPort;

            // The ID is fixed here, so later changes to the graph do not alter it.
            IElement configSignal = this.m_ConfigSignalInstance.GetParents(EElementType.ConfigSignal)[0];
            this.elementID = configSignal.ShortName + this.NameExtension;
        }

        /// <summary>
        /// Finds the SLBlockGeneration flag on the port that has the same type as this object's
        /// port and belongs to the same ECU. For NM frames the candidate config ports sit under the
        /// config frame; otherwise they sit under the config signal. The first port whose ECURef
        /// matches wins, and with no match the block is generated (true).
        /// </summary>
        private bool GenerateSLBlock
        {
            get
            {
                IList<IElement> configPorts;
                if (this.IsNM())
                {
                    IElement configFrame = this.m_ConfigSignalInstance.GetParents(EElementType.ConfigFrame)[0];
                    configPorts = configFrame.GetChilds(EElementType.ConfigPort);
                }
                else
                {
                    IElement configSignal = this.m_ConfigSignalInstance.GetParents(EElementType.ConfigSignal)[0];
                    configPorts = configSignal.GetChilds(EElementType.ConfigPort);
                }

                IElement portEcu = this.m_ConfigPort.GetParameter("ECURef").Value as IElement;

                foreach (IElement configPort in configPorts)
                {
                    foreach (IElement curPort in configPort.GetParents(m_ConfigPort.Type))
                    { 
                        // The == compares references, because Value is an object, so a match needs
                        // the very same ECU element.
                        if (curPort.GetParameter("ECURef").Value == portEcu)
                        {
                            return (bool)curPort.GetParameter("SLBlockGeneration").Value;
                        }
                    }
                }

                return true;
            }
        }


        /// <summary>
        /// Does the same lookup as GenerateSLBlock but always searches ReceiveConfigPort parents,
        /// whatever this port's type, and reads ReadStatusPort. It defaults to false when no port
        /// of the same ECU is found.
        /// </summary>
        private bool GenerateReadStatusPort
        {
            get
            {
                IList<IElement> configPorts;

                if (this.IsNM())
                {
                    IElement configFrame = this.m_ConfigSignalInstance.GetParents(EElementType.ConfigFrame)[0];
                    configPorts = configFrame.GetChilds(EElementType.ConfigPort);
                }
                else
                {
                    IElement configSignal = this.m_ConfigSignalInstance.GetParents(EElementType.ConfigSignal)[0];
                    configPorts = configSignal.GetChilds(EElementType.ConfigPort);
                }

                IElement portEcu = this.m_ConfigPort.GetParameter("ECURef").Value as IElement;

                foreach (IElement configPort in configPorts)
                {
                    foreach (IElement curPort in configPort.GetParents(EElementType.ReceiveConfigPort))
                    {
                        if (curPort.GetParameter("ECURef").Value == portEcu)
                        {
                            return (bool)curPort.GetParameter("ReadStatusPort").Value;
                        }
                    }
                }

                return false;
            }
        }


        /// <summary>
        /// Gives "_&lt;" + the sending ECU's short name + "&gt;" for NM frames. For other signals
        /// it gives that suffix only when another ECU also sends an instance of the same ECU
        /// signal, and the empty string otherwise. Example: if ECUs A and B both send Speed, the
        /// instance from A gets Speed_&lt;A&gt;; a signal sent only by A stays Speed.
        /// </summary>
        internal string NameExtension
        {
            get
            {
                IElement ecu = GetSendingECUFromConfigSigInst(this.m_ConfigSignalInstance);

                if (this.IsNM())
                {
                    return "_<" + ecu.ShortName + ">";
                }
                if ((ecu != null) && this.IsSendedInMoreThanThisECU(ecu))
                {
                    return "_<" + ecu.ShortName + ">";
                }

                return "";
            }
        }
        
        private bool IsNM()
        {
            IElement configFrame = this.m_ConfigSignalInstance.GetParents(EElementType.ConfigFrame)[0];
            IElement ecuFrame = configFrame.GetParameter("ECUFrameRef").Value as IElement;
            return ((EFrameContentType)ecuFrame.GetParameter("FrameContentType").Value) == EFrameContentType.NM;
        }

        /// <summary>
        /// Walks every ECUSignalInstance of the referenced ECU signal and returns true as soon as
        /// one has a sending ECU other than ecu, compared by reference. Instances with no frame
        /// instance have a null sender and are skipped.
        /// </summary>
        private bool IsSendedInMoreThanThisECU(IElement ecu)
        {
            IElement configSignal = this.m_ConfigSignalInstance.GetParents(EElementType.ConfigSignal)[0];
            IElement ecuSignal = configSignal.GetParameter("ECUSignalRef").Value as IElement;

            foreach(IElement ecuSignalInst in ecuSignal.GetChilds(EElementType.ECUSignalInstance))
            {
                IElement ecusender = GetSendingECUFromEcuSigInst(ecuSignalInst);
                if (ecusender != null && ecusender != ecu)
                    return true;
            }

            return false;
        } 

        
        private static IElement GetSendingECUFromConfigSigInst(IElement configSignalInstance)
        {
            IElement ecuSignalInstance = configSignalInstance.GetParameter("ECUSignalInstanceRef").Value as IElement;
            return GetSendingECUFromEcuSigInst(ecuSignalInstance);
        }

        /// <summary>
        /// Follows the first ECUPDUInstance parent, then its first ECUFrameInstance, then that
        /// instance's first ECU. Returns null when the PDU instance is not placed in any frame
        /// instance, which callers treat as no known sender.
        /// </summary>
        private static IElement GetSendingECUFromEcuSigInst(IElement ecuSignalInstance)
        {
            IElement ecuPduInstance = ecuSignalInstance.GetParents(EElementType.ECUPDUInstance)[0];
            IList<IElement> ecuFrameInsts = ecuPduInstance.GetParents(EElementType.ECUFrameInstance);
            if (ecuFrameInsts != null && ecuFrameInsts.Count > 0)
            {
                IElement ecu_ = ecuFrameInsts[0].GetParents(EElementType.ECU)[0];
                return ecu_;
            }
            return null;
        }


        /// <summary>
        /// Selects whether GetDataType reads the CodedDataType parameter or the PhysicalDataType
        /// parameter.
        /// </summary>
        private enum DataType
        {
            Coded,
            Physical
        };



        /// <summary>
        /// Builds the rows in a fixed order, and boolean values go out as Number rows. All coding
        /// values come from the first ECUSignalCoding child of the ECU signal that the config
        /// signal references.
        /// </summary>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> rows = new List<IAttributeRow>();

            IElement configSignal = this.m_ConfigSignalInstance.GetParents(EElementType.ConfigSignal)[0];
            IElement ECUSignal = (IElement)configSignal.GetParameter("ECUSignalRef").Value;
            IElement ECUCoding = ECUSignal.GetChilds(EElementType.ECUSignalCoding)[0];

            rows.Add(AttributeRowFactory.CreateAttributeRow("elementID", this.elementID, RowType.String));

            
            rows.Add(AttributeRowFactory.CreateAttributeRow("isVisible", GenerateSLBlock, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalName", GetSignalBlockName(ECUSignal), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalDataType", GetDataType(ECUCoding, DataType.Coded), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalMinValue", GetCodedMinValue(ECUCoding), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalMaxValue", GetCodedMaxValue(ECUCoding), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalLength", ECUCoding.GetParameter("CodedBitLength").Value, RowType.Number));
            // Both rows are constant (false and 0) for every signal.
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalHasValue", false, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalValue", 0, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("statusSelected", GenerateReadStatusPort, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("validitySelected", configSignal.GetParameter("ValidityPort").Value, RowType.Number));
            // Recomputed from the graph, so it matches the suffix inside elementID only while the
            // sending ECUs are unchanged since construction.
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalNameExt", NameExtension, RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("fibexID", ECUSignal.Id, RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeIsPhysical", DataTypeIsPhysical(ECUCoding), RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeIsChangeable", DataTypeIsChangeable(ECUCoding), RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeConvType", GetDataTypeConvType(ECUCoding), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeConvOffset", GetDataTypeConvOffset(ECUCoding), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeConvFactor", GetDataTypeConvFactor(ECUCoding), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("physDataType", GetDataType(ECUCoding, DataType.Physical), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("physDataUnit", GetUnit(ECUCoding), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("physMinValue", GetPhysicalMinValue(ECUCoding), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("physMaxValue", GetPhysicalMaxValue(ECUCoding), RowType.String));

            return rows;
        }


        private string GetSignalBlockName(IElement ECUSignal)
        {
            StringBuilder signalBlockName = new StringBuilder(ECUSignal.ShortName);
            return signalBlockName.ToString();
        }

        private String GetDirection()
        {
            if ((bool)this.m_ConfigPort.GetParameter("IsMonitored").Value)
            {
                return "read";
            }

            if (this.m_ConfigPort.Type == EElementType.ReceiveConfigPort)
            {
                return "read";
            }

            return "write";
        }


        /// <summary>
        /// Turns the EDataTypes value into its lower-case enum name, except ASCII and Other, which
        /// keep their casing. Only the physical type may be absent, and in that case the result is
        /// the empty string.
        /// </summary>
        private string GetDataType(IElement ECUCoding, DataType dataTypeEnum)
        {
            EDataTypes signalType;

            if (dataTypeEnum == DataType.Coded)
            {
                signalType = (EDataTypes)ECUCoding.GetParameter("CodedDataType").Value;

            }
            else
            {
                // Look for PhysicalDataType
                object physicalDataTypeAttr = ECUCoding.GetParameter("PhysicalDataType").Value;

                if (physicalDataTypeAttr == null)
                {
                    return "";
                }
                else
                {
                    signalType = (EDataTypes)physicalDataTypeAttr;
                }

            }

            string sltype = (signalType == EDataTypes.ASCII) ? "ASCII" :
                            (signalType == EDataTypes.Other) ? "Other" :
                                   signalType.ToString().ToLower();

            return sltype;
        }

        /// <summary>
        /// Returns null both when the parameter is absent and when the value is not one of the
        /// three handled conversion types. TextTable is written as "Texttable".
        /// </summary>
        private string GetDataTypeConvType(IElement ECUCoding)
        {
            object ctpAtr = ECUCoding.GetParameter("CodedToPhysConversionType").Value;
            string convType;

            if (ctpAtr != null)
            {
                switch ((ECodedToPhysConversionType)ctpAtr)
                {
                    case ECodedToPhysConversionType.Identical:
                        convType = "Identical";
                        break;
                    case ECodedToPhysConversionType.Linear:
                        convType = "Linear";
                        break;
                    case ECodedToPhysConversionType.TextTable:
                        convType = "Texttable";
                        break;
                    default:
                        convType = null;
                        break;
                }

                return convType;
            }

            return null;
        }

        /// <summary>
        /// This getter and the three that follow return the value's ToString() text, or null when
        /// the value is absent. The rows then carry null rather than an empty string.
        /// </summary>
        private string GetPhysicalMinValue(IElement ECUCoding)
        {
            object physicalMinValue = ECUCoding.GetParameter("PhysicalMinValue").Value;
            if (physicalMinValue != null)
            {
                return physicalMinValue.ToString();
            }
            return null;

        }
        
        
        private string GetPhysicalMaxValue(IElement ECUCoding)
        {
            object physicalMaxValue = ECUCoding.GetParameter("PhysicalMaxValue").Value;
            if (physicalMaxValue != null)
            {
                return physicalMaxValue.ToString();
            }
            return null;
        }

        private string GetCodedMinValue(IElement ECUCoding)
        {
            object codedMinValue = ECUCoding.GetParameter("CodedMinValue").Value;
            if (codedMinValue != null)
            {
                return codedMinValue.ToString();
            }
            return null;
            
        }

        private string GetCodedMaxValue(IElement ECUCoding)
        {
            object codedMaxValue = ECUCoding.GetParameter("CodedMaxValue").Value;
            if (codedMaxValue != null)
            {
                return codedMaxValue.ToString();
            }
            return null;
        
            
        }

        private bool IsPhysicalDataTypeUsable(IElement ECUCoding)
        {
            return (bool)ECUCoding.GetParameter("IsPhysicalDataTypeUsable").Value;

        }

        /// <summary>
        /// The type counts as physical only when the settings enable physical types and the coding
        /// allows them. The non-short-circuit &amp; reads IsPhysicalDataTypeUsable even when the
        /// setting is off.
        /// </summary>
        private bool DataTypeIsPhysical(IElement ECUCoding)
        {
            return (this.settings.UsePhysicalDataType & IsPhysicalDataTypeUsable(ECUCoding));
        }

        /// <summary>
        /// Depends only on the coding and ignores the UsePhysicalDataType setting.
        /// </summary>
        private bool DataTypeIsChangeable(IElement ECUCoding)
        {
            return IsPhysicalDataTypeUsable(ECUCoding);
        }


        /// <summary>
        /// This getter and the two after it return the empty string when the value is not a string,
        /// whereas the range getters return null.
        /// </summary>
        private static string GetUnit(IElement ecuCoding)
        {
            return ecuCoding.GetParameter("UnitDisplayName").Value as string ?? string.Empty;
        }

        private static string GetDataTypeConvFactor(IElement ecuCoding)
        {
            return ecuCoding.GetParameter("N1").Value as string ?? string.Empty;
        }

        private static string GetDataTypeConvOffset(IElement ecuCoding)
        {
            return ecuCoding.GetParameter("N0").Value as string ?? string.Empty;
        }

        /// <summary>
        /// Compares the fixed elementID and both flags, and the flags are recomputed from the
        /// element graph on every call. GetHashCode uses the same three values, so equal objects
        /// hash equally.
        /// </summary>
        public bool Equals(SignalStruct other)
        {
            return (this.elementID.Equals(other.elementID) && this.GenerateReadStatusPort.Equals(other.GenerateReadStatusPort) && this.GenerateSLBlock.Equals(other.GenerateSLBlock));
        }


        public override bool Equals(object obj)
        {
            if (obj is SignalStruct)
            {
                return this.Equals((SignalStruct)obj);
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// The bool hashes are 1 or 0, so each can only flip the low bit of the element ID hash.
        /// When both flags are true they cancel out, and the ID hash is returned unchanged.
        /// </summary>
        public override int GetHashCode()
        {
            return this.elementID.GetHashCode() ^ this.GenerateReadStatusPort.GetHashCode() ^ this.GenerateSLBlock.GetHashCode();
        }



        IElement m_ConfigSignalInstance;
        IElement m_ConfigPort;
        private string elementID;
        SLDataGeneratorSettings settings;
    }
    
}
