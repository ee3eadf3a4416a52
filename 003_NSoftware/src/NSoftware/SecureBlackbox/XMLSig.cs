/*
 * Keeps four indexed lists of string-valued settings for XML signature objects: object bodies,
 * SignatureProperties blocks, single SignatureProperty entries and Manifests. FillObjects turns
 * these lists into TElXMLObject instances. SetConfig and GetConfig read and write entries by name,
 * where a name can carry an index. The indexed setters grow a list by one entry at a time through
 * the Ensure helpers, and the count settings shrink a list from its end. SignatureProperties and
 * Manifest entries take stamps from one shared creation counter, and FillObjects uses those stamps
 * to add them to each object's DataList in creation order. Creating any nested entry also creates
 * object 0 when the object list is empty.
 */
using SBXMLSig;
using SBXMLSec;
using SBXMLCore;
using System;
using System.Collections;
using nsoftware.SecureBlackbox;

using System.IO;
#region Type-declarations

/// <summary>
/// Integer codes for the key encryption type, tagged with sbx200jk under the name
/// XMLKeyEncryptionType; the two values are 0 and 1.
/// </summary>
[sbx200jk("XMLKeyEncryptionType")]
public class XMLKeyEncryptionTypes
{
	public const int ktRSA15 = 0;
	public const int ktRSAOAEP = 1;

}
/// <summary>
/// Integer codes for how the key is carried, tagged with sbx200jk under the name
/// XMLKeyTransportMethod.
/// </summary>
[sbx200jk("XMLKeyTransportMethod")]
public class XMLKeyTransportMethods
{
	public const int mkKeyInfo = 0;
	public const int mkKeyValue = 1;

}

/// <summary>
/// Six consecutive validity codes from 0 to 5, tagged with sbx200jk under the name
/// XMLSignatureValidity; code that compares against them depends on these exact numbers.
/// </summary>
[sbx200jk("XMLSignatureValidity")]
public class XMLSignatureValidities
{
	public const int svIncomplete = 0;
	public const int svOK = 1;
	public const int svSignatureUnchecked = 2;
	public const int svSignatureCorrupted = 3;
	public const int svSignatureInvalid = 4;
	public const int svInvalid = 5;

}
#endregion
#region Source

	/// <summary>
	/// Holds the object, SignatureProperties, SignatureProperty and Manifest entries as four
	/// parallel lists, and links them by integer indices rather than by references. A
	/// SignatureProperties or Manifest entry names its object by ObjectIndex, and a
	/// SignatureProperty entry names its SignatureProperties entry by PropertiesIndex. Removing
	/// entries does not renumber these links.
	/// </summary>
	public class XMLSigObjectConfig : sbx200s
	{
		/// <summary>
		/// Every out-of-bound and invalid-value report in this class passes this one code.
		/// </summary>
		private const int ConfigErrorCode = 1048580;

		/// <summary>
		/// Each slot holds an XMLObjectEntry, and an entry's position is the ObjectIndex that
		/// nested entries refer to.
		/// </summary>
		private SBLists.ArrayList objects;
		private SBLists.ArrayList signaturePropertiesList;
		/// <summary>
		/// Each slot holds an XMLSignaturePropertyEntry, attached to a SignatureProperties entry
		/// through PropertiesIndex.
		/// </summary>
		private SBLists.ArrayList properties;
		private SBLists.ArrayList manifests;
		/// <summary>
		/// Next Order stamp for a new SignatureProperties or Manifest entry; the two lists share
		/// it, so no two entries across both lists get the same stamp. FillObjects loops from 0 up
		/// to this value.
		/// </summary>
		private int orderCounter;

		/// <summary>
		/// Read access requires 0 &lt;= index &lt; Count; the four Check helpers apply the same
		/// rule, each to its own list.
		/// </summary>
		private void CheckObjectIndex(int index)
		{
			if ((index < 0) || (index >= objects.Count))
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
		}

		private void CheckSignaturePropertiesIndex(int index)
		{
			if ((index < 0) || (index >= signaturePropertiesList.Count))
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
		}

		private void CheckPropertyIndex(int index)
		{
			if ((index < 0) || (index >= properties.Count))
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
		}

		private void CheckManifestIndex(int index)
		{
			if ((index < 0) || (index >= manifests.Count))
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
		}

		/// <summary>
		/// Walks the list and passes each entry to sbx200jo.a, then empties the list; nested lists
		/// that point at these objects by index are left as they are.
		/// </summary>
		private void ClearObjects()
		{
			XMLObjectEntry entry;
			int i;
			Object freed;
			i = 0;
			while (i < objects.Count)
			{
				entry = objects[i] as XMLObjectEntry;
				// The slot is set to null before the entry goes to sbx200jo.a, so the list never
				// holds a reference to an entry that has already been handed off.
				objects[i] = null;
				freed = entry;
				sbx200jo.a(ref freed);
				entry = (XMLObjectEntry)freed;
				i++;
			}
			objects.Clear();
		}

		private void ClearSignatureProperties()
		{
			XMLSignaturePropertiesEntry entry;
			int i;
			Object freed;
			i = 0;
			while (i < signaturePropertiesList.Count)
			{
				entry = signaturePropertiesList[i] as XMLSignaturePropertiesEntry;
				signaturePropertiesList[i] = null;
				freed = entry;
				sbx200jo.a(ref freed);
				entry = (XMLSignaturePropertiesEntry)freed;
				i++;
			}
			signaturePropertiesList.Clear();
		}

		private void ClearProperties()
		{
			XMLSignaturePropertyEntry entry;
			int i;
			Object freed;
			i = 0;
			while (i < properties.Count)
			{
				entry = properties[i] as XMLSignaturePropertyEntry;
				properties[i] = null;
				freed = entry;
				sbx200jo.a(ref freed);
				entry = (XMLSignaturePropertyEntry)freed;
				i++;
			}
			properties.Clear();
		}

		private void ClearManifests()
		{
			XMLManifestEntry entry;
			int i;
			Object freed;
			i = 0;
			while (i < manifests.Count)
			{
				entry = manifests[i] as XMLManifestEntry;
				manifests[i] = null;
				freed = entry;
				sbx200jo.a(ref freed);
				entry = (XMLManifestEntry)freed;
				i++;
			}
			manifests.Clear();
		}

		/// <summary>
		/// Write access accepts 0 &lt;= index &lt;= Count. An index equal to Count appends exactly
		/// one new entry, and a smaller index reuses the existing entry. For example, with 2
		/// objects, index 2 makes a third object and index 1 edits the second; an index of 3 goes
		/// to sbx200jo.b.
		/// </summary>
		private void EnsureObject(int index)
		{
			if ((index < 0) || (index > objects.Count))
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
			if (index >= objects.Count)
			{
				objects.Add(new XMLObjectEntry());
			}
		}

		/// <summary>
		/// Same index rule as EnsureObject. A new entry also gets the next shared Order stamp,
		/// which fixes where it appears among Manifests in FillObjects. Its ObjectIndex starts at
		/// the int default of 0.
		/// </summary>
		private void EnsureSignatureProperties(int index)
		{
			XMLSigObjectConfig self = this;
			if ((index < 0) || (index > signaturePropertiesList.Count))
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
			if (index >= signaturePropertiesList.Count)
			{
				// This creates object 0 only when the object list is empty, so a new entry's
				// default ObjectIndex of 0 has an object to point at.
				self.EnsureObject(0);
				signaturePropertiesList.Add(new XMLSignaturePropertiesEntry());
				(signaturePropertiesList[signaturePropertiesList.Count - 1] as XMLSignaturePropertiesEntry).Order = orderCounter;
				orderCounter++;
			}
		}

		/// <summary>
		/// A new property entry gets PropertiesIndex 0 by default. The helper therefore makes sure
		/// object 0 and SignatureProperties 0 exist before appending it.
		/// </summary>
		private void EnsureProperty(int index)
		{
			XMLSigObjectConfig self = this;
			if ((index < 0) || (index > properties.Count))
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
			if (index >= properties.Count)
			{
				self.EnsureObject(0);
				self.EnsureSignatureProperties(0);
				properties.Add(new XMLSignaturePropertyEntry());
			}
		}

		/// <summary>
		/// Mirrors EnsureSignatureProperties. The new Manifest takes the next Order stamp from the
		/// counter shared with SignatureProperties, and it defaults to object 0.
		/// </summary>
		private void EnsureManifest(int index)
		{
			XMLSigObjectConfig self = this;
			if ((index < 0) || (index > manifests.Count))
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
			if (index >= manifests.Count)
			{
				self.EnsureObject(0);
				manifests.Add(new XMLManifestEntry());
				(manifests[manifests.Count - 1] as XMLManifestEntry).Order = orderCounter;
				orderCounter++;
			}
		}

		/// <summary>
		/// Removes only the final entry of the list. Entries in other lists that still hold its
		/// index keep that number.
		/// </summary>
		private void RemoveLastObject()
		{
			int last;
			Object freed;
			if (objects.Count == 0)
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
			XMLObjectEntry entry;
			// This step runs after the empty-list check, because with Count 0 the value of last
			// would be -1.
			last = objects.Count - 1;
			entry = objects[last] as XMLObjectEntry;
			objects.RemoveAt(last);
			freed = entry;
			sbx200jo.a(ref freed);
			entry = (XMLObjectEntry)freed;
		}

		private void RemoveLastSignatureProperties()
		{
			int last;
			Object freed;
			if (signaturePropertiesList.Count == 0)
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
			XMLSignaturePropertiesEntry entry;
			last = signaturePropertiesList.Count - 1;
			entry = signaturePropertiesList[last] as XMLSignaturePropertiesEntry;
			signaturePropertiesList.RemoveAt(last);
			freed = entry;
			sbx200jo.a(ref freed);
			entry = (XMLSignaturePropertiesEntry)freed;
		}

		private void RemoveLastProperty()
		{
			int last;
			Object freed;
			if (properties.Count == 0)
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
			XMLSignaturePropertyEntry entry;
			last = properties.Count - 1;
			entry = properties[last] as XMLSignaturePropertyEntry;
			properties.RemoveAt(last);
			freed = entry;
			sbx200jo.a(ref freed);
			entry = (XMLSignaturePropertyEntry)freed;
		}

		private void RemoveLastManifest()
		{
			int last;
			Object freed;
			if (manifests.Count == 0)
			{
				sbx200jo.b(ConfigErrorCode, "Property index out of bound");
			}
			XMLManifestEntry entry;
			last = manifests.Count - 1;
			entry = manifests[last] as XMLManifestEntry;
			manifests.RemoveAt(last);
			freed = entry;
			sbx200jo.a(ref freed);
			entry = (XMLManifestEntry)freed;
		}

		/// <summary>
		/// Starts with four empty lists and an Order counter of 0, so the first SignatureProperties
		/// or Manifest entry created gets Order 0.
		/// </summary>
		public XMLSigObjectConfig()
		{
			objects = new SBLists.ArrayList();
			signaturePropertiesList = new SBLists.ArrayList();
			properties = new SBLists.ArrayList();
			manifests = new SBLists.ArrayList();
			orderCounter = 0;

		}

		/// <summary>
		/// Teardown order matters: the entries are cleared first, then each list object is passed
		/// to sbx200jo.a and the result is stored back in its field, and base.cj runs last.
		/// </summary>
		public override void cj()
		{
			XMLSigObjectConfig self = this;
			self.ClearObjects();
			self.ClearSignatureProperties();
			self.ClearProperties();
			self.ClearManifests();
			// A plain Object local carries each list through the by-ref call, and the value is
			// then cast back into the typed field.
			Object list;
			list = objects;
			sbx200jo.a(ref list);
			objects = (SBLists.ArrayList)list;
			list = signaturePropertiesList;
			sbx200jo.a(ref list);
			signaturePropertiesList = (SBLists.ArrayList)list;
			list = properties;
			sbx200jo.a(ref list);
			properties = (SBLists.ArrayList)list;
			list = manifests;
			sbx200jo.a(ref list);
			manifests = (SBLists.ArrayList)list;
			base.cj();
		}

		/// <summary>
		/// Returns a string for a property name. The name may carry an index; without one, index 0
		/// is used. Per-entry fields need an index that points at an existing entry. The four count
		/// names return the current list size as text and ignore the index.
		/// </summary>
		public string GetConfig(string name)
		{
			XMLSigObjectConfig self = this;
			string propName;
			int index;
			string result = default(string);
			try
			{
				// When sbx200jo.q accepts the name, sbx200jo.s supplies the property part and
				// sbx200jo.r supplies the index. Otherwise the whole name is used with index 0, so
				// "ObjectID" reads the first object.
				if (sbx200jo.q(name))
				{
					propName = sbx200jo.s(name);
					index = sbx200jo.r(name);
				}
				else
				{
					propName = name;
					index = 0;
				}
				if (SBStrUtils.__Global.StringEquals(propName, "ObjectXML", true))
				{
					self.CheckObjectIndex(index);
					result = (objects[index] as XMLObjectEntry).XML;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectID", true))
				{
					self.CheckObjectIndex(index);
					result = (objects[index] as XMLObjectEntry).ID;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectEncoding", true))
				{
					self.CheckObjectIndex(index);
					result = (objects[index] as XMLObjectEntry).Encoding;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectMimeType", true))
				{
					self.CheckObjectIndex(index);
					result = (objects[index] as XMLObjectEntry).MimeType;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectCount", true))
				{
					// The count is formatted through sbx200jo.a; no entry is touched, so this
					// works on an empty list.
					result = sbx200jo.a(objects.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertiesXML", true))
				{
					self.CheckSignaturePropertiesIndex(index);
					result = (signaturePropertiesList[index] as XMLSignaturePropertiesEntry).XML;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertiesID", true))
				{
					self.CheckSignaturePropertiesIndex(index);
					result = (signaturePropertiesList[index] as XMLSignaturePropertiesEntry).ID;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertiesObjectIndex", true))
				{
					self.CheckSignaturePropertiesIndex(index);
					result = sbx200jo.a((signaturePropertiesList[index] as XMLSignaturePropertiesEntry).ObjectIndex);
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertiesCount", true))
				{
					result = sbx200jo.a(signaturePropertiesList.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyXML", true))
				{
					self.CheckPropertyIndex(index);
					result = (properties[index] as XMLSignaturePropertyEntry).XML;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyID", true))
				{
					self.CheckPropertyIndex(index);
					result = (properties[index] as XMLSignaturePropertyEntry).ID;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyTarget", true))
				{
					self.CheckPropertyIndex(index);
					result = (properties[index] as XMLSignaturePropertyEntry).Target;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyPropertiesIndex", true))
				{
					self.CheckPropertyIndex(index);
					result = sbx200jo.a((properties[index] as XMLSignaturePropertyEntry).PropertiesIndex);
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyCount", true))
				{
					result = sbx200jo.a(properties.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ManifestXML", true))
				{
					self.CheckManifestIndex(index);
					result = (manifests[index] as XMLManifestEntry).XML;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ManifestID", true))
				{
					self.CheckManifestIndex(index);
					result = (manifests[index] as XMLManifestEntry).ID;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ManifestObjectIndex", true))
				{
					self.CheckManifestIndex(index);
					result = sbx200jo.a((manifests[index] as XMLManifestEntry).ObjectIndex);
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ManifestCount", true))
				{
					result = sbx200jo.a(manifests.Count);
				}
				else
				{
					// Any name not matched above is passed to sbx200jo.x together with the
					// original, unsplit name.
					sbx200jo.x("Unknown config property name: " + name);
				}
			}
			catch (sbx200n)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				// sbx200n exceptions are rethrown unchanged. Every other exception, such as a
				// failed cast, goes to sbx200ki.a with ConfigErrorCode and the text "Invalid
				// value".
				sbx200ki.a(ex, ConfigErrorCode, "Invalid value");
			}
			return result;
		}

		/// <summary>
		/// Writes a property by the same name and index scheme as GetConfig. Field setters create
		/// the entry when the index equals the current count. Count setters only shrink their list,
		/// and a count of zero also clears dependent lists.
		/// </summary>
		public void SetConfig(string name, string value)
		{
			XMLSigObjectConfig self = this;
			try
			{
				string propName;
				int index;
				if (sbx200jo.q(name))
				{
					propName = sbx200jo.s(name);
					index = sbx200jo.r(name);
				}
				else
				{
					propName = name;
					index = 0;
				}
				if (SBStrUtils.__Global.StringEquals(propName, "ObjectXML", true))
				{
					self.EnsureObject(index);
					(objects[index] as XMLObjectEntry).XML = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectID", true))
				{
					self.EnsureObject(index);
					(objects[index] as XMLObjectEntry).ID = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectEncoding", true))
				{
					self.EnsureObject(index);
					(objects[index] as XMLObjectEntry).Encoding = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectMimeType", true))
				{
					self.EnsureObject(index);
					(objects[index] as XMLObjectEntry).MimeType = value;
				}
				else
				{
					int count;
					if (SBStrUtils.__Global.StringEquals(propName, "ObjectCount", true))
					{
						// The value is parsed by sbx200jo.i and accepted in the range 0 to Count +
						// 1. Values of Count or Count + 1 change nothing here, since new entries
						// come only from the indexed setters.
						count = sbx200jo.i(value);
						if ((count < 0) || (count > objects.Count + 1))
						{
							sbx200jo.b(ConfigErrorCode, "Property index out of bound");
						}
						// Zero objects also clears SignatureProperties, SignatureProperty and
						// Manifest entries, since all of them point into the object list.
						if (count == 0)
						{
							self.ClearObjects();
							self.ClearSignatureProperties();
							self.ClearProperties();
							self.ClearManifests();
						}
						// Shrinking trims from the end one entry at a time. For example, with 4
						// objects, a count of 2 removes objects 3 and then 2. Nested entries are
						// not cascaded in this case.
						while (count < objects.Count)
						{
							self.RemoveLastObject();
						}
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertiesXML", true))
					{
						self.EnsureSignatureProperties(index);
						(signaturePropertiesList[index] as XMLSignaturePropertiesEntry).XML = value;
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertiesID", true))
					{
						self.EnsureSignatureProperties(index);
						(signaturePropertiesList[index] as XMLSignaturePropertiesEntry).ID = value;
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertiesObjectIndex", true))
					{
						// The text is parsed by sbx200jo.i and stored as is; the object index is
						// not checked against the object list here.
						self.EnsureSignatureProperties(index);
						(signaturePropertiesList[index] as XMLSignaturePropertiesEntry).ObjectIndex = sbx200jo.i(value);
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertiesCount", true))
					{
						count = sbx200jo.i(value);
						if ((count < 0) || (count > signaturePropertiesList.Count + 1))
						{
							sbx200jo.b(ConfigErrorCode, "Property index out of bound");
						}
						// Clearing SignatureProperties also clears SignatureProperty entries,
						// whose PropertiesIndex points into this list. Manifests are kept.
						if (count == 0)
						{
							self.ClearSignatureProperties();
							self.ClearProperties();
						}
						while (count < signaturePropertiesList.Count)
						{
							self.RemoveLastSignatureProperties();
						}
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyXML", true))
					{
						self.EnsureProperty(index);
						(properties[index] as XMLSignaturePropertyEntry).XML = value;
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyID", true))
					{
						self.EnsureProperty(index);
						(properties[index] as XMLSignaturePropertyEntry).ID = value;
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyTarget", true))
					{
						self.EnsureProperty(index);
						(properties[index] as XMLSignaturePropertyEntry).Target = value;
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyPropertiesIndex", true))
					{
						// The stored PropertiesIndex picks which SignatureProperties entry this
						// property joins in FillObjects; no range check is made here.
						self.EnsureProperty(index);
						(properties[index] as XMLSignaturePropertyEntry).PropertiesIndex = sbx200jo.i(value);
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "SignaturePropertyCount", true))
					{
						count = sbx200jo.i(value);
						if ((count < 0) || (count > properties.Count + 1))
						{
							sbx200jo.b(ConfigErrorCode, "Property index out of bound");
						}
						// Only property entries depend on nothing below them, so zero clears this
						// one list.
						if (count == 0)
						{
							self.ClearProperties();
						}
						while (count < properties.Count)
						{
							self.RemoveLastProperty();
						}
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "ManifestXML", true))
					{
						self.EnsureManifest(index);
						(manifests[index] as XMLManifestEntry).XML = value;
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "ManifestID", true))
					{
						self.EnsureManifest(index);
						(manifests[index] as XMLManifestEntry).ID = value;
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "ManifestObjectIndex", true))
					{
						self.EnsureManifest(index);
						(manifests[index] as XMLManifestEntry).ObjectIndex = sbx200jo.i(value);
					}
					else if (SBStrUtils.__Global.StringEquals(propName, "ManifestCount", true))
					{
						count = sbx200jo.i(value);
						if ((count < 0) || (count > manifests.Count + 1))
						{
							sbx200jo.b(ConfigErrorCode, "Property index out of bound");
						}
						// Manifests have no dependent list, so a count of zero clears only this
						// list.
						if (count == 0)
						{
							self.ClearManifests();
						}
						while (count < manifests.Count)
						{
							self.RemoveLastManifest();
						}
					}
					else
					{
						sbx200jo.x("Unknown config property name: " + name);
					}
				}
			}
			catch (sbx200n)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx200ki.a(ex, ConfigErrorCode, "Invalid value");
			}
		}

		/// <summary>
		/// Appends one TElXMLObject to objectList for each object entry, in list order. Each
		/// object's DataList receives, in order, its own parsed XML nodes, then the
		/// SignatureProperties and Manifests that point at it. Those last two kinds are sorted by
		/// their shared Order stamp. The document is used to parse fragments and to create
		/// elements, so every node ends up owned by that document.
		/// </summary>
		public void FillObjects(TElXMLObjectList objectList, TElXMLDOMDocument document)
		{
			TElXMLObject xmlObject;
			TElXMLSignatureProperties sigProperties;
			TElXMLProperty property;
			TElXMLManifest manifest;
			XMLObjectEntry objectEntry;
			XMLSignaturePropertiesEntry sigPropertiesEntry;
			XMLSignaturePropertyEntry propertyEntry;
			XMLManifestEntry manifestEntry;
			TElXMLReference reference;
			TElXMLDOMElement element;
			TElXMLDOMNodeList nodes;
			TElXMLDOMNode node;
			int objectIndex, listIndex, itemIndex, order;
			objectIndex = 0;
			while (objectIndex < objects.Count)
			{
				objectEntry = objects[objectIndex] as XMLObjectEntry;
				xmlObject = new TElXMLObject();
				// The object is added to the list before its fields are set, so it is already in
				// the list if any later step fails.
				objectList.Add(xmlObject);
				xmlObject.ID = objectEntry.ID;
				xmlObject.MimeType = objectEntry.MimeType;
				xmlObject.Encoding = objectEntry.Encoding;
				// When sbx200jo.y reports the XML string as empty, parsing is skipped and only ID,
				// MimeType and Encoding are carried over.
				if (!sbx200jo.y(objectEntry.XML))
				{
					nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(objectEntry.XML, document);
					if (nodes != null)
					{
						try
						{
							itemIndex = 0;
							while (itemIndex < nodes.Length)
							{
								node = nodes.get_ItemDefault(itemIndex);
								// Deep clones are stored, so DataList holds its own copies of the
								// nodes before the parsed list goes to sbx200jo.a below.
								xmlObject.DataList.Add(node.CloneNode(true));
								itemIndex++;
							}
						} finally
						{
							// This runs in finally, so the parsed list reaches sbx200jo.a even
							// when cloning throws.
							Object freed;
							freed = nodes;
							sbx200jo.a(ref freed);
							nodes = (TElXMLDOMNodeList)freed;
						}
					}
				}
				// The Order stamps are unique across both lists, so each pass adds at most one
				// entry. For example, if SignatureProperties A gets stamp 0, Manifest M gets 1 and
				// SignatureProperties B gets 2, all on object 0, the DataList gets A, M, B after
				// the object's own nodes.
				order = 0;
				while (order < orderCounter)
				{
					listIndex = 0;
					while (listIndex < signaturePropertiesList.Count)
					{
						sigPropertiesEntry = signaturePropertiesList[listIndex] as XMLSignaturePropertiesEntry;
						// Both the object link and the stamp must match. An entry whose
						// ObjectIndex names no object is never emitted.
						if ((sigPropertiesEntry.ObjectIndex == objectIndex) && (sigPropertiesEntry.Order == order))
						{
							sigProperties = new TElXMLSignatureProperties();
							xmlObject.DataList.Add(sigProperties);
							sigProperties.ID = sigPropertiesEntry.ID;
							if (!sbx200jo.y(sigPropertiesEntry.XML))
							{
								nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(sigPropertiesEntry.XML, document);
								if (nodes != null)
								{
									try
									{
										itemIndex = 0;
										while (itemIndex < nodes.Length)
										{
											node = nodes.get_ItemDefault(itemIndex);
											// Only element nodes (NodeType 1) named
											// SignatureProperty in the XMLDSig namespace are kept;
											// text, comments and other elements in the fragment
											// are dropped.
											if ((node.NodeType == 1) && node.LocalName == "SignatureProperty" && node.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
											{
												element = node as TElXMLDOMElement;
												property = new TElXMLProperty();
												sigProperties.Add(property);
												// Id and Target are read from the element's
												// attributes, and the whole element is deep-cloned
												// and marked as owned by the property.
												property.ID = element["Id"];
												property.Target = element["Target"];
												property.PropertyNode = element.CloneNode(true) as TElXMLDOMElement;
												property.OwnPropertyNode = true;
											}
											itemIndex++;
										}
									} finally
									{
										Object freed;
										freed = nodes;
										sbx200jo.a(ref freed);
										nodes = (TElXMLDOMNodeList)freed;
									}
								}
							}
							// Properties set one field at a time come after those parsed from the
							// block XML, and they are matched by their position in
							// signaturePropertiesList.
							itemIndex = 0;
							while (itemIndex < properties.Count)
							{
								propertyEntry = properties[itemIndex] as XMLSignaturePropertyEntry;
								if (propertyEntry.PropertiesIndex == listIndex)
								{
									property = new TElXMLProperty();
									sigProperties.Add(property);
									property.ID = propertyEntry.ID;
									property.Target = propertyEntry.Target;
									if (!sbx200jo.y(propertyEntry.XML))
									{
										// The stored XML becomes the inner content of a fresh
										// element named "temp" created from the document. An empty
										// XML string leaves PropertyNode unset.
										property.PropertyNode = document.CreateElement("temp");
										property.OwnPropertyNode = true;
										property.PropertyNode.InnerXML = propertyEntry.XML;
									}
								}
								itemIndex++;
							}
						}
						listIndex++;
					}
					// Manifests with the same stamp are checked after SignatureProperties. Because
					// each stamp belongs to only one entry, this placement does not change the
					// output order.
					listIndex = 0;
					while (listIndex < manifests.Count)
					{
						manifestEntry = manifests[listIndex] as XMLManifestEntry;
						if ((manifestEntry.ObjectIndex == objectIndex) && (manifestEntry.Order == order))
						{
							manifest = new TElXMLManifest();
							xmlObject.DataList.Add(manifest);
							manifest.ID = manifestEntry.ID;
							if (!sbx200jo.y(manifestEntry.XML))
							{
								nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(manifestEntry.XML, document);
								if (nodes != null)
								{
									try
									{
										itemIndex = 0;
										while (itemIndex < nodes.Length)
										{
											node = nodes.get_ItemDefault(itemIndex);
											// Only Reference elements in the XMLDSig namespace
											// become references; each one is loaded from the
											// parsed node through LoadFromXML.
											if ((node.NodeType == 1) && node.LocalName == "Reference" && node.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
											{
												reference = new TElXMLReference();
												manifest.Add(reference);
												reference.LoadFromXML(node as TElXMLDOMElement);
											}
											itemIndex++;
										}
									} finally
									{
										Object freed;
										freed = nodes;
										sbx200jo.a(ref freed);
										nodes = (TElXMLDOMNodeList)freed;
									}
								}
							}
						}
						listIndex++;
					}
					order++;
				}
				objectIndex++;
			}
		}

	}



	/// <summary>
	/// Data for one object entry, all as strings; XML holds a fragment that FillObjects parses, and
	/// an empty value skips parsing.
	/// </summary>
	internal class XMLObjectEntry
	{
		public string ID;
		public string Encoding;
		public string MimeType;
		public string XML;
	}

	/// <summary>
	/// Data for one SignatureProperties entry. ObjectIndex is the position of its object in the
	/// object list, and Order is its creation stamp from the shared counter.
	/// </summary>
	internal class XMLSignaturePropertiesEntry
	{
		public int ObjectIndex;
		/// <summary>
		/// Set once, when EnsureSignatureProperties creates the entry; it is never exposed through
		/// GetConfig or SetConfig.
		/// </summary>
		public int Order;
		public string ID;
		public string XML;
	}

	/// <summary>
	/// Data for one SignatureProperty entry, added to its parent block after any properties parsed
	/// from that block's XML.
	/// </summary>
	internal class XMLSignaturePropertyEntry
	{
		/// <summary>
		/// Position of the owning entry in signaturePropertiesList; it defaults to 0 and is not
		/// adjusted when that list shrinks.
		/// </summary>
		public int PropertiesIndex;
		public string ID;
		public string Target;
		public string XML;
	}

	/// <summary>
	/// Data for one Manifest entry. XML may hold Reference elements, and Order places the manifest
	/// among SignatureProperties when objects are built.
	/// </summary>
	internal class XMLManifestEntry
	{
		public int ObjectIndex;
		public int Order;
		public string ID;
		public string XML;
	}

/// <summary>
/// A single static byte array in Value. Because it is static, one slot is shared by every caller in
/// the process, and each assignment replaces the previous array.
/// </summary>
internal static class XMLSigBytesBuffer1
{
	public static byte[] Value;
}

/// <summary>
/// One process-wide string array slot, shared and overwritten in the same way as the byte buffers.
/// </summary>
internal static class XMLSigStringsBuffer1
{
		public static string[] Value;
}

internal static class XMLSigBytesBuffer2
{
		public static byte[] Value;
}

internal static class XMLSigBoolsBuffer1
{
	public static bool[] Value;
}

internal static class XMLSigBoolsBuffer2
{
	public static bool[] Value;
}

internal static class XMLSigStringsBuffer2
{
		public static string[] Value;
}

internal static class XMLSigIntsBuffer
{
	public static int[] Value;
}

internal static class XMLSigShortsBuffer
{
		public static short[] Value;
}

internal static class XMLSigCharsBuffer
{
		public static char[] Value;
}

internal static class XMLSigByteArraysBuffer
{
		public static byte[][] Value;
}

internal static class XMLSigLongsBuffer
{
		public static long[] Value;
}

/// <summary>
/// Holds one DateTime value, not an array, in a static field shared across the process; it reads as
/// DateTime's default until something assigns it.
/// </summary>
internal static class XMLSigDateTimeBuffer
{
		public static DateTime Value;
}

internal static class XMLSigObjectBuffer1
{
		public static Object Value;
}

internal static class XMLSigDateTimesBuffer
{
		public static DateTime[] Value;
}

/// <summary>
/// A static Stream slot with no disposal logic of its own; whoever assigns a stream here still
/// controls its lifetime.
/// </summary>
internal static class XMLSigStreamBuffer1
{
		public static Stream Value;
}

internal static class XMLSigStreamBuffer2
{
		public static Stream Value;
}

/// <summary>
/// A second process-wide Object slot, separate from XMLSigObjectBuffer1, so each can hold its own
/// reference.
/// </summary>
internal static class XMLSigObjectBuffer2
{
	public static Object Value;
}

#endregion

