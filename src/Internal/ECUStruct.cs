/*
 * Builds the per-ECU section of the generated output. GetAttributeRows walks the ECU's ports and
 * sorts each port's frames into a static, dynamic, NM, monitor or task group, then wraps each
 * group in its own writable struct. A port tied to an application task goes to the task group.
 * Otherwise a monitored port goes to the monitor group, and the remaining ports are split by frame
 * content type and the LPDU's dynamic flag. The shared frame and signal lists, settings and
 * accessors are handed unchanged to every group struct, and instances order themselves by ECU
 * short name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using System.Security.Cryptography;
using System.Collections;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
   /// <summary>
   /// Only holds references; no grouping happens until GetAttributeRows runs, and each call
   /// rebuilds every group from the current port list.
   /// </summary>
   internal class ECUStruct : IWritable, IComparable<ECUStruct>, IComparable
   {
      IList<IObjectBase> ecuPortList;
      IObjectBase ecu;
      IList<IWritable> frameList;
      IList<IWritable> signalList;
      SLDataGeneratorSettings settings;
      BDASAccessors accessorObj;
      IBusCfgData busCfgData;
      IKMatrixData kMatrixData;

      public ECUStruct(IBusCfgData busCfgData,
            IKMatrixData kMatrixData,
            IObjectBase ecu,
            IList<IObjectBase> ecuPortList,
            IList<IWritable> frameList,
            IList<IWritable> signalList,
            SLDataGeneratorSettings settings,
            BDASAccessors accessorObj)
      {
         this.ecu = ecu;
         this.ecuPortList = ecuPortList;
         this.frameList = frameList;
         this.signalList = signalList;
         this.settings = settings;
         this.busCfgData = busCfgData;
         this.kMatrixData = kMatrixData;
         this.accessorObj = accessorObj;
      }

      /// <summary>
      /// Follows two relations and keeps only the first match at each step: the port's first
      /// communication task, then that task's first application task. Returns null when either step
      /// finds nothing, and GetAttributeRows reads null as a port without a task.
      /// </summary>
      public static IObjectBase GetConnectedApplicationTask(IObjectBase Port, BDASAccessors accessorObj)
      {
         IEnumerable<IObjectBase> tasks = accessorObj.BusCfgAbstractPortIfc.Relations.IsChildOfBusCfgCommunicationTask.Children(Port);
         if (tasks != null && tasks.Count() > 0)
         {
            IEnumerable<IObjectBase> applicationTasks =  accessorObj.BusCfgCommunicationTaskIfc.Relations.IsChildOfBusCfgApplicationTask.Children(tasks.First());
            if (applicationTasks != null && applicationTasks.Count() > 0)
            {
               return applicationTasks.First();
            }
         }
         return null;
      }

      #region IWritable Members

      /// <summary>
      /// Row order is fixed as name, static, dynamic, NM, monitor, task, updateBit. Each call
      /// creates new lists and group structs, so repeated calls share no state.
      /// </summary>
      public IList<IAttributeRow> GetAttributeRows()
      {
         IList<FramePortPair> staticFramePortlist = new List<FramePortPair>();
         IList<FramePortPair> dynamicFramePortlist = new List<FramePortPair>();
         IList<FramePortPair> nmFramePortlist = new List<FramePortPair>();
         IList<FramePortPair> ecuTaskPort = new List<FramePortPair>();
         IList<IObjectBase> monitorFrames = new List<IObjectBase>();
         // Each port lands in exactly one category, and the task check comes first, so a monitored
         // port connected to a task still goes to the task group.
         foreach (IObjectBase port in ecuPortList)
         {
            IObjectBase task = GetConnectedApplicationTask(port, accessorObj);
            if (task != null)
            {
               InsertFramesInTaskList(ecuTaskPort, port, accessorObj);
            }
            else
            {
               bool isMonitorPort = (bool)accessorObj.BusCfgAbstractPortIfc.Data.IsMonitored.GetValue(port);
               if (isMonitorPort)
               {
                  InsertFramesInMonitorList(monitorFrames, port, accessorObj);
               }
               else
               {
                  InsertFramesInStaticOrDynamicOrNMList(staticFramePortlist, dynamicFramePortlist, nmFramePortlist, port, kMatrixData, accessorObj);
               }
            }
         }

         MonitorStruct monitorStruct = new MonitorStruct(busCfgData, kMatrixData, ecu, monitorFrames, frameList, signalList, settings, accessorObj);
         TxRxGroupStruct staticStruct = new TxRxGroupStruct(busCfgData, kMatrixData, ecu, staticFramePortlist, frameList, signalList, settings, accessorObj);
         TxRxGroupStruct dynamicStruct = new TxRxGroupStruct(busCfgData, kMatrixData, ecu, dynamicFramePortlist, frameList, signalList, settings, accessorObj);
         TxRxGroupStruct nmStruct = new TxRxGroupStruct(busCfgData, kMatrixData, ecu, nmFramePortlist, frameList, signalList, settings, accessorObj);
         TaskGroupStruct taskStruct = new TaskGroupStruct(busCfgData, kMatrixData, ecu, ecuTaskPort, frameList, signalList, settings, accessorObj);
         // Unlike the groups, the update-bit struct receives the whole port list rather than a
         // filtered one.
         UpdateBitStruct updateBits = new UpdateBitStruct(busCfgData, kMatrixData, ecuPortList, frameList, accessorObj);
         IList<IAttributeRow> rows = new List<IAttributeRow>();
         rows.Add(AttributeRowFactory.CreateAttributeRow("name", accessorObj.BusCfgShortNameAccessor.GetValue(ecu), RowType.String));
         rows.Add(AttributeRowFactory.CreateAttributeRow("static", staticStruct, RowType.Writable));
         rows.Add(AttributeRowFactory.CreateAttributeRow("dynamic", dynamicStruct, RowType.Writable));
         rows.Add(AttributeRowFactory.CreateAttributeRow("NM", nmStruct, RowType.Writable));
         rows.Add(AttributeRowFactory.CreateAttributeRow("monitor", monitorStruct, RowType.Writable));
         rows.Add(AttributeRowFactory.CreateAttributeRow("task", taskStruct, RowType.Writable));
         rows.Add(AttributeRowFactory.CreateAttributeRow("updateBit", updateBits, RowType.Writable));
         return rows;
      }

      /// <summary>
      /// Each frame on the port is classified by its K-matrix frame. NM content goes to NMFrames
      /// without the LPDU being looked at; other frames go to DynamicFrames or StaticFrames by the
      /// LPDU's IsDynamicFlexRayFrame flag. A pair is added only when the target list holds no
      /// equal FramePortPair, as judged by that type's equality.
      /// </summary>
      private static void InsertFramesInStaticOrDynamicOrNMList(IList<FramePortPair> StaticFrames,
                                                                  IList<FramePortPair> DynamicFrames,
                                                                  IList<FramePortPair> NMFrames,
                                                                  IObjectBase Port, 
                                                                  IKMatrixData kMatrixData,
                                                                  BDASAccessors accessorObj)
      {
         IObjectBase ecuFrame;
         EFrameContentType frameType;
         FramePortPair pair;
         IObjectBase lpdu;
         bool isDynamicLPDU;
         foreach (IObjectBase frame in accessorObj.BusCfgAbstractPortIfc.Relations.IsParentOfBusCfgFrame.Children(Port))
         {
            // First() throws InvalidOperationException when a configuration frame has no
            // ECUFrameRef child; only the first reference is used.
            ecuFrame = accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(frame).First();
            frameType = (EFrameContentType)accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(ecuFrame);
            pair = new FramePortPair(frame, Port, accessorObj);
            if (frameType == EFrameContentType.NM)
            {
               if (!NMFrames.Contains(pair))
               {
                  NMFrames.Add(pair);
               }
            }
            else
            {
               // The first parent LPDU alone decides whether a frame is static or dynamic.
               lpdu = accessorObj.KMatrixFrameIfc.Relations.IsChildOfKMatrixLPDU.Children(ecuFrame).First();
               isDynamicLPDU = (bool)accessorObj.KMatrixLPDUIfc.Data.IsDynamicFlexRayFrame.GetValue(lpdu);

               if (isDynamicLPDU)
               {
                  if (!DynamicFrames.Contains(pair))
                  {
                     DynamicFrames.Add(pair);
                  }
               }
               else
               {
                  if (!StaticFrames.Contains(pair))
                  {
                     StaticFrames.Add(pair);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Task ports are not split by frame type; all of their frames go into one list, with the
      /// same duplicate check.
      /// </summary>
      private static void InsertFramesInTaskList(IList<FramePortPair> TaskFrames,
                                                  IObjectBase Port, 
                                                  BDASAccessors accessorObj)
      {
         FramePortPair pair;
         foreach (IObjectBase frame in accessorObj.BusCfgAbstractPortIfc.Relations.IsParentOfBusCfgFrame.Children(Port))
         {
             pair = new FramePortPair(frame, Port, accessorObj);
             if (!TaskFrames.Contains(pair))
             {
                 TaskFrames.Add(pair);
             }            
         }
      }
      /// <summary>
      /// Monitor frames are kept without their port, so the duplicate check is on the frame object
      /// itself; a frame reached through two monitored ports appears once.
      /// </summary>
      private static void InsertFramesInMonitorList(IList<IObjectBase> MonitorFrames,
                                                  IObjectBase Port,
                                                  BDASAccessors accessorObj)
      {
         foreach (IObjectBase frame in accessorObj.BusCfgAbstractPortIfc.Relations.IsParentOfBusCfgFrame.Children(Port))
         {
            if (!MonitorFrames.Contains(frame))
            {
               MonitorFrames.Add(frame);
            }            
         }
      }
      #endregion

      #region IComparable<ECUStruct> Members

      /// <summary>
      /// Orders by ECU short name with string.CompareTo, which is culture-sensitive; for example,
      /// "ECU_A" sorts before "ECU_B".
      /// </summary>
      public int CompareTo(ECUStruct other)
      {
         string name1 = accessorObj.BusCfgShortNameAccessor.GetValue(this.ecu);
         string name2 = accessorObj.BusCfgShortNameAccessor.GetValue(other.ecu);

         return name1.CompareTo(name2);
      }

      #endregion

      #region IComparable Members

      /// <summary>
      /// Any object that is not an ECUStruct, including null, compares as 1, so this instance sorts
      /// after it.
      /// </summary>
      public int CompareTo(object obj)
      {
         ECUStruct other = obj as ECUStruct;
         if (other != null)
         {
            return CompareTo(other);
         }
         return 1;
      }

      #endregion
   }
}
