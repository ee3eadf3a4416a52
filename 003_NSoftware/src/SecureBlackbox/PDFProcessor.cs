/*
 * Turns one of three input sources (a file name, a stream or a byte array) into a working stream
 * FData, optionally staging the data through a temporary file under TempPath. When output is
 * written, it goes out through DestroyTempFiles. CreateTempFiles or CreateTempFilesV13 fill FData,
 * and DestroyTempFiles or DestroyTempFilesV13 release it afterwards. GetTempFile hands out scratch
 * streams; the file-backed ones have their names recorded in FTempFiles and are deleted by
 * ClearTempFiles, which Dispose calls. GetProp and SetProp expose details of FPDFDocument (pages,
 * empty signature fields, signatures, XMP metadata) plus TempPath through string property names.
 * The nested PDFProcessorMethods singleton registers the component and creates instances of it.
 */
using System;
using System.IO;
using SBStrUtils;
using SBStreams;
using System.Runtime.CompilerServices;
using SBUtils;
using SBPDF;
using SBPDFUtils;
using SBUtilsCore;
using SBRandom;
using SBStringList;
using SBPKCS7;
using SBPKCS11;
using SBX509;
using SBSharedResource;
using SBRDN;
using SBName;
using SBEncoding;

namespace SecureBlackbox
{
	public class PDFProcessor : SBSimpORProcessor.TSBSimpORProcessor
	{
		#region Attributes
		private const int SB_ERROR_INVALID_PARAMETER = 1048578;
		private const int SB_ERROR_INVALID_OPERATION = 1048579;
		private const int SB_ERROR_INVALID_PROPERTY_NAME = 1048580;
		private const int SB_ERROR_FILE_NOT_FOUND = 26214401;

		/// <summary>
		/// Document queried by GetProp and SetProp. While it is null, count properties report 0 and
		/// item properties report an empty string.
		/// </summary>
		protected TElPDFDocument FPDFDocument;
		/// <summary>
		/// Working stream produced by the CreateTempFiles variants. Depending on the input, it may
		/// be the caller's own FInData, a MemoryStream, a temporary file or a stream over FInBytes.
		/// </summary>
		protected Stream FData;
		protected string FInFile;
		protected string FOutFile;
		protected Stream FInData;
		protected Stream FOutData;
		protected byte[] FInBytes;
		protected byte[] FOutBytes;
		/// <summary>
		/// Name of the staging copy made by CreateWorkbench. DestroyTempFiles deletes this file
		/// when the name is non-empty.
		/// </summary>
		protected string FTempFile;
		protected string FTempPath;
		/// <summary>
		/// File names created by GetTempFile, kept so ClearTempFiles can delete them later.
		/// </summary>
		protected TElStringList FTempFiles;

		#endregion

		#region Utility functions
		/// <summary>
		/// Builds a free temporary file name in FTempPath from the input file's name with its
		/// extension replaced. With no input file, it uses temp.tmp. For example, input a.pdf gives
		/// a.tmp; if that file exists, the loop tries a.tmp1, then a.tmp2, and so on until
		/// File.Exists is false.
		/// </summary>
		protected void CreateWorkbench()
		{
			string tmp;
			if (!String.IsNullOrEmpty(FInFile))
				tmp = SBStrUtils.__Global.SBExtractFileName(FInFile);
			else
				tmp = "temp.tmp";
			FTempFile = SBStrUtils.__Global.PathConcatenate(FTempPath, SBStrUtils.__Global.ReplaceExt(tmp, "tmp"));
			int i = 0;

			while (File.Exists(FTempFile))
			{
				i++;
				FTempFile = SBStrUtils.__Global.PathConcatenate(FTempPath, SBStrUtils.__Global.ReplaceExt(tmp, String.Concat("tmp", SBUtils.Unit.IntToStr(i))));
			}
		}

		/// <summary>
		/// Makes a random scratch file name of the form &lt;TempPath&gt;\sbxt&lt;8 hex
		/// digits&gt;.tmp. For example, a random value of 0x1A2B3 gives sbxt0001A2B3.tmp. On a
		/// collision, the value is incremented until a free name is found.
		/// </summary>
		protected string GenerateTempFile()
		{
			string strTempPath = FTempPath;
			// Appends a backslash only when the path lacks one, so "C:\tmp" and "C:\tmp\" both
			// produce "C:\tmp\sbxt...".
			if (!SBStrUtils.__Global.StringEndsWith(strTempPath, "\\"))
				strTempPath += "\\";
			strTempPath += "sbxt";

			int i = (int) SBRandom.__Global.SBRndGenerate((uint) Int32.MaxValue);
			string fileName = strTempPath + SBUtils.__Global.IntToHex(i, 8) + ".tmp";
			while (File.Exists(fileName))
			{
				i++;
				fileName = SBStrUtils.__Global.PathConcatenate(strTempPath, SBUtils.__Global.IntToHex(i, 8) + ".tmp");
			}
			return fileName;
		}

		/// <summary>
		/// Resolves the input without staging. The validation calls report problems through
		/// SetLastError.
		/// </summary>
		protected void CreateTempFiles()
		{
			if (String.IsNullOrEmpty(FInFile) && (FInData == null) && ((FInBytes == null) || (FInBytes.Length == 0)))
				SBUtils.Unit.SetLastError(SB_ERROR_INVALID_PARAMETER, "Neither input filename nor an input stream have been provided");
			if (!String.IsNullOrEmpty(FInFile) && (FInData != null))
				SBUtils.Unit.SetLastError(SB_ERROR_INVALID_PARAMETER, "Either input filename or input stream should be specified, but not both");
			if (!String.IsNullOrEmpty(FInFile) && !File.Exists(FInFile))
				SBUtils.Unit.SetLastError(SB_ERROR_FILE_NOT_FOUND, "The input file does not exist");

			// When both a file name and a stream are set, this branch opens the file, so the file
			// name takes precedence over the stream.
			if (!String.IsNullOrEmpty(FInFile))
				FData = SBLowLevel.OpenStreamForRead(FInFile);
			else
			{
				// A byte array is used only when there is neither a file name nor a stream. Here
				// FData may become the caller's own FInData, which DestroyTempFilesV13 avoids
				// freeing.
				if (FInData == null)
					FData = SBLowLevel.ByteArrayToStream(FInBytes);
				else
					FData = FInData;
			}
		}

		/// <summary>
		/// Like CreateTempFiles, but it always works on a copy of file or stream input and also
		/// rejects a file name and an output stream given together. With no TempPath, the copy is
		/// held in memory; otherwise it is written to the workbench file.
		/// </summary>
		protected void CreateTempFilesV13()
		{
			if (String.IsNullOrEmpty(FInFile) && (FInData == null) && ((FInBytes == null) || (FInBytes.Length == 0)))
				SBUtils.Unit.SetLastError(SB_ERROR_INVALID_PARAMETER, "Neither input filename nor an input stream have been provided");
			if (!String.IsNullOrEmpty(FInFile) && (FInData != null))
				SBUtils.Unit.SetLastError(SB_ERROR_INVALID_PARAMETER, "Either input filename or input stream should be specified, but not both");
			if (!String.IsNullOrEmpty(FInFile) && !File.Exists(FInFile))
				SBUtils.Unit.SetLastError(SB_ERROR_FILE_NOT_FOUND, "The input file does not exist");
			if (!String.IsNullOrEmpty(FOutFile) && FOutData != null)
				SBUtils.Unit.SetLastError(SB_ERROR_INVALID_PARAMETER, "Either output filename or output stream should be specified, but not both");

			// Cleared first so that DestroyTempFiles deletes only a staging file created by this
			// run, not a name left over from a previous one.
			FTempFile = "";
			if (!String.IsNullOrEmpty(FInFile))
			{
				if (String.IsNullOrEmpty(FTempPath))
				{
					// just copy input file
					Stream s = SBLowLevel.OpenStreamForRead(FInFile);
					// The source file stream is freed in finally, whether or not the copy
					// succeeds. FData keeps the in-memory copy.
					try
					{
						FData = new MemoryStream();
						SBStreams.__Global.CopyStream(s, FData, 0, SBStreams.__Global.StreamSize(s), false);
						// Rewinds the copy so that later readers start at the first byte rather
						// than at the end left by the copy.
						SBStreams.__Global.SetStreamPosition(FData, 0);
					}
					finally
					{
						object obj = s;
						SBUtils.Unit.FreeAndNil(ref obj);
						s = (Stream) obj;
					}
				}
				else
				{
					// Copies the input file into the staging file, overwriting any file already
					// there, and then reads from the copy rather than from the original. A failure
					// in naming or copying is re-raised with a "Failed to create a temporary file"
					// message.
					try
					{
						CreateWorkbench();
						File.Copy(FInFile, FTempFile, true);
					}
					catch (Exception E)
					{
						SBLowLevel.RaiseException(E, "Failed to create a temporary file");
					}

					FData = SBLowLevel.OpenTempFileForRead(FTempFile);
				}
			}
			else
			{
				// Byte input is only wrapped in a stream and never staged through TempPath.
				if (FInData == null)
					FData = SBLowLevel.ByteArrayToStream(FInBytes);
				else
				{
					if (String.IsNullOrEmpty(FTempPath))
					{
						// just copy input stream
						FData = new MemoryStream();
						SBStreams.__Global.CopyStream(FInData, FData, 0, SBStreams.__Global.StreamSize(FInData), true);
						SBStreams.__Global.SetStreamPosition(FData, 0);
					}
					else
					{
						try
						{
							CreateWorkbench();
						}
						catch (Exception E)
						{
							SBLowLevel.RaiseException(E, "Failed to create a temporary file");
						}
						// Stream input with a TempPath is copied into a newly created staging
						// file, which becomes FData.
						FData = SBLowLevel.CreateTempFileForWrite(FTempFile);
						SBStreams.__Global.CopyStream(FInData, FData, 0, SBStreams.__Global.StreamSize(FInData), true);
						SBStreams.__Global.SetStreamPosition(FData, 0);
					}
				}
			}
		}

		/// <summary>
		/// Frees the working stream only when it is not the caller's InputStream, so that a stream
		/// the caller owns stays open.
		/// </summary>
		protected void DestroyTempFilesV13()
		{
			if (FData != FInData)
			{
				object obj = FData;
				SBUtils.Unit.FreeAndNil(ref obj);
				FData = (Stream) obj;
			}
		}

		/// <summary>
		/// Optionally writes FData out to FOutFile or FOutData, storing the value returned by
		/// WriteStreamOut in FOutBytes. It then frees FData and deletes the staging file named in
		/// FTempFile, if there is one.
		/// </summary>
		protected void DestroyTempFiles(bool writeOutput)
		{
			if (writeOutput)
				FOutBytes = SBLowLevel.WriteStreamOut(FData, FOutFile, FOutData, FTempPath);
			object obj = FData;
			SBUtils.Unit.FreeAndNil(ref obj);
			FData = (Stream) obj;
			if (!String.IsNullOrEmpty(FTempFile))
				File.Delete(FTempFile);
		}


		/// <summary>
		/// Deletes every recorded scratch file. Each deletion has its own empty catch, so one
		/// failure does not stop the rest. The finally block empties the list even if the loop
		/// exits early, so names are never retried.
		/// </summary>
		protected void ClearTempFiles()
		{
			try
			{
				for (int i = 0; i < FTempFiles.Count; i++)
				{
					try
					{
						if (SBUtils.Unit.FileExists(FTempFiles[i]))
							SBUtils.Unit.DeleteFile(FTempFiles[i]);
					}
					catch  
					{

					}
				}
			}
			finally
			{
				FTempFiles.Clear();
			}
		}

		/// <summary>
		/// Supplies a scratch stream. With no TempPath, the stream is a MemoryStream; otherwise it
		/// is a new randomly named file whose name is recorded in FTempFiles. Both branches set
		/// FreeData to true, so the receiver owns the stream and must free it. The Obj parameter is
		/// not read.
		/// </summary>
		protected void GetTempFile(object Obj, ref Stream Data, ref bool FreeData)
		{
			if (String.IsNullOrEmpty(FTempPath))
			{
				Data = new MemoryStream();
				FreeData = true;
			}
			else
			{
				string fileName = GenerateTempFile();
				Data = SBLowLevel.CreateTempFileForWrite(fileName);
				FreeData = true;
				FTempFiles.Add(fileName);
			}
		}
		#endregion

		#region Properties setters and getters
		public string GetInputFile()
		{
			string ret;
			ret = FInFile;
			return ret;
		}

		public void SetInputFile(string Value)
		{
			FInFile = Value;
		}

		public Stream GetInputStream()
		{
			Stream ret;
			ret = FInData;
			return ret;
		}

		public void SetInputStream(Stream Value)
		{
			FInData = Value;
		}

		public byte[] GetInputBytes()
		{
			byte[] ret;
			ret = FInBytes;
			return ret;
		}

		public void SetInputBytes(byte[] Value)
		{
			// Stores a clone of the array, so later changes by the caller to the array passed in
			// do not alter the input.
			FInBytes = SBUtils.Unit.CloneByteArray(Value);
		}

		public string GetTempPath()
		{
			string ret;
			ret = FTempPath;
			return ret;
		}

		public void SetTempPath(string Value)
		{
			FTempPath = Value;
		}

		public string InputFile
		{
			get
			{
				return GetInputFile();
			}

			set
			{
				SetInputFile(value);
			}
		}

		public Stream InputStream
		{
			get
			{
				return GetInputStream();
			}

			set
			{
				SetInputStream(value);
			}
		}

		public byte[] InputBytes
		{
			get
			{
				return GetInputBytes();
			}

			set
			{
				SetInputBytes(value);
			}
		}

		/// <summary>
		/// Not public. Outside code reaches it through the "TempPath" name handled in GetProp and
		/// SetProp.
		/// </summary>
		[SecureBlackboxProperty]
		protected string TempPath
		{
			get
			{
				return GetTempPath();
			}

			set
			{
				SetTempPath(value);
			}
		}

		/// <summary>
		/// Maps a property name to a string value. Count names are tested before their prefixes
		/// ("PageInfoCount" before "PageInfo", and the same for EmptySignatureField and Signature),
		/// so the counts are not parsed as item requests. Names that match nothing here fall
		/// through to base.GetProp. An unknown sub-property sets an error through SetLastError and
		/// leaves the result null.
		/// </summary>
		protected override string GetProp(string PropName)
		{
			string ret;
			int Index = 0;
			string SubProp = default(string);
			string tmp;

			ret = null;
			if (SBStrUtils.__Global.StringEquals(PropName, "PageInfoCount", true)) {
				if (FPDFDocument == null)
					ret = PDFProcessorMethods.Methods.StrToPropStr(0);
				else
					ret = PDFProcessorMethods.Methods.StrToPropStr(FPDFDocument.PageInfoCount);
			}
			else if (SBStrUtils.__Global.StringStartsWith(PropName, "PageInfo", true)) {
				if (FPDFDocument == null)
					ret = PDFProcessorMethods.Methods.StrToPropStr("");
				else
				{
					// Strips the 8-character "PageInfo" prefix. GetInfoRecCollectionIndexProp then
					// splits the remainder into an item index and a sub-property name, using the
					// page count.
					tmp = SBStrUtils.__Global.StringRemove(PropName, 0, 8);
					SBPropUtils.GetInfoRecCollectionIndexProp(tmp, FPDFDocument.PageInfoCount, ref Index, ref SubProp);
					{
						TElPDFPageInfo pageInfo = FPDFDocument[Index];
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Width"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (pageInfo.Width));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Height"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (pageInfo.Height));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Rotate"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (pageInfo.Rotate));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "CropBoxEmpty"))
							ret = PDFProcessorMethods.Methods.StrToPropStr(pageInfo.CropBoxEmpty());
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "CropLLX"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) System.Math.Round(pageInfo.CropLLX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "CropLLY"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) System.Math.Round(pageInfo.CropLLY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "CropURX"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) System.Math.Round(pageInfo.CropURX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "CropURY"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) System.Math.Round(pageInfo.CropURY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "MediaLLX"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) System.Math.Round(pageInfo.MediaLLX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "MediaLLY"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) System.Math.Round(pageInfo.MediaLLY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "MediaURX"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) System.Math.Round(pageInfo.MediaURX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "MediaURY"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) System.Math.Round(pageInfo.MediaURY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "UserUnit"))
							ret = PDFProcessorMethods.Methods.StrToPropStr(pageInfo.UserUnit);
						else
							SBUtils.Unit.SetLastError(SB_ERROR_INVALID_PROPERTY_NAME, "Invalid property name");
					}
				}
			}
			else if (SBStrUtils.__Global.StringEquals(PropName, "EmptySignatureFieldCount", true)) {
				if (FPDFDocument == null)
					ret = PDFProcessorMethods.Methods.StrToPropStr(0);
				else
					ret = PDFProcessorMethods.Methods.StrToPropStr(FPDFDocument.EmptySignatureFieldCount);
			}
			else if (SBStrUtils.__Global.StringStartsWith(PropName, "EmptySignatureField", true)) {
				if (FPDFDocument == null)
					ret = PDFProcessorMethods.Methods.StrToPropStr("");
				else
				{
					// Strips the 19 characters of "EmptySignatureField" before parsing the index
					// and sub-property.
					tmp = SBStrUtils.__Global.StringRemove(PropName, 0, 19);
					SBPropUtils.GetInfoRecCollectionIndexProp(tmp, FPDFDocument.EmptySignatureFieldCount, ref Index, ref SubProp);
					{
						TElPDFSignatureInfo sigInfo = FPDFDocument.get_EmptySignatureFields(Index);
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Width"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Width));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Height"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Height));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "ViewWidth"))
						{
							// On a page rotated 90 or 270 degrees, ViewWidth reports the field's
							// height. For example, a 200x50 field on such a page has ViewWidth 50
							// and ViewHeight 200. If the field's page index is outside the page
							// list, the value is not swapped.
							if ((sigInfo.Page >= 0) && (sigInfo.Page < FPDFDocument.PageInfoCount))
							{
								if ((FPDFDocument[sigInfo.Page].Rotate == 90) || (FPDFDocument[sigInfo.Page].Rotate == 270))
									ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Height));
								else
									ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Width));
							}
							else
								ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Width));
						}
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "ViewHeight"))
						{
							if ((sigInfo.Page >= 0) && (sigInfo.Page < FPDFDocument.PageInfoCount))
							{
								if ((FPDFDocument[sigInfo.Page].Rotate == 90) || (FPDFDocument[sigInfo.Page].Rotate == 270))
									ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Width));
								else
									ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Height));
							}
							else
								ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Height));
						}
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "OffsetX"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.OffsetX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "OffsetY"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.OffsetY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Page"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sigInfo.Page));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Invisible"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((bool) (sigInfo.Invisible));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "AddRevInfo"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((bool) (sigInfo.AddRevInfo));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "LegalAttestations"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.LegalAttestations.Text));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "TimestampRequired"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((bool) (sigInfo.TimestampRequired));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "TSPURL"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.TSPURL));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "FieldName") || SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Name"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.FieldName));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "FieldFlags") || SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Flags"))
						{
							// Turns flag bits into comma-joined names in fixed order: 1 is
							// readonly, 2 is required and 4 is noexport. For example, 5 gives
							// "readonly,noexport", and 0 gives an empty string.
							tmp = "";
							if (((int) sigInfo.FieldFlags & 1) > 0)
								tmp = "readonly";
							if (((int) sigInfo.FieldFlags & 2) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "required";
							}
							if (((int) sigInfo.FieldFlags & 4) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "noexport";
							}
							ret = PDFProcessorMethods.Methods.StrToPropStr(tmp);
						}
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "MappingName"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.MappingName));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "AlternateName"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.AlternateName));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "RequiredConstraints"))
						{
							// Same bit-to-name scheme, covering bit values 1 through 256. For
							// example, 6 gives "subfilter,v" and 33 gives "filter,addrevinfo".
							tmp = "";
							if (((int) sigInfo.RequiredConstraints & 1) > 0)
								tmp = "filter";
							if (((int) sigInfo.RequiredConstraints & 2) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "subfilter";
							}
							if (((int) sigInfo.RequiredConstraints & 4) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "v";
							}
							if (((int) sigInfo.RequiredConstraints & 8) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "reasons";
							}
							if (((int) sigInfo.RequiredConstraints & 16) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "legalattestation";
							}
							if (((int) sigInfo.RequiredConstraints & 32) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "addrevinfo";
							}
							if (((int) sigInfo.RequiredConstraints & 64) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "digestmethod";
							}
							if (((int) sigInfo.RequiredConstraints & 128) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "lockdocument";
							}
							if (((int) sigInfo.RequiredConstraints & 256) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "appearancefilter";
							}
							ret = PDFProcessorMethods.Methods.StrToPropStr(tmp);
						}
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "RequiredFilter"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.RequiredFilter));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "RequiredSubfilters"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.RequiredSubfilters.Text));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "RequiredDigestAlgorithms"))
						{
							tmp = "";
							// A null array counts as empty and yields "". Entries equal to 32767
							// are skipped; the rest are converted to algorithm names and joined
							// with commas.
							int count = (sigInfo.RequiredDigestAlgorithms != null) ? sigInfo.RequiredDigestAlgorithms.Length : 0;
							for (int i = 0; i < count; i++)
							{
								if (sigInfo.RequiredDigestAlgorithms[i] != 32767)
								{
									if (!String.IsNullOrEmpty(tmp))
										tmp += ",";
									tmp += SBAlgorithmNames.DigestAlgorithmToName(sigInfo.RequiredDigestAlgorithms[i]);
								}
							}
							ret = PDFProcessorMethods.Methods.StrToPropStr(tmp);
						}
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "RequiredReasons"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.RequiredReasons.Text));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "RequiredLockAction"))
						{
							// Lock action codes 1, 2 and 3 become all, include and exclude. Any
							// other value gives an empty string.
							if (sigInfo.RequiredLockAction == 1)
								tmp = "all";
							else if (sigInfo.RequiredLockAction == 2)
								tmp = "include";
							else if (sigInfo.RequiredLockAction == 3)
								tmp = "exclude";
							else
								tmp = "";
							ret = PDFProcessorMethods.Methods.StrToPropStr(tmp);
						}
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "RequiredLockFields"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sigInfo.RequiredLockFields.Text));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "RequiredAllowedChanges"))
						{
							// Bit 1 becomes fillinforms and bit 2 becomes comment, so 3 gives
							// "fillinforms,comment".
							tmp = "";
							if (((int) sigInfo.RequiredAllowedChanges & 1) > 0)
								tmp = "fillinforms";
							if (((int) sigInfo.RequiredAllowedChanges & 2) > 0)
							{
								if (!String.IsNullOrEmpty(tmp))
									tmp += ",";
								tmp += "comment";
							}
							ret = PDFProcessorMethods.Methods.StrToPropStr(tmp);
						}
						else
							SBUtils.Unit.SetLastError(SB_ERROR_INVALID_PROPERTY_NAME, "Invalid property name");
					}
				}
			}
			else if (SBStrUtils.__Global.StringEquals(PropName, "SignatureCount", true)) {
				if (FPDFDocument == null)
					ret = PDFProcessorMethods.Methods.StrToPropStr(0);
				else
					ret = PDFProcessorMethods.Methods.StrToPropStr(FPDFDocument.SignatureCount);
			}
			else if (SBStrUtils.__Global.StringStartsWith(PropName, "Signature", true)) {
				if (FPDFDocument == null)
					ret = PDFProcessorMethods.Methods.StrToPropStr("");
				else
				{
					// Strips the 9-character "Signature" prefix. "SignatureCount" has already been
					// handled above.
					tmp = SBStrUtils.__Global.StringRemove(PropName, 0, 9);
					SBPropUtils.GetInfoRecCollectionIndexProp(tmp, FPDFDocument.SignatureCount, ref Index, ref SubProp);
					{
						// Geometry comes from the signature's WidgetProps, while Page, Invisible
						// and SignatureName come from the signature itself. "Name" is accepted as
						// an alias for SignatureName.
						TElPDFSignature sig = FPDFDocument.get_Signatures(Index);
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Width"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sig.WidgetProps.Width));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Height"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sig.WidgetProps.Height));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "OffsetX"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sig.WidgetProps.OffsetX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "OffsetY"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sig.WidgetProps.OffsetY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Page"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((int) (sig.Page));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Invisible"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((bool) (sig.Invisible));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "SignatureName") || SBStrUtils.__Global.StringEqualsIgnoreCase(SubProp, "Name"))
							ret = PDFProcessorMethods.Methods.StrToPropStr((string) (sig.SignatureName));
						else
							SBUtils.Unit.SetLastError(SB_ERROR_INVALID_PROPERTY_NAME, "Invalid property name");
					}
				}
			}
			else if (SBStrUtils.__Global.StringEquals(PropName, "XMPMetadataContent", true)) {
				if (FPDFDocument == null)
					ret = PDFProcessorMethods.Methods.StrToPropStr("");
				else
					ret = PDFProcessorMethods.Methods.StrToPropStr((string) (FPDFDocument.XMPMetadataContent));
			}
			else if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true))
				ret = PDFProcessorMethods.Methods.StrToPropStr(this.TempPath);
			else
				ret = base.GetProp(PropName);
			return ret;
		}

		/// <summary>
		/// XMPMetadataContent can be written only while a document is open; otherwise a
		/// PDFException is thrown. TempPath can be set at any time. Other names go to base.SetProp.
		/// </summary>
		protected override void SetProp(string PropName, string PropValue)
		{
			if (SBStrUtils.__Global.StringEquals(PropName, "XMPMetadataContent", true))
			{
				if (FPDFDocument != null)
					FPDFDocument.XMPMetadataContent = PDFProcessorMethods.Methods.PropStrToStr(PropValue, (string) (FPDFDocument.XMPMetadataContent));
				else
					throw new PDFException(SB_ERROR_INVALID_OPERATION, "The document is not opened");
			}
			else if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true))
				this.TempPath = (string) (PDFProcessorMethods.Methods.PropStrToStr(PropValue));
			else
				base.SetProp(PropName, PropValue);
		}
		#endregion

		#region Constructors and destructors
		/// <summary>
		/// String fields start as "" and streams as null, so the IsNullOrEmpty and null checks in
		/// the CreateTempFiles variants treat unset inputs as absent. FTempFiles must exist before
		/// GetTempFile or ClearTempFiles runs.
		/// </summary>
		public PDFProcessor(object Owner, object ComponentClass) : base(Owner, ComponentClass)
		{
			FPDFDocument = null;
			FData = null;
			FInFile = "";
			FOutFile = "";
			FInData = null;
			FOutData = null;
			FTempFile = "";
			FTempPath = "";
			FTempFiles = new TElStringList();

		}

		/// <summary>
		/// ClearTempFiles runs before FTempFiles is freed because it iterates that list. Freeing
		/// the list first would leave the scratch files on disk.
		/// </summary>
		public override void Dispose()
		{
			object obj = FPDFDocument;
			SBUtils.Unit.FreeAndNil(ref obj);
			FPDFDocument = (TElPDFDocument) obj;
			ClearTempFiles();
			obj = FTempFiles;
			SBUtils.Unit.FreeAndNil(ref obj);
			FTempFiles = (TElStringList) obj;
			FPDFDocument = null;
			base.Dispose();
		}
		#endregion

		#region Class structure
		new public static void SBRegisterTokens()
		{
			SBRegisterMethods(PDFProcessorMethods.Methods);
		}

		public static void SBUnregisterTokens()
		{
			SBUnregisterMethods(PDFProcessorMethods.Methods);
		}

		public override SBComponent.TSBComponent.TSBComponentMethods GetMethods()
		{
			return PDFProcessorMethods.Methods;
		}

		public static void SBRegisterMethods(SBComponent.TSBComponent.TSBComponentMethods Methods)
		{
			SBComponent.TSBComponent.SBRegisterMethods(Methods);
		}

		public static void SBUnregisterMethods(SBComponent.TSBComponent.TSBComponentMethods Methods)
		{
			SBComponent.TSBComponent.SBUnregisterMethods(Methods);
		}
		#endregion

		/// <summary>
		/// Descriptor used for registration. The protected constructor and the static initializer
		/// make Methods the single shared instance, which SBCreateObject uses to build new
		/// PDFProcessor objects.
		/// </summary>
		public class PDFProcessorMethods : SBSimpORProcessor.TSBSimpORProcessor.TSBSimpORProcessorMethods
		{
			public static readonly PDFProcessorMethods Methods;
			protected PDFProcessorMethods() {}
			static PDFProcessorMethods() {Methods = new PDFProcessorMethods();}

			public override System.Type GetObjectType()
			{
				return typeof(PDFProcessor);
			}

			public override object SBCreateObject(object Owner, object ComponentClass)
			{
				return new PDFProcessor(Owner, ComponentClass);
			}

			public override void SBRegisterTokens()
			{
				PDFProcessor.SBRegisterMethods(this);
			}

			public override void SBUnregisterTokens()
			{
				PDFProcessor.SBUnregisterMethods(this);
			}
		}
	}
}
