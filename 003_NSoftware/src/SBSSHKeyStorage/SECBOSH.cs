using System;
using System.IO;
using SBLists;
using SBSSHCommon;
using SBSSHConstants;
using SBSharedResource;
using System.Runtime.CompilerServices;
using SBUtils;

namespace SBSSHKeyStorage
{
	/// <summary>
	///  
	/// <p>Storage/container for multiple SSH keys.</p> 
	///  
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElSSHMemoryKeyStorage : TElSSHCustomKeyStorage
	{
		
		protected internal override int GetCount()
		{
			FSharedResource.WaitToRead();
			try
			{
				return FList.Count;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		
		/// <summary>
		///  
		/// <p>Retrieves a particular key from the storage.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>function GetKeys(Index: integer): TElSSHKey;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>Index - the index of the key. To get the current key count, use the <see cref="TElSSHCustomKeyStorage.Count"/> 
		/// method.</p> 
		///  
		/// <p><b>Returns</b></p> 
		/// <p>The method returns the key identified by the specified number.</p> 
		///  
		/// <p><b>Example</b></p> 
		/// <p><font face="Courier New">PublicKeys := TElSSHMemoryKeyStorage.Create();<br>try<br> // Load the key<br> 
		/// PublicKeys.LoadPublic('MyKey.pub');<br> for I := 0 to PublicKeys.Count - 1 do<br> 
		/// begin<br>  DisplayMessage(PublicKeys.Keys[I].Algorithm + ' key, ' + <br> 
		/// IntToStr(PublicKeys.Keys[I].BitsInKey) + ' bits.');<br> end;<br>finally<br> 
		/// PublicKeys.Free;<br>end;</font> </p> 
		///  
		/// <p><b>Result state</b></p> 
		/// <ul> 
		/// <li>The method returns nil if the key cannot be returned.</li>
		/// <li>The method returns the identified key if the method call was 
		/// successful.</li> </ul> 
		/// <p>Type: <see cref="TElSSHKey"/>.</p>
		/// </summary> 
		public override TElSSHKey GetKeys(int Index)
		{
			FSharedResource.WaitToRead();
			try
			{
				// Only the upper bound is checked, so an index at or past Count returns null. A
				// negative index is not caught here and goes straight to the list.
				if (Index < FList.Count)
				{
					return FList[Index] as TElSSHKey;
				}
				else
				{
					return null;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		
		/// <summary>
		///  
		/// <p>Default constructor.
		///  </p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>constructor Create(AOwner: TComponent);</font></p>
		/// </summary> 
		public TElSSHMemoryKeyStorage(SBBaseClasses.Component AOwner) : base(AOwner)
		{
			FList = new SBLists.TSBDisposableObjectList();
		}

		public TElSSHMemoryKeyStorage() : this(null)
		{
		}

		
		/// <summary>
		///  
		/// <p>Destroys the class instance.
		///  </p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face="Courier New">destructor Destroy; override;</font></p>
		/// </summary> 
		public override void Destroy()
		{
			// Clear must run while FList still exists, because it frees each owned key before the
			// list itself is freed.
			Clear();
			object TempObj = FList;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FList = (SBLists.TSBDisposableObjectList)TempObj;
			base.Destroy();
		}

		
		/// <summary>
		///  
		/// <p>Adds the key to storage.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>procedure Add(Key: TElSSHKey); virtual;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>Key - the reference to the key to add.</p>
		/// </summary> 
		public override void Add(TElSSHKey Key)
		{
			// A null key is ignored silently.
			if (Key == null)
			{
				return;
			}

			FSharedResource.WaitToWrite();
			try
			{
				// The storage keeps its own copy, created through the key's own type so that
				// subclasses are kept. The storage's provider manager is set on the copy before it
				// is filled. The caller keeps ownership of Key.
				TElSSHKey key = (TElSSHKey)Key.CreateObjectInstance();
				key.CryptoProviderManager = FCryptoProviderManager;
				Key.Copy(ref key);
				FList.Add(key);
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		
		/// <summary>
		///  
		/// <p>Removes a key from the storage.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>procedure Remove(Index: integer); virtual;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>Index - the index of the key to remove. To get a compilable range of integers, 
		/// use the <see cref="TElSSHCustomKeyStorage.Count"/> property.</p>
		/// </summary> 
		public override void Remove(int Index)
		{
			FSharedResource.WaitToWrite();
			try
			{
				// An index at or past Count does nothing. The list entry is removed before the key
				// is freed, so the list never holds a freed key.
				if (Index < FList.Count)
				{
					TElSSHKey o = FList[Index] as TElSSHKey;
					FList.RemoveAt(Index);
					if (o != null)
					{
						object TempObj = o;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						o = (TElSSHKey)TempObj;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		
		/// <summary>
		///  
		/// <p>Removes all keys from the storage.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>procedure Clear; virtual;</font></p>
		/// </summary> 
		public override void Clear()
		{
			FSharedResource.WaitToWrite();
			try
			{
				// Keys are removed from the front until the list is empty, and each stored copy is
				// freed as it goes, because the storage owns them.
				while (FList.Count > 0)
				{
					TElSSHKey o = FList[0] as TElSSHKey;
					FList.RemoveAt(0);
					if (o != null)
					{
						object TempObj = o;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						o = (TElSSHKey)TempObj;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		
		/// <summary>
		///  
		/// <p>Loads the public keys from the specified source.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>function LoadPublic(var F: TStream; Count: integer = 0):
		/// integer; overload; virtual;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>F - the stream to read the data from.</p> 
		/// <p>Count - the number of bytes to read. If zero, the data is read up to the end 
		/// of the stream.</p> 
		///  
		/// <p><b>Returns</b></p> 
		/// <p>The method returns 0 if the storage has been loaded successfully, or an error 
		/// code if an error occurs:</p> 
		/// <ul> 
		/// <li>0 - no error</li>
		/// <li>3331 - seInvalidKeyData</li> </ul>
		/// </summary> 
		public override int LoadPublic(Stream F, int Count = 0)
		{
					// Count of zero means "read to the end of the stream", so the buffer is sized
					// from the current position. Only one Read call is made, and its return value
					// is not checked, so a stream that delivers fewer bytes leaves the tail of the
					// buffer as zero bytes.
					byte[] buf = null;
			byte[] key = null;
			int curr, read = 0;
			TElSSHKey nkey;
			int cb, res = 0;
			if (Count == 0)
			{
				Count = (int)(F.Length - F.Position);
			}

			SBUtils.__Global.SetLength(ref buf, Count);
			F.Read(buf, 0, SBUtils.__Global.Length(buf));
			curr = 0;
			while (curr < SBUtils.__Global.Length(buf))
			{
				// Each pass takes one line. Read counts the line breaks skipped before the text
				// plus the text itself, so curr always moves forward by at least one byte while
				// bytes remain.
				key = TElSSHMemoryKeyStorage.ReadLine(buf, curr, SBUtils.__Global.Length(buf) - curr, ref read);
				// An empty result means only line breaks were left, so nothing is parsed and the
				// loop just moves past them.
				if (SBUtils.__Global.Length(key) > 0)
				{
					try
					{
						nkey = new TElSSHKey();
						try
						{
							nkey.CryptoProviderManager = FCryptoProviderManager;
							cb = nkey.LoadPublicKey(key, SBUtils.__Global.Length(key));
							if (cb == 0)
							{
								// Add stores its own copy of the key, which is why nkey is freed
								// in the finally block whether or not it was added.
								Add(nkey);
							}
							else
							{
								// A line that fails to parse does not stop the loop. Later lines
								// are still loaded, and the last failing code is the one returned,
								// so a nonzero result can still come with some keys added.
								res = cb;
							}
						}
						finally
						{
							object TempObj = nkey;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							nkey = (TElSSHKey)TempObj;
						}
					}
					catch (Exception E)
					{
						// An exception raised while parsing a line is either rethrown or
						// swallowed, depending on the global handler. When it is swallowed,
						// loading goes on with the next line.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						{
							throw;
						}
					}
				}

				curr += read;
			}
			SBUtils.__Global.ReleaseArray(ref buf);
			SBUtils.__Global.ReleaseArray(ref key);
			return res;
		}

		
		/// <summary>
		///  
		/// <p>Loads the public key storage from file.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>function LoadPublic(const Filename: string): integer;
		/// overload; virtual;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>Filename - the name of the file where the data is to be loaded from.</p> 
		///  
		/// <p><b>Returns</b></p> 
		/// <p>The method returns 0 if the storage has been loaded successfully, or an error 
		/// code if an error occurs:</p> 
		/// <ul> 
		/// <li>0 - no error</li>
		/// <li>3331 - seInvalidKeyData</li> </ul>
		/// </summary> 
		public override int LoadPublic(string Filename)
		{
			try
			{
				// The file is opened read-only, and other readers are still allowed while it is
				// open.
				FileStream F = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					return LoadPublic(F);
				}
				finally
				{
					F.Close();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}

				// When the handler swallows an exception, such as a missing file or a parse
				// failure, the result is 3331.
				return 3331;
			}
		}

		
		/// <summary>
		///  
		/// <p>Stores the public keys to the specified source.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>function SavePublic(var F: TStream): integer; overload; 
		/// virtual;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>F - the stream to store the data to.</p> 
		///  
		/// <p><b>Returns</b></p> 
		/// <p>The method returns 0.</p>
		/// </summary> 
		public override int SavePublic(Stream F)
		{
			int i = 0;
			TElSSHKey key;
			int cb;
			byte[] buf = null;
			int result = 0;
			while (i < Count)
			{
				// Each key is cloned so that setting the key format to the OpenSSH text form does
				// not change the stored key.
				key = this[i].Clone();
				try
				{
					key.KeyFormat = TSBSSHKeyFormat.kfOpenSSH;
					cb = 0;
					key.SavePublicKey(ref buf, ref cb, SBTypes.TSBEOLMarker.emCRLF);
					SBUtils.__Global.SetLength(ref buf, cb);
					// SavePublicKey is called twice. The first call, with cb = 0, only reports the
					// required size. The buffer is then resized to that size, and the second call
					// writes into it. A key that fails to encode is skipped, and the method still
					// returns 0.
					if (key.SavePublicKey(ref buf, ref cb, SBTypes.TSBEOLMarker.emCRLF) == 0)
					{
						F.Write(buf, 0, cb);
					}
				}
				finally
				{
					object TempObj = key;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					key = (TElSSHKey)TempObj;
				}

				i++;
			}

			SBUtils.__Global.ReleaseArray(ref buf);
			return result;
		}

		
		/// <summary>
		///  
		/// <p>Saves the public key storage to file.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>function SavePublic(const Filename: string): integer;
		/// overload; virtual;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>Filename - the name of the file where the data is to be saved to.</p> 
		///  
		/// <p><b>Returns</b></p> 
		/// <p>The method returns 0 if the storage has been saved successfully, or an error 
		/// code if an error occurs:</p> 
		/// <ul> 
		/// <li>0 - no error</li>
		/// <li>3331 - seInvalidKeyData</li> </ul>
		/// </summary> 
		public override int SavePublic(string Filename)
		{
			try
			{
				// FileMode.Create replaces any existing file, so on success the file holds only
				// the keys that were just written.
				FileStream F = new FileStream(Filename, FileMode.Create);
				try
				{
					return SavePublic(F);
				}
				finally
				{
					F.Close();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}

				// When the handler swallows a file or write failure, the result is 3331, the same
				// code that loading uses.
				return 3331;
			}
		}

		
		/// <summary>
		///  
		/// <p>Returns the index of the specified key in the storage.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face="Courier New">function IndexOf(const Key: TElSSHKey): integer;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>Key - the key to find in the storage. Only the public portion of the key is 
		/// compared to other keys in the storage; private components are ignored.</p>
		/// </summary> 
		public override int IndexOf(TElSSHKey Key)
		{
					byte[] fcmp = null, cfcmp = null, fp = null, cfp = null;
			int i, result = -1;
			// Two keys match only when both their MD5 and SHA-1 fingerprints are equal. Only the
			// first match is returned, and -1 means no match. A null Key is not checked for before
			// its fingerprints are taken.
			fcmp = SBUtils.__Global.DigestToBinary128(Key.GetFingerprintMD5());
			cfcmp = SBUtils.__Global.DigestToBinary160(Key.GetFingerprintSHA1());
			i = 0;
			while (i < Count)
			{
				// GetKeys and Count each take the read lock separately for every call. The scan as
				// a whole runs without holding the lock.
				fp = SBUtils.__Global.DigestToBinary128(GetKeys(i).GetFingerprintMD5());
				cfp = SBUtils.__Global.DigestToBinary160(GetKeys(i).GetFingerprintSHA1());
				if (SBUtils.__Global.CompareContent(fcmp, fp) && SBUtils.__Global.CompareContent(cfcmp, cfp))
				{
					result = i;
					break;
				}

				i++;
			}

			SBUtils.__Global.ReleaseArray(ref fcmp);
			SBUtils.__Global.ReleaseArray(ref cfcmp);
			SBUtils.__Global.ReleaseArray(ref fp);
			SBUtils.__Global.ReleaseArray(ref cfp);
			return result;
		}

		private static byte[] ReadLine(byte[] Buffer, int StartIndex, int Size, ref int Read)
		{
			// The scan has two passes. First it skips any CR (13) and LF (10) bytes, then it
			// collects bytes up to the next CR or LF or until Size runs out. For "\r\nabc\r\n"
			// starting at 0, it returns "abc" with Read = 5. The trailing CR and LF are skipped on
			// the next call.
			Read = 0;
			int idx = StartIndex;
			while (Size > 0 && (Buffer[idx] == 13 || Buffer[idx] == 10))
			{
				idx++;
				Size--;
				Read = Read + 1;
			}

			int ln = 0;
			int res = idx;
			while (Size > 0 && Buffer[idx] != 13 && Buffer[idx] != 10)
			{
				ln++;
				idx++;
				Size--;
				Read = Read + 1;
			}

			// The line breaks themselves are never part of the returned line.
			byte[] tmp = SBUtils.__Global.CloneArray(Buffer, res, ln);
			return tmp;
		}
	}

	
	/// <summary>
	///  
	/// <p>Common ancestor for all SSH key storages.</p> 
	///  
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public abstract class TElSSHCustomKeyStorage : SBBaseClasses.TSBControlBase
	{
		protected internal SBSharedResource.TElSharedResource FSharedResource;

		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		
		/// <summary>
		///  
		/// <p>Returns the number of keys in storage.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face="Courier New">function GetCount: integer; virtual; abstract;</font></p> 
		///  
		/// <p><b>Returns</b></p> 
		/// <p>The method returns the number of keys in storage.</p>
		/// </summary> 
		protected internal abstract int GetCount();

		
		/// <summary>
		///  
		/// <p>Retrieves the specified key from the storage.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face="Courier New">function GetKeys(Index: integer): TElSSHKey; virtual;
		/// abstract;</font></p> 
		///  
		/// <p><b>Parameters</b></p> 
		/// <p>Index - the index of the key to retrieve. To get the current count, use the <see 
		/// cref="TElSSHCustomKeyStorage.Count"/> property.</p> 
		///  
		/// <p><b>Returns</b></p> 
		/// <p>The method returns the key identified by the specified number.</p> 
		///  
		/// <p><b>Example</b></p> 
		/// <p><font face="Courier New">PublicKeys :=
		/// TElSSHMemoryKeyStorage.Create;<br>try<br> // Load the key<br>
		/// PublicKeys.LoadPublic('MyKey.pub');<br> for I := 0 to PublicKeys.Count - 1 do<br>
		/// begin<br>  WriteLn(PublicKeys.Keys[I].Algorithm + ' key, ' + <br> 
		/// IntToStr(PublicKeys.Keys[I].BitsInKey) + ' bits.');<br> end;<br>finally<br> 
		/// PublicKeys.Free;<br>end;</font> </p> 
		///  
		/// <p><b>Result state</b></p> 
		/// <ul> 
		/// <li>The method returns nil if the key cannot be returned.</li>
		/// <li>The method returns the identified key if the method call was 
		/// successful.</li> </ul> 
		/// <p>Type: <see cref="TElSSHKey"/>.</p>
		/// </summary> 
		public abstract TElSSHKey GetKeys(int Index);

		public abstract void Add(TElSSHKey Key);

		public abstract void Remove(int Index);

		public abstract void Clear();

		public abstract int IndexOf(TElSSHKey Key);

		public abstract int LoadPublic(Stream F, int Count = 0);

		public abstract int LoadPublic(string Filename);

		public abstract int SavePublic(Stream F);

		public abstract int SavePublic(string Filename);

		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}

		public TElSSHCustomKeyStorage(SBBaseClasses.Component AOwner)
		{
			FSharedResource = new SBSharedResource.TElSharedResource();
		}

		public TElSSHCustomKeyStorage() : this(null)
		{
		}

		
		/// <summary>
		///  
		/// <p>Destroys the class instance.
		///  </p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face="Courier New">destructor Destroy; override;</font></p>
		/// </summary> 
		public override void Destroy()
		{
			// The shared lock is freed here, so this must run after the subclass's own Destroy,
			// which still takes the lock in Clear.
			object TempObj = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSharedResource = (SBSharedResource.TElSharedResource)TempObj;
			base.Destroy();
		}

		
		/// <summary>
		///  
		/// <p>Returns the specified key.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face=Courier New>property Keys[Index: integer]: TElSSHKey read GetKeys; 
		/// default;</font></p> 
		///  
		/// <p><b>Example</b></p> 
		/// <p><font face="Courier New">const</font></p> 
		/// <p><font face="Courier New">  // The path the public key file is saved to or loaded from</font> 
		///  </p> 
		/// <p><font face="Courier New">  PublicKeyFile: string = './my.pub';</font> </p> 
		/// <p><font face="Courier New">var</font></p> 
		/// <p><font face="Courier New">  PublicKeys: TElSSHMemoryKeyStorage;</font></p> 
		/// <p><font face="Courier New">  I: integer;</font></p> 
		/// <p><font face="Courier New">begin</font></p> 
		/// <p><font face="Courier New">  // Create a new key storage container</font></p> 
		/// <p><font face="Courier New">  PublicKeys := TElSSHMemoryKeyStorage.Create();</font></p> 
		/// <p><font face="Courier New">  try</font></p> 
		/// <p><font face="Courier New">    // Load the key</font></p> 
		/// <p><font face="Courier New">    PublicKeys.LoadPublic(PublicKeyFile);</font></p> 
		/// <p><font face="Courier New">    for I := 0 to PublicKeys.Count - 1 do</font></p> 
		/// <p><font face="Courier New">    begin</font></p> 
		/// <p><font face="Courier New">      DisplayMessage(PublicKeys[I].Algorithm + ' key, ' + 
		/// </font></p> 
		/// <p><font face="Courier New">        IntToStr(PublicKeys[I].BitsInKey) + ' bits.');</font></p> 
		/// <p><font face="Courier New">    end;</font></p> 
		/// <p><font face="Courier New">  finally</font></p> 
		/// <p><font face="Courier New">    PublicKeys.Free();&nbsp; // Destroy the key object and free allocated 
		/// resources</font></p> 
		/// <p><font face="Courier New">  end;</font></p> 
		/// <p><font face="Courier New">end.</font></p>
		/// </summary> 
		[System.Runtime.CompilerServices.IndexerName("Keys")]
		public TElSSHKey this[int Index]
		{
			get
			{
				return GetKeys(Index);
			}
		}

		
		/// <summary>
		///  
		/// <p>Holds the count of keys in storage.</p> 
		///  
		/// <p><b>Declaration</b></p> 
		/// <p><font face="Courier New">property Count: integer read GetCount;</font></p> 
		///  
		/// <p><b>Example</b></p> 
		/// <p><font face="Courier New">var</font></p> 
		/// <p><font face="Courier New">  Storage: TElSSHMemoryKeyStorage;</font></p> 
		/// <p><font face="Courier New">begin</font></p> 
		/// <p><font face="Courier New">  Storage := TElSSHMemoryKeyStorage.Create();<br>  try</font></p> 
		/// <p><font face="Courier New">    Storage.LoadPublic('./public.pub');<br>    WriteLn(IntToStr(Storage.Count) + ' keys in the
		/// container.');</font></p> 
		/// <p><font face="Courier New">  finally</font></p> 
		/// <p><font face="Courier New">    Storage.Free();<br>  end;</font></p> 
		/// <p><font face="Courier New">end;</font></p>
		/// </summary> 
		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		
		/// <summary>
		///  
		/// <p>Sets the crypto provider manager instance used by the storage.</p> 
		/// </summary> 
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				// Setting the manager affects only keys added afterwards. Keys already stored keep
				// the manager they were given when they were added.
				TElSSHCustomKeyStorage TempObj = this;
				TempObj.SetCryptoProviderManager(value);
			}
		}
	}

}
