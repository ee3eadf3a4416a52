using System;
using System.Collections.Generic;
using System.IO;
using SBXMLCore;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSAMLBind;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The Samlwriter component's core, under the names the component calls. It keeps the message the way the SAML
	/// reader core (sbx200e9) reads one, in the same glue objects (request/response items, ID texts, item lists),
	/// and writes them through the library's SAML engine: CreateNew picks the message kind (the component's output
	/// types 1..11), AddAssertion builds an assertion from the Assertion* properties at once (kept for the Response
	/// or, for an authorization decision query, its Evidence), Save builds the protocol element, signs it when Sign is
	/// set, and hands it to the chosen binding (none: the XML text; SOAP, HTTP-Redirect, HTTP-POST; Artifact: the
	/// artifact the Artifact item describes, sent the redirect way).
	/// </summary>
	public class SamlwriterCore : sbx200fa
	{
		protected int outputType;
		protected int binding;
		protected bool addXMLHeader;
		protected bool sign;
		protected string id;
		protected string version;
		protected string issueInstant;
		protected string destination;
		protected string consent;
		protected string inResponseTo;
		protected string artifactResolveQuery;
		protected sbx200s5 issuer;
		protected sbx200s5 subjectID;
		protected sbx200s5 assertionIssuer;
		protected sbx200s5 assertionSubjectID;
		protected sbx200fb artifact;
		protected sbx200fc assertionIDRequest;
		protected sbx200fe authnQuery;
		protected sbx200ff authnRequest;
		protected sbx200fi authzDecisionQuery;
		protected sbx200fj logoutRequest;
		protected sbx200fk manageNameIDRequest;
		protected sbx200fl nameIDMappingRequest;
		protected sbx200fm assertionInfo;
		protected sbx200fp postBinding;
		protected sbx200fq redirectBinding;
		protected sbx200fr response;
		protected sbx200fd assertionAttributes;
		protected sbx200fd attrQueryAttributes;
		protected sbx200fg assertionConditions;
		protected sbx200fg authnRequestConditions;
		protected sbx200fn assertionStatements;
		protected sbx200fo assertionSubjectConfirmations;
		protected sbx200fo subjectConfirmations;
		protected sbx200fh scopingIDPList;
		protected sbx200w signingCertificate;
		protected sbx200w encryptionCertificate;
		protected sbx200w redirectBindingCertificate;
		protected sbx200u signingChain;
		/// <summary>The assertions added so far, as the engine's elements, in message order.</summary>
		protected List<TElSAMLAssertionType> assertions;

		public SamlwriterCore(object owner, object syncObj) : base(owner, syncObj)
		{
			outputType = 0;
			binding = 0;
			addXMLHeader = true;
			sign = false;
			issuer = new sbx200s5();
			subjectID = new sbx200s5();
			assertionIssuer = new sbx200s5();
			assertionSubjectID = new sbx200s5();
			artifact = new sbx200fb();
			assertionIDRequest = new sbx200fc();
			authnQuery = new sbx200fe();
			authnRequest = new sbx200ff();
			authzDecisionQuery = new sbx200fi();
			logoutRequest = new sbx200fj();
			manageNameIDRequest = new sbx200fk();
			nameIDMappingRequest = new sbx200fl();
			assertionInfo = new sbx200fm();
			postBinding = new sbx200fp();
			redirectBinding = new sbx200fq();
			response = new sbx200fr();
			assertionAttributes = new sbx200fd();
			attrQueryAttributes = new sbx200fd();
			assertionConditions = new sbx200fg();
			authnRequestConditions = new sbx200fg();
			assertionStatements = new sbx200fn();
			assertionSubjectConfirmations = new sbx200fo();
			subjectConfirmations = new sbx200fo();
			scopingIDPList = new sbx200fh();
			signingChain = new sbx200u();
			assertions = new List<TElSAMLAssertionType>();
			ResetMessage();
			SBXMLSAMLCore.__Global.Initialize();
		}

		// ---- component plumbing ----

		/// <summary>Takes the error an event handler of the component raised (kept as the core's reported error).</summary>
		public void HandleException(sbx200n error) { a(error); }
		public string GetProfile() { return dv(); }
		public void SetProfile(string value) { ad(value); }
		public bool CompareIDs(string ID1, string ID2) { return b(ID1, ID2); }
		public string GetIDProp(string ID, string propName) { return a(ID, propName); }

		// ---- message properties ----

		public int GetOutputType() { return outputType; }
		public int GetBinding() { return binding; }

		/// <summary>Binding as the component's constant: 0 none, 1 SOAP, 2 PAOS, 3 Redirect, 4 POST, 5 Artifact.</summary>
		public void SetBinding(int value)
		{
			if (value < 0 || value > 5)
			{
				throw new sbx200n(30408706, "Invalid binding type");
			}
			binding = value;
		}

		public bool GetAddXMLHeader() { return addXMLHeader; }
		public void SetAddXMLHeader(bool value) { addXMLHeader = value; }
		public bool GetSign() { return sign; }
		public void SetSign(bool value) { sign = value; }
		public string GetID() { return id; }
		public void SetID(string value) { id = value ?? ""; }
		public string GetVersion() { return version; }
		public void SetVersion(string value) { version = value ?? ""; }
		public string GetIssueInstant() { return issueInstant; }
		public void SetIssueInstant(string value) { issueInstant = value ?? ""; }
		public string GetDestination() { return destination; }
		public void SetDestination(string value) { destination = value ?? ""; }
		public string GetConsent() { return consent; }
		public void SetConsent(string value) { consent = value ?? ""; }
		public string GetInResponseTo() { return inResponseTo; }
		public void SetInResponseTo(string value) { inResponseTo = value ?? ""; }
		public string GetArtifactResolveQuery() { return artifactResolveQuery; }
		public void SetArtifactResolveQuery(string value) { artifactResolveQuery = value ?? ""; }

		// ID texts ("Format=..;Value=..", parsed by the SAML core base's class reference)
		public string GetIssuer() { return issuer.ToString(); }
		public void SetIssuer(string value) { SetIDText(issuer, value); }
		public string GetSubjectID() { return subjectID.ToString(); }
		public void SetSubjectID(string value) { SetIDText(subjectID, value); }
		public string GetAssertionIssuer() { return assertionIssuer.ToString(); }
		public void SetAssertionIssuer(string value) { SetIDText(assertionIssuer, value); }
		public string GetAssertionSubjectID() { return assertionSubjectID.ToString(); }
		public void SetAssertionSubjectID(string value) { SetIDText(assertionSubjectID, value); }

		protected static void SetIDText(sbx200s5 target, string value)
		{
			// the parser leaves the ID as it is for an empty text, so an empty text clears it here
			if (sbx200jo.y(value))
			{
				target.c();
				return;
			}
			sbx200fa.ot.cwu.a(value, target);
		}

		// items (the component wraps the object itself, so changes through the wrapper reach the message)
		public sbx200fb GetArtifact() { return artifact; }
		public void SetArtifact(sbx200fb value)
		{
			if (value == null)
			{
				artifact.Reset();
			}
			else if (value != artifact)
			{
				artifact.j(value);
			}
		}

		public sbx200fc GetAssertionIDRequest() { return assertionIDRequest; }
		public sbx200fm GetAssertionInfo() { return assertionInfo; }
		public sbx200fe GetAuthnQuery() { return authnQuery; }
		public sbx200ff GetAuthnRequest() { return authnRequest; }
		public sbx200fi GetAuthzDecisionQuery() { return authzDecisionQuery; }
		public sbx200fj GetLogoutRequest() { return logoutRequest; }
		public sbx200fk GetManageNameIDRequest() { return manageNameIDRequest; }
		public sbx200fl GetNameIDMappingRequest() { return nameIDMappingRequest; }
		public sbx200fp GetPOSTBinding() { return postBinding; }
		public sbx200fq GetRedirectBinding() { return redirectBinding; }
		public sbx200fr GetResponse() { return response; }

		// lists (a list set is copied item by item into the core's own list; null empties it)
		public sbx200fd GetAssertionAttributes() { return assertionAttributes; }
		public void SetAssertionAttributes(sbx200fd value) { CopyList(assertionAttributes, value); }
		public sbx200fd GetAttrQueryAttributes() { return attrQueryAttributes; }
		public void SetAttrQueryAttributes(sbx200fd value) { CopyList(attrQueryAttributes, value); }
		public sbx200fg GetAssertionConditions() { return assertionConditions; }
		public void SetAssertionConditions(sbx200fg value) { CopyList(assertionConditions, value); }
		public sbx200fg GetAuthnRequestConditions() { return authnRequestConditions; }
		public void SetAuthnRequestConditions(sbx200fg value) { CopyList(authnRequestConditions, value); }
		public sbx200fn GetAssertionStatements() { return assertionStatements; }
		public void SetAssertionStatements(sbx200fn value) { CopyList(assertionStatements, value); }
		public sbx200fo GetAssertionSubjectConfirmations() { return assertionSubjectConfirmations; }
		public void SetAssertionSubjectConfirmations(sbx200fo value) { CopyList(assertionSubjectConfirmations, value); }
		public sbx200fo GetSubjectConfirmations() { return subjectConfirmations; }
		public void SetSubjectConfirmations(sbx200fo value) { CopyList(subjectConfirmations, value); }
		public sbx200fh GetAuthnRequestScopingIDPList() { return scopingIDPList; }
		public void SetAuthnRequestScopingIDPList(sbx200fh value) { CopyList(scopingIDPList, value); }
		public sbx200u GetSigningChain() { return signingChain; }
		public void SetSigningChain(sbx200u value) { CopyList(signingChain, value); }

		protected static void CopyList(sbx200jp target, sbx200jp source)
		{
			if (source == null)
			{
				target.Clear();
			}
			else
			{
				target.c(source);
			}
		}

		// certificates (a copy is kept, as the reader core keeps its certificates)
		public sbx200w GetSigningCertificate() { return signingCertificate; }
		public void SetSigningCertificate(sbx200w value) { signingCertificate = CopyCertificate(value); }
		public sbx200w GetEncryptionCertificate() { return encryptionCertificate; }
		public void SetEncryptionCertificate(sbx200w value) { encryptionCertificate = CopyCertificate(value); }
		public sbx200w GetRedirectBindingCertificate() { return redirectBindingCertificate; }
		public void SetRedirectBindingCertificate(sbx200w value) { redirectBindingCertificate = CopyCertificate(value); }

		protected static sbx200w CopyCertificate(sbx200w value)
		{
			if (value == null)
			{
				return null;
			}
			sbx200w copy = new sbx200w();
			copy.j((sbx200hl)value);
			return copy;
		}

		// ---- methods ----

		/// <summary>
		/// Starts a new message of the given output type (0 none .. 11 response): a fresh ID, the current time as issue
		/// instant, version 2.0, empty header, items and assertion set. Certificates, binding settings and Sign stay.
		/// </summary>
		public void CreateNew(int outputType)
		{
			if (outputType < 0 || outputType > 11)
			{
				throw new sbx200n(1048580, "Invalid value");
			}
			ResetMessage();
			this.outputType = outputType;
		}

		protected void ResetMessage()
		{
			outputType = 0;
			id = SBXMLSAMLCore.__Global.GenerateID();
			version = "2.0";
			issueInstant = sbx200jo.d(SBUtils.__Global.UTCNow());
			destination = "";
			consent = "";
			inResponseTo = "";
			artifactResolveQuery = "";
			issuer.c();
			subjectID.c();
			subjectConfirmations.Clear();
			attrQueryAttributes.Clear();
			authnRequestConditions.Clear();
			scopingIDPList.Clear();
			assertionIDRequest.j(new sbx200fc());
			authnQuery.j(new sbx200fe());
			authnRequest.j(new sbx200ff());
			authzDecisionQuery.j(new sbx200fi());
			logoutRequest.j(new sbx200fj());
			manageNameIDRequest.j(new sbx200fk());
			nameIDMappingRequest.j(new sbx200fl());
			response.j(new sbx200fr());
			artifact.Reset();
			assertions.Clear();
			ClearAssertion();
		}

		/// <summary>Empties the Assertion* properties, ready for the next assertion.</summary>
		public void ClearAssertion()
		{
			assertionInfo.c();
			assertionIssuer.c();
			assertionSubjectID.c();
			assertionSubjectConfirmations.Clear();
			assertionConditions.Clear();
			assertionStatements.Clear();
			assertionAttributes.Clear();
		}

		public int GetAssertionCount() { return assertions.Count; }

		/// <summary>Adds the assertion the Assertion* properties describe to the message; returns its index.</summary>
		public int AddAssertion()
		{
			if (outputType != 5 && outputType != 11)
			{
				// only a response and an authorization decision query (its evidence) carry assertions
				throw new sbx200n(1048580, "The message type carries no assertions");
			}
			if (outputType == 11 && assertionInfo.AssertionType != 2 && assertionInfo.AssertionType != 3)
			{
				// a Response holds assertions and encrypted assertions only; references go into Evidence or Advice
				throw new sbx200n(1048580, "A response carries no assertion references");
			}
			TElSAMLAssertionType assertion = BuildAssertion();
			assertions.Add(assertion);
			return assertions.Count - 1;
		}

		/// <summary>Adds the assertion the Assertion* properties describe to the Advice of the assertion at the index; returns its index there.</summary>
		public int AddAdviceAssertion(int assertionIndex)
		{
			TElSAMLAssertionElement target = AdviceHolder(assertionIndex);
			TElSAMLAssertionType advice = BuildAssertion();
			if (target.Advice == null)
			{
				target.Advice = new TElSAMLAdviceElement();
			}
			return target.Advice.AddAssertion(advice);
		}

		/// <summary>Drops the whole Advice of the assertion at the index.</summary>
		public void RemoveAdvice(int assertionIndex)
		{
			AdviceHolder(assertionIndex).Advice = null;
		}

		public void RemoveAdviceAssertion(int assertionIndex, int adviceAssertionIndex)
		{
			TElSAMLAssertionElement target = AdviceHolder(assertionIndex);
			if (target.Advice == null || adviceAssertionIndex < 0 || adviceAssertionIndex >= target.Advice.AssertionCount)
			{
				throw new sbx200n(1048580, "Invalid advice assertion index");
			}
			target.Advice.RemoveAssertion(adviceAssertionIndex);
		}

		public void RemoveAssertion(int assertionIndex)
		{
			CheckAssertionIndex(assertionIndex);
			assertions.RemoveAt(assertionIndex);
		}

		public void RemoveAllAssertions()
		{
			assertions.Clear();
		}

		protected void CheckAssertionIndex(int assertionIndex)
		{
			if (assertionIndex < 0 || assertionIndex >= assertions.Count)
			{
				throw new sbx200n(1048580, "Invalid assertion index");
			}
		}

		/// <summary>The assertion at the index, which must be a full assertion (references have no Advice).</summary>
		protected TElSAMLAssertionElement AdviceHolder(int assertionIndex)
		{
			CheckAssertionIndex(assertionIndex);
			TElSAMLAssertionElement target = assertions[assertionIndex] as TElSAMLAssertionElement;
			if (target == null)
			{
				throw new sbx200n(1048580, "The assertion is a reference and has no advice");
			}
			return target;
		}

		/// <summary>
		/// The assertion of the Assertion* properties: AssertionInfo.AssertionType 0 an ID reference, 1 a URI
		/// reference, 2 an assertion (signed when AssertionInfo.Signed), 3 an assertion encrypted for the encryption
		/// certificate.
		/// </summary>
		protected TElSAMLAssertionType BuildAssertion()
		{
			int type = assertionInfo.AssertionType;
			if (type == 0)
			{
				TElSAMLAssertionIDRefElement reference = new TElSAMLAssertionIDRefElement();
				reference.Value = assertionInfo.IDRef;
				return reference;
			}
			if (type == 1)
			{
				TElSAMLAssertionURIRefElement reference = new TElSAMLAssertionURIRefElement();
				reference.Value = assertionInfo.URIRef;
				return reference;
			}
			if (type != 2 && type != 3)
			{
				throw new sbx200n(1048580, "Invalid value");
			}
			if (type == 3 && encryptionCertificate == null)
			{
				throw new sbx200n(1048578, "No encryption certificate provided");
			}
			if (type == 2 && assertionInfo.Signed && signingCertificate == null)
			{
				throw new sbx200n(1048578, "No signing certificate provided");
			}

			TElSAMLAssertionElement assertion = type == 3 ? new TElSAMLEncryptedAssertionElement() : new TElSAMLAssertionElement();
			assertion.Version = sbx200jo.y(assertionInfo.Version) ? "2.0" : assertionInfo.Version;
			assertion.ID = sbx200jo.y(assertionInfo.ID) ? SBXMLSAMLCore.__Global.GenerateID() : assertionInfo.ID;
			assertion.IssueInstant = sbx200jo.y(assertionInfo.IssueInstant) ? SBUtils.__Global.UTCNow() : sbx200jo.w(assertionInfo.IssueInstant);
			assertion.Issuer = new TElSAMLIssuerElement();
			assertionIssuer.b(assertion.Issuer, null);
			if (!assertionSubjectID.m() || assertionSubjectConfirmations.Count > 0)
			{
				assertion.Subject = BuildSubject(assertionSubjectID, assertionSubjectConfirmations);
			}
			if (assertionConditions.Count > 0 || !sbx200jo.y(assertionInfo.ConditionsNotBefore) || !sbx200jo.y(assertionInfo.ConditionsNotOnOrAfter))
			{
				assertion.Conditions = new TElSAMLConditionsElement();
				assertion.Conditions.NotBefore = sbx200jo.w(assertionInfo.ConditionsNotBefore);
				assertion.Conditions.NotOnOrAfter = sbx200jo.w(assertionInfo.ConditionsNotOnOrAfter);
				AddConditions(assertion.Conditions, assertionConditions);
			}
			AddStatements(assertion);

			if (type == 3)
			{
				TElSAMLEncryptionHandler encryption = new TElSAMLEncryptionHandler();
				encryption.Certificate = encryptionCertificate.NativeCertificate;
				assertion.Handler = encryption;
			}
			else if (assertionInfo.Signed)
			{
				assertion.Signed = true;
				assertion.Handler = CreateSignatureHandler();
			}
			return assertion;
		}

		/// <summary>
		/// The statements in list order. The attributes go into the attribute statement their StatementIndex names;
		/// those whose index names no attribute statement go into the first one, made at the end when there is none.
		/// </summary>
		protected void AddStatements(TElSAMLAssertionElement assertion)
		{
			TElSAMLAttributeStatementElement firstAttributeStatement = null;
			List<int> placed = new List<int>();
			for (int statementIndex = 0; statementIndex < assertionStatements.Count; statementIndex++)
			{
				TElSAMLStatementAbstractType statement = assertionStatements.a(statementIndex).a((TElSAMLSecurityHandler)null);
				if (statement == null)
				{
					throw new sbx200n(1048580, "Invalid value");
				}
				TElSAMLAttributeStatementElement attributeStatement = statement as TElSAMLAttributeStatementElement;
				if (attributeStatement != null)
				{
					if (firstAttributeStatement == null)
					{
						firstAttributeStatement = attributeStatement;
					}
					for (int attributeIndex = 0; attributeIndex < assertionAttributes.Count; attributeIndex++)
					{
						if (assertionAttributes.GetAttribute(attributeIndex).StatementIndex == statementIndex)
						{
							AddAttribute(attributeStatement, assertionAttributes.GetAttribute(attributeIndex));
							placed.Add(attributeIndex);
						}
					}
				}
				assertion.AddStatement(statement);
			}
			for (int attributeIndex = 0; attributeIndex < assertionAttributes.Count; attributeIndex++)
			{
				if (placed.Contains(attributeIndex))
				{
					continue;
				}
				if (firstAttributeStatement == null)
				{
					firstAttributeStatement = new TElSAMLAttributeStatementElement();
					assertion.AddStatement(firstAttributeStatement);
				}
				AddAttribute(firstAttributeStatement, assertionAttributes.GetAttribute(attributeIndex));
			}
		}

		protected static void AddAttribute(TElSAMLAttributeStatementElement statement, sbx200in attribute)
		{
			TElSAMLAttributeElement element = new TElSAMLAttributeElement();
			attribute.SaveTo(element, null);
			statement.AddAttribute(element);
		}

		protected static void AddConditions(TElSAMLConditionsElement conditions, sbx200fg list)
		{
			for (int index = 0; index < list.Count; index++)
			{
				TElSAMLConditionAbstractType condition = list.GetConditions(index).c();
				if (condition == null)
				{
					throw new sbx200n(1048580, "Invalid value");
				}
				conditions.AddCondition(condition);
			}
		}

		/// <summary>A Subject of the ID (a name ID, when set) and the confirmations, in list order.</summary>
		protected static TElSAMLSubjectElement BuildSubject(sbx200s5 subjectName, sbx200fo confirmations)
		{
			TElSAMLSubjectElement subject = new TElSAMLSubjectElement();
			if (!subjectName.m())
			{
				subject.ID = new TElSAMLNameIDElement();
				subjectName.b(subject.ID, null);
			}
			for (int index = 0; index < confirmations.Count; index++)
			{
				int position = subject.AddSubjectConfirmation();
				confirmations.a(index).b(subject[position], null);
			}
			return subject;
		}

		/// <summary>An enveloped-signature handler for the signing certificate, the signing chain in its KeyInfo.</summary>
		protected TElSAMLSignatureHandler CreateSignatureHandler()
		{
			TElSAMLSignatureHandler handler = new TElSAMLSignatureHandler();
			handler.Certificate = signingCertificate.NativeCertificate;
			if (signingChain.Count > 0)
			{
				SBCustomCertStorage.TElMemoryCertStorage chain = new SBCustomCertStorage.TElMemoryCertStorage();
				for (int index = 0; index < signingChain.Count; index++)
				{
					chain.Add(signingChain.a(index).NativeCertificate, false);
				}
				handler.CertStorage = chain;
			}
			return handler;
		}

		/// <summary>The protocol element of the message, its header and the parts of its kind filled in.</summary>
		protected TElSAMLElement BuildMessage(TElXMLDOMDocument document)
		{
			TElSAMLElement message;
			switch (outputType)
			{
				case 1:
				{
					TElSAMLAssertionIDRequestElement request = new TElSAMLAssertionIDRequestElement();
					assertionIDRequest.SaveToElement(request);
					message = request;
					break;
				}
				case 2:
				{
					TElSAMLSubjectQueryElement query = new TElSAMLSubjectQueryElement();
					query.Subject = BuildSubject(subjectID, subjectConfirmations);
					message = query;
					break;
				}
				case 3:
				{
					TElSAMLAuthnQueryElement query = new TElSAMLAuthnQueryElement();
					query.Subject = BuildSubject(subjectID, subjectConfirmations);
					authnQuery.SaveToElement(query);
					message = query;
					break;
				}
				case 4:
				{
					TElSAMLAttributeQueryElement query = new TElSAMLAttributeQueryElement();
					query.Subject = BuildSubject(subjectID, subjectConfirmations);
					for (int index = 0; index < attrQueryAttributes.Count; index++)
					{
						int position = query.AddAttribute();
						attrQueryAttributes.GetAttribute(index).SaveTo(query[position], null);
					}
					message = query;
					break;
				}
				case 5:
				{
					TElSAMLAuthzDecisionQueryElement query = new TElSAMLAuthzDecisionQueryElement();
					query.Subject = BuildSubject(subjectID, subjectConfirmations);
					authzDecisionQuery.b(query);
					if (assertions.Count > 0)
					{
						query.Evidence = new TElSAMLEvidenceElement();
						foreach (TElSAMLAssertionType assertion in assertions)
						{
							query.Evidence.AddAssertion(assertion);
						}
					}
					message = query;
					break;
				}
				case 6:
				{
					TElSAMLAuthnRequestElement request = new TElSAMLAuthnRequestElement();
					authnRequest.SaveToElement(authnRequestConditions, request);
					if (!subjectID.m() || subjectConfirmations.Count > 0)
					{
						request.Subject = BuildSubject(subjectID, subjectConfirmations);
					}
					// the request item writes the time bounds of the conditions; their entries are added here
					if (request.Conditions != null)
					{
						AddConditions(request.Conditions, authnRequestConditions);
					}
					if (scopingIDPList.Count > 0)
					{
						if (request.Scoping == null)
						{
							// the item made none: its proxy count is "not set" (negative) and it names no requester
							request.Scoping = new TElSAMLScopingElement();
						}
						if (request.Scoping.IDPList == null)
						{
							// a new Scoping element has no IDPList
							request.Scoping.IDPList = new TElSAMLIDPListElement();
							request.Scoping.IDPList.GetComplete = authnRequest.GetScopingIDPListGetComplete();
						}
						for (int index = 0; index < scopingIDPList.Count; index++)
						{
							int position = request.Scoping.IDPList.AddIDPEntry();
							scopingIDPList.GetEntry(index).b(request.Scoping.IDPList[position]);
						}
					}
					message = request;
					break;
				}
				case 7:
				{
					TElSAMLManageNameIDRequestElement request = new TElSAMLManageNameIDRequestElement();
					manageNameIDRequest.b(request, null);
					message = request;
					break;
				}
				case 8:
				{
					TElSAMLLogoutRequestElement request = new TElSAMLLogoutRequestElement();
					logoutRequest.b(request, null);
					message = request;
					break;
				}
				case 9:
				{
					TElSAMLNameIDMappingRequestElement request = new TElSAMLNameIDMappingRequestElement();
					nameIDMappingRequest.b(request, null);
					message = request;
					break;
				}
				case 10:
				{
					TElSAMLArtifactResolveElement request = new TElSAMLArtifactResolveElement();
					request.Artifact = artifactResolveQuery;
					message = request;
					break;
				}
				case 11:
				{
					message = BuildResponse(document);
					break;
				}
				default:
					throw new sbx200n(30408710, "No message has been created");
			}

			TElSAMLRequestAbstractType requestHeader = message as TElSAMLRequestAbstractType;
			if (requestHeader != null)
			{
				requestHeader.ID = id;
				requestHeader.Version = version;
				requestHeader.IssueInstant = sbx200jo.y(issueInstant) ? SBUtils.__Global.UTCNow() : sbx200jo.w(issueInstant);
				requestHeader.Destination = destination;
				requestHeader.Consent = consent;
				if (!issuer.m())
				{
					requestHeader.Issuer = new TElSAMLIssuerElement();
					issuer.b(requestHeader.Issuer, null);
				}
			}
			else
			{
				TElSAMLStatusResponseType responseHeader = (TElSAMLStatusResponseType)message;
				responseHeader.ID = id;
				responseHeader.Version = version;
				responseHeader.IssueInstant = sbx200jo.y(issueInstant) ? SBUtils.__Global.UTCNow() : sbx200jo.w(issueInstant);
				responseHeader.Destination = destination;
				responseHeader.Consent = consent;
				responseHeader.InResponseTo = inResponseTo;
				if (!issuer.m())
				{
					responseHeader.Issuer = new TElSAMLIssuerElement();
					issuer.b(responseHeader.Issuer, null);
				}
			}

			if (sign)
			{
				if (signingCertificate == null)
				{
					throw new sbx200n(1048578, "No signing certificate provided");
				}
				message.Handler = CreateSignatureHandler();
				if (requestHeader != null)
				{
					requestHeader.Signed = true;
				}
				else
				{
					((TElSAMLStatusResponseType)message).Signed = true;
				}
			}
			return message;
		}

		/// <summary>The response of the Response item's kind: 0 a Response with the assertions, 1 an ArtifactResponse carrying the item's XML, 2 a NameIDMappingResponse.</summary>
		protected TElSAMLStatusResponseType BuildResponse(TElXMLDOMDocument document)
		{
			TElSAMLStatusResponseType result;
			if (response.ResponseType == 1)
			{
				TElSAMLArtifactResponseElement artifactResponse = new TElSAMLArtifactResponseElement();
				if (!sbx200jo.y(response.OptionalElement))
				{
					artifactResponse.Optional = SBXMLUtils.__Global.ParseElementFromXMLString(response.OptionalElement, document);
				}
				result = artifactResponse;
			}
			else if (response.ResponseType == 2)
			{
				result = new TElSAMLNameIDMappingResponseElement();
			}
			else
			{
				TElSAMLResponseElement plain = new TElSAMLResponseElement();
				foreach (TElSAMLAssertionType assertion in assertions)
				{
					plain.AddAssertion(assertion);
				}
				result = plain;
			}
			response.b(result, null);
			return result;
		}

		/// <summary>The message through the chosen binding, as text.</summary>
		public string Save()
		{
			if (binding == 5)
			{
				return SaveArtifact();
			}
			TElXMLDOMDocument document = new TElXMLDOMDocument();
			TElSAMLElement message = BuildMessage(document);
			document.AppendChild(message.SaveToXML(document));
			bool isRequest = message is TElSAMLRequestAbstractType;
			switch (binding)
			{
				case 0:
				{
					// a new document writes the declaration for its version; none is written without one
					document.Version = addXMLHeader ? "1.0" : "";
					using (MemoryStream buffer = new MemoryStream())
					{
						document.SaveToStream(buffer);
						return SBStrUtils.__Global.UTF8ToStr(buffer.ToArray());
					}
				}
				case 1:
				{
					TElSAMLSOAPBinding soap = new TElSAMLSOAPBinding();
					return isRequest ? soap.SaveRequest(document) : soap.SaveResponse(document);
				}
				case 3:
				{
					TElSAMLRedirectBinding redirect = CreateRedirectBinding();
					string result = isRequest ? redirect.SaveRequest(document) : redirect.SaveResponse(document);
					redirectBinding.URL = redirect.URL;
					return result;
				}
				case 4:
				{
					TElSAMLPOSTBinding post = new TElSAMLPOSTBinding();
					post.URL = postBinding.URL;
					post.RelayState = postBinding.RelayState;
					if (!sbx200jo.y(postBinding.FormTemplate))
					{
						post.FormTemplate = postBinding.FormTemplate;
					}
					post.Mode = sbx200ss.b(postBinding.Mode);
					if (post.Mode == TSBSAMLPOSTBindingMode.spmClient)
					{
						// the client form posts the Body as it is: the message goes into it, encoded as the server
						// form encodes it (canonical XML, Base64)
						post.Body = SBEncoding.__Global.Base64EncodeArray(SBStrUtils.__Global.StrToUTF8(document.DocumentElement.GetOuterXMLCanonical(1)), false);
					}
					string result = isRequest ? post.SaveRequest(document) : post.SaveResponse(document);
					postBinding.Body = post.Body;
					return result;
				}
				default:
					// the engine has no PAOS binding
					throw new sbx200n(30408706, "Invalid binding type");
			}
		}

		/// <summary>
		/// The redirect binding of the RedirectBinding item. It signs the query when the item asks for it (Sign or
		/// ForceSign), with the key of the redirect binding certificate.
		/// </summary>
		protected TElSAMLRedirectBinding CreateRedirectBinding()
		{
			TElSAMLRedirectBinding redirect = new TElSAMLRedirectBinding();
			redirect.URL = redirectBinding.URL;
			redirect.RelayState = redirectBinding.RelayState;
			if (!sbx200jo.y(redirectBinding.Encoding))
			{
				redirect.Encoding = redirectBinding.Encoding;
			}
			if (!sbx200jo.y(redirectBinding.SignatureAlgorithm))
			{
				redirect.SignatureAlg = redirectBinding.SignatureAlgorithm;
			}
			if (redirectBinding.Sign || redirectBinding.ForceSign)
			{
				if (redirectBindingCertificate == null)
				{
					throw new sbx200n(1048578, "No certificate provided");
				}
				redirect.KeyMaterial = redirectBindingCertificate.NativeCertificate.KeyMaterial;
				redirect.ForceSign = true;
			}
			return redirect;
		}

		/// <summary>
		/// The artifact of the Artifact item, sent the redirect way (the redirect item's URL and relay state). A source
		/// ID missing is made from the item's URI (with a random message handle); a message handle missing is random.
		/// The item then holds the artifact sent.
		/// </summary>
		protected string SaveArtifact()
		{
			TElSAMLArtifact samlArtifact = new TElSAMLArtifact();
			byte[] sourceID = artifact.GetSourceID();
			if ((sourceID == null || sourceID.Length == 0) && !sbx200jo.y(artifact.GetURI()))
			{
				samlArtifact.Initialize(artifact.GetURI());
			}
			else
			{
				samlArtifact.SourceID = sourceID;
			}
			byte[] messageHandle = artifact.GetMessageHandle();
			if (messageHandle != null && messageHandle.Length > 0)
			{
				samlArtifact.MessageHandle = messageHandle;
			}
			else if (samlArtifact.MessageHandle == null || samlArtifact.MessageHandle.Length == 0)
			{
				samlArtifact.MessageHandle = System.Security.Cryptography.RandomNumberGenerator.GetBytes(20);
			}
			samlArtifact.EndPointIndex = (ushort)artifact.GetEndpointIndex();
			byte[] encoded = new byte[0];
			int size = 0;
			samlArtifact.SaveToBuffer(ref encoded, ref size);
			encoded = new byte[size];
			samlArtifact.SaveToBuffer(ref encoded, ref size);
			string uri = artifact.GetURI();
			artifact.LoadFromArtifact(samlArtifact);
			artifact.SetURI(uri);
			TElSAMLRedirectBinding redirect = new TElSAMLRedirectBinding();
			redirect.URL = redirectBinding.URL;
			redirect.RelayState = redirectBinding.RelayState;
			return redirect.SaveArtifact(encoded);
		}

		public byte[] SaveBytes()
		{
			return SBStrUtils.__Global.StrToUTF8(Save());
		}

		public void SaveFile(string fileName)
		{
			File.WriteAllBytes(fileName, SaveBytes());
		}

		public void SaveStream(Stream outStream)
		{
			byte[] data = SaveBytes();
			outStream.Write(data, 0, data.Length);
		}
	}
}
