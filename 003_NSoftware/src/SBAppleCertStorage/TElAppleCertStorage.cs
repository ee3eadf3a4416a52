/*
 * Exposes the certificates held in Apple keychains as a certificate storage, calling the Security
 * and Core Foundation APIs through SB_ wrappers, with keychain files on macOS and the device
 * keychain on iOS. The static members forward to the MetaClass singleton, which reads and edits
 * the user's keychain search list and creates or deletes keychain files on macOS only. Each
 * instance keeps parallel arrays: FCertRefs holds Security certificate references, FList holds
 * certificate objects built on demand (or null), and FKeychainIndexes tags each certificate with
 * the keychain it came from. Open and OpenKeychainByIndex refill these arrays under the
 * FSharedResource write lock after ClearInfo empties them, while GetCertificates, Remove and
 * ExportWithPrivateKey index into them. Adding or clearing certificates ends with a full reload,
 * and on macOS any change to Keychains also reloads through HandleKeychainsChange.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBCryptoProvBuiltIn;
using SBX509;
using SBAppleCommon;
using SBLists;
using SBStringList;
using SBUtils;
using SBStrUtils;
using SBTypes;
using SBCustomCertStorage;
using SBCryptoProv;
using SBBaseClasses;
using SBThreading;
using static SBAppleCommon.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBAppleCertStorage
{
	/// <summary>
	/// The component represents a Mac OS keychain, providing access to and management of personal certificates and their corresponding private keys.
	/// </summary>
	public class TElAppleCertStorage : TElCustomCertStorage
	{
		/// <summary>
		/// Cache that runs parallel to FCertRefs: entry i stays null until GetCertificates builds
		/// the certificate object for FCertRefs[i]. Open pads it with nulls to the same length as
		/// FCertRefs, and ClearInfo depends on that equal length to release every reference.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FList;
		/// <summary>
		/// Holds the operations that need no storage instance. The outer class's static methods
		/// forward to the single Instance, and the protected constructor keeps code outside this
		/// class hierarchy from making further instances.
		/// </summary>
		public class MetaClass : TElCustomCertStorage.MetaClass
		{
			public static readonly TElAppleCertStorage.MetaClass Instance = new TElAppleCertStorage.MetaClass();
			
			protected MetaClass() { }
			
			public override Type ActualType()
			{
				return typeof(TElAppleCertStorage);
			}
			
			public object @new(Component Owner)
			{
				return new TElAppleCertStorage(Owner);
			}
			
			public object @new()
			{
				return new TElAppleCertStorage();
			}

			/// <summary>
			/// Returns the list of opened keychains on the system or device
			/// </summary>
			/// <param name="Keychains"> The object where the list of keychains will be returned. </param>
			public virtual void GetOpenedKeychains(TElStringList Keychains)
			{
				// The keychain search list and keychain files exist only on macOS, so each
				// keychain method of this class starts with this check and throws error 101 on iOS
				// before any Apple call is made.
				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				// BeginUpdate and EndUpdate bracket the whole rebuild, and the outer finally ends
				// the update even when an Apple call throws. The list is cleared first, so after
				// an error it holds only the paths read before the failure.
				Keychains.BeginUpdate();
				try
				{
					Keychains.Clear();

					IntPtr pKeychnlist = IntPtr.Zero;
					// SecKeychainCopySearchList hands back a new CF array owned by this method and
					// released by FreeCF in the inner finally. A nonzero status throws error 16
					// with the OS message, and a zero status with no array throws error 16 with
					// detail 3.
					int status = SB_SecKeychainCopySearchList(ref pKeychnlist);
					if(status != 0 || pKeychnlist == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(16, status, "Failed to get list of keychains due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(16, 3, "Failed to get list of keychains due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
					IntPtr pUnmanagedKeychainPath = IntPtr.Zero;
					try
					{
						int keychnlistLength = SB_CFArrayGetCount(pKeychnlist);
						// A small placeholder block is allocated so that the FreeHGlobal at the
						// top of every iteration, and the one in the finally, always frees exactly
						// the one block that is live at that moment.
						pUnmanagedKeychainPath = Marshal.AllocHGlobal(IntPtr.Size);
						for(int i = 0; i <= keychnlistLength - 1; i++)
						{
							byte[] keychainPath = null;
							SetLength(ref keychainPath, 0);
							Marshal.FreeHGlobal(pUnmanagedKeychainPath);
							// The keychain reference is read from the array without being
							// retained, so it is only cleared afterwards and never released.
							IntPtr hKeychain = SB_CFArrayGetValueAtIndex(pKeychnlist, i);
							string path = "";
							// pathLength goes in as the buffer size of 1024 and comes back from
							// SecKeychainGetPath as the number of bytes written. For example, a
							// 40-byte path returns 40, and only those 40 bytes are copied back
							// into the managed array.
							uint pathLength = 1024;
							SetLength(ref keychainPath, (int)pathLength);
							pUnmanagedKeychainPath = Marshal.AllocHGlobal((IntPtr)pathLength);
							// Copying the freshly zeroed managed array into the new block leaves
							// the unmanaged buffer zero-filled before SecKeychainGetPath writes
							// into it.
							Marshal.Copy(keychainPath, 0, pUnmanagedKeychainPath, (int)pathLength);
							status = SB_SecKeychainGetPath(hKeychain, ref pathLength, pUnmanagedKeychainPath);
							hKeychain = IntPtr.Zero;
							if(status != 0) throw new EElCertStorageError(16, status, "Failed to get list of keychains due to Apple Security Framework error: " + GetOSStatusString(status));
							Marshal.Copy(pUnmanagedKeychainPath, keychainPath, 0, (int)pathLength);
							// Trailing zero bytes are removed before the bytes are decoded as
							// UTF-8, so a terminator inside the reported length does not end up in
							// the string.
							path = UTF8ToStr(TrimTrailingZeros(keychainPath));
							
							Keychains.Add(path);
						}
					}
					finally
					{
						// Releases the last path buffer and the copied search list whether the
						// loop finished or an Apple call threw.
						Marshal.FreeHGlobal(pUnmanagedKeychainPath);
						FreeCF(pKeychnlist);
					}
				}
				finally
				{
					Keychains.EndUpdate();
				}
			}
			
			/// <summary>
			/// Appends the specified keychain to the current user's keychain search list and drops the system keychain from that list.
			/// </summary>
			/// <param name="KeychainPath"> The file system path of the keychain to add to the keychain search list. </param>
			public virtual void AddToSearchList(string KeychainPath)
			{
				// Reads the current search list, copies it into a mutable array, drops the first
				// entry whose path equals the system keychain path, appends the keychain opened
				// from KeychainPath, and writes the array back with SecKeychainSetSearchList.
				// There is no check for a keychain that is already listed, so adding the same path
				// twice lists it twice.
				IntPtr pKeychnlist = IntPtr.Zero;
				IntPtr pTmpKeychnlist = IntPtr.Zero;
				int status;
				int keychnlistLength;
				IntPtr pUnmanagedKeychainPath = IntPtr.Zero;
				IntPtr pUnmanagedDefaultKcPath = IntPtr.Zero;
				IntPtr pSpecifiedKeychain = IntPtr.Zero;

				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				try
				{
					status = SB_SecKeychainCopySearchList(ref pKeychnlist);
					if(status != 0 || pKeychnlist == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(17, 3, "Failed to change keychain search list due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}

					// ConvertToSecString supplies the bytes handed to SecKeychainOpen. The
					// unmanaged copy stays alive until the finally releases it.
					byte[] unmanagedKeychainPath = ConvertToSecString(KeychainPath);
					pUnmanagedKeychainPath = Marshal.AllocHGlobal(unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					Marshal.Copy(unmanagedKeychainPath, 0, pUnmanagedKeychainPath, unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);

					// If SecKeychainOpen fails, or the SecKeychainGetStatus call that follows
					// fails, error 18 is thrown. A keychain whose status cannot be read therefore
					// never reaches the search list, and the list is not touched at all.
					status = SB_SecKeychainOpen(pUnmanagedKeychainPath, ref pSpecifiedKeychain);
					if(status != 0 || pSpecifiedKeychain == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}

					IntPtr pKeychainStatus = IntPtr.Zero;
					status = SB_SecKeychainGetStatus(pSpecifiedKeychain, ref pKeychainStatus);
					if(status != 0 || pKeychainStatus == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}

					keychnlistLength = SB_CFArrayGetCount(pKeychnlist);
					// Only the mutable copy is edited and written back. The original pKeychnlist
					// is read once for its count and then released in the finally.
					pTmpKeychnlist = SB_CFArrayCreateMutableCopy(SB_kCFAllocatorDefault(), keychnlistLength, pKeychnlist);
					// Each keychain path, trimmed of trailing zero bytes, is compared byte for
					// byte with this system keychain path, and only an exact match is removed. The
					// loop stops after the first removal, so the shrinking array is never indexed
					// past its new end.
					byte[] defaultKcPath = BytesOfString("/Library/Keychains/System.keychain");
					// Uses the same placeholder pattern as GetOpenedKeychains: each iteration
					// frees the previous block before allocating a zero-filled 1024-byte buffer
					// for the next path.
					pUnmanagedDefaultKcPath = Marshal.AllocHGlobal(IntPtr.Size);
					for(int i = 0; i <= keychnlistLength - 1; i++)
					{
						byte[] kcPath = null;
						SetLength(ref kcPath, 0);
						Marshal.FreeHGlobal(pUnmanagedDefaultKcPath);
						IntPtr hKeychain = SB_CFArrayGetValueAtIndex(pTmpKeychnlist, i);
						uint pathLength = 1024;
						SetLength(ref kcPath, (int)pathLength);
						pUnmanagedDefaultKcPath = Marshal.AllocHGlobal((IntPtr)pathLength);
						Marshal.Copy(kcPath, 0, pUnmanagedDefaultKcPath, (int)pathLength);
						status = SB_SecKeychainGetPath(hKeychain, ref pathLength, pUnmanagedDefaultKcPath);
						hKeychain = IntPtr.Zero;
						if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
						Marshal.Copy(pUnmanagedDefaultKcPath, kcPath, 0, (int)pathLength);
						kcPath = TrimTrailingZeros(kcPath);
						if(CompareMem(kcPath, defaultKcPath))
						{
							SB_CFArrayRemoveValueAtIndex(pTmpKeychnlist, i);
							break;
						}
					}

					// The new keychain goes to the end of the list, after every entry kept from
					// the old one. Failing to write the list throws error 17.
					SB_CFArrayAppendValue(pTmpKeychnlist, pSpecifiedKeychain);
					status = SB_SecKeychainSetSearchList(pTmpKeychnlist);
					if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				finally
				{
					// Releases every buffer and CF object this method obtained, on success and on
					// failure alike.
					Marshal.FreeHGlobal(pUnmanagedKeychainPath);
					Marshal.FreeHGlobal(pUnmanagedDefaultKcPath);
					FreeCF(pSpecifiedKeychain);
					FreeCF(pKeychnlist);
					FreeCF(pTmpKeychnlist);
				}
			}
			
			/// <summary>
			/// Appends the specified keychains to the current user's keychain search list and drops the system keychain from that list.
			/// </summary>
			/// <param name="KeychainsPath"> The list of file system paths of the keychains to add to the keychain search list. </param>
			public virtual void AddToSearchList(TElStringList KeychainsPath)
			{
				// Works like the single-path overload, except that the system keychain is dropped
				// once, then every path in KeychainsPath is opened, checked and appended in order,
				// and the list is written back once at the end. If any path fails to open or
				// report its status, error 18 is thrown before SecKeychainSetSearchList is
				// reached, so the search list is never written.
				IntPtr pKeychnlist = IntPtr.Zero;
				IntPtr pTmpKeychnlist = IntPtr.Zero;
				int status;
				int keychnlistLength;
				IntPtr pUnmanagedKeychainPath = IntPtr.Zero;
				IntPtr pUnmanagedDefaultKcPath = IntPtr.Zero;
				IntPtr pSpecifiedKeychain = IntPtr.Zero;

				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				try
				{
					status = SB_SecKeychainCopySearchList(ref pKeychnlist);
					if(status != 0 || pKeychnlist == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(17, 3, "Failed to change keychain search list due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
					keychnlistLength = SB_CFArrayGetCount(pKeychnlist);
					pTmpKeychnlist = SB_CFArrayCreateMutableCopy(SB_kCFAllocatorDefault(), keychnlistLength - 1 + KeychainsPath.Count, pKeychnlist);

					byte[] defaultKcPath = BytesOfString("/Library/Keychains/System.keychain");
					pUnmanagedDefaultKcPath = Marshal.AllocHGlobal(IntPtr.Size);
					for(int i = 0; i <= keychnlistLength - 1; i++)
					{
						byte[] kcPath = null;
						SetLength(ref kcPath, 0);
						Marshal.FreeHGlobal(pUnmanagedDefaultKcPath);
						IntPtr hKeychain = SB_CFArrayGetValueAtIndex(pTmpKeychnlist, i);
						uint pathLength = 1024;
						SetLength(ref kcPath, (int)pathLength);
						pUnmanagedDefaultKcPath = Marshal.AllocHGlobal((IntPtr)pathLength);
						Marshal.Copy(kcPath, 0, pUnmanagedDefaultKcPath, (int)pathLength);
						status = SB_SecKeychainGetPath(hKeychain, ref pathLength, pUnmanagedDefaultKcPath);
						hKeychain = IntPtr.Zero;
						if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
						Marshal.Copy(pUnmanagedDefaultKcPath, kcPath, 0, (int)pathLength);
						kcPath = TrimTrailingZeros(kcPath);
						if(CompareMem(kcPath, defaultKcPath))
						{
							SB_CFArrayRemoveValueAtIndex(pTmpKeychnlist, i);
							break;
						}
					}

					// Each iteration frees the previous path buffer, opens the next keychain,
					// checks its status and appends it. The keychain reference is released right
					// after the append and zeroed so the finally does not release it a second
					// time.
					for(int i = 0; i <= KeychainsPath.Count - 1; i++)
					{
						Marshal.FreeHGlobal(pUnmanagedKeychainPath);
						byte[] unmanagedKeychainPath = ConvertToSecString(KeychainsPath[i]);
						pUnmanagedKeychainPath = Marshal.AllocHGlobal(unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
						Marshal.Copy(unmanagedKeychainPath, 0, pUnmanagedKeychainPath, unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);

						status = SB_SecKeychainOpen(pUnmanagedKeychainPath, ref pSpecifiedKeychain);
						if(status != 0 || pSpecifiedKeychain == IntPtr.Zero)
						{
							if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
							throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
						}

						IntPtr pKeychainStatus = IntPtr.Zero;
						status = SB_SecKeychainGetStatus(pSpecifiedKeychain, ref pKeychainStatus);
						if(status != 0 || pKeychainStatus == IntPtr.Zero)
						{
							if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
							throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
						}

						SB_CFArrayAppendValue(pTmpKeychnlist, pSpecifiedKeychain);
						FreeCF(pSpecifiedKeychain);
						pSpecifiedKeychain = IntPtr.Zero;
					}
					status = SB_SecKeychainSetSearchList(pTmpKeychnlist);
					if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				finally
				{
					Marshal.FreeHGlobal(pUnmanagedKeychainPath);
					Marshal.FreeHGlobal(pUnmanagedDefaultKcPath);
					FreeCF(pSpecifiedKeychain);
					FreeCF(pKeychnlist);
					FreeCF(pTmpKeychnlist);
				}
			}

			/// <summary>
			/// Removes the specified keychain from current keychain search list.
			/// </summary>
			/// <param name="KeychainPath"> The file system path of the keychain to remove from the keychain search list. </param>
			public virtual void RemoveFromSearchList(string KeychainPath)
			{
				// Removes only the first entry whose path equals KeychainPath and writes the list
				// back. When nothing matches, the unchanged copy is still written.
				IntPtr pKeychnlist = IntPtr.Zero;
				IntPtr pTmpKeychnlist = IntPtr.Zero;
				int status;
				int keychnlistLength;
				IntPtr pKeychainPath = IntPtr.Zero;

				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				try
				{
					status = SB_SecKeychainCopySearchList(ref pKeychnlist);
					if(status != 0 || pKeychnlist == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(17, 3, "Failed to change keychain search list due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
					keychnlistLength = SB_CFArrayGetCount(pKeychnlist);
					// A capacity of 0 gives a mutable copy with no fixed size limit.
					pTmpKeychnlist = SB_CFArrayCreateMutableCopy(SB_kCFAllocatorDefault(), 0, pKeychnlist);

					// KeychainPath is turned into bytes with BytesOfString rather than
					// ConvertToSecString. It is compared with each path as returned by
					// SecKeychainGetPath after trailing zero bytes are trimmed.
					byte[] specifiedKeychainPath = BytesOfString(KeychainPath);
					pKeychainPath = Marshal.AllocHGlobal(IntPtr.Size);
					for(int i = 0; i <= keychnlistLength - 1; i++)
					{
						byte[] kcPath = null;
						SetLength(ref kcPath, 0);
						Marshal.FreeHGlobal(pKeychainPath);
						IntPtr hKeychain = SB_CFArrayGetValueAtIndex(pTmpKeychnlist, i);
						uint pathLength = 1024;
						SetLength(ref kcPath, (int)pathLength);
						pKeychainPath = Marshal.AllocHGlobal((IntPtr)pathLength);
						Marshal.Copy(kcPath, 0, pKeychainPath, (int)pathLength);
						status = SB_SecKeychainGetPath(hKeychain, ref pathLength, pKeychainPath);
						hKeychain = IntPtr.Zero;
						if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
						Marshal.Copy(pKeychainPath, kcPath, 0, (int)pathLength);
						kcPath = TrimTrailingZeros(kcPath);
						if(CompareMem(kcPath, specifiedKeychainPath))
						{
							SB_CFArrayRemoveValueAtIndex(pTmpKeychnlist, i);
							break;
						}
					}

					status = SB_SecKeychainSetSearchList(pTmpKeychnlist);
					if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				finally
				{
					Marshal.FreeHGlobal(pKeychainPath);
					FreeCF(pKeychnlist);
					FreeCF(pTmpKeychnlist);
				}
			}
			
			/// <summary>
			/// Removes the specified keychains from current keychain search list.
			/// </summary>
			/// <param name="KeychainsPath"> The list of file system paths of the keychains to remove from the keychain search list. </param>
			public virtual void RemoveFromSearchList(TElStringList KeychainsPath)
			{
				// Builds a new empty array and copies across each keychain whose path matches none
				// of the strings in KeychainsPath, so every matching entry is removed, not just
				// the first. Every keychain path is compared against every given string, so the
				// work grows with the list length times KeychainsPath.Count.
				IntPtr pKeychnlist = IntPtr.Zero;
				IntPtr pTmpKeychnlist = IntPtr.Zero;
				IntPtr pArrayCallbacks;
				int status;
				int keychnlistLength;
				IntPtr pKeychainPath = IntPtr.Zero;

				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				try
				{
					status = SB_SecKeychainCopySearchList(ref pKeychnlist);
					if(status != 0 || pKeychnlist == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(17, 3, "Failed to change keychain search list due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
					keychnlistLength = SB_CFArrayGetCount(pKeychnlist);
					// kCFTypeArrayCallBacks make the new array retain each keychain appended to
					// it, so the kept entries stay valid after pKeychnlist is released in the
					// finally.
					pArrayCallbacks = SB_kCFTypeArrayCallBacks();
					pTmpKeychnlist = SB_CFArrayCreateMutable(SB_kCFAllocatorDefault(), 0, pArrayCallbacks);
					pKeychainPath = Marshal.AllocHGlobal(IntPtr.Size);
					for(int i = 0; i <= keychnlistLength - 1; i++)
					{
						byte[] kcPath = null;
						SetLength(ref kcPath, 0);
						Marshal.FreeHGlobal(pKeychainPath);
						bool needRemove = false;
						IntPtr hKeychain = SB_CFArrayGetValueAtIndex(pKeychnlist, i);
						uint pathLength = 1024;
						SetLength(ref kcPath, (int)pathLength);
						pKeychainPath = Marshal.AllocHGlobal((IntPtr)pathLength);
						Marshal.Copy(kcPath, 0, pKeychainPath, (int)pathLength);
						status = SB_SecKeychainGetPath(hKeychain, ref pathLength, pKeychainPath);
						if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
						Marshal.Copy(pKeychainPath, kcPath, 0, (int)pathLength);
						kcPath = TrimTrailingZeros(kcPath);
						// For a search list with paths A, B and C and KeychainsPath holding only
						// B, A and C are appended in their original order and B is left out.
						for(int j = 0; j <= KeychainsPath.Count - 1; j++)
						{
							byte[] kcName = BytesOfString(KeychainsPath[j]);
							if(CompareMem(kcPath, kcName))
							{
								needRemove = true;
								break;
							}
						}
						if(!needRemove)
						{
							SB_CFArrayAppendValue(pTmpKeychnlist, hKeychain);
						}
						hKeychain = IntPtr.Zero;
					}
					status = SB_SecKeychainSetSearchList(pTmpKeychnlist);
					if(status != 0) throw new EElCertStorageError(17, status, "Failed to change keychain search list due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				finally
				{
					Marshal.FreeHGlobal(pKeychainPath);
					FreeCF(pKeychnlist);
					FreeCF(pTmpKeychnlist);
				}
			}
			
			/// <summary>
			/// Creates new keychain for the current user.
			/// </summary>
			/// <param name="keychainPath"> Path to the new keychain. </param>
			public virtual void CreateKeychain(string keychainPath)
			{
				// Keychain creation is macOS-only and throws error 101 on iOS.
				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				int status;
				IntPtr pRslt;
				byte[] unmanagedKeychainPath;
				IntPtr pUnmanagedKeychainPath = IntPtr.Zero;
				pRslt = IntPtr.Zero;
				IntPtr pAccess = IntPtr.Zero;

				try
				{
					// The last component of the path becomes the descriptor of the access object
					// passed to SecKeychainCreate. Failure to create that access object throws
					// error 20 before any file is created.
					unmanagedKeychainPath = ConvertToSecString(keychainPath);
					IntPtr keychainPathDescriptor = SB_CFSTR(PathLastComponent(keychainPath));
					status = SB_SecAccessCreate(keychainPathDescriptor, IntPtr.Zero, ref pAccess);
					if(status != 0 || pAccess == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(20, status, "Unable to create keychain due to Apple Security Framework error: in SecAccessCreate: " + GetOSStatusString(status));
						throw new EElCertStorageError(20, 3, "Unable to create keychain due to Apple Security Framework error: in SecAccessCreate: No result objects from Apple Security Framework API");
					}
					
					pUnmanagedKeychainPath = Marshal.AllocHGlobal(unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					Marshal.Copy(unmanagedKeychainPath, 0, pUnmanagedKeychainPath, unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					// No password bytes are passed and promptUser is true, so the Security
					// framework asks the user for the new keychain's password. A failure, or
					// success with no keychain returned, throws error 20.
					status =  SB_SecKeychainCreate(
					    pUnmanagedKeychainPath, 
						0, 
						IntPtr.Zero,
						true, 
						pAccess, 
						ref pRslt);
					
					if(status != 0 || pRslt == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(20, status, "Unable to create keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(20, 3, "Unable to create keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
				}
				finally
				{
					// The keychain reference and access object are released here, while the
					// keychain file itself remains on disk.
					Marshal.FreeHGlobal(pUnmanagedKeychainPath);
					FreeCF(pAccess);
					FreeCF(pRslt);
				}
			}
	
			/// <summary>
			/// Creates new keychain for the current user.
			/// </summary>
			/// <param name="keychainPath"> Path to the new keychain. </param>
			/// <param name="password"> The password to protect the new keychain. </param>
			public virtual void CreateKeychain(string keychainPath, string password)
			{
				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				int status;
				IntPtr pRslt;
				IntPtr pUnmanagedKeychainPath = IntPtr.Zero;
				IntPtr pUnmanagedKcPassword = IntPtr.Zero;
				pRslt = IntPtr.Zero;
				IntPtr pAccess = IntPtr.Zero;
				int passwordLength;

				try
				{
					byte[] unmanagedKeychainPath = ConvertToSecString(keychainPath);
					// The password is encoded as UTF-8 and passed with its byte length and with
					// promptUser false, so no prompt appears. An empty password gives a length of
					// 0.
					byte[] unmanagedKcPassword = StrToUTF8(password);
					passwordLength = unmanagedKcPassword != null ? unmanagedKcPassword.Length : 0;
					IntPtr keychainPathDescriptor = SB_CFSTR(PathLastComponent(keychainPath));
					status = SB_SecAccessCreate(keychainPathDescriptor, IntPtr.Zero, ref pAccess);

					if(status != 0 || pAccess == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(20, status, "Unable to create keychain due to Apple Security Framework error: in SecAccessCreate: " + GetOSStatusString(status));
						throw new EElCertStorageError(20, 3, "Unable to create keychain due to Apple Security Framework error: in SecAccessCreate: No result objects from Apple Security Framework API");
					}
					
					pUnmanagedKeychainPath = Marshal.AllocHGlobal(unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					Marshal.Copy(unmanagedKeychainPath, 0, pUnmanagedKeychainPath, unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					pUnmanagedKcPassword = Marshal.AllocHGlobal(passwordLength);
					Marshal.Copy(unmanagedKcPassword, 0, pUnmanagedKcPassword, passwordLength);

					status =  SB_SecKeychainCreate(
						pUnmanagedKeychainPath, 
						(uint)passwordLength, 
						pUnmanagedKcPassword, 
						false, 
						pAccess, 
						ref pRslt);
					
					if(status != 0 || pRslt == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(20, status, "Unable to create keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(20, 3, "Unable to create keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
				}
				finally
				{
					// The password copy and the path copy are both freed here even if creation
					// failed.
					Marshal.FreeHGlobal(pUnmanagedKeychainPath);
					Marshal.FreeHGlobal(pUnmanagedKcPassword);
					FreeCF(pAccess);
					FreeCF(pRslt);
				}
			}
			
			/// <summary>
			/// Deletes the specified keychain.
			/// </summary>
			/// <param name="keychainPath"> Path to the keychain. </param>
			public virtual void DeleteKeychain(string keychainPath)
			{
				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				int status;
				IntPtr pRslt, pKsCmName;
				byte[] unmanagedKeychainPath;
				IntPtr pUnmanagedKeychainPath = IntPtr.Zero;
				pRslt = IntPtr.Zero;
				
				try
				{
					// The keychain is opened and its status read before deletion. A failure in any
					// of the three calls (open, status, delete) throws error 19.
					unmanagedKeychainPath = ConvertToSecString(keychainPath);
					pUnmanagedKeychainPath = Marshal.AllocHGlobal(unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					Marshal.Copy(unmanagedKeychainPath, 0, pUnmanagedKeychainPath, unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					status = SB_SecKeychainOpen(pUnmanagedKeychainPath, ref pRslt);
					
					if(status != 0 || pRslt == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(19, status, "Unable to delete keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(19, 3, "Unable to delete keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
					
					pKsCmName = IntPtr.Zero;
					status =  SB_SecKeychainGetStatus(pRslt, ref pKsCmName);
					if(status != 0 || pKsCmName == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(19, status, "Unable to delete keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(19, 3, "Unable to delete keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}

					status = SB_SecKeychainDelete(pRslt);
					if(status != 0) throw new EElCertStorageError(19, status, "Unable to delete keychain due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				finally
				{
					Marshal.FreeHGlobal(pUnmanagedKeychainPath);
					FreeCF(pRslt);
				}
			}
			
			/// <summary>
			/// Deletes the specified keychain.
			/// </summary>
			/// <param name="keychainPath"> Path to the keychain. </param>
			/// <param name="password"> The password used to unlock the keychain. </param>
			public virtual void DeleteKeychain(string keychainPath, string password)
			{
				if(__Global.IsIOS)
				{
					throw new EElCertStorageError(101, "This method is not available on current OS");
				}
				
				int status;
				IntPtr pRslt, pKsCmName;
				int unmanagedPasswordLength;
				byte[] unmanagedKeychainPath, unmanagedPassword;
				IntPtr pUnmanagedKeychainPath = IntPtr.Zero;
				IntPtr pUnmanagedPassword = IntPtr.Zero;
				pRslt = IntPtr.Zero;
				
				try
				{
					unmanagedKeychainPath = ConvertToSecString(keychainPath);
					pUnmanagedKeychainPath = Marshal.AllocHGlobal(unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					Marshal.Copy(unmanagedKeychainPath, 0, pUnmanagedKeychainPath, unmanagedKeychainPath != null ? unmanagedKeychainPath.Length : 0);
					status = SB_SecKeychainOpen(pUnmanagedKeychainPath, ref pRslt);
					
					if(status != 0 || pRslt == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(19, status, "Unable to delete keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(19, 3, "Unable to delete keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
					
					pKsCmName = IntPtr.Zero;
					status =  SB_SecKeychainGetStatus(pRslt, ref pKsCmName);
					if(status != 0 || pKsCmName == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(19, status, "Unable to delete keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(19, 3, "Unable to delete keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
	
					// The status arrives through the pointer-sized out value and is read as a
					// combination of SB_SecKeychainStatus flags.
					SB_SecKeychainStatus KeychainStatus = (SB_SecKeychainStatus)(int)pKsCmName;
					// Unlock the keychain unless it is already reported as unlocked
					if(KeychainStatus != SB_SecKeychainStatus.SB_kSecUnlockStateStatus && KeychainStatus != (SB_SecKeychainStatus.SB_kSecUnlockStateStatus | SB_SecKeychainStatus.SB_kSecWritePermStatus) && KeychainStatus != (SB_SecKeychainStatus.SB_kSecUnlockStateStatus | SB_SecKeychainStatus.SB_kSecReadPermStatus | SB_SecKeychainStatus.SB_kSecWritePermStatus))
					{ 
						// Password bytes come from ConvertToSecString and are passed to
						// SecKeychainUnlock with usePassword true. When this branch is skipped,
						// pUnmanagedPassword stays zero and the FreeHGlobal in the finally does
						// nothing.
						unmanagedPassword = ConvertToSecString(password);
						unmanagedPasswordLength = unmanagedPassword != null ? unmanagedPassword.Length : 0;
						pUnmanagedPassword = Marshal.AllocHGlobal(unmanagedPasswordLength);
						Marshal.Copy(unmanagedPassword, 0, pUnmanagedPassword, unmanagedPasswordLength);
						
						status = SB_SecKeychainUnlock(pRslt, (uint)unmanagedPasswordLength, pUnmanagedPassword, true);
						if(status != 0) throw new EElCertStorageError(19, status, "Unable to delete keychain due to Apple Security Framework error: " + GetOSStatusString(status));
					}
					// User interaction is enabled unless the status is write-only or one of the
					// two unlocked-and-writable combinations. For example, a keychain reporting
					// only the unlock and read flags matches none of the combinations tested above
					// or here, so it is unlocked again with the password and user interaction is
					// also enabled before the delete.
					if(KeychainStatus != SB_SecKeychainStatus.SB_kSecWritePermStatus && KeychainStatus != (SB_SecKeychainStatus.SB_kSecUnlockStateStatus | SB_SecKeychainStatus.SB_kSecWritePermStatus) && KeychainStatus != (SB_SecKeychainStatus.SB_kSecUnlockStateStatus | SB_SecKeychainStatus.SB_kSecReadPermStatus | SB_SecKeychainStatus.SB_kSecWritePermStatus))
					{
						status = SB_SecKeychainSetUserInteractionAllowed(true);
						if(status != 0) throw new EElCertStorageError(19, status, "Unable to delete keychain due to Apple Security Framework error: " + GetOSStatusString(status));
					}
					
					status = SB_SecKeychainDelete(pRslt);
					if(status != 0) throw new EElCertStorageError(19, status, "Unable to delete keychain due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				finally
				{
					Marshal.FreeHGlobal(pUnmanagedKeychainPath);
					Marshal.FreeHGlobal(pUnmanagedPassword);
					FreeCF(pRslt);
				}
			}
		}

		/// <summary>
		/// Returns the shared MetaClass singleton, the same object the static keychain methods use.
		/// </summary>
		public override TElCustomCertStorage.MetaClass GetMetaClass()
		{
			return TElAppleCertStorage.MetaClass.Instance;
		}

		#region Field...

		/// <summary>
		/// Keychain file paths this instance reads from, used on macOS only. The constructor wires
		/// OnChange to HandleKeychainsChange, so editing this list reloads the certificates.
		/// </summary>
		TElStringList FKeychains;
		/// <summary>
		/// Opened keychain references, one for each keychain loaded by Open or OpenKeychainByIndex,
		/// released by ClearInfo. ClearAll uses them as its search list and ExportWithPrivateKey
		/// picks one through FKeychainIndexes.
		/// </summary>
		IntPtr[] FKeychainsRefs;
		/// <summary>
		/// For each entry of FCertRefs, the number of its source keychain. It is null on iOS, so
		/// every use is guarded by IsIOS.
		/// </summary>
		SBLists.ArrayList FKeychainIndexes;
		/// <summary>
		/// Certificate references from SecItemCopyMatching in load order. Its length is the
		/// storage's Count.
		/// </summary>
		IntPtr[] FCertRefs;
		/// <summary>
		/// Provider handed to each certificate object built by GetCertificates. When null, the
		/// built-in provider is used instead.
		/// </summary>
		TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// When set, InternalAdd, ClearAll and Remove throw error 4 before any keychain call.
		/// </summary>
		bool FReadOnly;

		/// <summary>
		/// The current trust-evaluation thread, or null. EvaluateTrust and ClearInfo terminate it
		/// and wait for it before going on.
		/// </summary>
		TElThread FEvThread;

		TElEvaluationResultEvent FOnEvaluationResult;

		/// <summary>
		/// Password for the intermediate PFX built when a private key is copied in. InternalAdd
		/// refuses to copy a key while it is empty and clears it after a successful import, and
		/// ClearInfo clears it as well.
		/// </summary>
		string FLastPassword;

		/// <summary>
		/// Raises the retain count of a Core Foundation object and returns that same object.
		/// </summary>
		[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRetain")]
		static extern IntPtr CFRetain(IntPtr Obj);

		#endregion

		#region Properties...

		/// <summary>
		/// Delegates to GetCount, which returns the length of FCertRefs.
		/// </summary>
		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		/// <summary>
		/// Read-only indexer backed by GetCertificates. An index at or past Count yields null, and
		/// repeated reads of one index return the same cached object.
		/// </summary>
		[IndexerName("Certificates")]
		public SBX509.TElX509Certificate this[Int32 Index]
		{
			get
			{
				return GetCertificates(Index);
			}
		}

		/// <include file='SBAppleCertStorage_TElAppleCertStorage.xml' path='doc/member[@name="Keychains"]/*' />
		public TElStringList Keychains
		{
			// Returns the live list, so editing it directly on macOS also reloads through
			// OnChange.
			get
			{
				return FKeychains;
			}
			// Copies the given contents through SetKeychains, which throws error 101 on iOS.
			set
			{
				SetKeychains(value);
			}
		}

		/// <include file='SBAppleCertStorage_TElAppleCertStorage.xml' path='doc/member[@name="ReadOnly"]/*' />
		public bool ReadOnly
		{
			get
			{
				return FReadOnly;
			}
			set
			{
				FReadOnly = value;
			}
		}

		/// <include file='SBAppleCertStorage_TElAppleCertStorage.xml' path='doc/member[@name="CryptoProvider"]/*' />
		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			// Only certificate objects built after the change use the new provider. Entries
			// already cached in FList keep the provider they were created with.
			set
			{
				FCryptoProvider = value;
			}
		}

		/// <summary>
		/// Default result handler given to the trust thread when EvaluateTrust receives no
		/// CustomEvaluationResult.
		/// </summary>
		public TElEvaluationResultEvent OnEvaluationResult
		{
			get
			{
				return FOnEvaluationResult;
			}
			set
			{
				FOnEvaluationResult = value;
			}
		}

		/// <summary>
		/// Has to be set before each add that copies a private key, because a successful import, or
		/// any reload, clears it.
		/// </summary>
		public string LastPassword
		{
			get
			{
				return FLastPassword;
			}
			set
			{
				FLastPassword = value;
			}
		}

		#endregion

		#region Public...

		public TElAppleCertStorage(Component Owner) : base(Owner)
		{
			// IsIOS is a global flag, so the platform check made here applies to every instance.
			__Global.IsIOS = IsAppleKeychainIOS();

			FKeychains = new TElStringList();
			// On macOS the keychain list drives loading through OnChange, and FKeychainIndexes is
			// created to tag certificates with their keychain. On iOS there is no list,
			// FKeychainIndexes stays null, and Refresh below loads the device's certificates
			// straight away.
			if(!__Global.IsIOS)
			{
				FKeychains.OnChange += new TNotifyEvent(HandleKeychainsChange);
				FKeychainIndexes = new SBLists.ArrayList();
			}
			FList = new TSBDisposableObjectList();
			FReadOnly = false;

			FEvThread = null;
			FOnEvaluationResult = null;
			FLastPassword = "";

			if(__Global.IsIOS)
			{
				Refresh();
			}
		}

		public TElAppleCertStorage() : this(null)
		{
		}

		public override void Destroy()
		{
			// ClearInfo runs first so the evaluation thread is stopped and every CF reference is
			// released while the lists still exist. The lists are freed afterwards, the provider
			// reference is dropped, and both library handles are closed with dlclose before the
			// base class is destroyed.
			ClearInfo();
			object tmpVar = FList;
			FreeAndNil(ref tmpVar);
			FList = (TSBDisposableObjectList)tmpVar;
			
			tmpVar = FKeychains;
			FreeAndNil(ref tmpVar);
			FKeychains = (TElStringList)tmpVar;
			if(!__Global.IsIOS)
			{
				tmpVar = FKeychainIndexes;
				FreeAndNil(ref tmpVar);
				FKeychainIndexes = (SBLists.ArrayList)tmpVar;
			}
			FCryptoProvider = null;
			dlclose(_libSecHandle);
			dlclose(_libCFHandle);
			base.Destroy();
		}

		/// <summary>
		/// Returns the list of opened keychains on the system or device
		/// </summary>
		/// <param name="Keychains"> The object where the list of keychains will be returned. </param>
		public static void GetOpenedKeychains(TElStringList Keychains)
		{
			// This static method and the ones down to DeleteKeychain all forward to
			// MetaClass.Instance, so they share its iOS check and error codes.
			MetaClass.Instance.GetOpenedKeychains(Keychains);
		}
		
		/// <summary>
		/// Appends the specified keychain to the current user's keychain search list.
		/// </summary>
		/// <param name="KeychainPath"> The file system path of the keychain to add to the keychain search list. </param>
		public static void AddToSearchList(string KeychainPath)
		{
			MetaClass.Instance.AddToSearchList(KeychainPath);
		}

		/// <summary>
		/// Appends the specified keychains to the current user's keychain search list.
		/// </summary>
		/// <param name="KeychainsPath"> The list of file system paths of the keychains to add to the keychain search list. </param>
		public static void AddToSearchList(TElStringList KeychainsPath)
		{
			MetaClass.Instance.AddToSearchList(KeychainsPath);
		}

		/// <summary>
		/// Removes the specified keychain from current keychain search list.
		/// </summary>
		/// <param name="KeychainPath"> The file system path of the keychain to remove from the keychain search list. </param>
		public static void RemoveFromSearchList(string KeychainPath)
		{
			MetaClass.Instance.RemoveFromSearchList(KeychainPath);
		}
		
		/// <summary>
		/// Removes the specified keychains from current keychain search list.
		/// </summary>
		/// <param name="KeychainsPath"> The list of file system paths of the keychains to remove from the keychain search list. </param>
		public static void RemoveFromSearchList(TElStringList KeychainsPath)
		{
			MetaClass.Instance.RemoveFromSearchList(KeychainsPath);
		}
		
		/// <summary>
		/// Creates new keychain for the current user.
		/// </summary>
		/// <param name="keychainPath"> Path to the new keychain. </param>
		public static void CreateKeychain(string keychainPath)
		{
			MetaClass.Instance.CreateKeychain(keychainPath);
		}
	
		/// <summary>
		/// Creates new keychain for the current user.
		/// </summary>
		/// <param name="keychainPath"> Path to the new keychain. </param>
		/// <param name="password"> The password to protect the new keychain. </param>
		public static void CreateKeychain(string keychainPath, string password)
		{
			MetaClass.Instance.CreateKeychain(keychainPath, password);
		}
		
		/// <summary>
		/// Deletes the specified keychain.
		/// </summary>
		/// <param name="keychainPath"> Path to the keychain. </param>
		public static void DeleteKeychain(string keychainPath)
		{
			MetaClass.Instance.DeleteKeychain(keychainPath);
		}
		
		/// <summary>
		/// Deletes the specified keychain.
		/// </summary>
		/// <param name="keychainPath"> Path to the keychain. </param>
		/// <param name="password"> The password used to unlock the keychain. </param>
		public static void DeleteKeychain(string keychainPath, string password)
		{
			MetaClass.Instance.DeleteKeychain(keychainPath, password);
		}

		/// <include file='SBAppleCertStorage_TElAppleCertStorage.xml' path='doc/member[@name="Add_1"]/*' />
		public override void Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey = true)
		{
			// Trust settings are requested by default only on macOS. On iOS SetTrusted defaults to
			// false.
			Add(Certificate, CopyPrivateKey, !__Global.IsIOS);
		}

		public void Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey = true, bool SetTrusted = true)
		{
			// On macOS the target is the first path in Keychains or, when that list is empty,
			// login.keychain under the user's home directory obtained from NSHomeDirectory. No
			// access group is used.
			if(!__Global.IsIOS)
			{
				if(FKeychains.Count == 0)
				{
					IntPtr userhome = SB_NSHomeDirectory();
					string path = CFStringToString(userhome) + "/Library/Keychains/login.keychain";
					Add(Certificate, path, "", CopyPrivateKey, SetTrusted, false);
				}
				else
				{
					Add(Certificate, FKeychains[0], "", CopyPrivateKey, SetTrusted, false);
				}
			}
			else
			{
				// On iOS no keychain path or access group is given, and setTrusted is always
				// passed as false.
				Add(Certificate, "", "", CopyPrivateKey, false);
			}
		}
		
		/// <include file='SBAppleCertStorage_TElAppleCertStorage.xml' path='doc/member[@name="Add_2"]/*' />
		public void Add(SBX509.TElX509Certificate Certificate, string keychainPath, string accessGroup = "", bool CopyPrivateKey = false, bool setTrusted = true, bool accessibleThisDeviceOnly = false)
		{
			// All public Add overloads end in InternalAdd. This one never binds the certificate to
			// an existing key.
			InternalAdd(Certificate, keychainPath, accessGroup, CopyPrivateKey, setTrusted, accessibleThisDeviceOnly, false);
		}
		
		/// <include file='SBAppleCertStorage_TElAppleCertStorage.xml' path='doc/member[@name="Add_3"]/*' />
		public void Add(SBX509.TElX509Certificate Certificate, bool BindToExistingPrivateKey, string keychainPath, string accessGroup, bool setTrusted = true, bool accessibleThisDeviceOnly = false)
		{
			// This overload never copies a private key. It can only bind the certificate to a key
			// already present in the keychain.
			InternalAdd(Certificate, keychainPath, accessGroup, false, setTrusted, accessibleThisDeviceOnly, BindToExistingPrivateKey);
		}

		#endregion

		#region Protected...

		/// <summary>
		/// Returns the storage's own provider when one is set, otherwise the built-in provider.
		/// </summary>
		private TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			TElCustomCryptoProvider provider;
			if(FCryptoProvider != null)
			{
				provider = FCryptoProvider;
			}
			else
			{
				provider = SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider();
			}
			return provider;
		}
		
		protected internal override int GetCount()
		{
			// Count is taken from FCertRefs, which Open keeps the same length as FList.
			int ret = FCertRefs != null ? FCertRefs.Length : 0;
			return ret;
		}

		/// <summary>
		/// Enumerates the certificates and fills the list.
		/// </summary>
		protected void Open()
		{
			IntPtr pCertificateRef, pRslt, pDictKeyCallbacks, pDictValCallbacks, pTypeArrayKeyCallbacks, pKeychainsArray, pRtrndKeychainRef, pKeychainStatusByRef, pKcPath;
			int status, certRefsLength, keychainsLength;
			byte[] unmanagedKcPath;
			pKeychainsArray = IntPtr.Zero;
			pRtrndKeychainRef = IntPtr.Zero;
			pKcPath = IntPtr.Zero;

			// ClearInfo is called before the write lock is taken, because it takes and releases
			// the same lock itself.
			ClearInfo();
			// On macOS with no keychain paths, the storage is left empty and no Apple call is
			// made.
			if(!__Global.IsIOS && FKeychains.Count == 0)
			{
				return;
			}
			FSharedResource.WaitToWrite();
			if(!__Global.IsIOS)
			{
				pKcPath = IntPtr.Zero;
				pKeychainsArray = IntPtr.Zero;
			}
			try
			{
				// The CF type callbacks make the dictionaries and arrays built here retain their
				// keys and values.
				pDictKeyCallbacks = SB_kCFTypeDictionaryKeyCallBacks();
				pDictValCallbacks = SB_kCFTypeDictionaryValueCallBacks();
				if(!__Global.IsIOS)
				{
					pTypeArrayKeyCallbacks = SB_kCFTypeArrayCallBacks();
					keychainsLength = FKeychains.Count - 1;
					// Each keychain in FKeychains is opened and queried on its own, so every
					// certificate can be tagged with the position i of the keychain it came from.
					for(int i = 0; i <= keychainsLength; i++)
					{
						try
						{
							Marshal.FreeHGlobal(pKcPath);
							pRtrndKeychainRef = IntPtr.Zero;
							unmanagedKcPath = ConvertToSecString(FKeychains[i]);
							pKcPath = Marshal.AllocHGlobal(unmanagedKcPath != null ? unmanagedKcPath.Length : 0);
							Marshal.Copy(unmanagedKcPath, 0, pKcPath, unmanagedKcPath != null ? unmanagedKcPath.Length : 0);
							// The reference from SecKeychainOpen is owned by the storage once it
							// is stored in FKeychainsRefs, and ClearInfo releases it.
							status = SB_SecKeychainOpen(pKcPath, ref pRtrndKeychainRef);
							if(status != 0 || pRtrndKeychainRef == IntPtr.Zero)
							{
								if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
								throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
							}

							pKeychainStatusByRef = IntPtr.Zero;
							status = SB_SecKeychainGetStatus(pRtrndKeychainRef, ref pKeychainStatusByRef);
							if(status != 0 || pKeychainStatusByRef == IntPtr.Zero)
							{
								if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
								throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
							}

							// The keychain reference is stored before the certificate query runs,
							// so an error 15 from the query has to remove it again in the catch
							// below.
							int kcRefsCount = FKeychainsRefs != null ? FKeychainsRefs.Length : 0;
							SetLength(ref FKeychainsRefs, kcRefsCount + 1);
							FKeychainsRefs[kcRefsCount] = pRtrndKeychainRef;
							// A one-element array limits the query to this keychain through
							// kSecMatchSearchList, and it is released once the keychain is done.
							pKeychainsArray = SB_CFArrayCreateMutable(SB_kCFAllocatorDefault(), 1, pTypeArrayKeyCallbacks);

							SB_CFArrayAppendValue(pKeychainsArray, pRtrndKeychainRef);
									
							pCertificateRef = IntPtr.Zero;
							// Query for all certificate items, returning references rather than
							// data.
							pRslt = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 4, pDictKeyCallbacks, pDictValCallbacks);
							SB_CFDictionaryAddValue(pRslt,  SB_kSecClass(), SB_kSecClassCertificate());
							SB_CFDictionaryAddValue(pRslt, SB_kSecMatchLimit(), SB_kSecMatchLimitAll());
							SB_CFDictionaryAddValue(pRslt, SB_kSecReturnRef(), SB_kCFBooleanTrue());
							SB_CFDictionaryAddValue(pRslt, SB_kSecMatchSearchList(), pKeychainsArray);
							status = SB_SecItemCopyMatching(pRslt, ref pCertificateRef);
							FreeCF(pRslt);
							pRslt = IntPtr.Zero;
							// A status of -25300 is accepted without a result, leaving this
							// keychain with no certificates. Any other nonzero status, or success
							// with no array, throws error 15.
							if(status != 0 || pCertificateRef == IntPtr.Zero)
							{
								if(status != 0 && status != -25300)
								{
									throw new EElCertStorageError(15, status, "Failed to get certificates due to Apple Security Framework error: " + GetOSStatusString(status));
								}
								if(status != -25300 && pCertificateRef == IntPtr.Zero)
								{
									throw new EElCertStorageError(15, 3, "Failed to get certificates due to Apple Security Framework error: No result objects from Apple Security Framework API");
								}
							}
							else
							{
								// Each reference is appended together with the keychain index i.
								// For example, two keychains holding 3 and 2 certificates give
								// five references and FKeychainIndexes 0, 0, 0, 1, 1.
								certRefsLength = SB_CFArrayGetCount(pCertificateRef);
								for(int j = 0; j <= certRefsLength - 1; j++)
								{
									int certRefsCount = FCertRefs != null ? FCertRefs.Length : 0;
									SetLength(ref FCertRefs, certRefsCount + 1);
									FCertRefs[certRefsCount] = SB_CFArrayGetValueAtIndex(pCertificateRef, j);
									FKeychainIndexes.Add(i);
								}
							}
							FreeCF(pKeychainsArray);
							pKeychainsArray = IntPtr.Zero;
						}
						catch(EElCertStorageError ex)
						{
							// Error 15 arises after the keychain reference was stored, so that
							// reference is taken out of FKeychainsRefs here. Errors 18 arise
							// before it is stored, so there is nothing to take out. In both cases
							// the reference is released and the exception rethrown, and
							// certificates loaded from earlier keychains remain.
							if(ex.ErrorCode == 15)
							{
								// Drop the keychain reference added for this keychain
								int kcRefsCount = FKeychainsRefs != null ? FKeychainsRefs.Length : 0;
								FKeychainsRefs[kcRefsCount - 1] = IntPtr.Zero;
								SetLength(ref FKeychainsRefs, kcRefsCount - 1);
							}
							FreeCF(pRtrndKeychainRef);
							pRtrndKeychainRef = IntPtr.Zero;
							FreeCF(pKeychainsArray);
							pKeychainsArray = IntPtr.Zero;
							throw;
						}
					}
				}
				else
				{
					// On iOS a single query over all certificates replaces FCertRefs with an array
					// of the result's length, and no keychain indexes are kept.
					pCertificateRef = IntPtr.Zero;
					pRslt = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 3, pDictKeyCallbacks, pDictValCallbacks);
					SB_CFDictionaryAddValue(pRslt,  SB_kSecClass(), SB_kSecClassCertificate());
					SB_CFDictionaryAddValue(pRslt, SB_kSecMatchLimit(), SB_kSecMatchLimitAll());
					SB_CFDictionaryAddValue(pRslt, SB_kSecReturnRef(), SB_kCFBooleanTrue());
					status = SB_SecItemCopyMatching(pRslt, ref pCertificateRef);
					FreeCF(pRslt);
					pRslt = IntPtr.Zero;
					if(status != 0 || pCertificateRef == IntPtr.Zero)
					{
						if(status != 0 && status != -25300)
						{
							throw new EElCertStorageError(15, status, "Failed to get certificates due to Apple Security Framework error: " + GetOSStatusString(status));
						}
						if(status != -25300 && pCertificateRef == IntPtr.Zero)
						{
							throw new EElCertStorageError(15, 3, "Failed to get certificates due to Apple Security Framework error: No result objects from Apple Security Framework API");
						}
					}
					else
					{
						certRefsLength = SB_CFArrayGetCount(pCertificateRef);
						SetLength(ref FCertRefs, certRefsLength);
						for(int j = 0; j <= certRefsLength - 1; j++)
						{
							FCertRefs[j] = SB_CFArrayGetValueAtIndex(pCertificateRef, j);
						}
					}
				}
				// FList is padded with nulls to the length of FCertRefs so GetCertificates can
				// build entries lazily and ClearInfo can walk both arrays with the same index.
				while(FList.Count < (FCertRefs != null ? FCertRefs.Length : 0))
				{
					FList.Add(null);
				}
				FRebuildChains = true;
			}
			finally
			{
				// The write lock is released even when a keychain fails, so the storage stays
				// usable after an error.
				if(!__Global.IsIOS)
				{
					Marshal.FreeHGlobal(pKcPath);
				}
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Frees all memory allocated for keychains list and certificates.
		/// </summary>
		protected void ClearInfo()
		{
			// The evaluation thread was handed one of the certificate references about to be
			// released, so it is stopped and waited for before anything is freed.
			if(FEvThread != null)
			{
				FEvThread.Terminate();
				FEvThread.WaitFor();
				FEvThread = null;
			}

			FSharedResource.WaitToWrite();
			try
			{
				int i;
				// Walks FList's length, which Open keeps equal to that of FCertRefs, freeing each
				// cached certificate object and releasing its Security reference.
				int certRefsLength = FList.Count - 1;
				for(i = 0; i <= certRefsLength; i++)
				{
					if(FList[i] != null) (FList[i] as TElX509Certificate).Free();
					FreeCF(FCertRefs[i]);
				}
				if(!__Global.IsIOS)
				{
					// On macOS every opened keychain reference is released as well, and the
					// reference array is then replaced with an empty one.
					int kcRefsLength = (FKeychainsRefs != null ? FKeychainsRefs.Length : 0) - 1;
					for(i = 0; i <= kcRefsLength; i++)
					{
						FreeCF(FKeychainsRefs[i]);
					}
				}
				if(!__Global.IsIOS)
				{
					FKeychainsRefs = new IntPtr[0];
				}
				FCertRefs = new IntPtr[0];
				FList.Clear();
				if(!__Global.IsIOS)
				{
					FKeychainIndexes.Clear();
				}
				FRebuildChains = true;
				// Clearing the password here means any reload, including the one that ends an add,
				// discards a LastPassword that was not yet used.
				FLastPassword = "";
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Updates FList of certificates if the list is changed.
		/// </summary>
		protected void HandleKeychainsChange(object Sender)
		{
			// The sender is ignored, and any change to the keychain list triggers a full reload
			// through Open.
			Open();
		}
		
		/// <summary>
		/// Changes the list of keychains for the current storage.
		/// </summary>
		private void SetKeychains(TElStringList Value)
		{
			if(__Global.IsIOS)
			{
				throw new EElCertStorageError(101, "This method is not available on current OS");
			}
			// Assign copies the contents of Value, so the storage keeps its own list object
			// separate from the caller's.
			FKeychains.Assign(Value);
		}

		/// <summary>
		/// Allows adding an existing certificate to the store and optionally copying or binding the private key.
		/// </summary>
		/// <param name="Certificate">The certificate to add.</param>
		/// <param name="keychainPath">In non-iOS - the keychain to add the certificate to.</param>
		/// <param name="accessGroup">In iOS - the access group of the added item.</param>
		/// <param name="CopyPrivateKey">True to import the certificate together with its private key through an intermediate PFX protected with LastPassword.</param>
		/// <param name="setTrusted">True to set user trust settings for this certificate. Applies on the non-iOS. In iOS setTrusted is ignored.</param>
		/// <param name="accessibleThisDeviceOnly">In iOS - restricts access to the item to this device while it is unlocked.</param>
		/// <param name="BindToExistingPrivateKey">True to bind the certificate to a private key already present in the keychain.</param>
		protected void InternalAdd(SBX509.TElX509Certificate Certificate, string keychainPath, string accessGroup, bool CopyPrivateKey, bool setTrusted, bool accessibleThisDeviceOnly, bool BindToExistingPrivateKey)
		{
			int status;
			IntPtr pRefSecDataValues, pCitem, pRawCertBuf;
			int certSize, pfxSize, chainLength;
			byte[] pOutput = null;
			FRebuildChains = true;
			// The read-only check comes before any keychain or memory work, so a rejected call
			// leaves nothing to release.
			if(FReadOnly)
			{
				throw new EElCertStorageError(4, "Cannot modify - storage is in ReadOnly mode");
			}
			
			IntPtr pCertificateRef = IntPtr.Zero;
			IntPtr pItems, kchnlst, citem, pDictKeyCallbacks, pDictValCallbacks, pTmpPwd;
			bool CntnsItm;
			IntPtr pIntermediatePFXRefRtrnRef = IntPtr.Zero;
			pRawCertBuf = IntPtr.Zero;
			pCitem = IntPtr.Zero;
			pRefSecDataValues = IntPtr.Zero;
			citem = IntPtr.Zero;
			pItems = IntPtr.Zero;
			IntPtr pAddedCertRef = IntPtr.Zero;
			IntPtr pIdentityCert;
			IntPtr pAddedIdentityRef = IntPtr.Zero;
			IntPtr dilname, dilname2;
			int identityIdx;
			uint compareOptions;
			SB_CFComparisionResult cmpRslt;
			IntPtr pKeychainRef = IntPtr.Zero;
			IntPtr pKeychainStatus;
			byte[] unmanagedKcPath;
			IntPtr pUnmanagedKcPath;
			SB_SecTrustSettingsDomain dmn;
			IntPtr pCertName;
			IntPtr pAccess = IntPtr.Zero;
			pUnmanagedKcPath = IntPtr.Zero;
			try
			{
				// On macOS the target keychain is opened from keychainPath and its status read,
				// and a failure in either step throws error 18. On iOS pKeychainRef stays zero and
				// keychainPath is not used.
				if(!__Global.IsIOS)
				{
					unmanagedKcPath = ConvertToSecString(keychainPath);
					pUnmanagedKcPath = Marshal.AllocHGlobal(unmanagedKcPath != null ? unmanagedKcPath.Length : 0);
					Marshal.Copy(unmanagedKcPath, 0, pUnmanagedKcPath, unmanagedKcPath != null ? unmanagedKcPath.Length : 0);
					status = SB_SecKeychainOpen(pUnmanagedKcPath, ref pKeychainRef);
					if(status != 0 || pKeychainRef == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}

					pKeychainStatus = IntPtr.Zero;
					status = SB_SecKeychainGetStatus(pKeychainRef, ref pKeychainStatus);
					if(status != 0 || pKeychainStatus == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
				}
				pDictKeyCallbacks = SB_kCFTypeDictionaryKeyCallBacks();
				pDictValCallbacks = SB_kCFTypeDictionaryValueCallBacks();
				// Two paths follow. With CopyPrivateKey set and a private key present, the
				// certificate is imported together with its key through a PKCS#12 blob. Otherwise
				// only the certificate is added, optionally bound to a key already in the
				// keychain.
				if(CopyPrivateKey && Certificate.PrivateKeyExists)
				{
					// The intermediate PFX needs a password, so an empty LastPassword throws error
					// 9 with detail 5 before anything is written.
					if(StringIsEmpty(FLastPassword))
					{
						throw new EElCertStorageError(9, 5, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: Only password protected private keys allowed", "Password Check");
					}
						
					// On macOS the bare certificate is first added to the target keychain and then
					// deleted again with SecItemDelete, and a failure at either step throws error
					// 9 naming that step. The CF data, the certificate reference and the raw
					// buffer are then released and zeroed so the PFX stage can reuse the same
					// variables.
					if(!__Global.IsIOS)
					{
						pRawCertBuf = Marshal.AllocHGlobal(Certificate.CertificateSize);
						Marshal.Copy(Certificate.CertificateBinary, 0, pRawCertBuf, Certificate.CertificateSize);
						certSize = Certificate.CertificateSize;
						pRefSecDataValues = SB_CFDataCreate(SB_kCFAllocatorDefault(), pRawCertBuf, certSize);
						if(pRefSecDataValues == IntPtr.Zero)
						{
							throw new EElCertStorageError(3, "No result objects from Apple Security Framework API");
						}

						pCitem = SB_SecCertificateCreateWithData(SB_kCFAllocatorDefault(), pRefSecDataValues);
						if(pCitem == IntPtr.Zero)
						{
							throw new EElCertStorageError(3, "No result objects from Apple Security Framework API");
						}

						status = SB_SecCertificateAddToKeychain(pCitem, pKeychainRef);
						if(status != 0) throw new EElCertStorageError(9, status, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: " + GetOSStatusString(status), "Add Certificate to KeyChain");
					
						kchnlst = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 2, pDictKeyCallbacks, pDictValCallbacks);
						SB_CFDictionaryAddValue(kchnlst, SB_kSecClass(), SB_kSecClassCertificate());
						SB_CFDictionaryAddValue(kchnlst, SB_kSecValueRef(), pCitem);
						status = SB_SecItemDelete(kchnlst);
						FreeCF(kchnlst);
						kchnlst = IntPtr.Zero;
						if(status != 0) throw new EElCertStorageError(9, status, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: " + GetOSStatusString(status), "Call To SecItemDelete");
							
						FreeCF(pRefSecDataValues);
						pRefSecDataValues = IntPtr.Zero;
						FreeCF(pCitem);
						pCitem = IntPtr.Zero;
						Marshal.FreeHGlobal(pRawCertBuf);
						pRawCertBuf = IntPtr.Zero;
					}
					// SaveToBufferPFX is called twice: once with an empty buffer and pfxSize 0 to
					// learn the needed size, then again with a buffer of that size. For example,
					// if the first call sets pfxSize to 2500, the buffer grows to 2500 bytes and
					// the second call fills it. If pfxSize is still 0 after the first call, error
					// 9 with detail 8 reports the returned status.
					pfxSize = 0;
					SetLength(ref pOutput, pfxSize);
					status = Certificate.SaveToBufferPFX(ref pOutput, 0, ref pfxSize, FLastPassword);
					if(pfxSize == 0)
					{
						throw new EElCertStorageError(9, 8, "Failed to add certificate to keychain due to Apple Security Framework error: Error {0} when trying to save the certificate to the intermediate PFX container", status);
					}
					SetLength(ref pOutput, pfxSize);
					Certificate.SaveToBufferPFX(ref pOutput, 0, ref pfxSize, FLastPassword);
					// The buffer is cut to the size the second call reports before it is copied
					// into unmanaged memory.
					SetLength(ref pOutput, pfxSize);
					pRawCertBuf = Marshal.AllocHGlobal(pfxSize);
					Marshal.Copy(pOutput, 0, pRawCertBuf, pfxSize);
					pRefSecDataValues = SB_CFDataCreate(SB_kCFAllocatorDefault(), pRawCertBuf, pfxSize);
					if(pRefSecDataValues == IntPtr.Zero)
					{
						throw new EElCertStorageError(3, "No result objects from Apple Security Framework API");
					}

					// The import options are the PFX passphrase in every case and, on macOS, also
					// the target keychain and an access object.
					kchnlst = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 0, pDictKeyCallbacks, pDictValCallbacks);
						
					pTmpPwd = SB_CFSTR(FLastPassword);
					SB_CFDictionaryAddValue(
						kchnlst, 
						SB_kSecImportExportPassphrase(),
						pTmpPwd);
					
					if(!__Global.IsIOS)
					{
						SB_CFDictionaryAddValue(
							kchnlst, 
							SB_kSecImportExportKeychain(),
							pKeychainRef);

						// The access object takes the subject's common name as its descriptor.
						// Failing to create it throws error 9 at the SecAccessCreate step, and the
						// finally releases it on macOS.
						pCertName = SB_CFSTR(Certificate.SubjectName.CommonName);
						status = SB_SecAccessCreate(pCertName, IntPtr.Zero, ref pAccess);
						if(status != 0 || pAccess == IntPtr.Zero)
						{
							if(status != 0) throw new EElCertStorageError(9, status, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: " + GetOSStatusString(status), "Call To SecAccessCreate");
							throw new EElCertStorageError(9, 3, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: No result objects from Apple Security Framework API", "Call To SecAccessCreate");
						}

						SB_CFDictionaryAddValue(
							kchnlst, 
							SB_kSecImportExportAccess(),
							pAccess);
					}
					
					// SecPKCS12Import returns an array of dictionaries, and only the first entry
					// is used. A nonzero status, no array, or an empty array throws error 9 at the
					// Import Intermediate PFX step.
					status = SB_SecPKCS12Import(pRefSecDataValues, kchnlst, ref pCertificateRef);
					FreeCF(kchnlst);
					kchnlst = IntPtr.Zero;
					if((status != 0 || pCertificateRef == IntPtr.Zero) || SB_CFArrayGetCount(pCertificateRef) == 0)
					{
						if(status != 0) throw new EElCertStorageError(9, status, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: " + GetOSStatusString(status), "Import Intermediate PFX");
						throw new EElCertStorageError(9, 3, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: No result objects from Apple Security Framework API", "Import Intermediate PFX");
					}
					//Get array of values from Import's result.
					citem = SB_CFArrayGetValueAtIndex(pCertificateRef, 0);
						
					chainLength = 0;
					// pCitem becomes the first certificate of the imported chain and
					// pIntermediatePFXRefRtrnRef the imported identity. Both are read from the
					// import result without being retained. A missing or empty chain, or a missing
					// identity, throws error 9.
					CntnsItm = SB_CFDictionaryGetValueIfPresent(citem, SB_kSecImportItemCertChain(), ref pItems);
					if(CntnsItm)
					{
						chainLength = SB_CFArrayGetCount(pItems);
					}
					if(chainLength > 0)
					{
						pCitem = SB_CFArrayGetValueAtIndex(pItems, 0);
					}
					else
					{
						pCitem = IntPtr.Zero;
					}
					CntnsItm = SB_CFDictionaryGetValueIfPresent(citem, SB_kSecImportItemIdentity(), ref pIntermediatePFXRefRtrnRef);
					if(((pItems == IntPtr.Zero) || (pCitem == IntPtr.Zero)) ||((pIntermediatePFXRefRtrnRef == IntPtr.Zero)))
					{
						throw new EElCertStorageError(9, 3, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: No result objects from Apple Security Framework API", "Call To CFDictionaryGetValueIfPresent");
					}

					// On iOS the identity is added with SecItemAdd, accessible while the device is
					// unlocked, limited to this device when accessibleThisDeviceOnly is set, and
					// placed in accessGroup when one is given. On macOS no SecItemAdd follows,
					// since the import was given the target keychain.
					if(__Global.IsIOS)
					{
						kchnlst = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 0, pDictKeyCallbacks, pDictValCallbacks);
						SB_CFDictionaryAddValue(kchnlst, SB_kSecValueRef(), pIntermediatePFXRefRtrnRef);
						if(accessibleThisDeviceOnly)
						{
							SB_CFDictionaryAddValue(kchnlst, SB_kSecAttrAccessible(), SB_kSecAttrAccessibleWhenUnlockedThisDeviceOnly());
						}
						else
						{
							SB_CFDictionaryAddValue(kchnlst, SB_kSecAttrAccessible(), SB_kSecAttrAccessibleWhenUnlocked());
						}
						if(!StringIsEmpty(accessGroup))
						{
							SB_CFDictionaryAddValue(kchnlst, SB_kSecAttrAccessGroup(), SB_CFSTR(accessGroup));
						}
						status = SB_SecItemAdd(kchnlst, ref pAddedIdentityRef);
						FreeCF(kchnlst);
						kchnlst = IntPtr.Zero;
						if(status != 0) throw new EElCertStorageError(9, status, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: " + GetOSStatusString(status), "Call To SecItemAdd");
					}
					else if(setTrusted)
					{
						dmn = SB_SecTrustSettingsDomain.SB_kSecTrustSettingsDomainUser;
						// User-domain trust settings with a null settings value are set on the
						// first chain certificate, and a failure throws error 10.
						status = SB_SecTrustSettingsSetTrustSettings(pCitem, dmn, IntPtr.Zero);
						if(status != 0) throw new EElCertStorageError(10, status, "Failed to set certificate as trusted due to Apple Security Framework error: " + GetOSStatusString(status));
					}
					// The password serves a single import and is cleared only after success. If
					// the import fails the exception skips this line and the password stays set.
					FLastPassword = "";
				}
				else
				{
					// The certificate's binary form is wrapped in CFData and turned into a
					// SecCertificate reference, and either call returning nothing throws error 3.
					pRawCertBuf = Marshal.AllocHGlobal(Certificate.CertificateSize);
					Marshal.Copy(Certificate.CertificateBinary, 0, pRawCertBuf, Certificate.CertificateSize);
					certSize = Certificate.CertificateSize;
					pRefSecDataValues = SB_CFDataCreate(SB_kCFAllocatorDefault(), pRawCertBuf, certSize);
					if(pRefSecDataValues == IntPtr.Zero)
					{
						throw new EElCertStorageError(3, "No result objects from Apple Security Framework API");
					}

					pCitem = SB_SecCertificateCreateWithData(SB_kCFAllocatorDefault(), pRefSecDataValues);
					if(pCitem == IntPtr.Zero)
					{
						throw new EElCertStorageError(3, "No result objects from Apple Security Framework API");
					}

					if(__Global.IsIOS)
					{
						// On iOS the certificate is added with SecItemAdd and its new item
						// reference requested back. The accessibility and access-group rules match
						// the identity path, and a failed add or a missing reference throws error
						// 9.
						kchnlst = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 0, pDictKeyCallbacks, pDictValCallbacks);
						SB_CFDictionaryAddValue(kchnlst, SB_kSecClass(), SB_kSecClassCertificate());
						SB_CFDictionaryAddValue(kchnlst, SB_kSecValueRef(), pCitem);
						SB_CFDictionaryAddValue(kchnlst, SB_kSecReturnRef(), SB_kCFBooleanTrue());
						if(accessibleThisDeviceOnly)
						{
							SB_CFDictionaryAddValue(kchnlst, SB_kSecAttrAccessible(), SB_kSecAttrAccessibleWhenUnlockedThisDeviceOnly());
						}
						else
						{
							SB_CFDictionaryAddValue(kchnlst, SB_kSecAttrAccessible(), SB_kSecAttrAccessibleWhenUnlocked());
						}
						if(!StringIsEmpty(accessGroup))
						{
							SB_CFDictionaryAddValue(kchnlst, SB_kSecAttrAccessGroup(), SB_CFSTR(accessGroup));
						}
						status = SB_SecItemAdd(kchnlst, ref pAddedCertRef);
						FreeCF(kchnlst);
						kchnlst = IntPtr.Zero;
						if(status != 0 || pAddedCertRef == IntPtr.Zero)
						{
							if(status != 0) throw new EElCertStorageError(9, status, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: " + GetOSStatusString(status), "Call To SecItemAdd");
							throw new EElCertStorageError(9, 3, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: No result objects from Apple Security Framework API", "Call To SecItemAdd");
						}

						// Binding on iOS searches every identity on the device and takes the first
						// whose certificate has the same subject summary as the new certificate,
						// compared case-insensitively. No match throws error 12 with detail 6.
						// Only the summary is compared, so any identity with an equal summary is
						// accepted.
						if(BindToExistingPrivateKey)
						{
							dilname = IntPtr.Zero;
							dilname2 = IntPtr.Zero;
							pIdentityCert = IntPtr.Zero;
							try
							{
								bool found = false;
								kchnlst = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 0, pDictKeyCallbacks, pDictValCallbacks);
								SB_CFDictionaryAddValue(kchnlst, SB_kSecClass(), SB_kSecClassIdentity());
								SB_CFDictionaryAddValue(kchnlst, SB_kSecMatchLimit(), SB_kSecMatchLimitAll());
								SB_CFDictionaryAddValue(kchnlst, SB_kSecReturnRef(), SB_kCFBooleanTrue());
								status = SB_SecItemCopyMatching(kchnlst, ref pCertificateRef);
								FreeCF(kchnlst);
								kchnlst = IntPtr.Zero;
								if(status != 0 || pCertificateRef == IntPtr.Zero)
								{
									if(status != 0) throw new EElCertStorageError(12, status, "Binding to existing private key failed due to Apple Security Framework error: " + GetOSStatusString(status));
									throw new EElCertStorageError(12, 3, "Binding to existing private key failed due to Apple Security Framework error: No result objects from Apple Security Framework API");
								}

								dilname = SB_SecCertificateCopySubjectSummary(pCitem);

								chainLength = SB_CFArrayGetCount(pCertificateRef);
								for(identityIdx = 0; identityIdx <= chainLength - 1; identityIdx++)
								{
									pIntermediatePFXRefRtrnRef = SB_CFArrayGetValueAtIndex(pCertificateRef, identityIdx);
									status = SB_SecIdentityCopyCertificate(pIntermediatePFXRefRtrnRef, ref pIdentityCert);
									if(status != 0 || pIdentityCert == IntPtr.Zero)
									{
										if(status != 0) throw new EElCertStorageError(12, status, "Binding to existing private key failed due to Apple Security Framework error: " + GetOSStatusString(status));
										throw new EElCertStorageError(12, 3, "Binding to existing private key failed due to Apple Security Framework error: No result objects from Apple Security Framework API");
									}

									dilname2 = SB_SecCertificateCopySubjectSummary(pIdentityCert);
									// case-insensitive comparison
									compareOptions = 1;
									cmpRslt = SB_CFStringCompare(dilname2, dilname, compareOptions);
									if(cmpRslt == SB_CFComparisionResult.SB_kCFCompareEqualTo)
									{
										found = true;
										break;
									}
									// A non-matching identity has its certificate and summary
									// released before the next one is tried. On a match the loop
									// breaks with the identity's certificate still held, and the
									// finally releases it.
									FreeCF(pIdentityCert);
									pIdentityCert = IntPtr.Zero;
									FreeCF(dilname2);
									dilname2 = IntPtr.Zero;
									pIntermediatePFXRefRtrnRef = IntPtr.Zero;
								}
								if(!found)
								{
									throw new EElCertStorageError(12, 6, "Binding to existing private key failed due to Apple Security Framework error: Matching private key not found");
								}
							}
							finally
							{
								FreeCF(pIdentityCert);
								pIdentityCert = IntPtr.Zero;
								FreeCF(dilname);
								dilname2 = IntPtr.Zero;
								pIntermediatePFXRefRtrnRef = IntPtr.Zero;
								FreeCF(pCertificateRef);
								pCertificateRef = IntPtr.Zero;
							}
						}
					}
					else
					{
						// On macOS the certificate goes into the target keychain first, then
						// receives user trust settings when setTrusted is set. When binding,
						// SecIdentityCreateWithCertificate must find a matching private key in
						// that keychain, or error 12 is thrown.
						status = SB_SecCertificateAddToKeychain(pCitem, pKeychainRef);
						if(status != 0) throw new EElCertStorageError(9, status, "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: " + GetOSStatusString(status), "Add Certificate to KeyChain");
						
						if(setTrusted)
						{
							dmn = SB_SecTrustSettingsDomain.SB_kSecTrustSettingsDomainUser;
							status = SB_SecTrustSettingsSetTrustSettings(pCitem, dmn, IntPtr.Zero);
							if(status != 0) throw new EElCertStorageError(10, status, "Failed to set certificate as trusted due to Apple Security Framework error: " + GetOSStatusString(status));
						}

						if(BindToExistingPrivateKey)
						{
							status = SB_SecIdentityCreateWithCertificate(pKeychainRef, pCitem, ref pIntermediatePFXRefRtrnRef);
							if(status != 0 || pIntermediatePFXRefRtrnRef == IntPtr.Zero)
							{
								if(status != 0) throw new EElCertStorageError(12, status, "Binding to existing private key failed due to Apple Security Framework error: " + GetOSStatusString(status));
								throw new EElCertStorageError(12, 3, "Binding to existing private key failed due to Apple Security Framework error: No result objects from Apple Security Framework API");
							}
						}
					}
				}
				// The caller's certificate object records where it was stored: the keychain path
				// on macOS, or "mobile" on iOS.
				if(!__Global.IsIOS)
				{
					Certificate.StorageName = keychainPath;
				}
				else
				{
					Certificate.StorageName = "mobile";
				}
			}
			finally
			{
				if(!__Global.IsIOS)
				{
					Marshal.FreeHGlobal(pUnmanagedKcPath);
				}
				Marshal.FreeHGlobal(pRawCertBuf);
				if(!__Global.IsIOS)
				{
					FreeCF(pKeychainRef);
					pKeychainRef = IntPtr.Zero;
					FreeCF(pAccess);
					pAccess = IntPtr.Zero;
				}
				else
				{
					FreeCF(pAddedCertRef);
					pAddedCertRef = IntPtr.Zero;
					FreeCF(pAddedIdentityRef);
					pAddedIdentityRef = IntPtr.Zero;
				}
				FreeCF(pRefSecDataValues);
				pRefSecDataValues = IntPtr.Zero;
				// The same condition that chose the branch decides ownership here. Only the
				// certificate-only path created pCitem and any identity itself, so only there are
				// they released. On the import path they point into the import result, which is
				// released through pCertificateRef below.
				if(!(CopyPrivateKey && Certificate.PrivateKeyExists))
				{
					FreeCF(pCitem);
					pCitem = IntPtr.Zero;
					FreeCF(pIntermediatePFXRefRtrnRef);
					pIntermediatePFXRefRtrnRef = IntPtr.Zero;
				}
				else
				{
					pCitem = IntPtr.Zero;
					pIntermediatePFXRefRtrnRef = IntPtr.Zero;
				}
				pItems = IntPtr.Zero;
				citem = IntPtr.Zero;
				FreeCF(pCertificateRef);
				pCertificateRef = IntPtr.Zero;
			}
			// The reload runs only after a successful add, because an exception skips it. Open
			// then calls ClearInfo, which throws away cached certificate objects and any leftover
			// LastPassword.
			if(!__Global.IsIOS)
			{
				HandleKeychainsChange(FKeychains);
			}
			else
			{
				Refresh();
			}
		}

		#endregion

		#region Indexed

		/// <summary>
		/// Retrieves a certificate with given index from the store.
		/// </summary>
		/// <param name="Index">The index into the store in range of 0 .. Count-1.</param>
		/// <returns>Certificate entry information corresponding to the given index into the store.</returns>
		public override TElX509Certificate GetCertificates(int Index)
		{
			IntPtr pCertData;
			int certSize, kchIdx;
			byte[] rawBuf = null;
			// Takes the read lock, then returns null for an index at or past the end, or the
			// cached object when FList already holds one. Every return path releases the lock
			// first.
			FSharedResource.WaitToRead();
			IntPtr pRawCertData;
			TElX509Certificate cert;
			if(Index >= FList.Count)
			{
				cert = null;
				FSharedResource.Done();
				return cert;
			}
			if(Index < FList.Count)
			{
				cert = FList[Index] as TElX509Certificate;
				if(cert != null)
				{
					FSharedResource.Done();
					return cert;
				}
			}
			pCertData = IntPtr.Zero;
			try
			{
				// Otherwise a new certificate object is built from the reference's data and tagged
				// with this storage, the chosen provider and the source keychain path. It is
				// stored in FList so later calls return the same object.
				cert = new TElX509Certificate((TSBComponentBase)null);
				cert.CryptoProvider = GetSuitableCryptoProvider();
				cert.CertStorage = this;
				if(!__Global.IsIOS)
				{
					// FKeychainIndexes supplies the source keychain. An index outside the range of
					// FKeychains leaves StorageName empty.
					kchIdx = ((int)FKeychainIndexes[Index]);
					cert.StorageName = "";
					if(kchIdx < FKeychains.Count && kchIdx >= 0)
					{
						cert.StorageName = FKeychains[kchIdx];
					}
				}
				else
				{
					cert.StorageName = "mobile";
				}
				cert.BelongsTo = 32;
				// SecCertificateCopyData returns a new CFData, which the finally releases. Its
				// bytes are copied into a managed buffer before LoadFromBuffer parses them.
				pCertData = SB_SecCertificateCopyData(FCertRefs[Index]);
				if(pCertData == IntPtr.Zero)
				{
					throw new EElCertStorageError(3, "No result objects from Apple Security Framework API");
				}
				certSize = SB_CFDataGetLength(pCertData);
				pRawCertData = SB_CFDataGetBytePtr(pCertData);
				SetLength(ref rawBuf, certSize);
				Marshal.Copy(pRawCertData, rawBuf, 0, certSize);
				cert.LoadFromBuffer(rawBuf);
				FList[Index] = cert;
			}
			finally
			{
				FreeCF(pCertData);
				FSharedResource.Done();
			}
			return cert;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clears the store.
		/// </summary>
		public void ClearAll()
		{
			// Deletes every identity, certificate and key item in the storage's opened keychains,
			// in that order, reusing one query dictionary whose class value is swapped between the
			// deletions.
			if(FReadOnly)
			{
				throw new EElCertStorageError(4, "Cannot modify - storage is in ReadOnly mode");
			}
			
			int status;
			IntPtr dict, dictKCB, dictVCB, kcList, certBufArray;
			dict = default(IntPtr);
			kcList = IntPtr.Zero;
			
			try
			{
				dictKCB = SB_kCFTypeDictionaryKeyCallBacks();
				dictVCB = SB_kCFTypeDictionaryValueCallBacks();
				dict = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 0, dictKCB, dictVCB);
				SB_CFDictionaryAddValue(dict, SB_kSecClass(), SB_kSecClassIdentity());
				certBufArray = SB_kCFTypeArrayCallBacks();
				// The search list is built from FKeychainsRefs, the keychains loaded most
				// recently.
				kcList = SB_CFArrayCreateMutable(SB_kCFAllocatorDefault(), (FKeychainsRefs != null ? FKeychainsRefs.Length : 0), certBufArray);
				for(int i = 0; i <= (FKeychainsRefs != null ? FKeychainsRefs.Length : 0) - 1; i++)
				{
					SB_CFArrayAppendValue(kcList, FKeychainsRefs[i]);
				}
				SB_CFDictionaryAddValue(dict, SB_kSecMatchSearchList(), kcList);
				status = SB_SecItemDelete(dict);
				// -25300 is accepted at each step, so a class with nothing left to delete does not
				// stop the remaining deletions.
				if(status != 0 && status != -25300)
				{
					throw new EElCertStorageError(7, status, "Failed to clear keychain due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				SB_CFDictionaryReplaceValue(dict, SB_kSecClass(), SB_kSecClassCertificate());
				status = SB_SecItemDelete(dict);
				if(status != 0 && status != -25300)
				{
					throw new EElCertStorageError(7, status, "Failed to clear keychain due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				SB_CFDictionaryReplaceValue(dict, SB_kSecClass(), SB_kSecClassKey());
				status = SB_SecItemDelete(dict);
				if(status != 0 && status != -25300)
				{
					throw new EElCertStorageError(7, status, "Failed to clear keychain due to Apple Security Framework error: " + GetOSStatusString(status));
				}
			}
			finally
			{
				if(!__Global.IsIOS)
				{
					FreeCF(kcList);
				}
				FreeCF(dict);
			}
			// After the deletions the list is reloaded, just as after an add.
			if(!__Global.IsIOS)
			{
				HandleKeychainsChange(FKeychains);
			}
			else
			{
				Refresh();
			}
		}

		/// <summary>
		/// Removes a certificate with given index from the store.
		/// </summary>
		/// <param name="Index">The index of the certificate in range of 0 .. Count-1.</param>
		public override void Remove(int Index)
		{
			// The index is checked before the read-only flag, so a bad index gives error 1 even on
			// a read-only storage.
			if(Index >= FList.Count || Index < 0)
			{
				throw new EElCertStorageError(1, "Index out of bounds");
			}
			if(FReadOnly)
			{
				throw new EElCertStorageError(4, "Cannot modify - storage is in ReadOnly mode");
			}
			
			int status;
			IntPtr kchnlst, kchnlstKeyVal, kchnlstVal;
			kchnlst = IntPtr.Zero;
			try
			{
				kchnlstKeyVal = SB_kCFTypeDictionaryKeyCallBacks();
				kchnlstVal = SB_kCFTypeDictionaryValueCallBacks();
				kchnlst = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 2, kchnlstKeyVal, kchnlstVal);
				SB_CFDictionaryAddValue(kchnlst, SB_kSecClass(), SB_kSecClassCertificate());
				// The item is identified by its stored reference, so exactly that certificate is
				// deleted from whichever keychain holds it.
				SB_CFDictionaryAddValue(kchnlst, SB_kSecValueRef(), FCertRefs[Index]);

				status = SB_SecItemDelete(kchnlst);
				if(status != 0)
				{
					throw new EElCertStorageError(11, status, "Unable to delete certificate due to Apple Security Framework error: " + GetOSStatusString(status));
				}
				// The reference is released and removed only after a successful delete. Later
				// entries shift down one place so FCertRefs, FList and FKeychainIndexes stay
				// aligned; removing index 1 from A, B, C leaves A, C.
				FreeCF(FCertRefs[Index]);
				int iLen = Count;
				for(int i = Index + 1; i <= iLen - 1; i++)
				{
					FCertRefs[i - 1] = FCertRefs[i];
				}
				SetLength(ref FCertRefs, Count - 1);
				FList.RemoveAt(Index);
				if(!__Global.IsIOS)
				{
					FKeychainIndexes.RemoveAt(Index);
				}
				FRebuildChains = true;
			}
			finally
			{
				FreeCF(kchnlst);
			}
		}
		
		/// <summary>
		/// Reloads the certificate list.
		/// </summary>
		public void Refresh()
		{
			// Same as Open: clears and reloads all certificates, discarding cached objects and
			// LastPassword.
			Open();
		}
		
		/// <summary>
		/// Preloads all certificates to the FList. Useful for performance.
		/// </summary>
		public void PreloadCertificates()
		{
			// Builds every certificate object in turn so later reads through the indexer come from
			// the cache.
			for(int i =0; i <= Count - 1; i++)
			{
				GetCertificates(i);
			}
		}

		/// <summary>
		/// Evaluates the trust of the certificate in this store on a background thread.
		/// </summary>
		/// <param name="Index">The index of the certificate in range of 0 .. Count-1.</param>
		/// <param name="setTrusted">If True, allows the certificate's trust.</param>
		/// <param name="CustomEvaluationResult">An additional user-defined subroutine that is called in the end of evaluation.</param>
		public void EvaluateTrust(int Index, bool setTrusted = false, TElEvaluationResultEvent CustomEvaluationResult = null)
		{
			// Only one evaluation runs at a time. An earlier thread is terminated and waited for
			// before a new one starts with this certificate's reference.
			if(Index >= FList.Count || Index < 0)
			{
				throw new EElCertStorageError(1, "Index out of bounds");
			}

			IntPtr pCertRef = FCertRefs[Index];

			if(FEvThread != null)
			{
				FEvThread.Terminate();
				FEvThread.WaitFor();
				FEvThread = null;
			}
			FEvThread = new TElEvaluateThread(this, pCertRef, setTrusted);
			// With FreeOnTerminate set, the thread frees itself when it finishes.
			FEvThread.FreeOnTerminate = true;
			// A CustomEvaluationResult passed to this call takes precedence over
			// OnEvaluationResult, and with neither set no handler is assigned.
			if (CustomEvaluationResult != null)
			{
				((TElEvaluateThread)FEvThread).ShowResult = delegate(object sender, string message, SB_SecTrustResultType result, IntPtr trust) { CustomEvaluationResult(sender, message, result, trust); };
			}
			else
			if(OnEvaluationResult != null)
			{
				((TElEvaluateThread)FEvThread).ShowResult = OnEvaluationResult;
			}
			// Resume starts the evaluation after the result handler is in place.
			FEvThread.Resume();
		}

		/// <summary>
		/// Gets the entry with given index from the store and retrieves the entry's private key.
		/// </summary>
		/// <param name="Index">The index of the entry in range of 0 .. Count-1.</param>
		/// <param name="password">The password protecting the exported PKCS#12 data.</param>
		/// <returns>The certificate together with its private key.</returns>
		public TElX509Certificate ExportWithPrivateKey(int Index, string password)
		{
			IntPtr dwlength;
			int status;
			IntPtr pKeyValues, pKeyCallbacks, kchnlst, dgest;
			int prvtKySize, identitiesCount;
			IntPtr digitle, pptugad, pIdentities, denywversn;
			uint compareOptions;
			SB_CFComparisionResult cmpRslt;
			IntPtr kchnlstSearchListArray, smayclsltch;
			int keychainIdx;
			SB_SecItemImportExportKeyParameters pSecKeyMdr;
			IntPtr pUnmanagedOutput, digitleco;
			byte[] prvtKeyBuff = null;
			IntPtr pPrvtKeyBytePtr;
			TElX509Certificate key = null;
			// Finds the identity whose certificate has the same subject summary as the certificate
			// at Index, compared case-insensitively, and returns a new certificate object holding
			// both certificate and private key, which the caller owns. When no identity matches,
			// error 6 is thrown.
			if(Index >= FList.Count || Index < 0)
			{
				throw new EElCertStorageError(1, "Index out of bounds");
			}
			pIdentities = IntPtr.Zero;
			digitle = IntPtr.Zero;
			pptugad = IntPtr.Zero;
			dgest = IntPtr.Zero;
			dwlength = IntPtr.Zero;
			denywversn = IntPtr.Zero;
			digitleco = IntPtr.Zero;
			kchnlstSearchListArray = IntPtr.Zero;
			pUnmanagedOutput = IntPtr.Zero;
			try
			{
				// This subject summary is the value matched against each identity, and the finally
				// releases it.
				digitle = SB_SecCertificateCopySubjectSummary(FCertRefs[Index]);
				pKeyValues = SB_kCFTypeDictionaryKeyCallBacks();
				pKeyCallbacks = SB_kCFTypeDictionaryValueCallBacks();
				kchnlst = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 0, pKeyValues, pKeyCallbacks);
				SB_CFDictionaryAddValue(kchnlst, SB_kSecClass(), SB_kSecClassIdentity());
				SB_CFDictionaryAddValue(kchnlst, SB_kSecMatchLimit(), SB_kSecMatchLimitAll());
				SB_CFDictionaryAddValue(kchnlst, SB_kSecReturnRef(), SB_kCFBooleanTrue());
				// On macOS the identity search is limited to the keychain the certificate was
				// loaded from, found through FKeychainIndexes and FKeychainsRefs.
				if(!__Global.IsIOS)
				{
					smayclsltch = SB_kCFTypeArrayCallBacks();
					keychainIdx = (int)FKeychainIndexes[Index];
					kchnlstSearchListArray = SB_CFArrayCreateMutable(SB_kCFAllocatorDefault(), 1, smayclsltch);
					SB_CFArrayAppendValue(kchnlstSearchListArray, FKeychainsRefs[keychainIdx]);
					SB_CFDictionaryAddValue(kchnlst, SB_kSecMatchSearchList(), kchnlstSearchListArray);
				}
				status = SB_SecItemCopyMatching(kchnlst, ref pIdentities);
				FreeCF(kchnlst);
				kchnlst = IntPtr.Zero;
				// Any nonzero status, including finding no items, or success with no array throws
				// error 13.
				if(status != 0 || pIdentities == IntPtr.Zero)
				{
					if(status != 0) throw new EElCertStorageError(13, status, "Failed to export certificate and private key due to Apple Security Framework error: " + GetOSStatusString(status));
					throw new EElCertStorageError(13, 3, "Failed to export certificate and private key due to Apple Security Framework error: No result objects from Apple Security Framework API");
				}
				identitiesCount = SB_CFArrayGetCount(pIdentities);
				for(int j = 0; j <= identitiesCount - 1; j++)
				{
					dwlength = IntPtr.Zero;
					dgest = SB_CFArrayGetValueAtIndex(pIdentities, j);
					status = SB_SecIdentityCopyCertificate(dgest, ref dwlength);
					if(status != 0 || dwlength == IntPtr.Zero)
					{
						if(status != 0) throw new EElCertStorageError(13, status, "Failed to export certificate and private key due to Apple Security Framework error: " + GetOSStatusString(status));
						throw new EElCertStorageError(13, 3, "Failed to export certificate and private key due to Apple Security Framework error: No result objects from Apple Security Framework API");
					}
					pptugad = SB_SecCertificateCopySubjectSummary(dwlength);
					// case-insensitive comparison
					compareOptions = 1;
					cmpRslt = SB_CFStringCompare(pptugad, digitle, compareOptions);
					if(cmpRslt == SB_CFComparisionResult.SB_kCFCompareEqualTo)
					{
						// On macOS the whole identity is exported as PKCS#12 protected by password
						// and read back with LoadFromBufferPFX, so both certificate and key come
						// from that export.
						if(!__Global.IsIOS)
						{
							pSecKeyMdr = new SB_SecItemImportExportKeyParameters();
							pSecKeyMdr.version = 1;
							pSecKeyMdr.flags = 0;
							pSecKeyMdr.passphrase = SB_CFSTR(password);
							pSecKeyMdr.alertTitle = IntPtr.Zero;
							pSecKeyMdr.alertPrompt = IntPtr.Zero;
							pSecKeyMdr.accessRef = IntPtr.Zero;
							pSecKeyMdr.keyUsage = IntPtr.Zero;
							pSecKeyMdr.keyAttrs = IntPtr.Zero;

							// SecItemExport takes its key parameters by pointer, so the structure
							// is copied into unmanaged memory, which the finally frees on macOS.
							pUnmanagedOutput = Marshal.AllocHGlobal(Marshal.SizeOf(pSecKeyMdr));
							Marshal.StructureToPtr(pSecKeyMdr, pUnmanagedOutput, false);

							status = SB_SecItemExport(dgest, SB_SecExternalFormat.SB_kSecFormatPKCS12, 0, pUnmanagedOutput, ref denywversn);
							if(status != 0 || denywversn == IntPtr.Zero)
							{
								if(status != 0) throw new EElCertStorageError(13, status, "Failed to export certificate and private key due to Apple Security Framework error: " + GetOSStatusString(status));
								throw new EElCertStorageError(13, 3, "Failed to export certificate and private key due to Apple Security Framework error: No result objects from Apple Security Framework API");
							}

							prvtKySize = SB_CFDataGetLength(denywversn);
							key = new TElX509Certificate((TSBComponentBase)null);
							try
							{
								pPrvtKeyBytePtr = SB_CFDataGetBytePtr(denywversn);
								SetLength(ref prvtKeyBuff, prvtKySize);
								Marshal.Copy(pPrvtKeyBytePtr, prvtKeyBuff, 0, prvtKySize);
								key.LoadFromBufferPFX(prvtKeyBuff, password);
							}
							catch(Exception)
							{
								key = null;
								throw;
							}
						}
						else
						{
							// On iOS the private key is taken from the identity and its raw bytes
							// fetched with a kSecReturnData query on that key. The storage's
							// certificate is then cloned into the new object without its key, and
							// the key bytes are loaded into it.
							status = SB_SecIdentityCopyPrivateKey(dgest, ref digitleco);
							if(status != 0 || digitleco == IntPtr.Zero)
							{
								if(status != 0) throw new EElCertStorageError(13, status, "Failed to export certificate and private key due to Apple Security Framework error: " + GetOSStatusString(status));
								throw new EElCertStorageError(13, 3, "Failed to export certificate and private key due to Apple Security Framework error: No result objects from Apple Security Framework API");
							}

							kchnlst = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 0, pKeyValues, pKeyCallbacks);
							SB_CFDictionaryAddValue(kchnlst, SB_kSecClass(), SB_kSecClassKey());
							SB_CFDictionaryAddValue(kchnlst, SB_kSecMatchLimit(), SB_kSecMatchLimitOne());
							SB_CFDictionaryAddValue(kchnlst, SB_kSecReturnData(), SB_kCFBooleanTrue());
							SB_CFDictionaryAddValue(kchnlst, SB_kSecValueRef(), digitleco);

							status = SB_SecItemCopyMatching(kchnlst, ref denywversn);
							FreeCF(kchnlst);
							kchnlst = IntPtr.Zero;
							if(status != 0 || denywversn == IntPtr.Zero)
							{
								if(status != 0) throw new EElCertStorageError(13, status, "Failed to export certificate and private key due to Apple Security Framework error: " + GetOSStatusString(status));
								throw new EElCertStorageError(13, 3, "Failed to export certificate and private key due to Apple Security Framework error: No result objects from Apple Security Framework API");
							}

							prvtKySize = SB_CFDataGetLength(denywversn);
							key = new TElX509Certificate((TSBComponentBase)null);
							try
							{
								GetCertificates(Index).Clone(key, false);
								pPrvtKeyBytePtr = SB_CFDataGetBytePtr(denywversn);
								SetLength(ref prvtKeyBuff, prvtKySize);
								Marshal.Copy(pPrvtKeyBytePtr, prvtKeyBuff, 0, prvtKySize);
								key.LoadKeyFromBuffer(prvtKeyBuff);
							}
							catch(Exception)
							{
								key = null;
								throw;
							}
						}
						// The first matching identity ends the search. Non-matching ones have
						// their certificate and summary released before the next is tried.
						break;
					}
					FreeCF(pptugad);
					pptugad = IntPtr.Zero;
					FreeCF(dwlength);
					dwlength = IntPtr.Zero;
					dgest = IntPtr.Zero;
				}
				// key is still null when no identity matched, and that becomes error 6.
				if(key == null)
				{
					throw new EElCertStorageError(6, "Matching private key not found");
				}
			}
			finally
			{
				if(!__Global.IsIOS)
				{
					Marshal.FreeHGlobal(pUnmanagedOutput);
				}
				dgest = IntPtr.Zero;
				FreeCF(denywversn);
				denywversn = IntPtr.Zero;
				if(__Global.IsIOS)
				{
					FreeCF(digitleco);
					digitleco = IntPtr.Zero;
				}
				else
				{
					FreeCF(kchnlstSearchListArray);
					kchnlstSearchListArray = IntPtr.Zero;
				}
				FreeCF(dwlength);
				dwlength = IntPtr.Zero;
				FreeCF(pptugad);
				pptugad = IntPtr.Zero;
				FreeCF(pIdentities);
				pIdentities = IntPtr.Zero;
				FreeCF(digitle);
				digitle = IntPtr.Zero;
			}
			return key;
		}

		/// <summary>
		/// Loads the certificates of the keychain with the given index in the search list, or of all keychains if the index is negative.
		/// </summary>
		public void OpenKeychainByIndex(int index)
		{
			IntPtr pCertData;
			int status;
			int certRefsLength;
			IntPtr pKeychainsArray = default(IntPtr);
			byte[] rawKeychainPath = null;
			// Loads certificates straight from the user's keychain search list rather than from
			// Keychains: only the keychain at position index, or every keychain when index is
			// negative. Keychains is rebuilt to hold the paths of the keychains read, and the
			// OnChange handler is detached around each edit so these edits do not trigger Open.
			if(__Global.IsIOS)
			{
				throw new EElCertStorageError(101, "This method is not available on current OS");
			}

			// As in Open, ClearInfo runs before the write lock is taken because it takes that lock
			// itself.
			ClearInfo();
			
			IntPtr pKeychainRef;
			pKeychainRef = IntPtr.Zero;

			FKeychains.OnChange -= new TNotifyEvent(HandleKeychainsChange);
			FKeychains.Clear();
			FKeychains.OnChange += new TNotifyEvent(HandleKeychainsChange);
			FSharedResource.WaitToWrite();
			try
			{
				IntPtr pKeychnlist = IntPtr.Zero;
				status = SB_SecKeychainCopySearchList(ref pKeychnlist);
				if(status != 0 || pKeychnlist == IntPtr.Zero)
				{
					if(status != 0) throw new EElCertStorageError(16, status, "Failed to get list of keychains due to Apple Security Framework error: " + GetOSStatusString(status));
					throw new EElCertStorageError(16, 3, "Failed to get list of keychains due to Apple Security Framework error: No result objects from Apple Security Framework API");
				}
				
				IntPtr pDctKeyCallbacks = SB_kCFTypeDictionaryKeyCallBacks();
				IntPtr pDctValCallbacks = SB_kCFTypeDictionaryValueCallBacks();
				try
				{
					IntPtr pArrayCallbacks = SB_kCFTypeArrayCallBacks();
					int keychnlistLength = SB_CFArrayGetCount(pKeychnlist);
					for(int kcIdx = 0; kcIdx <= keychnlistLength - 1; kcIdx++)
					{
						// An index past the end of the search list matches nothing, which leaves
						// the storage empty without raising an error.
						if(index < 0 || kcIdx == index)
						{
							IntPtr pCertificateRef = SB_CFArrayGetValueAtIndex(pKeychnlist, kcIdx);
							try
							{
								IntPtr pKeychainStatus = IntPtr.Zero;
								status = SB_SecKeychainGetStatus(pCertificateRef, ref pKeychainStatus);
								if(status != 0 || pKeychainStatus == IntPtr.Zero)
								{
									if(status != 0) throw new EElCertStorageError(18, status, "Failed to open keychain due to Apple Security Framework error: " + GetOSStatusString(status));
									throw new EElCertStorageError(18, 3, "Failed to open keychain due to Apple Security Framework error: No result objects from Apple Security Framework API");
								}

								// The search list is released below, so FKeychainsRefs takes its own
								// retain of the keychain reference; ClearInfo releases it.
								int kcRefsCount = FKeychainsRefs != null ? FKeychainsRefs.Length : 0;
								SetLength(ref FKeychainsRefs, kcRefsCount + 1);
								FKeychainsRefs[kcRefsCount] = CFRetain(pCertificateRef);

								UInt32 bufSize = 1024;
								SetLength(ref rawKeychainPath, (int)bufSize);
								pKeychainRef = Marshal.AllocHGlobal((IntPtr)bufSize);
								Marshal.Copy(rawKeychainPath, 0, pKeychainRef, (int)bufSize);
								// The path lookup is allowed to fail: the keychain is still
								// queried, but no path is added to Keychains for it. Paths that
								// are found are trimmed of zero bytes and decoded as UTF-8.
								status = SB_SecKeychainGetPath(pCertificateRef, ref bufSize, pKeychainRef);
								if(status == 0)
								{
									FKeychains.OnChange -= new TNotifyEvent(HandleKeychainsChange);
									Marshal.Copy(pKeychainRef, rawKeychainPath, 0, (int)bufSize);
									SetLength(ref rawKeychainPath, (int)bufSize);
									FKeychains.Add(UTF8ToStr(TrimTrailingZeros(rawKeychainPath)));
									FKeychains.OnChange += new TNotifyEvent(HandleKeychainsChange);
								}

								// A one-element array limits the certificate query to this
								// keychain, and it is released once the keychain is done.
								pKeychainsArray = SB_CFArrayCreateMutable(SB_kCFAllocatorDefault(), 1, pArrayCallbacks);
								SB_CFArrayAppendValue(pKeychainsArray, pCertificateRef);
							
								pCertData = IntPtr.Zero;
								IntPtr pResult = SB_CFDictionaryCreateMutable(SB_kCFAllocatorDefault(), 4, pDctKeyCallbacks, pDctValCallbacks);
								SB_CFDictionaryAddValue(pResult,  SB_kSecClass(), SB_kSecClassCertificate());
								SB_CFDictionaryAddValue(pResult, SB_kSecMatchLimit(), SB_kSecMatchLimitAll());
								SB_CFDictionaryAddValue(pResult, SB_kSecReturnRef(), SB_kCFBooleanTrue());
								SB_CFDictionaryAddValue(pResult, SB_kSecMatchSearchList(), pKeychainsArray);
								status = SB_SecItemCopyMatching(pResult, ref pCertData);
								FreeCF(pResult);
								pResult = IntPtr.Zero;
								if(status != 0 || pCertData == IntPtr.Zero)
								{
									if(status != 0 && status != -25300)
									{
										throw new EElCertStorageError(15, status, "Failed to get certificates due to Apple Security Framework error: " + GetOSStatusString(status));
									}
									if(status != -25300 && pCertData == IntPtr.Zero)
									{
										throw new EElCertStorageError(15, 3, "Failed to get certificates due to Apple Security Framework error: No result objects from Apple Security Framework API");
									}
								}
								else
								{
									certRefsLength = SB_CFArrayGetCount(pCertData);
									for(int n = 0; n <= certRefsLength - 1; n++)
									{
										int certRefsCount = FCertRefs != null ? FCertRefs.Length : 0;
										SetLength(ref FCertRefs, certRefsCount + 1);
										FCertRefs[certRefsCount] = SB_CFArrayGetValueAtIndex(pCertData, n);
										// Certificates are tagged with kcRefsCount, the keychain's
										// position in FKeychainsRefs, which ExportWithPrivateKey
										// relies on. GetCertificates reads the same number as a
										// position in Keychains and falls back to an empty
										// StorageName when it is out of range.
										FKeychainIndexes.Add(kcRefsCount);
									}
								}
								FreeCF(pKeychainsArray);
								pKeychainsArray = IntPtr.Zero;
							}
							catch(EElCertStorageError)
							{
								// pCertificateRef is read from the search list without being
								// retained, so it is only cleared here. The list itself is
								// released by the finally below.
								pCertificateRef = IntPtr.Zero;
								FreeCF(pKeychainsArray);
								pKeychainsArray = IntPtr.Zero;
								throw;
							}
							// With a non-negative index the loop stops after that one keychain.
							if(index >= 0)
							{
								break;
							}
						}
					}
				}
				finally
				{
					// The search list is released once loading ends. The keychain references kept
					// in FKeychainsRefs were retained separately, so they stay valid.
					FreeCF(pKeychnlist);
				}
					
				while(FList.Count < (FCertRefs != null ? FCertRefs.Length : 0))
				{
					FList.Add(null);
				}
				FRebuildChains = true;
			}
			finally
			{
				FSharedResource.Done();
				// The path buffer is freed after the lock is released, on success and on failure.
				Marshal.FreeHGlobal(pKeychainRef);
			}
		}

		/// <summary>
		/// Clears the reference to the trust evaluation thread when it terminates.
		/// </summary>
		public void OnThreadTerminate(object Sender)
		{
			// Only clears the field and neither stops nor frees the thread, so ClearInfo and
			// EvaluateTrust no longer wait on it afterwards.
			FEvThread = null;
		}
		#endregion
	}
}
