/*
 * Helpers that read the FlexRay bus configuration and the ECU matrix through a shared
 * BDASAccessors object and turn them into values used when writing generated data. The values are
 * signal ECU qualifiers, frame triggering types, default switch codes, cyclic repeating times,
 * channel ids and merge references between frame entries. Two paths run through the timing
 * helpers. When the matrix declares transmission modes, values come from per-mode timings.
 * Otherwise, or for subframe-multiplexed frames, the "_WOT" helpers read frame-level attributes,
 * with the Ch2 variant taking over for channel B. Everything is static and stateless, except the
 * switch-code comparer, which keeps its accessor object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.ComponentModel;

using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.Common;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces.BusSupervision;
using torneTec.FlexRayMM.MessageManager.Interfaces.Settings;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;

using TorneTec.Hbc.Data;




namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
    /// <summary>
    /// Static helper class; every method takes the accessor object explicitly, and nothing is
    /// cached between calls.
    /// </summary>
    internal class CommonHelper
    {
        #region SM internal methods

        /// <summary>
        /// Checks whether a Hil Signal is mapped to a XCP Frame FS 
        /// and the given Hil Signal is mapped to a Transmit or Receive Frame in which case the method returns true
        /// </summary>
        /// <param name="hilSignalInstance">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>Success of check</returns>
        internal static bool SignalInstanceIsXCPSignal(IObjectBase hilSignalInstance, BDASAccessors accessorObj)
        {
            // Every frame the HIL signal instance is a child of is checked, so one FS transmit or
            // receive frame among several is enough to return true.
            IEnumerable<IObjectBase> hilFrames = accessorObj.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(hilSignalInstance);
            foreach (IObjectBase hilFrame in hilFrames)
            {
                // The frame type is read again for the receive comparison; each call resolves the
                // first ECU frame reference and its content type.
                if (GetHILFrameType(hilFrame, accessorObj) == EFrameContentType.FIBEX_FrameSampleFS_Transmit
                    || GetHILFrameType(hilFrame, accessorObj) == EFrameContentType.FIBEX_FrameSampleFS_Receive)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the HILFrame type of a Hil Frame
        /// </summary>
        /// <param name="hilFrame">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>Type of the frame</returns>
        internal static EFrameContentType GetHILFrameType(IObjectBase hilFrame, BDASAccessors accessorObj)
        {
            // First() assumes the HIL frame has at least one ECU frame reference and throws
            // otherwise; the raw attribute value is cast to the content-type enum.
            IObjectBase ecuFrame = accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(hilFrame).First();
            return (EFrameContentType)accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(ecuFrame);
        }

        /// <summary>
        /// Gets the ECU signal to a given Hil Signal  
        /// </summary>
        /// <param name="hilSignalInstance">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>The ECU signal which is attached to the given Hil Signal</returns>
        internal static IObjectBase GetEcuSignal(IObjectBase hilSignalInstance, BDASAccessors bdasAccessors)
        {
            // Two hops, each taking the first child and throwing if it is missing: signal instance
            // to its bus-configuration signal, then that signal to its ECU signal.
            IObjectBase busCfgSignal = bdasAccessors.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgSignal.Children(hilSignalInstance).First();
            IObjectBase ecuSignal = bdasAccessors.BusCfgSignalIfc.Relations.ECUSignalRef.Children(busCfgSignal).First();
            return ecuSignal;
        }

        /// <summary>
        /// Checks if a given Hil Signal is mapped to a ECU signal which is sent by more than one ECUs
        /// * it is not a XCP signal and
        /// * the "isSending" flag is set to true and the signal is sent by more than one ECU 
        ///  or set to false  and the signal is received from more than one ECU
        /// </summary>
        /// <param name="hilSignalInstance">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>Whether the check succeeds</returns>
        internal static bool IsSendedFromMoreThanOneEcuAndIsNotXCP(IObjectBase hilSignalInstance, BDASAccessors bdasAccessors)
        {
            // XCP signals are excluded first, so they never count as multi-sender, whatever their
            // sender count.
            if (SignalInstanceIsXCPSignal(hilSignalInstance, bdasAccessors))
            {
                return false;
            }

            IObjectBase ecuSignal = GetEcuSignal(hilSignalInstance, bdasAccessors);
            // The channel used for the sender count comes from the first frame the instance
            // belongs to.
            IObjectBase busCfgFrame = bdasAccessors.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(hilSignalInstance).First();
            // More than one sending ECU on that channel makes the result true; one or zero gives
            // false.
            if (CommonDMChecker.GetSendingEcusOfKmatrixSignal(ecuSignal, true, CommonDMChecker.GetFlexRayChannelNameOf(busCfgFrame)).Count() > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if a given Hil Signal is mapped to a Nm Signal
        /// </summary>
        /// <param name="hilSignalInstance">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>Whether the check succeeds</returns>
        internal static bool IsNM(IObjectBase hilSignalInstance, BDASAccessors bdasAccessors)
        {
            // Goes instance to ECU signal instance to its matrix frame, and compares that frame's
            // content type with the network-management frame type.
            IObjectBase ecuSignalInstance = bdasAccessors.BusCfgSignalInstanceIfc.Relations.ECUSignalInstanceRef.Children(hilSignalInstance).First();
            IObjectBase kMatrixFrame = bdasAccessors.KMatrixSignalInstanceIfc.Relations.IsChildOfKMatrixFrame.Children(ecuSignalInstance).First();
            EFrameContentType ecuFrameType = (EFrameContentType)bdasAccessors.KMatrixFrameIfc.Data.FrameContentType.GetValue(kMatrixFrame);
            if (ecuFrameType == EFrameContentType.FIBEX_FrameNm)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// If a given Hil Signal is mapped to a ECU signal which is sent by more than one ECUs.
        /// It computes one of the sending ECU of the signal.
        /// </summary>
        /// <param name="hilSignalInstance">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>The ECU sender (or null)</returns>
        internal static IObjectBase GetECUForSignalAPIExtension(IObjectBase hilSignalInstance, BDASAccessors bdasAccessors)
        {
            // Both lookups take the first child and throw if the instance has no ECU signal
            // instance or no parent frame.
            IObjectBase ecuSignalInstance = bdasAccessors.BusCfgSignalInstanceIfc.Relations.ECUSignalInstanceRef.Children(hilSignalInstance).First();
            IObjectBase busCfgFrame = bdasAccessors.BusCfgSignalInstanceIfc.Relations.IsChildOfBusCfgFrame.Children(hilSignalInstance).First();
            /*
                In case of SignalAPIExtension signals sent by more than one ECU, take over one of these sending ECU of the signal
             */
            IObjectBase sendingEcu = CommonDMChecker.GetSendingEcuOfKmatrixSignalInstance(ecuSignalInstance, true, CommonDMChecker.GetFlexRayChannelNameOf(busCfgFrame)).FirstOrDefault();

            // The ECU is returned only for multi-sender non-XCP signals or NM signals; every other
            // signal yields null, even when it has a sender.
            if (IsSendedFromMoreThanOneEcuAndIsNotXCP(hilSignalInstance, bdasAccessors) || IsNM(hilSignalInstance, bdasAccessors))
            {
                if (sendingEcu != null)
                {
                    return sendingEcu;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines if a given Hil Signal is mapped to a ECU signal which is sent by more than one ECUs
        /// * it is not a XCP signal and
        /// * the "isSending" flag is set to true and the signal is sent by more than one ECU 
        ///  or set to false  and the signal is received from more than one ECU
        /// </summary>
        /// <returns>The ECU qualifier as a string</returns>
        internal static string GetSignalECUQualifier(IObjectBase hilSignalInstance, BDASAccessors bdasAccessors)
        {
            // An empty string is the result for any signal that needs no ECU qualifier, so callers
            // can append it unconditionally.
            string qualifier = "";
            //Get ECU qualifier if it's an SAPI signal
            IObjectBase sendingECU = GetECUForSignalAPIExtension(hilSignalInstance, bdasAccessors);
            // The same condition as in GetECUForSignalAPIExtension is evaluated again; sendingECU
            // is already null when it fails.
            if (IsSendedFromMoreThanOneEcuAndIsNotXCP(hilSignalInstance, bdasAccessors) || IsNM(hilSignalInstance, bdasAccessors))
            {
                if (sendingECU != null)
                {
                    // Wraps the sender's short name, e.g. short name EcuA gives "_<EcuA>".
                    qualifier = "_<" + bdasAccessors.KMatrixShortNameAccessor.GetValue(sendingECU) + ">";
                }
            }
            return qualifier;
        }

        /// <summary>
        /// Returns the configuration id 
        /// </summary>
        /// <param name="lbusCfgData">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>ConfigurationId</returns>
        internal static uint GetConfigurationId(IBusCfgData lbusCfgData, BDASAccessors accessorObj)
        {
            // Only the first project-settings top node is read; First() throws if there is none.
            IObjectBase busCfgDataPrjSettings = accessorObj.BusCfgDataPrjSettingsIfc.TopNodes.First();

            // The flag is nullable. Null or false both fall through to 0, so a configuration id is
            // returned only when the project is explicitly prepared for multiple busses on the CN.
            if (accessorObj.BusCfgDataPrjSettingsIfc.Data.PreparedForMultipleBussesOnCN.GetValue(busCfgDataPrjSettings) != null)
            {
                if (accessorObj.BusCfgDataPrjSettingsIfc.Data.PreparedForMultipleBussesOnCN.GetValue(busCfgDataPrjSettings).Value)
                {
                    return Convert.ToUInt32(accessorObj.BusCfgDataPrjSettingsIfc.Data.ConfigurationId.GetValue(busCfgDataPrjSettings));
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the name of the FrameTriggeringType parameter 
        /// </summary>
        /// <param name="HILFrame">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>Parameter name</returns>
        internal static string GetFrameTriggeringTypeParameterName(IObjectBase HILFrame, EFrameDirection FrameDirection)
        {
            // Convert.ToInt32 of the negated direction check passes 0 for transmitting frames and
            // 1 for any other direction, e.g. Receiving gives !(false), so 1.
            string protocolChannelPostfix = CommonDMChecker
                .GetFlexRayChannelPostfix(HILFrame, Convert.ToInt32(!(FrameDirection == EFrameDirection.Transmitting)));
            string strParameterName = "FrameTriggeringType";

            // Only the exact postfix "_chB" switches to the channel-2 parameter name; any other
            // postfix keeps "FrameTriggeringType".
            if (protocolChannelPostfix.Equals("_chB"))
            {
                strParameterName = "FrameTriggeringTypeCh2";
            }

            return strParameterName;
        }

        /// <summary>
        /// Returns wether the given ECU frame has subframes
        /// </summary>
        /// <returns>Boolean</returns>
        internal static bool HasSubFrames(IObjectBase ECUFrame, bool isSending, BDASAccessors accessorObj)
        {

            // Subframes are looked for only on the sending side; with isSending false the result
            // is always false.
            if (isSending)
            {
                IEnumerable<IObjectBase> ECUMultiplexers = accessorObj.KMatrixFrameIfc.Relations.IsParentOfKMatrixFrameMultiplexer.Children(ECUFrame);
                // True as soon as any multiplexer of the frame has at least one subframe; a frame
                // with multiplexers but no subframes gives false.
                if (ECUMultiplexers != null)
                {
                    foreach (IObjectBase ECUMultiplexer in ECUMultiplexers)
                    {

                        IEnumerable<IObjectBase> ECUSubFrames = accessorObj.KMatrixFrameMultiplexerIfc.Relations.IsParentOfKMatrixSubFrame.Children(ECUMultiplexer);
                        if (ECUSubFrames != null && ECUSubFrames.Count() > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the default switch code(s) as an int array (with 2 elements - one for Cyclic Switchcode; one for event switch code)
        /// </summary>
        /// <param name="HILFrame">internal Hil parameter. However, for reasons unspecific to torneTec this parameter can not be made internal</param>
        /// <returns>Array with the default switch code(s)</returns>
        internal static int[] GetDefaultSwitchCodes(IKMatrixData kMatrixData, IObjectBase HILFrame, BDASAccessors accessorObj)
        {
            // Index 0 holds the cyclic switch code and index 1 the event switch code; -1 in a slot
            // means no such code.
            int[] defaultSwitchCodes = new int[] { -1, -1 };


            // The HIL frame's out-port parents decide the direction: with none, the frame is not
            // transmitted and both slots stay -1.
            IEnumerable<IObjectBase> directions = accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgOutPort.Children(HILFrame);
            if (directions.Count() > 0) // true if transmitted frame else no transmitted frame
            {
                IObjectBase ecuFrame = accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(HILFrame).First();

                EFrameTriggeringType triggeringType;
                // With any transmission mode declared in the matrix, subframe frames use the
                // frame-level triggering type for their channel, and other frames use the type of
                // transmission mode 1.
                if(HasTransmissionModes(kMatrixData, accessorObj))
                {
                    if (HasSubFrames(ecuFrame, true,accessorObj))
                    {
                        string channelId = GetChannelID(ecuFrame, accessorObj);
                        triggeringType = GetTriggeringType_WOT(ecuFrame,kMatrixData,channelId, accessorObj);
                    }else{
                        // This branch has no subframes, so the switch below is skipped and the
                        // type computed here does not affect the result.
                        triggeringType = GetTriggeringType(ecuFrame, 1, accessorObj);                    
                    }
                }
                else
                {
                    // Without transmission modes, the channel id is the concatenation of the names
                    // of all distinct connected channels, in relation order.
                    IList<IObjectBase> physicalPorts = GetConnectedChannels(ecuFrame, accessorObj);
                    StringBuilder channelIds = new StringBuilder();

                    foreach (IObjectBase physicalPort in physicalPorts)
                    {
                        channelIds.Append(accessorObj.KMatrixChannelIfc.Data.FlexRayChannelName.GetValue(physicalPort).Value.ToString());
                    }
                    string channelId = channelIds.ToString();
                    triggeringType = GetTriggeringType_WOT(ecuFrame,kMatrixData, channelId, accessorObj);
                }    



                // Switch codes are filled only for multiplexed frames; a transmitted frame without
                // subframes returns {-1, -1}.
                if (HasSubFrames(ecuFrame, true,accessorObj))
                {
                    switch (triggeringType)
                    {
                        // Cyclic-only types: the cyclic default goes to slot 0, and slot 1 mirrors
                        // it only when the TX transmission-mode SL interface is enabled. For
                        // example code 3 gives {3, 3} when enabled and {3, -1} when not.
                        case EFrameTriggeringType.CyclicMasterFrame:
                        case EFrameTriggeringType.CyclicChannelToChannelSwitch:
                        case EFrameTriggeringType.CyclicSlaveFrame:
                        case EFrameTriggeringType.CyclicNmFrame:                        
                            if (accessorObj.BusCfgFrameIfc.Data.DefaultCyclicSwitchCode.GetValue(HILFrame) != null)
                            {
                                // The stored value is cast through uint to int; codes up to
                                // int.MaxValue keep their value, larger ones wrap to negative in
                                // the default unchecked context.
                                uint defaultSwitchCode = (uint)accessorObj.BusCfgFrameIfc.Data.DefaultCyclicSwitchCode.GetValue(HILFrame).Value;
                                defaultSwitchCodes[0] = (int)defaultSwitchCode;
                                // This flag is read with .Value, so it must be set whenever a
                                // default cyclic switch code is present.
                                if (accessorObj.BusCfgFrameIfc.Data.EnableTXTransmissionModesSLInterface.GetValue(HILFrame).Value)
                                {
                                    defaultSwitchCodes[1] = (int)defaultSwitchCode;
                                }
                                else
                                {
                                    defaultSwitchCodes[1] = -1;
                                }

                            }

                            break;
                        // Event-only types fill slot 1 and leave slot 0 at -1, e.g. event code 5
                        // gives {-1, 5}.
                        case EFrameTriggeringType.EventMasterFrame:
                        case EFrameTriggeringType.EventChannelToChannelSwitch:
                        case EFrameTriggeringType.EventSlaveFrame:
                        case EFrameTriggeringType.EventNmFrame:                        
                            if (accessorObj.BusCfgFrameIfc.Data.DefaultEventSwitchCode.GetValue(HILFrame) != null)
                            {
                                uint defaultSwitchCode = (uint)accessorObj.BusCfgFrameIfc.Data.DefaultEventSwitchCode.GetValue(HILFrame).Value;
                                //Use -1 to show, that there is not such a value as this type of frame doesn't have a cyclic part
                                defaultSwitchCodes[1] = (int)defaultSwitchCode;
                                defaultSwitchCodes[0] = -1;
                            }
                            break;

                        // Combined cyclic-plus-event types fill each slot independently, so a
                        // missing default leaves only that slot at -1, e.g. cyclic 2 and no event
                        // gives {2, -1}.
                        case EFrameTriggeringType.CyclicChannelToChannelSwitchAndEventMasterFrame:
                        case EFrameTriggeringType.CyclicChannelToChannelSwitchAndEventSlaveFrame:
                        case EFrameTriggeringType.CyclicChannelToChannelSwitchAndEventNmFrame:
                        case EFrameTriggeringType.CyclicChannelToChannelSwitchAndEventChannelToChannelSwitch:
                            if (accessorObj.BusCfgFrameIfc.Data.DefaultCyclicSwitchCode.GetValue(HILFrame) != null)
                            {
                                uint defaultSwitchCode = (uint)accessorObj.BusCfgFrameIfc.Data.DefaultCyclicSwitchCode.GetValue(HILFrame).Value;
                                defaultSwitchCodes[0] = (int)defaultSwitchCode;
                            }
                            if (accessorObj.BusCfgFrameIfc.Data.DefaultEventSwitchCode.GetValue(HILFrame) != null)
                            {
                                uint defaultSwitchCode = (uint)accessorObj.BusCfgFrameIfc.Data.DefaultEventSwitchCode.GetValue(HILFrame).Value;
                                defaultSwitchCodes[1] = (int)defaultSwitchCode;
                            }
                            break;
                    }
                }

            }
            return defaultSwitchCodes;
        }

        /// <summary>
        /// Decides from the frame's triggering type whether its subframes are triggered; only the
        /// five slave, NM and channel-to-channel-switch types checked below count.
        /// </summary>
        public static bool HasTriggeredSubframes(IObjectBase ecuFrame, IKMatrixData lkMatrixData, BDASAccessors accessorObj)
        {
            EFrameTriggeringType triggeringType;

            // With transmission modes, mode 1's timing decides. VariableChannelToChannelSwitch,
            // which is also returned when mode 1 has no timing, falls back to the frame-level type
            // for the frame's channel id.
            if (HasTransmissionModes(lkMatrixData, accessorObj))
            {
                triggeringType = GetTriggeringType(ecuFrame, 1, accessorObj);
                if (triggeringType == EFrameTriggeringType.VariableChannelToChannelSwitch)
                {
                    string channelId = GetChannelID(ecuFrame, accessorObj);
                    triggeringType = GetTriggeringType_WOT(ecuFrame, lkMatrixData, channelId, accessorObj);
                }
            }else{
                // Without transmission modes, the channel id is built from the connected channels'
                // name values and the frame-level type is used.
                IList<IObjectBase> physicalPorts = GetConnectedChannels(ecuFrame, accessorObj);
                StringBuilder channelIds = new StringBuilder();

                foreach (IObjectBase physicalPort in physicalPorts)
                {
                    channelIds.Append(accessorObj.KMatrixChannelIfc.Data.FlexRayChannelName.GetValue(physicalPort));
                }
                {
                    string channelId = channelIds.ToString();
                    triggeringType = GetTriggeringType_WOT(ecuFrame, lkMatrixData, channelId, accessorObj);
                }
            }


            // For example, a frame whose type resolves to EventSlaveFrame returns true, and a
            // CyclicMasterFrame returns false.
            if (triggeringType == EFrameTriggeringType.CyclicSlaveFrame
                 || triggeringType == EFrameTriggeringType.CyclicChannelToChannelSwitchAndEventSlaveFrame
                 || triggeringType == EFrameTriggeringType.EventSlaveFrame
                 || triggeringType == EFrameTriggeringType.CyclicChannelToChannelSwitchAndEventNmFrame
                 || triggeringType == EFrameTriggeringType.EventChannelToChannelSwitch
                   )
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// A global check on the whole matrix, not on one frame: true when any transmission mode
        /// declaration top node exists.
        /// </summary>
        internal static bool HasTransmissionModes(IKMatrixData kMatrixData, BDASAccessors accessorObj)
        {
            IKMatrixTransmissionModeDeclaration transmissionModeData = kMatrixData.Entities.TransmissionModeDeclaration;
            bool hasTransmissionModes = transmissionModeData.TopNodes.Any();
            return hasTransmissionModes;
        }

        /// <summary>
        /// Returns one repeating time per subframe, in switch-code order. GetRepeatingTimeRange_WOT
        /// always returns one value, so the list length equals the subframe count.
        /// </summary>
        private static List<double> GetSubframeCyclicTimings_WOT(IObjectBase ecuFrame, IKMatrixData lkMatrixData, BDASAccessors accessorObj)
        {
            List<double> repeatingTimeRanges = new List<double>();
            foreach (var subFrame in GetSwitchCodeSortedSubframes(ecuFrame, lkMatrixData, accessorObj))
            {
                // The channel id comes from the parent frame, so every subframe is resolved
                // against the same channel.
                string channelID = GetChannelID(ecuFrame,accessorObj);
                // The subframe object is read with the frame-level repeating-time attributes,
                // including the Ch2 override for channel B.
                List<double> repeatingTimeRange = GetRepeatingTimeRange_WOT(subFrame, lkMatrixData, channelID,accessorObj); 
                    if (repeatingTimeRange.Count > 0)
                    {
                        repeatingTimeRanges.Add(repeatingTimeRange.First());
                    }
            }
            return repeatingTimeRanges;
        }

        /// <summary>
        /// Collects subframes from all multiplexers of the frame into one list, then orders it by
        /// switch code. A frame without multiplexers gives an empty list.
        /// </summary>
        public static IList<IObjectBase> GetSwitchCodeSortedSubframes(IObjectBase ecuFrame, IKMatrixData lkMatrixData, BDASAccessors accessorObj)
        {
            List<IObjectBase> sublist = new List<IObjectBase>();
            IEnumerable<IObjectBase> ECUMultiplexers = accessorObj.KMatrixFrameIfc.Relations.IsParentOfKMatrixFrameMultiplexer.Children(ecuFrame);
            if (ECUMultiplexers != null)
            {
                foreach (IObjectBase ECUMultiplexer in ECUMultiplexers)
                {
                    IEnumerable<IObjectBase> ECUSubFrames = accessorObj.KMatrixFrameMultiplexerIfc.Relations.IsParentOfKMatrixSubFrame.Children(ECUMultiplexer);
                    if (ECUSubFrames != null)
                    {
                        sublist.AddRange(ECUSubFrames);
                    }
                }
            }
            // List.Sort is not stable, so subframes with equal switch codes, or all without one,
            // may come out in any relative order.
            sublist.Sort(new SubframeComparer(accessorObj)); // Sort by switchcode
            return sublist;
        }

        /// <summary>
        /// Flattens the timings of all transmission mode declarations under the frame into one
        /// list, in relation order; no filtering by mode number happens here.
        /// </summary>
        public static IList<IObjectBase> GetEcuFrameTimingList(IObjectBase ecuFrame, BDASAccessors accessorObj)
        {
            IList<IObjectBase> TMTimingList = new List<IObjectBase>();
            IEnumerable<IObjectBase> ECUTransmissionModes = accessorObj.KMatrixFrameIfc.Relations.IsParentOfKMatrixTransmissionModeDeclaration.Children(ecuFrame);
            if (ECUTransmissionModes != null)
            {
                //Get ECU CyclicControlledTimings
                foreach (IObjectBase ECUTransmissionMode in ECUTransmissionModes)
                {
                    IEnumerable<IObjectBase> ECUCt = accessorObj.KMatrixTransmissionModeDeclarationIfc.Relations.IsParentOfKMatrixTransmissionModeTiming.Children(ECUTransmissionMode);
                    if (ECUCt != null && ECUCt.Count() > 0)
                    {
                        foreach (IObjectBase tm in ECUCt) // without CyclicControlledTimings there is no transmissionMode
                        {
                            TMTimingList.Add(tm);
                        }
                    }
                }
            }
            return TMTimingList;
        }

        /// <summary>
        /// Returns the cyclic repeating times for one transmission mode and is never empty; when
        /// nothing is found the list is {0}.
        /// </summary>
        public static List<double> GetFrameCTList(IKMatrixData lkMatrixData, uint UserDefinedTransmissionMode, IObjectBase ecuFrame, BDASAccessors accessorObj)
        {
            List<double> repeatingTimeRanges = new List<double>();

            if (HasSubFrames(ecuFrame, true, accessorObj))
            {
                //Use cyclic timing from first subframe,if has subframes by WOT
                if (UserDefinedTransmissionMode == 1)
                {
                    // For multiplexed frames only mode 1 yields subframe timings; any other
                    // requested mode leaves the list empty, which later becomes {0}.
                    repeatingTimeRanges = GetSubframeCyclicTimings_WOT(ecuFrame, lkMatrixData, accessorObj);
                }
            }else{

                IEnumerable<IObjectBase> TMTimingList = GetEcuFrameTimingList(ecuFrame, accessorObj);
                IObjectBase cyclicTiming;
                uint currentTM;
                foreach (IObjectBase TMTiming in TMTimingList)
                {
                    // TransmissionMode is read with .Value and so must be set on every timing.
                    currentTM = accessorObj.KMatrixTransmissionModeTimingIfc.Data.TransmissionMode.GetValue(TMTiming).Value;
                    if (currentTM == UserDefinedTransmissionMode)
                    {
                        // Each matching timing contributes the first cyclic controlled timing's
                        // value, if set. For example timings for modes 1 and 2 with ranges 10 and
                        // 20, asked for mode 2, give {20}.
                        if (accessorObj.KMatrixTransmissionModeTimingIfc.Relations.IsParentOfKMatrixCyclicControlledTiming.Children(TMTiming).Count() > 0)
                        {
                            cyclicTiming = accessorObj.KMatrixTransmissionModeTimingIfc.Relations.IsParentOfKMatrixCyclicControlledTiming.Children(TMTiming).First();
                            if (accessorObj.KMatrixCyclicControlledTimingIfc.Data.RepeatingTimeRangeValue.GetValue(cyclicTiming) != null)
                            {  
                                double repeatingTimeRange = accessorObj.KMatrixCyclicControlledTimingIfc.Data.RepeatingTimeRangeValue.GetValue(cyclicTiming).Value;
                                repeatingTimeRanges.Add(repeatingTimeRange);

                            }
                        }
                    }
                }
                
            }

            if (repeatingTimeRanges.Count == 0)
            {
                repeatingTimeRanges.Add(0);
            }
            return repeatingTimeRanges;
        }

        /// <summary>
        /// Frame-level variant without transmission modes: subframe timings for multiplexed frames,
        /// else the frame's own value for the given channel, with {0} when empty.
        /// </summary>
        public static List<double> GetFrameCTList_WOT(IKMatrixData lkMatrixData, IObjectBase ecuFrame, string channelId, BDASAccessors accessorObj)
        {
            List<double> repeatingTimeranges = new List<double>();
            if (HasSubFrames(ecuFrame, true, accessorObj))
            {
                repeatingTimeranges = GetSubframeCyclicTimings_WOT(ecuFrame, lkMatrixData,accessorObj);
            }
            else
            {
                repeatingTimeranges = GetRepeatingTimeRange_WOT(ecuFrame, lkMatrixData, channelId,accessorObj);
            }

            if (repeatingTimeranges.Count == 0)
            {
                repeatingTimeranges.Add(0);
            }
            return repeatingTimeranges;
        }
        /// <summary>
        /// Always returns exactly one value. The base repeating time, or 0.0 when unset, is
        /// replaced by the Ch2 value only when that is set, the channel id is exactly "B" and the
        /// matrix uses more than one channel.
        /// </summary>
        public static List<double> GetRepeatingTimeRange_WOT(IObjectBase ecuFrame, IKMatrixData lkMatrixData, string channelID, BDASAccessors accessorObj)
        {
            List<double> repeatingTimeranges = new List<double>();
            double repeatingTimeRange = 0.0;
            if (accessorObj.KMatrixFrameIfc.Data.RepeatingTimeRange.GetValue(ecuFrame)!= null)
            {
                repeatingTimeRange = (double)accessorObj.KMatrixFrameIfc.Data.RepeatingTimeRange.GetValue(ecuFrame).Value;
            }
            // Channel ids are concatenations of channel names. A frame on two channels gets both
            // names in one string, which selects Ch2 only if that combined string itself equals
            // "B".
            if ((accessorObj.KMatrixFrameIfc.Data.RepeatingTimeRangeCh2.GetValue(ecuFrame) != null) && channelID.Equals("B") && CommonDMChecker.MoreThanOneChannelIsUsed(lkMatrixData))
            {
                repeatingTimeRange = (double)accessorObj.KMatrixFrameIfc.Data.RepeatingTimeRangeCh2.GetValue(ecuFrame).Value;
            }
            repeatingTimeranges.Add(repeatingTimeRange);
            return repeatingTimeranges;
        }
        /// <summary>
        /// Same override rule as GetRepeatingTimeRange_WOT, applied to the triggering type;
        /// VariableChannelToChannelSwitch is the result when neither attribute is set.
        /// </summary>
        public static EFrameTriggeringType GetTriggeringType_WOT(IObjectBase ecuFrame, IKMatrixData lkMatrixData, string channelID, BDASAccessors accessorObj)
        {
            EFrameTriggeringType triggeringType = EFrameTriggeringType.VariableChannelToChannelSwitch;

            if (accessorObj.KMatrixFrameIfc.Data.FrameTriggeringType.GetValue(ecuFrame)!= null)
            {
                triggeringType = accessorObj.KMatrixFrameIfc.Data.FrameTriggeringType.GetValue(ecuFrame).Value;
            }
            if (accessorObj.KMatrixFrameIfc.Data.FrameTriggeringTypeCh2.GetValue(ecuFrame)!= null && channelID.Equals("B") && CommonDMChecker.MoreThanOneChannelIsUsed(lkMatrixData))
            {
                triggeringType = accessorObj.KMatrixFrameIfc.Data.FrameTriggeringTypeCh2.GetValue(ecuFrame).Value;
            }
            return triggeringType;
        }




        /// <summary>
        /// The first timing whose mode number equals TransmissionModeToConsider decides. If its
        /// triggering type is unset, GetValueOrDefault gives the enum's zero value; if no timing
        /// matches, VariableChannelToChannelSwitch stays.
        /// </summary>
        public static EFrameTriggeringType GetTriggeringType(IObjectBase ecuFrame, uint TransmissionModeToConsider, BDASAccessors accessorObj)
        {
            EFrameTriggeringType triggeringType = EFrameTriggeringType.VariableChannelToChannelSwitch;
            IEnumerable<IObjectBase> TMTimingList = GetEcuFrameTimingList(ecuFrame, accessorObj);
            uint currentTM;
            foreach (IObjectBase TMTiming in TMTimingList)
            {
                currentTM = accessorObj.KMatrixTransmissionModeTimingIfc.Data.TransmissionMode.GetValue(TMTiming).Value;
                if (currentTM == TransmissionModeToConsider)
                {
                    triggeringType = accessorObj.KMatrixTransmissionModeTimingIfc.Data.FrameTriggeringType.GetValue(TMTiming).GetValueOrDefault();
                    break;
                }
            }
            return triggeringType;
        }
        /// <summary>
        /// Concatenates the name values of the frame's distinct connected channels in order; a
        /// frame with no connected channel gives an empty string.
        /// </summary>
        public static string GetChannelID(IObjectBase ecuFrame, BDASAccessors accessorObj)
        {
            IList<IObjectBase> physicalPorts = GetConnectedChannels(ecuFrame, accessorObj);

            StringBuilder channelIds = new StringBuilder();

            foreach (IObjectBase physicalPort in physicalPorts)
            {
                channelIds.Append(accessorObj.KMatrixChannelIfc.Data.FlexRayChannelName.GetValue(physicalPort));
            }
            return channelIds.ToString();
        }





        /// <summary>
        /// Links entries for the same frame on different channels through 1-based list indices,
        /// where -1 means not yet linked. It first pairs signal entries with each other and with
        /// raw entries, then pairs raw entries with each other.
        /// </summary>
        public static void SetPDUAndPDURawRef(List<IWritable> txrx, List<IWritable> txrxRaw)
        {
            int indexTxRx = 0;
            for (; indexTxRx < txrx.Count; indexTxRx++)
            {
                FrameSignalStruct entry = (FrameSignalStruct)txrx[indexTxRx];

                // Only unlinked entries search for partners, so a pair is made once. For example,
                // entries 0 and 3 sharing FrameRef on different channels get 4 and 1, and entry 3
                // is then skipped. With several matches the last one wins.
                if (entry.PDUMergeRef == -1)
                {
                    for (int index = 0; index < txrx.Count; index++)
                    {
                        if (index != indexTxRx)
                        {
                            FrameSignalStruct partner = (FrameSignalStruct)txrx[index];
                            if (entry.FrameRef == partner.FrameRef && entry.ChannelID != partner.ChannelID)
                            {
                                entry.PDUMergeRef = index + 1;
                                partner.PDUMergeRef = indexTxRx + 1;
                            }
                        }
                    }
                }

                // Raw matching runs for every signal entry, linked or not. The signal entry gets
                // the raw index in PDUMergeRawRef, and the raw partner gets the signal index in
                // its PDUMergeRef.
                for (int index = 0; index < txrxRaw.Count; index++)
                {
                    RawFrameStruct partner = (RawFrameStruct)txrxRaw[index];
                    if (entry.FrameRef == partner.FrameRef && entry.ChannelID != partner.ChannelID)
                    {
                        entry.PDUMergeRawRef = index + 1;
                        partner.PDUMergeRef = indexTxRx + 1;
                    }
                }
            }


            // This pass checks only PDUMergeRawRef, so raw entries touched in the first pass
            // through PDUMergeRef can still be paired among themselves here.
            for (indexTxRx = 0; indexTxRx < txrxRaw.Count; indexTxRx++)
            {
                RawFrameStruct entry = (RawFrameStruct)txrxRaw[indexTxRx];

                if (entry.PDUMergeRawRef == -1)
                {
                    for (int index = 0; index < txrxRaw.Count; index++)
                    {
                        if (index != indexTxRx)
                        {
                            RawFrameStruct partner = (RawFrameStruct)txrxRaw[index];
                            if (entry.FrameRef == partner.FrameRef && entry.ChannelID != partner.ChannelID)
                            {
                                entry.PDUMergeRawRef = index + 1;
                                partner.PDUMergeRawRef = indexTxRx + 1;
                            }
                        }
                    }
                }
            }
        }
        public static void InsertInListIfRawFrame(IBusCfgData lbusCfgData, IKMatrixData lkMatrixData, IObjectBase configFrame, bool isReceiving, IList<IWritable> frameList, ICollection<IWritable> rawFrameList, BDASAccessors accessorObj)
        {
            bool rawDataGeneration;

            // The RX or TX raw-generation flag is chosen by direction and read with .Value, so it
            // must be set on the frame.
            if (isReceiving)
            {
                rawDataGeneration = accessorObj.BusCfgFrameIfc.Data.RXRawDataSLGeneration.GetValue(configFrame).Value;
            }
            else
            {
                rawDataGeneration = accessorObj.BusCfgFrameIfc.Data.TXRawDataSLGeneration.GetValue(configFrame).Value;
            }

            if (rawDataGeneration)
            {
                // The struct gets the negated flag, i.e. true for the sending direction.
                rawFrameList.Add(new RawFrameStruct(lbusCfgData, lkMatrixData, configFrame, frameList, !isReceiving, accessorObj));
            }
        }
        public static void InsertInListIfFrameWithSignals(IBusCfgData lbusCfgData, IKMatrixData lkMatrixData, IObjectBase configFrame, IObjectBase ecu, IObjectBase applTask, bool receiving, bool monitoring, ParentFrameMapping mapping, IList<IWritable> frameList, IList<IWritable> signalList, SLDataGeneratorSettings settings, ICollection<IWritable> insertingList, BDASAccessors accessorObj)
        {
            // Frames without signal instances are skipped, so every inserted struct has at least
            // one signal.
            IEnumerable<IObjectBase> signals = accessorObj.BusCfgFrameIfc.Relations.IsParentOfBusCfgSignalInstance.Children(configFrame);
            if (signals != null && signals.Count() > 0)
            {
                insertingList.Add(new FrameSignalStruct(lbusCfgData, lkMatrixData, configFrame, ecu, applTask, receiving, monitoring, mapping, frameList, signalList, settings, accessorObj));
            }
        }
        /// <summary>
        /// Recursively turns nested lists into nested object arrays, e.g. a list {1, {2, 3}}
        /// becomes object[] {1, object[] {2, 3}}. Arrays are IList too and are copied the same way;
        /// strings are not IList and stay as they are.
        /// </summary>
        internal static object[] ConvertListToArray(IList list)
        {
            object[] objectArray = new object[list.Count];
            int index = 0;
            foreach (object currentObject in list)
            {
                if (currentObject is IList)
                {
                    objectArray[index] = ConvertListToArray((IList)currentObject);
                }
                else
                {
                    objectArray[index] = currentObject;
                }
                index++;
            }
            return objectArray;
        }
        /// <summary>
        /// Null gives "". ToString uses the current culture, so for float, double, long and ulong
        /// any comma is replaced by a period, e.g. 1,5 under a comma-decimal culture becomes "1.5".
        /// Other types, such as int or decimal, keep their culture-formatted text.
        /// </summary>
        internal static string ParameterValueToString(object parameter)
        {
            if (parameter != null)
            {
                string text = parameter.ToString();
                if (parameter.GetType() == typeof(float) || parameter.GetType() == typeof(Double) || parameter.GetType() == typeof(ulong) || parameter.GetType() == typeof(long))
                {
                    text = text.Replace(',', '.');
                    return text;
                }
                return text;
            }
            return "";
        }
        internal static string EnumToString(object e)
        {
            //Get the Type information in an object
            FieldInfo fi = e.GetType().GetField(e.ToString());

            //Get the custom attributes of the type
            DescriptionAttribute[] attributes =
                (DescriptionAttribute[])fi.GetCustomAttributes(
                typeof(DescriptionAttribute), false);

            //return the first attribute you encountered
            if (attributes.Length > 0)
            {
                // The first DescriptionAttribute on the enum field wins over the member name.
                return attributes[0].Description;
            }

            //else fall back to the name of the enum value
            return e.ToString();
        }

        /// <summary>
        /// Returns all channels connected to the transmitting ECU
        /// </summary>
        /// <param name="ecuFrame">ecu frame</param>
        /// <returns>physical port of the channel as IList</returns>
        internal static IList<IObjectBase> GetConnectedChannels(IObjectBase ecuFrame, BDASAccessors accessorObj)
        {
            // Collects the distinct channels reachable through the frame's ports, keeping
            // first-seen order; a channel reached through two ports is listed once.
            IList<IObjectBase> physicalPorts = new List<IObjectBase>();

            IEnumerable<IObjectBase> ecuPorts = accessorObj.KMatrixFrameIfc.Relations.IsChildOfKMatrixAbstractPort.Children(ecuFrame);

            foreach (IObjectBase frameXConnector in ecuPorts)
            {
                IEnumerable<IObjectBase> physicalPortsList = accessorObj.KMatrixAbstractPortIfc.Relations.IsChildOfKMatrixChannel.Children(frameXConnector);

                foreach (IObjectBase physicalPort in physicalPortsList)
                {
                    if (!physicalPorts.Contains(physicalPort))
                    {
                        physicalPorts.Add(physicalPort);
                    }
                }
            }

            return physicalPorts;
        }

        /// <summary>
        /// Returns whether the format of the network is PDU-based or not
        /// </summary>
        /// <param name="ecuFrame">ecu frame</param>
        /// <returns>boolean depending on PDU-based (true) or Non-PDU-based (false) format</returns>
        internal static bool IsPDUBasedFileFormat(IObjectBase ecuFrame, BDASAccessors accessorObj)
        {
            // Indexing [0] requires at least one connected channel and throws otherwise. The root,
            // and so the flag, is taken from the first channel's first cluster.
            IObjectBase physicalPort = GetConnectedChannels(ecuFrame, accessorObj)[0];
            IObjectBase physicalChannel = accessorObj.KMatrixChannelIfc.Relations.IsChildOfKMatrixCluster.Children(physicalPort).First();
            IObjectBase kMatrixRoot = accessorObj.KMatrixClusterIfc.Relations.IsChildOfKMatrixRoot.Children(physicalChannel).First();

            return (bool)accessorObj.KMatrixRootIfc.Data.ECUNetworkFileIsPDUBased.GetValue(kMatrixRoot);
        }

        /// <summary>
        /// Checks whether the attached ECU is a Smart Hardware Board.
        /// </summary>
        /// <returns>True if the attached ECU is smart FlexRay board, false otherwise</returns>

        internal static bool SmartHILHardwareSelected(IBusCfgData busCfgData, BDASAccessors accessorObj)
        {
            // Only the first ECU top node is checked; First() throws when no ECU exists.
            IObjectBase ecu = accessorObj.BusCfgDataIfc.Entities.ECU.TopNodes.First();

            ESupportedBoardType boardType = (ESupportedBoardType)accessorObj.BusCfgEcuIfc.Data.BoardType.GetValue(ecu);
            return (boardType == ESupportedBoardType.SmartHILFlexRay);
        }

        

        /// <summary>
        /// True only when the ECU signal instance has an update bit position of 0 or more; an unset
        /// or negative position such as -1 gives false.
        /// </summary>
        internal static bool HasSignalInstanceAnUpdateBit(IObjectBase configSignalInstance, BDASAccessors accessorObj)
        {
            bool returnValue = false;
            // First() requires the configuration signal instance to reference an ECU signal
            // instance.
            IObjectBase signalInstance = accessorObj.BusCfgSignalInstanceIfc.Relations.ECUSignalInstanceRef.Children(configSignalInstance).First();
            if (accessorObj.KMatrixSignalInstanceIfc.Data.UpdateBitPosition.GetValue(signalInstance) != null)
            {
                if (Convert.ToInt64(accessorObj.KMatrixSignalInstanceIfc.Data.UpdateBitPosition.GetValue(signalInstance).Value) >= 0)
                {
                    returnValue = true;
                }
            }
            return returnValue;
        }



        #endregion

        /// <summary>
        /// Orders subframes by ascending switch code, using the accessor passed in at construction.
        /// </summary>
        private class SubframeComparer : IComparer<IObjectBase>
        {        
            private BDASAccessors m_accessorObj;

            public SubframeComparer(BDASAccessors accessorObj)
            {
                m_accessorObj = accessorObj;
            }
            public int Compare(IObjectBase x, IObjectBase y)
            {
                // A missing switch code counts as -99, so such subframes sort before any code
                // above -99, e.g. codes 2, unset, 0 sort as unset, 0, 2.
                int switchXValue = m_accessorObj.KMatrixSubFrameIfc.Data.SwitchCode.GetValue(x) != null ?
                    m_accessorObj.KMatrixSubFrameIfc.Data.SwitchCode.GetValue(x).Value : -99;

                int switchYValue = m_accessorObj.KMatrixSubFrameIfc.Data.SwitchCode.GetValue(y) != null ?
                    m_accessorObj.KMatrixSubFrameIfc.Data.SwitchCode.GetValue(y).Value : -99;

                int compareResult = switchXValue.CompareTo(switchYValue);
                return compareResult;
            }
        }

    }
}
