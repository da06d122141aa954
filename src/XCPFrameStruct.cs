/*
 * Wraps one ECU frame element and reads its FlexRay attributes from named parameters each time a
 * property is read: slot, base cycle, cycle repetition, channel, triggering type, sender and
 * payload length. GetAttributeRows turns these into a fixed sequence of rows. Equality and hashing
 * use only the element Id, so a freshly built instance works as a lookup probe in IList.IndexOf,
 * as XcpECUFrameStruct uses it. Ordering compares ElementID strings first, then slot id, then base
 * cycle. Both ElementID and the format lookup climb from the frame through its channel and cluster
 * to the Tornetec_Node root.
 */
using System;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;

namespace torneTec.FlexRayMM.SLDataGenerator
{
    internal class XCPFrameStruct : IWritable, IComparable<XCPFrameStruct>, IComparable
    {
        /// <summary>
        /// The wrapped frame; every property reads from it live, so nothing is cached here.
        /// </summary>
        private IElement m_ECUFrame;

        /// <summary>
        /// Joins slot id, base cycle and cycle repetition with underscores, and for the "FIBEX+"
        /// format appends an underscore and the frame name. For example, slot 17, base cycle 0 and
        /// repetition 4 give "17_0_4", or "17_0_4_F1" for a FIBEX+ frame named F1.
        /// </summary>
        public string ElementID
        {
            get
            {
                string nameSuffix = string.Empty;
                if (GetFibexFileFormat().Equals("FIBEX+"))
                {
                    nameSuffix = "_" + FrameName;
                }
                object[] array = new object[]
                {
                    FrameID,
                    "_",
                    FrameBC,
                    "_",
                    FrameCR,
                    nameSuffix
                };
                return string.Concat(array);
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

        public int FrameID
        {
            get
            {
                // The parameter value must be a boxed int; any other type makes the cast throw.
                return (int)m_ECUFrame.GetParameter("SlotId").Value;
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

        public string ChannelID
        {
            get
            {
                IList<IElement> parents = this.m_ECUFrame.GetParents(EElementType.FlexRayChannel);
                string result;
                // A frame with exactly two FlexRayChannel parents sits on both channels and
                // reports "A+B". Otherwise the first parent's name is used, so at least one parent
                // is required.
                if (parents.Count == 2)
                {
                    result = "A+B";
                }
                else
                {
                    result = parents[0].GetParameter("FlexRayChannelName").Value.ToString();
                }
                return result;
            }
        }

        public double[] FrameCT
        {
            get
            {
                double[] cycleTimes;
                // Always returns a one-element array: the RepeatingTimeRange value when it is set,
                // else 0.0, the default element of a new double array.
                if (this.m_ECUFrame.GetParameter("RepeatingTimeRange").Value != null)
                {
                    cycleTimes = new double[]
                    {
                        (double)this.m_ECUFrame.GetParameter("RepeatingTimeRange").Value
                    };
                }
                else
                {
                    cycleTimes = new double[1];
                }
                return cycleTimes;
            }
        }

        public string FrameType
        {
            get
            {
                EFrameTriggeringType eFrameTriggeringType = (EFrameTriggeringType)this.m_ECUFrame.GetParameter("FrameTriggeringType").Value;
                string result;
                // Maps each listed triggering type to a short code; any value not listed falls
                // through to an empty string.
                switch (eFrameTriggeringType)
                {
                    case EFrameTriggeringType.Direct_Continuous:
                        result = "DC";
                        return result;

                    case EFrameTriggeringType.Direct_Expectional:
                        result = "DE";
                        return result;

                    case EFrameTriggeringType.Direct_Exp_Continuous:
                        result = "DEC";
                        return result;

                    case EFrameTriggeringType.Direct_Single:
                        result = "SC";
                        return result;

                    case EFrameTriggeringType.Dual_Single_Continuous:
                        result = "SDC";
                        return result;

                    case EFrameTriggeringType.Dual_Single_Expectional:
                        result = "SDE";
                        return result;

                    case EFrameTriggeringType.Dual_Single_Exp_Continuous:
                        result = "SDEC";
                        return result;
                }
                result = "";
                return result;
            }
        }

        public string SendECUName
        {
            get
            {
                IList<IElement> parents = this.m_ECUFrame.GetParents(EElementType.Transmit_Port);
                string result;
                // A null list gives "<not_defined>". Exactly one transmit port gives the short
                // name of that port's first Network_Node parent. Zero or several ports give
                // "<XCP_node>".
                if (parents != null)
                {
                    if (parents.Count == 1)
                    {
                        result = parents[0].GetParents(EElementType.Network_Node)[0].ShortName;
                        return result;
                    }
                    result = "<XCP_node>";
                    return result;
                }
                result = "<not_defined>";
                return result;
            }
        }

        public int FrameLength
        {
            get
            {
                return (int)this.m_ECUFrame.GetParameter("PayloadLength").Value;
            }
        }

        public string XCPFrameType
        {
            get
            {
                return this.m_ECUFrame.GetParameter("FrameContentType").Value.ToString();
            }
        }

        public string Direction
        {
            get
            {
                return null;
            }
        }

        public XCPFrameStruct(IElement xcpFrame)
        {
            m_ECUFrame = xcpFrame;
        }

        /// <summary>
        /// Frames match on element Id alone; other must not be null.
        /// </summary>
        public bool Equals(XCPFrameStruct other)
        {
            return other.m_ECUFrame.Id.Equals(this.m_ECUFrame.Id);
        }

        public override bool Equals(object obj)
        {
            bool result;
            if (obj is XCPFrameStruct)
            {
                result = this.Equals((XCPFrameStruct)obj);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Hashes the same Id that Equals compares, so equal instances share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.m_ECUFrame.Id.GetHashCode();
        }

        /// <summary>
        /// Rows come out in a fixed order; frameCT passes its one-element array under
        /// RowType.Number.
        /// </summary>
        public IList<IAttributeRow> GetAttributeRows()
        {
            IList<IAttributeRow> list = new List<IAttributeRow> ();
            list.Add (AttributeRowFactory.CreateAttributeRow ("elementID", this.ElementID, RowType.String));
            list.Add (AttributeRowFactory.CreateAttributeRow ("frameID", this.FrameID, RowType.Number));
            list.Add (AttributeRowFactory.CreateAttributeRow ("frameBC", this.FrameBC, RowType.Number));
            list.Add (AttributeRowFactory.CreateAttributeRow ("frameCR", this.FrameCR, RowType.Number));
            list.Add (AttributeRowFactory.CreateAttributeRow ("frameCT", this.FrameCT, RowType.Number));
            list.Add (AttributeRowFactory.CreateAttributeRow ("frameType", this.FrameType, RowType.String));
            list.Add (AttributeRowFactory.CreateAttributeRow ("sendECUName", this.SendECUName, RowType.String));
            list.Add (AttributeRowFactory.CreateAttributeRow ("channelID", this.ChannelID, RowType.String));
            list.Add (AttributeRowFactory.CreateAttributeRow ("fibexID", this.FIBEXID, RowType.String));
            list.Add (AttributeRowFactory.CreateAttributeRow ("frameName", this.FrameName, RowType.String));
            list.Add (AttributeRowFactory.CreateAttributeRow ("frameLength", this.FrameLength, RowType.Number));
            list.Add (AttributeRowFactory.CreateAttributeRow ("xcpFrameType", this.XCPFrameType, RowType.String));
            return list;
        }

        public int CompareTo(XCPFrameStruct other)
        {
            // ElementID is compared as a string, not as numbers, so "10_0_1" sorts before "9_0_1"
            // because '1' precedes '9'.
            int compareResult = this.ElementID.CompareTo(other.ElementID);
            if (compareResult == 0) {
                int otherValue = (int)other.m_ECUFrame.GetParameter ("SlotId").Value;
                int thisValue = (int)this.m_ECUFrame.GetParameter ("SlotId").Value;
                // Ties fall back to slot id and then to base cycle by subtraction, which is
                // negative when this value is smaller.
                compareResult = thisValue - otherValue;
                if (compareResult == 0) {
                    otherValue = (int)other.m_ECUFrame.GetParameter ("BaseCycle").Value;
                    thisValue = (int)this.m_ECUFrame.GetParameter ("BaseCycle").Value;
                    compareResult = thisValue - otherValue;
                }
            }
            return compareResult;
        }

        public int CompareTo(object obj)
        {
            int result;
            if (obj is XCPFrameStruct) {
                result = this.CompareTo ((XCPFrameStruct)obj);
            } else {
                // Null or any other type yields -1, which places this instance first.
                result = -1;
            }
            return result;
        }

        private string GetFibexFileFormat()
        {
            // Follows only the first parent at each of the three levels, so each level needs at
            // least one parent; a non-string format value yields null.
            IElement channel = this.m_ECUFrame.GetParents (EElementType.FlexRayChannel) [0];
            IElement cluster = channel.GetParents (EElementType.FlexRayCluster) [0];
            IElement rootNode = cluster.GetParents (EElementType.Tornetec_Node) [0];
            string result = rootNode.GetParameter ("ECUNetworkFileFormat").Value as string;
            return result;
        }
    }
}
