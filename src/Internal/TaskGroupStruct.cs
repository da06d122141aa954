/*
 * Splits one ECU's frame-port pairs into monitor groups and ECU stub groups keyed by the short
 * name of each pair's connected application task, and turns every group into an ApplStruct. The
 * constructor does all the work and fills the two private lists, which GetAttributeRows later
 * exposes as the array rows ecuSub and monSub. Neither side is ever empty, because an empty side
 * gets one group with an empty name and no pairs.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using FrameOnHILBDAS = TorneTec.Hbc.Data.IObjectBase;
using FrameOnECUBDAS = TorneTec.Hbc.Data.IObjectBase;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    /// <summary>
    /// Helper structure
    /// </summary>
    internal class TaskGroupStruct : IWritable
    {
        private IList<IWritable> MonitorTasks;
        private IList<IWritable> ECUTasks;

        public TaskGroupStruct(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase ECU,
            IList<FramePortPair> ConfigFrames,
            IList<IWritable> FrameList, IList<IWritable> SignalList, SLDataGeneratorSettings settings,
            BDASAccessors accessorObj)
        {
            IDictionary<string, IList<FramePortPair>> ECUTask = new Dictionary<string, IList<FramePortPair>>();
            IDictionary<string, IList<FramePortPair>> MonitorTask = new Dictionary<string, IList<FramePortPair>>();

            // Holds the second-channel partner of each sent common-buffer-mode frame already
            // grouped; a later pair whose Frame is such a partner is skipped.
            IList<FrameOnHILBDAS> secondChannelFrames = new List<FrameOnHILBDAS>();

            foreach (var FP in ConfigFrames)
            {
                var App = FP.ConnectedApplicationTask;

                // Monitored pairs go only into the monitor groups and bypass the second-channel
                // check.
                if (FP.IsMonitored)
                {
                    // Monitor
                    InsertInList(FP, App, MonitorTask, accessorObj);
                }
                else
                {
                    if (CommonDMChecker.GetCommonBufferModeFrom(FP.Frame) && FP.IsSended)
                    {
                        if (!secondChannelFrames.Contains(FP.Frame))
                        {
                            // First throws when the frame has no related HIL frame on the second
                            // channel, which aborts the whole construction.
                            FrameOnHILBDAS hilFrame = accessorObj.BusCfgFrameIfc.Relations.RelatedHILFrameOnTheSecondChannel.Children(FP.Frame).First();
                            secondChannelFrames.Add(hilFrame);
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // ECU(Stub)
                    InsertInList(FP, App, ECUTask, accessorObj);

                }
            }

            // Example: if every pair was monitored or skipped, ECUTask is empty and gets an empty
            // task name with an empty list, so one ApplStruct with no pairs is still built.
            if (ECUTask.Count == 0)
            {
                ECUTask.Add("", new List<FramePortPair>());
            }

            if (MonitorTask.Count == 0)
            {
                MonitorTask.Add("", new List<FramePortPair>());
            }

            MonitorTasks = new List<IWritable>();
            ECUTasks = new List<IWritable>();
            foreach (var i in MonitorTask)
            {
                MonitorTasks.Add(new ApplStruct(
                    busCfgData, kMatrixData,
                    i.Key, ECU, i.Value, FrameList, SignalList, settings,accessorObj));
                    
                
            }

            foreach (var i in ECUTask)
            {
                ECUTasks.Add(new ApplStruct(
                    busCfgData, kMatrixData,
                    i.Key, ECU, i.Value, FrameList, SignalList, settings,accessorObj));
                    
                
            }
        }

        private static void InsertInList(FramePortPair FPPair, IObjectBase ApplicationTask,
            IDictionary<string, IList<FramePortPair>> groups,
            BDASAccessors accessorObj)
        {
            IList<FramePortPair> values;
            // Pairs whose tasks share a short name land in one group; a null name would make
            // ContainsKey throw ArgumentNullException.
            string taskName = accessorObj.BusCfgShortNameAccessor.GetValue(ApplicationTask);
            if (!groups.ContainsKey(taskName))
            {
                values = new List<FramePortPair>();
                groups.Add(taskName, values);
            }
            else
            {
                values = groups[taskName];
            }

            // Contains uses the pair's equality, so a pair met twice is kept once per group.
            if (!values.Contains(FPPair))
            {
                values.Add(FPPair);
            }
        }

        #region IWritable Members

        /// <summary>
        /// Returns the ECU stub groups before the monitor groups, although the constructor builds
        /// the monitor list first.
        /// </summary>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> attRows = new List<IAttributeRow>();
            attRows.Add(AttributeRowFactory.CreateAttributeRow("ecuSub", ECUTasks, RowType.Array));
            attRows.Add(AttributeRowFactory.CreateAttributeRow("monSub", MonitorTasks, RowType.Array));
            return attRows;
        }

        #endregion
    }
}
