/*
 * Wraps a configuration-layer frame and the ECU frame it references through "ECUFrameRef", and
 * turns their properties into named attribute rows for output. Most values are parameters read
 * straight from the ECU frame; others come from walking parent links (triggerings, cluster,
 * controller, master) or child links (multiplexed PDU instances and their switch-code PDU
 * instances). Switch codes, subframe types and per-subframe cycle times all come from the same
 * switch-code-sorted subframe list, so their arrays line up index by index. Equality and hashing
 * use the configuration frame's Id, while ordering puts dynamic event send frames first, then
 * sorts by slot id and base cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
  internal class FrameStruct : IWritable, IComparable<FrameStruct>, IComparable
  {
    /// <summary>
    /// Orders subframes ascending by their integer "SwitchCode" parameter; for codes 3 and 7 the
    /// subtraction gives -4, so code 3 sorts first.
    /// </summary>
    private class SubframeComparer : IComparer<IElement>
    {
      public int Compare(IElement x, IElement y)
      {
        return (int)x.GetParameter("SwitchCode").Value
          - (int)y.GetParameter("SwitchCode").Value;
      }
    }

    /// <summary>
    /// Configuration-layer frame given to the constructor; its Id drives equality and hashing, and
    /// its parents supply the controller and event triggering or reception elements.
    /// </summary>
    private IElement m_Frame;
    /// <summary>
    /// Network-level frame resolved once in the constructor; it supplies slot id, cycle, payload
    /// and triggering parameters.
    /// </summary>
    private IElement m_ECUFrame;

    public FrameStruct(IElement ConfigFrame)
    {
      m_Frame = ConfigFrame;
      // The cast needs "ECUFrameRef" to hold an IElement; a null value is stored as is, and the
      // first member that reads m_ECUFrame then throws.
      m_ECUFrame = (IElement)m_Frame.GetParameter("ECUFrameRef").Value;
    }

    /// <summary>
    /// Joins slot id, base cycle and cycle repetition with underscores, so slot 12, base 1,
    /// repetition 4 gives "12_1_4"; for the "FIBEX+" format the frame short name is appended, as in
    /// "12_1_4_Name". Each read walks the parent chain in GetFibexFileFormat again.
    /// </summary>
    public string ElementID
    {
      get
      {
        string fibexPart = "";

        // Exact, case-sensitive match on the format string read from the ECU configuration.
        if (GetFibexFileFormat().Equals("FIBEX+"))
        {
          fibexPart = "_" + this.FrameName;
        }

        return FrameID + "_"
          + FrameBC + "_"
          + FrameCR
          + fibexPart;
      }
    }

    public string FIBEXID
    {
      get
      {
        return m_ECUFrame.Id;
      }
    }

    public string FrameName
    {
      get
      {
        return m_ECUFrame.ShortName;
      }
    }

    public int FrameLength
    {
      get
      {
        return (int)m_ECUFrame.GetParameter("PayloadLength").Value;
      }
    }

    public int FrameID
    {
      get
      {
        return (int)m_ECUFrame.GetParameter("SlotId").Value;
      }
    }

    /// <summary>
    /// Example: a subframe-triggered frame with switch codes 1 and 2, where only code 2 has a
    /// repeating time of 10.0, gives {0.0, 10.0}; a frame without subframe triggering gives
    /// {RepeatingTimeRange} or {0.0}.
    /// </summary>
    public double[] FrameCT
    {
      get
      {
        if (HasTriggeredSubframes)   // subframe case
        {
          List<double> eventTimings = GetSubframeCyclicTimings();
          // Each sorted subframe adds an entry, 0.0 if it has no repeating time, so the count is
          // zero only when no switch-code subframes were found.
          if (eventTimings.Count > 0)
          {
            return eventTimings.ToArray();
          }
          // no subframe has cyclic timings -> goto 'normal' case
        }
        else if(m_ECUFrame.GetParameter("RepeatingTimeRange").Value != null) 
        {
          // The unboxing cast requires the parameter to hold a boxed double.
          return new double[]{ (double)m_ECUFrame.GetParameter("RepeatingTimeRange").Value};
        } // else 'normal' case

        return new double[] {0.0};
      }
    }

    /// <summary>
    /// True only for the three single-channel subframe triggering types; this chooses the
    /// per-subframe path in FrameCT.
    /// </summary>
    private bool HasTriggeredSubframes
    {
      get
      {
        EFrameTriggeringType frameTriggeringType =
          (EFrameTriggeringType)m_ECUFrame.GetParameter("FrameTriggeringType").Value;

        return frameTriggeringType == EFrameTriggeringType.SingleChannel_SubframeRepeated
            || frameTriggeringType == EFrameTriggeringType.SingleChannel_SubframeStatusEvent
            || frameTriggeringType == EFrameTriggeringType.SingleChannel_SubframeEvent;
      }
    }

    public int FrameBC
    {
      get
      {
        return (int)m_ECUFrame.GetParameter("BaseCycle").Value;
      }
    }

    public int FrameCR
    {
      get
      {
        return (int)m_ECUFrame.GetParameter("CycleRepetition").Value;
      }
    }

     /// <summary>
     /// Maps the ECU frame's triggering type to a short code; any type not listed gives "".
     /// IsDynamicEventSendFrame relies on the "DE" and "DEC" codes.
     /// </summary>
     public string FrameType
     {
       get
       {
        EFrameTriggeringType frameTriggeringType = (EFrameTriggeringType)m_ECUFrame.GetParameter("FrameTriggeringType").Value;
        switch (frameTriggeringType)
        {
          case EFrameTriggeringType.DoubleChannel_Continuous:
            return "DC";
          case EFrameTriggeringType.DoubleChannel_Event:
            return "DE";
          case EFrameTriggeringType.DoubleChannel_StatusEvent:
            return "DEC";
          case EFrameTriggeringType.SingleChannel_Continuous:
            return "SC";
          case EFrameTriggeringType.SingleChannel_SubframeRepeated:
            return "SDC";
          case EFrameTriggeringType.SingleChannel_SubframeEvent:
            return "SDE";
          case EFrameTriggeringType.SingleChannel_SubframeStatusEvent:
            return "SDEC";
          default:
            return "";
        }
      }
    }

    public string TxControllerName
    {
      get 
      {
        // Transmit and receive controller names always come out the same.
        return this.RxControllerName;
      }
    }

    public string RxControllerName
    {
      get
      {
        IList<IElement> parentFrames = m_Frame.GetParents(EElementType.Frame);
        // only frames from cluster layers are considered, Not possible to map a frame to
        // controller if the configFrame is from task layers. For this case we have channelID
        // and no controller level is defined for the master
        if (parentFrames != null && parentFrames.Count > 0)
        {
          return parentFrames[0].GetParents(EElementType.Controller)[0].ShortName;
        }
        // In this case controller level will not be added to the any
        // tree (see *_Signal_list and *_Monitor_list).
        return "";
      }
    }

    public string SendECUName
    {
      get
      {
        // Get Frame triggerings which always exist
        IList<IElement> triggerings = m_ECUFrame.GetParents(EElementType.EcuFrameTriggering);

        // A null list gives "<not_defined>"; one triggering gives its first Master's short name;
        // any other count, zero included, gives "<XCP_node>".
        if (triggerings != null)
        {
          // Send ECU is determined by the frame triggering which exists once
          if (triggerings.Count == 1)
          {
            // try to find the ECU of this frame triggering
            return triggerings[0].GetParents(EElementType.Master)[0].ShortName;
          }
          else // state of ECU can not be determined, because frame has more than one frame triggerings
          {
            return "<XCP_node>";
          }
        }
        return "<not_defined>";
      }
    }

    public string ChannelID
    {
      get
      {
        IList<IElement> p_Nodes = m_ECUFrame.GetParents(EElementType.FrameTriggering);
        // Exactly two frame triggerings are reported as both channels "A+B"; otherwise the first
        // triggering's channel name is used, so the list must hold at least one entry.
        if (p_Nodes.Count == 2)
        {
          return "A+B";
        }
        return p_Nodes[0].GetParameter("FlexRayChannelName").Value.ToString();
      }
    }

    public bool HasSubFrames
    {
      get
      {
        // True as soon as any multiplexed PDU instance has one or more switch-code PDU children;
        // GetAttributeRows writes it as a Number row.
        IList<IElement> p_Nodes = 
          m_ECUFrame.GetChilds(EElementType.MultiplexedPduInstance);
        if (p_Nodes != null)
        {
          foreach (IElement node in p_Nodes)
          {
            IList<IElement> switchCodePdus = 
              node.GetChilds(EElementType.SwitchCodePduInstance);
            if (switchCodePdus != null && switchCodePdus.Count > 0)
            {
              return true; 
            }
          }
        }
        return false;
      }
    }

    private int[] PayloadLengthManipulableSwitches
    {
      get
      {
        // Index 0 holds the sending count and index 1 the receiving count, each from 0 to 2.
        int[] payloadLengthManipulableSwitches = new int[2]; // isTX, isRX
        payloadLengthManipulableSwitches[0] = GetPayloadLengthManipulableSwitch(true); // isSending
        payloadLengthManipulableSwitches[1] = GetPayloadLengthManipulableSwitch(false); // isReceiving
        return payloadLengthManipulableSwitches;
      }
    }

    /// <summary>
    /// Counts up to two sources: the configuration frame's flag adds 1, and the first event
    /// subframe with a true port flag adds 1. A true frame flag and three flagged subframes
    /// therefore give 2, not 4.
    /// </summary>
    private int GetPayloadLengthManipulableSwitch(bool isSending)
    {
      string confFramePropertyName;
      EElementType subframeElementType;
      string subframePropertyName;
      if (isSending)
      {
        confFramePropertyName = "IsTXPayloadLengthManipulable";
        subframeElementType = EElementType.FlexrayEventTriggering;
        subframePropertyName = "TXPayloadLengthPort";
      }
      else
      {
        confFramePropertyName = "IsRXPayloadLengthManipulable";
        subframeElementType = EElementType.FlexrayEventReception;
        subframePropertyName = "RXPayloadLengthPort";
      }

      int manipulableFieldsCount = 0;
      object flagValue = m_Frame.GetParameter(confFramePropertyName).Value;
      // A missing or non-boolean value makes the 'as bool?' conversion null, and null never equals
      // true, so only a stored true counts.
      if (flagValue as bool? == true)
      {
        manipulableFieldsCount++;
      }

      var subframes = m_Frame.GetParents(subframeElementType);
      foreach (var subframe in subframes)
      {
        flagValue = subframe.GetParameter(subframePropertyName).Value;
        if (flagValue as bool? == true)
        {
          manipulableFieldsCount++;
          // The break caps the subframe contribution at 1.
          break;    // one manip. subframe is enough
        }
      }

      return manipulableFieldsCount;
    }
    
    /// <summary>
    /// Switch codes in ascending order, index-aligned with FrameCT in the subframe case and with
    /// SubframeType.
    /// </summary>
    public int[] SwitchCodes
    {
      get
      {
        List<int> switchCodeList = new List<int>();

        foreach (IElement subframe in GetSwitchCodeSortedSubframes())
        {
          switchCodeList.Add((int)subframe.GetParameter("SwitchCode").Value);
        }
        
        return switchCodeList.ToArray();
      }
    }

    public string[] SubframeType
    {
      get
      {
        return GetSubframeTriggeringTypes().ToArray();
      }
    }

    /// <summary>
    /// Row names and their order define the output layout. Each property is evaluated here, and
    /// several of them walk the element graph again on every call.
    /// </summary>
    public IList<IAttributeRow> GetAttributeRows()
    {
      IList<IAttributeRow> rows = new System.Collections.Generic.List<IAttributeRow>();
      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "elementID",
        ElementID,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "frameID",
        FrameID,
        RowType.Number));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "frameBC",
        FrameBC,
        RowType.Number));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "frameCR",
        FrameCR,
        RowType.Number));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "frameCT",
        FrameCT,
        RowType.Number));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "frameType",
        FrameType,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "subFrameType",
        SubframeType,
        RowType.Array));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "txControllerName",
        TxControllerName,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "rxControllerName",
        RxControllerName,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "sendECUName",
        SendECUName,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "channelID",
        ChannelID,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "hasSubFrames",
        HasSubFrames,
        RowType.Number));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "switchCodes",
        SwitchCodes,
        RowType.Array));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "fibexID",
        FIBEXID,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "frameName",
        FrameName,
        RowType.String));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "frameLength",
        FrameLength,
        RowType.Number));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "plLengthChangeable",
        PayloadLengthManipulableSwitches,
        RowType.Array));

      return rows;
    }

    public bool Equals(FrameStruct other)
    {
      // Two wrappers are equal only when they hold configuration frames with the same Id, even if
      // both reference the same ECU frame.
      return other.m_Frame.Id.Equals(this.m_Frame.Id);
    }

    public override bool Equals(Object obj)
    {
      return obj is FrameStruct && Equals((FrameStruct)obj);
    }

    public override Int32 GetHashCode()
    {
      // Hashes the same Id that Equals compares, so equal wrappers get equal hashes.
      return this.m_Frame.Id.GetHashCode();
    }

    public int CompareTo(FrameStruct other)
    {
      // other is compared with this, reversing the usual order so that send frames come first:
      // when this is a send frame and other is not, false.CompareTo(true) gives -1.
      int delta = other.IsDynamicEventSendFrame().CompareTo(this.IsDynamicEventSendFrame());
      if (delta == 0)
      {
        int otherValue = (int)other.m_ECUFrame.GetParameter("SlotId").Value;
        int thisValue = (int)this.m_ECUFrame.GetParameter("SlotId").Value;
        // Slot ids sort ascending; slot 5 against slot 9 gives -4.
        delta = thisValue - otherValue;
        if (delta == 0)
        {
          // Base cycle breaks slot ties; frames that match in all three keys compare as 0 even
          // when their Ids differ.
          otherValue = (int)other.m_ECUFrame.GetParameter("BaseCycle").Value;
          thisValue = (int)this.m_ECUFrame.GetParameter("BaseCycle").Value;
          delta = thisValue - otherValue;
        }
      }
      return delta;
    }

    public int CompareTo(object obj)
    {
      if (obj is FrameStruct)
      {
        return this.CompareTo((FrameStruct)obj);
      }
      // Any object that is not a FrameStruct, null included, makes this instance compare as
      // smaller.
      return -1;
    }

    public bool IsDynamicEventSendFrame()
    {
      // A send frame needs a "DE" or "DEC" frame type and at least one FlexrayEventTriggering
      // parent of the configuration frame.
      IList<IElement> p_Node = 
        m_Frame.GetParents(EElementType.FlexrayEventTriggering);

      if(p_Node != null)
      {
        string frameTriggeringType = this.FrameType;

        if ((frameTriggeringType.Equals("DE") ||
          frameTriggeringType.Equals("DEC")) &&
          p_Node.Count>0)
        {
          // dynamic EventFrame - sending case
          return true;
        }
      }
      // all other frames and dynamic EventFrames in receiving case
      return false;
    }

    /// <summary>
    /// Gathers the switch-code PDU instances under every multiplexed PDU instance and sorts them by
    /// switch code. A new list is built on each call, so SwitchCodes, FrameCT and SubframeType each
    /// repeat the walk.
    /// </summary>
    private IEnumerable<IElement> GetSwitchCodeSortedSubframes()
    {
      List<IElement> foundSubframes = new List<IElement>();

      IList<IElement> childList = 
        m_ECUFrame.GetChilds(EElementType.MultiplexedPduInstance);
      if (childList != null)
      {
        foreach (IElement child in childList)
        {
          IList<IElement> subframes =
            child.GetChilds(EElementType.SwitchCodePduInstance);
          if (subframes != null)
          {
            foundSubframes.AddRange(subframes);
          }
        }
      }

      foundSubframes.Sort(new SubframeComparer());
      
      return foundSubframes;	
    }

    private List<double> GetSubframeCyclicTimings()
    {
      List<double> eventTimings = new List<double>();

      // Adds one value per sorted subframe, with 0.0 for a missing repeating time, so the result
      // is as long as SwitchCodes.
      foreach (IElement subframe in GetSwitchCodeSortedSubframes())
      {
        if (subframe.GetParameter("RepeatingTimeRange").Value != null)
        {
          eventTimings.Add((double)subframe.GetParameter("RepeatingTimeRange").Value);
        }
        else
        {
          eventTimings.Add(0.0);
        }
      }

      return eventTimings;
    }

    /// <summary>
    /// Maps each subframe's double-channel triggering type to "SDC", "SDE" or "SDEC"; a null or any
    /// other type gives "", so every subframe still adds one entry.
    /// </summary>
    private List<string> GetSubframeTriggeringTypes()
    {
      List<string> triggeringTypes = new List<string>();

      foreach (IElement subframe in GetSwitchCodeSortedSubframes())
      {
        string triggeringType = "";
        object triggeringTypeValue = subframe.GetParameter("FrameTriggeringType").Value;
        if (triggeringTypeValue != null)
        {
          EFrameTriggeringType frameTriggeringType = (EFrameTriggeringType)triggeringTypeValue;
          switch (frameTriggeringType)
          {
            case EFrameTriggeringType.DoubleChannel_Continuous:
              triggeringType = "SDC";
              break;
            case EFrameTriggeringType.DoubleChannel_Event:
              triggeringType = "SDE";
              break;
            case EFrameTriggeringType.DoubleChannel_StatusEvent:
              triggeringType = "SDEC";
              break;
            default:
              break;
          }
        }
        triggeringTypes.Add(triggeringType);
      }

      return triggeringTypes;
    }

    /// <summary>
    /// Follows the first frame triggering to its first FlexRay cluster and on to that cluster's
    /// first ECU configuration; 'as string' returns null when the format parameter holds something
    /// other than a string.
    /// </summary>
    private string GetFibexFileFormat()
    {
      IElement fr = m_ECUFrame.GetParents(EElementType.FrameTriggering)[0];
      IElement cc = fr.GetParents(EElementType.FlexrayCluster)[0];
      IElement ec = cc.GetParents(EElementType.EcuConfiguration)[0];
      string fileType = ec.GetParameter("ECUNetworkFileFormat").Value as string;
      return fileType;
    }

  }
}
