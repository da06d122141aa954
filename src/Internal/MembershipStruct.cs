/*
 * Describes one membership group, made of a number plus the ECUs and HIL controllers that belong
 * to it, as attribute rows for output. The constructor validates and stores both lists and
 * immediately wraps each controller in a ControllerMembershipStruct. GetAttributeRows then writes
 * the id, a freshly built ECU name list and those prebuilt controller entries. Instances sort by
 * membership number, which places the RX pool group (-1) ahead of the numbered groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;

namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
  internal class MembershipStruct : IWritable, IComparable<MembershipStruct>, IComparable
  {
    #region Constructor

    /// <summary>
    /// Both lists must be non-null and non-empty: a null list throws ArgumentNullException, and an
    /// empty one throws IndexOutOfRangeException. The lists are kept by reference, not copied.
    /// </summary>
    public MembershipStruct(IBusCfgData lbusCfgData, int membership, IList<IObjectBase> ecus, IList<IObjectBase> hilControllers, BDASAccessors accessorObj)
    {
      if (ecus == null)
        throw new ArgumentNullException("ecus");

      if (ecus.Count == 0)
        throw new IndexOutOfRangeException();

      if (hilControllers == null)
        throw new ArgumentNullException("hilControllers");

      if (hilControllers.Count == 0)
        throw new IndexOutOfRangeException();

      this.ecus = ecus;
      this.hilControllers = hilControllers;
      this.membership = membership;
      this.busCfgData = lbusCfgData;
      this.accessorObj = accessorObj;

      m_ControllerStruct = new List<IWritable>();
      foreach (IObjectBase controller in hilControllers)
        m_ControllerStruct.Add(new ControllerMembershipStruct(lbusCfgData, controller, accessorObj));


    }

    #endregion

    #region IWritable Members

    public IList<IAttributeRow> GetAttributeRows()
    {
      IList<IAttributeRow> ret = new List<IAttributeRow>();
      ret.Add(AttributeRowFactory.CreateAttributeRow("id", this.Membership, RowType.String));
      ret.Add(AttributeRowFactory.CreateAttributeRow("ecu", this.Ecus, RowType.Array));
      ret.Add(AttributeRowFactory.CreateAttributeRow("controller", m_ControllerStruct, RowType.Array));
      return ret;
    }
    #endregion

    #region Properties

    /// <summary>
    /// The value -1 is written as "RX Pool", and any other number is written with invariant digits,
    /// so 12 becomes "12".
    /// </summary>
    private string Membership
    {
      get
      {
        if ( this.membership == -1)
          return "RX Pool";

        return this.membership.ToString(NumberFormatInfo.InvariantInfo);
      }
    }

    /// <summary>
    /// Builds a new NamedElementStruct for each ECU, in list order, on every call.
    /// </summary>
    private IList<IWritable> Ecus
    {
      get
      {
        IList<IWritable> ecuNameList = new List<IWritable>();
        foreach (IObjectBase ecu in ecus)
        {
          ecuNameList.Add(new NamedElementStruct(ecu, accessorObj));
        }
        return ecuNameList;
      }
    }

    /// <summary>
    /// The config postfix is appended to each controller name after all the wrappers are built. The
    /// cast in the second loop holds because the list contains only NamedElementStruct items.
    /// </summary>
    private IList<IWritable> Controllers
    {
      get
      {
        string configId = CommonDMChecker.GetConfigIdAsVariablePostfix(busCfgData);
        IList<IWritable> hilControllerNameList = new List<IWritable>();
        foreach (IObjectBase controller in hilControllers)
        {
          hilControllerNameList.Add(new NamedElementStruct(controller, accessorObj));
        }
        foreach (NamedElementStruct namedElement in hilControllerNameList)
        {
          namedElement.Name += configId;
        }
        return hilControllerNameList;
      }
    }

    #endregion

    #region IComparable<MembershipStruct> Members

    /// <summary>
    /// Plain subtraction of membership numbers: -1 against 2 gives -3, so the RX pool sorts before
    /// group 2.
    /// </summary>
    public int CompareTo(MembershipStruct other)
    {
      return this.membership - other.membership;
    }

    #endregion

    #region IComparable Members

    public int CompareTo(object obj)
    {
      if (obj is MembershipStruct)
        return this.CompareTo(obj as MembershipStruct);

      // Anything that is not a MembershipStruct, including null, sorts after this instance.
      return -1;
    }

    #endregion

    #region Data

    private int membership;
    private IList<IObjectBase> ecus;
    private IList<IObjectBase> hilControllers;
    private BDASAccessors accessorObj;
    private IBusCfgData busCfgData;
    private List<IWritable> m_ControllerStruct;

    #endregion
  }
}
