/*
 * Models one node of a WebDAV supported-privilege tree, which owns its aggregated child
 * privileges. LoadFromXML checks that it was given a DAV:supported-privilege element, then reads
 * the abstract flag, the description and its language, and the privilege child whose namespace and
 * local name set NS, Name and the numeric Value. It then recurses into nested
 * DAV:supported-privilege elements and appends each built child to the list. Destroy frees every
 * child before the list and the strings, so freeing the root releases the whole tree.
 */
using System;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBTypes;
using SBWebDAVCommon;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBLists;
using SBXMLCore;
using SBXMLUtils;
using SBDumper;

namespace SBWebDAVClient 
{
    public class TElWebDAVSupportedPrivilege : TSBDisposableBase
    {
        
        // aggregated privileges
        private ArrayList FList;

        private string FNS;

        private string FName;

        private string FDescription;

        private string FDescLang;
        private bool FAbstract;

        /// <summary>
        /// Set once from NS and Name in LoadFromXML; the NS and Name setters leave it unchanged.
        /// </summary>
        private int FValue;

        /// <summary>
        /// An out-of-range Index throws from ArrayList, and the `as` cast gives null for an entry
        /// of any other type.
        /// </summary>
        private TElWebDAVSupportedPrivilege GetAggregatedPrivilege(int Index)
        {
            TElWebDAVSupportedPrivilege result = null;
            result = FList[Index] as TElWebDAVSupportedPrivilege;
            return result;
        }

        
        private int GetAggregatedPrivilegeCount()
        {
            int result = 0;
            result = FList.Count;
            return result;
        }


        public TElWebDAVSupportedPrivilege() : base()
        {
            FList = new ArrayList();
            FNS = SBStrUtils.__Global.EmptyString;
            FName = SBStrUtils.__Global.EmptyString;
            FDescription = SBStrUtils.__Global.EmptyString;
            FDescLang = SBStrUtils.__Global.EmptyString;
            FAbstract = false;
            FValue = 0;
        }


        /// <summary>
        /// With an empty list, stop is -1, so the loop is skipped. Freeing each child runs its own
        /// Destroy, which frees the tree depth-first.
        /// </summary>
        public override void Destroy()
        {
            int i = 0;
            int stop = FList.Count - 1;
            if (i <= stop)
            {
                stop++;
                do
                {
                    (FList[i] as TElWebDAVSupportedPrivilege).Free();
                    i++;
                } while (i != stop);
            }

            // FreeAndNil takes a ref object, so the field goes through a temporary and is cast
            // back (null) afterwards.
            object __temp_object_0 = FList;
            SBUtils.__Global.FreeAndNil(ref __temp_object_0);
            FList = (ArrayList) __temp_object_0;
            SBUtils.__Global.ReleaseString(ref FNS);
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FDescription);
            SBUtils.__Global.ReleaseString(ref FDescLang);
            base.Destroy();
        }


        public void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLDOMElement Priv = null;
            TElXMLDOMElement P = null;
            TElXMLNamespaceMap NSMap = null;
            TElXMLNodeSet Nodes = default(TElXMLNodeSet);
            TElWebDAVSupportedPrivilege EP = null;
            int i = 0;
            int stop = 0;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVSupportedPrivilege", "LoadFromXML", "Element: " + Element.InnerXML);
            }

            // Namespace and local name must both match exactly. Every structural failure below
            // raises the same error code.
            if (!SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "DAV:") || !SBStrUtils.__Global.StringEquals(Element.LocalName, "supported-privilege"))
            {
                throw new EElWebDAVError(178177, "Invalid XML structure");
            }
            // Only the presence of DAV:abstract matters; its content is ignored.
            FAbstract = !(SBXMLUtils.__Global.FindElementByName(Element, "abstract", "DAV:") == null);
            P = SBXMLUtils.__Global.FindElementByName(Element, "description", "DAV:");
            if (P == null)
            {
                throw new EElWebDAVError(178177, "Invalid XML structure");
            }

            FDescription = P.TextContent;
            // Reads the xml:lang attribute of the description.
            FDescLang = P.GetAttributeNS("xml", "lang");

            Priv = SBXMLUtils.__Global.FindElementByName(Element, "privilege", "DAV:");
            if (Priv == null)
            {
                throw new EElWebDAVError(178177, "Invalid XML structure");
            }

            // The privilege element must yield a child element through SingleChildElement; a null
            // result is rejected as malformed.
            Priv = SBWebDAVCommon.__Global.SingleChildElement(Priv);

            if (Priv == null)
            {
                throw new EElWebDAVError(178177, "Invalid XML structure");
            }

            FNS = Priv.NamespaceURI;
            FName = Priv.LocalName;
            // The namespace and local name pair is mapped to the numeric privilege code kept in
            // Value.
            FValue = SBWebDAVCommon.__Global.StrToPrivilege(FNS, FName);
            try
            {
                NSMap = new TElXMLNamespaceMap();
                NSMap.AddNamespace("D", "DAV:");
                // The "D" prefix is bound to DAV:, so matching works whatever prefix the document
                // uses. A relative XPath step selects direct children only, so deeper levels are
                // reached through recursion.
                Nodes = Element.SelectNodes("D:supported-privilege", NSMap);
                i = 0;
                stop = Nodes.Count - 1;
                if (i <= stop)
                {
                    stop++;
                    do
                    {
                        // If a child fails to load, it is freed here and the exception is
                        // rethrown. Children already added stay in FList, and fields set above
                        // keep their new values until Destroy.
                        EP = new TElWebDAVSupportedPrivilege();
                        try
                        {
                            EP.LoadFromXML(Nodes.get_NodeDefault(i) as TElXMLDOMElement);
                        }
                        catch (Exception)
                        {
                            object __temp_object_2 = EP;
                            SBUtils.__Global.FreeAndNil(ref __temp_object_2);
                            EP = (TElWebDAVSupportedPrivilege) __temp_object_2;
                            throw;
                        }
                        FList.Add(EP);
                        i++;
                    } while (i != stop);
                }
            }
            finally
            {
                // Runs on success and on failure, so the node set and namespace map are always
                // released.
                object __temp_object_4 = Nodes;
                SBUtils.__Global.FreeAndNil(ref __temp_object_4);
                Nodes = (TElXMLNodeSet) __temp_object_4;
                object __temp_object_6 = NSMap;
                SBUtils.__Global.FreeAndNil(ref __temp_object_6);
                NSMap = (TElXMLNamespaceMap) __temp_object_6;
            }
        }


        public string NS
        {
            get { return FNS; }
            set { FNS = value; }
        }

        public string Name
        {
            get { return FName; }
            set { FName = value; }
        }

        public string Description
        {
            get { return FDescription; }
            set { FDescription = value; }
        }

        public string DescLang
        {
            get { return FDescLang; }
            set { FDescLang = value; }
        }

        /// <summary>
        /// Reports whether the DAV:abstract marker was present in the loaded element.
        /// </summary>
        public bool _Abstract
        {
            get { return FAbstract; }
            set { FAbstract = value; }
        }

        public int Value
        {
            get { return FValue; }
            set { FValue = value; }
        }

        /// <summary>
        /// Other .NET languages see this indexer under the name AggregatedPrivileges.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("AggregatedPrivileges")]
        public TElWebDAVSupportedPrivilege this[int Index]
        {
            get
            {
                return GetAggregatedPrivilege(Index);
            }
        }

        public int AggregatedPrivilegeCount
        {
            get
            {
                return GetAggregatedPrivilegeCount();
            }
        }
    }

    
    internal static class TSBWebDAVClasses
    {
        public static short hhk;
    }

}
