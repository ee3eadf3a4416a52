/*
 * Three XAdES element classes move signer role data and signature policy identifiers between
 * objects and an XML DOM. Each class creates its child objects in the constructor, frees them in
 * Destroy, copies them in Assign, resets them in Clear, and reports IsEmpty from their contents.
 * LoadFromXML first lets the base class read the element, then finds named child containers in the
 * element's namespace and builds one item per matching child element. SaveToXML takes the element
 * built by the base class and appends a child container only for lists that have items, renaming
 * each item to its fixed child name first. Each class has a nested MetaClass singleton that
 * reports the type and constructs new instances.
 */
using System;
using SBXMLAdES;
using SBXMLCore;

namespace SBXMLAdES
{
    /// <summary>
    /// Signer role element with three owned lists: claimed roles, version 2 certified roles and
    /// signed assertions. Child element names are matched case-sensitively when loading.
    /// </summary>
    public class TElXMLSignerRoleV2 : SBXMLAdES.TElXMLAdESElement
    {
        /// <summary>
        /// Owned by this element. It is created in the constructor and freed in Destroy, and the
        /// ClaimedRoles property returns this same instance, so callers edit it in place.
        /// </summary>
        protected SBXMLAdES.TElXMLClaimedRolesList FClaimedRoles;

        /// <summary>
        /// Holds TElXMLCertifiedRoleV2 items, read from and written to the CertifiedRolesV2
        /// container.
        /// </summary>
        protected SBXMLAdES.TElXMLCertifiedRolesListV2 FCertifiedRolesV2;

        /// <summary>
        /// Holds TElXMLSignedAssertion items, read from and written to the SignedAssertions
        /// container.
        /// </summary>
        protected SBXMLAdES.TElXMLSignedAssertionsList FSignedAssertions;

        /// <summary>
        /// Builds a blank instance of the same class from the version alone, so the copy gets the
        /// default name "SignerRoleV2" and not this element's current name.
        /// </summary>
        protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
        {
            SBXMLAdES.TElXMLAdESElement result = new SBXMLAdES.TElXMLSignerRoleV2(AVersion);
            return result;
        }

        /// <summary>
        /// Uses the default element name "SignerRoleV2" with SupportedV141 set to false.
        /// </summary>
        public TElXMLSignerRoleV2(short AVersion) : 
            this(AVersion, "SignerRoleV2", false)
        {
        }

        public TElXMLSignerRoleV2(short AVersion, string AName) : 
            this(AVersion, AName, false)
        {
        }

        /// <summary>
        /// Every other constructor chains here. The three lists are created after the base
        /// constructor runs, so they exist before any load or assign.
        /// </summary>
        public TElXMLSignerRoleV2(short AVersion, string AName, bool SupportedV141) : 
            base(AVersion, AName, SupportedV141)
        {
            FClaimedRoles = new SBXMLAdES.TElXMLClaimedRolesList();
            FCertifiedRolesV2 = new SBXMLAdES.TElXMLCertifiedRolesListV2();
            FSignedAssertions = new SBXMLAdES.TElXMLSignedAssertionsList();
        }

        /// <summary>
        /// Each list passes through an object local because a ref argument must match the parameter
        /// type exactly; the result is then cast back into the field. The lists are released before
        /// base.Destroy runs.
        /// </summary>
        public override void  Destroy()
        {
            {
                object o = FClaimedRoles;
                SBUtils.__Global.FreeAndNil(ref o);
                FClaimedRoles = (SBXMLAdES.TElXMLClaimedRolesList)o;
            }
            {
                object o = FCertifiedRolesV2;
                SBUtils.__Global.FreeAndNil(ref o);
                FCertifiedRolesV2 = (SBXMLAdES.TElXMLCertifiedRolesListV2)o;
            }
            {
                object o = FSignedAssertions;
                SBUtils.__Global.FreeAndNil(ref o);
                FSignedAssertions = (SBXMLAdES.TElXMLSignedAssertionsList)o;
            }
            base.Destroy();
        }

        /// <summary>
        /// A Source of another type, or a null Source (the is test fails for null), throws
        /// EElXMLAdESError with code 726275 before anything is changed. The lists are copied using
        /// this element's FVersion, not the source's.
        /// </summary>
        public override void  Assign(SBXMLAdES.TElXMLAdESElement Source)
        {
            if (!(Source is SBXMLAdES.TElXMLSignerRoleV2))
            {
                throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
            }
            base.Assign(Source);
            SBXMLAdES.TElXMLSignerRoleV2 sourceElement = Source as SBXMLAdES.TElXMLSignerRoleV2;
            // sourceElement is non-null here because the type check above has already passed.
            FClaimedRoles.Assign(sourceElement.FClaimedRoles, FVersion);
            FCertifiedRolesV2.Assign(sourceElement.FCertifiedRolesV2, FVersion);
            FSignedAssertions.Assign(sourceElement.FSignedAssertions, FVersion);
        }

        /// <summary>
        /// Resets base state, then empties the three lists; the list objects stay allocated, so the
        /// properties remain usable.
        /// </summary>
        public override void  Clear()
        {
            base.Clear();
            FClaimedRoles.Clear();
            FCertifiedRolesV2.Clear();
            FSignedAssertions.Clear();
        }

        /// <summary>
        /// Looks only at the three lists and never at base state. For example, one claimed role
        /// with no certified roles and no assertions gives false.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result =
                FClaimedRoles.Count == 0 && 
                FCertifiedRolesV2.Count == 0 && 
                FSignedAssertions.Count == 0;
            return result;
        }

        /// <summary>
        /// Base data is loaded first. Then each of the three containers is looked up by name in
        /// FNamespaceURI; a missing container leaves its list as it is.
        /// </summary>
        public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            // E is null when the element has no ClaimedRoles child.
            SBXMLCore.TElXMLDOMElement E = SBXMLSec.__Global.FindChildElementXAdES(Element, "ClaimedRoles", FNamespaceURI);
            if (E != null)
            {
                SBXMLCore.TElXMLDOMNode N;
                N = E.FirstChild;
                for (; N != null; N = N.NextSibling)
                {
                    // NodeType 1 marks an element node, so text and comment children are skipped.
                    // The local name must be exactly "ClaimedRole"; other element names are
                    // ignored.
                    if (N.NodeType == 1 && N.LocalName == "ClaimedRole")
                    {
                        SBXMLAdES.TElXMLClaimedRole CR;
                        CR = new SBXMLAdES.TElXMLClaimedRole(FVersion);
                        // The item joins the list only after it loads. If loading throws, the item
                        // is freed and the exception is rethrown, and items already added from
                        // earlier siblings stay in the list.
                        try
                        {
                            // The cast cannot give null, because the NodeType check above admits
                            // only element nodes.
                            CR.LoadFromXML(N as SBXMLCore.TElXMLDOMElement);
                            FClaimedRoles.Add(CR);
                        }
                        catch (System.Exception)
                        {
                            {
                                object o = CR;
                                SBUtils.__Global.FreeAndNil(ref o);
                                CR = (SBXMLAdES.TElXMLClaimedRole)o;
                            }
                            throw ;
                        }
                    }
                }
            }
            // Same pattern for certified roles: the container is named CertifiedRolesV2, but each
            // entry inside it is named CertifiedRole.
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertifiedRolesV2", FNamespaceURI);
            if (E != null)
            {
                SBXMLCore.TElXMLDOMNode N;
                N = E.FirstChild;
                for (; N != null; N = N.NextSibling)
                {
                    if (N.NodeType == 1 && N.LocalName == "CertifiedRole")
                    {
                        SBXMLAdES.TElXMLCertifiedRoleV2 CR;
                        CR = new SBXMLAdES.TElXMLCertifiedRoleV2(FVersion);
                        try
                        {
                            CR.LoadFromXML(N as SBXMLCore.TElXMLDOMElement);
                            FCertifiedRolesV2.Add(CR);
                        }
                        catch (System.Exception)
                        {
                            {
                                object o = CR;
                                SBUtils.__Global.FreeAndNil(ref o);
                                CR = (SBXMLAdES.TElXMLCertifiedRoleV2)o;
                            }
                            throw ;
                        }
                    }
                }
            }
            // Same pattern for signed assertions, one TElXMLSignedAssertion per SignedAssertion
            // child element.
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignedAssertions", FNamespaceURI);
            if (E != null)
            {
                SBXMLCore.TElXMLDOMNode N;
                N = E.FirstChild;
                for (; N != null; N = N.NextSibling)
                {
                    if (N.NodeType == 1 && N.LocalName == "SignedAssertion")
                    {
                        SBXMLAdES.TElXMLSignedAssertion SA;
                        SA = new SBXMLAdES.TElXMLSignedAssertion(FVersion);
                        try
                        {
                            SA.LoadFromXML(N as SBXMLCore.TElXMLDOMElement);
                            FSignedAssertions.Add(SA);
                        }
                        catch (System.Exception)
                        {
                            {
                                object o = SA;
                                SBUtils.__Global.FreeAndNil(ref o);
                                SA = (SBXMLAdES.TElXMLSignedAssertion)o;
                            }
                            throw ;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Result is the element the base class creates for this object. The containers are added
        /// in a fixed order (ClaimedRoles, CertifiedRolesV2, SignedAssertions), and an empty list
        /// adds nothing at all.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement E;
            SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            int I;
            if (FClaimedRoles.Count > 0)
            {
                // The container is filled first and attached to Result only after the loop.
                E = Document.CreateElementNS(FNamespaceURI, "ClaimedRoles");
                // Push makes Result the formatter's current parent while the children are written,
                // and the matching Pop below must follow; an unbalanced pair would leave the
                // formatter in the wrong nesting.
                SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
                int stop = FClaimedRoles.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do  
                    {
                        // Renames the stored item so that it is written as a ClaimedRole child
                        // whatever name it was created with. The item itself is changed, not a
                        // copy.
                        FClaimedRoles[I].FName = "ClaimedRole";
                        SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, E, 
                            FClaimedRoles[I], Document);
                        I++;
                    }
                    while (I != stop);
                }
                SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
                // The filled container is attached to Result after Pop, so the formatter is back
                // at the outer level.
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            if (FCertifiedRolesV2.Count > 0)
            {
                // Certified roles are written under CertifiedRolesV2, with each item renamed to
                // CertifiedRole.
                E = Document.CreateElementNS(FNamespaceURI, "CertifiedRolesV2");
                SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
                int stop = FCertifiedRolesV2.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do  
                    {
                        FCertifiedRolesV2[I].FName = "CertifiedRole";
                        SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, E, 
                            FCertifiedRolesV2[I], Document);
                        I++;
                    }
                    while (I != stop);
                }
                SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            if (FSignedAssertions.Count > 0)
            {
                // Signed assertions are written under SignedAssertions, with each item renamed to
                // SignedAssertion.
                E = Document.CreateElementNS(FNamespaceURI, "SignedAssertions");
                SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
                int stop = FSignedAssertions.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do  
                    {
                        FSignedAssertions[I].FName = "SignedAssertion";
                        SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, E, 
                            FSignedAssertions[I], Document);
                        I++;
                    }
                    while (I != stop);
                }
                SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            return Result;
        }

        /// <summary>
        /// Returns the owned list itself and not a copy; the element frees it in Destroy.
        /// </summary>
        public SBXMLAdES.TElXMLClaimedRolesList ClaimedRoles { get { return FClaimedRoles; } }

        public SBXMLAdES.TElXMLCertifiedRolesListV2 CertifiedRolesV2 { get { return FCertifiedRolesV2; } }

        public SBXMLAdES.TElXMLSignedAssertionsList SignedAssertions { get { return FSignedAssertions; } }

        /// <summary>
        /// Always returns the one shared MetaClass instance of this class.
        /// </summary>
        public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return TElXMLSignerRoleV2.MetaClass.Instance;
        }

        /// <summary>
        /// Type descriptor and factory for TElXMLSignerRoleV2. The protected constructor and the
        /// static constructor make Instance the only object of this class.
        /// </summary>
        public class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
        {
            public static readonly SBXMLAdES.TElXMLSignerRoleV2.MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                {
                    Instance = new SBXMLAdES.TElXMLSignerRoleV2.MetaClass();
                }
            }


            /// <summary>
            /// Reports the concrete element type this descriptor stands for.
            /// </summary>
            public override System.Type ActualType()
            {
                return typeof(SBXMLAdES.TElXMLSignerRoleV2);
            }

            /// <summary>
            /// The two- and one-argument factories mirror the constructors; only the three-argument
            /// one overrides the base MetaClass.
            /// </summary>
            public object @new(short AVersion)
            {
                return new SBXMLAdES.TElXMLSignerRoleV2(AVersion);
            }

            public object @new(short AVersion, string AName)
            {
                return new SBXMLAdES.TElXMLSignerRoleV2(AVersion, AName);
            }

            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new SBXMLAdES.TElXMLSignerRoleV2(AVersion, AName, SupportedV141);
            }
        }
    }

    /// <summary>
    /// Earlier signer role element with two owned lists, claimed roles and certified roles. Unlike
    /// TElXMLSignerRoleV2, it matches child element names case-insensitively when loading.
    /// </summary>
    public class TElXMLSignerRole : SBXMLAdES.TElXMLAdESElement
    {
        protected SBXMLAdES.TElXMLClaimedRolesList FClaimedRoles;

        /// <summary>
        /// Holds TElXMLCertifiedRole items, read from and written to the CertifiedRoles container.
        /// </summary>
        protected SBXMLAdES.TElXMLCertifiedRolesList FCertifiedRoles;

        /// <summary>
        /// Blank instance for copying; it takes the default name "SignerRole" whatever this
        /// object's name is.
        /// </summary>
        protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
        {
            SBXMLAdES.TElXMLAdESElement result = new SBXMLAdES.TElXMLSignerRole(AVersion);
            return result;
        }

        public TElXMLSignerRole(short AVersion) : 
            this(AVersion, "SignerRole", false)
        {
        }

        public TElXMLSignerRole(short AVersion, string AName) : 
            this(AVersion, AName, false)
        {
        }

        /// <summary>
        /// Main constructor; both lists are created here, so they are never null while the object
        /// is alive.
        /// </summary>
        public TElXMLSignerRole(short AVersion, string AName, bool SupportedV141) : 
            base(AVersion, AName, SupportedV141)
        {
            FClaimedRoles = new SBXMLAdES.TElXMLClaimedRolesList();
            FCertifiedRoles = new SBXMLAdES.TElXMLCertifiedRolesList();
        }

        /// <summary>
        /// Frees both lists through an object local for FreeAndNil, then destroys the base.
        /// </summary>
        public override void  Destroy()
        {
            {
                object o = FClaimedRoles;
                SBUtils.__Global.FreeAndNil(ref o);
                FClaimedRoles = (SBXMLAdES.TElXMLClaimedRolesList)o;
            }
            {
                object o = FCertifiedRoles;
                SBUtils.__Global.FreeAndNil(ref o);
                FCertifiedRoles = (SBXMLAdES.TElXMLCertifiedRolesList)o;
            }
            base.Destroy();
        }

        /// <summary>
        /// Throws EElXMLAdESError with code 726275 for a null Source or a Source of another type.
        /// Otherwise it copies base data and then both lists, using this element's FVersion.
        /// </summary>
        public override void  Assign(SBXMLAdES.TElXMLAdESElement Source)
        {
            if (!(Source is SBXMLAdES.TElXMLSignerRole))
            {
                throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
            }
            base.Assign(Source);
            FClaimedRoles.Assign(((SBXMLAdES.TElXMLSignerRole) Source).FClaimedRoles, FVersion);
            FCertifiedRoles.Assign(((SBXMLAdES.TElXMLSignerRole) Source).FCertifiedRoles, FVersion);
        }

        public override void  Clear()
        {
            base.Clear();
            FClaimedRoles.Clear();
            FCertifiedRoles.Clear();
        }

        /// <summary>
        /// True only when both lists are empty; base state is not checked.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result = FClaimedRoles.Count == 0 && FCertifiedRoles.Count == 0;
            return result;
        }

        /// <summary>
        /// Reads base data, then the ClaimedRoles and CertifiedRoles containers if they exist in
        /// FNamespaceURI.
        /// </summary>
        public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            SBXMLCore.TElXMLDOMElement E = SBXMLSec.__Global.FindChildElementXAdES(Element, "ClaimedRoles", FNamespaceURI);
            if (E != null)
            {
                SBXMLCore.TElXMLDOMNode N;
                N = E.FirstChild;
                for (; N != null; N = N.NextSibling)
                {
                    // The lowercase comparison accepts any casing of the local name, for example
                    // "claimedRole" or "CLAIMEDROLE". The V2 class needs the exact name.
                    if (N.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(N.LocalName) == "claimedrole")
                    {
                        SBXMLAdES.TElXMLClaimedRole CR;
                        CR = new SBXMLAdES.TElXMLClaimedRole(FVersion);
                        // A failed item load frees that item and rethrows; items loaded before it
                        // stay in FClaimedRoles.
                        try
                        {
                            CR.LoadFromXML(N as SBXMLCore.TElXMLDOMElement);
                            FClaimedRoles.Add(CR);
                        }
                        catch (System.Exception)
                        {
                            {
                                object o = CR;
                                SBUtils.__Global.FreeAndNil(ref o);
                                CR = (SBXMLAdES.TElXMLClaimedRole)o;
                            }
                            throw ;
                        }
                    }
                }
            }
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertifiedRoles", FNamespaceURI);
            if (E != null)
            {
                SBXMLCore.TElXMLDOMNode N;
                N = E.FirstChild;
                for (; N != null; N = N.NextSibling)
                {
                    // Same case-insensitive match for certified roles; each match becomes a
                    // TElXMLCertifiedRole.
                    if (N.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(N.LocalName) == "certifiedrole")
                    {
                        SBXMLAdES.TElXMLCertifiedRole CR;
                        CR = new SBXMLAdES.TElXMLCertifiedRole(FVersion);
                        try
                        {
                            CR.LoadFromXML(N as SBXMLCore.TElXMLDOMElement);
                            FCertifiedRoles.Add(CR);
                        }
                        catch (System.Exception)
                        {
                            {
                                object o = CR;
                                SBUtils.__Global.FreeAndNil(ref o);
                                CR = (SBXMLAdES.TElXMLCertifiedRole)o;
                            }
                            throw ;
                        }
                    }
                }
            }
        }

        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement E;
            SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            int I;
            // Claimed roles are written as in the V2 class: a ClaimedRoles container is added only
            // when the list has items, and each item is renamed to ClaimedRole.
            if (FClaimedRoles.Count > 0)
            {
                E = Document.CreateElementNS(FNamespaceURI, "ClaimedRoles");
                SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
                int stop = FClaimedRoles.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do  
                    {
                        FClaimedRoles[I].FName = "ClaimedRole";
                        SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, E, 
                            FClaimedRoles[I], Document);
                        I++;
                    }
                    while (I != stop);
                }
                SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            if (FCertifiedRoles.Count > 0)
            {
                // The container is named CertifiedRoles, and each item is written as
                // CertifiedRole.
                E = Document.CreateElementNS(FNamespaceURI, "CertifiedRoles");
                SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
                int stop = FCertifiedRoles.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    // Inside the loop, FCertifiedRoles is read through a cast to
                    // TElXMLEncapsulatedPKIDataList, so each item is fetched with that type's
                    // indexer before it is renamed and appended.
                    stop++;
                    do  
                    {
                        ((TElXMLEncapsulatedPKIDataList)FCertifiedRoles)[I].FName = "CertifiedRole";
                        SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, E, 
                            ((TElXMLEncapsulatedPKIDataList)FCertifiedRoles)[I], Document);
                        I++;
                    }
                    while (I != stop);
                }
                SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
                // The container is attached to Result only after all items are in it and the
                // formatter has been popped.
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            return Result;
        }

        public SBXMLAdES.TElXMLClaimedRolesList ClaimedRoles { get { return FClaimedRoles; } }

        /// <summary>
        /// Returns the owned list; the element frees it in Destroy.
        /// </summary>
        public SBXMLAdES.TElXMLCertifiedRolesList CertifiedRoles { get { return FCertifiedRoles; } }

        public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return TElXMLSignerRole.MetaClass.Instance;
        }

        /// <summary>
        /// Singleton type descriptor and factory for TElXMLSignerRole, set up by the static
        /// constructor.
        /// </summary>
        public class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
        {
            public static readonly SBXMLAdES.TElXMLSignerRole.MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                {
                    Instance = new SBXMLAdES.TElXMLSignerRole.MetaClass();
                }
            }


            public override System.Type ActualType()
            {
                return typeof(SBXMLAdES.TElXMLSignerRole);
            }

            public object @new(short AVersion)
            {
                return new SBXMLAdES.TElXMLSignerRole(AVersion);
            }

            public object @new(short AVersion, string AName)
            {
                return new SBXMLAdES.TElXMLSignerRole(AVersion, AName);
            }

            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new SBXMLAdES.TElXMLSignerRole(AVersion, AName, SupportedV141);
            }
        }
    }

    /// <summary>
    /// Signature policy identifier element: a policy object identifier, a digest of the policy, an
    /// optional list of qualifiers and an optional transform chain.
    /// </summary>
    public class TElXMLSignaturePolicyId : SBXMLAdES.TElXMLAdESElement
    {
        /// <summary>
        /// Created with the fixed child name "SigPolicyId"; SaveToXML writes it under that name
        /// without renaming it.
        /// </summary>
        protected SBXMLAdES.TElXMLObjectIdentifier FSigPolicyId;
        protected SBXMLAdES.TElXMLDigestAlgAndValue FSigPolicyHash;
        /// <summary>
        /// Holds the TElXMLSigPolicyQualifier items that LoadFromXML builds.
        /// </summary>
        protected SBXMLAdES.TElXMLAnyTypeList FSigPolicyQualifiers;
        /// <summary>
        /// Unlike the other children, Assign frees and replaces this object, so a reference taken
        /// before Assign points to the freed chain.
        /// </summary>
        protected SBXMLTransform.TElXMLTransformChain FTransformChain;

        protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
        {
            SBXMLAdES.TElXMLAdESElement result = new SBXMLAdES.TElXMLSignaturePolicyId(AVersion);
            return result;
        }

        public TElXMLSignaturePolicyId(short AVersion) : 
            this(AVersion, "SignaturePolicyId", false)
        {
        }

        public TElXMLSignaturePolicyId(short AVersion, string AName) : 
            this(AVersion, AName, false)
        {
        }

        /// <summary>
        /// The transform chain is built with FNamespaceURI, which is read here after the base
        /// constructor has run.
        /// </summary>
        public TElXMLSignaturePolicyId(short AVersion, string AName, bool SupportedV141) : 
            base(AVersion, AName, SupportedV141)
        {
            FSigPolicyId = new SBXMLAdES.TElXMLObjectIdentifier(AVersion, "SigPolicyId");
            FSigPolicyHash = new SBXMLAdES.TElXMLDigestAlgAndValue(AVersion, "SigPolicyHash");
            FSigPolicyQualifiers = new SBXMLAdES.TElXMLAnyTypeList();
            FTransformChain = new SBXMLTransform.TElXMLTransformChain(FNamespaceURI);
        }

        /// <summary>
        /// Frees the children in the reverse order of their creation, then destroys the base.
        /// </summary>
        public override void  Destroy()
        {
            {
                object o = FTransformChain;
                SBUtils.__Global.FreeAndNil(ref o);
                FTransformChain = (SBXMLTransform.TElXMLTransformChain)o;
            }
            {
                object o = FSigPolicyQualifiers;
                SBUtils.__Global.FreeAndNil(ref o);
                FSigPolicyQualifiers = (SBXMLAdES.TElXMLAnyTypeList)o;
            }
            {
                object o = FSigPolicyHash;
                SBUtils.__Global.FreeAndNil(ref o);
                FSigPolicyHash = (SBXMLAdES.TElXMLDigestAlgAndValue)o;
            }
            {
                object o = FSigPolicyId;
                SBUtils.__Global.FreeAndNil(ref o);
                FSigPolicyId = (SBXMLAdES.TElXMLObjectIdentifier)o;
            }
            base.Destroy();
        }

        /// <summary>
        /// Throws EElXMLAdESError with code 726275 for a null Source or a Source of another type.
        /// The identifier and the digest are copied in place, and the qualifiers are copied using
        /// this element's FVersion.
        /// </summary>
        public override void  Assign(SBXMLAdES.TElXMLAdESElement Source)
        {
            if (!(Source is SBXMLAdES.TElXMLSignaturePolicyId))
            {
                throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
            }
            base.Assign(Source);
            FSigPolicyId.Assign
                (((SBXMLAdES.TElXMLSignaturePolicyId) Source).FSigPolicyId);
            FSigPolicyHash.Assign
                (((SBXMLAdES.TElXMLSignaturePolicyId) Source).FSigPolicyHash);
            FSigPolicyQualifiers.Assign
                (((SBXMLAdES.TElXMLSignaturePolicyId) Source).FSigPolicyQualifiers, FVersion);
            {
                // The old chain is freed and replaced by a clone of the source chain, built with
                // this element's namespace, not the source's.
                object o = FTransformChain;
                SBUtils.__Global.FreeAndNil(ref o);
                FTransformChain = (SBXMLTransform.TElXMLTransformChain)o;
            }
            FTransformChain = ((SBXMLAdES.TElXMLSignaturePolicyId) Source).FTransformChain.CloneTransforms(FNamespaceURI);
        }

        /// <summary>
        /// Empties every child; none of them is freed, so all four properties stay usable.
        /// </summary>
        public override void  Clear()
        {
            base.Clear();
            FSigPolicyId.Clear();
            FSigPolicyHash.Clear();
            FSigPolicyQualifiers.Clear();
            FTransformChain.Clear();
        }

        /// <summary>
        /// True only when the identifier and digest report empty and both the qualifier list and
        /// the transform chain have no entries.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result = FSigPolicyId.IsEmpty() && 
                FSigPolicyHash.IsEmpty() && FSigPolicyQualifiers.Count == 0 && FTransformChain.Count == 0;
            return result;
        }

        /// <summary>
        /// Loads base data, then SigPolicyId, SigPolicyHash, Transforms and SigPolicyQualifiers,
        /// each only if that child is found in FNamespaceURI. A missing child leaves the matching
        /// member as it is.
        /// </summary>
        public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            SBXMLCore.TElXMLDOMElement E = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigPolicyId", FNamespaceURI);
            if (E != null)
            {
                FSigPolicyId.LoadFromXML(E);
            }
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigPolicyHash", FNamespaceURI);
            if (E != null)
            {
                FSigPolicyHash.LoadFromXML(E);
            }
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "Transforms", FNamespaceURI);
            if (E != null)
            {
                FTransformChain.LoadFromXML(E);
            }
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigPolicyQualifiers", FNamespaceURI);
            if (E != null)
            {
                SBXMLCore.TElXMLDOMNode N;
                N = E.FirstChild;
                for (; N != null; N = N.NextSibling)
                {
                    // Child names are matched case-insensitively; each match becomes a
                    // TElXMLSigPolicyQualifier. If one fails to load, it is freed and the error is
                    // rethrown, and qualifiers added before it stay in the list.
                    if (N.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(N.LocalName) == "sigpolicyqualifier")
                    {
                        SBXMLAdES.TElXMLSigPolicyQualifier SPQ;
                        SPQ = new SBXMLAdES.TElXMLSigPolicyQualifier(FVersion);
                        try
                        {
                            SPQ.LoadFromXML(N as SBXMLCore.TElXMLDOMElement);
                            FSigPolicyQualifiers.Add(SPQ);
                        }
                        catch (System.Exception)
                        {
                            {
                                object o = SPQ;
                                SBUtils.__Global.FreeAndNil(ref o);
                                SPQ = (SBXMLAdES.TElXMLSigPolicyQualifier)o;
                            }
                            throw ;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The output order is SigPolicyId, then Transforms if the chain has entries, then
        /// SigPolicyHash, then SigPolicyQualifiers if there are any. This method appends the
        /// identifier and the digest even when they are empty.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement E;
            SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSigPolicyId, Document);
            if (FTransformChain.Count > 0)
            {
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FTransformChain, Document);
            }
            SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSigPolicyHash, Document);
            if (FSigPolicyQualifiers.Count > 0)
            {
                // Qualifiers are wrapped in one SigPolicyQualifiers container, built under the
                // same Push/Pop pair as the role lists.
                E = Document.CreateElementNS(FNamespaceURI, "SigPolicyQualifiers");
                SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
                int stop = FSigPolicyQualifiers.Count - 1;
                int I = 0;
                if (I <= stop)
                {
                    stop++;
                    do  
                    {
                        // Each stored qualifier is renamed so that it is written as
                        // SigPolicyQualifier.
                        FSigPolicyQualifiers[I].FName = "SigPolicyQualifier";
                        SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, E, 
                            FSigPolicyQualifiers[I], Document);
                        I++;
                    }
                    while (I != stop);
                }
                SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            return Result;
        }

        public SBXMLAdES.TElXMLObjectIdentifier SigPolicyId { get { return FSigPolicyId; } }

        public SBXMLAdES.TElXMLDigestAlgAndValue SigPolicyHash { get { return FSigPolicyHash; } }

        public SBXMLAdES.TElXMLAnyTypeList SigPolicyQualifiers { get { return FSigPolicyQualifiers; } }

        /// <summary>
        /// Returns the chain currently owned; Assign replaces this object with a new one.
        /// </summary>
        public SBXMLTransform.TElXMLTransformChain TransformChain { get { return FTransformChain; } }

        /// <summary>
        /// Returns the one shared MetaClass of TElXMLSignaturePolicyId.
        /// </summary>
        public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return TElXMLSignaturePolicyId.MetaClass.Instance;
        }

        /// <summary>
        /// Singleton type descriptor and factory for TElXMLSignaturePolicyId; its factories mirror
        /// the three constructors.
        /// </summary>
        public class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
        {
            public static readonly SBXMLAdES.TElXMLSignaturePolicyId.MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                {
                    Instance = new SBXMLAdES.TElXMLSignaturePolicyId.MetaClass();
                }
            }


            public override System.Type ActualType()
            {
                return typeof(SBXMLAdES.TElXMLSignaturePolicyId);
            }

            public object @new(short AVersion)
            {
                return new SBXMLAdES.TElXMLSignaturePolicyId(AVersion);
            }

            public object @new(short AVersion, string AName)
            {
                return new SBXMLAdES.TElXMLSignaturePolicyId(AVersion, AName);
            }

            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new SBXMLAdES.TElXMLSignaturePolicyId(AVersion, AName, SupportedV141);
            }
        }
    }
}
