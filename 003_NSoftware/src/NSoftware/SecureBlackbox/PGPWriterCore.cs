/*
 * Wraps a single TElPGPWriter and exposes its settings as plain string, int and bool properties,
 * with encrypt, sign, encrypt-and-sign and clear-text-sign operations over files, streams,
 * folders, strings and byte buffers. Every operation follows the same path: check the arguments,
 * choose memory or file temp storage, call PrepareWriter, call the matching writer method, and
 * pass any exception to ComponentUtils.HandleError. PrepareWriter rebuilds the two internal
 * keyrings from the caller's key lists, enables only the selected keys and picks the encryption
 * type. Writer callbacks send passphrase requests and progress to the owning PGPWriter, and
 * temporary-stream requests to memory or to numbered files that the file, stream and folder
 * operations delete afterwards. The passphrase retry counter and the temp-file list persist as
 * fields across callbacks.
 */
using System;
using System.IO;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The name and number in this attribute identify the component to the registry; the ClassInfo
	/// singleton at the end of the class handles creation and registration.
	/// </summary>
	[ComponentName("PGPWriter", 516, "")]
	public class PGPWriterCore : ComponentBase
	{
		// The remaining fields are for internal use only.
		protected KeyPassphraseNeededEventHandler onKeyPassphraseNeeded;
		/// <summary>
		/// Receives progress handlers through the OnProgress event accessors, combined in the same
		/// way as the passphrase handlers above.
		/// </summary>
		protected ProgressEventHandler onProgress;
		/// <summary>
		/// Set only when the constructor's owner is a PGPWriter. While it is null, the passphrase
		/// and progress handlers do nothing and leave their ref arguments unchanged.
		/// </summary>
		protected PGPWriter ownerComponent;
		/// <summary>
		/// The one underlying writer. The constructor attaches it to both keyrings and to the three
		/// event handlers, and Release frees it.
		/// </summary>
		protected SBPGP.TElPGPWriter writer;
		protected ExternalCrypto externalCrypto;
		/// <summary>
		/// The encrypting key list this component owns. Callers' lists are copied into it through
		/// Assign, and PrepareWriter reads only this list.
		/// </summary>
		protected PGPKeyList encryptingKeys;
		/// <summary>
		/// Holds either encryptingKeys or null and is what the EncryptingKeys getter returns. After
		/// the property is set to null, the getter returns null even though the owned list still
		/// exists, now empty.
		/// </summary>
		protected PGPKeyList encryptingKeysRef;
		protected PGPKeyList signingKeys;
		protected PGPKeyList signingKeysRef;
		/// <summary>
		/// Refilled by PrepareWriter before every operation. The constructor hands this same object
		/// to writer.EncryptingKeys, so it must be cleared and refilled in place, never replaced.
		/// </summary>
		protected SBPGPKeys.TElPGPKeyring encryptingKeyring;
		protected SBPGPKeys.TElPGPKeyring signingKeyring;

		protected string tempPath;
		/// <summary>
		/// The number of passphrase tries allowed for each key. Zero means unlimited (see
		/// HandleKeyPassphrase); the default is 3.
		/// </summary>
		protected int passwordAttempts;
		/// <summary>
		/// The tries remaining for lastKeyID. It is reset to passwordAttempts whenever the writer
		/// asks about a different key.
		/// </summary>
		protected int attemptsLeft;
		/// <summary>
		/// The key the last passphrase request concerned. PrepareWriter sets it to "" so that every
		/// operation starts with a full count of attempts.
		/// </summary>
		protected string lastKeyID;
		protected string profile;
		/// <summary>
		/// Read by HandleTemporaryStream. String and buffer operations set it to true; file, stream
		/// and folder operations set it to false.
		/// </summary>
		protected bool useMemoryStreams;
		/// <summary>
		/// Paths of the temp files created by HandleTemporaryStream. DeleteTempFiles removes them
		/// after each file, stream or folder operation.
		/// </summary>
		protected SBStringList.TElStringList tempFiles;

		/// <summary>
		/// A struct, so MarkPublicKey and MarkSecretKey take it by ref; without ref, their removals
		/// from KeyIDs would still apply (the list is a reference), but HasEncryptionKeys would be
		/// set on a copy and lost.
		/// </summary>
		private struct KeySelection
		{
			public SBStringList.TElStringList KeyIDs;
			public bool HasEncryptionKeys;
		}



		/// <summary>
		/// Appends to files the full path of every entry of type sftFile that the disk adapter
		/// reports under folder. It raises an error if the folder is missing or cannot be
		/// enumerated, and always frees the adapter and the entry list.
		/// </summary>
		protected void CollectFolderFiles(string folder, SBStringList.TElStringList files)
		{
			SBDiskFSAdapter.TElDiskFileSystemAdapter
				adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			SBCustomFSAdapter.TElVFSEntryInformationList
				entries = null;
			try
			{
				// An explicit check, so a missing folder gives a specific message rather than an
				// enumeration result code.
				if (!adapter.DirectoryExists(folder))
				{
					CommonUtils.RaiseError(27262977, "The source folder does not exist");
				}
				// Any non-zero result is treated as failure and raised with that result as the
				// error code.
				int result = adapter.EnumDirectoryEntries(folder, "*", true, out entries);
				if (result != 0)
				{
					CommonUtils.RaiseError(result, "Failed to enumerate directory");
				}
				string basePath = folder;
				// An empty or null folder leaves basePath empty, so entry names are appended
				// without a prefix.
				if ((((basePath != null) ? basePath.Length : 0)) > 0)
				{
					// Either separator counts as a terminator. For example, "data" becomes "data"
					// plus PathSeparator, while "data/" is kept as it is.
					if (!((SBStrUtils.__Global.StringEndsWith(basePath, new string(adapter.PathSeparator, 1)))) &&
						!((SBStrUtils.__Global.StringEndsWith(basePath, new string(adapter.PathSeparator2, 1)))))
					{
						basePath += new string(adapter.PathSeparator, 1);
					}
				}
				// This do/while runs from 0 to last inclusive, and the guard skips it when there
				// are no entries (last is -1).
				int last = entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					do
					{
						// Directory entries are skipped; only files are collected.
						if (entries[index].FileType == SBCustomFSAdapter.TSBFileType.sftFile)
						{
							files.Add(basePath + entries[index].FullName);
						}
						index++;
					} while (!(index == last + 1));
				}
			}
			finally
			{
				// Both objects are freed through CommonUtils.Free on every path, including after a
				// raised error.
				object obj = adapter;
				CommonUtils.Free(ref obj);
				obj = entries;
				CommonUtils.Free(ref obj);
			}
		}


		/// <summary>
		/// Loads the enabled keys from encryptingKeys and signingKeys into the writer's keyrings,
		/// enables in those keyrings only the keys whose IDs were selected, and sets
		/// writer.EncryptionType. Every operation calls it immediately before the writer does its
		/// work, so later changes to key lists or the passphrase take effect on the next call.
		/// </summary>
		protected void PrepareWriter()
		{
			PGPWriterCore.KeySelection selection = new PGPWriterCore.KeySelection();
			// Resetting this makes the first passphrase request of this operation start a fresh
			// attempt count.
			this.lastKeyID = "";
			// The keyrings are reused across operations, so keys from an earlier call must be
			// removed first.
			encryptingKeyring.Clear();
			signingKeyring.Clear();

			// Enumerate the encryption key list, find all enabled keys.
			// Those keys are added to the temporary PGP keyring object.
			selection.KeyIDs = new SBStringList.TElStringList();
			// KeyIDs is first filled from encryptingKeys and later reused for signingKeys. The
			// finally block frees it even if a keyring call throws.
			try
			{
				int last = encryptingKeys.Count - 1;
				int index = 0;
				if (index <= last)
				{
					do
					{
						// A list entry takes part only if it has a public key object and is
						// Enabled.
						if (encryptingKeys[index].NativePublicKey != null && encryptingKeys[index].NativePublicKey.Enabled)
						{
							bool added = true;
							// A primary key is added as it is. For a subkey, its parent (Supkey)
							// is added, because the keyring stores whole keys; the marking pass
							// below then decides which parts are enabled.
							if (encryptingKeys[index].NativePublicKey is SBPGPKeys.TElPGPPublicKey)
							{
								encryptingKeyring.AddPublicKey(encryptingKeys[index].NativePublicKey as SBPGPKeys.TElPGPPublicKey);
							}
							else
							{
								if (encryptingKeys[index].NativePublicKey is SBPGPKeys.TElPGPPublicSubkey)
								{
									encryptingKeyring.AddPublicKey((encryptingKeys[index].NativePublicKey as SBPGPKeys.TElPGPPublicSubkey).Supkey);
								}
								else
								{
									added = false;
								}
							}
							// Records the entry's KeyID once, even when several entries share it,
							// so one ID enables at most one matching key in the keyring.
							if (added && selection.KeyIDs.IndexOf(encryptingKeys[index].KeyID) < 0)
							{
								selection.KeyIDs.Add(encryptingKeys[index].KeyID);
							}
						}
						index++;
					} while (!(index == last + 1));
				}

				// Marking pass. Each primary key and each of its subkeys in the keyring is enabled
				// only if its ID is still in KeyIDs, and a match removes that ID. For example, if
				// the list held only subkey S of key P, the keyring holds P; P is disabled, S is
				// enabled, and HasEncryptionKeys becomes true.
				selection.HasEncryptionKeys = false;
				last = encryptingKeyring.PublicCount - 1;
				index = 0;
				if (index <= last)
				{
					do
					{
						// Primary keys are checked before their subkeys, so an ID that matches
						// both enables only the primary.
						MarkPublicKey(ref selection, encryptingKeyring[index]);
						int lastSubkey = encryptingKeyring[index].SubkeyCount - 1;
						int subkeyIndex = 0;
						if (subkeyIndex <= lastSubkey)
						{
							do
							{
								MarkPublicKey(ref selection, encryptingKeyring[index][subkeyIndex]);
								subkeyIndex++;
							} while (!(subkeyIndex == lastSubkey + 1));
						}
						index++;
					} while (!(index == last + 1));
				}

				// Enumerate the signing key list, find all enabled keys.
				// Those keys are added to the temporary PGP keyring object.
				selection.KeyIDs.Clear();
				// The signing pass repeats the encryption steps with secret keys, using the same
				// KeyIDs list now emptied. MarkSecretKey does not touch HasEncryptionKeys.
				last = signingKeys.Count - 1;
				index = 0;
				if (index <= last)
				{
					do
					{
						if (signingKeys[index].NativeSecretKey != null && signingKeys[index].NativeSecretKey.Enabled)
						{
							bool added = true;
							if (signingKeys[index].NativeSecretKey is SBPGPKeys.TElPGPSecretKey)
							{
								signingKeyring.AddSecretKey(signingKeys[index].NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
							}
							else
							{
								if (signingKeys[index].NativeSecretKey is SBPGPKeys.TElPGPSecretSubkey)
								{
									signingKeyring.AddSecretKey((signingKeys[index].NativeSecretKey as SBPGPKeys.TElPGPSecretSubkey).Supkey);
								}
								else
								{
									added = false;
								}
							}
							if (added && selection.KeyIDs.IndexOf(signingKeys[index].KeyID) < 0)
							{
								selection.KeyIDs.Add(signingKeys[index].KeyID);
							}
						}
						index++;
					} while (!(index == last + 1));
				}
				// The same marking pass over the signing keyring, using the secret keys and their
				// subkeys.
				last = signingKeyring.SecretCount - 1;
				index = 0;
				if (index <= last)
				{
					do
					{
						MarkSecretKey(ref selection, signingKeyring.get_SecretKeys(index));
						int lastSubkey = signingKeyring.get_SecretKeys(index).SubkeyCount - 1;
						int subkeyIndex = 0;
						if (subkeyIndex <= lastSubkey)
						{
							do
							{
								MarkSecretKey(ref selection, signingKeyring.get_SecretKeys(index)[subkeyIndex]);
								subkeyIndex++;
							} while (!(subkeyIndex == lastSubkey + 1));
						}
						index++;
					} while (!(index == last + 1));
				}
			}
			finally
			{
				// The freed reference is written back into the struct so that it does not keep
				// pointing at a released list.
				object obj = selection.KeyIDs;
				CommonUtils.Free(ref obj);
				selection.KeyIDs = (SBStringList.TElStringList)obj;
			}

			// Now detect the encryption method to use. 
			// If no keys are found in the encryption keyring, encyrption by passphrase
			// is used. 
			// If no passphrase is supplied, encryption by public key is used.
			// Otherwise, we'll perform dual encryption.
			if (selection.HasEncryptionKeys)
			{
				// GetPassphrase returns "" both when no passphrase was ever set and when it was
				// set to "". In either case only public-key encryption is used. With a non-empty
				// passphrase and at least one enabled key, the type is etBoth; with no enabled key
				// at all, it is etPassphrase.
				if (this.Passphrase == "")
				{
					writer.EncryptionType = SBPGP.TSBPGPEncryptionType.etPublicKey;
				}
				else
				{
					writer.EncryptionType = SBPGP.TSBPGPEncryptionType.etBoth;
				}
			}
			else
			{
				writer.EncryptionType = SBPGP.TSBPGPEncryptionType.etPassphrase;
			}

			// Fire the appropriate event
			this.CallHook(0, "PGPWriter.AfterPrepareWriter.PGPWriter", writer);
		}

		/// <summary>
		/// Deletes every recorded temp file and then empties the list, so the list only ever covers
		/// the current operation.
		/// </summary>
		protected void DeleteTempFiles()
		{
			for (int index = 0, last = tempFiles.Count - 1; index <= last; index++)
				CommonUtils.DeleteFile(tempFiles[index]);

			tempFiles.Clear();
		}


		/// <summary>
		/// Writer callback for a secret key's passphrase. It enforces the per-key attempt limit,
		/// finds a user name to show, and forwards the request to the owner's KeyPassphraseNeeded
		/// event, copying back the passphrase and cancel flag the handler sets.
		/// </summary>
		protected void HandleKeyPassphrase(object sender, SBPGPKeys.TElPGPCustomSecretKey key,
			ref string passphrase, ref bool cancel)
		{
			if (ownerComponent != null)
			{
				// The second argument to KeyID2Str is also used by MarkPublicKey and
				// MarkSecretKey, so IDs are formatted the same way throughout.
				string keyID = SBPGPUtils.__Global.KeyID2Str(key.KeyID(), true);
				// The comparison ignores case. A new key restarts the count: with passwordAttempts
				// 3, the first three requests for key K reach the event, and the fourth sets
				// cancel.
				if (!((SBStrUtils.__Global.StringEquals(lastKeyID, keyID, true))))
				{
					lastKeyID = keyID;
					attemptsLeft = passwordAttempts;
				}
				// With passwordAttempts 0, the condition is always true, so requests are never
				// refused; attemptsLeft just keeps decreasing below zero.
				if ((passwordAttempts != 0) ? (attemptsLeft > 0) : true)
				{
					attemptsLeft--;
					string userID;
					// The name shown is the first user ID of the key's own public key or, for a
					// subkey, of its parent's public key. If neither exists, "" is passed.
					if ((key is SBPGPKeys.TElPGPSecretKey) && ((key as SBPGPKeys.TElPGPSecretKey).PublicKey != null) &&
						((key as SBPGPKeys.TElPGPSecretKey).PublicKey.UserIDCount > 0))
					{
						userID = (key as SBPGPKeys.TElPGPSecretKey).PublicKey.get_UserIDs(0).Name;
					}
					else
					{
						if ((key is SBPGPKeys.TElPGPSecretSubkey) && ((key as SBPGPKeys.TElPGPSecretSubkey).Supkey != null) &&
							((key as SBPGPKeys.TElPGPSecretSubkey).Supkey.PublicKey != null) && ((key as SBPGPKeys.TElPGPSecretSubkey)
							.Supkey.PublicKey.UserIDCount > 0))
						{
							userID = (key as SBPGPKeys.TElPGPSecretSubkey).Supkey.PublicKey.get_UserIDs(0).Name;
						}
						else
						{
							userID = "";
						}
					}
					// The owner's event takes one-element arrays as by-ref slots; the values are
					// copied back into the ref parameters after the event returns.
					string[] passphraseRef = CommonUtils.ToRef(passphrase);
					bool[] cancelRef = CommonUtils.ToRef(cancel);
					// The third argument is true only for a primary secret key, not for a subkey.
					ownerComponent.FireKeyPassphraseNeeded(keyID, userID, key is SBPGPKeys.TElPGPSecretKey, passphraseRef, cancelRef);
					passphrase = CommonUtils.FromRef(passphraseRef);
					cancel = CommonUtils.FromRef(cancelRef);
				}
				else
				{
					// Once the attempts run out, the request is cancelled without raising the
					// event.
					cancel = true;
				}
			}
		}

		/// <summary>
		/// Forwards progress to the owner's event and returns any cancel request the handler makes.
		/// It does nothing when there is no PGPWriter owner.
		/// </summary>
		protected void HandleProgress(object sender, long processed, long total, ref bool cancel)
		{
			if (ownerComponent != null)
			{
				bool[] cancelRef = CommonUtils.ToRef(cancel);
				ownerComponent.FireProgress(processed, total, cancelRef);
				cancel = CommonUtils.FromRef(cancelRef);
			}
		}

		/// <summary>
		/// Supplies the writer with scratch storage. String and buffer operations get a
		/// MemoryStream; other operations get a new file in tempPath. Setting freeOnExit to true
		/// tells the writer to release the stream itself.
		/// </summary>
		protected void HandleTemporaryStream(object sender, ref System.IO.Stream stream, ref bool freeOnExit)
		{
			if (useMemoryStreams)
			{
				stream = new MemoryStream();
			}
			else
			{
				// The name is tried as "temp.tar", then "temp1.tar", "temp2.tar" and so on, until
				// no existing file has it.
				string path = SBStrUtils.__Global.PathConcatenate(this.tempPath, "temp.tar");
				int counter = 0;
				while (File.Exists(path))
				{
					counter++;
					path = SBStrUtils.__Global.PathConcatenate(this.tempPath, "temp" + CommonUtils.IntToStr(counter) + ".tar");
				}
				// The path is recorded before the stream is created so that DeleteTempFiles can
				// still find it later.
				tempFiles.Add(path);
				stream = ComponentUtils.CreateFileStream(path);
			}
			freeOnExit = true;
		}


		/// <summary>
		/// Most of the accessors below read or write the matching writer property directly, so
		/// their values live in writer, not in this class.
		/// </summary>
		public bool GetArmor()
		{
			bool result = writer.Armor;
			return result;
		}

		public void SetArmor(bool value)
		{
			writer.Armor = value;
		}


		public bool GetCompress()
		{
			bool result = writer.Compress;
			return result;
		}

		public void SetCompress(bool value)
		{
			writer.Compress = value;
		}


		/// <summary>
		/// Algorithms are exchanged as names and converted to and from the writer's enum through
		/// PGPConverter.
		/// </summary>
		public string GetCompressionAlgorithm()
		{
			string result = (PGPConverter.CompressionAlgorithmToStr(writer.CompressionAlgorithm));
			return result;
		}

		public void SetCompressionAlgorithm(string value)
		{
			writer.CompressionAlgorithm = PGPConverter.StrToCompressionAlgorithm(value);
		}


		public int GetCompressionLevel()
		{
			int result = writer.CompressionLevel;
			return result;
		}

		public void SetCompressionLevel(int value)
		{
			writer.CompressionLevel = value;
		}


		public string GetArmorBoundary()
		{
			string result = writer.ArmorBoundary;
			return result;
		}

		public void SetArmorBoundary(string value)
		{
			writer.ArmorBoundary = value;
		}


		/// <summary>
		/// The armor headers are handled as the Text of the writer's string list, one header per
		/// line.
		/// </summary>
		public string GetArmorHeaders()
		{
			string result = writer.ArmorHeaders.Text;
			return result;
		}

		public void SetArmorHeaders(string value)
		{
			writer.ArmorHeaders.Text = value;
		}


		public string GetFilename()
		{
			string result = writer.Filename;
			return result;
		}

		public void SetFilename(string value)
		{
			writer.Filename = value;
		}


		/// <summary>
		/// Returns the alias, not the owned list. It is null after EncryptingKeys was set to null.
		/// </summary>
		public PGPKeyList GetEncryptingKeys()
		{
			PGPKeyList result = encryptingKeysRef;
			return result;
		}

		/// <summary>
		/// Setting the value the getter returned is a no-op. Any other list is passed through
		/// Assign into the owned list, which becomes the getter's result. Setting null clears the
		/// owned list.
		/// </summary>
		public void SetEncryptingKeys(PGPKeyList value)
		{
			if (value != encryptingKeysRef)
			{
				if (value != null)
				{
					encryptingKeys.Assign(value);
					encryptingKeysRef = encryptingKeys;
				}
				else
				{
					encryptingKeys.Clear();
					encryptingKeysRef = null;
				}
			}
		}


		public PGPKeyList GetSigningKeys()
		{
			PGPKeyList result = signingKeysRef;
			return result;
		}

		public void SetSigningKeys(PGPKeyList value)
		{
			if (value != signingKeysRef)
			{
				if (value != null)
				{
					signingKeys.Assign(value);
					signingKeysRef = signingKeys;
				}
				else
				{
					signingKeys.Clear();
					signingKeysRef = null;
				}
			}
		}


		public string GetHashAlgorithm()
		{
			string result = (PGPConverter.HashAlgorithmToStr(writer.HashAlgorithm));
			return result;
		}

		public void SetHashAlgorithm(string value)
		{
			writer.HashAlgorithm = PGPConverter.StrToHashAlgorithm(value);
		}


		/// <summary>
		/// Only the first entry of writer.Passphrases is exposed. If the list is empty, the result
		/// is "", which PrepareWriter reads as "no passphrase".
		/// </summary>
		public string GetPassphrase()
		{
			string result;
			if (writer.Passphrases.Count > 0)
			{
				result = writer.Passphrases[0];
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Replaces the first passphrase if one exists; otherwise it adds one, so repeated sets
		/// never grow the list beyond one entry.
		/// </summary>
		public void SetPassphrase(string value)
		{
			if (writer.Passphrases.Count > 0)
			{
				writer.Passphrases[0] = value;
			}
			else
			{
				writer.Passphrases.Add(value);
			}
		}


		/// <summary>
		/// The protection level is exchanged as an int, mapped through PGPConverter.
		/// </summary>
		public int GetProtection()
		{
			int result = PGPConverter.ProtectionToInt(writer.Protection);
			return result;
		}

		public void SetProtection([EnumName("PGPProtectionType")] int value)
		{
			writer.Protection = PGPConverter.IntToProtection(value);
		}


		public string GetEncryptionAlgorithm()
		{
			string result = (PGPConverter.SymmetricAlgorithmToStr(writer.SymmetricKeyAlgorithm));
			return result;
		}

		public void SetEncryptionAlgorithm(string value)
		{
			writer.SymmetricKeyAlgorithm = PGPConverter.StrToSymmetricAlgorithm(value);
		}


		public bool GetInputIsText()
		{
			bool result = writer.InputIsText;
			return result;
		}

		public void SetInputIsText(bool value)
		{
			writer.InputIsText = value;
		}


		/// <summary>
		/// The timestamp is exchanged as a string, converted with CommonUtils date helpers.
		/// </summary>
		public string GetTimestamp()
		{
			string result = (CommonUtils.DateToStr(writer.Timestamp));
			return result;
		}

		public void SetTimestamp(string value)
		{
			writer.Timestamp = CommonUtils.StrToDate(value);
		}


		/// <summary>
		/// The profile is only stored in the field and returned.
		/// </summary>
		public string GetProfile()
		{
			string result = profile;
			return result;
		}

		public void SetProfile(string value)
		{
			profile = value;
		}


		public int GetSignBufferingMethod()
		{
			int result = PGPConverter.SignBufferingMethodToInt(writer.SignBufferingMethod);
			return result;
		}

		public void SetSignBufferingMethod(int value)
		{
			writer.SignBufferingMethod = PGPConverter.IntToSignBufferingMethod(value);
		}


		public bool GetUseOldPackets()
		{
			bool result = writer.UseOldPackets;
			return result;
		}

		public void SetUseOldPackets(bool value)
		{
			writer.UseOldPackets = value;
		}


		public bool GetUseNewFeatures()
		{
			bool result = writer.UseNewFeatures;
			return result;
		}

		public void SetUseNewFeatures(bool value)
		{
			writer.UseNewFeatures = value;
		}


		public bool GetTextCompatibilityMode()
		{
			bool result = writer.TextCompatibilityMode;
			return result;
		}

		public void SetTextCompatibilityMode(bool value)
		{
			writer.TextCompatibilityMode = value;
		}


		public bool GetUndefInputLength()
		{
			bool result = writer.UndefInputLength;
			return result;
		}

		public void SetUndefInputLength(bool value)
		{
			writer.UndefInputLength = value;
		}


		public bool GetPreserveFilePaths()
		{
			bool result = writer.PreserveFilePaths;
			return result;
		}

		public void SetPreserveFilePaths(bool value)
		{
			writer.PreserveFilePaths = value;
		}


		public string GetTempPath()
		{
			string result = tempPath;
			return result;
		}

		public void SetTempPath(string value)
		{
			tempPath = value;
		}


		/// <summary>
		/// Read by HandleKeyPassphrase each time a new key is seen.
		/// </summary>
		public int GetPasswordAttempts()
		{
			int result = passwordAttempts;
			return result;
		}

		public void SetPasswordAttempts(int value)
		{
			passwordAttempts = value;
		}


		/// <summary>
		/// Created in the constructor and freed in Release; there is no setter.
		/// </summary>
		public ExternalCrypto GetExternalCrypto()
		{
			ExternalCrypto result = externalCrypto;
			return result;
		}



		/// <summary>
		/// Serves the config-property names handled by this class, compared without regard to case,
		/// and turns each value into text with ClassInfo. Any other name goes to the base class.
		/// </summary>
		protected override string GetConfigValue(string name)
		{
			string result;
			if (SBStrUtils.__Global.StringEquals(name, "SignBufferingMethod", true))
			{
				result = PGPWriterCore.ClassInfo.Instance.ValueToStr(this.SignBufferingMethod);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "UseOldPackets", true))
				{
					result = PGPWriterCore.ClassInfo.Instance.ValueToStr(this.UseOldPackets);
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "UseNewFeatures", true))
					{
						result = PGPWriterCore.ClassInfo.Instance.ValueToStr(this.UseNewFeatures);
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "TextCompatibilityMode", true))
						{
							result = PGPWriterCore.ClassInfo.Instance.ValueToStr(this.TextCompatibilityMode);
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "UndefInputLength", true))
							{
								result = PGPWriterCore.ClassInfo.Instance.ValueToStr(this.UndefInputLength);
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(name, "PreserveFilePaths", true))
								{
									result = PGPWriterCore.ClassInfo.Instance.ValueToStr(this.PreserveFilePaths);
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
									{
										result = PGPWriterCore.ClassInfo.Instance.ValueToStr(this.TempPath);
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(name, "PasswordAttempts", true))
										{
											result = PGPWriterCore.ClassInfo.Instance.ValueToStr(this.PasswordAttempts);
										}
										else
										{
											// Names not handled here fall through to the base
											// component.
											result = base.GetConfigValue(name);
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The counterpart of GetConfigValue. It parses text for the same names through ClassInfo
		/// and assigns the result through the protected properties.
		/// </summary>
		protected override void SetConfigValue(string name, string value)
		{
			PGPWriterCore self = this;
			if (SBStrUtils.__Global.StringEquals(name, "SignBufferingMethod", true))
			{
				// The current value is passed along with the text to StrToValue, which also
				// selects the overload for that value's type.
				self.SignBufferingMethod = PGPWriterCore.ClassInfo.Instance.StrToValue(value, self.SignBufferingMethod);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "UseOldPackets", true))
				{
					self.UseOldPackets = PGPWriterCore.ClassInfo.Instance.StrToValue(value, self.UseOldPackets);
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "UseNewFeatures", true))
					{
						self.UseNewFeatures = PGPWriterCore.ClassInfo.Instance.StrToValue(value, self.UseNewFeatures);
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "TextCompatibilityMode", true))
						{
							self.TextCompatibilityMode = PGPWriterCore.ClassInfo.Instance.StrToValue(value, self.TextCompatibilityMode);
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "UndefInputLength", true))
							{
								self.UndefInputLength = PGPWriterCore.ClassInfo.Instance.StrToValue(value, self.UndefInputLength);
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(name, "PreserveFilePaths", true))
								{
									self.PreserveFilePaths = PGPWriterCore.ClassInfo.Instance.StrToValue(value, self.PreserveFilePaths);
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
									{
										// TempPath is a string, so its text goes through
										// ParseString instead of StrToValue.
										self.TempPath = PGPWriterCore.ClassInfo.Instance.ParseString(value);
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(name, "PasswordAttempts", true))
										{
											self.PasswordAttempts = PGPWriterCore.ClassInfo.Instance.StrToValue(value, self.PasswordAttempts);
										}
										else
										{
											// Unknown names go to the base implementation.
											base.SetConfigValue(name, value);
										}
									}
								}
							}
						}
					}
				}
			}
		}




		/// <summary>
		/// The protected properties marked ConfigProperty below expose writer settings by name
		/// through GetConfigValue and SetConfigValue. Each one just calls the matching Get or Set
		/// method.
		/// </summary>
		[EnumName("PGPSignBufferingMethod")]
		[ConfigProperty]
		protected int SignBufferingMethod
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetSignBufferingMethod();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetSignBufferingMethod(value);
			}
		}


		[ConfigProperty]
		protected bool UseOldPackets
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetUseOldPackets();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetUseOldPackets(value);
			}
		}


		[ConfigProperty]
		protected bool UseNewFeatures
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetUseNewFeatures();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetUseNewFeatures(value);
			}
		}


		[ConfigProperty]
		protected bool TextCompatibilityMode
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetTextCompatibilityMode();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetTextCompatibilityMode(value);
			}
		}


		[ConfigProperty]
		protected bool UndefInputLength
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetUndefInputLength();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetUndefInputLength(value);
			}
		}


		[ConfigProperty]
		protected bool PreserveFilePaths
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetPreserveFilePaths();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetPreserveFilePaths(value);
			}
		}


		[ConfigProperty]
		protected string TempPath
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetTempPath();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetTempPath(value);
			}
		}


		[ConfigProperty]
		protected int PasswordAttempts
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetPasswordAttempts();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetPasswordAttempts(value);
			}
		}


		/// <summary>
		/// Creates and connects the owned objects. Both keyrings are attached to the writer here
		/// once, and the three writer events are routed to this class's handlers.
		/// </summary>
		public PGPWriterCore(object owner, object context) : base(owner, context)
		{
			if (owner is PGPWriter)
			{
				ownerComponent = (PGPWriter)owner;
			}
			encryptingKeys = new PGPKeyList();
			signingKeys = new PGPKeyList();
			encryptingKeysRef = encryptingKeys;
			signingKeysRef = signingKeys;
			// Null is passed as each owner, so this class frees these objects itself in Release.
			encryptingKeyring = new SBPGPKeys.TElPGPKeyring(null);
			signingKeyring = new SBPGPKeys.TElPGPKeyring(null);
			externalCrypto = new ExternalCrypto();
			writer = new SBPGP.TElPGPWriter(null);
			// These assignments link the writer to the keyrings that PrepareWriter fills later.
			writer.EncryptingKeys = encryptingKeyring;
			writer.SigningKeys = signingKeyring;
			writer.OnKeyPassphrase += HandleKeyPassphrase;
			writer.OnProgress += HandleProgress;
			writer.OnTemporaryStream += HandleTemporaryStream;
			tempPath = "";
			profile = "";
			// The default allows three passphrase tries for each key.
			passwordAttempts = 3;
			tempFiles = new SBStringList.TElStringList();
		}

		/// <summary>
		/// Frees each owned object, writes the result back into its field, and then releases the
		/// base. The Ref aliases are not freed separately, because they point at the owned lists or
		/// are null.
		/// </summary>
		public override void Release()
		{
			object obj = tempFiles;
			CommonUtils.Free(ref obj);
			tempFiles = (SBStringList.TElStringList)obj;
			obj = writer;
			CommonUtils.Free(ref obj);
			writer = (SBPGP.TElPGPWriter)obj;
			obj = encryptingKeys;
			CommonUtils.Free(ref obj);
			encryptingKeys = (PGPKeyList)obj;
			obj = signingKeys;
			CommonUtils.Free(ref obj);
			signingKeys = (PGPKeyList)obj;
			obj = encryptingKeyring;
			CommonUtils.Free(ref obj);
			encryptingKeyring = (SBPGPKeys.TElPGPKeyring)obj;
			obj = signingKeyring;
			CommonUtils.Free(ref obj);
			signingKeyring = (SBPGPKeys.TElPGPKeyring)obj;
			obj = externalCrypto;
			CommonUtils.Free(ref obj);
			externalCrypto = (ExternalCrypto)obj;
			base.Release();
		}


		/// <summary>
		/// Registers the ClassInfo singleton; Unregister removes that same instance.
		/// </summary>
		public static void Register()
		{
			ComponentRegistry.Register(PGPWriterCore.ClassInfo.Instance);
		}

		public static void Unregister()
		{
			ComponentRegistry.Unregister(PGPWriterCore.ClassInfo.Instance);
		}


		/// <summary>
		/// Encrypts one file into another. The arguments are checked before the try block, so those
		/// errors do not pass through HandleError. Any failure in preparation or encryption goes to
		/// HandleError, and temp files are deleted either way.
		/// </summary>
		[MethodName("EncryptFile")]
		public void EncryptFile(string sourceFile, string destinationFile)
		{
			PGPWriterCore self = this;
			// An empty source or destination name raises the same argument error code.
			if (CommonUtils.IsEmpty(sourceFile))
			{
				CommonUtils.RaiseError(1048577, "The source filename is empty");
			}
			if (CommonUtils.IsEmpty(destinationFile))
			{
				CommonUtils.RaiseError(1048577, "The destination filename is not set");
			}
			if (!File.Exists(sourceFile))
			{
				CommonUtils.RaiseError(27262977, "The source file does not exist");
			}
			try
			{
				// File operations keep scratch data in temp files rather than in memory.
				useMemoryStreams = false;
				// Must run before the writer call so that the keyrings and EncryptionType match
				// the current settings.
				self.PrepareWriter();
				writer.EncryptFile(sourceFile, destinationFile);
			}
			catch (Exception ex)
			{
				ComponentUtils.HandleError(ex, "Failed to encrypt the file");
			}
			finally
			{
				// Runs even when encryption fails, so no temp file from this call is left behind.
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// The same steps as EncryptFile, with detached passed through to the writer's SignFile.
		/// </summary>
		[MethodName("SignFile")]
		public void SignFile(string sourceFile, string destinationFile, bool detached)
		{
			PGPWriterCore self = this;
			if (CommonUtils.IsEmpty(sourceFile))
			{
				CommonUtils.RaiseError(1048577, "The source filename is empty");
			}
			if (CommonUtils.IsEmpty(destinationFile))
			{
				CommonUtils.RaiseError(1048577, "The destination filename is not set");
			}
			if (!File.Exists(sourceFile))
			{
				CommonUtils.RaiseError(27262977, "The source file does not exist");
			}
			try
			{
				useMemoryStreams = false;
				self.PrepareWriter();
				writer.SignFile(sourceFile, destinationFile, detached);
			}
			catch (Exception ex)
			{
				ComponentUtils.HandleError(ex, "Failed to sign the file");
			}
			finally
			{
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// The same steps as EncryptFile, using both the encrypting and the signing keyrings.
		/// </summary>
		[MethodName("EncryptAndSignFile")]
		public void EncryptAndSignFile(string sourceFile, string destinationFile)
		{
			PGPWriterCore self = this;
			if (CommonUtils.IsEmpty(sourceFile))
			{
				CommonUtils.RaiseError(1048577, "The source filename is empty");
			}
			if (CommonUtils.IsEmpty(destinationFile))
			{
				CommonUtils.RaiseError(1048577, "The destination filename is not set");
			}
			if (!File.Exists(sourceFile))
			{
				CommonUtils.RaiseError(27262977, "The source file does not exist");
			}
			try
			{
				useMemoryStreams = false;
				self.PrepareWriter();
				writer.EncryptAndSignFile(sourceFile, destinationFile);
			}
			catch (Exception ex)
			{
				ComponentUtils.HandleError(ex, "Failed to encrypt and sign the file");
			}
			finally
			{
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// The same steps as EncryptFile, producing a clear-text signature.
		/// </summary>
		[MethodName("ClearTextSignFile")]
		public void ClearTextSignFile(string sourceFile, string destinationFile)
		{
			PGPWriterCore self = this;
			if (CommonUtils.IsEmpty(sourceFile))
			{
				CommonUtils.RaiseError(1048577, "The source filename is empty");
			}
			if (CommonUtils.IsEmpty(destinationFile))
			{
				CommonUtils.RaiseError(1048577, "The destination filename is not set");
			}
			if (!File.Exists(sourceFile))
			{
				CommonUtils.RaiseError(27262977, "The source file does not exist");
			}
			try
			{
				useMemoryStreams = false;
				self.PrepareWriter();
				writer.ClearTextSignFile(sourceFile, destinationFile);
			}
			catch (Exception ex)
			{
				ComponentUtils.HandleError(ex, "Failed to sign the file");
			}
			finally
			{
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// Encrypts from input to output. Only null streams are rejected; temp storage is
		/// file-based, as for file operations.
		/// </summary>
		[MethodName("EncryptStream")]
		public void EncryptStream(System.IO.Stream input, System.IO.Stream output)
		{
			PGPWriterCore self = this;
			if (input == null)
			{
				CommonUtils.RaiseError(1048577, "No input stream provided");
			}
			if (output == null)
			{
				CommonUtils.RaiseError(1048577, "No output stream provided");
			}
			try
			{
				useMemoryStreams = false;
				self.PrepareWriter();
				// The third argument is always 0L in every stream, string and buffer call in this
				// class.
				writer.Encrypt(input, output, 0L);
			}
			catch (Exception ex)
			{
				ComponentUtils.HandleError(ex, "Failed to encrypt the file");
			}
			finally
			{
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// The stream form of SignFile, with detached passed through.
		/// </summary>
		[MethodName("SignStream")]
		public void SignStream(System.IO.Stream input, System.IO.Stream output, bool detached)
		{
			PGPWriterCore self = this;
			if (input == null)
			{
				CommonUtils.RaiseError(1048577, "No input stream provided");
			}
			if (output == null)
			{
				CommonUtils.RaiseError(1048577, "No output stream provided");
			}
			try
			{
				useMemoryStreams = false;
				self.PrepareWriter();
				writer.Sign(input, output, detached, 0L);
			}
			catch (Exception ex)
			{
				ComponentUtils.HandleError(ex, "Failed to sign the file");
			}
			finally
			{
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// The stream form of EncryptAndSignFile.
		/// </summary>
		[MethodName("EncryptAndSignStream")]
		public void EncryptAndSignStream(System.IO.Stream input, System.IO.Stream output)
		{
			PGPWriterCore self = this;
			if (input == null)
			{
				CommonUtils.RaiseError(1048577, "No input stream provided");
			}
			if (output == null)
			{
				CommonUtils.RaiseError(1048577, "No output stream provided");
			}
			try
			{
				useMemoryStreams = false;
				self.PrepareWriter();
				writer.EncryptAndSign(input, output, 0L);
			}
			catch (Exception ex)
			{
				ComponentUtils.HandleError(ex, "Failed to encrypt and sign the file");
			}
			finally
			{
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// The stream form of ClearTextSignFile.
		/// </summary>
		[MethodName("ClearTextSignStream")]
		public void ClearTextSignStream(System.IO.Stream input, System.IO.Stream output)
		{
			PGPWriterCore self = this;
			if (input == null)
			{
				CommonUtils.RaiseError(1048577, "No input stream provided");
			}
			if (output == null)
			{
				CommonUtils.RaiseError(1048577, "No output stream provided");
			}
			try
			{
				useMemoryStreams = false;
				self.PrepareWriter();
				writer.ClearTextSign(input, output, 0L);
			}
			catch (Exception ex)
			{
				ComponentUtils.HandleError(ex, "Failed to sign the file");
			}
			finally
			{
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// Collects every file under sourceFolder with CollectFolderFiles and encrypts them into
		/// destinationFile. There is no separate existence check, because CollectFolderFiles raises
		/// its own error for a missing folder.
		/// </summary>
		[MethodName("EncryptFolder")]
		public void EncryptFolder(string sourceFolder, string destinationFile)
		{
			PGPWriterCore self = this;
			if (CommonUtils.IsEmpty(sourceFolder))
			{
				CommonUtils.RaiseError(1048577, "The source folder name is empty");
			}
			if (CommonUtils.IsEmpty(destinationFile))
			{
				CommonUtils.RaiseError(1048577, "The destination filename is not set");
			}
			// The file list belongs to this method and is freed in the outer finally block.
			SBStringList.TElStringList files = new SBStringList.TElStringList();
			try
			{
				// Collection runs outside the inner try, so its errors skip HandleError and reach
				// the caller after the finally block.
				self.CollectFolderFiles(sourceFolder, files);

				try
				{
					useMemoryStreams = false;
					self.PrepareWriter();
					// The two null arguments are passed unchanged to the writer's EncryptFiles.
					writer.EncryptFiles(files, null, destinationFile, null);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to encrypt the folder");
				}
			}
			finally
			{
				// Frees the list and deletes temp files whether collection or encryption failed or
				// not.
				object obj = files;
				CommonUtils.Free(ref obj);
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// Follows the same steps as EncryptFolder, calling the writer's SignFiles.
		/// </summary>
		[MethodName("SignFolder")]
		public void SignFolder(string sourceFolder, string destinationFile)
		{
			PGPWriterCore self = this;
			if (CommonUtils.IsEmpty(sourceFolder))
			{
				CommonUtils.RaiseError(1048577, "The source folder name is empty");
			}
			if (CommonUtils.IsEmpty(destinationFile))
			{
				CommonUtils.RaiseError(1048577, "The destination filename is not set");
			}
			SBStringList.TElStringList files = new SBStringList.TElStringList();
			try
			{
				self.CollectFolderFiles(sourceFolder, files);

				try
				{
					useMemoryStreams = false;
					self.PrepareWriter();
					writer.SignFiles(files, null, destinationFile, null);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to sign the folder");
				}
			}
			finally
			{
				object obj = files;
				CommonUtils.Free(ref obj);
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// Follows the same steps as EncryptFolder, calling the writer's EncryptAndSignFiles.
		/// </summary>
		[MethodName("EncryptAndSignFolder")]
		public void EncryptAndSignFolder(string sourceFolder, string destinationFile)
		{
			PGPWriterCore self = this;
			if (CommonUtils.IsEmpty(sourceFolder))
			{
				CommonUtils.RaiseError(1048577, "The source folder name is empty");
			}
			if (CommonUtils.IsEmpty(destinationFile))
			{
				CommonUtils.RaiseError(1048577, "The destination filename is not set");
			}
			SBStringList.TElStringList files = new SBStringList.TElStringList();
			try
			{
				self.CollectFolderFiles(sourceFolder, files);

				try
				{
					useMemoryStreams = false;
					self.PrepareWriter();
					writer.EncryptAndSignFiles(files, null, destinationFile, null);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to encrypt and sign the file");
				}
			}
			finally
			{
				object obj = files;
				CommonUtils.Free(ref obj);
				self.DeleteTempFiles();
			}
		}


		/// <summary>
		/// Encrypts text as UTF-8 bytes through two memory streams and returns the output as a
		/// string. Armored output is decoded as UTF-8; binary output is mapped through
		/// CommonUtils.BytesToStr over its full length.
		/// </summary>
		[MethodName("EncryptString")]
		public string EncryptString(string text)
		{
			PGPWriterCore self = this;
			MemoryStream input = new MemoryStream();
			MemoryStream output = new MemoryStream();
			try
			{
				// The text is always encoded as UTF-8 before encryption.
				byte[] data = (SBStrUtils.__Global.StrToUTF8(text));
				SBStreams.__Global.StreamWrite(input, data);
				// Rewinds the input after writing, so the writer reads from the first byte instead
				// of the end.
				SBStreams.__Global.SetStreamPosition(input, 0L);
				try
				{
					// String and buffer operations set this flag to true, so HandleTemporaryStream
					// gives them memory streams and they create no temp files to delete.
					useMemoryStreams = true;
					self.PrepareWriter();
					writer.Encrypt(input, output, 0L);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to encrypt data");
				}
				// The output is read only after the writer call and the error handling have
				// finished.
				byte[] result = (SBStreams.__Global.StreamReadAll(output));
				// Armored output is ASCII text, so UTF-8 decoding keeps it intact; binary output
				// is not valid text and goes through BytesToStr instead.
				if (writer.Armor)
				{
					return SBStrUtils.__Global.UTF8ToStr(result);
				}
				else
				{
					// A null result is treated as zero bytes.
					int count = (result != null) ? result.Length : 0;
					return CommonUtils.BytesToStr(result, 0, count);
				}
			}
			finally
			{
				// Both memory streams are freed on every path, including after an early return.
				object obj = input;
				CommonUtils.Free(ref obj);
				obj = output;
				CommonUtils.Free(ref obj);
			}
		}


		/// <summary>
		/// The string form of Sign. It follows the same steps as EncryptString, with detached
		/// passed through.
		/// </summary>
		[MethodName("SignString")]
		public string SignString(string text, bool detached)
		{
			PGPWriterCore self = this;
			MemoryStream input = new MemoryStream();
			MemoryStream output = new MemoryStream();
			try
			{
				byte[] data = (SBStrUtils.__Global.StrToUTF8(text));
				SBStreams.__Global.StreamWrite(input, data);
				SBStreams.__Global.SetStreamPosition(input, 0L);
				try
				{
					useMemoryStreams = true;
					self.PrepareWriter();
					writer.Sign(input, output, detached, 0L);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to sign data");
				}
				byte[] result = (SBStreams.__Global.StreamReadAll(output));
				if (writer.Armor)
				{
					return SBStrUtils.__Global.UTF8ToStr(result);
				}
				else
				{
					int count = (result != null) ? result.Length : 0;
					return CommonUtils.BytesToStr(result, 0, count);
				}
			}
			finally
			{
				object obj = input;
				CommonUtils.Free(ref obj);
				obj = output;
				CommonUtils.Free(ref obj);
			}
		}


		/// <summary>
		/// The string form of EncryptAndSign, following the same steps as EncryptString.
		/// </summary>
		[MethodName("EncryptAndSignString")]
		public string EncryptAndSignString(string text)
		{
			PGPWriterCore self = this;
			MemoryStream input = new MemoryStream();
			MemoryStream output = new MemoryStream();
			try
			{
				byte[] data = (SBStrUtils.__Global.StrToUTF8(text));
				SBStreams.__Global.StreamWrite(input, data);
				SBStreams.__Global.SetStreamPosition(input, 0L);
				try
				{
					useMemoryStreams = true;
					self.PrepareWriter();
					writer.EncryptAndSign(input, output, 0L);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to encrypt and sign data");
				}
				byte[] result = (SBStreams.__Global.StreamReadAll(output));
				if (writer.Armor)
				{
					return SBStrUtils.__Global.UTF8ToStr(result);
				}
				else
				{
					int count = (result != null) ? result.Length : 0;
					return CommonUtils.BytesToStr(result, 0, count);
				}
			}
			finally
			{
				object obj = input;
				CommonUtils.Free(ref obj);
				obj = output;
				CommonUtils.Free(ref obj);
			}
		}


		/// <summary>
		/// The string form of ClearTextSign, following the same steps as EncryptString.
		/// </summary>
		[MethodName("ClearTextSignString")]
		public string ClearTextSignString(string text)
		{
			PGPWriterCore self = this;
			MemoryStream input = new MemoryStream();
			MemoryStream output = new MemoryStream();
			try
			{
				byte[] data = (SBStrUtils.__Global.StrToUTF8(text));
				SBStreams.__Global.StreamWrite(input, data);
				SBStreams.__Global.SetStreamPosition(input, 0L);
				try
				{
					useMemoryStreams = true;
					self.PrepareWriter();
					writer.ClearTextSign(input, output, 0L);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to sign data");
				}
				byte[] result = (SBStreams.__Global.StreamReadAll(output));
				if (writer.Armor)
				{
					return SBStrUtils.__Global.UTF8ToStr(result);
				}
				else
				{
					int count = (result != null) ? result.Length : 0;
					return CommonUtils.BytesToStr(result, 0, count);
				}
			}
			finally
			{
				object obj = input;
				CommonUtils.Free(ref obj);
				obj = output;
				CommonUtils.Free(ref obj);
			}
		}


		/// <summary>
		/// Encrypts count bytes of buffer starting at offset, and returns the writer's whole output
		/// as a new array.
		/// </summary>
		[MethodName("Encrypt")]
		public byte[] Encrypt(byte[] buffer, int offset, int count)
		{
			PGPWriterCore self = this;
			MemoryStream input = new MemoryStream();
			MemoryStream output = new MemoryStream();
			try
			{
				// Only the given slice is copied into the input stream. For example, offset 4 and
				// count 10 encrypt buffer[4] through buffer[13].
				SBStreams.__Global.StreamWrite(input, buffer, offset, count);
				SBStreams.__Global.SetStreamPosition(input, 0L);
				try
				{
					useMemoryStreams = true;
					self.PrepareWriter();
					writer.Encrypt(input, output, 0L);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to encrypt data");
				}
				// The result is read from the output stream before the finally block frees it.
				return (SBStreams.__Global.StreamReadAll(output));
			}
			finally
			{
				object obj = input;
				CommonUtils.Free(ref obj);
				obj = output;
				CommonUtils.Free(ref obj);
			}
		}


		/// <summary>
		/// Follows the same steps as Encrypt, passing detached to the writer's Sign.
		/// </summary>
		[MethodName("Sign")]
		public byte[] Sign(byte[] buffer, int offset, int count, bool detached)
		{
			PGPWriterCore self = this;
			MemoryStream input = new MemoryStream();
			MemoryStream output = new MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(input, buffer, offset, count);
				SBStreams.__Global.SetStreamPosition(input, 0L);
				try
				{
					useMemoryStreams = true;
					self.PrepareWriter();
					writer.Sign(input, output, detached, 0L);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to sign data");
				}
				return (SBStreams.__Global.StreamReadAll(output));
			}
			finally
			{
				object obj = input;
				CommonUtils.Free(ref obj);
				obj = output;
				CommonUtils.Free(ref obj);
			}
		}


		/// <summary>
		/// Follows the same steps as Encrypt, calling the writer's EncryptAndSign.
		/// </summary>
		[MethodName("EncryptAndSign")]
		public byte[] EncryptAndSign(byte[] buffer, int offset, int count)
		{
			PGPWriterCore self = this;
			MemoryStream input = new MemoryStream();
			MemoryStream output = new MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(input, buffer, offset, count);
				SBStreams.__Global.SetStreamPosition(input, 0L);
				try
				{
					useMemoryStreams = true;
					self.PrepareWriter();
					writer.EncryptAndSign(input, output, 0L);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to encrypt and sign data");
				}
				return (SBStreams.__Global.StreamReadAll(output));
			}
			finally
			{
				object obj = input;
				CommonUtils.Free(ref obj);
				obj = output;
				CommonUtils.Free(ref obj);
			}
		}


		/// <summary>
		/// Follows the same steps as Encrypt, calling the writer's ClearTextSign.
		/// </summary>
		[MethodName("ClearTextSign")]
		public byte[] ClearTextSign(byte[] buffer, int offset, int count)
		{
			PGPWriterCore self = this;
			MemoryStream input = new MemoryStream();
			MemoryStream output = new MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(input, buffer, offset, count);
				SBStreams.__Global.SetStreamPosition(input, 0L);
				try
				{
					useMemoryStreams = true;
					self.PrepareWriter();
					writer.ClearTextSign(input, output, 0L);
				}
				catch (Exception ex)
				{
					ComponentUtils.HandleError(ex, "Failed to sign data");
				}
				return (SBStreams.__Global.StreamReadAll(output));
			}
			finally
			{
				object obj = input;
				CommonUtils.Free(ref obj);
				obj = output;
				CommonUtils.Free(ref obj);
			}
		}




		/// <summary>
		/// The public properties below delegate to the matching Get and Set methods, so any rule
		/// described at a Get or Set method applies here too.
		/// </summary>
		public bool Armor
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetArmor();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetArmor(value);
			}
		}


		public bool Compress
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetCompress();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetCompress(value);
			}
		}


		public string CompressionAlgorithm
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetCompressionAlgorithm();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetCompressionAlgorithm(value);
			}
		}


		public int CompressionLevel
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetCompressionLevel();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetCompressionLevel(value);
			}
		}


		public string ArmorBoundary
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetArmorBoundary();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetArmorBoundary(value);
			}
		}


		public string ArmorHeaders
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetArmorHeaders();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetArmorHeaders(value);
			}
		}


		public string Filename
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetFilename();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetFilename(value);
			}
		}


		/// <summary>
		/// Reads return the Ref alias; writes copy the list in or clear it (see SetEncryptingKeys).
		/// SigningKeys below works the same way.
		/// </summary>
		public PGPKeyList EncryptingKeys
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetEncryptingKeys();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetEncryptingKeys(value);
			}
		}


		public PGPKeyList SigningKeys
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetSigningKeys();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetSigningKeys(value);
			}
		}


		public string HashAlgorithm
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetHashAlgorithm();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetHashAlgorithm(value);
			}
		}


		/// <summary>
		/// Only the first entry of writer.Passphrases is read or written here, and PrepareWriter
		/// uses its emptiness to choose the encryption type.
		/// </summary>
		public string Passphrase
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetPassphrase();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetPassphrase(value);
			}
		}


		[EnumName("PGPProtectionType")]
		public int Protection
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetProtection();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetProtection(value);
			}
		}


		public string EncryptionAlgorithm
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetEncryptionAlgorithm();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetEncryptionAlgorithm(value);
			}
		}


		public bool InputIsText
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetInputIsText();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetInputIsText(value);
			}
		}


		public string Timestamp
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetTimestamp();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetTimestamp(value);
			}
		}


		/// <summary>
		/// Read-only; the instance is created in the constructor and lives until Release.
		/// </summary>
		public ExternalCrypto ExternalCrypto
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetExternalCrypto();
			}
		}


		public string Profile
		{
			get
			{
				PGPWriterCore self = this;
				return self.GetProfile();
			}
			set
			{
				PGPWriterCore self = this;
				self.SetProfile(value);
			}
		}



		/// <summary>
		/// Handlers are combined into and removed from the protected delegate field with
		/// Delegate.Combine and Delegate.Remove.
		/// </summary>
		[EventName("KeyPassphraseNeeded")]
		public event KeyPassphraseNeededEventHandler OnKeyPassphraseNeeded
		{
			add
			{
				onKeyPassphraseNeeded = (KeyPassphraseNeededEventHandler)Delegate.Combine(onKeyPassphraseNeeded, value);
			}
			remove
			{
				onKeyPassphraseNeeded = (KeyPassphraseNeededEventHandler)Delegate.Remove(onKeyPassphraseNeeded, value);
			}
		}

		[EventName("Progress")]
		public event ProgressEventHandler OnProgress
		{
			add
			{
				onProgress = (ProgressEventHandler)Delegate.Combine(onProgress, value);
			}
			remove
			{
				onProgress = (ProgressEventHandler)Delegate.Remove(onProgress, value);
			}
		}



		/// <summary>
		/// Returns the same ClassInfo singleton that Register uses.
		/// </summary>
		public override ComponentRegistry.ClassEntry GetComponentClass()
		{
			return PGPWriterCore.ClassInfo.Instance;
		}

		/// <summary>
		/// Called by ClassInfo.Register and ClassInfo.Unregister with the entry to add or remove.
		/// </summary>
		public static void RegisterClass(ComponentRegistry.ClassEntry entry)
		{
			ComponentRegistry.Register(entry);
		}

		public static void UnregisterClass(ComponentRegistry.ClassEntry entry)
		{
			ComponentRegistry.Unregister(entry);
		}

		/// <summary>
		/// Enables key if its formatted ID is still selected and disables it otherwise. A match
		/// also removes the ID and marks that at least one encryption key was enabled.
		/// </summary>
		private static void MarkPublicKey(ref PGPWriterCore.KeySelection selection, SBPGPKeys.TElPGPCustomPublicKey key)
		{
			string keyID = SBPGPUtils.__Global.KeyID2Str(key.KeyID(), true);
			// The same KeyID2Str formatting is used here as in HandleKeyPassphrase.
			int index = selection.KeyIDs.IndexOf(keyID);
			if (index >= 0)
			{
				key.Enabled = true;
				// Removing the ID means a later key with the same ID is disabled, so each selected
				// ID enables at most one key.
				selection.KeyIDs.RemoveAt(index);
				selection.HasEncryptionKeys = true;
			}
			else
			{
				key.Enabled = false;
			}
		}

		/// <summary>
		/// The secret-key counterpart of MarkPublicKey. It enables or disables the key and removes
		/// a matched ID, but leaves HasEncryptionKeys unchanged.
		/// </summary>
		private static void MarkSecretKey(ref PGPWriterCore.KeySelection selection, SBPGPKeys.TElPGPCustomSecretKey key)
		{
			string keyID = SBPGPUtils.__Global.KeyID2Str(key.KeyID(), true);
			int index = selection.KeyIDs.IndexOf(keyID);
			if (index >= 0)
			{
				key.Enabled = true;
				selection.KeyIDs.RemoveAt(index);
			}
			else
			{
				key.Enabled = false;
			}
		}



		/// <summary>
		/// The registry descriptor for this component: a singleton with a protected constructor
		/// that reports the type, creates instances and registers itself.
		/// </summary>
		public class ClassInfo : ComponentBase.ComponentClass
		{
			/// <summary>
			/// The one instance used by Register, Unregister, GetComponentClass and the config
			/// value conversions.
			/// </summary>
			public static readonly ClassInfo Instance = new ClassInfo();
			protected ClassInfo() { }

			public override System.Type GetComponentType()
			{
				return typeof(PGPWriterCore);
			}

			/// <summary>
			/// The factory the registry uses; owner decides whether the new instance gets an
			/// ownerComponent.
			/// </summary>
			public override object CreateInstance(object owner, object context)
			{
				return new PGPWriterCore(owner, context);
			}

			public override void Register()
			{
				PGPWriterCore.RegisterClass(this);
			}

			public override void Unregister()
			{
				PGPWriterCore.UnregisterClass(this);
			}
		}
	}
}
