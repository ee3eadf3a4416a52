/*
 * Converts SAML data between flat settings objects and protocol elements. A name-ID converter
 * reads an ID string, using ';' and '=' as separators, either into an sbx200s5 object or down to
 * one named property. The info classes share one pattern: i() makes a blank instance, j(source)
 * copies another instance of the same class, LoadFromElement reads an element, and SaveToElement
 * writes settings back and builds optional child elements only when their trigger test passes.
 * Multi-valued parts are held as one string in which each value is followed by "\r\n". The list
 * classes are typed wrappers that create and cast their own item classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.async.ZalreNo
{
/// <summary>
/// Static and instance helpers for a SAML name-ID string. Every static entry point goes through the
/// single ClassRef.Instance, and text is a plain stored value that no other member shown here
/// reads.
/// </summary>
public class SAMLNameIDConverter : sbx200kg	{
	protected string text;

	/// <summary>
	/// Registers the class by handing the shared ClassRef.Instance to ClassInit. FinalizeClass is
	/// the matching call and passes the same instance to ClassDone.
	/// </summary>
	public static void InitializeClass()
{
		ClassInit(SAMLNameIDConverter.ClassRef.Instance);
}

	public static void FinalizeClass()
{
		ClassDone(SAMLNameIDConverter.ClassRef.Instance);
}

	/// <summary>
	/// Shorthand that calls the three-argument static ParseID directly with ClassRef.Instance. It
	/// skips the virtual ClassRef.ParseID that IDsEqual goes through.
	/// </summary>
	public static void ParseID(string id, sbx200s5 target)
{
		ParseID(SAMLNameIDConverter.ClassRef.Instance, id, target);
}

	public string GetText()
{
		string result = text;
		return result;
}

	public void SetText(string value)
{
		text = value;
}

	/// <summary>
	/// Returns the value of one named property from an ID string without building an sbx200s5.
	/// Entries are scanned in order and the first whose name matches wins.
	/// </summary>
	public string GetIDProperty(string id, string propertyName)
{
		string [] pairs, parts;
		int i;
		string result = sbx200jo.i();
		// The name is checked before id is looked at, so an unsupported name throws sbx200n even
		// when id is empty. The six accepted names are the same ones ParseID assigns.
		if (!SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Format")
		 && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "NameQualifier")
		 && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "IDType")
		 && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "SPNameQualifier")
		 && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "SPProvidedID")
		 && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Value")
		) {
			throw new sbx200n(1048580,"Invalid property name");
		}
		pairs = sbx200jo.a(id, ';', true);
		// An id with no entries returns the starting result from sbx200jo.i() unchanged.
		if ((pairs != null ? ((Array)pairs).Length : 0) == 0) {
			return result;
		}
		if (pairs != null)
		for (i = 0; i <= pairs.Length - 1; i++) {
			parts = sbx200jo.a(pairs[i], '=', true);
			// An entry that does not give exactly two parts ends the search at once with the
			// starting result, so a matching entry later in the string is never reached.
			if ((parts != null ? ((Array)parts).Length : 0) != 2) {
				return result;
			}
			// First match wins. With two Format entries this returns the earlier value, whereas
			// ParseID overwrites and keeps the later one.
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, parts[0])) {
				result = parts[1];
				return result;
			}
		}
		return result;
}

	/// <summary>
	/// Parses both strings into fresh sbx200s5 objects and compares them with first.a(second). An
	/// unknown entry name makes ParseID throw, so this method throws rather than returning false.
	/// </summary>
	public bool IDsEqual(string firstID, string secondID)
{
		sbx200s5 first = new sbx200s5();
		sbx200s5 second = new sbx200s5();
		try {
			SAMLNameIDConverter.ClassRef.Instance.ParseID(firstID, first);
			SAMLNameIDConverter.ClassRef.Instance.ParseID(secondID, second);
			return first.a((object)second);
		}
		finally {
			// This block runs even when parsing throws, so both temporaries always pass through
			// sbx200jo.a by reference. The casts back restore the typed locals after each by-ref
			// call.
			object obj = first;
			sbx200jo.a(ref obj);
			first = (sbx200s5)obj;
			obj = second;
			sbx200jo.a(ref obj);
			second = (sbx200s5)obj;
		}
}

	/// <summary>
	/// Reports the shared ClassRef singleton as this object's class reference.
	/// </summary>
	public override sbx200t.lj cd()
{
		return SAMLNameIDConverter.ClassRef.Instance;
}

	/// <summary>
	/// Both arguments go straight to the sbx200kg base. ClassRef.cf builds converters through this
	/// constructor.
	/// </summary>
	public SAMLNameIDConverter(object arg1, object arg2) : base(arg1, arg2)
{
}

	/// <summary>
	/// Accepts any class reference, so ClassRef.cg can pass itself while InitializeClass passes
	/// Instance. Both calls reach the same sbx200t.b call.
	/// </summary>
	public static void ClassInit(sbx200t.lj classRef)
{
		sbx200t.b(classRef);
}

	public static void ClassDone(sbx200t.lj classRef)
{
		sbx200t.a(classRef);
}

	/// <summary>
	/// Fills target field by field from the entries of id. Entries are processed left to right, and
	/// each recognised name overwrites its field on target.
	/// </summary>
	public static void ParseID(SAMLNameIDConverter.ClassRef classRef, string id, sbx200s5 target)
{
		string [] pairs;
		string [] nameValue = null;
		pairs = sbx200jo.a(id, ';', true);
		// An id with no entries returns here and leaves target untouched, including the target.c()
		// call below.
		if ((pairs != null ? ((Array)pairs).Length : 0) == 0) {
			return;
		}
		// target.c() runs before any field is assigned, and only when id yields at least one
		// entry.
		target.c();
		nameValue = sbx200jo.a(nameValue, 2);
		if (pairs != null)
		for (int i = 0; i <= pairs.Length - 1; i++) {
			int separatorPos = sbx200jo.a(pairs[i], "=");
			// When separatorPos is at least sbx200jo.k(), the text before the separator becomes
			// the name and the text after it becomes the value. Otherwise the whole entry is taken
			// as a Value entry.
			if (separatorPos >= sbx200jo.k()) {
				nameValue[0] = sbx200jo.a(pairs[i], sbx200jo.k(), separatorPos - sbx200jo.k());
				nameValue[1] = sbx200jo.a(pairs[i], separatorPos + 1);
			}
			else {
				nameValue[0] = "Value";
				nameValue[1] = pairs[i];
			}
			// Names are compared with StringEqualsIgnoreCase. A repeated name overwrites the
			// earlier value, so the last occurrence is the one target keeps.
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(nameValue[0], "Format")) {
				target.Format = nameValue[1];
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(nameValue[0], "NameQualifier")) {
				target.NameQualifier = nameValue[1];
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(nameValue[0], "IDType")) {
				target.IDType = nameValue[1];
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(nameValue[0], "SPNameQualifier")) {
				target.SPNameQualifier = nameValue[1];
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(nameValue[0], "SPProvidedID")) {
				target.SPProvidedID = nameValue[1];
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(nameValue[0], "Value")) {
				target.Value = nameValue[1];
			}
			else {
				// An unrecognised name throws after earlier entries have already been written,
				// which leaves target partly filled.
				throw new sbx200n(1048580,"Invalid SAML ID format");
			}
		}
}
	/// <summary>
	/// Class-reference singleton for SAMLNameIDConverter. Its overrides let sbx200t-based code get
	/// the type (ce), run ClassInit or ClassDone (cg, ch) and construct converters (cf) without
	/// naming the class itself.
	/// </summary>
	public class ClassRef : sbx200kg.li	{
		public static readonly SAMLNameIDConverter.ClassRef Instance;

		/// <summary>
		/// Protected, so inside this class only the static constructor creates an instance.
		/// </summary>
		protected ClassRef()
		{
		}

		static ClassRef()
		{
			// The static constructor runs once, before the first access to ClassRef's static
			// members. Instance is therefore set before InitializeClass, ParseID or cd reads it.
			Instance = new SAMLNameIDConverter.ClassRef();
		}

		public override System.Type ce()
		{
			return typeof(SAMLNameIDConverter);
		}

		public override void cg()
		{
			SAMLNameIDConverter.ClassInit((sbx200t.lj)this);
		}

		public override void ch()
		{
			SAMLNameIDConverter.ClassDone((sbx200t.lj)this);
		}

		/// <summary>
		/// Virtual hook that IDsEqual calls on Instance. It forwards to the static three-argument
		/// ParseID, passing this reference.
		/// </summary>
		public virtual void ParseID(string id, sbx200s5 target)
		{
			SAMLNameIDConverter.ParseID(this, id, target);
		}

		/// <summary>
		/// Creates a converter from the two arguments, which pass unchanged to the sbx200kg base
		/// constructor.
		/// </summary>
		public override object cf(object arg1, object arg2)
		{
			return new SAMLNameIDConverter(arg1, arg2);
		}

	}

}
/// <summary>
/// Holds the parts of a SAML artifact as settable values. The constructor and LoadFromArtifact both
/// start from Reset. RemainingArtifact is the only one of these values exposed without a setter.
/// </summary>
public class SAMLArtifactInfo : sbx200hl	{
	protected internal int endpointIndex;
	protected internal byte [] messageHandle;
	/// <summary>
	/// Set to 4 by Reset. LoadFromArtifact replaces it with the artifact's own type code.
	/// </summary>
	protected internal int typeCode;
	protected internal byte [] remainingArtifact;
	protected internal byte [] sourceID;
	protected internal string uri;

	/// <summary>
	/// Factory override that returns a new instance, already Reset by its constructor.
	/// </summary>
	public override sbx200hl i()
{
		sbx200hl result = new SAMLArtifactInfo();
		return result;
}

	/// <summary>
	/// Restores defaults: type code 4, endpoint index 0, the three byte arrays from sbx200jo.h()
	/// and uri from sbx200jo.i(). LoadFromArtifact relies on this to clear uri, which the artifact
	/// does not supply.
	/// </summary>
	public void Reset()
{
		typeCode = 4;
		endpointIndex = 0;
		sourceID = sbx200jo.h();
		messageHandle = sbx200jo.h();
		remainingArtifact = sbx200jo.h();
		uri = sbx200jo.i();
}

	/// <summary>
	/// Copies every field from another SAMLArtifactInfo. The three byte arrays go through
	/// sbx200jo.a, while the ints and the uri string are assigned directly.
	/// </summary>
	public override void j(sbx200hl source)
{
		if (!(((object)source is SAMLArtifactInfo))) {
			sbx200jo.c();
		}
		endpointIndex = ((object)source as SAMLArtifactInfo).EndpointIndex;
		messageHandle = sbx200jo.a(((object)source as SAMLArtifactInfo).MessageHandle);
		typeCode = ((object)source as SAMLArtifactInfo).TypeCode;
		remainingArtifact = sbx200jo.a(((object)source as SAMLArtifactInfo).RemainingArtifact);
		sourceID = sbx200jo.a(((object)source as SAMLArtifactInfo).SourceID);
		uri = ((object)source as SAMLArtifactInfo).URI;
}

	/// <summary>
	/// Reset runs first, so uri goes back to its default and no value from an earlier load
	/// survives.
	/// </summary>
	public void LoadFromArtifact(SBXMLSAMLBind.TElSAMLArtifact artifact)
{
		SAMLArtifactInfo self = this;
		if (!(((object)artifact is SBXMLSAMLBind.TElSAMLArtifact))) {
			sbx200jo.c();
		}
		self.Reset();
		typeCode = artifact.TypeCode;
		endpointIndex = artifact.EndPointIndex;
		// SourceID and MessageHandle pass through CloneArray. RemainingArtifact below stores the
		// artifact's own array reference, so later changes to that array on the artifact also show
		// here.
		sourceID = SBUtils.__Global.CloneArray((artifact.SourceID));
		messageHandle = SBUtils.__Global.CloneArray((artifact.MessageHandle));
		remainingArtifact = artifact.RemainingArtifact;
}

	public int GetEndpointIndex()
{
		int result = endpointIndex;
		return result;
}

	public void SetEndpointIndex(int value)
{
		endpointIndex = value;
}

	public byte [] GetMessageHandle()
{
		byte [] result = messageHandle;
		return result;
}

	public void SetMessageHandle(byte [] value)
{
		messageHandle = value;
}

	public int GetTypeCode()
{
		int result = typeCode;
		return result;
}

	public void SetTypeCode(int value)
{
		typeCode = value;
}

	public byte [] GetRemainingArtifact()
{
		byte [] result = remainingArtifact;
		return result;
}

	public byte [] GetSourceID()
{
		byte [] result = sourceID;
		return result;
}

	public void SetSourceID(byte [] value)
{
		sourceID = value;
}

	public string GetURI()
{
		string result = uri;
		return result;
}

	public void SetURI(string value)
{
		uri = value;
}

	/// <summary>
	/// Goes through Reset so a new object has the same defaults as one that has been reset.
	/// </summary>
	public SAMLArtifactInfo()
{
		SAMLArtifactInfo self = this;
		self.Reset();
}

	public override void cj()
{
		base.cj();
}

	public int EndpointIndex	{
		get	{
			SAMLArtifactInfo self = this;
			return self.GetEndpointIndex();
		}
		set	{
			SAMLArtifactInfo self = this;
			self.SetEndpointIndex(value);
		}
	}

	public byte [] MessageHandle	{
		get	{
			SAMLArtifactInfo self = this;
			return self.GetMessageHandle();
		}
		set	{
			SAMLArtifactInfo self = this;
			self.SetMessageHandle(value);
		}
	}

	public int TypeCode	{
		get	{
			SAMLArtifactInfo self = this;
			return self.GetTypeCode();
		}
		set	{
			SAMLArtifactInfo self = this;
			self.SetTypeCode(value);
		}
	}

	/// <summary>
	/// Read-only property. The value can change only through Reset, j or LoadFromArtifact.
	/// </summary>
	public byte [] RemainingArtifact	{
		get	{
			SAMLArtifactInfo self = this;
			return self.GetRemainingArtifact();
		}
	}

	public byte [] SourceID	{
		get	{
			SAMLArtifactInfo self = this;
			return self.GetSourceID();
		}
		set	{
			SAMLArtifactInfo self = this;
			self.SetSourceID(value);
		}
	}

	public string URI	{
		get	{
			SAMLArtifactInfo self = this;
			return self.GetURI();
		}
		set	{
			SAMLArtifactInfo self = this;
			self.SetURI(value);
		}
	}

}
/// <summary>
/// Keeps the assertion ID references of a request as one string, in which each reference value is
/// followed by "\r\n".
/// </summary>
public class SAMLAssertionIDRequestInfo : sbx200hl	{
	protected internal string references;

	public override sbx200hl i()
{
		sbx200hl result = new SAMLAssertionIDRequestInfo();
		return result;
}
	/// <summary>
	/// Copies the single references string. Strings are immutable, so sharing the reference is
	/// enough.
	/// </summary>
	public override void j(sbx200hl source)
{
		if (!(((object)source is SAMLAssertionIDRequestInfo))) {
			sbx200jo.c();
		}
		references = ((object)source as SAMLAssertionIDRequestInfo).References;
}

	/// <summary>
	/// Rebuilds references from the starting value of sbx200jo.i(). Each reference's Value is
	/// appended with "\r\n", so references a and b add "a\r\nb\r\n".
	/// </summary>
	public void LoadFromElement(SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement element)
{
		references = sbx200jo.i();
		int index;
		int lastIndex = element.ReferenceCount - 1;
		index = 0;
		// The loop runs only when ReferenceCount is at least 1. lastIndex is raised to the count
		// so the do-while stops after index count-1; for example, a count of 3 visits 0, 1 and 2.
		if (index <= lastIndex) {
			lastIndex++;
			do {
				references = references + element[index].Value + "\r\n";
				index++;
			}
			while (index != lastIndex);
		}
}

	/// <summary>
	/// Adds one reference per entry of the array from sbx200ss.b(references), each through
	/// AddReference and then setting Value at the returned index. References already on element are
	/// not cleared here.
	/// </summary>
	public void SaveToElement(SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement element)
{
		SBXMLSAMLCore.TElSAMLAssertionIDRefElement reference;
		int i, refIndex;
		string [] values = sbx200ss.b(references);
		if (values != null)
		for (i = 0; i <= values.Length - 1; i++) {
			refIndex = element.AddReference();
			reference = element[refIndex];
			reference.Value = values[i];
		}
}

	public string GetReferences()
{
		string result = references;
		return result;
}

	public void SetReferences(string value)
{
		references = value;
}

	/// <summary>
	/// Starts references as an empty string rather than null.
	/// </summary>
	public SAMLAssertionIDRequestInfo()
{
		references = "";
}

	public override void cj()
{
		base.cj();
}

	public string References	{
		get	{
			SAMLAssertionIDRequestInfo self = this;
			return self.GetReferences();
		}
		set	{
			SAMLAssertionIDRequestInfo self = this;
			self.SetReferences(value);
		}
	}

}
/// <summary>
/// Typed list of sbx200in items. a() supplies a blank list of this class and b() a blank item,
/// GetAttribute casts the base j(index) result, and c(source) checks the source's type before
/// base.c copies it.
/// </summary>
public class SAMLAttributeList : sbx200jp, IList	{
	public override sbx200jp a()
{
		sbx200jp result = new SAMLAttributeList();
		return result;
}

	public override sbx200hl b()
{
		sbx200hl result = new sbx200in();
		return result;
}

	/// <summary>
	/// Casts the untyped base entry to sbx200in. An entry of another type makes the cast throw
	/// InvalidCastException.
	/// </summary>
	public sbx200in GetAttribute(int index)
{
		SAMLAttributeList self = this;
		sbx200in result = (sbx200in)self.j(index);
		return result;
}

	public SAMLAttributeList()
{
}

	public override void cj()
{
		base.cj();
}

	public override void c(sbx200jp source)
{
		if (!(((object)source is SAMLAttributeList))) {
			sbx200jo.c();
		}
		base.c(source);
}

	/// <summary>
	/// IndexerName gives the indexer the compiled name SAMLAttributes instead of the default Item.
	/// The indexer is read-only and goes through GetAttribute.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("SAMLAttributes")]
	public sbx200in this[int index] => this.GetAttribute(index);
}
/// <summary>
/// Flat form of an AuthnQuery. It holds the session index, the requested context class references
/// as one string with each followed by "\r\n", and the reference type and comparison as ints
/// converted through sbx200ss.
/// </summary>
public class SAMLAuthnQueryInfo : sbx200hl	{
	protected internal int refType;
	protected internal string contextClassRefs;
	protected internal int comparison;
	protected internal string sessionIndex;

	public override sbx200hl i()
{
		sbx200hl result = new SAMLAuthnQueryInfo();
		return result;
}
	/// <summary>
	/// Copies all four settings from another SAMLAuthnQueryInfo through its properties.
	/// </summary>
	public override void j(sbx200hl source)
{
		if (!(((object)source is SAMLAuthnQueryInfo))) {
			sbx200jo.c();
		}
		refType = ((object)source as SAMLAuthnQueryInfo).RefType;
		contextClassRefs = ((object)source as SAMLAuthnQueryInfo).ContextClassRefs;
		comparison = ((object)source as SAMLAuthnQueryInfo).Comparison;
		sessionIndex = ((object)source as SAMLAuthnQueryInfo).SessionIndex;
}

	/// <summary>
	/// Overwrites every field. Class refs are rebuilt from sbx200jo.i() with each list entry
	/// followed by "\r\n", and the reference type and comparison are converted through sbx200ss.b
	/// and sbx200ss.a.
	/// </summary>
	public void LoadFromElement(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement element)
{
		sessionIndex = element.SessionIndex;
		contextClassRefs = sbx200jo.i();
		int index;
		int lastIndex = element.RequestedAuthnContext.List.Count - 1;
		index = 0;
		// This uses the same count-bounded do-while as the other loaders, so an empty list adds
		// nothing.
		if (index <= lastIndex) {
			lastIndex++;
			do {
				contextClassRefs = contextClassRefs + element.RequestedAuthnContext.List[index] + "\r\n";
				index++;
			}
			while (!(index == lastIndex));
		}
		refType = sbx200ss.b(element.RequestedAuthnContext.RefType);
		comparison = sbx200ss.a(element.RequestedAuthnContext.Comparison);
}

	/// <summary>
	/// Always writes SessionIndex. It replaces RequestedAuthnContext with a new element only when
	/// the test below passes.
	/// </summary>
	public void SaveToElement(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement element)
{
		element.SessionIndex = sessionIndex;
		string [] values = sbx200ss.b(contextClassRefs);
		// A new requested context is built when there is at least one class ref or comparison is
		// non-zero. With no refs and comparison 0, the element's existing RequestedAuthnContext
		// stays as it was, and a non-zero refType alone does not trigger the build.
		if ((values != null ? ((Array)values).Length : 0) <= 0 ? !(comparison == 0) : true) {
			element.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
			if (values != null)
			for (int i = 0; i <= values.Length - 1; i++) {
				element.RequestedAuthnContext.List.Add(values[i]);
			}
			// The ints go back through sbx200ss.d and sbx200ss.c, where LoadFromElement used
			// sbx200ss.b and sbx200ss.a.
			element.RequestedAuthnContext.RefType = sbx200ss.d(refType);
			element.RequestedAuthnContext.Comparison = sbx200ss.c(comparison);
		}
}

	public int GetRefType()
{
		int result = refType;
		return result;
}

	public void SetRefType(int value)
{
		refType = value;
}

	public string GetContextClassRefs()
{
		string result = contextClassRefs;
		return result;
}

	public void SetContextClassRefs(string value)
{
		contextClassRefs = value;
}

	public int GetComparison()
{
		int result = comparison;
		return result;
}

	public void SetComparison(int value)
{
		comparison = value;
}

	public string GetSessionIndex()
{
		string result = sessionIndex;
		return result;
}

	public void SetSessionIndex(string value)
{
		sessionIndex = value;
}

	/// <summary>
	/// Strings start empty, and refType and comparison keep the int default 0. With no class refs,
	/// SaveToElement therefore adds no requested context on a fresh object.
	/// </summary>
	public SAMLAuthnQueryInfo()
{
		contextClassRefs = "";
		sessionIndex = "";
}

	public override void cj()
{
		base.cj();
}

	public int RefType	{
		get	{
			SAMLAuthnQueryInfo self = this;
			return self.GetRefType();
		}
		set	{
			SAMLAuthnQueryInfo self = this;
			self.SetRefType(value);
		}
	}

	public string ContextClassRefs	{
		get	{
			SAMLAuthnQueryInfo self = this;
			return self.GetContextClassRefs();
		}
		set	{
			SAMLAuthnQueryInfo self = this;
			self.SetContextClassRefs(value);
		}
	}

	public int Comparison	{
		get	{
			SAMLAuthnQueryInfo self = this;
			return self.GetComparison();
		}
		set	{
			SAMLAuthnQueryInfo self = this;
			self.SetComparison(value);
		}
	}

	public string SessionIndex	{
		get	{
			SAMLAuthnQueryInfo self = this;
			return self.GetSessionIndex();
		}
		set	{
			SAMLAuthnQueryInfo self = this;
			self.SetSessionIndex(value);
		}
	}

}
/// <summary>
/// Flat form of an AuthnRequest. SaveToElement does not write negative service indexes or a
/// negative proxy count, and the Use* flags are carried next to ForceAuthn and IsPassive. Requester
/// IDs and context class refs are stored as "\r\n"-terminated strings.
/// </summary>
public class SAMLAuthnRequestInfo : sbx200hl	{
	protected internal string nameIDPolicyFormat;
	protected internal string contextClassRefs;
	protected internal string nameIDPolicySPNameQualifier;
	/// <summary>
	/// Starts at -1. SaveToElement writes ProxyCount only when this is 0 or more.
	/// </summary>
	protected internal int scopingProxyCount;
	protected internal int contextComparison;
	protected internal bool useIsPassive;
	protected internal string protocolBinding;
	protected internal string scopingIDPListGetComplete;
	protected internal string assertionConsumerServiceURL;
	protected internal bool forceAuthn;
	protected internal bool isPassive;
	/// <summary>
	/// Starts at -1. SaveToElement writes this index only when it is 0 or more.
	/// </summary>
	protected internal int attributeConsumingServiceIndex;
	protected internal string providerName;
	protected internal bool nameIDPolicyUseAllowCreate;
	protected internal string conditionsNotBefore;
	/// <summary>
	/// Starts at -1. SaveToElement writes this index only when it is 0 or more.
	/// </summary>
	protected internal int assertionConsumerServiceIndex;
	protected internal bool nameIDPolicyAllowCreate;
	protected internal int contextRefType;
	protected internal string conditionsNotOnOrAfter;
	protected internal string scopingRequesterIDs;
	protected internal bool useForceAuthn;

	public override sbx200hl i()
{
		sbx200hl result = new SAMLAuthnRequestInfo();
		return result;
}
	/// <summary>
	/// Copies all 21 settings from another SAMLAuthnRequestInfo through its properties. Shared
	/// string references are fine because .NET strings are immutable.
	/// </summary>
	public override void j(sbx200hl source)
{
		if (!(((object)source is SAMLAuthnRequestInfo))) {
			sbx200jo.c();
		}
		nameIDPolicyFormat = ((object)source as SAMLAuthnRequestInfo).NameIDPolicyFormat;
		contextClassRefs = ((object)source as SAMLAuthnRequestInfo).ContextClassRefs;
		nameIDPolicySPNameQualifier = ((object)source as SAMLAuthnRequestInfo).NameIDPolicySPNameQualifier;
		scopingProxyCount = ((object)source as SAMLAuthnRequestInfo).ScopingProxyCount;
		useIsPassive = ((object)source as SAMLAuthnRequestInfo).UseIsPassive;
		protocolBinding = ((object)source as SAMLAuthnRequestInfo).ProtocolBinding;
		scopingIDPListGetComplete = ((object)source as SAMLAuthnRequestInfo).ScopingIDPListGetComplete;
		assertionConsumerServiceURL = ((object)source as SAMLAuthnRequestInfo).AssertionConsumerServiceURL;
		forceAuthn = ((object)source as SAMLAuthnRequestInfo).ForceAuthn;
		isPassive = ((object)source as SAMLAuthnRequestInfo).IsPassive;
		contextRefType = ((object)source as SAMLAuthnRequestInfo).ContextRefType;
		attributeConsumingServiceIndex = ((object)source as SAMLAuthnRequestInfo).AttributeConsumingServiceIndex;
		providerName = ((object)source as SAMLAuthnRequestInfo).ProviderName;
		contextComparison = ((object)source as SAMLAuthnRequestInfo).ContextComparison;
		nameIDPolicyUseAllowCreate = ((object)source as SAMLAuthnRequestInfo).NameIDPolicyUseAllowCreate;
		conditionsNotBefore = ((object)source as SAMLAuthnRequestInfo).ConditionsNotBefore;
		assertionConsumerServiceIndex = ((object)source as SAMLAuthnRequestInfo).AssertionConsumerServiceIndex;
		nameIDPolicyAllowCreate = ((object)source as SAMLAuthnRequestInfo).NameIDPolicyAllowCreate;
		conditionsNotOnOrAfter = ((object)source as SAMLAuthnRequestInfo).ConditionsNotOnOrAfter;
		scopingRequesterIDs = ((object)source as SAMLAuthnRequestInfo).ScopingRequesterIDs;
		useForceAuthn = ((object)source as SAMLAuthnRequestInfo).UseForceAuthn;
}

	/// <summary>
	/// Reads element into the fields. Top-level values always change, while optional groups change
	/// only when their child element exists.
	/// </summary>
	public void LoadFromElement(SBXMLSAMLProtocol.TElSAMLAuthnRequestElement element)
{
		if (!(((object)element is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement))) {
			sbx200jo.c();
		}
		// Each Use* flag is read together with its value, so SaveToElement can write both back
		// unchanged.
		forceAuthn = element.ForceAuthn;
		useForceAuthn = element.UseForceAuthn;
		isPassive = element.IsPassive;
		useIsPassive = element.UseIsPassive;
		protocolBinding = element.ProtocolBinding;
		assertionConsumerServiceIndex = element.AssertionConsumerServiceIndex;
		assertionConsumerServiceURL = element.AssertionConsumerServiceURL;
		attributeConsumingServiceIndex = element.AttributeConsumingServiceIndex;
		providerName = element.ProviderName;
		// Name-ID policy values change only when element has a NameIDPolicy. Otherwise they keep
		// what this object held before, which is the constructor defaults on a fresh object.
		if (element.NameIDPolicy != null) {
		nameIDPolicyFormat = element.NameIDPolicy.Format;
		nameIDPolicyAllowCreate = element.NameIDPolicy.AllowCreate;
		nameIDPolicyUseAllowCreate = element.NameIDPolicy.UseAllowCreate;
		nameIDPolicySPNameQualifier = element.NameIDPolicy.SPNameQualifier;
		}
		// Requester IDs are cleared and rebuilt entry by entry only inside this branch. An element
		// without Scoping leaves the old list, proxy count and GetComplete value in place.
		if (element.Scoping != null) {
			scopingProxyCount = element.Scoping.ProxyCount;
			scopingIDPListGetComplete = element.Scoping.IDPList.GetComplete;
			scopingRequesterIDs = "";
			int index;
			int lastIndex = element.Scoping.RequesterIDs.Count - 1;
			index = 0;
			if (index <= lastIndex) {
				lastIndex++;
				do {
					scopingRequesterIDs = scopingRequesterIDs + element.Scoping.RequesterIDs[index] + "\r\n";
					index++;
				}
				while (!(index == lastIndex));
			}
		}
		// Both times are stored as strings through sbx200jo.d. SaveToElement turns them back
		// through sbx200jo.w.
		if (element.Conditions != null) {
			conditionsNotBefore = sbx200jo.d(element.Conditions.NotBefore);
			conditionsNotOnOrAfter = sbx200jo.d(element.Conditions.NotOnOrAfter);
		}
		// Class refs are cleared even when element has no RequestedAuthnContext. The reference
		// type and comparison then keep their previous values.
		contextClassRefs = "";
		if (element.RequestedAuthnContext != null) {
			int index;
			int lastIndex = element.RequestedAuthnContext.List.Count - 1;
			index = 0;
			if (index <= lastIndex) {
				lastIndex++;
				do {
					contextClassRefs = contextClassRefs + element.RequestedAuthnContext.List[index] + "\r\n";
					index++;
				}
				while (!(index == lastIndex));
			}
			contextRefType = sbx200ss.b(element.RequestedAuthnContext.RefType);
			contextComparison = sbx200ss.a(element.RequestedAuthnContext.Comparison);
		}
}

	/// <summary>
	/// Writes settings onto element and creates each optional child (NameIDPolicy, Scoping,
	/// Conditions, RequestedAuthnContext) only when its test passes. A child that is not created
	/// keeps whatever element already had.
	/// </summary>
	public void SaveToElement(SAMLAssertionConditionsList conditions, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement element)
{
		element.ForceAuthn = forceAuthn;
		element.UseForceAuthn = useForceAuthn;
		element.IsPassive = isPassive;
		element.UseIsPassive = useIsPassive;
		element.ProtocolBinding = protocolBinding;
		element.AssertionConsumerServiceURL = assertionConsumerServiceURL;
		element.ProviderName = providerName;
		// Both service indexes default to -1 and are written only when 0 or more. For an unset
		// index, element keeps its own value.
		if (assertionConsumerServiceIndex >= 0) {
			element.AssertionConsumerServiceIndex = assertionConsumerServiceIndex;
		}
		if (attributeConsumingServiceIndex >= 0) {
			element.AttributeConsumingServiceIndex = attributeConsumingServiceIndex;
		}
		// The policy is built unless three things all hold: sbx200jo.y is true for the format,
		// sbx200jo.y is true for the SP name qualifier, and nameIDPolicyUseAllowCreate is false.
		// When it is built, all four policy values are written together.
		if (!(sbx200jo.y(nameIDPolicyFormat) ? !sbx200jo.y(nameIDPolicySPNameQualifier) : true) ? nameIDPolicyUseAllowCreate : true) {
			element.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
			element.NameIDPolicy.Format = nameIDPolicyFormat;
			element.NameIDPolicy.AllowCreate = nameIDPolicyAllowCreate;
			element.NameIDPolicy.UseAllowCreate = nameIDPolicyUseAllowCreate;
			element.NameIDPolicy.SPNameQualifier = nameIDPolicySPNameQualifier;
		}
		int i;
		string [] values = sbx200ss.b(scopingRequesterIDs);
		// Scoping is built when the proxy count is 0 or more or there is at least one requester
		// ID; with the default -1 and no IDs it is skipped. ProxyCount is set only if
		// non-negative, so requester IDs alone leave the new element's own proxy count.
		if (scopingProxyCount >= 0 ? true : (values != null ? ((Array)values).Length : 0) > 0) {
			element.Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
			if (scopingProxyCount >= 0)
			element.Scoping.ProxyCount = scopingProxyCount;
			// GetComplete is copied only when the new Scoping element comes with an IDPList.
			if (element.Scoping.IDPList != null)
			element.Scoping.IDPList.GetComplete = scopingIDPListGetComplete;
			if (values != null)
			for (i = 0; i <= values.Length - 1; i++) {
				element.Scoping.RequesterIDs.Add(values[i]);
			}
		}
		// Conditions are built when the conditions list has any entry, or when sbx200jo.y is false
		// for either NotBefore or NotOnOrAfter. They are skipped only for an empty list with both
		// y tests true.
		if (!(conditions.Count <= 0 ? !sbx200jo.y(conditionsNotBefore) : true) ? !sbx200jo.y(conditionsNotOnOrAfter) : true) {
			element.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
			element.Conditions.NotBefore = sbx200jo.w(conditionsNotBefore);
			element.Conditions.NotOnOrAfter = sbx200jo.w(conditionsNotOnOrAfter);
		}
		values = sbx200ss.b(contextClassRefs);
		// A requested context needs both a non-zero contextRefType and at least one class ref.
		// This is stricter than SAMLAuthnQueryInfo.SaveToElement, which also builds one for a
		// non-zero comparison alone.
		if (contextRefType != 0 ? (values != null ? ((Array)values).Length : 0) > 0 : false) {
			element.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
			if (values != null)
			for (i = 0; i <= values.Length - 1; i++) {
				element.RequestedAuthnContext.List.Add(values[i]);
			}
			element.RequestedAuthnContext.RefType = sbx200ss.d(contextRefType);
			element.RequestedAuthnContext.Comparison = sbx200ss.c(contextComparison);
		}
}

	public string GetNameIDPolicyFormat()
{
		string result = nameIDPolicyFormat;
		return result;
}

	public void SetNameIDPolicyFormat(string value)
{
		nameIDPolicyFormat = value;
}

	public string GetContextClassRefs()
{
		string result = contextClassRefs;
		return result;
}

	public void SetContextClassRefs(string value)
{
		contextClassRefs = value;
}

	public string GetNameIDPolicySPNameQualifier()
{
		string result = nameIDPolicySPNameQualifier;
		return result;
}

	public void SetNameIDPolicySPNameQualifier(string value)
{
		nameIDPolicySPNameQualifier = value;
}

	public int GetScopingProxyCount()
{
		int result = scopingProxyCount;
		return result;
}

	public void SetScopingProxyCount(int value)
{
		scopingProxyCount = value;
}

	public int GetContextComparison()
{
		int result = contextComparison;
		return result;
}

	public void SetContextComparison(int value)
{
		contextComparison = value;
}

	public bool GetUseIsPassive()
{
		bool result = useIsPassive;
		return result;
}

	public void SetUseIsPassive(bool value)
{
		useIsPassive = value;
}

	public string GetProtocolBinding()
{
		string result = protocolBinding;
		return result;
}

	public void SetProtocolBinding(string value)
{
		protocolBinding = value;
}

	public string GetScopingIDPListGetComplete()
{
		string result = scopingIDPListGetComplete;
		return result;
}

	public void SetScopingIDPListGetComplete(string value)
{
		scopingIDPListGetComplete = value;
}

	public string GetAssertionConsumerServiceURL()
{
		string result = assertionConsumerServiceURL;
		return result;
}

	public void SetAssertionConsumerServiceURL(string value)
{
		assertionConsumerServiceURL = value;
}

	public bool GetForceAuthn()
{
		bool result = forceAuthn;
		return result;
}

	public void SetForceAuthn(bool value)
{
		forceAuthn = value;
}

	public bool GetIsPassive()
{
		bool result = isPassive;
		return result;
}

	public void SetIsPassive(bool value)
{
		isPassive = value;
}

	public int GetAttributeConsumingServiceIndex()
{
		int result = attributeConsumingServiceIndex;
		return result;
}

	public void SetAttributeConsumingServiceIndex(int value)
{
		attributeConsumingServiceIndex = value;
}

	public string GetProviderName()
{
		string result = providerName;
		return result;
}

	public void SetProviderName(string value)
{
		providerName = value;
}

	public bool GetNameIDPolicyUseAllowCreate()
{
		bool result = nameIDPolicyUseAllowCreate;
		return result;
}

	public void SetNameIDPolicyUseAllowCreate(bool value)
{
		nameIDPolicyUseAllowCreate = value;
}

	public string GetConditionsNotBefore()
{
		string result = conditionsNotBefore;
		return result;
}

	public void SetConditionsNotBefore(string value)
{
		conditionsNotBefore = value;
}

	public int GetAssertionConsumerServiceIndex()
{
		int result = assertionConsumerServiceIndex;
		return result;
}

	public void SetAssertionConsumerServiceIndex(int value)
{
		assertionConsumerServiceIndex = value;
}

	public bool GetNameIDPolicyAllowCreate()
{
		bool result = nameIDPolicyAllowCreate;
		return result;
}

	public void SetNameIDPolicyAllowCreate(bool value)
{
		nameIDPolicyAllowCreate = value;
}

	public int GetContextRefType()
{
		int result = contextRefType;
		return result;
}

	public void SetContextRefType(int value)
{
		contextRefType = value;
}

	public string GetConditionsNotOnOrAfter()
{
		string result = conditionsNotOnOrAfter;
		return result;
}

	public void SetConditionsNotOnOrAfter(string value)
{
		conditionsNotOnOrAfter = value;
}

	public string GetScopingRequesterIDs()
{
		string result = scopingRequesterIDs;
		return result;
}

	public void SetScopingRequesterIDs(string value)
{
		scopingRequesterIDs = value;
}

	public bool GetUseForceAuthn()
{
		bool result = useForceAuthn;
		return result;
}

	public void SetUseForceAuthn(bool value)
{
		useForceAuthn = value;
}

	/// <summary>
	/// -1 for the proxy count and both service indexes keeps them out of SaveToElement, strings
	/// start empty and flags false. contextRefType and contextComparison stay 0, so no requested
	/// context is written until a reference type is set.
	/// </summary>
	public SAMLAuthnRequestInfo()
{
		nameIDPolicyFormat = "";
		contextClassRefs = "";
		nameIDPolicySPNameQualifier = "";
		scopingProxyCount = -1;
		useIsPassive = false;
		protocolBinding = "";
		scopingIDPListGetComplete = "";
		assertionConsumerServiceURL = "";
		forceAuthn = false;
		isPassive = false;
		attributeConsumingServiceIndex = -1;
		providerName = "";
		nameIDPolicyUseAllowCreate = false;
		conditionsNotBefore = "";
		assertionConsumerServiceIndex = -1;
		nameIDPolicyAllowCreate = false;
		conditionsNotOnOrAfter = "";
		scopingRequesterIDs = "";
		useForceAuthn = false;
}

	public override void cj()
{
		base.cj();
}

	public string NameIDPolicyFormat	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetNameIDPolicyFormat();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetNameIDPolicyFormat(value);
		}
	}

	public string ContextClassRefs	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetContextClassRefs();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetContextClassRefs(value);
		}
	}

	public string NameIDPolicySPNameQualifier	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetNameIDPolicySPNameQualifier();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetNameIDPolicySPNameQualifier(value);
		}
	}

	public int ScopingProxyCount	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetScopingProxyCount();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetScopingProxyCount(value);
		}
	}

	public int ContextComparison	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetContextComparison();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetContextComparison(value);
		}
	}

	public bool UseIsPassive	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetUseIsPassive();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetUseIsPassive(value);
		}
	}

	public string ProtocolBinding	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetProtocolBinding();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetProtocolBinding(value);
		}
	}

	public string ScopingIDPListGetComplete	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetScopingIDPListGetComplete();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetScopingIDPListGetComplete(value);
		}
	}

	public string AssertionConsumerServiceURL	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetAssertionConsumerServiceURL();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetAssertionConsumerServiceURL(value);
		}
	}

	public bool ForceAuthn	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetForceAuthn();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetForceAuthn(value);
		}
	}

	public bool IsPassive	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetIsPassive();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetIsPassive(value);
		}
	}

	public int AttributeConsumingServiceIndex	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetAttributeConsumingServiceIndex();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetAttributeConsumingServiceIndex(value);
		}
	}

	public string ProviderName	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetProviderName();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetProviderName(value);
		}
	}

	public bool NameIDPolicyUseAllowCreate	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetNameIDPolicyUseAllowCreate();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetNameIDPolicyUseAllowCreate(value);
		}
	}

	public string ConditionsNotBefore	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetConditionsNotBefore();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetConditionsNotBefore(value);
		}
	}

	public int AssertionConsumerServiceIndex	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetAssertionConsumerServiceIndex();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetAssertionConsumerServiceIndex(value);
		}
	}

	public bool NameIDPolicyAllowCreate	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetNameIDPolicyAllowCreate();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetNameIDPolicyAllowCreate(value);
		}
	}

	public int ContextRefType	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetContextRefType();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetContextRefType(value);
		}
	}

	public string ConditionsNotOnOrAfter	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetConditionsNotOnOrAfter();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetConditionsNotOnOrAfter(value);
		}
	}

	public string ScopingRequesterIDs	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetScopingRequesterIDs();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetScopingRequesterIDs(value);
		}
	}

	public bool UseForceAuthn	{
		get	{
			SAMLAuthnRequestInfo self = this;
			return self.GetUseForceAuthn();
		}
		set	{
			SAMLAuthnRequestInfo self = this;
			self.SetUseForceAuthn(value);
		}
	}

}
/// <summary>
/// Typed list of sbx200iq items. It follows the same pattern as SAMLAttributeList: blank list and
/// item factories, a cast on read, and a type-checked copy in c(source).
/// </summary>
public class SAMLAssertionConditionsList : sbx200jp, IList	{
	public override sbx200jp a()
{
		sbx200jp result = new SAMLAssertionConditionsList();
		return result;
}

	public override sbx200hl b()
{
		sbx200hl result = new sbx200iq();
		return result;
}

	/// <summary>
	/// Casts the base j(index) entry to sbx200iq. An entry of another type throws
	/// InvalidCastException.
	/// </summary>
	public sbx200iq GetConditions(int index)
{
		SAMLAssertionConditionsList self = this;
		sbx200iq result = (sbx200iq)self.j(index);
		return result;
}

	public SAMLAssertionConditionsList()
{
}

	public override void cj()
{
		base.cj();
}

	public override void c(sbx200jp source)
{
		if (!(((object)source is SAMLAssertionConditionsList))) {
			sbx200jo.c();
		}
		base.c(source);
}

	/// <summary>
	/// The indexer's compiled name becomes SAMLAssertionConditions instead of Item. It reads
	/// through GetConditions.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("SAMLAssertionConditions")]
	public sbx200iq this[int index] => this.GetConditions(index);
}
/// <summary>
/// Typed list of sbx200ir items, built on the same factory, cast and copy pattern as the other list
/// classes.
/// </summary>
public class SAMLIDPEntryList : sbx200jp, IList	{
	public override sbx200jp a()
{
		sbx200jp result = new SAMLIDPEntryList();
		return result;
}

	public override sbx200hl b()
{
		sbx200hl result = new sbx200ir();
		return result;
}

	/// <summary>
	/// Casts the base j(index) entry to sbx200ir. An entry of another type throws
	/// InvalidCastException.
	/// </summary>
	public sbx200ir GetEntry(int index)
{
		SAMLIDPEntryList self = this;
		sbx200ir result = (sbx200ir)self.j(index);
		return result;
}

	public SAMLIDPEntryList()
{
}

	public override void cj()
{
		base.cj();
}

	public override void c(sbx200jp source)
{
		if (!(((object)source is SAMLIDPEntryList))) {
			sbx200jo.c();
		}
		base.c(source);
}

	/// <summary>
	/// The indexer's compiled name becomes SAMLIDPEntrys, spelled as it stands. It reads through
	/// GetEntry.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("SAMLIDPEntrys")]
	public sbx200ir this[int index] => this.GetEntry(index);
}
}
