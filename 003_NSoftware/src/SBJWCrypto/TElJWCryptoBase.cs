/*
 * Holds the payload bytes and the protected and unprotected JSON headers used by the signature and
 * encryption components, with helpers they share. Header values are read with a fixed precedence:
 * per-recipient, then protected, then unprotected. They are written into one header picked from
 * the configured parameter-name lists, and removed from the less specific headers when the
 * per-recipient or unprotected header is picked. Comma-separated name strings are validated and
 * split into the lists that drive this placement. Keys and key sets are created here with a key
 * use that depends on whether this object is a signature or an encryption component.
 */
using System;
using SBBaseClasses;
using SBCryptoProv;
using SBHashFunction;
using SBJSON;
using SBRandom;
using SBStrUtils;
using SBStringList;
using SBUtils;

namespace SBJWCrypto 
{
	
	public class TElJWCryptoBase : TSBComponentBase
	{
		/// <summary>
		/// Provider manager handed to the HMAC objects in CalcHMACSHA; the constructor leaves it
		/// null until the property is assigned.
		/// </summary>
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;

		/// <summary>
		/// Single payload buffer behind all the Get/SetData variants, so setting the payload as
		/// bytes, string or JSON replaces any earlier form.
		/// </summary>
		protected internal byte[] FData;

		/// <summary>
		/// Comma-separated names of key JSON members to copy into headers, "kid" by default; only
		/// change it through SetKeyHeaderParams so the parsed list stays in step.
		/// </summary>
		protected internal string FKeyHeaderParams;

		/// <summary>
		/// Parsed form of FKeyHeaderParams that UpdateHeadersFromKey checks each key member name
		/// against.
		/// </summary>
		protected internal TElStringList FKeyHeaderParamsList;

		protected internal TElJsonObject FProtectedHeader;

		protected internal TElJsonObject FUnprotectedHeader;

		/// <summary>
		/// Comma-separated names that the Set*ValueInHeaders methods send to the unprotected header
		/// even when that header does not hold them yet.
		/// </summary>
		protected internal string FUnprotectedHeaderParams;

		protected internal TElStringList FUnprotectedHeaderParamsList;

		protected internal string FPerRecipientHeaderParams;

		/// <summary>
		/// Names routed to the per-recipient header; it starts empty, so nothing is placed there
		/// until it is filled.
		/// </summary>
		protected internal TElStringList FPerRecipientHeaderParamsList;




		// declarations
		protected internal TElCustomCryptoProviderManager GetCPM()
		{
			TElCustomCryptoProviderManager result = FCryptoProviderManager;
			return result;
		}

		/// <summary>
		/// An explicit Key wins outright: it is returned only if it fits this object's key use, the
		/// type and the bit size, otherwise null, and KeySet is not consulted. Only when Key is
		/// null is KeySet asked for the Index-th matching key, filtered by KeyID.
		/// </summary>
		protected internal TElJWKey GetKey(string KeyID, TSBJWKeyType KeyType, int Bits, int Index, TElJWKey Key, TElJWKeySet KeySet)
		{
			TElJWCryptoBase self = this;
			TElJWKey result;
			if (Key != null)
			{
				if (Key.IsCompatible(self.GetKeyUse(false), KeyType, Bits))
				{
					result = Key;
				}
				else
				{
					result = null;
				}
			}
			else if (KeySet != null)
			{
				result = KeySet.GetBetterKey(KeyID, self.GetKeyUse(false), KeyType, Bits, Index);
			}
			else
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Signature objects map to signature use and encryption objects to encryption use.
		/// IgnoreKeyUse, or any other subclass, gives jwuseUnknown, which the key loaders and key
		/// matching receive.
		/// </summary>
		protected internal TSBJWKeyUse GetKeyUse(bool IgnoreKeyUse)
		{
			TSBJWKeyUse result;
			if (!IgnoreKeyUse && this is TElJWSignature)
            {
				result = TSBJWKeyUse.jwuseSignature;
            }
			else if (!IgnoreKeyUse && this is TElJWEncryption)
            {
				result = TSBJWKeyUse.jwuseEncryption;
            }
			else
            {
				result = TSBJWKeyUse.jwuseUnknown;
            }

			return result;
		}

		protected internal byte[] GetRandom(int Len)
		{
			byte[] result = default;
			// The buffer is sized to Len first and then filled whole by the random generator.
			SBUtils.__Global.SetLength(ref result, Len);
			SBRandom.__Global.SBRndGenerate(result, 0, Len);
			return result;
		}

		/// <summary>
		/// Lookup order is per-recipient, protected, unprotected; for example, a name present in
		/// both the protected and unprotected headers yields the protected value. ProtectedHeader
		/// is read without a null check, so it must be supplied. A missing optional name returns
		/// DefValue, and a missing required one throws.
		/// </summary>
		protected internal int GetIntValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, string ValueName, int DefValue)
		{
			int result;
			if (PerRecipientHeader != null && PerRecipientHeader.ValueExists(ValueName))
			{
				result = (int) PerRecipientHeader.GetIntegerValue(ValueName);
			}
			else if (ProtectedHeader.ValueExists(ValueName))
			{
				result = (int) ProtectedHeader.GetIntegerValue(ValueName);
			}
			else if (UnprotectedHeader != null && UnprotectedHeader.ValueExists(ValueName))
            {
				result = (int) UnprotectedHeader.GetIntegerValue(ValueName);
            }
			else if (!MustExists)
            {
				result = DefValue;
            }
			else
            {
				throw new EElJWCryptoError(
					string.Format("Required value \"{0}\" not found in headers", new object[]{ ValueName })
				);
            }

			return result;
		}

		/// <summary>
		/// Same precedence as GetIntValueFromHeaders; a missing optional object yields null.
		/// </summary>
		protected internal TElJsonObject GetObjectValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, string ValueName)
		{
			TElJsonObject result;
			if (PerRecipientHeader != null && PerRecipientHeader.ValueExists(ValueName))
			{
				result = PerRecipientHeader.GetObject(ValueName);
			}
			else if (ProtectedHeader.ValueExists(ValueName))
			{
				result = ProtectedHeader.GetObject(ValueName);
			}
			else if (UnprotectedHeader != null && UnprotectedHeader.ValueExists(ValueName))
            {
				result = UnprotectedHeader.GetObject(ValueName);
            }
			else if (!MustExists)
            {
				result = null;
            }
			else
            {
				throw new EElJWCryptoError(
					string.Format("Required value \"{0}\" not found in headers", new object[]{ ValueName })
				);
			}
			
			return result;
		}

		/// <summary>
		/// Same precedence as GetIntValueFromHeaders; a missing optional string yields DefValue.
		/// </summary>
		protected internal string GetStringValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, string ValueName, string DefValue)
		{
			string result;
			if (PerRecipientHeader != null && PerRecipientHeader.ValueExists(ValueName))
			{
				result = PerRecipientHeader.GetStringValue(ValueName);
			}
			else if (ProtectedHeader.ValueExists(ValueName))
			{
				result = ProtectedHeader.GetStringValue(ValueName);
			}
			else if (UnprotectedHeader != null && UnprotectedHeader.ValueExists(ValueName))
            {
				result = UnprotectedHeader.GetStringValue(ValueName);
            }
			else if (!MustExists)
            {
				result = DefValue;
            }
			else
            {
				throw new EElJWCryptoError(
					string.Format("Required value \"{0}\" not found in headers", new object[]{ ValueName })
				);
            }

			return result;
		}

		/// <summary>
		/// The target header is chosen in order: per-recipient if the name is in the per-recipient
		/// list; unprotected if the name is already there or in the unprotected list; otherwise
		/// protected. For example, with UnprotectedHeaderParams "kid", setting "kid" writes it to
		/// the unprotected header and deletes it from the protected one.
		/// </summary>
		protected internal void SetIntValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, string ValueName, int Value)
		{
			if (PerRecipientHeader != null && FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0)
			{
				PerRecipientHeader.SetIntegerValue(ValueName, Value);
				// Deleting the lower copies keeps the name in a single header so reads with the
				// fixed precedence see the value just written.
				ProtectedHeader.DeleteValue(ValueName);
				if (UnprotectedHeader != null)
				{
					UnprotectedHeader.DeleteValue(ValueName);
				}
			}
			else if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(ValueName) || FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0))
            {
				UnprotectedHeader.SetIntegerValue(ValueName, Value);
				ProtectedHeader.DeleteValue(ValueName);
            }
			else if (ProtectedHeader != null)
			{
				ProtectedHeader.SetIntegerValue(ValueName, Value);
			}
		}

		/// <summary>
		/// Same placement rules as SetIntValueInHeaders, but each header other than the chosen one
		/// is null-checked before deletion.
		/// </summary>
		protected internal void SetObjectValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, string ValueName, TElJsonObject Value)
		{
			if (PerRecipientHeader != null && FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0)
			{
				PerRecipientHeader.SetObject(ValueName, Value);
				if (ProtectedHeader != null)
				{
					ProtectedHeader.DeleteValue(ValueName);
				}
				if (UnprotectedHeader != null)
				{
					UnprotectedHeader.DeleteValue(ValueName);
				}
			}
			else if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(ValueName) || FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				UnprotectedHeader.SetObject(ValueName, Value);
				if (ProtectedHeader != null)
				{
					ProtectedHeader.DeleteValue(ValueName);
				}
			}
			else if (ProtectedHeader != null)
			{
				ProtectedHeader.SetObject(ValueName, Value);
			}
		}

		/// <summary>
		/// Same placement rules as SetObjectValueInHeaders, applied to string values.
		/// </summary>
		protected internal void SetStringValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, string ValueName, string Value)
		{
			if (PerRecipientHeader != null && FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0)
			{
				PerRecipientHeader.SetStringValue(ValueName, Value);
				if (ProtectedHeader != null)
				{
					ProtectedHeader.DeleteValue(ValueName);
				}
				if (UnprotectedHeader != null)
				{
					UnprotectedHeader.DeleteValue(ValueName);
				}
			}
			else if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(ValueName) || FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				UnprotectedHeader.SetStringValue(ValueName, Value);
				if (ProtectedHeader != null)
				{
					ProtectedHeader.DeleteValue(ValueName);
				}
			}
			else if (ProtectedHeader != null)
			{
				ProtectedHeader.SetStringValue(ValueName, Value);
			}
		}

		protected internal byte[] GetData()
		{
			byte[] result = FData;
			return result;
		}

		protected internal TElJsonObject GetDataAsJSON()
		{
			// Parses the payload bytes as JSON on every call instead of returning a cached object.
			TElJsonObject result = __Global.GetJSONObject(TElJsonEntity.Read(FData), true);
			return result;
		}

		protected internal string GetDataAsString()
		{
			// Decodes the payload as UTF-8 text.
			string result = SBStrUtils.__Global.UTF8ToStr(FData);
			return result;
		}

		protected internal void SetData(byte[] Value)
		{
			FData = Value;
		}

		protected internal void SetDataAsJSON(TElJsonObject Value)
		{
			// Serialises the JSON object to text, then converts that text to bytes as the new
			// payload.
			FData = SBUtils.__Global.BytesOfString(Value.Write());
		}

		protected internal void SetDataAsString(string Value)
		{
			// Encodes the text as UTF-8, the inverse of GetDataAsString.
			FData = SBStrUtils.__Global.StrToUTF8(Value);
		}

		protected internal void SetKeyHeaderParams(string Value)
		{
			// Validation runs first, so an invalid string throws and leaves both the stored text
			// and the list unchanged.
			TElJWCryptoBase.CheckHeaderParams(Value);
			FKeyHeaderParams = Value;
			TElJWCryptoBase.SetParamsList(FKeyHeaderParamsList, Value);
		}

		protected internal void SetProtectedHeader(TElJsonObject Value)
		{
			// Assigns into the existing object instead of replacing the field, so the object
			// returned by the ProtectedHeader property remains the one in use.
			FProtectedHeader.Assign(Value);
		}

		protected internal void SetUnprotectedHeader(TElJsonObject Value)
		{
			FUnprotectedHeader.Assign(Value);
		}

		/// <summary>
		/// Same validate-then-store order as SetKeyHeaderParams, for the unprotected name list.
		/// </summary>
		protected internal void SetUnprotectedHeaderParams(string Value)
		{
			TElJWCryptoBase.CheckHeaderParams(Value);
			FUnprotectedHeaderParams = Value;
			TElJWCryptoBase.SetParamsList(FUnprotectedHeaderParamsList, Value);
		}

		/// <summary>
		/// Splits on commas with empty tokens kept and rejects any name containing whitespace, a
		/// colon, brackets or braces. For example, "kid,x5t" passes, while "kid, x5t" throws
		/// because of the space. "kid,,x5t" passes, since an empty token has no characters to
		/// check.
		/// </summary>
		protected internal static void CheckHeaderParams(string HeaderParams)
		{
			var name = string.Empty;
			var tokenizer = new TElStringTokenizer
			{
				SourceString = HeaderParams,
				Delimiters = ",",
				ReturnEmptyTokens = true
			};
			try
			{
				while (tokenizer.GetNext(ref name))
				{
				    for (var i = 0; name != null && i < name.Length; ++i)
						if (SBStrUtils.__Global.StringIndexOf("\t\n\r ,:[]{}", name[i]) >= 0)
							throw new EElJWCryptoError("Invalid header params");
				}
			}
			finally
			{
				object obj = tokenizer;
				// Freed in finally so the tokenizer is released even when an invalid name throws.
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		protected internal static void SetParamsList(TElStringList ParamsList, string Params)
		{
			// Clearing first makes the list reflect only the latest string rather than
			// accumulating names.
			ParamsList.Clear();
			var tokenizer = new TElStringTokenizer
			{
				SourceString = Params,
				Delimiters = ","
			};
			try
			{
				tokenizer.GetAll(ParamsList);
			}
			finally
			{
				object obj = tokenizer;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Does nothing without a key or with an empty key-name list. Otherwise each member of the
		/// key's JSON whose name is listed is placed into a header by the same rules as the
		/// setters. A name already present in the per-recipient header also selects that header.
		/// With the default "kid", a key whose kid is "k1" puts "kid":"k1" in the protected header
		/// unless another list routes it elsewhere.
		/// </summary>
		protected internal void UpdateHeadersFromKey(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, TElJWKey Key)
		{
			if (Key != null && FKeyHeaderParamsList.Count > 0)
			{
				TElJsonObject keyJson = Key.SaveToJSON(false, false);
				try
				{
					int iName = keyJson.Count - 1;
					for (var i = 0; i <= iName; i++)
					{
						string currentName = keyJson.NameAtIndex(i);
						if (FKeyHeaderParamsList.IndexOf(currentName) >= 0)
						{
							// Cloned so the header holds its own copy; keyJson and its values are
							// freed in the finally below.
							var value = keyJson.ValueAtIndex(i).Clone();
							if (PerRecipientHeader != null && (PerRecipientHeader.ValueExists(currentName) || FPerRecipientHeaderParamsList.IndexOf(currentName) >= 0))
							{
								PerRecipientHeader.SetValue(currentName, value);
								if (UnprotectedHeader != null)
								{
									UnprotectedHeader.DeleteValue(currentName);
								}
								if (ProtectedHeader != null)
								{
									ProtectedHeader.DeleteValue(currentName);
								}
							}
							else if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(currentName) || FUnprotectedHeaderParamsList.IndexOf(currentName) >= 0))
                            {
								UnprotectedHeader.SetValue(currentName, value);
								if (ProtectedHeader != null)
                                {
									ProtectedHeader.DeleteValue(currentName);
                                }
                            }
							else if (ProtectedHeader != null)
                            {
								ProtectedHeader.SetValue(currentName, value);
                            }
						}
					}
				}
				finally
				{
					object obj = keyJson;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
		}




		// constructors
		public TElJWCryptoBase() 
		{
			// The key-name list must exist before SetKeyHeaderParams runs, because that setter
			// fills it.
			TElJWCryptoBase self = this;
			FKeyHeaderParamsList = new TElStringList();
			self.SetKeyHeaderParams("kid");
			FData = SBUtils.__Global.EmptyArray();
			FProtectedHeader = new TElJsonObject();
			FUnprotectedHeader = new TElJsonObject();
			FUnprotectedHeaderParams = SBStrUtils.__Global.EmptyString;
			FUnprotectedHeaderParamsList = new TElStringList();
			FPerRecipientHeaderParams = SBStrUtils.__Global.EmptyString;
			FPerRecipientHeaderParamsList = new TElStringList();
		}



		// destructors
		public override void Destroy() 
		{
			// Releases the owned headers and name lists, nulling each field, before the base
			// cleanup.
			object obj = FUnprotectedHeader;
			SBUtils.__Global.FreeAndNil(ref obj);
			FUnprotectedHeader = null;
			obj = FPerRecipientHeaderParamsList;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPerRecipientHeaderParamsList = null;
			obj = FUnprotectedHeader;
			SBUtils.__Global.FreeAndNil(ref obj);
			FUnprotectedHeader = null;
			obj = FUnprotectedHeaderParamsList;
			SBUtils.__Global.FreeAndNil(ref obj);
			FUnprotectedHeaderParamsList = null;
			obj = FProtectedHeader;
			SBUtils.__Global.FreeAndNil(ref obj);
			FProtectedHeader = null;
			obj = FKeyHeaderParamsList;
			SBUtils.__Global.FreeAndNil(ref obj);
			FKeyHeaderParamsList = null;
			base.Destroy();
		}



		/// <summary>
		/// Computes an HMAC over HashInput with Key, using the hash algorithm HashAlgID and this
		/// object's provider manager. The hash object and the key material are each freed in their
		/// own finally, the hash object first.
		/// </summary>
		public byte[] CalcHMACSHA(int HashAlgID, byte[] Key, byte[] HashInput)
		{
			TElJWCryptoBase self = this;
			byte[] result;
			var keyMaterial = new TElHMACKeyMaterial(self.GetCPM(), null);
			try
			{
				keyMaterial.Key = Key;
				var hashFunction = new TElHashFunction(HashAlgID, keyMaterial, self.GetCPM(), null);
				try
				{
					hashFunction.Update(HashInput);
					result = hashFunction.Finish();
				}
				finally
				{
					object hashObj = hashFunction;
					SBUtils.__Global.FreeAndNil(ref hashObj);
				}
			}
			finally
			{
				object keyObj = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref keyObj);
			}

			return result;
		}

		/// <summary>
		/// Creates an empty key bound to this object, for the caller to fill.
		/// </summary>
		public TElJWKey CreateKey()
		{
			var result = new TElJWKey(this);
			return result;
		}

		public TElJWKey CreateKey(string Value)
		{
			TElJWCryptoBase self = this;
			TElJWKey result = self.CreateKey(Value, "", false);
			return result;
		}

		public TElJWKey CreateKey(string Value, bool IgnoreKeyUse)
		{
			TElJWCryptoBase self = this;
			TElJWKey result = self.CreateKey(Value, "", IgnoreKeyUse);
			return result;
		}

		/// <summary>
		/// The key is freed if loading throws, so the caller gets either a loaded key or the
		/// exception, never a half-built key.
		/// </summary>
		public TElJWKey CreateKey(string Value, string Password, bool IgnoreKeyUse)
		{
			TElJWCryptoBase self = this;
			TElJWKey result = new TElJWKey(this);
			try
			{
				result.LoadFromString(Value, Password, self.GetKeyUse(IgnoreKeyUse), TSBJWKeyType.jwkUnknown);
			}
			catch (Exception)
			{
				object obj = result;
				SBUtils.__Global.FreeAndNil(ref obj);
				throw;
			}

			return result;
		}

		public TElJWKey CreateKeyFromJSON(TElJsonObject JSON)
		{
			TElJWCryptoBase self = this;
			TElJWKey result = self.CreateKeyFromJSON(JSON, false);
			return result;
		}

		/// <summary>
		/// Same free-on-failure pattern as the string loader, reading from an already parsed JSON
		/// object.
		/// </summary>
		public TElJWKey CreateKeyFromJSON(TElJsonObject JSON, bool IgnoreKeyUse)
		{
			TElJWCryptoBase self = this;
			TElJWKey result = new TElJWKey(this);
			try
			{
				result.LoadFromJSON(JSON, self.GetKeyUse(IgnoreKeyUse), TSBJWKeyType.jwkUnknown);
			}
			catch (Exception)
			{
				object obj = result;
				SBUtils.__Global.FreeAndNil(ref obj);
				throw;
			}
			
			return result;
		}

		public TElJWKeySet CreateKeySet()
		{
			var result = new TElJWKeySet(this);
			return result;
		}

		public TElJWKeySet CreateKeySet(string Value)
		{
			TElJWCryptoBase self = this;
			TElJWKeySet result = self.CreateKeySet(Value, "", false);
			return result;
		}

		public TElJWKeySet CreateKeySet(string Value, bool IgnoreKeyUse)
		{
			TElJWCryptoBase self = this;
			TElJWKeySet result = self.CreateKeySet(Value, "", IgnoreKeyUse);
			return result;
		}

		/// <summary>
		/// Builds a key set tied to this object, loads it with this object's key use, and frees it
		/// if loading throws.
		/// </summary>
		public TElJWKeySet CreateKeySet(string Value, string Password, bool IgnoreKeyUse)
		{
			TElJWCryptoBase self = this;
			TElJWKeySet result = new TElJWKeySet(this);
			try
			{
				result.LoadFromString(Value, Password, self.GetKeyUse(IgnoreKeyUse));
			}
			catch (Exception)
			{
				object obj = result;
				SBUtils.__Global.FreeAndNil(ref obj);
				throw;
			}

			return result;
		}

		public TElJWKeySet CreateKeySetFromJSON(TElJsonObject JSON)
		{
			TElJWCryptoBase self = this;
			TElJWKeySet result = self.CreateKeySetFromJSON(JSON, false);
			return result;
		}

		/// <summary>
		/// Same free-on-failure pattern as CreateKeySet, for an already parsed JSON object.
		/// </summary>
		public TElJWKeySet CreateKeySetFromJSON(TElJsonObject JSON, bool IgnoreKeyUse)
		{
			TElJWCryptoBase self = this;
			TElJWKeySet result = new TElJWKeySet(this);
			try
			{
				result.LoadFromJSON(JSON, self.GetKeyUse(IgnoreKeyUse));
			}
			catch (Exception)
			{
				object obj = result;
				SBUtils.__Global.FreeAndNil(ref obj);
				throw;
			}

			return result;
		}

		/// <summary>
		/// Wraps the raw bytes as an octet-sequence key carrying this object's key use.
		/// </summary>
		public TElJWKey CreatePasswordKey(byte[] Password)
		{
			TElJWCryptoBase self = this;
			TElJWKey result = new TElJWKey(this);
			result.SetOctetSequence(Password, self.GetKeyUse(false));
			return result;
		}

		public TElJWKey CreatePasswordKey(string Password)
		{
			TElJWCryptoBase self = this;
			// The text is UTF-8 encoded before it becomes key bytes.
			TElJWKey result = self.CreatePasswordKey(SBStrUtils.__Global.StrToUTF8(Password));
			return result;
		}

		public void GetToken(TElJWToken Token)
		{

		}

		/// <summary>
		/// Claims become the payload as JSON, and the whole token header goes into one header. The
		/// other header is cleared so values from an earlier token are not left split between the
		/// two.
		/// </summary>
		public void SetToken(TElJWToken Token, bool ProtectHeader)
		{
			TElJWCryptoBase self = this;
			self.SetDataAsJSON(Token.Claims);
			if (ProtectHeader)
			{
				self.SetProtectedHeader(Token.Header);
				FUnprotectedHeader.Clear();
			}
			else
			{
				self.SetUnprotectedHeader(Token.Header);
				FProtectedHeader.Clear();
			}
		}

		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}

		public string KeyHeaderParams
		{
			get
			{
				return FKeyHeaderParams;
			}
			set
			{
				TElJWCryptoBase self = this;
				// Goes through SetKeyHeaderParams so the text is validated and the parsed list
				// rebuilt.
				self.SetKeyHeaderParams(value);
			}
		}

		public TElJsonObject ProtectedHeader
		{
			get
			{
				return FProtectedHeader;
			}
			set
			{
				TElJWCryptoBase self = this;
				// Assigns into the existing header object rather than replacing the reference.
				self.SetProtectedHeader(value);
			}
		}

		public TElJsonObject UnprotectedHeader
		{
			get
			{
				return FUnprotectedHeader;
			}
			set
			{
				TElJWCryptoBase self = this;
				self.SetUnprotectedHeader(value);
			}
		}

		public string UnprotectedHeaderParams
		{
			get
			{
				return FUnprotectedHeaderParams;
			}
			set
			{
				TElJWCryptoBase self = this;
				// Validates and rebuilds the unprotected name list along with the text.
				self.SetUnprotectedHeaderParams(value);
			}
		}


	}

}
