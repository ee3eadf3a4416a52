using System;
using System.IO;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// Used to create public key crypto objects and key material.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElPublicKeyCryptoFactory : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds TElPublicKeyCrypto.MetaClass entries; CreateInstance and IsAlgorithmSupported scan
		/// it in insertion order and stop at the first match.
		/// </summary>
		private SBLists.ArrayList FRegisteredClasses { get; set; }

		private SBCryptoProv.TElCustomCryptoProvider FCryptoProvider { get; set; }

		private SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager { get; set; }

		/// <summary>
		/// Registration order decides which class wins when two support the same algorithm; classes
		/// added later through RegisterClass are only consulted after these.
		/// </summary>
		private void RegisterDefaultClasses()
		{
			RegisterClass(TElRSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElDSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElDHPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElElGamalPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElECDSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElEdDSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElGOST94PublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElGOST2001PublicKeyCrypto.MetaClass.Instance);
		}

		private TElPublicKeyCrypto.MetaClass GetRegisteredClass(int Index)
		{
			return FRegisteredClasses[Index] as TElPublicKeyCrypto.MetaClass;
		}

		private int GetRegisteredClassCount()
		{
			return FRegisteredClasses.Count;
		}

		/// <summary>
		/// Without a manager, CreateKeyInstance(int) and CreateInstance pass a null manager on to
		/// the key and crypto objects.
		/// </summary>
		public TElPublicKeyCryptoFactory(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			FRegisteredClasses = new SBLists.ArrayList();
			RegisterDefaultClasses();
			FCryptoProvider = CryptoProvider;
		}

		public TElPublicKeyCryptoFactory(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			FRegisteredClasses = new SBLists.ArrayList();
			RegisterDefaultClasses();
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
		}

		/// <summary>
		/// The list is freed and nulled here, so any lookup after Destroy fails on the null list.
		/// </summary>
		public override void Destroy()
		{
			object o = FRegisteredClasses;
			SBUtils.__Global.FreeAndNil(ref o);
			FRegisteredClasses = (SBLists.ArrayList)o;
			base.Destroy();
		}

		/// <summary>
		/// Tries to create a new key from buffer.
		/// </summary>
		/// <param name="Buffer">Buffer containing key material.</param>
		/// <param name="Index">Index of the first character in the buffer.</param>
		/// <param name="Size">Number of characters to process.</param>
		/// <param name="Password">Passphrase protecting the key material.</param>
		/// <returns>Key object of corresponding class if successful, else null.</returns>
		public TElPublicKeyMaterial CreateKeyInstance(byte[] Buffer, int Index, int Size, string Password = "")
		{
			// Formats are probed in a fixed order, RSA, then DSA, then EC; the first class that
			// loads the buffer is returned, so reordering changes which class claims ambiguous
			// input.
			TElPublicKeyMaterial result = (TElPublicKeyMaterial)(new TElRSAKeyMaterial());
			try
			{
				((TElRSAKeyMaterial)((TElRSAKeyMaterial)result)).Passphrase = Password;
				// A secret-key load is tried first; only when it throws and the handler does not
				// ask for a rethrow is the same range read as a public key.
				try
				{
					result.LoadSecret(Buffer, Index, Size);
				}
				catch (Exception E)
				{
					// When DefaultExceptionHandler returns true the exception escapes to the
					// caller instead of moving on to the next format.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					// If LoadPublic also throws, the outer catch frees this object and probing
					// continues with the next class.
					result.LoadPublic(Buffer, Index, Size);
				}
				return result;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				{
					// The failed candidate is freed before result is reused, so only the returned
					// object is left for the caller to release.
					object o = result;
					SBUtils.__Global.FreeAndNil(ref o);
					result = (TElPublicKeyMaterial)o;
				}
			}
			result = (TElPublicKeyMaterial)(new TElDSAKeyMaterial());
			try
			{
				((TElDSAKeyMaterial)((TElDSAKeyMaterial)result)).Passphrase = Password;
				try
				{
					result.LoadSecret(Buffer, Index, Size);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					result.LoadPublic(Buffer, Index, Size);
				}
				return result;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				{
					object o = result;
					SBUtils.__Global.FreeAndNil(ref o);
					result = (TElPublicKeyMaterial)o;
				}
			}
			// The EC candidate gets no passphrase, so Password has no effect when the buffer is
			// parsed as EC material.
			result = (TElPublicKeyMaterial)(new TElECKeyMaterial());
			try
			{
				try
				{
					result.LoadSecret(Buffer, Index, Size);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					result.LoadPublic(Buffer, Index, Size);
				}
				return result;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				{
					object o = result;
					SBUtils.__Global.FreeAndNil(ref o);
					result = (TElPublicKeyMaterial)o;
				}
			}
			// Reached only when all three formats fail without a rethrow.
			return null;
		}

		/// <summary>
		/// Tries to create a new key from stream starting from current stream position.
		/// </summary>
		/// <param name="Stream">Source stream.</param>
		/// <param name="Password">Passphrase protecting the key material.</param>
		/// <param name="Count">Number of bytes to be read from the stream. This parameter is ignored if set to 0.</param>
		/// <returns>Key object of corresponding class if successful, else null.</returns>
		public TElPublicKeyMaterial CreateKeyInstance(Stream Stream, string Password = "", int Count = 0)
		{
			byte[] Buffer = null;
			// A Count of 0 means read to the end of the stream, so the stream must support Length
			// and Position.
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buffer, Count);
			// Read may return fewer bytes than asked, and only those are parsed; one call is made,
			// so a short read leaves the rest unread.
			Count = Stream.Read(Buffer, 0, Count);
			TElPublicKeyMaterial result = CreateKeyInstance(Buffer, 0, Count, Password);
			// The temporary copy of the key bytes is released once parsing finishes, whether the
			// result is null or not.
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}

		/// <summary>
		/// Creates a new key material blank object by the algorithm.
		/// </summary>
		/// <param name="Alg">Determines the algorithm.</param>
		/// <returns>New key material object if the algorithm is supported, else null.</returns>
		public TElPublicKeyMaterial CreateKeyInstance(int Alg)
		{
			// Normalizing first lets several codes for one algorithm reach the same case below.
			Alg = SBConstants.__Global.NormalizeAlgorithmConstant(Alg);
			TElPublicKeyMaterial result;
			switch (Alg)
			{
				case 29697:
					result = new TElRSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
					break;
				case 29698:
					result = new TElDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
					break;
				case 29703:
					result = new TElDHKeyMaterial(FCryptoProviderManager, FCryptoProvider);
					break;
				case 29699:
					result = new TElElGamalKeyMaterial(FCryptoProviderManager, FCryptoProvider);
					break;
				// Both codes produce the same EC key material class.
				case 29701:
				case 29702:
					result = new TElECKeyMaterial(FCryptoProviderManager, FCryptoProvider);
					break;
				case 29707:
					result = new TElEdDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
					break;
				case 29700:
					result = new TElGOST94KeyMaterial(FCryptoProviderManager, FCryptoProvider);
					break;
				case 29706:
					// This class is built without the provider manager, unlike the others here.
					result = new TElGOST2001KeyMaterial(FCryptoProvider);
					break;
				default:
					result = null;
					break;
			}
			return result;
		}

		/// <summary>
		/// Creates a new key material blank object for the algorithm of the given key.
		/// </summary>
		/// <param name="Key">Key whose algorithm determines the new key algorithm.</param>
		/// <returns>New key material object if the algorithm is supported, else null.</returns>
		public TElPublicKeyMaterial CreateKeyInstance(SBCryptoProv.TElCustomCryptoKey Key)
		{
			// Key.Algorithm is read without a null check, so Key must not be null.
			switch (SBConstants.__Global.NormalizeAlgorithmConstant(Key.Algorithm))
			{
				case 29697:
					return new TElRSAKeyMaterial(Key, FCryptoProvider);
				case 29698:
					return new TElDSAKeyMaterial(Key, FCryptoProvider);
				case 29703:
					return new TElDHKeyMaterial(Key, FCryptoProvider);
				case 29699:
					return new TElElGamalKeyMaterial(Key, FCryptoProvider);
				case 29701:
				case 29702:
					return new TElECKeyMaterial(Key, FCryptoProvider);
				case 29707:
					return new TElEdDSAKeyMaterial(Key, FCryptoProvider);
				case 29700:
					return new TElGOST94KeyMaterial(Key, FCryptoProvider);
				case 29706:
					return new TElGOST2001KeyMaterial(Key, FCryptoProvider);
				default:
					return null;
			}
		}

		/// <summary>
		/// Registers classes derived from TElPublicKeyCrypto class.
		/// </summary>
		/// <param name="Cls">This class will be registered.</param>
		public void RegisterClass(TElPublicKeyCrypto.MetaClass Cls)
		{
			// Duplicates are not rejected; a class added twice is simply consulted twice.
			FRegisteredClasses.Add((object)Cls);
		}

		/// <summary>
		/// This method tries to create instance of TElPublicKeyCrypto-derived class
		/// supporting specified algorithm.
		/// </summary>
		/// <param name="OID">OID of desired algorithm.</param>
		/// <returns>Reference to TElPublicKeyCrypto instance, or nil.</returns>
		public TElPublicKeyCrypto CreateInstance(byte[] OID)
		{
			int i;
			TElPublicKeyCrypto.MetaClass temp;
			TElPublicKeyCrypto result = null;
			int _to;
			// Classic counted loop: the body runs for indices 0 to Count-1, and an empty list
			// skips it and yields null.
			_to = FRegisteredClasses.Count - 1;
			i = 0;
			if (i <= _to)
			{
				_to++;
				do
				{
					temp = (TElPublicKeyCrypto.MetaClass)(FRegisteredClasses[i]);
					if (temp.IsAlgorithmSupported(OID))
					{
						// The first registered class supporting the OID creates the instance;
						// later matches are never tried.
						result = temp.@new(OID, FCryptoProviderManager, FCryptoProvider) as TElPublicKeyCrypto;
						break;
					}
					i++;
				} while (!(i == _to));
			}
			return result;
		}

		/// <summary>
		/// This method tries to create instance of TElPublicKeyCrypto-derived class
		/// supporting specified algorithm.
		/// </summary>
		/// <param name="Alg">Desired algorithm.</param>
		/// <returns>Reference to TElPublicKeyCrypto instance, or nil.</returns>
		public TElPublicKeyCrypto CreateInstance(int Alg)
		{
			int i;
			TElPublicKeyCrypto.MetaClass temp;
			TElPublicKeyCrypto result = null;
			int _to;
			_to = FRegisteredClasses.Count - 1;
			i = 0;
			if (i <= _to)
			{
				_to++;
				do
				{
					temp = (TElPublicKeyCrypto.MetaClass)(FRegisteredClasses[i]);
					if (temp.IsAlgorithmSupported(Alg))
					{
						// A null result means no registered class accepted Alg.
						result = temp.@new(Alg, FCryptoProviderManager, FCryptoProvider) as TElPublicKeyCrypto;
						break;
					}
					i++;
				} while (!(i == _to));
			}
			return result;
		}

		/// <summary>
		/// Determines whether an algorithm represented by its OID is supported.
		/// </summary>
		/// <param name="OID">OID of the algorithm.</param>
		/// <returns>True if the algorithm is supported, false otherwise.</returns>
		public bool IsAlgorithmSupported(byte[] OID)
		{
			int i;
			bool result = false;
			int _to;
			_to = FRegisteredClasses.Count - 1;
			i = 0;
			if (i <= _to)
			{
				_to++;
				do
				{
					// Same first-match scan as CreateInstance, but nothing is created.
					if (((TElPublicKeyCrypto.MetaClass)FRegisteredClasses[i]).IsAlgorithmSupported(OID))
					{
						result = true;
						break;
					}
					i++;
				} while (!(i == _to));
			}
			return result;
		}

		/// <summary>
		/// Determines whether an algorithm represented by its constant number is supported.
		/// </summary>
		/// <param name="Alg">Algorithm constant number.</param>
		/// <returns>True if the algorithm is supported, false otherwise.</returns>
		public bool IsAlgorithmSupported(int Alg)
		{
			int i;
			bool result = false;
			int _to;
			_to = FRegisteredClasses.Count - 1;
			i = 0;
			if (i <= _to)
			{
				_to++;
				do
				{
					if (((TElPublicKeyCrypto.MetaClass)FRegisteredClasses[i]).IsAlgorithmSupported(Alg))
					{
						result = true;
						break;
					}
					i++;
				} while (!(i == _to));
			}
			return result;
		}

		/// <summary>
		/// This method returns given registered PKC class.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RegisteredClasses")]
		public TElPublicKeyCrypto.MetaClass this[int Index]
		{
			// Index is not range-checked here; an out-of-range value reaches the list indexer.
			get { return GetRegisteredClass(Index); }
		}

		/// <summary>
		/// This property returns the number of registered classes.
		/// </summary>
		public int RegisteredClassCount
		{
			get { return GetRegisteredClassCount(); }
		}
	}
}
