/*
 * Keeps an ordered collection of keys in a string list, with each key's ID as the string and the
 * key object attached, and owns them: Clear, DeleteKey and Destroy free them. Keys arrive through
 * AddKey, called by loaders that accept a JSON set with a "keys" array, a single key JSON, or a
 * key string. GetBetterKey returns the Index-th key matching an ID, use, type and bit size.
 */
using System;
using SBBaseClasses;
using SBJSON;
using SBStrUtils;
using SBStringList;
using SBUtils;

namespace SBJWCrypto 
{
	
	public class TElJWKeySet : TSBDisposableBase
	{
		private TElJWCryptoBase FCrypto;

		/// <summary>
		/// Each entry's string is the key ID and its attached object is the TElJWKey.
		/// </summary>
		private TElStringList FKeys;

		// common
		private int GetCount()
		{
			int result = FKeys.Count;
			return result;
		}



		// constructors
		public TElJWKeySet(TElJWCryptoBase Crypto)
		{
			// The Crypto argument is stored and passed to keys created by the
			// loaders.
			FCrypto = Crypto;
			FKeys = new TElStringList();
		}




		// destructors
		public override void Destroy()
		{
			TElJWKeySet self = this;
			self.Clear();
			object obj = FKeys;
			SBUtils.__Global.FreeAndNil(ref obj);
			FKeys = null;
			base.Destroy();
		}

		/// <summary>
		/// Frees each key and nulls its slot before emptying the list, so no entry keeps pointing
		/// at a freed key.
		/// </summary>
		public void Clear()
		{
			TElJWKeySet self = this;
			int i;
			TElJWKey key;
			int iName = FKeys.Count - 1;
			for (i = 0; i <= iName; i++)
			{
				key = self.GetKey(i);
				object obj = key;
				SBUtils.__Global.FreeAndNil(ref obj);
				FKeys.set_Objects(i, null);
			}
			FKeys.Clear();
		}

		/// <summary>
		/// A "keys" array is loaded element by element; if one element fails, that key is freed and
		/// the exception propagates, while keys added earlier remain in the set. Without "keys", an
		/// object with "kty" is read as a single key. Anything else throws.
		/// </summary>
		public void LoadFromJSON(TElJsonObject JSON, TSBJWKeyUse KeyUse)
		{
			TElJWKeySet self = this;
			int i;
			TElJWKey key;
			var keySetArr = JSON.GetArrayIfExists("keys");
			if (keySetArr != null)
			{
				int iName = keySetArr.Length - 1;
				for (i = 0; i <= iName; i++)
				{
					key = new TElJWKey(FCrypto);
					try
					{
						key.LoadFromJSON(__Global.GetJSONObject(keySetArr[i], false), KeyUse, TSBJWKeyType.jwkUnknown);
					}
					catch (Exception)
					{
						object obj = key;
						SBUtils.__Global.FreeAndNil(ref obj);
						throw;
					}
					
					self.AddKey(key);
				}
			}
			else if (JSON.ValueExists("kty"))
            {
				key = new TElJWKey(FCrypto);
				try
				{
					key.LoadFromJSON(JSON, KeyUse, TSBJWKeyType.jwkUnknown);
				}
				catch (Exception)
				{
					object obj = key;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}
				
				self.AddKey(key);
            }
			else
            {
				throw new EElJWCryptoError(
					string.Format("Required array \"{0}\" not found in JSON", new object[]{ "keys" })
				);
            }
		}

		/// <summary>
		/// Writes every key in list order into a "keys" array; on failure the array and the result
		/// object are freed before rethrowing.
		/// </summary>
		public TElJsonObject SaveToJSON(bool OnlyPublic, bool Minimal)
		{
			TElJWKeySet self = this;
			int i;
			TElJsonArray jsonArr;
			var result = new TElJsonObject();
			try
			{
				jsonArr = new TElJsonArray();
				try
				{
					int iName = FKeys.Count - 1;
					for (i = 0; i <= iName; i++)
					{
						jsonArr.Append(self.GetKey(i).SaveToJSON(OnlyPublic, Minimal));
					}
					result.SetArray("keys", jsonArr);
				}
				catch (Exception)
				{
					object arrObj = jsonArr;
					SBUtils.__Global.FreeAndNil(ref arrObj);
					throw;
				}
			}
			catch (Exception)
			{
				object resultObj = result;
				SBUtils.__Global.FreeAndNil(ref resultObj);
				throw;
			}

			return result;
		}

		public void LoadFromString(string Value, string Password, TSBJWKeyUse KeyUse)
		{
			TElJWKeySet self = this;
			TElJWKey key;
			TElJsonObject jsonObj;
			// Any '{' in the string makes it be read as JSON.
			if (SBStrUtils.__Global.StringIndexOf(Value, '{') >= 0)
			{
				jsonObj = __Global.GetJSONObject(TElJsonEntity.Read(Value), true);
				try
				{
					self.LoadFromJSON(jsonObj, KeyUse);
				}
				finally
				{
					object obj = jsonObj;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			else if (__Global.IsCompactSerialized(Value) == TSBJWSerializationType.jwstEncrypted && !SBStrUtils.__Global.StringIsEmpty(Password))
			{
				// encrypted key sets are currently not supported
			}
			else
            {
				key = new TElJWKey(FCrypto);
				try
				{
					key.LoadFromString(Value, Password, KeyUse, TSBJWKeyType.jwkUnknown);
				}
				catch (Exception)
				{
					object obj = key;
					SBUtils.__Global.FreeAndNil(ref obj);
					throw;
				}
				
				self.AddKey(key);
            }
		}

		/// <summary>
		/// Rejected when an existing key passes IsCompatible for this key's type and bit size with
		/// an ID match; an empty KeyID on the new key matches every existing ID.
		/// </summary>
		public void AddKey(TElJWKey Key)
		{
			TElJWKeySet self = this;
			TElJWKey existingKey = self.GetBetterKey(Key.KeyID, TSBJWKeyUse.jwuseUnknown, Key.KeyType, Key.Bits, 0);
			if (existingKey == null)
			{
				FKeys.AddObject(Key.KeyID, Key);
			}
			else
			{
				throw new EElJWCryptoError("Key set cannot contains few keys with same ID and type");
			}
		}

		/// <summary>
		/// Frees the key and removes its entry, so later keys shift down one index.
		/// </summary>
		public void DeleteKey(int Index)
		{
			TElJWKeySet self = this;
			TElJWKey key = self.GetKey(Index);
			object obj = key;
			SBUtils.__Global.FreeAndNil(ref obj);
			FKeys.set_Objects(Index, null);
			FKeys.RemoveAt(Index);
		}

		/// <summary>
		/// Collects, in list order, the indices of keys that are compatible and whose ID equals
		/// KeyID (an empty KeyID matches any), then returns the Index-th of them. For example, with
		/// IDs "a", "b", "a" and KeyID "a", the matches are [0,2], so Index 1 returns the third key
		/// and Index 2 returns null.
		/// </summary>
		public TElJWKey GetBetterKey(string KeyID, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType, int Bits, int Index)
		{
			TElJWKeySet self = this;
			TElJWKey result;
			TElJWKey key;
			int i, iName;
			int[] suitKeys = null;
			iName = 0;
			SBUtils.__Global.SetLength(ref suitKeys, self.GetCount());
			int iParam = self.GetCount() - 1;
			for (i = 0; i <= iParam; i++)
			{
				key = self.GetKey(i);
				if (key.IsCompatible(KeyUse, KeyType, Bits) && (SBStrUtils.__Global.StringIsEmpty(KeyID) || KeyID == key.KeyID))
				{
					suitKeys[iName] = i;
					iName++;
				}
			}
			if (Index < iName)
			{
				result = self.GetKey(suitKeys[Index]);
			}
			else
            {
				result = null;
            }
			SBUtils.__Global.ReleaseArray(ref suitKeys);
			return result;
		}

		public TElJWKey GetKey(int Index)
		{
			var result = (TElJWKey) FKeys.get_Objects(Index);
			return result;
		}



		public int Count
		{
			get
			{
				TElJWKeySet self = this;
				return self.GetCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Key")]
		public TElJWKey this[int Index]
		{
			get
			{
				TElJWKeySet self = this;
				return self.GetKey(Index);
			}
		}


	}

}
