/*
 * Holds certificates in memory and mirrors them to a single file, read and written as PFX when
 * Password is non-empty and as PKCS#7 otherwise. Contents load lazily: GetCount, GetCertificates,
 * Validate, Remove and Save call LoadFromFile while FLoaded is false, and csatImmediate loads as
 * soon as the file name or access type is set. SaveOptions bits decide when the list is written
 * back: bit 0 on Destroy, bit 1 to the old file before FileName changes, and bit 2 after Add,
 * Remove or Clear. List changes run under FSharedResource's write lock, and GetCertificates reads
 * under its read lock.
 */
using System;
using System.IO;
using System.ComponentModel;
using SBX509;
using SBPKCS7;
using SBUtils;
using SBStrUtils;
using SBPKCS12;
using SBConstants;
using SBBaseClasses;
using SBLists;


namespace SBCustomCertStorage
{
	using TSBHandle = System.Int32;

    /// <summary>
    /// Non-native file-based certificate storage.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
public class TElFileCertStorage : TElCustomCertStorage
	{
		/// <summary>
		/// Holds the certificates of this storage; Add inserts its own cloned certificates rather
		/// than the caller's objects.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FCertificateList;
		private string FFileName;
		private string FPassword;
		/// <summary>
		/// True once the file has been read or an empty storage file has been created. It is reset
		/// to false on a file name change and by Reload, and the reading accessors check it before
		/// they touch the list.
		/// </summary>
		private bool FLoaded;
		private TSBFileCertStorageAccessType FAccessType;
		private short FSaveOptions;
		
		/// <summary>
		/// Does nothing when FileName is empty, and FLoaded then stays false. Otherwise it reads
		/// the whole file into a buffer and parses it. A non-zero error code throws
		/// EElCertStorageError, which also skips setting FLoaded, so the next access tries the load
		/// again.
		/// </summary>
		protected internal void  LoadFromFile()
		{
if (SBStrUtils.__Global.StringIsEmpty(FFileName))
			{
				return;
			}

			if (!(FLoaded))
			{
var Size = 0;
Stream Stream = null;
var Buffer = default(Byte[]);

try
				{
					Stream = new FileStream(FFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					Size = (int)Stream.Length;
					SBUtils.__Global.SetLength(ref Buffer, Size);
					Stream.Read(Buffer, 0, Size);
					
var Error = default(int);
					if ((FPassword != null ? FPassword.Length : 0) > 0)
					{
						Error = LoadFromBufferPFX(Buffer, FPassword);
					}
					else
					{
						Error = LoadFromBufferPKCS7(Buffer);
					}

					if (Error != 0)
					{
						throw new EElCertStorageError(Error, "Unable to mount file storage");
					}
				}
finally
				{
					if (Stream != null)
						Stream.Close();
				}				
			}

			FLoaded = true;
		}//TElFileCertStorage.LoadFromFile
		
		/// <summary>
		/// Empties the list under the write lock by extracting the first entry until none remain.
		/// FLoaded is left as it is, so callers adjust it themselves.
		/// </summary>
		protected internal void  InternalClear()
		{
FSharedResource.WaitToWrite();

			try
			{
				while (FCertificateList.Count > 0)
				{
var tmpVar = FCertificateList.Extract(FCertificateList[0]);
				}
			}
			finally	{ FSharedResource.Done(); }
		}//TElFileCertStorage.InternalClear
		
		/// <summary>
		/// Runs when the new file does not exist. It clears the list, marks it loaded so later
		/// accesses use the empty list instead of reading the file, and writes that empty storage
		/// to FFileName. A failure always ends in an exception: the original one if the default
		/// handler asks for a rethrow, otherwise EElCertStorageError.
		/// </summary>
		protected internal void  CreateEmptyStorage()
		{
InternalClear();

			try
			{
				FLoaded = true;
				SaveToFile(FFileName);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				
				throw new EElCertStorageError("Unable to mount file storage");
			}
		}//TElFileCertStorage.CreateEmptyStorage
		
		protected internal override int GetCount()
		{
var Result = 0;
			if (!(FLoaded))
			{
				LoadFromFile();
			}

			Result = FCertificateList.Count;
			return Result;
		}//TElFileCertStorage.GetCount
		
		/// <summary>
		/// Acts only when the name differs from the current one. Example: with SaveOptions bit 1
		/// set and a current file, switching names first saves to the old file. It then clears the
		/// list, creates the new file empty if it is missing, and under csatImmediate reloads from
		/// the new file.
		/// </summary>
		protected internal void  SetFileName(string FileName)
		{
if (SBUtils.__Global.CompareStr(FileName, FFileName) != 0)
			{
				if (((FSaveOptions & ((1 << (1))) ) == ((1 << (1)))) && !(string.ReferenceEquals(FFileName, null)) && FFileName.Length > 0)
				{
					// Save runs while FFileName still holds the old name, so the current
					// certificates go to the old file.
					Save();
				}

				InternalClear();
				FFileName = FileName;
				FLoaded = false;

				if (!(File.Exists(FileName)))
				{
					CreateEmptyStorage();
				}

				if (FAccessType == TSBFileCertStorageAccessType.csatImmediate)
				{
					Reload();
				}
			}
		}//TElFileCertStorage.SetFileName
		
		/// <summary>
		/// Only a switch to csatImmediate acts at once, by loading the file if it is not loaded
		/// yet; switching to csatOnDemand keeps whatever list is already loaded.
		/// </summary>
		protected internal void  SetAccessType(TSBFileCertStorageAccessType Value)
		{
			if (FAccessType != Value)
			{
				FAccessType = Value;

				if (Value == TSBFileCertStorageAccessType.csatImmediate && !(FLoaded))
				{
					LoadFromFile();
				}
			}
		}//TElFileCertStorage.SetAccessType
		
		/// <summary>
		/// An index at or beyond Count yields null instead of throwing.
		/// </summary>
		public override TElX509Certificate GetCertificates(int Index)
		{
var Result = default(TElX509Certificate);
			if (!(FLoaded))
			{
				LoadFromFile();
			}

			FSharedResource.WaitToRead();
			try
			{
				if (Index < FCertificateList.Count)
				{
					Result = FCertificateList[Index] as TElX509Certificate;
				}
				else
				{
					Result = null;
				}
			}
			finally	{ FSharedResource.Done(); }
			
			return Result;
		}//TElFileCertStorage.GetCertificates
		
		/// <summary>
	    /// Initializes a new instance of the TElFileCertStorage class
	    /// </summary>
		/// <param name="Owner">The owner component</param>
	    public TElFileCertStorage(SBBaseClasses.Component Owner) : base(Owner)
		{
FCertificateList = new TSBDisposableObjectList();
			FLoaded = false;
			FAccessType = TSBFileCertStorageAccessType.csatOnDemand;
			FSaveOptions = 0;
			FPassword = SBStrUtils.__Global.EmptyString;
		}//TElFileCertStorage.Create
		
	    public TElFileCertStorage() : this(null)
	    {
	    }
		
		/// <summary>
		/// With SaveOptions bit 0 set, the list is saved first while it still holds the
		/// certificates. Then each certificate is extracted and freed under the write lock, the
		/// list itself is freed, and the password string is released.
		/// </summary>
		public override void  Destroy()
		{
if ((FSaveOptions & ((1 << (0))) ) == ((1 << (0))))
			{
				Save();
			}

FSharedResource.WaitToWrite();
			try
			{
				TElX509Certificate Certificate;
				object tmpVar;

				while (FCertificateList.Count > 0)
				{
Certificate = FCertificateList.Extract(FCertificateList[0]) as TElX509Certificate;
					tmpVar = Certificate;
					SBUtils.__Global.FreeAndNil(ref tmpVar);
					Certificate = (TElX509Certificate)tmpVar;
				}

tmpVar = FCertificateList;
				SBUtils.__Global.FreeAndNil(ref tmpVar);
FCertificateList = (TSBDisposableObjectList)tmpVar;
			}
finally	{ FSharedResource.Done(); }

			SBUtils.__Global.ReleaseString(ref FPassword, true);
			base.Destroy();
		}//TElFileCertStorage.Destroy
		
		/// <summary>
		/// Reason starts at 1 and the result at cvInvalid. Both are returned unchanged when the
		/// storage cannot be loaded, for example when FileName is empty, because LoadFromFile then
		/// returns without setting FLoaded.
		/// </summary>
		public override TSBCertificateValidity Validate(TElX509Certificate Certificate, ref int Reason, bool CheckCACertDates, DateTime ValidityMoment)
		{
var Result = default(TSBCertificateValidity);
			Result = TSBCertificateValidity.cvInvalid;

			Reason = 1;
			if (!(FLoaded))
			{
				LoadFromFile();
			}

			if (!FLoaded)
			{
				return Result;
			}

			Result = base.Validate(Certificate, ref Reason, CheckCACertDates, ValidityMoment);

			return Result;
		}//TElFileCertStorage.Validate
		
		/// <summary>
		/// Ignores a null argument. Otherwise it stores a new certificate filled by Clone from the
		/// argument, so the caller keeps its own object; CopyPrivateKey is passed on to Clone.
		/// </summary>
		public override void  Add(TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
		{
if (X509Certificate == null)
			{
				return;
			}

			FRebuildChains = true;
			TElX509Certificate Certificate = new TElX509Certificate((TSBComponentBase)null);
			X509Certificate.Clone(Certificate, CopyPrivateKey);
			if (FCryptoProviderManager != null)
				Certificate.CryptoProviderManager = FCryptoProviderManager;
			
			FSharedResource.WaitToWrite();
			try
			{
				FCertificateList.Add(Certificate);
			}
			finally	{ FSharedResource.Done(); }

			if ((FSaveOptions & ((1 << (2))) ) == ((1 << (2))))
			{
				Save();
			}
		}//TElFileCertStorage.Add
		
		public override void  Remove(int Index)
		{
if (!(FLoaded))
			{
				LoadFromFile();
			}

			// The index is checked under the read lock. The read lock is then released and the
			// write lock taken, so the list is not locked between the two and the index is
			// checked again under the write lock.
			FSharedResource.WaitToRead();
			if (Index < FCertificateList.Count && Index >= 0)
			{
				FSharedResource.Done();
FSharedResource.WaitToWrite();
				try
				{
					if (Index < FCertificateList.Count && Index >= 0)
					{
var Certificate = FCertificateList[Index] as TElX509Certificate;
FCertificateList.RemoveAt(Index);
					FRebuildChains = true;
					}
				}
finally	{ FSharedResource.Done(); }

				// Saving happens only when the index passed the first range check.
				if ((FSaveOptions & ((1 << (2)))) == ((1 << (2))))
					Save();
			}
			else
			{
				FSharedResource.Done();
			}
		}//TElFileCertStorage.Remove
		
		public override void  Clear()
		{
InternalClear();
			if ((FSaveOptions & ((1 << (2)))) == ((1 << (2))))
				Save();
		}//TElFileCertStorage.Clear

		/// <summary>
		/// Sizes the output in two passes: the first call with an empty buffer reports the needed
		/// Size, the buffer is grown to it, and the second call fills it and sets Success. Only on
		/// success is the file created or truncated and written. An empty FileName writes nothing.
		/// </summary>
		public void  SaveToFile(string FileName)
		{
var Size = 0;
var Buffer = default(Byte[]);

			if ((FileName != null ? FileName.Length : 0) == 0)
			{
				return;
			}

			Size = 0;
			Stream Stream;
			bool Success = false;

			SBUtils.__Global.SetLength(ref Buffer, Size);
			if ((FPassword != null ? FPassword.Length : 0) > 0)
			{
				SaveToBufferPFX(ref Buffer, 0, ref Size, FPassword);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				Success = SaveToBufferPFX(ref Buffer, 0, ref Size, FPassword) == 0;
			}
			else
			{
				SaveToBufferPKCS7(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				Success = SaveToBufferPKCS7(ref Buffer, ref Size);
			}

			if (Success)
			{
				Stream = null;
try
				{
					SBUtils.__Global.SetLength(ref Buffer, Size);
					Stream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None);
					Stream.Write(Buffer, 0, ((Array)Buffer != null) ? ((Array)Buffer).Length : 0);
				}
				finally
				{
					if (Stream != null)
						Stream.Close();
				}
			}
		}//TElFileCertStorage.SaveToFile

		/// <summary>
		/// Causes certificate storage to reload its contents from file specified with FileName
		/// property.
		/// </summary>
		public void  Reload()
		{
// Clearing the list and resetting FLoaded is what makes LoadFromFile read the file again, since it
// skips reading while FLoaded is true.
if (FLoaded)
			{
				InternalClear();
				FLoaded = false;
			}

			LoadFromFile();
		}//TElFileCertStorage.Reload
		
		/// <summary>
		/// Causes certificate storage to save its contents to file specified with FileName
		/// property.
		/// </summary>
		public void  Save()
		{
// Only a loaded storage is written. An unloaded one is loaded first, and one that stays unloaded,
// as with an empty FileName, is not written at all.
try
			{
				if (!(FLoaded))
				{
					LoadFromFile();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				
				// After a handled load failure nothing is saved, so the file is not overwritten
				// with the current in-memory contents.
				return;
			}
			
			if (FLoaded)
			{
				SaveToFile(FFileName);
			}
		}//TElFileCertStorage.Save

		public string FileName
		{
			get { return FFileName; }
			set { SetFileName(value); }
		}//TElFileCertStorage.set_FileName
		
		/// <summary>
		/// Also decides the file format for both loading and saving: non-empty means PFX, empty
		/// means PKCS#7. Changing it does not reload the file.
		/// </summary>
		public string Password
		{
			get { return FPassword; }
			set { FPassword = value; }
		}//TElFileCertStorage.set_Password
		
		public TSBFileCertStorageAccessType AccessType
		{
			get { return FAccessType; }
			set { SetAccessType(value); }
		}//TElFileCertStorage.set_AccessType
		
		public short SaveOptions
		{
			get { return FSaveOptions; }
			set { FSaveOptions = value; }
		}//TElFileCertStorage.set_SaveOptions
		
		public override TElCustomCertStorage.MetaClass GetMetaClass()
		{
return TElFileCertStorage.MetaClass.Instance;
		}//TElFileCertStorage.GetMetaClass

		public new class MetaClass : TElCustomCertStorage.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() : base()
			{ }
			
			public override System.Type ActualType() { return typeof(TElFileCertStorage); }
			
			public object @new(SBBaseClasses.Component Owner)
			{
				return new TElFileCertStorage(Owner);
			}
			
			public object @new()
			{
				return new TElFileCertStorage();
			}
			//TElFileCertStorage.MetaClass.new
		}
	}
}
