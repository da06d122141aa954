/*
 * Builds the attribute rows of one SigStruct element for a signal instance, as seen through one
 * port. The constructor walks the configuration model from the signal instance to its bus signal,
 * then to the ECU signal and that signal's first coding. It caches these objects and fixes a
 * five-flag configuration list. GetAttributeRows then reads names, data types, the default value,
 * conversion data and value ranges from the cached objects, and turns each into a string, number
 * or array row. Port-dependent flags come from scanning sibling signal instances for a port on the
 * same ECU as the given port: all instances in the frame for NM frames, otherwise all instances of
 * the same signal. Equality and hashing use the element ID plus two of those flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    /// <summary>
    /// Supplies its data through the IWritable method GetAttributeRows. All model access goes
    /// through the BDASAccessors object passed to the constructor.
    /// </summary>
    internal class SignalStruct : IWritable
    {
        /// <summary>
        /// Signal instance this element describes; it is the starting point for every relation walk
        /// in the constructor and in the port flags.
        /// </summary>
        private IObjectBase m_ConfigSignalInstance;
        /// <summary>
        /// Port whose ECU selects which port settings apply. Whether it is an out port also decides
        /// which relation GenerateSLBlock scans.
        /// </summary>
        private IObjectBase m_ConfigPort;
        /// <summary>
        /// Short name of the bus signal followed by the ECU qualifier from NameExtension. It is
        /// written as the first row and is used in Equals and GetHashCode.
        /// </summary>
        private String elementID;

        /// <summary>
        /// Gateway to all model relations and data values; the static helpers below take it as a
        /// parameter instead of reading this field.
        /// </summary>
        private BDASAccessors accessorObj;
        private SLDataGeneratorSettings settings;
        
        
        /// <summary>
        /// Selects whether GetDataType and Is64BitDataType read the coding's coded data type or its
        /// physical data type.
        /// </summary>
        private enum DataType
        {
            Coded,
            Physical
        }


        /// <summary>
        /// 
        ///  &lt;SigStruct elementID="switchlevel_CFG$1"  &gt;
        ///     &lt;Attribute name="isVisible" value="1" type="0"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="signalName" value="switchlevel" type="1"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="signalDataType" value="uint8" type="1"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="physDataType" value="uint8" type="1"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="signalLength" value="8" type="0"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="signalHasValue" value="1" type="0"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="signalValue" value="0" type="1"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="statusSelected" value="0" type="0"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="validitySelected" value="0" type="0"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="signalNameExt" value="" type="1"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="fibexID" value="switchlevel_k_FR" type="1"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="dataTypeIsPhysical" value="0" type="0"&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="dataTypeIsChangeable" value="0" type="0"&gt;&lt;/Attribute&gt;
        ///     
        ///     &lt;Attribute name="dataTypeConvType" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="dataTypeConvOffset" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="dataTypeConvFactor" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="dataTypeConvMinValue" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="dataTypeConvMaxValue" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="physDataUnit" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     
        ///     &lt;Attribute name="signalMinValue" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="signalMaxValue" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="physMinValue" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="physMaxValue" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="validityName" type="4"&gt;&lt;AttArray&gt;&lt;/AttArray&gt;&lt;/Attribute&gt;
        ///     &lt;Attribute name="hasUpdateBit" type="0"&gt;&lt;/Attribute&gt;
        /// &lt;/SigStruct&gt;
        /// 
        /// </summary>
        public SignalStruct(IObjectBase ConfigSigInst, IObjectBase ConfigPort, SLDataGeneratorSettings Settings, BDASAccessors p_accessorObj)
        {
            this.accessorObj = p_accessorObj;
            this.settings = Settings;

            this.m_ConfigSignalInstance = ConfigSigInst;
            this.m_ConfigPort = ConfigPort;

            // Each relation step takes the first child, so a signal instance without a parent bus
            // signal makes First throw InvalidOperationException. GenerateValidityPort and
            // DataTypeIsPhysical also rely on the signal resolved here.
            configSignal = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgSignal.Children(m_ConfigSignalInstance).First();
            // NameExtension reads m_ConfigSignalInstance, so the field assignments above must come
            // before this line.
            elementID = accessorObj.BusCfgShortNameAccessor.GetValue(configSignal) + this.NameExtension;

            // The ECU signal supplies the block name and fibexID. Its first coding supplies the
            // data types, bit length, conversion data and range values for GetAttributeRows.
            ecuSignal = accessorObj.BusCfgSignalIfc.Relations.ECUSignalRef.Children(configSignal).First();
            ecuCoding = accessorObj.KMatrixSignalIfc.Relations.IsParentOfKMatrixCoding.Children(ecuSignal).First();
            
            // Computed last because the flags need configSignal, m_ConfigPort and the accessor.
            // The list is fixed here, while GetAttributeRows re-queries the same flags on each
            // call, so later model changes reach the rows but not SignalConfiguration.
            signalCfg = GetSignalConfiguration();
        }


        /// <summary>
        /// Packs five flags as 0 or 1 in a fixed order: SL block, validity port, read-status port,
        /// update-bit access, physical data type. Example: block generated, no validity port,
        /// read-status port on, update bit present and a coded type give [1, 0, 1, 1, 0]. A flag's
        /// position is its meaning, so reordering changes what readers of SignalConfiguration see.
        /// </summary>
        private List<int> GetSignalConfiguration()
        {

            List<int> list = new List<int>();
            list.Add(Convert.ToInt32(GenerateSLBlock));
            list.Add(Convert.ToInt32(GenerateValidityPort));
            list.Add(Convert.ToInt32(GenerateReadStatusPort));
            list.Add(Convert.ToInt32(HasUpdateBitAccess));
            list.Add(Convert.ToInt32(DataTypeIsPhysical()));
            return list;
        }

        #region properties

        /// <summary>
        /// Returns the SLBlockGeneration setting of the first port that matches. A match is a port
        /// of the same direction as m_ConfigPort, on one of the sibling signal instances, whose ECU
        /// is the same object as m_ConfigPort's ECU. Returns true when no port matches; a matching
        /// port with the setting unset makes Value throw.
        /// </summary>
        private bool GenerateSLBlock
        {
            get
            {
                IEnumerable<IObjectBase> configSigInstances;

                // For NM frames the siblings are all signal instances in the same frame, not only
                // the instances of this signal.
                if (IsNM())
                {
                    IObjectBase configFrame = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(m_ConfigSignalInstance).First();
                    configSigInstances = accessorObj.BusCfgFrameIfc.Relations.IsParentOfBusCfgSignalInstance.Children(configFrame);
                }
                else
                {


                    IObjectBase configSignal = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgSignal.Children(m_ConfigSignalInstance).First();
                    configSigInstances = accessorObj.BusCfgSignalIfc.Relations.IsParentOfBusCfgSignalInstance.Children(configSignal);
                }


                // ECU of the given port; it is compared by reference below, since == on an
                // interface type is reference equality.
                IObjectBase ecuPort = accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(m_ConfigPort).First();

                IRelationAccessor relAccessor;

                // Out ports are matched against out ports of the siblings; any other port kind is
                // matched against in ports.
                if (accessorObj.BusCfgOutPortIfc.CanHandleEntity(m_ConfigPort))
                    relAccessor = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgOutPort;
                else
                    relAccessor = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgInPort;

                foreach (IObjectBase configSigInstance in configSigInstances)
                {
                    IEnumerable<IObjectBase> ports = relAccessor.Children(configSigInstance);
                    foreach (IObjectBase port in ports)
                    {
                        // Only the first port found on the same ECU counts; later ports and
                        // instances are not examined.
                        if (accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(port).First() == ecuPort)
                            return accessorObj.BusCfgAbstractPortIfc.Data.SLBlockGeneration.GetValue(port).Value;
                    }
                }
                // Default when no sibling has a port of this direction on this ECU: the block is
                // generated.
                return true;
            }
        }

        /// <summary>
        /// Same sibling scan as GenerateSLBlock, but always over in ports whatever the direction of
        /// m_ConfigPort, reading ReadStatusPort. Defaults to false when no in port on the ECU is
        /// found.
        /// </summary>
        private bool GenerateReadStatusPort
        {
            get
            {

                IEnumerable<IObjectBase> configSigInstances;

                if (IsNM())
                {
                    IObjectBase configFrame = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(m_ConfigSignalInstance).First();
                    configSigInstances = accessorObj.BusCfgFrameIfc.Relations.IsParentOfBusCfgSignalInstance.Children(configFrame);
                }
                else
                {
                    IObjectBase configSignal = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgSignal.Children(m_ConfigSignalInstance).First();
                    configSigInstances = accessorObj.BusCfgSignalIfc.Relations.IsParentOfBusCfgSignalInstance.Children(configSignal);
                }
                IObjectBase ecuPort = accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(m_ConfigPort).First();


                foreach (IObjectBase configSigInstance in configSigInstances)
                {
                    IEnumerable<IObjectBase> inPorts = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgInPort.Children(configSigInstance);
                    foreach (IObjectBase inPort in inPorts)
                    {
                        if (accessorObj.BusCfgAbstractPortIfc.Relations.ECURef.Children(inPort).First() == ecuPort)
                            return accessorObj.BusCfgInPortIfc.Data.ReadStatusPort.GetValue(inPort).Value;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Read from the bus signal alone, so it is the same for every port and ECU that shares the
        /// signal.
        /// </summary>
        private bool GenerateValidityPort
        {
            get
            {
                return accessorObj.BusCfgSignalIfc.Data.ValidityPort.GetValue(configSignal).Value;
            }
        }

        /// <summary>
        /// Update-bit access is reported only when the block is generated, unlike HasUpdateBit,
        /// which reports the instance's update bit regardless.
        /// </summary>
        private bool HasUpdateBitAccess
        {
            get
            {
                return GenerateSLBlock && CommonHelper.HasSignalInstanceAnUpdateBit(m_ConfigSignalInstance, accessorObj);
            }
        }
        #endregion
        #region internal m_Properties
        /// <summary>
        /// ECU qualifier of the signal instance, appended to elementID and written as
        /// signalNameExt.
        /// </summary>
        internal String NameExtension
        {
            get
            {
                return CommonHelper.GetSignalECUQualifier(m_ConfigSignalInstance, accessorObj);
            }
        }

        /// <summary>
        /// Five-flag list built once in the constructor; see GetSignalConfiguration for the order.
        /// </summary>
        internal List<int> SignalConfiguration
        {
            get { return signalCfg; }
        }
        #endregion

        #region private m_Methods
        /// <summary>
        /// Follows the instance to its bus frame and that frame's ECU frame, then tests the content
        /// type. A missing relation makes First throw, and an unset content type makes Value throw.
        /// </summary>
        private bool IsNM()
        {
            IObjectBase configFrame = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(m_ConfigSignalInstance).First();
            IObjectBase ecuFrame = accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(configFrame).First();
            return accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(ecuFrame).Value == EFrameContentType.NmFrame;
        }


        #endregion

        #region IWriteable
        /// <summary>
        /// Rows come out in a fixed order with elementID first. Number rows take bools and ints;
        /// Array rows take string arrays that may be empty. Port flags and data values are read
        /// from the model again on every call.
        /// </summary>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> rows = new List<IAttributeRow>();

            rows.Add(AttributeRowFactory.CreateAttributeRow("elementID", this.elementID, RowType.String));
            
            // isVisible carries the SL block flag, so a signal with block generation off is still
            // written, with isVisible false.
            rows.Add(AttributeRowFactory.CreateAttributeRow("isVisible", this.GenerateSLBlock, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalName", GetSignalBlockName(ecuSignal, accessorObj), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalDataType", GetDataType(ecuCoding, DataType.Coded, accessorObj), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("physDataType", GetDataType(ecuCoding, DataType.Physical, accessorObj), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalLength", accessorObj.KMatrixCodingIfc.Data.CodedBitLength.GetValue(ecuCoding).Value, RowType.Number));
            // Always true: every element carries a signalValue row.
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalHasValue", true, RowType.Number));
            // Coded or physical default, chosen by the signal's default SL data type; types
            // counted as 64-bit are written as a byte list.
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalValue", GetDefaultDataValue(ecuCoding), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("statusSelected", this.GenerateReadStatusPort, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("validitySelected", this.GenerateValidityPort, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalNameExt", this.NameExtension, RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("fibexID", accessorObj.KMatrixSignalIfc.Data.Id.GetValue(ecuSignal), RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeIsPhysical", DataTypeIsPhysical(), RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeIsChangeable", DataTypeIsChangeable(ecuCoding, accessorObj), RowType.Number));
            // Each conversion row below holds one entry when a conversion type is known and none
            // otherwise, so these arrays always have the same length.
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeConvType", GetDataTypeConvType(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeConvOffset", GetDataTypeConvOffset(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeConvFactor", GetDataTypeConvFactor(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("physDataUnit", GetUnit(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeConvMinValue", GetDataTypeConvMinValue(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("dataTypeConvMaxValue", GetDataTypeConvMaxValue(ecuCoding, accessorObj), RowType.Array));
            // Range rows hold up to two entries, lined up with validityName: the min or max value
            // first, then the invalid value.
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalMinValue", GetCodedMinValue(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("signalMaxValue", GetCodedMaxValue(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("physMinValue", GetPhysicalMinValue(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("physMaxValue", GetPhysicalMaxValue(ecuCoding, accessorObj), RowType.Array));
            rows.Add(AttributeRowFactory.CreateAttributeRow("validityName", GetValidityNames(ecuCoding, accessorObj), RowType.Array));
            // Unlike the update-bit flag in SignalConfiguration, this row does not depend on SL
            // block generation.
            rows.Add(AttributeRowFactory.CreateAttributeRow("hasUpdateBit", this.HasUpdateBit, RowType.Number));
            return rows;
        }


        /// <summary>
        /// Picks the physical or coded default via DataTypeIsPhysical. It uses the byte-list form
        /// when the matching coding data type counts as 64-bit in Is64BitDataType, and the plain
        /// CommonHelper string otherwise.
        /// </summary>
        private String GetDefaultDataValue(IObjectBase coding)
        {
            string initValue;

            if (DataTypeIsPhysical())
            {
                if (Is64BitDataType(coding, DataType.Physical, accessorObj))
                    initValue = ConvertToUInt8Representation(accessorObj.BusCfgSignalIfc.Data.PhysicalDefaultValue.GetValue(configSignal));
                else
                    initValue = CommonHelper.ParameterValueToString(accessorObj.BusCfgSignalIfc.Data.PhysicalDefaultValue.GetValue(configSignal));
            }
            else
            {
                if (Is64BitDataType(coding, DataType.Coded, accessorObj))
                    initValue = ConvertToUInt8Representation(accessorObj.BusCfgSignalIfc.Data.CodedDefaultValue.GetValue(configSignal));
                else
                    initValue = CommonHelper.ParameterValueToString(accessorObj.BusCfgSignalIfc.Data.CodedDefaultValue.GetValue(configSignal));
            }

            return initValue;
        }

        /// <summary>
        /// Spreads a boxed Int64 or UInt64 into the eight bytes from BitConverter, in the machine's
        /// byte order, written in decimal between brackets and separated by spaces. Example on a
        /// little-endian machine: 258 gives [2 1 0 0 0 0 0 0]. Any other runtime type goes through
        /// ParameterValueToString, so a 64-bit coding whose default is not boxed as a 64-bit
        /// integer still yields its usual text.
        /// </summary>
        private static string ConvertToUInt8Representation(Object param64Bit)
        {
            StringBuilder strB = new StringBuilder();

            if (param64Bit.GetType() == typeof(Int64) || param64Bit.GetType() == typeof(UInt64))
            {
                // The boxed type picks the GetBytes overload; both give eight bytes, so an Int64
                // of -1 becomes [255 255 255 255 255 255 255 255].
                bool isInt64 = param64Bit.GetType() == typeof(Int64);
                strB.Append("[");

                byte[] bytes;
                if (isInt64)
                    bytes = System.BitConverter.GetBytes(Convert.ToInt64(param64Bit));
                else
                    bytes = System.BitConverter.GetBytes(Convert.ToUInt64(param64Bit));

                int i = 0;
                foreach (byte b in bytes)
                {
                    strB.Append(b.ToString());
                    i++;
                    // The separator goes only between bytes, so no space comes before the closing
                    // bracket.
                    if (i < bytes.Length)
                        strB.Append(" ");
                }
                strB.Append("]");
            }
            else
                strB.Append(CommonHelper.ParameterValueToString(param64Bit));

            return strB.ToString();
        }

        /// <summary>
        /// Returns the ECU signal's short name unchanged.
        /// </summary>
        private static String GetSignalBlockName(IObjectBase ECUSignal, BDASAccessors accessorObj)
        {
            StringBuilder blockNameColumn = new StringBuilder(accessorObj.KMatrixShortNameAccessor.GetValue(ECUSignal));
            return blockNameColumn.ToString();
        }

        /// <summary>
        /// Maps the coding's data type to its written name: Default becomes ASCII, Other stays
        /// Other, and every other value is its enum name in lower case, e.g. UInt64 gives uint64.
        /// An unset physical type gives an empty string, while an unset coded type makes Value
        /// throw.
        /// </summary>
        private static String GetDataType(IObjectBase ecuCoding, DataType dataTypeEnum, BDASAccessors accessorObj)
        {
            String dataTypeString;

            EDataTypes edatatype;
            if (dataTypeEnum == DataType.Coded)
            {
                edatatype = accessorObj.KMatrixCodingIfc.Data.CodedDataType.GetValue(ecuCoding).Value;
            }
            else
            {
                EDataTypes? dataType = accessorObj.KMatrixCodingIfc.Data.PhysicalDataType.GetValue(ecuCoding);

                if (!dataType.HasValue)
                    return "";

                edatatype = accessorObj.KMatrixCodingIfc.Data.PhysicalDataType.GetValue(ecuCoding).Value;
            }


            if (edatatype == EDataTypes.Default)
                dataTypeString = "ASCII";
            else if (edatatype == EDataTypes.Other)
                dataTypeString = "Other";
            else
                dataTypeString = edatatype.ToString().ToLower();

            return dataTypeString;
        }

        /// <summary>
        /// True for Default, UInt64, ByteArray, Other and Int64, the types whose default value goes
        /// through ConvertToUInt8Representation. False when the chosen data type is unset.
        /// </summary>
        private static bool Is64BitDataType(IObjectBase ecuCoding, DataType dataTypeEnum, BDASAccessors accessorObj)
        {
            EDataTypes edatatype;
            if (dataTypeEnum == DataType.Coded)
            {
                if (!accessorObj.KMatrixCodingIfc.Data.CodedDataType.GetValue(ecuCoding).HasValue)
                    return false;

                edatatype = accessorObj.KMatrixCodingIfc.Data.CodedDataType.GetValue(ecuCoding).Value;
            }
            else
            {
                EDataTypes? dataType = accessorObj.KMatrixCodingIfc.Data.PhysicalDataType.GetValue(ecuCoding);

                if (!dataType.HasValue)
                    return false;

                edatatype = accessorObj.KMatrixCodingIfc.Data.PhysicalDataType.GetValue(ecuCoding).Value;
            }

            return edatatype == EDataTypes.Default || edatatype == EDataTypes.UInt64 || edatatype == EDataTypes.ByteArray || edatatype == EDataTypes.Other || edatatype == EDataTypes.Int64;
        }

        /// <summary>
        /// Returns a zero- or one-element array holding the name for Identical, Linear or
        /// TextTable, the last written as Texttable. An unset conversion type, or any other enum
        /// value, gives an empty array. An empty result also empties the unit, factor, offset and
        /// conversion min/max rows.
        /// </summary>
        private static String[] GetDataTypeConvType(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();


            ECodedToPhysConversionType convFormulaEnum;

            ECodedToPhysConversionType? convType = accessorObj.KMatrixCodingIfc.Data.CodedToPhysConversionType.GetValue(ecuCoding);
            if (convType.HasValue)
            {
                convFormulaEnum = accessorObj.KMatrixCodingIfc.Data.CodedToPhysConversionType.GetValue(ecuCoding).Value;
                switch (convFormulaEnum)
                {
                    case ECodedToPhysConversionType.Identical:
                        listColumn.Add("Identical");
                        break;
                    case ECodedToPhysConversionType.Linear:
                        listColumn.Add("Linear");
                        break;
                    case ECodedToPhysConversionType.TextTable:
                        listColumn.Add("Texttable");
                        break;

                }
            }

            return listColumn.ToArray();
        }


        /// <summary>
        /// Gated on a known conversion type like the other conversion rows, so unit, factor and
        /// offset appear together or not at all.
        /// </summary>
        private static String[] GetUnit(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            if (GetDataTypeConvType(ecuCoding, accessorObj).Length > 0)
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.UnitDisplayName.GetValue(ecuCoding)));
            }

            return listColumn.ToArray();
        }

        private static String[] GetDataTypeConvFactor(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            if (GetDataTypeConvType(ecuCoding, accessorObj).Length > 0)
            {
                // The factor row carries the coding's N1 value.
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.N1.GetValue(ecuCoding)));
            }

            return listColumn.ToArray();
        }

        private static String[] GetDataTypeConvOffset(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            if (GetDataTypeConvType(ecuCoding, accessorObj).Length > 0)
            {
                // The offset row carries the coding's N0 value.
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.N0.GetValue(ecuCoding)));
            }

            return listColumn.ToArray();
        }


        /// <summary>
        /// Adds an empty-string entry so the array matches the other conversion arrays in length;
        /// no maximum is read from the coding.
        /// </summary>
        private static String[] GetDataTypeConvMaxValue(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();

            if (GetDataTypeConvType(ecuCoding, accessorObj).Length > 0)
            {
                listColumn.Add("");
            }

            return listColumn.ToArray();
        }

        /// <summary>
        /// Empty-string entry under the same gate as GetDataTypeConvMaxValue; no minimum is read
        /// from the coding.
        /// </summary>
        private static String[] GetDataTypeConvMinValue(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            if (GetDataTypeConvType(ecuCoding, accessorObj).Length > 0)
            {
                listColumn.Add("");
            }

            return listColumn.ToArray();
        }


        /// <summary>
        /// Uses the two-slot layout shared by the four range getters and GetValidityNames. Slot one
        /// is filled if any of the four min/max values is set; slot two holds the invalid value if
        /// a coded or physical invalid value is set. Example: with both ranges and both invalid
        /// values set, the result has two entries and validityName is [VALID, NOT-VALID]. With only
        /// invalid values set, it has one entry and validityName is [NOT-VALID].
        /// </summary>
        private static String[] GetPhysicalMinValue(IObjectBase ECUCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            if (SignalHasMinMaxValues(ECUCoding, accessorObj))
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.PhysicalMinValue.GetValue(ECUCoding)));
            }

            if (SignalHasInvalidValue(ECUCoding, accessorObj))
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.PhysInvalidValue.GetValue(ECUCoding)));
            }
            return listColumn.ToArray();
        }


        /// <summary>
        /// Same layout as GetPhysicalMinValue; the physical invalid value fills the second slot of
        /// both the min and max arrays.
        /// </summary>
        private static String[] GetPhysicalMaxValue(IObjectBase ECUCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            if (SignalHasMinMaxValues(ECUCoding, accessorObj))
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.PhysicalMaxValue.GetValue(ECUCoding)));
            }

            if (SignalHasInvalidValue(ECUCoding, accessorObj))
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.PhysInvalidValue.GetValue(ECUCoding)));
            }
            return listColumn.ToArray();
        }

        /// <summary>
        /// Coded counterpart of GetPhysicalMinValue, using the coded minimum and the coded invalid
        /// value.
        /// </summary>
        private static String[] GetCodedMinValue(IObjectBase ECUCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            if (SignalHasMinMaxValues(ECUCoding, accessorObj))
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.CodedMinValue.GetValue(ECUCoding)));
            }

            if (SignalHasInvalidValue(ECUCoding, accessorObj))
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.CodedInvalidValue.GetValue(ECUCoding)));
            }

            return listColumn.ToArray();
        }

        /// <summary>
        /// Coded maximum, then the coded invalid value, under the same two conditions.
        /// </summary>
        private static String[] GetCodedMaxValue(IObjectBase ECUCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            if (SignalHasMinMaxValues(ECUCoding, accessorObj))
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.CodedMaxValue.GetValue(ECUCoding)));
            }
            if (SignalHasInvalidValue(ECUCoding, accessorObj))
            {
                listColumn.Add(CommonHelper.ParameterValueToString(accessorObj.KMatrixCodingIfc.Data.CodedInvalidValue.GetValue(ECUCoding)));
            }

            return listColumn.ToArray();
        }

        /// <summary>
        /// Labels the slots of the range arrays in order: VALID when min/max values exist and
        /// NOT-VALID when an invalid value exists. Index i of validityName names index i of each
        /// range array.
        /// </summary>
        private static String[] GetValidityNames(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            List<String> listColumn = new List<String>();
            {
                if (SignalHasMinMaxValues(ecuCoding, accessorObj))
                {
                    listColumn.Add("VALID");
                }
                if (SignalHasInvalidValue(ecuCoding, accessorObj))
                {
                    listColumn.Add("NOT-VALID");
                }
            }
            return listColumn.ToArray();
        }

        /// <summary>
        /// Value throws if the flag is unset on the coding.
        /// </summary>
        private static bool IsPhysicalDataTypeUsable(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            return accessorObj.KMatrixCodingIfc.Data.IsPhysicalDataTypeUsable.GetValue(ecuCoding).Value;
        }

        /// <summary>
        /// Reads the signal's default SL data type, not the coding. It drives dataTypeIsPhysical,
        /// the fifth configuration flag and which default value GetDefaultDataValue writes.
        /// </summary>
        private bool DataTypeIsPhysical()
        {

            EDataTypeTypes dataTypeType = accessorObj.BusCfgSignalIfc.Data.DefaultSLDataType.GetValue(configSignal).Value;
            return EDataTypeTypes.Physical == dataTypeType;
        }

        /// <summary>
        /// A data type is reported as changeable exactly when the coding marks the physical data
        /// type as usable.
        /// </summary>
        private static bool DataTypeIsChangeable(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            return IsPhysicalDataTypeUsable(ecuCoding, accessorObj);
        }

        /// <summary>
        /// The element has an invalid value if either the coded or the physical invalid value is
        /// set.
        /// </summary>
        private static bool SignalHasInvalidValue(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            return
                accessorObj.KMatrixCodingIfc.Data.CodedInvalidValue.GetValue(ecuCoding) != null
                || accessorObj.KMatrixCodingIfc.Data.PhysInvalidValue.GetValue(ecuCoding) != null;
        }

        /// <summary>
        /// Any one of the four bounds being set counts, so a coding with only a physical maximum
        /// still gets a VALID slot.
        /// </summary>
        private static bool SignalHasMinMaxValues(IObjectBase ecuCoding, BDASAccessors accessorObj)
        {
            return
                accessorObj.KMatrixCodingIfc.Data.CodedMaxValue.GetValue(ecuCoding) != null
                || accessorObj.KMatrixCodingIfc.Data.CodedMinValue.GetValue(ecuCoding) != null
                || accessorObj.KMatrixCodingIfc.Data.PhysicalMaxValue.GetValue(ecuCoding) != null
                || accessorObj.KMatrixCodingIfc.Data.PhysicalMinValue.GetValue(ecuCoding) != null;
        }

        /// <summary>
        /// Update bit of the signal instance as 1 or 0 for the hasUpdateBit row, without the
        /// SL-block condition that HasUpdateBitAccess applies.
        /// </summary>
        private int HasUpdateBit
        {
            get
            {
                if (CommonHelper.HasSignalInstanceAnUpdateBit(m_ConfigSignalInstance, accessorObj))
                    return 1;

                return 0;
            }
        }
        #endregion

        #region Equality

        /// <summary>
        /// Two elements are equal when element ID, read-status flag and SL block flag match. The
        /// flags are re-queried from the model on each comparison, so equality can change if the
        /// model changes.
        /// </summary>
        public bool Equals(SignalStruct other)
        {
            return this.elementID.Equals(other.elementID)
                && this.GenerateReadStatusPort.Equals(other.GenerateReadStatusPort)
                && this.GenerateSLBlock.Equals(other.GenerateSLBlock);
        }

        #endregion

        #region object overrides
        public override bool Equals(object obj)
        {
            // The type test comes first, so null or another type gives false before the typed
            // Equals runs.
            return obj is SignalStruct && Equals((SignalStruct)obj);
        }

        public override int GetHashCode()
        {
            // Combines exactly the three values that Equals compares, so equal elements produce
            // the same hash.
            return this.elementID.GetHashCode()
                ^ this.GenerateReadStatusPort.GetHashCode()
                ^ this.GenerateSLBlock.GetHashCode();
        }
        #endregion
        /// <summary>
        /// Bus signal resolved in the constructor from m_ConfigSignalInstance.
        /// </summary>
        private IObjectBase configSignal;
        /// <summary>
        /// ECU signal of configSignal; source of the block name and fibexID.
        /// </summary>
        private IObjectBase ecuSignal;
        /// <summary>
        /// First coding of ecuSignal; every data type, conversion and range value written comes
        /// from it.
        /// </summary>
        private IObjectBase ecuCoding;
        /// <summary>
        /// Flags from GetSignalConfiguration, exposed through SignalConfiguration.
        /// </summary>
        private List<int> signalCfg;
    }
}
