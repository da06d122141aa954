/*
 * Builds an ECU's monitor group. Each monitored configuration frame is classified as NM or
 * received by its K-matrix content type and passed to two helpers: one for a decoded
 * frame-with-signals entry and one for a raw-frame entry. The four resulting lists are sorted and
 * then paired, decoded with raw, per category before being exposed as array rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
   internal class MonitorStruct: IWritable
   {
      private List<IWritable> rx;
      private List<IWritable> NM;
      private List<IWritable> rxRaw;
      private List<IWritable> nmRaw;
      
      public MonitorStruct(IBusCfgData busCfgData, 
            IKMatrixData kMatrixData, 
            IObjectBase ECU, 
            IList<IObjectBase> ConfigFrames,
            IList<IWritable> FrameList,
            IList<IWritable> SignalList,
            SLDataGeneratorSettings settings,
            BDASAccessors accessorObj)
      {
         rx = new List<IWritable>();
         NM = new List<IWritable>();
         rxRaw = new List<IWritable>();
         nmRaw = new List<IWritable>();
         IList<IWritable> frames;
         IList<IWritable> rawFrames;
         ParentFrameMapping parentFrameMap;
         foreach (IObjectBase frame in ConfigFrames)
         {
            // NM frames use ParentFrameMapping.Frame and other frames use
            // ParentFrameMapping.Configuration; the chosen target lists are the only other
            // difference between the two paths.
            if (GetFrameContentType(frame, accessorObj) == EFrameContentType.NM)
            {
               frames = NM;
               rawFrames = nmRaw;
               parentFrameMap = ParentFrameMapping.Frame;
            }
            else
            {
               frames = rx;
               rawFrames = rxRaw;
               parentFrameMap = ParentFrameMapping.Configuration;
            }
            // Whether an entry is actually added to frames or rawFrames is decided inside the
            // helpers.
            CommonHelper.InsertInListIfFrameWithSignals(busCfgData, kMatrixData, frame, ECU, null, true, true, parentFrameMap, FrameList, SignalList, settings, frames, accessorObj);
            CommonHelper.InsertInListIfRawFrame(busCfgData, kMatrixData, frame, true, FrameList, rawFrames, accessorObj);
         }
         // List.Sort uses the default comparer, so every entry must be IComparable. Sorting comes
         // before SetPDUAndPDURawRef, which therefore receives both lists in sorted order.
         NM.Sort();
         rx.Sort();
         rxRaw.Sort();
         nmRaw.Sort();
         CommonHelper.SetPDUAndPDURawRef(rx, rxRaw);
         CommonHelper.SetPDUAndPDURawRef(NM, nmRaw);
      }

      /// <summary>
      /// Uses the first ECUFrameRef child of the configuration frame; First() throws when there is
      /// none.
      /// </summary>
      public static EFrameContentType GetFrameContentType(IObjectBase ConfigFrame, BDASAccessors accessorObj)
      {
         IObjectBase kmatrixFrame;
         kmatrixFrame = accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(ConfigFrame).First();
         return ((EFrameContentType)accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(kmatrixFrame));
      }

      #region IWritable Members

      public IList<IAttributeRow> GetAttributeRows()
      {
         IList<IAttributeRow> rows = new List<IAttributeRow>();
         rows.Add(AttributeRowFactory.CreateAttributeRow("rx", rx, RowType.Array));
         rows.Add(AttributeRowFactory.CreateAttributeRow("NM", NM, RowType.Array));
         rows.Add(AttributeRowFactory.CreateAttributeRow("rxRaw", rxRaw, RowType.Array));
         rows.Add(AttributeRowFactory.CreateAttributeRow("NMRaw", nmRaw, RowType.Array));
         return rows;
      }

      #endregion
   }
}
