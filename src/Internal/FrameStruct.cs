using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using System.Text;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
	/// <summary>
	/// Class describing the frame related SL generation information.
	/// </summary>
	internal class FrameStruct : IWritable, IComparable<FrameStruct>, IComparable
	{
		/// <summary>
		/// Frame
		/// </summary>
		private IObjectBase m_Frame;
		/// <summary>
		/// Frame
		/// </summary>
		private IObjectBase m_ECUFrame;
		/// <summary>
		/// FlexRay DataModel Kmatrix Data
		/// </summary>
		private IKMatrixData m_kMatrixData;
        /// <summary>
        /// busCfg Data
        /// </summary>
        private IBusCfgData m_busCfgData;
		/// <summary>
		/// FlexRayDataModel BusCfgFlexRayClusterData object
		/// </summary>
		private BDASAccessors m_accessorObj;
		/// <summary>
		/// Cycle time lists of the frame
		/// </summary>
		private List<List<double>> frameCT;
		/// <summary>
		/// Initializes a new instance of the <see cref="FrameStruct"/> class.
		/// </summary>
		public FrameStruct(IBusCfgData lbusCfgData, IKMatrixData lkMatrixData, IObjectBase configFrame, BDASAccessors accessorObj)
		{
			m_accessorObj = accessorObj;
			m_Frame = configFrame;
			// Every config frame must have at least one ECU frame reference. First() throws
			// otherwise, and all K-Matrix lookups in this class go through m_ECUFrame.
			m_ECUFrame = accessorObj.BusCfgFrameIfc.Relations.ECUFrameRef.Children(m_Frame).First();
			m_kMatrixData = lkMatrixData;
			m_busCfgData = lbusCfgData;
            frameCT = new List<List<double>>();

			// With transmission modes, the cycle-time list for mode 1 always comes first. The list
			// for mode 0 follows only when the frame has no sending sub-frames. This matches the
			// order of entries built by GetFrameTypes.
			if (CommonHelper.HasTransmissionModes(m_kMatrixData,accessorObj))
			{
			
				frameCT.Add(CommonHelper.GetFrameCTList(lkMatrixData,1,m_ECUFrame, accessorObj));
				if (!CommonHelper.HasSubFrames(m_ECUFrame,true,accessorObj))
				{
					frameCT.Add(CommonHelper.GetFrameCTList(lkMatrixData, 0,m_ECUFrame, accessorObj));
				}	
			}
				
			else
			{
				// Without transmission modes, a single cycle-time list is taken for the frame's
				// channel. This is read through ChannelID, so m_ECUFrame and m_accessorObj must
				// already be set above.
				frameCT.Add(CommonHelper.GetFrameCTList_WOT(lkMatrixData, m_ECUFrame, ChannelID, accessorObj));
			}
		}


		#region public Methods
		/// <summary>
		/// Returns one frame type per transmission mode, in the same order as frameCT: mode 1 (TM
		/// true) first, then mode 0 (TM false) when there are no sending sub-frames. The ecuFrame
		/// parameter is not read; m_ECUFrame is used.
		/// </summary>
		public string[] GetFrameTypes(IObjectBase ecuFrame, BDASAccessors accessorObj)
		{
			List<string> frameTypes = new List<string>();
			frameTypes.Add(FrameTypeTMTrue);
			if (!CommonHelper.HasSubFrames(m_ECUFrame,true, accessorObj))
			{
				frameTypes.Add(FrameTypeTMFalse);
			}
			return frameTypes.ToArray();
		}

		/// <summary>
		/// Returns a single-entry array holding the triggering type of the frame on its current
		/// channel.
		/// </summary>
		public string[] GetFrameTypes_WOT(IObjectBase ecuFrame, BDASAccessors accessorObj)
		{
			List<string> frameTypes = new List<string>();
			EFrameTriggeringType frametype = CommonHelper.GetTriggeringType_WOT(m_ECUFrame, m_kMatrixData, ChannelID, accessorObj);
			frameTypes.Add(CommonHelper.EnumToString(frametype));
			return frameTypes.ToArray();
		}
		#endregion

		/// <summary>
		/// Gets or sets ConfigFrame
		/// </summary>
		/// <value>The ConfiggFrame.</value>
		public IObjectBase ConfigFrame
		{
			get
			{
				return m_Frame;
			}
		}

		#region elementID

		/// <summary>
		/// Gets or sets the element ID.
		/// </summary>
		/// <value>The element ID.</value>
		public string ElementID
		{
			get
			{
				string partOfName = string.Empty;
				if (CommonHelper.IsPDUBasedFileFormat(m_ECUFrame,m_accessorObj))
				{
					partOfName = "_" + FrameName;
				}
				// Built from slot ID, base cycle and cycle repetition, for example "12_0_4".
				// PDU-based file formats also append the frame short name, as in "12_0_4_Frame1",
				// so that frames sharing a slot/cycle pattern stay distinct.
				return FrameID + "_" + FrameBC + "_" + FrameCR + partOfName;
			}
		}
		#endregion
		#region fibexID

		/// <summary>
		/// Gets or sets the FIBEXB frame ID.
		/// </summary>
		/// <value>The frame ID.</value>
		public string FIBEXID
		{
			get
			{
				return m_accessorObj.KMatrixFrameIfc.Data.Id.GetValue(m_ECUFrame);
			}
		}
		#endregion
		#region frameName

		/// <summary>
		/// Gets or sets the name of the frame.
		/// </summary>
		/// <value>The name of the frame.</value>
		public string FrameName
		{
			get
			{
				return m_accessorObj.KMatrixFrameIfc.Data.ShortName.GetValue(m_ECUFrame);
			}
		}
		
		#endregion
		#region frameLength

		/// <summary>
		/// Gets or sets the length of the frame.
		/// </summary>
		/// <value>The length of the frame.</value>
		public int FrameLength
		{
			get
			{
				// Throws when the payload length is unset, because .Value is read from a nullable.
				return m_accessorObj.KMatrixFrameIfc.Data.PayloadLength.GetValue(m_ECUFrame).Value;
			}
		}
		#endregion
		#region frameID

		/// <summary>
		/// Gets the frame ID.
		/// </summary>
		public int FrameID
		{
			get
			{
				// Throws when the slot ID is unset, because .Value is read from a nullable.
				return m_accessorObj.KMatrixFrameIfc.Data.SlotId.GetValue(m_ECUFrame).Value;
			}
		}
		#endregion
		#region frameBC

		/// <summary>
		/// Gets the frame BC.
		/// </summary>
		public int FrameBC
		{
			get
			{
				return m_accessorObj.KMatrixFrameIfc.Data.BaseCycle.GetValue(m_ECUFrame).Value;
			}
		}
		#endregion
		#region frameCR

		/// <summary>
		/// Gets the frame CR.
		/// </summary>
		public int FrameCR
		{
			get
			{
				return m_accessorObj.KMatrixFrameIfc.Data.CycleRepetition.GetValue(m_ECUFrame).Value;
			}
		}
		#endregion
		#region frameType TM True

		/// <summary>
		/// Gets the type of the frame for TM True.
		/// </summary>
		/// <value>The type of the frame.</value>
		public string FrameTypeTMTrue
		{
			get
			{
				EFrameTriggeringType frametype;
				// Frames with sub-frames use the channel-based triggering type even when
				// transmission modes exist, because per-mode triggering types apply only to frames
				// without sub-frames.
				if (CommonHelper.HasTransmissionModes(m_kMatrixData,m_accessorObj))
				{
					if (HasSubFrames(true))
					{
						frametype =CommonHelper.GetTriggeringType_WOT(m_ECUFrame, m_kMatrixData,ChannelID,m_accessorObj);
					}
					else
					{
						frametype = CommonHelper.GetTriggeringType(m_ECUFrame, 1,m_accessorObj);
					}
				}
				else
				{
					frametype =CommonHelper.GetTriggeringType_WOT(m_ECUFrame, m_kMatrixData, ChannelID,m_accessorObj);
				}
				// An unset triggering type is reported as the literal "NONE". GetAttributeRows
				// tests for this exact string.
				if (frametype == EFrameTriggeringType.NotSet)
				{
					return "NONE";
				}
				return CommonHelper.EnumToString(frametype);
			}
		}
		#endregion

		#region frameType TM False

		/// <summary>
		/// Gets the type of the frame.
		/// </summary>
		/// <value>The type of the frame.</value>
		public string FrameTypeTMFalse
		{
			get
			{
				EFrameTriggeringType frametype = CommonHelper.GetTriggeringType(m_ECUFrame, 0,m_accessorObj);
				if (frametype == EFrameTriggeringType.NotSet)
				{
					return "NONE";
				}
				return CommonHelper.EnumToString(frametype);
			}
		}
		#endregion

		#region TxControllerName

		/// <summary>
		/// Gets the name of the TX controller.
		/// </summary>
		public string TxControllerName
		{
			get
			{
				// The TX and RX controller names are always the same value: the controller the
				// frame's CC buffer belongs to.
				return RxControllerName;
			}
		}
		#endregion
		#region RxControllerName

		/// <summary>
		/// Gets the name of the RX controller.
		/// </summary>
		public string RxControllerName
		{
			get
			{
				IObjectBase connectedController = ConnectedController;
				if (connectedController == null)
				{
					// A frame without a CC buffer or controller yields an empty name. The config
					// postfix is still appended to it in GetAttributeRows.
					return "";
				}
				return m_accessorObj.BusCfgShortNameAccessor.GetValue(connectedController);
			}
		}
		#endregion
		#region SendECUName
                                                
		/// <summary>
		/// Gets the name of the ECU.
		/// </summary>  
		public string SendECUName
		{
			get
			{
				IEnumerable<IObjectBase> ports = m_accessorObj.KMatrixFrameIfc.Relations.IsChildOfKMatrixOutPort.Children(m_ECUFrame);

				// The frame sended or received by an ECU
				if (ports != null)
				{
					// With exactly one send port, the owning ECU name is taken from the bus-config
					// short name accessor. The multi-port branch below uses the K-Matrix short
					// name accessor instead.
					if (ports.Count()==1)
					{
						IObjectBase sendECU = m_accessorObj.KMatrixOutPortIfc.Relations.IsChildOfKMatrixECU.Children(ports.First()).First();
						return m_accessorObj.BusCfgShortNameAccessor.GetValue(sendECU);						
					}
					// When all send ports belong to one ECU, that ECU is the sender.
					if (ports.Count() > 1)
					{
						// Check if the OutPort ECU is same for all the frame send-ports
						IObjectBase sendECU=m_accessorObj.KMatrixOutPortIfc.Relations.IsChildOfKMatrixECU.Children(ports.First()).First();
						string compareSendECU = m_accessorObj.KMatrixShortNameAccessor.GetValue(sendECU);
						string ECUName = "";
						bool isSameECU = true;
						for (int count = 1; count < ports.Count(); count++ )
						{
							IObjectBase ecu = m_accessorObj.KMatrixOutPortIfc.Relations.IsChildOfKMatrixECU.Children(ports.ElementAt(count)).First();
							ECUName = m_accessorObj.KMatrixShortNameAccessor.GetValue(ecu);
							if (!(compareSendECU == ECUName))
							{
								isSameECU = false;
							}
						}
						// The send ports belong to different ECUs. XCP frames get a fixed
						// placeholder name. Otherwise the sender is resolved as the single
						// K-Matrix ECU that also appears among the bus-config out-port ECUs of the
						// first node.
						if (isSameECU)
						{
							return compareSendECU;
						}
						else
						{
							string contentType = m_accessorObj.KMatrixFrameIfc.Data.FrameContentType.GetValue(m_ECUFrame).ToString();
							// The content type is compared by its enum name as text, so renaming
							// these enum members would silently change this result.
							if (contentType == "XCP_PRE_CONFIGURED" || contentType == "XCP_RUNTIME_CONFIGURED")
							{
								return "<XCP_node>";
							}

							// compare with CommunicationMatrix
							IObjectBase ecuTop = m_accessorObj.BusCfgDatadSPACENodeIfc.TopNodes.First();
							IEnumerable<IObjectBase> busCfgOutPort = m_accessorObj.BusCfgDatadSPACENodeIfc.Relations.IsParentOfBusCfgOutPort.Children(ecuTop);
							IList<string> cmPorts = new List<string>();
							foreach (IObjectBase busOutPort in busCfgOutPort)
							{
								IObjectBase busCfgECU = m_accessorObj.BusCfgOutPortIfc.Relations.ECURef.Children(busOutPort).First();
								if (!cmPorts.Contains(m_accessorObj.BusCfgShortNameAccessor.GetValue(busCfgECU)))
								{
									cmPorts.Add(m_accessorObj.BusCfgShortNameAccessor.GetValue(busCfgECU));
								}
							}

							IList<string> kmPorts = new List<string>();
							for (int count = 0; count < ports.Count(); count++)
							{
								IObjectBase ecu = m_accessorObj.KMatrixOutPortIfc.Relations.IsChildOfKMatrixECU.Children(ports.ElementAt(count)).First();
								string	ECUname = m_accessorObj.KMatrixShortNameAccessor.GetValue(ecu);
								if (!kmPorts.Contains(ECUname))
								{
									kmPorts.Add(ECUname);
								}
							}

							int commonECUCount = 0;
							string commonECU=string.Empty;
							foreach (string kmecu in kmPorts)
							{
								if (cmPorts.Contains(kmecu))
								{
									commonECUCount++;
									commonECU = kmecu;
								}
							}

							// A match is accepted only when exactly one ECU is shared between the
							// K-Matrix and the bus configuration. Zero or several matches fall
							// through to "<not_defined>".
							if(commonECUCount==1)
							{
								return commonECU;
							}
						}
					} 
				}

				// Reached when no send port exists, or when the sender cannot be narrowed to a
				// single ECU.
				return "<not_defined>";
			}
		}
		#endregion

		#region channelID

		/// <summary>
		/// Gets or sets the channel ID.
		/// </summary>
		/// <value>The channel ID.</value>
		public string ChannelID
		{
			get
			{
				IList<IObjectBase> connectedChannels = CommonHelper.GetConnectedChannels(m_ECUFrame,m_accessorObj);
				StringBuilder channelNames = new StringBuilder();
				foreach (IObjectBase channel in connectedChannels)
				{
					// Channel names are concatenated with no separator, in the order returned by
					// the helper; two channels give, for example, "AB". An unset channel name
					// throws on .Value.
					channelNames.Append(m_accessorObj.KMatrixChannelIfc.Data.FlexRayChannelName.GetValue(channel).Value.ToString());
				}
				return channelNames.ToString();
			}
		}
		#endregion

		#region SubFrames
		/// <summary>
		/// Only the sending direction is evaluated. For receiving (false) the result is always
		/// false.
		/// </summary>
		public bool HasSubFrames(bool isSending)
		{
			IEnumerable<IObjectBase> multiplexers;
			IEnumerable<IObjectBase> subFrames = new List<IObjectBase>();
			
			if (isSending)
			{
				multiplexers = 
					m_accessorObj.KMatrixFrameIfc.Relations.IsParentOfKMatrixFrameMultiplexer.Children(m_ECUFrame);
	
				if (multiplexers != null)
				{
					foreach (IObjectBase multiplexer in multiplexers)
					{
						subFrames = 
							m_accessorObj.KMatrixFrameMultiplexerIfc.Relations.IsParentOfKMatrixSubFrame.Children(multiplexer);
						// One multiplexer with at least one sub-frame is enough to return true.
						if (subFrames != null && subFrames.Count() > 0)
						{
							return true;
						}
					}
				}
				return false;
			}
			
			return false;
		}

		#endregion


		#region PayloadLength
		
		/// <summary>
		/// Payload length switch values of the frame:
		/// index 0 holds the value for the send direction,
		/// index 1 holds the value for the receive direction.
		/// </summary>
		private int[] PayloadLengthManipulableSwitches
		{
			get
			{
				// Index 0 holds the TX count and index 1 the RX count. Each count is between 0 and
				// 2.
				int[] switchArray = new int[2];
				switchArray[0] = GetPayloadLengthManipulableSwitch(true);
				switchArray[1] = GetPayloadLengthManipulableSwitch(false);
				return switchArray;
			}
		}

		/// <summary>
		/// Counts the payload length switches that are set for the given direction:
		/// one for the manipulable switch of the frame and one for a port with the payload length switch set.
		/// The result lies between 0 and 2.
		/// </summary>
		/// <param name="isSending">if set to <c>true</c> [is sending].</param>
		private int GetPayloadLengthManipulableSwitch(bool isSending)
		{
			string switchValue = "None";
			int switchCount = 0;
			
			if (isSending)
			{
				// This marker alone selects the out-port check below. The receive path keeps
				// "None" and checks in-ports instead.
				switchValue = "TXPayloadLengthPort";
				if (m_accessorObj.BusCfgFrameIfc.Data.IsTXPayloadLengthManipulable.GetValue(m_Frame) != null)
				{
					if (m_accessorObj.BusCfgFrameIfc.Data.IsTXPayloadLengthManipulable.GetValue(m_Frame).Value)
					{
						// An unset (null) manipulable flag counts the same as false.
						switchCount = switchCount + 1;
					}
				}
			}
			else
			{
				if (m_accessorObj.BusCfgFrameIfc.Data.IsRXPayloadLengthManipulable.GetValue(m_Frame) != null)
				{
					if (m_accessorObj.BusCfgFrameIfc.Data.IsRXPayloadLengthManipulable.GetValue(m_Frame).Value)
					{
						switchCount = switchCount + 1;
					}
				}
			}
            if (switchValue.CompareTo("TXPayloadLengthPort").Equals(0))
            {
                IEnumerable<IObjectBase> sendports = m_accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgOutPort.Children(m_Frame);
                foreach (IObjectBase port in sendports)
                {
                    if (m_accessorObj.BusCfgOutPortIfc.Data.TXPayloadLengthPort.GetValue(port) != null)
                    {
                        if (m_accessorObj.BusCfgOutPortIfc.Data.TXPayloadLengthPort.GetValue(port).Value)
                        {
                            switchCount = switchCount + 1;
                            // At most one port is counted, however many ports have the flag set,
                            // which keeps the total at 2 or below.
                            break;
                        }
                    }
                }
            }
            else
            {
                IEnumerable<IObjectBase> receivePorts = m_accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgInPort.Children(m_Frame);
                foreach (IObjectBase port in receivePorts)
                {
                    if (m_accessorObj.BusCfgInPortIfc.Data.RXPayloadLengthPort.GetValue(port) != null)
                    {
                        if (m_accessorObj.BusCfgInPortIfc.Data.RXPayloadLengthPort.GetValue(port).Value)
                        {
                            switchCount = switchCount + 1;
                            break;
                        }
                    }
                }
            }

			return switchCount;
		}
		#endregion

		#region sublistTypes


		/// <summary>
		/// Gets the type of the frame.
		/// </summary>
		/// <value>The types of the frames.</value>
		public int[] SwitchCodes
		{
			get
			{
				List<int> switchCodes = new List<int>();
				int switchCode;
					
				foreach (IObjectBase sub in
					CommonHelper.GetSwitchCodeSortedSubframes(m_ECUFrame,m_kMatrixData,m_accessorObj))
				{
					// -99 marks a sub-frame without a switch code. Entries stay aligned with the
					// sub-frame order used by SubframeType.
					switchCode = -99;
					if (m_accessorObj.KMatrixSubFrameIfc.Data.SwitchCode.GetValue(sub) != null)
					{
						switchCode = m_accessorObj.KMatrixSubFrameIfc.Data.SwitchCode.GetValue(sub).Value;
					}
					switchCodes.Add(switchCode);
				}
				
				return switchCodes.ToArray();
			}
		}
		#endregion
		#region subFrameType

		/// <summary>
		/// Gets the type of the sub frame.
		/// </summary>
		/// <value>The type of the sub frame.</value>
		public string[] SubframeType
		{
			get
			{
				return GetSubframeTriggeringTypes().ToArray();
			}
		}
		#endregion
		#region IgnoreUpdateBit

		/// <summary>
		/// Gets or sets a value indicating whether [ignore update bit].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [ignore update bit]; otherwise, <c>false</c>.
		/// </value>
		public bool? IgnoreUpdateBit
		{
			get
			{
				return m_accessorObj.BusCfgFrameIfc.Data.IgnoreUpdateBit.GetValue(m_Frame);
			}
		}
		#endregion

		#region access


		/// <summary>
		/// Determines whether [has raw data access] [the specified for TX direction].
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has raw data access] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasRawDataAccess(bool forTXDirection)
		{
			if (forTXDirection)
			{
				return GetBooleanValueOfParameter(m_accessorObj.BusCfgFrameIfc.Data.TXRawDataSLGeneration.GetValue(m_Frame));
			}
			else
			{
				return GetBooleanValueOfParameter(m_accessorObj.BusCfgFrameIfc.Data.RXRawDataSLGeneration.GetValue(m_Frame));
			}
		}

		/// <summary>
		/// Determines whether [has payload length access] [the specified for TX direction].
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has payload length access] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasPayloadLengthAccess(bool forTXDirection)
		{
			// Payload length access requires both the frame-level manipulable flag and at least
			// one port with the payload-length flag in that direction. A count of 1 is not enough.
			return GetPayloadLengthManipulableSwitch(forTXDirection) == 2;
		}
		/// <summary>
		/// Gets the length of the payload.
		/// </summary>
		/// <value>The length of the payload.</value>
		public int PayloadLength
		{
			get
			{
				return m_accessorObj.KMatrixFrameIfc.Data.PayloadLength.GetValue(m_ECUFrame).Value;
			}
		}

		/// <summary>
		/// Gets the number of maximum bytes of SLTX raw data.
		/// </summary>
		/// <value>The max number of SLTX raw data bytes.</value>
		public int MaxNumberOfSLTXRawDataBytes
		{
			get
			{
				if (m_accessorObj.BusCfgFrameIfc.Data.MaxNumberOfSLTXRawDataBytes.GetValue(m_Frame) != null)
				{
					// Falls back to the frame payload length when no maximum is configured.
					return Convert.ToInt32(m_accessorObj.BusCfgFrameIfc.Data.MaxNumberOfSLTXRawDataBytes.GetValue(m_Frame).Value);
				}
				else
				{
					return PayloadLength;
				}
			}
		}

		/// <summary>
		/// Gets the number of maximum bytes of SLRX raw data.
		/// </summary>
		/// <value>The max number of SLRX raw data bytes.</value>
		public int MaxNumberOfSLRXRawDataBytes
		{
			get
			{
				if (m_accessorObj.BusCfgFrameIfc.Data.MaxNumberOfSLRXRawDataBytes.GetValue(m_Frame) != null)
				{
					return Convert.ToInt32(m_accessorObj.BusCfgFrameIfc.Data.MaxNumberOfSLRXRawDataBytes.GetValue(m_Frame).Value);
				}
				else
				{
					return PayloadLength;
				}
			}
		}


		/// <summary>
		/// Determines whether [has CRC access] [the specified for TX direction].
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has CRC access] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasCRCAccess(bool forTXDirection)
		{
			if (forTXDirection)
			{
				// CRC access is inferred only from whether a CRC algorithm is configured for the
				// direction; the algorithm's value is not examined.
				return m_accessorObj.BusCfgFrameIfc.Data.TXCRCAlgorithmId.GetValue(m_Frame) != null;
			}
			return m_accessorObj.BusCfgFrameIfc.Data.RXCRCAlgorithmId.GetValue(m_Frame) != null;
		}

		/// <summary>
		/// Determines whether [has TX CRC type access] [the specified for TX direction].
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has TX CRC type access] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasTXCRCTypeAccess(bool forTXDirection)
		{
			return HasCRCAccess(forTXDirection);
		}

        public bool HasUpdateBitAccess
        {
            get
            {
                // The frame must have an absolutely scheduled timing, or First() throws. An update
                // bit position of -1 or unset means there is no update bit.
                IObjectBase timing = m_accessorObj.KMatrixFrameIfc.Relations.IsParentOfKMatrixAbsolutelyScheduledTiming.Children(m_ECUFrame).First();
                if(m_accessorObj.KMatrixAbsolutelyScheduledTimingIfc.Data.PDUUpdateBitPosition.GetValue(timing)!= null)
                {
                    int updateBitPosition = Convert.ToInt32(m_accessorObj.KMatrixAbsolutelyScheduledTimingIfc.Data.PDUUpdateBitPosition.GetValue(timing).Value);
                    return updateBitPosition != -1;
                }

                return false;
            }
        }
		#endregion
		#region eventControl

		/// <summary>
		/// Determines whether [has event control] [the specified for TX direction].
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has event control] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasEventControl(bool forTXDirection)
		{
			if (forTXDirection)
			{
				// An enabled TX transmission-mode selector grants event control regardless of
				// triggering type.
				if (HasTMSelector(true))
				{
					return true;
				}
				EFrameTriggeringType type1=EFrameTriggeringType.NotSet;
				EFrameTriggeringType type2=EFrameTriggeringType.NotSet;
				if (CommonHelper.HasTransmissionModes(m_kMatrixData,m_accessorObj))
				{
					if (HasSubFrames(true))
					{
						string channel = CommonHelper.GetChannelID(m_ECUFrame, m_accessorObj);
						type1 =CommonHelper.GetTriggeringType_WOT(m_ECUFrame, m_kMatrixData, channel, m_accessorObj);
						type2 = EFrameTriggeringType.NotSet;
					}
					else
					{
						type1 = CommonHelper.GetTriggeringType(m_ECUFrame, 1, m_accessorObj);
						type2 = CommonHelper.GetTriggeringType(m_ECUFrame, 0, m_accessorObj);
					}
				}
				else
				{
					string channel = CommonHelper.GetChannelID(m_ECUFrame, m_accessorObj);
					type1 = CommonHelper.GetTriggeringType_WOT(m_ECUFrame, m_kMatrixData, channel, m_accessorObj);
				}
				// Only the triggering type of the default transmission mode is checked: type1 for
				// mode 1, type2 for mode 0. With sub-frames type2 stays NotSet, so a mode-0
				// default never matches there.
				if (DefaultTransmissionMode() == 1)
				{
					if (type1 == EFrameTriggeringType.SingleEventCyclicTimingControlled
						|| type1 == EFrameTriggeringType.SingleEventTimingControlled
						|| type1 == EFrameTriggeringType.StartUpCondTimingControlled
						|| type1 == EFrameTriggeringType.StartUpCyclicTimingControlled
						|| type1 == EFrameTriggeringType.StartUpCyclicCondTimingControlled
						|| type1 == EFrameTriggeringType.StartUpTimingControlled
						|| type1 == EFrameTriggeringType.DynamicEventCyclicCondTimingControlled
						|| type1 == EFrameTriggeringType.DynamicEventTimingControlled)
						{
							return true;
						}
				}
				if (DefaultTransmissionMode() == 0)
				{
					if (type2 == EFrameTriggeringType.SingleEventCyclicTimingControlled
						|| type2 == EFrameTriggeringType.SingleEventTimingControlled
						|| type2 == EFrameTriggeringType.StartUpCondTimingControlled
						|| type2 == EFrameTriggeringType.StartUpCyclicTimingControlled
						|| type2 == EFrameTriggeringType.StartUpCyclicCondTimingControlled
						|| type2 == EFrameTriggeringType.StartUpTimingControlled
						|| type2 == EFrameTriggeringType.DynamicEventCyclicCondTimingControlled
						|| type2 == EFrameTriggeringType.DynamicEventTimingControlled)
					{
						return true;
					}
				}
				return false;
			}
			
			return false;
		}
		#endregion
		#region dynamicCyclicControl

		/// <summary>
		/// Determines whether [has dynamic cyclic control] [the specified for TX direction].
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has dynamic cyclic control] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasDynamicCyclicControl(bool forTXDirection)
		{
			if (forTXDirection)
			{
				EFrameTriggeringType type1 = EFrameTriggeringType.NotSet;
				EFrameTriggeringType type2 = EFrameTriggeringType.NotSet;
				if (CommonHelper.HasTransmissionModes(m_kMatrixData, m_accessorObj))
				{
					if (HasSubFrames(true))
					{
						string channel = CommonHelper.GetChannelID(m_ECUFrame, m_accessorObj);
						type1 = CommonHelper.GetTriggeringType_WOT(m_ECUFrame, m_kMatrixData, channel, m_accessorObj);
						type2 = EFrameTriggeringType.NotSet;
					}
					else
					{
						type1 = CommonHelper.GetTriggeringType(m_ECUFrame, 1, m_accessorObj);
						type2 = CommonHelper.GetTriggeringType(m_ECUFrame, 0, m_accessorObj);
					}
				}
				else
				{
					string channel = CommonHelper.GetChannelID(m_ECUFrame, m_accessorObj);
					type1 = CommonHelper.GetTriggeringType_WOT(m_ECUFrame, m_kMatrixData, channel, m_accessorObj);
				}

				// Unlike HasEventControl, this checks both mode types whatever the default
				// transmission mode is.
				return (type1 == EFrameTriggeringType.SingleEventCyclicTimingControlled
					|| type1 == EFrameTriggeringType.SingleEventCondTimingControlled
					|| type1 == EFrameTriggeringType.DynamicEventCyclicCondTimingControlled
					|| type1 == EFrameTriggeringType.DynamicEventCondTimingControlled
					|| type2 == EFrameTriggeringType.SingleEventCyclicTimingControlled
					|| type2 == EFrameTriggeringType.SingleEventCondTimingControlled
					|| type2 == EFrameTriggeringType.DynamicEventCyclicCondTimingControlled
					|| type2 == EFrameTriggeringType.DynamicEventCondTimingControlled);
			}
			
			return false;
		}
		#endregion
		#region SWEnableControl

		/// <summary>
		/// Determines whether [has SW enable control] [the specified for TX direction].
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has SW enable control] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasSWEnableControl(bool forTXDirection)
		{
			return (forTXDirection && 
				GetBooleanValueOfParameter(m_accessorObj.BusCfgFrameIfc.Data.IsSWDisableable.GetValue(m_Frame)));
		}

		/// <summary>
		/// Gets a value indicating whether the frame has an HW enable control.
		/// </summary>
		/// <value>
		///   <c>true</c> if [has HW enable control]; otherwise, <c>false</c>.
		/// </value>
		public bool HasHWEnableControl(bool forTXDirection)
		{
			return (forTXDirection && GetBooleanValueOfParameter(
				m_accessorObj.BusCfgFrameIfc.Data.IsHWDisableable.GetValue(m_Frame)));
		}
		#endregion

		#region tranceiverStatus  

		/// <summary>
		/// Determines whether the tranceiver has receiveStatus.
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has receive status] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasReceiveStatus(bool forTXDirection)
		{
			if (forTXDirection)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Determines whether the tranceiver has transmitStatus.
		/// </summary>
		/// <param name="forTXDirection">if set to <c>true</c> [for TX direction].</param>
		/// <returns>
		/// 	<c>true</c> if [has transmit status] [the specified for TX direction]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasTransmitStatus(bool forTXDirection)
		{
			if (forTXDirection)
			{
				// Transmit status depends only on the board type of the first top node, and never
				// on the frame itself.
				IObjectBase ecu = m_accessorObj.BusCfgDatadSPACENodeIfc.TopNodes.First();
				ESupportedBoardType boardType = m_accessorObj.BusCfgEcuIfc.Data.BoardType.GetValue(ecu).Value;
				if (boardType == ESupportedBoardType.FITFlex4_CC) 
				{
					return true;
				}
				return false;
			}
			else
			{
				return false;
			}
		}

		#endregion
		#region default Modes

		/// <summary>
		/// The forTXDirection argument is not read. Only the TX selector flag is used.
		/// </summary>
		public bool HasTMSelector(bool forTXDirection)
		{
			if (CommonHelper.HasTransmissionModes(m_kMatrixData,m_accessorObj))
			{
				if (m_accessorObj.BusCfgFrameIfc.Data.EnableTXTransmissionModesSLInterface.GetValue(m_Frame) != null)
				{
					return m_accessorObj.BusCfgFrameIfc.Data.EnableTXTransmissionModesSLInterface.GetValue(m_Frame).Value;
				}
				return false;
			}	
			return false;

		}

		public uint DefaultTransmissionMode()
		{
			if (CommonHelper.HasTransmissionModes(m_kMatrixData,m_accessorObj))
			{
  				IEnumerable<IObjectBase> timings = m_accessorObj.BusCfgFrameIfc.Relations.DefaultTransmissionModeTiming.Children(m_Frame);
				// The timing relation is queried again below; the enumeration is evaluated twice.
				if (timings != null && timings.Count() > 0)
				{
					IObjectBase timing=m_accessorObj.BusCfgFrameIfc.Relations.DefaultTransmissionModeTiming.Children(m_Frame).First();
					return m_accessorObj.KMatrixTransmissionModeTimingIfc.Data.TransmissionMode.GetValue(timing).Value;
				}
			}
			// Mode 1 is the default when there are no transmission modes or no default-mode
			// timing.
			return 1;
		

		}

		#region changedAfterChannelWakeUp

		/// <summary>
		/// Gets the initial enable values after the model start.
		/// </summary>
		/// <value>The initial enable values.</value>
		public int[] InitialAfterStartup
		{
			get
			{
				bool hwEnable = false;
				bool swEnable = false;
				if (m_accessorObj.BusCfgFrameIfc.Data.InitSLModelStartHWEnable.GetValue(m_Frame) !=null)
				{
					// The output order is HW enable at index 0 and SW enable at index 1.
					hwEnable = m_accessorObj.BusCfgFrameIfc.Data.InitSLModelStartHWEnable.GetValue(m_Frame).Value;
				}
				if (m_accessorObj.BusCfgFrameIfc.Data.InitSLModelStartSWEnable.GetValue(m_Frame) != null)
				{
					swEnable = m_accessorObj.BusCfgFrameIfc.Data.InitSLModelStartSWEnable.GetValue(m_Frame).Value;
				}
				
				int[] initialValues = new int[2];
				initialValues[0] = Convert.ToInt32(hwEnable);
				initialValues[1] = Convert.ToInt32(swEnable);
				return initialValues;
			}
		}
		#endregion	

		#region cCBehaviour

		public uint IsControllerMode
		{
			get
			{
				IEnumerable<IObjectBase> sendPorts = m_accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgOutPort.Children(m_Frame);
				if (sendPorts != null && sendPorts.Count() > 0) //If it is a sending frame
				{
					foreach (IObjectBase port in sendPorts)
					{
						foreach (IObjectBase transceiver in m_accessorObj.BusCfgOutPortIfc.Relations.IsChildOfBusCfgECUMembership.Children(port))
						{
							// A TX membership value of 0 on any transceiver of any send port gives
							// controller mode 1. An unset membership throws on .Value.
							int membership = m_accessorObj.BusCfgECUMembershipIfc.Data.TxCCMembership.GetValue(transceiver).Value;
							if (membership == 0)
							{
								return 1;
							}
						}
					}
				}

				//For recieving frames
				if (ConnectedController == null)
				{
					return 1;
				}
				// A controller that is not used for the membership operation gives 0. Every other
				// path gives 1.
				if (!CommonDMChecker.ControllerIsUsedForMembershipOperation(ConnectedController))
				{
					return 0;
				}
				return 1;
			}
		}
		
		#endregion
		#endregion
		#region GetAttributeRows

		/// <summary>
		/// Gets the attribute rows.
		/// </summary>
		/// <returns>The enumerable attribute rows.</returns>
		public IList<IAttributeRow> GetAttributeRows()
		{
			IList<IAttributeRow> rows = new List<IAttributeRow>();
            // The config ID postfix is appended only to the controller names, so they stay unique
            // across configurations.
            string configIdPostFix = CommonDMChecker.GetConfigIdAsVariablePostfix(m_busCfgData);
			rows.Add(AttributeRowFactory.CreateAttributeRow("elementID", ElementID, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("frameID", FrameID, RowType.Number));
			rows.Add(AttributeRowFactory.CreateAttributeRow("frameBC", FrameBC, RowType.Number));
			rows.Add(AttributeRowFactory.CreateAttributeRow("frameCR", FrameCR, RowType.Number));
			rows.Add(AttributeRowFactory.CreateAttributeRow("frameCT", CommonHelper.ConvertListToArray(frameCT), RowType.Array));
			
			// When the TM-true type is "NONE" and the frame has sending sub-frames, the whole list
			// is replaced by the single channel-based type. Otherwise the per-mode list is kept,
			// which may hold "NONE" entries.
			if (CommonHelper.HasTransmissionModes(m_kMatrixData,m_accessorObj))
			{
				string[] frameTypes = GetFrameTypes(m_ECUFrame, m_accessorObj);
				if (frameTypes.Count() > 0 && frameTypes[0].Equals("NONE") && HasSubFrames(true))
				{
					frameTypes=GetFrameTypes_WOT(m_ECUFrame, m_accessorObj);
				}
				rows.Add(AttributeRowFactory.CreateAttributeRow("frameType", frameTypes, RowType.Array));
			}
			else
			{
				rows.Add(AttributeRowFactory.CreateAttributeRow("frameType", GetFrameTypes_WOT(m_ECUFrame, m_accessorObj), RowType.Array));
			}
			rows.Add(AttributeRowFactory.CreateAttributeRow("subFrameType", SubframeType, RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("defaultTransmissionMode", DefaultTransmissionMode(), RowType.Number));
			rows.Add(AttributeRowFactory.CreateAttributeRow("txControllerName", TxControllerName + configIdPostFix, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("rxControllerName", RxControllerName + configIdPostFix, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("sendECUName", SendECUName, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("channelID", ChannelID, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("hasSubFrames", HasSubFrames(true), RowType.Number));
			rows.Add(AttributeRowFactory.CreateAttributeRow("switchCodes", SwitchCodes, RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("fibexID", FIBEXID, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("frameName", FrameName, RowType.String));
			rows.Add(AttributeRowFactory.CreateAttributeRow("frameLength", FrameLength, RowType.Number));
			rows.Add(AttributeRowFactory.CreateAttributeRow("plLengthChangeable", PayloadLengthManipulableSwitches, RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("initialAfterStartup", InitialAfterStartup, RowType.Array));
			rows.Add(AttributeRowFactory.CreateAttributeRow("isControllerMode", IsControllerMode, RowType.Number));
			return rows;
		}
		#endregion


		public bool Equals(FrameStruct other)
		{
			// Equality is decided by the K-Matrix frame Id of the ECU frame, not by object
			// identity. Two structs wrapping different config frames that map to the same ECU
			// frame Id compare equal.
			string otherId = m_accessorObj.KMatrixFrameIfc.Data.Id.GetValue(other.m_ECUFrame);
			string ownId = m_accessorObj.KMatrixFrameIfc.Data.Id.GetValue(m_ECUFrame);
			return otherId.Equals(ownId);
		}
		public override bool Equals(object obj)
		{
			return (obj is FrameStruct) && Equals((FrameStruct) obj);
		}
		public override int GetHashCode()
		{
			// The hash is taken from the K-Matrix frame Id, the same Id that Equals compares.
			return m_accessorObj.KMatrixFrameIfc.Data.Id.GetValue(m_ECUFrame).GetHashCode();
		}


        public int CompareTo(FrameStruct other)
		{
		    // Dynamic-event send frames sort before all others, since the comparison is reversed
		    // (other against this). Ties fall back to slot ID, then base cycle, both ascending.
		    int compareValue = other.IsDynamicEventSendFrame().CompareTo(IsDynamicEventSendFrame());
			if(compareValue == 0) 
			{
				int cmpNumber = (int)(m_accessorObj.KMatrixFrameIfc.Data.SlotId.GetValue(other.m_ECUFrame));
				int ownNumber = (int)(m_accessorObj.KMatrixFrameIfc.Data.SlotId.GetValue(m_ECUFrame));
				// Subtraction is used as the comparison result. Slot and cycle values are small
				// enough that the difference cannot overflow an int. A frame with slot 5 against
				// one with slot 12 yields -7, so it sorts first.
				compareValue = ownNumber - cmpNumber;
				if(compareValue ==0) 
				{
					cmpNumber = (int)(m_accessorObj.KMatrixFrameIfc.Data.BaseCycle.GetValue(other.m_ECUFrame));
					ownNumber = (int) (m_accessorObj.KMatrixFrameIfc.Data.BaseCycle.GetValue(m_ECUFrame));
					compareValue = ownNumber - cmpNumber;
                }
			}
			return compareValue;
		}
		
		public int CompareTo(Object obj)
		{
			if (obj is FrameStruct)
			{
				return CompareTo((FrameStruct) obj);
			}
			else
			{
				// Any non-FrameStruct argument, including null, sorts after this frame.
				return -1;
			}
		}


		public bool IsDynamicEventSendFrame()
		{
			IEnumerable<IObjectBase> ports = m_accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgOutPort.Children(m_Frame);
			
			// The frame sended or received by an ECU
			if(ports != null) 
			{
				// The dynamic-event test uses only the TM-true (mode 1) frame type, whatever the
				// default mode is. Only a frame with at least one send port qualifies.
				string frameTypeTM = "";

				// Saving the Frame Type string based on TMmode is Wrong.
				frameTypeTM =  FrameTypeTMTrue;
					
				if (frameTypeTM.Equals("DE")
					|| frameTypeTM.Equals("DEC")
					|| frameTypeTM.Equals("SDE")
					|| frameTypeTM.Equals("SDEC"))
				{
					return ports.Count() > 0;
				}
			}
			return false;
		}

		public bool IsStaticCyclicFrame()
		{
			if(DefaultTransmissionMode()==1)
			{
				return FrameTypeTMTrue.Equals("SC");
			}
			else
			{
			    return FrameTypeTMFalse.Equals("SC");
			}
		}
		#region private methods

		/// <summary>
		/// Calculates the subframe types for SL generation using the subframe triggering types.
		/// </summary>
		/// <returns> The list of Subframe types.</returns>
		private List<string> GetSubframeTriggeringTypes()
		{
			List<string> subframeTypes = new List<string>();
			foreach (IObjectBase sub in
				CommonHelper.GetSwitchCodeSortedSubframes(m_ECUFrame,m_kMatrixData,m_accessorObj))
			{
				string frameTypeTM = "";
				// The channel is the same for every sub-frame but is resolved again on each pass.
				string channel = CommonHelper.GetChannelID(m_ECUFrame,m_accessorObj);
				EFrameTriggeringType frtype = CommonHelper.GetTriggeringType_WOT(sub,m_kMatrixData,channel,m_accessorObj);
				switch (frtype)
				{
					case EFrameTriggeringType.SingleEventCondTimingControlled:
					case EFrameTriggeringType.DynamicEventCondTimingControlled:
						frameTypeTM = "SDC";
						break;
					case EFrameTriggeringType.SingleEventTimingControlled:
					case EFrameTriggeringType.DynamicEventTimingControlled:
						frameTypeTM = "SDE";
						break;
					case EFrameTriggeringType.SingleEventCyclicTimingControlled:
					case EFrameTriggeringType.DynamicEventCyclicCondTimingControlled:
						frameTypeTM = "SDEC";
						break;
					case EFrameTriggeringType.StartUpCondSyncTimingControlled:
					case EFrameTriggeringType.StartUpSyncTimingControlled:
						frameTypeTM = "SSC";
						break;
					case EFrameTriggeringType.StartUpTimingControlled:
					case EFrameTriggeringType.StartUpCondTimingControlled:
						frameTypeTM = "SSE";
						break;
					case EFrameTriggeringType.StartUpCyclicTimingControlled:
					case EFrameTriggeringType.StartUpCyclicCondTimingControlled:
						frameTypeTM = "SSEC";
						break;
				}
				
				// Triggering types not listed above produce an empty string, so the list always
				// matches the sub-frame count.
				subframeTypes.Add(frameTypeTM);
			}
			return subframeTypes;
		}

		
		/// <summary>
		/// Gets the boolean value of parameter.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>
		/// boolean value to check whether series few conditions are true(or)false.
		/// </returns>
		private bool GetBooleanValueOfParameter(object parameter)
		{
			if (parameter == null)
			{
				return false;
			}

			// Throws if the value cannot be converted to a boolean; only null maps to false.
			return Convert.ToBoolean(parameter);
		}
		#endregion

		private IObjectBase ConnectedController
		{
			get
			{
				IObjectBase ccBuffer =
					m_accessorObj.BusCfgFrameIfc.Relations.IsChildOfBusCfgCCBuffer
					.Children(m_Frame).FirstOrDefault();
				IObjectBase controller =
					m_accessorObj.BusCfgCcBufferIfc.Relations.IsChildOfBusCfgCommunicationController
					.Children(ccBuffer).FirstOrDefault();
				// A frame without a CC buffer has no controller. The lookup above has already run
				// with a null buffer in that case.
				if (ccBuffer==null)
				{
					return null;

				}
				return controller;
			}
		}
	}
}
