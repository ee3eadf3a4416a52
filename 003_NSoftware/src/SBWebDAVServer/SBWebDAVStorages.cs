#if !FILE_2
#define FILE_2
using System;
using SBUtils;
using SBStringList;
using System.IO;
using SBStrUtils;
using SBWebDAVCommon;
using SBCustomFSAdapter;
using SBDictionary;
using System.Text;
using System.Collections.Generic;
using TSBDisposableBase = SBBaseClasses.TSBDisposableBase;
using SBSharedResource;
using SBXMLCore;
using SBXMLUtils;
using SBBinaryReaderWriter;
using static SBUtils.__Global;

namespace SBWebDAVServer
{
	public class TElWebDAVResourceMetadata : TSBDisposableBase
	{
		protected TElDictionary FAttributes;

		public TElWebDAVResourceMetadata()
		{
			FAttributes = new TElDictionary();
		}
		public override void Destroy()
		{
			object TempObj = FAttributes;
			FreeAndNil(ref TempObj);
			FAttributes = TempObj as TElDictionary;
			base.Destroy();
		}

		public void Clear()
		{
			FAttributes.Clear();
		}

		public void Write(string AttrName, string AttrValue)
		{
			FAttributes.Remove(AttrName);
			FAttributes.Add(AttrName, new TElDAVStringValue(AttrValue));
		}

		public bool Read(string AttrName, ref string AttrValue)
		{
			object AttrObj = null;
			bool Result = FAttributes.TryGetValue(AttrName, ref AttrObj);
			if (Result)
				AttrValue = (AttrObj as TElDAVStringValue).Value;

			return Result;
		}
		
		public void Delete(string AttrName)
		{
			FAttributes.Remove(AttrName);
		}

		public void SaveToStream(Stream Strm)
		{
			TElStringList SL;
			
			SL = Save();
			try
			{
				SL.SaveToStream(Strm, Encoding.UTF8);
			}
			finally
			{
				object TempObj = SL;
				FreeAndNil(ref TempObj);
				SL = TempObj as TElStringList;
			}
		}

		public void LoadFromStream(Stream Strm)
		{
			TElStringList SL;

			SL = new TElStringList();
			try
			{
				SL.LoadFromStream(Strm, Encoding.UTF8);
				Load(SL);
			}
			finally
			{
				object TempObj = SL;
				FreeAndNil(ref TempObj);
				SL = TempObj as TElStringList;
			}
		}

		protected TElStringList Save()
		{
			TElStringList SL;
			int i;

			SL = new TElStringList();
			for (i = 0; i < FAttributes.Count; i++)
			{
				SL.Add(FAttributes.get_StringKeys(i) + "=" + (FAttributes[i] as TElDAVStringValue).Value);
			}

			return SL;
		}

		protected void Load(TElStringList SL)
		{
			int i;
			string[] Vals;

			FAttributes.Clear();

			for (i = 0; i < SL.Count; i++)
			{
				Vals = SL[i].Split(new char[] { '=' }, 2);
				if ((Vals == null) || ((Vals as Array).Length != 2))
					throw new EElWebDAVError("Wrong metadata file content");

				FAttributes.Add(Vals[0], new TElDAVStringValue(Vals[1]));
			}
		}

		protected int GetCount()
		{
			int Result;
			Result = FAttributes.Count;
			return Result;
		}

		public int Count
		{
			get { return GetCount(); }
		}
	}

	class TElDAVStringValue : TSBDisposableBase
	{
		public TElDAVStringValue(string Value)
		{
			FValue = Value;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
		}

		public string Value
		{
			get { return FValue; }
			set { FValue = value; }
		}

		private string FValue;
	}

	public abstract class TElWebDAVCustomResourceStorage : TSBDisposableBase
	{
		public abstract void Write(string FileName, string AttrName, string AttrValue);

		public abstract bool Read(string FileName, string AttrName, ref string AttrValue);

		public abstract void Delete(string FileName, string AttrName);

		public abstract void Drop(string FileName);

		public abstract void Flush();
	}

	public class TElWebDAVDiskResourceStorage : TElWebDAVCustomResourceStorage
	{
		protected internal TElCustomFileSystemAdapter FFSAdapter;
		protected internal TElCustomFileSystemAdapter FMetaFSAdapter;
		protected internal TElDictionary FFiles;
		protected internal SBSharedResource.TElSharedResource FLock;

		protected internal bool TryGetValue(string FileName, ref object Value)
		{
			bool Result;
			TElWebDAVResourceMetadata Metadata;
			string MetaFileName;
			Stream Strm = null;
			int Res;


			if (FFiles.TryGetValue(FileName, ref Value))
			{
				Result = true;
				return Result;
			}

			Result = false;
			MetaFileName = FileName;

			if (FFSAdapter.DirectoryExists(FileName))
			{
				if (SBStrUtils.__Global.StringEquals(MetaFileName, "/"))
				{
					MetaFileName = "/.metadata";
				}
				else
				{
					MetaFileName = MetaFileName + "/.metadata";
				}
			}


			Res = FMetaFSAdapter.GetFileStream(MetaFileName, 1u, TSBFileShareMode.ssmDenyWrite, ref Strm);
			try
			{
				if (Res == 0)
				{
					Metadata = new TElWebDAVResourceMetadata();
					try
					{
						Metadata.LoadFromStream(Strm);
						FFiles.Add(FileName, Metadata);
						Value = Metadata;
						Result = true;
					}
					catch
					{
						object TempObj = Metadata;
						FreeAndNil(ref TempObj);
						Metadata = TempObj as TElWebDAVResourceMetadata;
					}
				}
			}
			finally
			{
				object TempObj = Strm;
				FreeAndNil(ref TempObj);
				Strm = TempObj as Stream;
			}

			return Result;
		}

		protected internal void DeleteFromFiles(string FileName)
		{
			FFiles.Remove(FileName);					
	
			if (FMetaFSAdapter.DirectoryExists(FileName))
			{
				if (SBStrUtils.__Global.StringEquals(FileName, "/"))
				{
					FMetaFSAdapter.FileDelete("/.metadata");
				}
				else
				{
					FMetaFSAdapter.FileDelete(FileName + "/.metadata");
					FMetaFSAdapter.DirectoryRemove(FileName);
				}
			}
			else
			{
				FMetaFSAdapter.FileDelete(FileName);
			}
		}

		public TElWebDAVDiskResourceStorage(TElCustomFileSystemAdapter FSAdapter, TElCustomFileSystemAdapter MetaFSAdapter)
		{
			FFSAdapter = FSAdapter;
			FMetaFSAdapter = MetaFSAdapter;
			FFiles = new TElDictionary();
			FLock = new SBSharedResource.TElSharedResource();

		}

		public override void Destroy()
		{
			object TempObj = FFiles;
			FreeAndNil(ref TempObj);
			FFiles = TempObj as TElDictionary;

			TempObj = FLock;
			FreeAndNil(ref TempObj);
			FLock = TempObj as SBSharedResource.TElSharedResource;

			base.Destroy();
		}

		public override void Write(string FileName, string AttrName, string AttrValue)
		{
			TElWebDAVResourceMetadata Metadata;
			object MetadataObj = null;

			FLock.WaitToWrite();
			try
			{
				if (TryGetValue(FileName, ref MetadataObj))
				{
					Metadata = MetadataObj as TElWebDAVResourceMetadata;
				}
				else
				{
					Metadata = new TElWebDAVResourceMetadata();
					FFiles.Add(FileName, Metadata);	
				}
				
				Metadata.Write(AttrName, AttrValue);
			}
			finally
			{
				FLock.Done();
			}
		}

		public override bool Read(string FileName, string AttrName, ref string AttrValue)
		{
			object MetadataObj = null;

			FLock.WaitToWrite();
			try
			{
				Boolean Result;
				if (TryGetValue(FileName, ref MetadataObj))
					Result = (MetadataObj as TElWebDAVResourceMetadata).Read(AttrName, ref AttrValue);
				else
					Result = false;
				return Result;
			}
			finally
			{
				FLock.Done();
			}
		}

		public override void Delete(string FileName, string AttrName)
		{
			TElWebDAVResourceMetadata Metadata;
			object MetadataObj = null;

			FLock.WaitToWrite();
			try
			{
				if (TryGetValue(FileName, ref MetadataObj))
				{
					Metadata = MetadataObj as TElWebDAVResourceMetadata;
					Metadata.Delete(AttrName);
					if (Metadata.Count == 0)
					{
						DeleteFromFiles(FileName);
					}
				}
			}
			finally
			{
				FLock.Done();
			}
		}

		public override void Drop(string FileName)
		{
			TElWebDAVResourceMetadata Metadata;
			object MetadataObj = null;

			FLock.WaitToWrite();
			try
			{
				if (TryGetValue(FileName, ref MetadataObj))
				{
					Metadata = MetadataObj as TElWebDAVResourceMetadata;
					Metadata.Clear();
					DeleteFromFiles(FileName);
				}
			}
			finally
			{
				FLock.Done();
			}
		}

		public override void Flush()
		{
			TElWebDAVResourceMetadata Metadata;
			Stream Strm = null;

			FLock.WaitToRead();
			try
			{
				int Result;
				TElStringList Files = new TElStringList();
				try
				{
					int i;
					string PropsFileName;

					for (i = 0; i < FFiles.Count; i++)
					{
						PropsFileName = FFiles.get_StringKeys(i);

						if (FFSAdapter.DirectoryExists(PropsFileName))
						{
							Files.Add(SBWebDAVCommon.__Global.URLAddPostfixSlash(PropsFileName));
						}
						else
						{
							Files.Add(PropsFileName);
						}
					}
					
					Files.Sort(new TURLCopyCompare());

					for (i = 0; i < Files.Count; i++)
					{
						PropsFileName = Files[i];
						Metadata = FFiles.GetItem(SBWebDAVCommon.__Global.URLRemoveSlash(PropsFileName)) as TElWebDAVResourceMetadata;

						if (SBWebDAVCommon.__Global.CollectionURL(PropsFileName))
						{
							Result = FMetaFSAdapter.DirectoryMake(PropsFileName);
							if (Result != 0)
								SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FMetaFSAdapter, Result, PropsFileName);
							PropsFileName = PropsFileName + ".metadata";
						}

						Result = FMetaFSAdapter.GetFileStream(PropsFileName, 7u, TSBFileShareMode.ssmDenyWrite, ref Strm);
						try
						{
							if (Result != 0)
								SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FMetaFSAdapter, Result, PropsFileName);

							Metadata.SaveToStream(Strm);
						}
						finally
						{
							object TempObj = Strm;
							FreeAndNil(ref TempObj);
							Strm = TempObj as Stream;
						}
					}
				}
				finally
				{
					object TempObj = Files;
					FreeAndNil(ref TempObj);
					Files = TempObj as TElStringList;
				}
			}
			finally
			{
				FLock.Done();
			}
		}

		public TElCustomFileSystemAdapter FSAdapter
		{
			get { return FFSAdapter; }
			set { FFSAdapter = value; }
		}

		public TElCustomFileSystemAdapter MetaFSAdapter
		{
			get { return FMetaFSAdapter; }
			set { FMetaFSAdapter = value; }
		}
	}

}
#endif // FILE_2
