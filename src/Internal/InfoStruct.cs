/*
 * Builds the header attribute rows for a generated data file. The rows carry generator settings, a
 * fixed file version, the generation time, the target platform, channel usage, a configuration id,
 * and descriptive data read from the first ECU network node and the first cluster. The constructor
 * works out channel usage and the configuration id once, while generation time, platform and the
 * FIBEX data are read again on each call to GetAttributeRows. GetAttributeRows fixes the row
 * order: settings, then platform and channel rows, then the FIBEX block appended by
 * InsertFIBEXDataInList, with userText last.
 */
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    internal class InfoStruct : IWritable
    {
        public InfoStruct(SLDataGeneratorSettings Settings,
                          IKMatrixData lkMatrixData,
                          IBusCfgData lbusCfgData,
                          BDASAccessors accessorObj)
        {
            m_GeneratorSettings = Settings;
            m_busCfgData = lbusCfgData;
            m_kMatrixData = lkMatrixData;
            m_accessorObj = accessorObj;

            // With more than one channel in use the count is 2 and the string is "AB". Otherwise
            // the count is 1, and "B" is chosen only when channel B is used, so any other
            // single-channel case reports "A".
            if (CommonDMChecker.MoreThanOneChannelIsUsed(lkMatrixData))
            {
                m_fibexDefinedChannels = 2;
                m_usedChannels = "AB";
            }
            else
            {
                m_fibexDefinedChannels = 1;
                if (CommonDMChecker.IsChannelB_Used(lkMatrixData))
                {
                    m_usedChannels = "B";
                }
                else
                {
                    m_usedChannels = "A";
                }
            }

            // Computed once here and reused unchanged by every later call to GetAttributeRows.
            m_configId = CommonHelper.GetConfigurationId(m_busCfgData, m_accessorObj);
        }

        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> rows = new List<IAttributeRow>();

            rows.Add(AttributeRowFactory.CreateAttributeRow("configGUID", m_GeneratorSettings.LibraryGUID, RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("configName", m_GeneratorSettings.LibraryName, RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("projectName", m_GeneratorSettings.ProjectName, RowType.String));
            // The file version is fixed at 3.0.0, emitted as a three-element array row regardless
            // of settings.
            rows.Add(AttributeRowFactory.CreateAttributeRow("mFileVersion", new uint[] { 3, 0, 0 },   RowType.Array));
            // The data file name is the library name plus "_data": a library named "Demo" gives
            // "Demo_data".
            rows.Add(AttributeRowFactory.CreateAttributeRow("mFileName", m_GeneratorSettings.LibraryName + "_data", RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("toolName", m_GeneratorSettings.ToolName, RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("toolVersion", m_GeneratorSettings.ToolVersion, RowType.String));


            // Uses local time in day-first format, matching the FIBEX file date format, so each
            // call stamps a fresh time.
            string dateString = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
            rows.Add(AttributeRowFactory.CreateAttributeRow("generationTime", dateString, RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("platform", Platform,         RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("fibexDefinedChannels", m_fibexDefinedChannels, RowType.Number));
            rows.Add(AttributeRowFactory.CreateAttributeRow("usedChannels", m_usedChannels,                 RowType.String));
            rows.Add(AttributeRowFactory.CreateAttributeRow("configID" , m_configId,                        RowType.Number));

            // Keeps the FIBEX rows between configID and userText in the output order.
            InsertFIBEXDataInList(rows);

            rows.Add(AttributeRowFactory.CreateAttributeRow("userText", m_GeneratorSettings.UserText, RowType.String));
            
            return rows;
        }

        private void InsertFIBEXDataInList(IList<IAttributeRow> Rows)
        {
            // Defaults of empty strings mean all eight FIBEX rows are still emitted when there is
            // no ECU network node.
            string fibexFileName = "";
            string fileDate = "";
            string fileVersion = "";
            string shortName = "";
            string longName = "";
            string revLabel = "";
            string fileFormat = "";

            var ecuNetwork = m_kMatrixData.Entities.Root.TopNodes;
            // Only the first network node is read; any further nodes are ignored.
            if (ecuNetwork != null && ecuNetwork.Count() > 0)
            {
                fibexFileName = Path.GetFileName(m_accessorObj.KMatrixRootIfc.Data.ECUNetworkFileName.GetValue(ecuNetwork.First()));
                // GetValue here yields a nullable date; a network file with no time stored leaves
                // the date empty.
                fileDate      = m_accessorObj.KMatrixRootIfc.Data.ECUNetworkFileTime.GetValue(ecuNetwork.First())?.ToString("dd.MM.yyyy HH:mm:ss") ?? "";
                fileVersion   = m_accessorObj.KMatrixRootIfc.Data.ECUNetworkFileVersion.GetValue(ecuNetwork.First());
                shortName     = m_accessorObj.BusCfgShortNameAccessor.GetValue(ecuNetwork.First());
                longName      = m_accessorObj.KMatrixRootIfc.Data.LongNameEn.GetValue(ecuNetwork.First());
                revLabel      = m_accessorObj.KMatrixRootIfc.Data.RevisionLabel.GetValue(ecuNetwork.First());
                fileFormat    = m_accessorObj.KMatrixRootIfc.Data.ECUNetworkFileFormat.GetValue(ecuNetwork.First());
            }

            // Unlike the network block, this has no empty check, so at least one cluster node is
            // required or First throws.
            var cluster = m_kMatrixData.Entities.Cluster.TopNodes.First();

            string clusterName = m_accessorObj.BusCfgShortNameAccessor.GetValue(cluster);


            Rows.Add(AttributeRowFactory.CreateAttributeRow("fibexFileName",     fibexFileName, RowType.String));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("fibexFileDate",     fileDate, RowType.String));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("fibexSchemaVersion",fileVersion, RowType.String));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("fibexShortName",    shortName, RowType.String));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("fibexLongName",     longName, RowType.String));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("fibexRevLabel",     revLabel, RowType.String));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("fibexClusterName",  clusterName,RowType.String));
            Rows.Add(AttributeRowFactory.CreateAttributeRow("fibexFileFormat",   fileFormat, RowType.String));
        }

        private string Platform
        {
            get
            {
                // Requires at least one ECU node with a board type set; otherwise First or Value
                // throws.
                var ecu = m_accessorObj.BusCfgDataIfc.Entities.ECU.TopNodes.First();

                var boardType = m_accessorObj.BusCfgDataIfc.Entities.ECU.Data.BoardType.GetValue(ecu).Value;

                switch (boardType)
                {
                    //Scalexio has the "worng" namen in BusCfgData - not really SCALEXIO
                    case ESupportedBoardType.SCALEXIO_BUSAPP: return "SCALEXIO";

                    // Any other board type is reported by its enum name as written.
                    default: return boardType.ToString();
                }
            }
        }

        private SLDataGeneratorSettings m_GeneratorSettings;
        /// <summary>
        /// Either 1 or 2, emitted as the fibexDefinedChannels number row.
        /// </summary>
        private uint m_fibexDefinedChannels;
        /// <summary>
        /// One of "A", "B" or "AB", set in the constructor.
        /// </summary>
        private string m_usedChannels;
        private uint m_configId;

        private BDASAccessors          m_accessorObj;
        private IBusCfgData            m_busCfgData;
        private IKMatrixData           m_kMatrixData;
    }
}
