using System;
using System.Runtime.CompilerServices;

namespace SBCryptoProv
{
	using System;
	using System.Collections;
	using SBUtils;
	using SBStrUtils;
	using SBSharedResource;
	using SBRDN;
	using SBLists;
	
	/// <summary>
	/// This class represents a container which holds cryptographic providers and allows to get the most suitable one.
	/// </summary>
	public class TElCustomCryptoProviderManager : SBBaseClasses.TSBComponentBase
	{
		
		/// <summary>
		/// Providers are tried in list order, so the registration order decides which provider wins
		/// when several support the same request.
		/// </summary>
		protected SBLists.ArrayList FProviders;
		/// <summary>
		/// Guards both the provider list and the default provider; readers take it for reading,
		/// changes take it for writing.
		/// </summary>
		protected TElSharedResource FLock;
		/// <summary>
		/// Set by the first registration and never cleared by unregistering, because the default
		/// provider cannot be unregistered.
		/// </summary>
		protected TElCustomCryptoProvider FDefaultProvider;
		
		
		/// <summary>
		/// Returns default provider.
		/// </summary>
		protected TElCustomCryptoProvider GetDefaultCryptoProvider()
		{
			FLock.WaitToRead();
			try
			{
				return this.FDefaultProvider;
			}
			finally
			{
				FLock.Done();
			}
		}
		
		
		/// <summary>
		/// Returns the crypto provider by index.
		/// </summary>
		protected TElCustomCryptoProvider GetCryptoProvider(int Index) 
		{
			FLock.WaitToRead();
			try
			{
				// The cast yields null rather than throwing if the entry is not a provider; an
				// index out of range throws from the list.
				return  FProviders[Index] as TElCustomCryptoProvider;
			}
			finally
			{
				FLock.Done();
			}
		}
		
		
		/// <summary>
		/// Returns number of providers in the current container.
		/// </summary>
		protected int GetCount()
		{
			FLock.WaitToRead();
			try 
			{
				return FProviders.Count;
			}
			finally 
			{
				FLock.Done();
			}
		}
		
		
		/// <summary>
		/// This publicated method is created for the purpose of
		/// overriding with some inherited implementation that would initialize necessary providers.
		/// </summary>
		
		public virtual void Init()
		{
		}
		
		
		/// <summary>
		/// This publicated method is created for the purpose of
		/// overriding with some inherited that would deinit necesary providers.
		/// </summary>
		
		public virtual void Deinit()
		{
		}
		
		
		/// <summary>
		/// Appends crypto provider to the current container.
		/// </summary>
		public int RegisterCryptoProvider(TElCustomCryptoProvider Prov)
		{
			int result;
			FLock.WaitToWrite();
			try 
			{
				// The manager link is set before the provider is added, so the provider already
				// points back to this manager when it becomes visible in the list.
				Prov.CryptoProviderManager = this;
				result = FProviders.Add(Prov);
				// The first provider ever registered becomes the default, so the lookups below
				// never see a null default once anything has been registered.
				if (FDefaultProvider == null)
				{
					FDefaultProvider = Prov;
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Removes cryptographic provider from the container.
		/// </summary>
		public void UnregisterCryptoProvider(TElCustomCryptoProvider Prov)
		{
			// Reads the default through the public property, which takes the shared lock for
			// reading while the write lock is already held by this thread.
			TElCustomCryptoProviderManager @__instance = this;
			FLock.WaitToWrite();
			try 
			{
				// Refused up front because every lookup calls the default provider first and would
				// otherwise keep using a provider that is no longer listed.
				if (Prov == @__instance.DefaultCryptoProvider)
				{
					throw new EElCryptoProviderManagerError(88087, "Cannot unregister " +
						"the default cryptographic provider");
				}
				int i = FProviders.IndexOf(Prov);
				// A provider that is not registered is ignored, with no error.
				if (i >= 0)
				{
					// The back-link is cleared only for a provider that was actually removed.
					Prov.FCryptoProviderManager = null;
					FProviders.RemoveAt(i);
				}
			}
			finally 
			{
				FLock.Done();
			}
		}
		
		
		/// <summary>
		/// Removes cryptographic provider from the container by its index.
		/// </summary>
		public void UnregisterCryptoProvider(int Index)
		{
			FLock.WaitToWrite();
			try 
			{
				if ((FProviders[Index] as TElCustomCryptoProvider) == FDefaultProvider)
				{
					throw new EElCryptoProviderManagerError(88087, "Cannot unregister " +
						"the default cryptographic provider");
				}
				(FProviders[Index] as TElCustomCryptoProvider).FCryptoProviderManager = null;
				// Like the overload that takes a provider, this one refuses to remove the default.
				FProviders.RemoveAt(Index);
			}
			finally 
			{
				FLock.Done();
			}
		}
		
		
		/// <summary>
		/// Sets custom cryptographic provider as the current default one.
		/// </summary>
		public void SetDefaultCryptoProvider(TElCustomCryptoProvider Prov)
		{
			TElCustomCryptoProviderManager @__instance = this;
			FLock.WaitToWrite();
			try 
			{
				int i = FProviders.IndexOf(Prov);
				if (i < 0)
				{
					// Registration takes the lock for writing again while this call already holds
					// it, so it relies on the shared resource accepting a nested write from the
					// same thread.
					@__instance.RegisterCryptoProvider(Prov);
				}
				FDefaultProvider = Prov;
			}
			finally 
			{
				FLock.Done();
			}
		}
		
		
		/// <summary>
		/// Sets pre-registered cryptographic provider as the current default one.
		/// </summary>
		public void SetDefaultCryptoProvider(int Index)
		{
			FLock.WaitToWrite();
			try
			{
				// An index out of range throws here and the current default is kept.
				FDefaultProvider = FProviders[Index] as TElCustomCryptoProvider;
			}
			finally 
			{
				FLock.Done();
			}
		}
		
		
		/// <summary>
		/// Sets some provider of the given metaclass as the current default one.
		/// If no such provider is registered, default instance of the given metaclass will be 
		/// requested from the provider; generated provider instance will be automatically registered in the container.
		/// </summary>
		public void SetDefaultCryptoProviderType(TElCustomCryptoProvider.MetaClass Value)
		{
			FLock.WaitToWrite();
			try 
			{
				// Checked under the lock; skipped if no provider has been registered yet, since
				// the default is then null.
				if (FDefaultProvider != null && FDefaultProvider.GetMetaClass() == Value)
				{
					return;
				}
				bool found = false;
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				// The do-while walks indexes 0 to Count-1; the guard skips it when the list is
				// empty. For 3 providers, stop becomes 3 and i takes 0, 1 and 2.
				if (i <= stop)
				{
					stop++;
					do 
					{
						if ((FProviders[i] as TElCustomCryptoProvider).GetMetaClass() == Value)
						{
							FDefaultProvider = FProviders[i] as TElCustomCryptoProvider;
							found = true;
							break;
						}
						i++;
					}
					while (i != stop);
				}
				if (!found)
				{
					// A temporary instance exists only to ask for the shared default instance, and
					// it is freed even when that call throws.
					TElCustomCryptoProvider tempProv = Value.@new() as TElCustomCryptoProvider;
					TElCustomCryptoProvider defInstance;
					try 
					{
						defInstance = tempProv.GetDefaultInstance();
					}
					finally 
					{
						object tempObj = tempProv;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						tempProv = (TElCustomCryptoProvider)tempObj;
					}
					// Registering adds the shared instance to the list, which makes it eligible in
					// later lookups.
					i = this.RegisterCryptoProvider(defInstance);
					FDefaultProvider = FProviders[i] as TElCustomCryptoProvider;
				}
			}
			finally 
			{
				FLock.Done();
			}
		}
		
		
		/// <summary>
		/// Returns the most suitable cryptographic provider which could perform a requested cryptographic operation.
		/// Input parameters are compared to each registered provider; following parameters are taken into account
		/// when choosing the most suitable one (in the requested order):
		/// algorithm - provider must support exactly this algorithm type; if no such provider exists, an exception
		/// is raised and cryptographic operation is abandoned.
		/// mode - provider should support this mode; if no such provider exists, an exception
		/// is raised and cryptographic operation is abandoned.
		/// operation - some special operations which must be presented by the provider; if no such provider exists, an exception
		/// is raised and cryptographic operation is abandoned.
		/// 
		/// If no suitable  provider is found, an exception is raised. In this case, cryptographic operation is abandoned.
		/// </summary>
		public TElCustomCryptoProvider GetSuitableProvider(int Operation, int Algorithm, int Mode, 
			TElCustomCryptoKey Key, TElCPParameters Params)
		{
			TElCustomCryptoProvider result = null;
			FLock.WaitToRead();
			try 
			{
				// The default provider is asked first and is not checked for Enabled, so a
				// disabled default still serves any request it supports.
				if (FDefaultProvider.IsOperationSupported(Operation, Algorithm, Mode, Key, Params))
				{
					result = FDefaultProvider;
				}
				else
				{
					int i;
					int stop = FProviders.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do 
						{
							// Only enabled providers are considered, and the first match in
							// registration order wins.
							if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, Algorithm, Mode, Key, Params))
							{
								result = FProviders[i] as TElCustomCryptoProvider;
								break;
							}
							i++;
						}
						while (i != stop);
					}
				}
			}
			finally 
			{
				FLock.Done();
			}
			// The error is raised after the lock is released, so failing to find a provider never
			// leaves the lock held.
			if (result == null)
			{
				__Global.RaiseNoSuitableProvError(Operation, Algorithm, Mode);
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns the most suitable cryptographic provider which could perform a requested cryptographic operation.
		/// If no suitable  provider is found, an exception is raised. In this case, cryptographic operation is abandoned.
		/// </summary>
		public TElCustomCryptoProvider GetSuitableProvider2(int Operation, byte[] AlgOID, byte[] AlgParams, 
			int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			TElCustomCryptoProvider result = null;
			FLock.WaitToRead();
			try 
			{
				if (FDefaultProvider.IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))
				{
					result = FDefaultProvider;
				}
				else
				{
					int i;
					int stop = FProviders.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do 
						{
							if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))
							{
								result = FProviders[i] as TElCustomCryptoProvider;
								break;
							}
							i++;
						}
						while (i != stop);
					}
				}
			}
			finally 
			{
				FLock.Done();
			}
			if (result == null)
			{
				// The OID and parameters are turned into text only on this failure path, to build
				// the message.
				__Global.RaiseNoSuitableProvError(Operation, SBStrUtils.__Global.OIDToStr(AlgOID), SBUtils.__Global.BinaryToString(AlgParams), 
					Mode);
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns the most suitable cryptographic provider which could perform a requested cryptographic algorithm.
		/// If no suitable  provider is found, an exception is raised.
		/// </summary>
		public TElCustomCryptoProvider GetSuitableProvider3(int Algorithm, int Mode)
		{
			TElCustomCryptoProvider result = null;
			FLock.WaitToRead();
			try 
			{
				if (FDefaultProvider.IsAlgorithmSupported(Algorithm, Mode))
				{
					result = FDefaultProvider;
				}
				else
				{
					int i;
					int stop = FProviders.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do 
						{
							if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))
							{
								result = FProviders[i] as TElCustomCryptoProvider;
								break;
							}
							i++;
						}
						while (i != stop);
					}
				}
			}
			finally 
			{
				FLock.Done();
			}
			if (result == null)
			{
				// Zero stands in for the operation, since this lookup covers an algorithm only.
				__Global.RaiseNoSuitableProvError(0, Algorithm, Mode);
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns the most suitable cryptographic provider which could perform a requested cryptographic operation.
		/// If no suitable  provider is found, an exception is raised.
		/// </summary>
		public TElCustomCryptoProvider GetSuitableProvider4(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			TElCustomCryptoProvider result = null;
			FLock.WaitToRead();
			try 
			{
				if (FDefaultProvider.IsAlgorithmSupported(AlgOID, AlgParams, Mode))
				{
					result = FDefaultProvider;
				}
				else
				{
					int i;
					int stop = FProviders.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do 
						{
							if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))
							{
								result = FProviders[i] as TElCustomCryptoProvider;
								break;
							}
							i++;
						}
						while (i != stop);
					}
				}
			}
			finally 
			{
				FLock.Done();
			}
			if (result == null)
			{
				__Global.RaiseNoSuitableProvError(0, SBStrUtils.__Global.OIDToStr(AlgOID), SBUtils.__Global.BinaryToString(AlgParams), Mode);
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns whether some registered cryptographic provider supports the requested cryptographic operation.
		/// 
		/// </summary>
		public bool IsOperationSupported(int Operation, int Algorithm, int Mode, 
			TElCustomCryptoKey Key, TElCPParameters Params)
		{
			// Unlike the lookups above, the default gets no special treatment and disabled
			// providers are never counted.
			bool result = false;
			FLock.WaitToRead();
			try 
			{
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, Algorithm, Mode, Key, Params))
						{
							result = true;
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns whether some registered cryptographic provider supports the requested cryptographic operation.
		/// </summary>
		public bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, 
			int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			bool result = false;
			FLock.WaitToRead();
			try 
			{
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))
						{
							result = true;
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns whether some registered cryptographic provider supports the requested cryptographic algorithm.
		/// </summary>
		public bool IsAlgorithmSupported(int Algorithm, int Mode = 0)
		{
			bool result = false;
			FLock.WaitToRead();
			try 
			{
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))
						{
							result = true;
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns whether some registered cryptographic provider supports the requested cryptographic algorithm.
		/// </summary>
		public bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode = 0)
		{
			bool result = false;
			FLock.WaitToRead();
			try 
			{
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))
						{
							result = true;
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns whether the provider is allowed for usage.
		/// </summary>
		public virtual bool IsProviderAllowed(TElCustomCryptoProvider Prov)
		{
			// Always allows; this is the hook for subclasses to restrict providers.
			bool result = true;
			return result;
		}
		
		
		/// <summary>
		/// Requests the first enabled provider that supports the algorithm for specific algorithm property.
		/// </summary>
		public byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			// An empty array is returned when no enabled provider supports the algorithm, so
			// callers cannot tell "unsupported" apart from an empty property value.
			byte[] result = SBUtils.__Global.EmptyArray();
			FLock.WaitToRead();
			try 
			{
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))
						{
							result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmProperty(Algorithm, Mode, PropID);
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Requests the first enabled provider that supports the algorithm for specific algorithm property.
		/// </summary>
		public byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			FLock.WaitToRead();
			try 
			{
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))
						{
							result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns class of the specified algorithm from the first enabled provider that supports it.
		/// </summary>
		public int GetAlgorithmClass(int Algorithm)
		{
			// Zero is returned when no enabled provider supports the algorithm.
			int result = 0;
			FLock.WaitToRead();
			try 
			{
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						// Support is tested with mode 0, meaning the class is taken from the first
						// provider that supports the algorithm in that mode.
						if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, 0))
						{
							result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmClass(Algorithm);
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Returns class of the specified algorithm from the first enabled provider that supports it.
		/// </summary>
		public int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
		{
			int result = 0;
			FLock.WaitToRead();
			try 
			{
				int i;
				int stop = FProviders.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, 0))
						{
							result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmClass(AlgOID, AlgParams);
							break;
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally 
			{
				FLock.Done();
			}
			return result;
		}
		
		
		/// <summary>
		/// Registered cryptographic providers.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CryptoProviders")]
		public TElCustomCryptoProvider this[int Index] 
		{ 
			get { return GetCryptoProvider(Index); }
		}
		
		public int Count
		{
			get { return GetCount(); }
		}
		
		
		/// <summary>
		/// Returns the current default cryptographic provider.
		/// The first registered provider becomes the default one unless another one is set.
		/// </summary>
		public TElCustomCryptoProvider DefaultCryptoProvider 
		{
			get { return GetDefaultCryptoProvider(); }
		}
		
		
		/// <summary>
		/// Constructor of the object.
		/// </summary>
		public TElCustomCryptoProviderManager() : base()
		{
			this.FProviders = new SBLists.ArrayList();
			FLock = new TElSharedResource();
			FDefaultProvider = null;
			// Init is virtual and runs from the constructor, so an override runs before the
			// constructors of subclasses have set their own fields.
			Init();
		}
		
		
		/// <summary>
		/// Destructor of the object.
		/// </summary>
		public override void Destroy()
		{
			// Deinit runs while the lock and the list still exist, so overrides may still
			// unregister providers.
			Deinit();
			object __temp_obj_0 = FLock;
			SBUtils.__Global.FreeAndNil(ref __temp_obj_0);
			FLock = (TElSharedResource)__temp_obj_0;
			
			object __temp_obj_1 = FProviders;
			// Freeing the list does not free the providers it holds.
			SBUtils.__Global.FreeAndNil(ref __temp_obj_1);
			FProviders = (SBLists.ArrayList)__temp_obj_1;
			
			base.Destroy();
		}
	}
}
