/*
 * Describes one ECU for XCP output: its short name, whether it is the cluster's XCP master, and a
 * sorted list of its XCP frames. The constructor does all the work up front. It collects the DAQ
 * and STIM frames reachable through the ECU's ports and wraps each in an XcpECUFrameStruct that
 * also receives the shared xcpFrameList. It then sorts those wrappers and fixes the master flag.
 * GetAttributeRows only reads these stored results, and ECU entries sort by their K-matrix short
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using TorneTec.Hbc.Data;
using System.Linq;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
  internal class XcpECUStruct : IWritable, IComparable<XcpECUStruct>, IComparable
  {
    #region Constructor
    public XcpECUStruct(IKMatrixData kMatrixData, IObjectBase ecu, IList<IWritable> xcpFrameList, BDASAccessors accessorObj)
    {
      this.ecu = ecu;
      this.xcpFrameList = xcpFrameList;
      this.kMatrixData = kMatrixData;
      this.accessorObj = accessorObj;
      // xcpFrames must exist before CreateXcpECUFrameStructure runs, because that method adds to
      // it.
      this.xcpFrames = new List<IWritable>();
      this.CreateXcpECUFrameStructure();
      
      this.isXCPMaster = IsECUConfiguredAsMaster();
      
    }

    /// <summary>
    /// Returns 1 when the ECU's Id string equals the XCP master node id of the first
    /// bus-configuration cluster, compared ordinally, and 0 otherwise. First throws
    /// InvalidOperationException if there is no cluster.
    /// </summary>
    private uint IsECUConfiguredAsMaster()
    {
      IObjectBase cluster = accessorObj.BusCfgClusterIfc.TopNodes.First();
      string nodeIdMasterString = accessorObj.BusCfgClusterIfc.Data.XCPMasterNodeId.GetValue(cluster);

      string nodeId = accessorObj.BusCfgEcuIfc.Data.Id.GetValue(ecu);

      if (nodeId.Equals(nodeIdMasterString))
        return 1;

      return 0;
    }

    #endregion Constructor

    #region IComparable<XcpECUStruct> Members

    /// <summary>
    /// Uses string.CompareTo on the two short names, which is a culture-sensitive comparison.
    /// </summary>
    public int CompareTo(XcpECUStruct other)
    {
      string thisName = accessorObj.KMatrixShortNameAccessor.GetValue(ecu);
      string otherName = accessorObj.KMatrixShortNameAccessor.GetValue(other.ecu);

      return thisName.CompareTo(otherName);
    }

    #endregion

    #region IComparable Members

    public int CompareTo(object obj)
    {
      XcpECUStruct other = obj as XcpECUStruct;
      // Returns 1 for null or any non-XcpECUStruct, so such objects sort before this instance.
      return other != null ? this.CompareTo(other) : 1;
    }

    #endregion

    #region IWritable Members

    public IList<IAttributeRow> GetAttributeRows()
    {
      IList<IAttributeRow> ret = new List<IAttributeRow>();
      ret.Add(AttributeRowFactory.CreateAttributeRow("name", accessorObj.KMatrixShortNameAccessor.GetValue(ecu), RowType.String));
      ret.Add(AttributeRowFactory.CreateAttributeRow("isXCPMaster", isXCPMaster, RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("xcpFrame", xcpFrames, RowType.Array));
      return ret;
    }

    #endregion

    /// <summary>
    /// The sort uses the frame structs' own comparison, so the written order follows that
    /// comparison rather than the order in which ports and frames were visited.
    /// </summary>
    private void CreateXcpECUFrameStructure()
    {
      foreach (IObjectBase xcpFrame in GetHandledXCPFrames())
      {
        XcpECUFrameStruct xcpECUFrame = new XcpECUFrameStruct(kMatrixData, xcpFrame, ecu, xcpFrameList, accessorObj);
        xcpFrames.Add(xcpECUFrame);
      }
      ((List<IWritable>)xcpFrames).Sort();
    }

    /// <summary>
    /// Visits each port of the ECU and each frame under that port, keeping frames whose content
    /// type is XCP DAQ or XCP STIM. A frame reached through two ports is added only once, because
    /// the Contains check skips repeats.
    /// </summary>
    private IList<IObjectBase> GetHandledXCPFrames()
    {
      IList<IObjectBase> handledFrames = new List<IObjectBase>();
      IEnumerable<IObjectBase> ports = accessorObj.KMatrixECUIfc.Relations.IsParentOfKMatrixAbstractPort.Children(ecu);
      foreach (IObjectBase port in ports)
      {
        IEnumerable<IObjectBase> frames = accessorObj.KMatrixAbstractPortIfc.Relations.IsParentOfKMatrixFrame.Children(port);
        foreach (IObjectBase frame in frames)
        {
          EFrameContentType frameContentType = accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(frame).Value;
          if (frameContentType == EFrameContentType.UseAsXCPDAQ || frameContentType == EFrameContentType.UseAsXCPSTIM)
          {
            if (!handledFrames.Contains(frame))
              handledFrames.Add(frame);
          }
        }
      }
      return handledFrames;
    }

    #region Data

    private IObjectBase ecu;
    private IList<IWritable> xcpFrameList;
    private IList<IWritable> xcpFrames;
    private uint isXCPMaster;
    private IKMatrixData kMatrixData;
    private BDASAccessors accessorObj;

    #endregion
  }
}
