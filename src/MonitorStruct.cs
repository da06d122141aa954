using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
  /// <summary>
  /// Monitor lists for one ECU: frames with signals and raw frames, split into network-management
  /// and other frames.
  /// </summary>
  internal class MonitorStruct : IWritable
  {
    private List<IWritable> rx = new List<IWritable>();
    private List<IWritable> NM = new List<IWritable>();
    private List<IWritable> rxRaw = new List<IWritable>();
    private List<IWritable> nmRaw = new List<IWritable>();

    public MonitorStruct(

      // the ECU for which the list should be generated
      IElement ECU,

      // the list of frames of the cluster topology 
      IList<IElement> ConfigFrames,

      // list of generated frames -> just use it, do not modify
      IList<IWritable> FrameList,

      // list of generated signals -> just use it, do not modify
      IList<IWritable> SignalList,

      // generator settings
      SLDataGeneratorSettings settings)
    {
      // for all frames in list: create a RawFrameObj if required
      // create a FrameWithSignalObj if required
      // add it to appropriate list (NM or Rx)

      foreach (IElement ConfigFrame in ConfigFrames)
      {
        // check if it is a NM-Frame or Rx-Frame
        if (GetFrameContentType(ConfigFrame) == EFrameContentType.NM)
        {
          // frames which contain NM data
          InsertInListIfFrameWithSignals(
            ConfigFrame,
            ECU,
            null,
            true,
            true,
            ParentFrameMapping.Frame,
            FrameList,
            SignalList,
            settings,
            NM);

          // A frame can land in both its signal list and its raw list; the two checks are
          // independent.
          InsertInListIfRawFrame(
            ConfigFrame,
            true,
            FrameList,
            nmRaw);
        }
        else
        {
          // Non-NM frames map signals to the configuration rather than the frame.
          InsertInListIfFrameWithSignals(
            ConfigFrame,
            ECU,
            null,
            true,
            true,
            ParentFrameMapping.Configuration,
            FrameList,
            SignalList,
            settings,
            rx);

          InsertInListIfRawFrame(
            ConfigFrame,
            true,
            FrameList,
            rxRaw);
        }
      }
      // Sorting uses each element's own comparison, so every entry must be comparable with the
      // others or the sort throws.
      NM.Sort();
      rx.Sort();
      rxRaw.Sort();
      nmRaw.Sort();
    }

    public static EFrameContentType GetFrameContentType(IElement ConfigFrame)
    {
      IElement ecuFrame = (IElement)ConfigFrame.GetParameter("ECUFrameRef").Value;

      return (EFrameContentType)ecuFrame.GetParameter("FrameContentType").Value;
    }

    public static void InsertInListIfRawFrame(IElement configFrame, bool isReceiving,
      IList<IWritable> frameList, ICollection<IWritable> rawFrameList)
    {
      bool rawFrameSwitch;
      if (isReceiving)
      {
        // The switch is cast directly, so a missing value throws instead of counting as false.
        rawFrameSwitch = (bool)configFrame.GetParameter("RXRawDataSLGeneration").Value;
      }
      else
      {
        rawFrameSwitch = (bool)configFrame.GetParameter("TXRawDataSLGeneration").Value;
      }

      if (rawFrameSwitch)
      {
        rawFrameList.Add(new RawFrameStruct(configFrame, frameList));
      }
    }

    /// <summary>
    /// Insert one Monitor Signal into the list if it has child signals
    /// </summary>
    /// <param name="configFrame">frame from config level</param>
    /// <param name="ecu">The current ecu for which the list should be generated</param>
    /// <param name="applTask">Task to which configFrame is mapped, null if configFrame is not taskmapped</param>
    /// <param name="receiving">If true: Executes an RX routine, else TX routine</param>
    /// <param name="monitoring">If true: Executes an monitor routine, else It is a TX or RX frame</param>
    /// <param name="mapping">FrameObj which is mapped as parent of signals in a taskSignalList</param>
    /// <param name="frameList">list of generated frames -> just use it, do not modify it</param>
    /// <param name="signalList">list of generated signals -> just use it, do not modify it</param>
    /// <param name="settings">DataGenerator settings</param>
    /// <param name="insertingList">List into which the FrameSignalStruct is inserted</param>
    public static void InsertInListIfFrameWithSignals(IElement configFrame, IElement ecu,
      IElement applTask, bool receiving, bool monitoring, ParentFrameMapping mapping,
      IList<IWritable> frameList, IList<IWritable> signalList,
      SLDataGeneratorSettings settings, ICollection<IWritable> insertingList)
    {
      // Frame contains MonitorSignals, if it has child signals
      IList<IElement> childFrames = configFrame.GetChilds(EElementType.PduInstance);
      // Frames without PDU instances produce no entry at all.
      if (childFrames != null && childFrames.Count > 0)
      {
        insertingList.Add(
          new FrameSignalStruct(configFrame, ecu, applTask, receiving,
          monitoring, mapping, frameList, signalList, settings));
      }
    }

    public IList<IAttributeRow> GetAttributeRows()
    {
      IList<IAttributeRow> rows = new List<IAttributeRow>();
      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "rx",
        rx,
        RowType.Array));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "NM",
        NM,
        RowType.Array));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "rxRaw",
        rxRaw,
        RowType.Array));

      rows.Add(AttributeRowFactory.CreateAttributeRow(
        "NMRaw",
        nmRaw,
        RowType.Array));

      return rows;
    }
  }
}
