/*
 * Wraps one TElXMLReference, exposing its ID, URI, digest and target data, and a set of switches
 * that find, edit, add or remove transforms in its TransformChain. The Use* and canonicalization
 * setters scan the chain, change or delete matching transforms, and add new ones through
 * AddTransform. AddTransform keeps XPath, XPath Filter 2 and enveloped-signature transforms ahead
 * of all other kinds. The XPath prefix list and the three Filter 2 lists are kept as strings in
 * fields. They reach the transforms only when ResolveNamespaces runs with a document; their
 * getters read back from the transforms and fall back to the fields. j copies another instance's
 * reference and fields.
 */
using SBXMLCore;
using SBXMLSec;
using SBXMLTransform;
using System;

namespace SecureBlackbox
{
    [sbx200jd("XMLReference", 1793, "")]
    public partial class sbx200i7 : sbx200hl
    {
        /// <summary>
        /// Digest method set by both constructors, and by SetHashAlgorithm when sbx200jo.y(value)
        /// is true; the number goes to TElXMLReference.DigestMethod as it is.
        /// </summary>
        private const int DefaultDigestMethod = 3;
        /// <summary>
        /// Raw TElXMLC14NTransform.CanonicalizationMethod values, not the public values converted
        /// by sbx200ky.f and sbx200ky.j. SetInclusiveNamespacesPrefixList compares against both,
        /// and builds new transforms with the first.
        /// </summary>
        private const int ExclusiveCanonicalization = 3;
        private const int ExclusiveCanonicalizationWithComments = 4;
        /// <summary>
        /// TElXMLXPathFilterItem.Filter values written by FillXPathFilter2 for the words intersect,
        /// subtract and union. GetXPathFilter2Filters reads 1 and 2 back and reports every other
        /// value as union.
        /// </summary>
        private const int FilterIntersect = 1;
        private const int FilterSubtract = 2;
        private const int FilterUnion = 4;

        // Declarations 
        protected TElXMLReference reference;
        /// <summary>
        /// Returned by GetXPathExpression when the chain has no XPath transform, and given to the
        /// new transform by SetUseXPathTransform.
        /// </summary>
        protected string xpathExpression;
        /// <summary>
        /// Space-separated prefixes. Only ResolveNamespaces turns them into an XPath transform's
        /// namespace map, so setting this field alone changes no transform.
        /// </summary>
        protected string xpathPrefixList;
        /// <summary>
        /// Comma-separated lists matched by position: FillXPathFilter2 pairs the n-th expression
        /// with the n-th filter word and the n-th prefix list.
        /// </summary>
        protected string xpathFilter2Expressions;
        protected string xpathFilter2Filters;
        protected string xpathFilter2PrefixList;
        /// <summary>
        /// Passed through sbx200ky.a into an exclusive C14N transform only while
        /// SetInclusiveNamespacesPrefixList runs; later changes do not reach transforms already
        /// set.
        /// </summary>
        protected string exclusiveCanonicalizationPrefix;
        /// <summary>
        /// This field and the next two are only stored, returned and copied by j in this class.
        /// </summary>
        protected string targetXMLElement;
        protected string customElementId;
        protected bool autoGenerateElementId;

        // Methods 
        protected internal void SetNativeReference(TElXMLReference value)
        {
            // A reference that is already held is passed through sbx200jo.a before it is replaced.
            if (reference != null)
            {
                object old = reference;
                sbx200jo.a(ref old);
                reference = (TElXMLReference)old;
            }
            // Stores the result of value.Clone(), not value itself; value must not be null.
            reference = value.Clone();
        }

        /// <summary>
        /// Brings this instance into line with source. The native reference comes in through
        /// SetNativeReference, and every string and flag field is copied, including the stored
        /// XPath and Filter 2 lists that ResolveNamespaces later reads. A source that is not an
        /// sbx200i7 leads to sbx200jo.c.
        /// </summary>
        public override void j(sbx200hl source)
        {
            sbx200i7 self = this;
            if (!(source is sbx200i7))
                sbx200jo.c();
            self.SetNativeReference((source as sbx200i7).NativeReference);
            xpathExpression = (source as sbx200i7).xpathExpression;
            xpathPrefixList = (source as sbx200i7).xpathPrefixList;
            xpathFilter2Expressions = (source as sbx200i7).xpathFilter2Expressions;
            xpathFilter2Filters = (source as sbx200i7).xpathFilter2Filters;
            xpathFilter2PrefixList = (source as sbx200i7).xpathFilter2PrefixList;
            exclusiveCanonicalizationPrefix = (source as sbx200i7).exclusiveCanonicalizationPrefix;
            targetXMLElement = (source as sbx200i7).targetXMLElement;
            customElementId = (source as sbx200i7).customElementId;
            autoGenerateElementId = (source as sbx200i7).autoGenerateElementId;
        }

        /// <summary>
        /// Returns a new instance from the parameterless constructor; no state is taken from this
        /// one.
        /// </summary>
        public override sbx200hl i()
        {
            sbx200hl result = new sbx200i7();
            return result;
        }

        /// <summary>
        /// ID, URI, RefType and HasURI read and write the wrapped reference directly; both
        /// constructors create it, so it is never null after construction.
        /// </summary>
        public string GetID()
        {
            string result = reference.ID;
            return result;
        }

        public void SetID(string value)
        {
            reference.ID = value;
        }

        public string GetURI()
        {
            string result = reference.URI;
            return result;
        }

        public void SetURI(string value)
        {
            reference.URI = value;
        }

        public string GetHashAlgorithm()
        {
            // The stored DigestMethod number goes through DigestMethodToHashAlgorithm and then
            // sbx200kj.d to give the returned string.
            string result = sbx200kj.d(SBXMLSec.__Global.DigestMethodToHashAlgorithm(reference.DigestMethod));
            return result;
        }

        public void SetHashAlgorithm(string value)
        {
            try
            {
                // When sbx200jo.y(value) is true, the digest goes back to DefaultDigestMethod;
                // otherwise the string passes through sbx200kj.e and then
                // HashAlgorithmToDigestMethod.
                if (sbx200jo.y(value))
                    reference.DigestMethod = DefaultDigestMethod;
                else
                    reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(value));
            }
            catch (Exception)
            {
                // Any exception from the conversion, of any type, is swallowed and replaced by a
                // call to sbx200jo.b with code 1048580.
                sbx200jo.b(1048580, "Unsupported hash algorithm");
            }
        }

        public byte[] GetDigestValue()
        {
            byte[] result = reference.DigestValue;
            return result;
        }

        public void SetDigestValue(byte[] value)
        {
            // Stores CloneArray's result rather than the argument; the overload below takes count
            // bytes starting at startIndex.
            reference.DigestValue = SBUtils.__Global.CloneArray(value);
        }
        public void SetDigestValue(byte[] value, int startIndex, int count)
        {
            reference.DigestValue = SBUtils.__Global.CloneArray(value, startIndex, count);
        }

        public string GetReferenceType()
        {
            string result = reference.RefType;
            return result;
        }

        public void SetReferenceType(string value)
        {
            reference.RefType = value;
        }

        public bool GetHasURI()
        {
            bool result = reference.HasURI;
            return result;
        }

        public void SetHasURI(bool value)
        {
            reference.HasURI = value;
        }

        public byte[] GetTargetData()
        {
            byte[] result = reference.URIData;
            return result;
        }

        public void SetTargetData(byte[] value)
        {
            // TargetData maps onto the reference's URIData, and both setters follow the same
            // pattern as SetDigestValue.
            reference.URIData = SBUtils.__Global.CloneArray(value);
        }
        public void SetTargetData(byte[] value, int startIndex, int count)
        {
            reference.URIData = SBUtils.__Global.CloneArray(value, startIndex, count);
        }

        /// <summary>
        /// Returns the method of the last C14N transform in the chain, converted by sbx200ky.j, or
        /// 0 when the chain holds none.
        /// </summary>
        public int GetCanonicalizationMethod()
        {
            int index;
            int stop = 0;
            TElXMLTransform transform;
            index = reference.TransformChain.Count - 1;
            int result;
            // Backward loop: with Count 3 it visits 2, 1 and 0, and stops when index reaches the
            // lowered stop of -1. With Count 0 this test fails and the loop never runs.
            if (index >= stop)
            {
                stop--;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLC14NTransform)
                    {
                        result = sbx200ky.j((transform as TElXMLC14NTransform).CanonicalizationMethod);
                        return result;
                    }
                    index--;
                } while (index != stop);
            }
            result = 0;
            return result;
        }

        /// <summary>
        /// A value of 0 deletes every C14N transform. A non-zero value changes the last C14N
        /// transform in place (through sbx200ky.f) and returns, leaving any earlier ones alone. A
        /// new transform is appended through AddTransform only when none exists.
        /// </summary>
        public void SetCanonicalizationMethod([sbx200jl("XMLCanonicalizationMethod")] int value)
        {
            sbx200i7 self = this;
            int index;
            int stop = 0;
            TElXMLTransform transform;
            index = reference.TransformChain.Count - 1;
            // Walking backwards keeps the loop correct after Delete: removing entry i only shifts
            // entries above i, and those have already been visited.
            if (index >= stop)
            {
                stop--;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLC14NTransform)
                    {
                        if (value != 0)
                        {
                            (transform as TElXMLC14NTransform).CanonicalizationMethod = sbx200ky.f(value);
                            return;
                        }
                        reference.TransformChain.Delete(index);
                    }
                    index--;
                } while (index != stop);
            }
            // Reached with a non-zero value only when the chain held no C14N transform.
            if (value != 0)
                self.AddTransform(new TElXMLC14NTransform(sbx200ky.f(value)));
        }

        /// <summary>
        /// Returns the prefix list of the last C14N transform whatever its method, or "" when the
        /// chain has none.
        /// </summary>
        public string GetInclusiveNamespacesPrefixList()
        {
            int index;
            string result = "";
            int stop = 0;
            TElXMLTransform transform;
            index = reference.TransformChain.Count - 1;
            if (index >= stop)
            {
                stop--;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLC14NTransform)
                    {
                        result = (transform as TElXMLC14NTransform).InclusiveNamespacesPrefixList;
                        return result;
                    }
                    index--;
                } while (index != stop);
            }
            return result;
        }

        /// <summary>
        /// Looks only at the last C14N transform. If its raw method is either exclusive constant,
        /// the transform gets the list and the converted prefix. For any other method, a value for
        /// which sbx200jo.y is false leads to sbx200jo.b with code 1048580. Set
        /// ExclusiveCanonicalizationPrefix before calling this.
        /// </summary>
        public void SetInclusiveNamespacesPrefixList(string value)
        {
            sbx200i7 self = this;
            int index;
            int stop = 0;
            TElXMLC14NTransform c14n;
            TElXMLTransform transform;
            index = reference.TransformChain.Count - 1;
            if (index >= stop)
            {
                stop--;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLC14NTransform)
                    {
                        c14n = transform as TElXMLC14NTransform;
                        // True when the method equals ExclusiveCanonicalization or
                        // ExclusiveCanonicalizationWithComments.
                        if (c14n.CanonicalizationMethod != ExclusiveCanonicalization ? c14n.CanonicalizationMethod == ExclusiveCanonicalizationWithComments : true)
                        {
                            c14n.InclusiveNamespacesPrefixList = value;
                            c14n.ExclusiveCanonicalizationPrefix = sbx200ky.a(exclusiveCanonicalizationPrefix);
                        }
                        else if (!sbx200jo.y(value))
                            sbx200jo.b(1048580, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
                        // Returns after the first C14N transform found, whatever branch ran, so a
                        // second transform is never added.
                        return;
                    }
                    index--;
                } while (index != stop);
            }
            // With no C14N transform, a value for which sbx200jo.y is false creates an
            // ExclusiveCanonicalization transform, and AddTransform appends it at the end of the
            // chain.
            if (!sbx200jo.y(value))
            {
                c14n = new TElXMLC14NTransform(ExclusiveCanonicalization);
                c14n.InclusiveNamespacesPrefixList = value;
                c14n.ExclusiveCanonicalizationPrefix = sbx200ky.a(exclusiveCanonicalizationPrefix);
                self.AddTransform(c14n);
            }
        }

        public bool GetUseEnvelopedSignatureTransform()
        {
            int index;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            bool result;
            // Forward loops raise last to Count, so the do-while visits 0 to Count-1; with Count 2
            // that is 0 and then 1.
            if (index <= last)
            {
                last++;
                do
                {
                    if (reference.TransformChain[index] is TElXMLEnvelopedSignatureTransform)
                    {
                        result = true;
                        return result;
                    }
                    index++;
                } while (index != last);
            }
            result = false;
            return result;
        }

        /// <summary>
        /// With true, an existing enveloped transform is kept and the method returns; with false,
        /// every one found is deleted. A new one is added only for true when none existed, and
        /// AddTransform places it ahead of the first transform outside the XPath, Filter 2 and
        /// enveloped group.
        /// </summary>
        public void SetUseEnvelopedSignatureTransform(bool value)
        {
            sbx200i7 self = this;
            int index;
            int stop = 0;
            index = reference.TransformChain.Count - 1;
            if (index >= stop)
            {
                stop--;
                do
                {
                    if (reference.TransformChain[index] is TElXMLEnvelopedSignatureTransform)
                    {
                        if (value)
                            return;
                        reference.TransformChain.Delete(index);
                    }
                    index--;
                } while (index != stop);
            }
            if (!value)
                return;
            self.AddTransform(new TElXMLEnvelopedSignatureTransform());
        }

        public bool GetUseBase64Transform()
        {
            int index;
            int stop = 0;
            bool result;
            index = reference.TransformChain.Count - 1;
            if (index >= stop)
            {
                stop--;
                do
                {
                    if (reference.TransformChain[index] is TElXMLBase64Transform)
                    {
                        result = true;
                        return result;
                    }
                    index--;
                } while (index != stop);
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Same keep, delete or add pattern for Base64. AddTransform puts a new Base64 transform at
        /// the end, because Base64 is not in the front group.
        /// </summary>
        public void SetUseBase64Transform(bool value)
        {
            sbx200i7 self = this;
            int index;
            int stop = 0;
            index = reference.TransformChain.Count - 1;
            if (index >= stop)
            {
                stop--;
                do
                {
                    if (reference.TransformChain[index] is TElXMLBase64Transform)
                    {
                        if (value)
                            return;
                        reference.TransformChain.Delete(index);
                    }
                    index--;
                } while (index != stop);
            }
            if (!value)
                return;
            self.AddTransform(new TElXMLBase64Transform());
        }

        public bool GetUseXPathTransform()
        {
            int index;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            bool result;
            if (index <= last)
            {
                last++;
                do
                {
                    if (reference.TransformChain[index] is TElXMLXPathTransform)
                    {
                        result = true;
                        return result;
                    }
                    index++;
                } while (index != last);
            }
            result = false;
            return result;
        }

        /// <summary>
        /// The new transform takes XPathExpression. At this point no XPath transform remains, so
        /// that value comes from the xpathExpression field. Its namespace map is filled only by
        /// ResolveNamespaces.
        /// </summary>
        public void SetUseXPathTransform(bool value)
        {
            sbx200i7 self = this;
            int index;
            TElXMLXPathTransform xpath;
            int stop = 0;
            index = reference.TransformChain.Count - 1;
            if (index >= stop)
            {
                stop--;
                do
                {
                    if (reference.TransformChain[index] is TElXMLXPathTransform)
                    {
                        if (value)
                            return;
                        reference.TransformChain.Delete(index);
                    }
                    index--;
                } while (index != stop);
            }
            if (!value)
                return;
            xpath = new TElXMLXPathTransform();
            xpath.XPath = self.XPathExpression;
            self.AddTransform(xpath);
        }

        /// <summary>
        /// Returns the XPath of the first XPath transform, or xpathExpression when there is none.
        /// </summary>
        public string GetXPathExpression()
        {
            int index;
            TElXMLTransform transform;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            string result;
            if (index <= last)
            {
                last++;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLXPathTransform)
                    {
                        result = (transform as TElXMLXPathTransform).XPath;
                        return result;
                    }
                    index++;
                } while (index != last);
            }
            result = xpathExpression;
            return result;
        }

        public void SetXPathExpression(string value)
        {
            // The field is always updated, so the expression survives its transform being removed
            // and added again. Only the first XPath transform in the chain is changed.
            xpathExpression = value;
            int index;
            TElXMLTransform transform;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLXPathTransform)
                    {
                        (transform as TElXMLXPathTransform).XPath = value;
                        return;
                    }
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Rebuilds a space-separated list from the first XPath transform's namespace map, dropping
        /// entries that are empty or equal "xml". If that gives an empty string, the
        /// xpathPrefixList field is returned instead.
        /// </summary>
        public string GetXPathPrefixList()
        {
            int index;
            int position;
            int skipped;
            string result = "";
            TElXMLTransform transform;
            TElXMLNamespaceMap map;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLXPathTransform)
                    {
                        map = (transform as TElXMLXPathTransform).NamespaceMap;
                        skipped = 0;
                        int lastPosition = map.Count - 1;
                        position = 0;
                        if (position <= lastPosition)
                        {
                            lastPosition++;
                            do
                            {
                                if (!SBStrUtils.__Global.StringIsEmpty(map[position]) ? map[position] == "xml" : true)
                                    skipped += 1;
                                else
                                {
                                    // A space goes before every kept entry except the first. For
                                    // entries "xml", "a", "b": position 0 is skipped (skipped
                                    // becomes 1), position 1 adds "a" because 1 > 1 fails, and
                                    // position 2 adds " b", giving "a b".
                                    if (position > skipped)
                                        result += " ";
                                    result += map[position];
                                }
                                position++;
                            } while (position != lastPosition);
                        }
                        // Only the first XPath transform is read.
                        break;
                    }
                    index++;
                } while (index != last);
            }
            int length;
            string text = result;
            if (result != null)
                length = text.Length;
            else
                length = 0;
            if (length == 0)
                result = xpathPrefixList;
            return result;
        }

        /// <summary>
        /// Only stores the list. ResolveNamespaces must run afterwards for XPath transforms to use
        /// it, and until then the getter may still report the prefixes of the old map.
        /// </summary>
        public void SetXPathPrefixList(string value)
        {
            xpathPrefixList = value;
        }

        public bool GetUseXPathFilter2Transform()
        {
            int index;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            bool result;
            if (index <= last)
            {
                last++;
                do
                {
                    if (reference.TransformChain[index] is TElXMLXPathFilter2Transform)
                    {
                        result = true;
                        return result;
                    }
                    index++;
                } while (index != last);
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Same keep, delete or add pattern for Filter 2. The transform's items come from the three
        /// stored lists only when ResolveNamespaces runs.
        /// </summary>
        public void SetUseXPathFilter2Transform(bool value)
        {
            sbx200i7 self = this;
            int index;
            int stop = 0;
            index = reference.TransformChain.Count - 1;
            if (index >= stop)
            {
                stop--;
                do
                {
                    if (reference.TransformChain[index] is TElXMLXPathFilter2Transform)
                    {
                        if (value)
                            return;
                        reference.TransformChain.Delete(index);
                    }
                    index--;
                } while (index != stop);
            }
            if (!value)
                return;
            self.AddTransform(new TElXMLXPathFilter2Transform());
        }

        /// <summary>
        /// Joins the XPath of every item with commas. Unlike the prefix-list getter, it keeps
        /// scanning after the first Filter 2 transform. An empty result falls back to
        /// xpathFilter2Expressions.
        /// </summary>
        public string GetXPathFilter2Expressions()
        {
            int index;
            int itemIndex;
            string result = "";
            TElXMLTransform transform;
            TElXMLXPathFilter2Transform filter2;
            TElXMLXPathFilterItem item;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLXPathFilter2Transform)
                    {
                        filter2 = transform as TElXMLXPathFilter2Transform;
                        int lastItem = filter2.Count - 1;
                        itemIndex = 0;
                        if (itemIndex <= lastItem)
                        {
                            lastItem++;
                            do
                            {
                                item = filter2[itemIndex];
                                if (itemIndex > 0)
                                    result += ",";
                                result += item.XPath;
                                itemIndex++;
                            } while (itemIndex != lastItem);
                        }
                    }
                    index++;
                } while (index != last);
            }
            if (SBStrUtils.__Global.StringIsEmpty(result))
                result = xpathFilter2Expressions;
            return result;
        }

        /// <summary>
        /// Like the other two Filter 2 setters, this only stores text; FillXPathFilter2, run from
        /// ResolveNamespaces, turns the three lists into items.
        /// </summary>
        public void SetXPathFilter2Expressions(string value)
        {
            xpathFilter2Expressions = value;
        }

        public string GetXPathFilter2Filters()
        {
            int index;
            int itemIndex;
            string result = "";
            TElXMLTransform transform;
            TElXMLXPathFilter2Transform filter2;
            TElXMLXPathFilterItem item;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLXPathFilter2Transform)
                    {
                        filter2 = transform as TElXMLXPathFilter2Transform;
                        int lastItem = filter2.Count - 1;
                        itemIndex = 0;
                        if (itemIndex <= lastItem)
                        {
                            lastItem++;
                            do
                            {
                                item = filter2[itemIndex];
                                if (itemIndex > 0)
                                    result += ",";
                                // An item whose filter is neither 1 nor 2 is reported as union.
                                if (item.Filter == FilterIntersect)
                                    result += "intersect";
                                else if (item.Filter == FilterSubtract)
                                    result += "subtract";
                                else
                                    result += "union";
                                itemIndex++;
                            } while (itemIndex != lastItem);
                        }
                    }
                    index++;
                } while (index != last);
            }
            if (SBStrUtils.__Global.StringIsEmpty(result))
                result = xpathFilter2Filters;
            return result;
        }

        public void SetXPathFilter2Filters(string value)
        {
            xpathFilter2Filters = value;
        }

        /// <summary>
        /// Makes one group per item of the first Filter 2 transform. Groups are split by commas and
        /// prefixes inside a group by spaces, and empty and "xml" entries are dropped. An item with
        /// an empty map still keeps its comma slot, so maps [a, b], [] and [c] give "a b,,c".
        /// </summary>
        public string GetXPathFilter2PrefixList()
        {
            int index;
            int itemIndex;
            int position;
            int skipped;
            string result = "";
            TElXMLTransform transform;
            TElXMLXPathFilter2Transform filter2;
            TElXMLXPathFilterItem item;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLXPathFilter2Transform)
                    {
                        filter2 = transform as TElXMLXPathFilter2Transform;
                        int lastItem = filter2.Count - 1;
                        itemIndex = 0;
                        if (itemIndex <= lastItem)
                        {
                            lastItem++;
                            do
                            {
                                if (itemIndex > 0)
                                    result += ",";
                                item = filter2[itemIndex];
                                skipped = 0;
                                int lastPosition = item.NamespaceMap.Count - 1;
                                position = 0;
                                if (position <= lastPosition)
                                {
                                    lastPosition++;
                                    do
                                    {
                                        if (!SBStrUtils.__Global.StringIsEmpty(item.NamespaceMap[position]) ? item.NamespaceMap[position] == "xml" : true)
                                            skipped += 1;
                                        else
                                        {
                                            if (position > skipped)
                                                result += " ";
                                            result += item.NamespaceMap[position];
                                        }
                                        position++;
                                    } while (position != lastPosition);
                                }
                                itemIndex++;
                            } while (itemIndex != lastItem);
                        }
                        break;
                    }
                    index++;
                } while (index != last);
            }
            if (SBStrUtils.__Global.StringIsEmpty(result))
                result = xpathFilter2PrefixList;
            return result;
        }

        public void SetXPathFilter2PrefixList(string value)
        {
            xpathFilter2PrefixList = value;
        }

        /// <summary>
        /// TargetXMLElement, CustomElementId and AutoGenerateElementId are plain field accessors;
        /// nothing else in this class reads these fields except j.
        /// </summary>
        public string GetTargetXMLElement()
        {
            string result = targetXMLElement;
            return result;
        }

        public void SetTargetXMLElement(string value)
        {
            targetXMLElement = value;
        }

        public string GetCustomElementId()
        {
            string result = customElementId;
            return result;
        }

        public void SetCustomElementId(string value)
        {
            customElementId = value;
        }

        public bool GetAutoGenerateElementId()
        {
            bool result = autoGenerateElementId;
            return result;
        }

        public void SetAutoGenerateElementId(bool value)
        {
            autoGenerateElementId = value;
        }

        /// <summary>
        /// XPath, XPath Filter 2 and enveloped-signature transforms are inserted before the first
        /// transform of any other kind, and all other transforms are appended. The group therefore
        /// stays at the front in the order added. With [Enveloped, C14N], adding XPath gives
        /// [Enveloped, XPath, C14N], while adding Base64 gives [Enveloped, C14N, Base64].
        /// </summary>
        public void AddTransform(TElXMLTransform transform)
        {
            int index;
            int last;
            TElXMLTransform current;
            // True only when transform is none of the three group kinds.
            if (!(transform is TElXMLXPathFilter2Transform) && !(transform is TElXMLXPathTransform) ? !(transform is TElXMLEnvelopedSignatureTransform) : false)
                reference.TransformChain.Add(transform);
            else
            {
                last = reference.TransformChain.Count - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        current = reference.TransformChain[index];
                        if (!(current is TElXMLXPathFilter2Transform) && !(current is TElXMLXPathTransform) ? !(current is TElXMLEnvelopedSignatureTransform) : false)
                        {
                            reference.TransformChain.Insert(index, transform);
                            return;
                        }
                        index++;
                    } while (index != last);
                }
                // Reached when every existing transform belongs to the group, which includes an
                // empty chain.
                reference.TransformChain.Add(transform);
            }
        }

        /// <summary>
        /// Pushes the stored strings into the chain. Each XPath transform's namespace map is
        /// rebuilt from xpathPrefixList, and each Filter 2 transform's items are rebuilt from the
        /// three Filter 2 fields, with prefixes looked up in document. Contents set directly on
        /// those transforms through NativeReference are replaced, so call this after changing the
        /// lists.
        /// </summary>
        public void ResolveNamespaces(sbx200ge document)
        {
            int index;
            NamespaceContext context;
            TElXMLTransform transform;
            NamespaceContext empty;
            // The context carries the document and this instance into the static helpers;
            // FillXPathFilter2 reads the Filter 2 fields through Owner.
            empty = default(NamespaceContext);
            context = empty;
            context.Source = document;
            context.Owner = this;
            int last = reference.TransformChain.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    transform = reference.TransformChain[index];
                    if (transform is TElXMLXPathTransform)
                        FillNamespaceMap(ref context, (transform as TElXMLXPathTransform).NamespaceMap, xpathPrefixList);
                    else if (transform is TElXMLXPathFilter2Transform)
                        FillXPathFilter2(ref context, transform as TElXMLXPathFilter2Transform);
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// The reference starts with DefaultDigestMethod and the exclusive prefix with "ec"; every
        /// other string field starts as "" rather than null.
        /// </summary>
        public sbx200i7()
        {
            reference = new TElXMLReference();
            reference.DigestMethod = DefaultDigestMethod;
            xpathExpression = "";
            xpathPrefixList = "";
            xpathFilter2Expressions = "";
            xpathFilter2Filters = "";
            xpathFilter2PrefixList = "";
            exclusiveCanonicalizationPrefix = "ec";
            targetXMLElement = "";
            customElementId = "";
            autoGenerateElementId = false;
        }

        /// <summary>
        /// Same state as the parameterless constructor, plus the given ID.
        /// </summary>
        [sbx200jg("", true)]
        public sbx200i7(string id) : base()
        {
            reference = new TElXMLReference();
            reference.ID = id;
            reference.DigestMethod = DefaultDigestMethod;
            xpathExpression = "";
            xpathPrefixList = "";
            xpathFilter2Expressions = "";
            xpathFilter2Filters = "";
            xpathFilter2PrefixList = "";
            exclusiveCanonicalizationPrefix = "ec";
            targetXMLElement = "";
            customElementId = "";
            autoGenerateElementId = false;
        }

        /// <summary>
        /// Runs the id constructor, then sets the URI on the reference it created.
        /// </summary>
        [sbx200jg("", true)]
        public sbx200i7(string id, string uri) : this(id)
        {
            reference.URI = uri;
        }

        public override void cj()
        {
            object old = reference;
            sbx200jo.a(ref old);
            reference = (TElXMLReference)old;
            base.cj();
        }

        /// <summary>
        /// Each property below forwards to its Get or Set method, so the chain-scanning rules above
        /// apply to every property access.
        /// </summary>
        public string ID
        {
            get
            {
                sbx200i7 self = this;
                return self.GetID();
            }
            set
            {
                sbx200i7 self = this;
                self.SetID(value);
            }
        }

        public string URI
        {
            get
            {
                sbx200i7 self = this;
                return self.GetURI();
            }
            set
            {
                sbx200i7 self = this;
                self.SetURI(value);
            }
        }

        public string HashAlgorithm
        {
            get
            {
                sbx200i7 self = this;
                return self.GetHashAlgorithm();
            }
            set
            {
                sbx200i7 self = this;
                self.SetHashAlgorithm(value);
            }
        }

        public byte[] DigestValue
        {
            get
            {
                sbx200i7 self = this;
                return self.GetDigestValue();
            }
            set
            {
                sbx200i7 self = this;
                self.SetDigestValue(value);
            }
        }

        public string ReferenceType
        {
            get
            {
                sbx200i7 self = this;
                return self.GetReferenceType();
            }
            set
            {
                sbx200i7 self = this;
                self.SetReferenceType(value);
            }
        }

        public bool HasURI
        {
            get
            {
                sbx200i7 self = this;
                return self.GetHasURI();
            }
            set
            {
                sbx200i7 self = this;
                self.SetHasURI(value);
            }
        }

        public byte[] TargetData
        {
            get
            {
                sbx200i7 self = this;
                return self.GetTargetData();
            }
            set
            {
                sbx200i7 self = this;
                self.SetTargetData(value);
            }
        }

        public bool UseEnvelopedSignatureTransform
        {
            get
            {
                sbx200i7 self = this;
                return self.GetUseEnvelopedSignatureTransform();
            }
            set
            {
                sbx200i7 self = this;
                self.SetUseEnvelopedSignatureTransform(value);
            }
        }

        public bool UseBase64Transform
        {
            get
            {
                sbx200i7 self = this;
                return self.GetUseBase64Transform();
            }
            set
            {
                sbx200i7 self = this;
                self.SetUseBase64Transform(value);
            }
        }

        public bool UseXPathTransform
        {
            get
            {
                sbx200i7 self = this;
                return self.GetUseXPathTransform();
            }
            set
            {
                sbx200i7 self = this;
                self.SetUseXPathTransform(value);
            }
        }

        public string XPathExpression
        {
            get
            {
                sbx200i7 self = this;
                return self.GetXPathExpression();
            }
            set
            {
                sbx200i7 self = this;
                self.SetXPathExpression(value);
            }
        }

        public string XPathPrefixList
        {
            get
            {
                sbx200i7 self = this;
                return self.GetXPathPrefixList();
            }
            set
            {
                sbx200i7 self = this;
                self.SetXPathPrefixList(value);
            }
        }

        public bool UseXPathFilter2Transform
        {
            get
            {
                sbx200i7 self = this;
                return self.GetUseXPathFilter2Transform();
            }
            set
            {
                sbx200i7 self = this;
                self.SetUseXPathFilter2Transform(value);
            }
        }

        public string XPathFilter2Expressions
        {
            get
            {
                sbx200i7 self = this;
                return self.GetXPathFilter2Expressions();
            }
            set
            {
                sbx200i7 self = this;
                self.SetXPathFilter2Expressions(value);
            }
        }

        public string XPathFilter2Filters
        {
            get
            {
                sbx200i7 self = this;
                return self.GetXPathFilter2Filters();
            }
            set
            {
                sbx200i7 self = this;
                self.SetXPathFilter2Filters(value);
            }
        }

        public string XPathFilter2PrefixList
        {
            get
            {
                sbx200i7 self = this;
                return self.GetXPathFilter2PrefixList();
            }
            set
            {
                sbx200i7 self = this;
                self.SetXPathFilter2PrefixList(value);
            }
        }

        [sbx200jl("XMLCanonicalizationMethod")]
        public int CanonicalizationMethod
        {
            get
            {
                sbx200i7 self = this;
                return self.GetCanonicalizationMethod();
            }
            set
            {
                sbx200i7 self = this;
                self.SetCanonicalizationMethod(value);
            }
        }

        public string InclusiveNamespacesPrefixList
        {
            get
            {
                sbx200i7 self = this;
                return self.GetInclusiveNamespacesPrefixList();
            }
            set
            {
                sbx200i7 self = this;
                self.SetInclusiveNamespacesPrefixList(value);
            }
        }

        /// <summary>
        /// Reads and writes the field directly; the value reaches C14N transforms only through
        /// SetInclusiveNamespacesPrefixList.
        /// </summary>
        public string ExclusiveCanonicalizationPrefix
        {
            get
            {
                return exclusiveCanonicalizationPrefix;
            }
            set
            {
                exclusiveCanonicalizationPrefix = value;
            }
        }

        public string TargetXMLElement
        {
            get
            {
                sbx200i7 self = this;
                return self.GetTargetXMLElement();
            }
            set
            {
                sbx200i7 self = this;
                self.SetTargetXMLElement(value);
            }
        }

        public string CustomElementId
        {
            get
            {
                sbx200i7 self = this;
                return self.GetCustomElementId();
            }
            set
            {
                sbx200i7 self = this;
                self.SetCustomElementId(value);
            }
        }

        public bool AutoGenerateElementId
        {
            get
            {
                sbx200i7 self = this;
                return self.GetAutoGenerateElementId();
            }
            set
            {
                sbx200i7 self = this;
                self.SetAutoGenerateElementId(value);
            }
        }

        /// <summary>
        /// Returns the held reference itself, so changes made through it, such as to its
        /// TransformChain, are seen by every accessor of this object.
        /// </summary>
        [sbx200je(false)]
        public TElXMLReference NativeReference
        {
            get
            {
                return reference;
            }
        }

        // Auxiliary Definitions 
        private static void FillNamespaceMap(ref NamespaceContext context, TElXMLNamespaceMap map, string prefixList)
        {
            // Empties the map first, so a prefix list that splits into nothing leaves it cleared.
            map.Clear();
            string[] prefixes = SBStrUtils.__Global.StringSplit(prefixList, ' ', true);
            int count;
            if (prefixes != null)
                count = prefixes.Length;
            else
                count = 0;
            if (count == 0)
                return;
            // Each trimmed prefix is looked up in the map that sbx200ky.a returns for
            // context.Source. A prefix is skipped when sbx200jo.y is true for it, and is not added
            // when sbx200jo.y is true for its URI.
            TElXMLNamespaceMap documentMap = sbx200ky.a(context.Source);
            try
            {
                string prefix;
                string uri;
                for (int i = 0; i < prefixes.Length; i++)
                {
                    prefix = SBStrUtils.__Global.StringTrim(prefixes[i]);
                    if (sbx200jo.y(prefix))
                        continue;
                    uri = documentMap.FindNamespace(prefix);
                    if (!sbx200jo.y(uri))
                        map.AddNamespace(prefix, uri);
                }
            }
            finally
            {
                // The finally block passes documentMap to sbx200jo.a even when a lookup throws.
                object old = documentMap;
                sbx200jo.a(ref old);
                documentMap = (TElXMLNamespaceMap)old;
            }
        }

        /// <summary>
        /// Clears the items and rebuilds them from the owner's comma lists. Expressions and filter
        /// words are paired by index, and only as many pairs as the shorter list holds are used.
        /// </summary>
        private static void FillXPathFilter2(ref NamespaceContext context, TElXMLXPathFilter2Transform filter2)
        {
            filter2.Clear();
            string[] filters = SBStrUtils.__Global.StringSplit(context.Owner.xpathFilter2Filters, ',', false);
            string[] expressions = SBStrUtils.__Global.StringSplit(context.Owner.xpathFilter2Expressions, ',', false);
            string[] prefixLists = SBStrUtils.__Global.StringSplit(context.Owner.xpathFilter2PrefixList, ',', false);
            int prefixListCount;
            if (prefixLists != null)
                prefixListCount = prefixLists.Length;
            else
                prefixListCount = 0;
            int count;
            if (expressions != null)
                count = expressions.Length;
            else
                count = 0;
            int filterCount;
            if (filters != null)
                filterCount = filters.Length;
            else
                filterCount = 0;
            // Expressions "a,b,c" with filters "union,subtract" give a count of 2, so "c" is never
            // added.
            if (count > filterCount)
                count = filterCount;
            TElXMLXPathFilterItem item;
            string text;
            int index = 0;
            int last = count - 1;
            if (index <= last)
            {
                last++;
                do
                {
                    text = SBStrUtils.__Global.StringTrim(expressions[index]);
                    // An empty expression makes no item but still uses up its index, keeping
                    // prefix lists aligned. Expressions "a,,b" with prefix lists "p,q,r" give a
                    // with p and b with r.
                    if (!SBStrUtils.__Global.StringIsEmpty(text))
                    {
                        item = new TElXMLXPathFilterItem();
                        filter2.Add(item);
                        item.XPath = text;
                        text = SBStrUtils.__Global.StringTrim(filters[index]);
                        // A filter word that matches none of the three leaves item.Filter
                        // unchanged.
                        if (SBStrUtils.__Global.StringEquals(text, "intersect", true))
                            item.Filter = FilterIntersect;
                        else if (SBStrUtils.__Global.StringEquals(text, "subtract", true))
                            item.Filter = FilterSubtract;
                        else if (SBStrUtils.__Global.StringEquals(text, "union", true))
                            item.Filter = FilterUnion;
                        if (index < prefixListCount)
                            FillNamespaceMap(ref context, item.NamespaceMap, prefixLists[index]);
                    }
                    index++;
                } while (index != last);
            }
            // Used when no item was built, for example when count is 0. The whole trimmed
            // expression string, commas included, becomes one item with the first prefix list and
            // no filter word applied.
            if (filter2.Count == 0)
            {
                text = SBStrUtils.__Global.StringTrim(context.Owner.xpathFilter2Expressions);
                if (!SBStrUtils.__Global.StringIsEmpty(text))
                {
                    item = new TElXMLXPathFilterItem();
                    filter2.Add(item);
                    item.XPath = text;
                    if (prefixListCount > 0)
                        FillNamespaceMap(ref context, item.NamespaceMap, prefixLists[0]);
                }
            }
        }

        /// <summary>
        /// Pairs the document searched for namespaces with the instance whose Filter 2 fields are
        /// read.
        /// </summary>
        private struct NamespaceContext
        {
            public sbx200ge Source;
            public sbx200i7 Owner;
        }
    }

}
