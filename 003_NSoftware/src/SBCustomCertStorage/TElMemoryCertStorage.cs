/*
 * Keeps certificates only in memory, in FCertificateList, and persists nothing. Add stores a
 * Clone-made copy under FSharedResource's write lock, GetCertificates reads under the read lock,
 * and Remove deletes by index under the write lock and sets FRebuildChains.
 */
using System;
using System.ComponentModel;
using SBX509;
using SBPKCS7;
using SBUtils;
using SBPKCS12;
using SBConstants;
using SBBaseClasses;
using SBLists;

namespace SBCustomCertStorage
{
	using TSBHandle = System.Int32;

    /// <summary>
    /// Non-native memory certificate storage.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
public class TElMemoryCertStorage : TElCustomCertStorage
	{
		protected internal SBLists.TSBDisposableObjectList FCertificateList;
		protected internal override int GetCount()
		{
var Result = 0;
			Result = FCertificateList.Count;
			return Result;
		}//TElMemoryCertStorage.GetCount
		
		/// <summary>
		/// Both bounds are checked under the read lock, so a negative or too-large index returns
		/// null.
		/// </summary>
		public override TElX509Certificate GetCertificates(int Index)
		{
var Result = default(TElX509Certificate);
			FSharedResource.WaitToRead();
			try
			{
				if (Index >= FCertificateList.Count || Index < 0)
				{
					Result = null;
					return Result;
				}

				Result = FCertificateList[Index] as TElX509Certificate;
			}
			finally { FSharedResource.Done(); }
			
			return Result;
		}//TElMemoryCertStorage.GetCertificates
		
		/// <summary>
	    /// Initializes a new instance of the TElMemoryCertStorage class
	    /// </summary>
		/// <param name="Owner">The owner component.</param>
	    public TElMemoryCertStorage(SBBaseClasses.Component Owner) : base(Owner)
		{
FCertificateList = new TSBDisposableObjectList();
		}//TElMemoryCertStorage.Create
		
	    public TElMemoryCertStorage() : this(null)
	    {
	    }
		
		/// <summary>
		/// Each certificate is taken out of the list with Extract and then freed, and the list
		/// itself is freed last.
		/// </summary>
		public override void  Destroy()
		{
object tmpVar = default(object);
while (FCertificateList.Count > 0)
			{
tmpVar = FCertificateList[0];
FCertificateList.Extract(FCertificateList[0]);
				SBUtils.__Global.FreeAndNil(ref tmpVar);
			}
tmpVar = FCertificateList;
SBUtils.__Global.FreeAndNil(ref tmpVar);
FCertificateList = (TSBDisposableObjectList)tmpVar;
			base.Destroy();
		}//TElMemoryCertStorage.Destroy
		
		/// <summary>
		/// The clone is created and added inside the write lock, and the storage keeps the clone,
		/// never the caller's object. A null certificate is ignored.
		/// </summary>
		public override void  Add(TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
		{
if (X509Certificate == null)
			{
				return;
			}

			FRebuildChains = true;
			FSharedResource.WaitToWrite();
			try
			{
				var Certificate = new TElX509Certificate((TSBComponentBase)null);
				X509Certificate.Clone(Certificate, CopyPrivateKey);
				if (FCryptoProviderManager != null)
					Certificate.CryptoProviderManager = FCryptoProviderManager;
				
				FCertificateList.Add(Certificate);
			}
			finally	{ FSharedResource.Done(); }
		}//TElMemoryCertStorage.Add
		
		/// <summary>
		/// An Index at or past Count removes nothing, but FRebuildChains is still set.
		/// </summary>
		public override void  Remove(int Index)
		{
FSharedResource.WaitToWrite();
			try
			{
				if (Index < FCertificateList.Count)
				{
var X509Object = FCertificateList[Index] as TElX509Certificate;

FCertificateList.RemoveAt(Index);
				}

				FRebuildChains = true;
			}
			finally	{ FSharedResource.Done(); }
		}//TElMemoryCertStorage.Remove
		
		/// <summary>
		/// Returns the live list itself; changes made through it bypass FSharedResource and leave
		/// FRebuildChains unchanged.
		/// </summary>
		public TSBDisposableObjectList CertificateList
		{
			get { return FCertificateList; }
		}//TElMemoryCertStorage.get_CertificateList
		
		public override TElCustomCertStorage.MetaClass GetMetaClass()
		{
return TElMemoryCertStorage.MetaClass.Instance;
		}//TElMemoryCertStorage.GetMetaClass

		public new class MetaClass : TElCustomCertStorage.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() : base()
			{ }
			
			public override System.Type ActualType() { return typeof(TElMemoryCertStorage); }
			
			public object @new(SBBaseClasses.Component Owner)
			{
				return new TElMemoryCertStorage(Owner);
			}
			
			public object @new()
			{
				return new TElMemoryCertStorage();
			}
			//TElMemoryCertStorage.MetaClass.new
		}
	}
}
