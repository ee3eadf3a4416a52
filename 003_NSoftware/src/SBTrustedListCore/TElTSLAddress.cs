/*
 * Models an address made of a postal-address list and an electronic address, both created in the
 * constructor and owned by this node until Destroy. Assign, Clear and LoadFromXML each run the
 * base node's version first and then handle the postal child before the electronic one. Loading
 * looks up each child element in the namespace for the given version and skips any that is absent.
 * Saving copies this node's FTSLVersion onto both children before appending them, so the children
 * are written with the parent's version.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;

namespace SBTrustedListCore
{
  public class TElTSLAddress : TElTSLNode
  {
    /// <summary>
    /// Created once in the constructor and changed in place afterwards; only Destroy replaces the
    /// reference.
    /// </summary>
    protected internal TElTSLPostalAddressList FPostalAddresses;
    protected internal TElTSLElectronicAddress FElectronicAddress;
    public TElTSLAddress() : this("") { }

		/// <summary>
		/// Singleton factory for this class that reports its concrete type and builds instances,
		/// either with an empty XML name or with a given one.
		/// </summary>
		public new class MetaClass : TElTSLNode.MetaClass
		{
        public static readonly MetaClass Instance;

			protected MetaClass()
			{ }

       static MetaClass()
       {
				  Instance = new MetaClass();
       }

       public override System.Type ActualType()
       {
           return typeof(TElTSLAddress);
       }

       public object @new()
       {
           return new TElTSLAddress();
       }

       public override object @new(string AXMLName)
       {
           return new TElTSLAddress(AXMLName);
       }

		}

    public TElTSLAddress(string AXMLName) : base(AXMLName)
    {
      FPostalAddresses = new TElTSLPostalAddressList();
      FElectronicAddress = new TElTSLElectronicAddress();
    }

    /// <summary>
    /// Each child goes through an object-typed temporary because FreeAndNil takes an object by
    /// reference; the cast writes the returned value back into the field. The children are released
    /// before base.Destroy runs.
    /// </summary>
    public override void Destroy()
    {
			object _tmp0 = FPostalAddresses;
      SBUtils.__Global.FreeAndNil(ref _tmp0);
			FPostalAddresses = (TElTSLPostalAddressList)_tmp0;
			object _tmp1 = FElectronicAddress;
      SBUtils.__Global.FreeAndNil(ref _tmp1);
			FElectronicAddress = (TElTSLElectronicAddress)_tmp1;
      base.Destroy();
    }

    /// <summary>
    /// The type check runs before base.Assign, so a wrong source type throws before anything is
    /// copied. The children are filled through their own Assign, so the field references stay the
    /// same and are never shared with Source.
    /// </summary>
    public override void Assign(TElTSLNode Source)
    {
      if (!(Source is TElTSLAddress))
      {
        throw new EElTSLError(741381, "Invalid type cast");
      }
      base.Assign(Source);
      FPostalAddresses.Assign(((TElTSLAddress)Source).FPostalAddresses);
      FElectronicAddress.Assign(((TElTSLAddress)Source).FElectronicAddress);
    }

    public override void Clear()
    {
      base.Clear();
      FPostalAddresses.Clear();
      FElectronicAddress.Clear();
    }

    /// <summary>
    /// Only the two children are checked, so state held by the base node does not make this node
    /// non-empty.
    /// </summary>
    public override bool IsEmpty()
    {
      bool Result;
      Result = FPostalAddresses.IsEmpty() && FElectronicAddress.IsEmpty();
      return Result;
    }

    /// <summary>
    /// A missing PostalAddresses or ElectronicAddress element leaves that child as it was, so
    /// loading into an instance that has not been cleared keeps its earlier content.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
    {
      base.LoadFromXML(Element, ATSLVersion);
      {
        TElXMLDOMElement TempElement;
        string NS;
        NS = __Global.GetTSLNamespaceURI(ATSLVersion);
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "PostalAddresses", NS);
        if (TempElement != null)
        {
          FPostalAddresses.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "ElectronicAddress", NS);
        if (TempElement != null)
        {
          FElectronicAddress.LoadFromXML(TempElement, ATSLVersion);
        }
      }
    }

    /// <summary>
    /// Both children are appended every time, including when they are empty.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      string TempNS;
      var Result = base.SaveToXML(Document, Formatter);
      TempNS = __Global.GetTSLNamespaceURI(FTSLVersion);
      FPostalAddresses.FTSLVersion = FTSLVersion;
      TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FPostalAddresses, Document);
      FElectronicAddress.FTSLVersion = FTSLVersion;
      TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FElectronicAddress, Document);
      return Result;
    }

    /// <summary>
    /// Both getters return the owned child objects themselves, so callers edit them in place.
    /// </summary>
    public TElTSLElectronicAddress ElectronicAddress
    {
      get { return FElectronicAddress; }
    }

    public TElTSLPostalAddressList PostalAddresses
    {
      get { return FPostalAddresses; }
    }


    public override TElTSLNode.MetaClass GetMetaClass()
    {
        return TElTSLAddress.MetaClass.Instance;
    }
  }
}
