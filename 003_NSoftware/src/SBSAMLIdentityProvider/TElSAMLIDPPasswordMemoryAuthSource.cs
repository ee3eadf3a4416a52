/*
 * Keeps SAML identity-provider accounts in memory. Each ID maps to a TElSAMLIDRecord that holds an
 * auth token, an email and a dictionary of name identifiers keyed by format. Every dictionary
 * access in these methods takes the shared-resource lock for read or write and releases it in a
 * finally block, so an exception cannot leave it held. Add fills the store, and Check compares a
 * presented token with the stored one. Get/SetIdentifier and Get/SetAttribute read or change
 * per-account data. Only the IDPEmail attribute is answered from the store; other attributes go to
 * the OnGetAttribute and OnSetAttribute handlers.
 */
using System;
using System.Collections.Generic;
using SBUtils;
using SBStrUtils;
using SBHTTPSrvTypes;
using SBHTTPSServer;
using SBHTTPSCommon;
using SBX509;
using SBXMLUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSAMLBind;
using SBXMLSAMLAssert;
using SBXMLSAMLMetadata;
using SBSAMLIdentityProvider;
using SBSAMLIdPBind;
using SBSAMLIdPProtocol;
using SBX509Utils;
using SBConstants;
using SBASN1Tree;
using SBCustomCryptoProvider;
using SBHTTPSrv;
using SBSRPCommon;
using SBException;
using SBSharedResource;
using SBDictionary;

namespace SBSAMLIdentityProvider
{
	#region Class TElSAMLIDPPasswordMemoryAuthSource

	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSAMLIDPPasswordMemoryAuthSource : TElSAMLIDPCustomAuthSource
	{
#pragma warning restore CS1591

		/// <summary>
		/// Guards FDict for the lookups and changes below; every WaitToRead or WaitToWrite is
		/// paired with Done in a finally block.
		/// </summary>
		protected SBSharedResource.TElSharedResource FLock;
		/// <summary>
		/// Maps account ID to TElSAMLIDRecord; values are read back with 'as', so a missing entry
		/// and a value of another type both come back null and count as an unknown account.
		/// </summary>
		protected SBDictionary.TElDictionary FDict;
		/// <summary>
		/// Name-ID formats that SetIdentifier accepts; GetSupportedIdentifierTypes returns this
		/// same array, so writing into the returned array changes what SetIdentifier accepts.
		/// </summary>
		protected System.String[] FSupportedIdentTypes;
		protected TSBSAMLIDPGetAttributeEvent FOnGetAttribute;
		protected TSBSAMLIDPSetAttributeEvent FOnSetAttribute;

		protected void DoDeleteValue(System.Object Sender, System.Object Value)
		{
			SBUtils.__Global.FreeAndNil(ref Value ); 
		}

		public TElSAMLIDPPasswordMemoryAuthSource()
		{
			// Three formats are accepted: persistent, transient and email; SetIdentifier rejects
			// any other Format string.
			SBUtils.__Global.SetLength(ref FSupportedIdentTypes, 3);
			FSupportedIdentTypes[0] = "urn:oasis:names:tc:SAML:2.0:nameid-format:persistent";
			FSupportedIdentTypes[1] = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
			FSupportedIdentTypes[2] = "urn:oasis:names:tc:SAML:2.0:nameid-format:email";
			FLock = new SBSharedResource.TElSharedResource();
			FDict = new SBDictionary.TElDictionary();
		}

		/// <summary>
		/// Frees the dictionary, then the lock; FreeAndNil leaves obj null, so both fields end up
		/// null.
		/// </summary>
		public override void Destroy()
		{
			System.Object obj = FDict;
			SBUtils.__Global.FreeAndNil(ref obj);
			FDict = obj as SBDictionary.TElDictionary;
			obj = FLock;
			SBUtils.__Global.FreeAndNil(ref obj);
			FLock = obj as SBSharedResource.TElSharedResource;
		}

		public override System.String[] GetSupportedIdentifierTypes()
		{
			return FSupportedIdentTypes;
		}

		/// <summary>
		/// Returns the identifier stored under Format for account ID, or the empty string when the
		/// account is unknown, the format has no entry, or the stored value is not a string.
		/// </summary>
		public override System.String GetIdentifier(System.String ID, System.String Format)
		{
			SBDictionary.TElDictionary ids;
			System.Object id1;
			System.String result = SBStrUtils.__Global.EmptyString;
			FLock.WaitToRead();
			try
			{
				TElSAMLIDRecord rec = FDict.GetItem(ID) as TElSAMLIDRecord;
				if (rec != null)
				{
					ids = rec.Identifiers;
					id1 = ids.GetItem(Format);
					if (id1 != null)
						result = id1 as System.String; 
				}
			}
			finally
			{
				FLock.Done();
			}
			return result;
		}

		public override void SetIdentifier(System.String ID, System.String Format, System.String Value)
		{
			SBDictionary.TElDictionary ids;
			bool supports = false;
			// The format check runs before any lock is taken; a Format outside the three set in
			// the constructor throws EElSAMLError and leaves the store untouched.
			int count = (FSupportedIdentTypes != null) ? FSupportedIdentTypes.Length : 0;
			for (int i = 0; i < count; i++)
			{
				if (SBStrUtils.__Global.StringEquals(FSupportedIdentTypes[i], Format)) 
				{
					supports = true;
					break;
				}
			}
			if (!supports) 
				throw new SBXMLSAMLCore.EElSAMLError("Identifier type if not supported by the storage"); 
			FLock.WaitToWrite();
			try
			{
				// If ID has no record, the value is dropped without an error, so identifiers
				// attach only to accounts already added.
				TElSAMLIDRecord rec = FDict.GetItem(ID) as TElSAMLIDRecord;
				if (rec != null)
				{
					ids = rec.Identifiers;
					ids.Add(Format, Value);
				}
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Returns a new attribute element; null when IDPEmail is asked for an unknown account, or
		/// when another name is asked and no OnGetAttribute handler is attached.
		/// </summary>
		public override SBXMLSAMLCore.TElSAMLAttributeElement GetAttribute(System.String ID, System.String Format, SBXMLSAMLCore.TElSAMLAttributeElement Attribute)
		{
			SBXMLSAMLCore.TElSAMLAttributeElement result = null;
			if (SBStrUtils.__Global.StringEquals(Attribute.Name, "IDPEmail"))
			{
				FLock.WaitToRead();
				try
				{
					TElSAMLIDRecord rec = FDict.GetItem(ID) as TElSAMLIDRecord;
					if (rec != null)
					{
						result = new SBXMLSAMLCore.TElSAMLAttributeElement();
						result.Name = "IDPEmail";
						result[result.AddValue()].Value = rec.Email ;
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				if (FOnGetAttribute != null)
			{
				// The handler gets an empty element to fill; that element is returned even if the
				// handler adds nothing.
				result = new SBXMLSAMLCore.TElSAMLAttributeElement();
				FOnGetAttribute(this, ID, Format, Attribute, result);
			}
			return result;
		}

		public override bool SetAttribute(System.String ID, System.String Format, SBXMLSAMLCore.TElSAMLAttributeElement Attribute)
		{
			bool t = false;
			bool result = false;
			// Only IDPEmail with exactly one value is stored here; IDPEmail with zero or two
			// values fails this test and goes to the OnSetAttribute branch like any other name.
			if (SBStrUtils.__Global.StringEquals(Attribute.Name, "IDPEmail") && Attribute.ValueCount == 1)
			{
				FLock.WaitToRead();
				try
				{
					TElSAMLIDRecord rec = FDict.GetItem(ID) as TElSAMLIDRecord;
					if (rec != null)
					{
						rec.Email = Attribute[0].Value;
						result = true;
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			else
				if (FOnSetAttribute != null)
			{
				// The handler reports success through t, which starts false, so a handler that
				// leaves t alone makes the call return false.
				FOnSetAttribute(this, ID, Format, Attribute, ref t);
				result = t;
			}
			return result;
		}

		public override void Add(System.String ID, System.String AuthToken)
		{
			Add(ID, SBStrUtils.__Global.EmptyString, AuthToken);
		}

		/// <summary>
		/// Builds a record from the email and token and adds it under ID while holding the write
		/// lock; the two-argument overload passes the empty string as email.
		/// </summary>
		public void Add(System.String ID, System.String Email, System.String AuthToken)
		{
			FLock.WaitToWrite();
			try
			{
				TElSAMLIDRecord rec = new TElSAMLIDRecord();
				rec.Email = Email;
				rec.AuthToken = AuthToken;
				FDict.Add(ID, rec);
			}
			finally
			{
				FLock.Done();
			}
		}

		public override void Remove(System.String ID)
		{
			FLock.WaitToWrite();
			try
			{
				FDict.Remove(ID);
			}
			finally
			{
				FLock.Done();
			}
		}

		public override bool Check(System.String ID, System.String AuthToken)
		{
			FLock.WaitToRead();
			try
			{
				TElSAMLIDRecord rec = FDict.GetItem(ID) as TElSAMLIDRecord;
				// Succeeds only when the account exists and StringEquals matches the presented
				// token with the stored one; the finally block still releases the lock after
				// either return.
				if (rec != null)
					return SBStrUtils.__Global.StringEquals(AuthToken, rec.AuthToken);
				else
					return false;
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Clears the dictionary under the write lock.
		/// </summary>
		public override void Clear()
		{
			FLock.WaitToWrite();
			try
			{
				FDict.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		public event TSBSAMLIDPGetAttributeEvent OnGetAttribute
		{
			add { FOnGetAttribute += value; }
			remove { FOnGetAttribute -= value; }
		}

		public event TSBSAMLIDPSetAttributeEvent OnSetAttribute
		{
			add { FOnSetAttribute += value; }
			remove { FOnSetAttribute -= value; }
		}
	}

	#endregion
}
