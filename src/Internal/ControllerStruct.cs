/*
 * Turns one FlexRay controller object from the bus configuration into a flat list of named
 * attribute rows for output, reading every value on demand through the shared accessor object. The
 * constructor stores references and computes once whether the K-matrix uses more than one channel.
 * Everything else is read when GetAttributeRows runs, so the rows reflect the data model at that
 * moment. The private properties each supply a single value, while the sync and buffer helpers
 * walk the controller's child buffers and their frames. Instances sort by board number, then by
 * controller number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
  internal class ControllerStruct : IWritable, IComparable<ControllerStruct>, IComparable
  {
    private IObjectBase m_Controller;
    private bool m_isMultiChannelProject;

    /// <summary>
    /// The multi-channel flag is fixed here. TermEnable later uses it to decide whether a single
    /// channel's termination is copied onto the other slot.
    /// </summary>
    public ControllerStruct(IKMatrixData lkMatrixData, IBusCfgData lbusCfgData, IObjectBase Controller, BDASAccessors p_accessorObj)
    {
      m_accessorObj = p_accessorObj;
      m_Controller = Controller;
      m_busCfgData = lbusCfgData;
      m_isMultiChannelProject = CommonDMChecker.MoreThanOneChannelIsUsed(lkMatrixData);
    }

    #region IWritable Members

    /// <summary>
    /// Rows appear in the order of the Add calls. elementID and controllerName carry the same
    /// value: the controller short name with the config postfix appended. bufferNo is the
    /// configured BuffersNumber, whereas bufferCount counts the child buffers actually linked to
    /// the controller, so the two can differ.
    /// </summary>
    public IList<IAttributeRow> GetAttributeRows()
    {
      IList<IAttributeRow> ret = new List<IAttributeRow>();
      string configId = CommonDMChecker.GetConfigIdAsVariablePostfix(m_busCfgData);
      ret.Add(AttributeRowFactory.CreateAttributeRow("elementID", m_accessorObj.BusCfgShortNameAccessor.GetValue(m_Controller) + configId, RowType.String));
      ret.Add(AttributeRowFactory.CreateAttributeRow("controllerName", m_accessorObj.BusCfgShortNameAccessor.GetValue(m_Controller) + configId, RowType.String));
      ret.Add(AttributeRowFactory.CreateAttributeRow("controllerNo", ControllerNo, RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("boardNo", BoardNo, RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("controllerModule", ControllerModule, RowType.String));
      ret.Add(AttributeRowFactory.CreateAttributeRow("IOBoardType", IOBoardType, RowType.String));
      ret.Add(AttributeRowFactory.CreateAttributeRow("bufferNo", BuffersNumber, RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("termEnable", TermEnable, RowType.Array));
      ret.Add(AttributeRowFactory.CreateAttributeRow("wusCount", WUSCount, RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("wusTxLow", WUSTxLow, RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("wusTxIdle", WUSTxIdle, RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("bufferCount", GetNumUsedBuffers(), RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("isSync", ControllerIsSync(), RowType.Number));
      ret.Add(AttributeRowFactory.CreateAttributeRow("isStartup", ControllerIsStartupSync(), RowType.Number));
      return ret;
    }
    #endregion

    #region private Properties
    /// <summary>
    /// Index 0 holds channel A and index 1 holds channel B. A slot stays -1 when no linked channel
    /// sets it, and any channel name other than 'A' is treated as B.
    /// </summary>
    private int[] TermEnable
    {
      get
      {
        //Damit es hier nichts über die KMatrix gibt, schreibe ich erstmal ein paar ifs
        int[] termEnable = new int[] {-1, -1}; // -1 = N/A 
        IEnumerable<IObjectBase> channels = m_accessorObj.BusCfgDataCcIfc.Relations.IsChildOfBusCfgChannel.Children(m_Controller);
        int terminationMode = Convert.ToInt32(m_accessorObj.BusCfgDataCcIfc.Data.TerminationMode.GetValue(m_Controller));
        bool isMonoChannel = channels.Count() == 1;
        foreach (IObjectBase channel in channels)
        {
          char channelName = m_accessorObj.BusCfgChannelIfc.Data.FlexRayChannelName.GetValue(channel).Value;
          if ('A' == channelName)
          {
            termEnable[0] = terminationMode;
          }
          else // Channel B
          {
            termEnable[1] = terminationMode;
          }
          // Example: a controller linked only to channel A with termination mode 1 yields {1, 1}
          // in a multi-channel project but {1, -1} in a single-channel one.
          if (isMonoChannel && m_isMultiChannelProject)
          {
            int otherChannelIndex = ('A' == channelName) ? 1 : 0;
            termEnable[otherChannelIndex] = terminationMode;
          }
        }
        return termEnable;
      }
    }

    /// <summary>
    /// Written as the stored value plus one, so a stored 0 appears as 1. Value throws
    /// InvalidOperationException if the stored value is null.
    /// </summary>
    private uint ControllerNo
    {
      get
      {
        return m_accessorObj.BusCfgDataCcIfc.Data.ControllerNo.GetValue(m_Controller).Value + 1;
      }
    }

    /// <summary>
    /// Uses the same plus-one shift as ControllerNo, so a stored 2 is written as 3.
    /// </summary>
    private uint BoardNo
    {
      get
      {
        return m_accessorObj.BusCfgDataCcIfc.Data.BoardNo.GetValue(m_Controller).Value + 1;
      }
    }

    private string ControllerModule
    {
      get
      {
        return CommonHelper.EnumToString(m_accessorObj.BusCfgDataCcIfc.Data.CCType.GetValue(m_Controller));
      }
    }

    private string IOBoardType
    {
      get
      {
        // Uses only the first parent ECU when several exist. With no parent ECU, the IOBoardType
        // row is written with a null value.
        IEnumerable<IObjectBase> ECUs = m_accessorObj.BusCfgDataCcIfc.Relations.IsChildOfBusCfgECU.Children(m_Controller);
        if (ECUs.Count() > 0) // es sollte immer einen ECU geben aber sicher ist sicher !
        {
          return CommonHelper.EnumToString(m_accessorObj.BusCfgEcuIfc.Data.IOBoardType.GetValue(ECUs.First()));         
        }
        else
        {
          return null;
        }
      }
    }
    private uint BuffersNumber
    {
      get
      {
        return m_accessorObj.BusCfgDataCcIfc.Data.BuffersNumber.GetValue(m_Controller).Value;
      }
    }

    private uint WUSCount
    {
      get
      {
        return m_accessorObj.BusCfgDataCcIfc.Data.PWakeupPattern.GetValue(m_Controller).Value;      
      }
    }

    private uint WUSTxLow
    {
      get
      {
        // Wake-up symbol timing is read from the first top-level cluster of the bus configuration,
        // not from this controller, so every controller of that configuration writes the same
        // value. First throws InvalidOperationException when there is no cluster.
        IObjectBase clusterBusCfg = m_accessorObj.BusCfgDataIfc.Entities.Cluster.TopNodes.First();        
        return m_accessorObj.BusCfgClusterIfc.Data.GdWakeupSymbolTxLow.GetValue(clusterBusCfg).Value;
      }
    }

    private uint WUSTxIdle
    {
      get
      {
        IObjectBase clusterBusCfg = m_accessorObj.BusCfgDataIfc.Entities.Cluster.TopNodes.First();
        return m_accessorObj.BusCfgClusterIfc.Data.GdWakeupSymbolTxIdle.GetValue(clusterBusCfg).Value;
      }
    }

    #endregion

    #region IComparable<ControllerStruct> Members

    /// <summary>
    /// Board number decides first, and controller number only breaks ties. The uint difference is
    /// cast to int: in an unchecked context 1 - 2 wraps to 4294967295, and the cast turns it back
    /// into -1, so smaller numbers sort first.
    /// </summary>
    public int CompareTo(ControllerStruct other)
    {
      int retVal = (int)(this.BoardNo - other.BoardNo);
      if (retVal == 0)
        retVal = (int)(this.ControllerNo - other.ControllerNo);
      return retVal;
    }

    #endregion

    #region IComparable Members

    public int CompareTo(object obj)
    {
      ControllerStruct controllerStruct = obj as ControllerStruct;
      // Anything that is not a ControllerStruct, including null, sorts after this instance.
      return controllerStruct != null ? this.CompareTo(controllerStruct) : -1;
    }

    #endregion

    /// <summary>
    /// Maps the frame's key slot type to a text tag, and any enum value other than the three listed
    /// also gives "none". Value throws if the frame has no key slot type set.
    /// </summary>
    private string GetUsedSyncModeString(IObjectBase hilFrame)
    {
      EFlexRayKeySlotType? keyFrame = m_accessorObj.BusCfgFrameIfc.Data.FlexRayKeyFrameType.GetValue(hilFrame);
      switch (keyFrame.Value)
      {
        case EFlexRayKeySlotType.None:
          return "none";
        case EFlexRayKeySlotType.Sync:
          return "sync";
        case EFlexRayKeySlotType.Startup:
          return "startup-sync";
      }
      return "none";
    }

    private IEnumerable<IObjectBase> GetHILCCBuffer()
    {
      return m_accessorObj.BusCfgDataCcIfc.Relations.IsParentOfBusCfgCCBuffer.Children(m_Controller);
    }


    /// <summary>
    /// Flattens the frames of all given buffers into one list, in buffer order, and a frame linked
    /// under two buffers appears twice. When hilCCBuffers is null, the result is an empty list
    /// rather than null.
    /// </summary>
    private IList<IObjectBase> GetHILFramesOfController(IEnumerable<IObjectBase> hilCCBuffers)
    {
      IList<IObjectBase> hilFrames = new List<IObjectBase>();

      if (hilCCBuffers != null)
      {
        foreach (IObjectBase ccBuffer in hilCCBuffers)
        {
          IEnumerable<IObjectBase> frameList = m_accessorObj.BusCfgCcBufferIfc.Relations.IsParentOfBusCfgFrame.Children(ccBuffer);
          if (frameList != null)
          {
            foreach (IObjectBase hilFrame in frameList)
            {
              hilFrames.Add(hilFrame);
            }
          }
        }
      }
      return hilFrames;
    }


    /// <summary>
    /// Returns true as soon as any frame of any buffer is a sync or startup-sync key frame, so a
    /// startup controller is also reported as sync. Each call walks the buffers and frames again.
    /// </summary>
    private bool ControllerIsSync()
    {
      IList<IObjectBase> hilFrames = GetHILFramesOfController(GetHILCCBuffer());

      if (hilFrames != null)
      {
        foreach (IObjectBase hilFrame in hilFrames)
        {
          string usedSyncMode = GetUsedSyncModeString(hilFrame);
          if (usedSyncMode.Equals("sync") || usedSyncMode.Equals("startup-sync"))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Only startup-sync key frames count here, so an isStartup of 1 always comes with an isSync of
    /// 1.
    /// </summary>
    private bool ControllerIsStartupSync()
    {
      IList<IObjectBase> hilFrames = GetHILFramesOfController(GetHILCCBuffer());

      if (hilFrames != null)
      {
        foreach (IObjectBase hilFrame in hilFrames)
        {
          string usedSyncMode = GetUsedSyncModeString(hilFrame);
          if (usedSyncMode.Equals("startup-sync"))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Counts the controller's child buffer objects, which becomes the bufferCount row.
    /// </summary>
    private int GetNumUsedBuffers()
    {
      IEnumerable<IObjectBase> hilCCBuffer=  GetHILCCBuffer();
      return hilCCBuffer.Count();
    }

    private BDASAccessors m_accessorObj;
    private torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel.IBusCfgData m_busCfgData;
  }
}
