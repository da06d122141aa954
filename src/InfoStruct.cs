/*
 * Builds the header attribute rows for one generation run in a fixed order: library identity,
 * project name and tool details from the settings, a constant file version, the current local
 * time, the platform, the network-file details and finally the user text. Network-file details
 * come from the first ECU configuration and the first FlexRay cluster in the FIBEX data structure.
 * The platform is the board type of the first master in the configuration data structure.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using System.IO;

namespace torneTec.FlexRayMM.SLDataGenerator
{
  internal class InfoStruct : IWritable
  {
    /// <summary>
    /// Source of library, project, tool and user-text values.
    /// </summary>
    private SLDataGeneratorSettings m_GeneratorSettings;
    /// <summary>
    /// Read only for ECU configuration and FlexRay cluster elements.
    /// </summary>
    private IDataStructure m_FIBEXDataStructure;
    /// <summary>
    /// Read only to find the master ECU used by Platform.
    /// </summary>
    private IDataStructure m_ConfigDataStructure;

    public InfoStruct(SLDataGeneratorSettings Settings,
      IDataStructure FIBEXDS, IDataStructure ConfigDS)
    {
      this.m_GeneratorSettings = Settings;
      this.m_FIBEXDataStructure = FIBEXDS;
      this.m_ConfigDataStructure = ConfigDS;
    }

    public IList<IAttributeRow> GetAttributeRows()
    {
      IList<IAttributeRow> rows =
        new System.Collections.Generic.List<IAttributeRow>();
      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "configGUID",
        m_GeneratorSettings.LibraryGUID,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "configName",
        m_GeneratorSettings.LibraryName,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "projectName",
        m_GeneratorSettings.ProjectName,
        RowType.String));

      // A fixed three-part version array that does not depend on the settings.
      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "mFileVersion",
        new uint[] { 1, 5, 0 },
        RowType.Array));

      // The library name plus "_data", so a library named "Lib" gives "Lib_data".
      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "mFileName",
        m_GeneratorSettings.LibraryName + "_data",
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "toolName",
        m_GeneratorSettings.ToolName,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "toolVersion",
        m_GeneratorSettings.ToolVersion,
        RowType.String));

      // Local time at the moment the rows are built, formatted day.month.year with a 24-hour
      // clock.
      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "generationTime",
        DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"),
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "platform",
        Platform,
        RowType.String));

      // Appends the network-file rows here, between platform and userText, which keeps the row
      // order fixed.
      InsertFIBEXDataInList(rows);

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "userText",
        m_GeneratorSettings.UserText,
        RowType.String));

      return rows;
    }

    private void InsertFIBEXDataInList(IList<IAttributeRow> Rows)
    {
      // Every value defaults to "" so all rows are written even when no ECU configuration exists.
      string fibexFileName = "";
      string fibexFileDate = "";
      string fibexSchemaVersion = "";
      string fibexElementShortName = "";
      string fibexElementLongName = "";
      string fibexRevLabel = "";
      string fibexFileFormat = "";

      IList<IElement> fibexElementList = 
        this.m_FIBEXDataStructure.GetElements(EElementType.EcuConfiguration);

      if (fibexElementList != null && fibexElementList.Count > 0)
      {
        // Path.GetFileName keeps only the file name, so "folder\net.xml" becomes "net.xml".
        fibexFileName = Path.GetFileName(
          (string)fibexElementList[0].GetParameter("ECUNetworkFileName").Value);
        // The stored time must be a boxed DateTime; it uses the same format as generationTime.
        fibexFileDate = ((DateTime)fibexElementList[0].GetParameter("ECUNetworkFileTime").Value).ToString("dd.MM.yyyy HH:mm:ss");
        fibexSchemaVersion = (string)fibexElementList[0].GetParameter("ECUNetworkFileVersion").Value;
        fibexElementShortName = fibexElementList[0].ShortName;
        fibexElementLongName = (string)fibexElementList[0].GetParameter("LongNameEn").Value;
        fibexRevLabel = (string)fibexElementList[0].GetParameter("RevisionLabel").Value;
        fibexFileFormat = (string)fibexElementList[0].GetParameter("ECUNetworkFileFormat").Value;
      }

      // Add FIBEXStructure Attribute Rows
      Rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexFileName",
        fibexFileName,
        RowType.String));

      Rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexFileDate",
        fibexFileDate,
        RowType.String));

      Rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexSchemaVersion",
        fibexSchemaVersion,
        RowType.String));

      Rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexShortName",
        fibexElementShortName,
        RowType.String));

      Rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexLongName",
        fibexElementLongName,
        RowType.String));

      Rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexRevLabel",
        fibexRevLabel,
        RowType.String));

      // The cluster row uses the short name of the first FlexRay cluster element.
      IElement p_FIBEXFlexRayCluster =
        this.m_FIBEXDataStructure.GetElements(EElementType.FlexrayCluster)[0];

      Rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexClusterName",
        p_FIBEXFlexRayCluster.ShortName,
        RowType.String));

      Rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexFileFormat",
        fibexFileFormat,
        RowType.String));
    }

    /// <summary>
    /// The name of the first master's BoardType enum member, or an empty string when there is no
    /// master.
    /// </summary>
    private string Platform
    {
      get
      {
        IList<IElement> p_MasterECU =
          this.m_ConfigDataStructure.GetElements(EElementType.Master);

        if (p_MasterECU != null && p_MasterECU.Count > 0)
        {
          ESupportedBoardType boardType =
            (ESupportedBoardType)p_MasterECU[0].GetParameter("BoardType").Value;

          return boardType.ToString();
        }
        return string.Empty;
      }
    }
  }
}
