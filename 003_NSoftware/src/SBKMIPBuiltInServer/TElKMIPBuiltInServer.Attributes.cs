/*
 * Stores KMIP attributes for a server's managed objects as flat name/value entries in FStorage,
 * and hosts the server's event hooks. ObjectKind picks the store: 0 for certificates, 1 for keys,
 * any other value for generic objects. Each value sits under a storage name built by
 * StorageAttributeName from the attribute name and its index, and a separate "Attribute List"
 * entry holds all storage names joined by ';', which is the only record of which entries exist.
 * Writes pass through SetAttributeValue and then update that list; reads scan the list, fetch
 * bytes with GetAttributeValue and rebuild typed attributes in AttributeFromByteArray. Value
 * writes and list updates are separate calls, so callers must make both to keep them in step.
 */
using System;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPMessageEncoding;
using SBKMIPServer;
using SBRandom;
using SBStringList;
using SBStrUtils;
using SBUniversalCertStorage;
using SBUtils;
using SBDumper;
using static SBDumper.__Global;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBKMIPAttributes.__Global;
using static SBRandom.__Global;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Rebuilds a typed attribute from stored bytes; returns null for null or empty input.
		/// String and common attributes take the bytes as a string, integer, date-time and boolean
		/// ones go through their Get*Value converters, and any other type is decoded as TTLV into a
		/// node and loaded from it. An exception while filling the value or setting Index frees the
		/// new attribute and returns null. An exception from CreateInstance itself is not caught
		/// here and reaches the caller, though the factory is still freed.
		/// </summary>
		protected internal TElKMIPAttribute AttributeFromByteArray(string Name, byte[] Value, int Index = 0)
		{
			TElKMIPAttribute result = default;
			TElKMIPAttributeFactory F = default;
			TElKMIPTTLVEncoder E = default;
			TElKMIPNode N = default;
			object Tmp = null;
			// Each dump block in this class runs only when a Dumper is attached and its level is
			// above dlOff, so logging never changes results.
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeFromByteArray", "Name: " + Name);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeFromByteArray", "Index: " + IntToStr(Index));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeFromByteArray", "Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeFromByteArray", Value, 0, Value == null ? 0 : Value.Length);
			}
			if ((Value == null ? 0 : Value.Length) == 0)
			{
				result = null;
				return result;
			}
			F = new TElKMIPAttributeFactory();
			try
			{
				result = F.CreateInstance(Name);
				try
				{
					if (result is TElKMIPStringAttribute)
						(result as TElKMIPStringAttribute).Value = StringOfBytes(Value);
					else if (result is TElKMIPIntegerAttribute)
						(result as TElKMIPIntegerAttribute).Value = GetIntegerValue(Value);
					else if (result is TElKMIPDateTimeAttribute)
						(result as TElKMIPDateTimeAttribute).Value = GetDateTimeValue(Value);
					else if (result is TElKMIPBooleanAttribute)
						(result as TElKMIPBooleanAttribute).Value = GetBooleanValue(Value);
					else if (result is TElKMIPCommonAttribute)
						(result as TElKMIPCommonAttribute).Value = StringOfBytes(Value);
					else
					{
						N = new TElKMIPNode();
						E = new TElKMIPTTLVEncoder();
						try
						{
							// The node and encoder live only for this decode; the finally frees
							// both even when Decode or LoadFromNode throws, and the outer catch
							// then frees the attribute as well.
							E.Decode(Value, N);
							result.LoadFromNode(N);
						}
						finally
						{
							Tmp = N;
							FreeAndNil(ref Tmp);
							N = (TElKMIPNode)Tmp;
							Tmp = E;
							FreeAndNil(ref Tmp);
							E = (TElKMIPTTLVEncoder)Tmp;
						}
					}
					// The caller's index is copied onto the result, so a multi-valued attribute
					// read from storage keeps its position.
					result.Index = Index;
				}
				catch (Exception E1)
				{
					Tmp = result;
					FreeAndNil(ref Tmp);
					result = (TElKMIPAttribute)Tmp;
				}
			}
			finally
			{
				Tmp = F;
				FreeAndNil(ref Tmp);
				F = (TElKMIPAttributeFactory)Tmp;
			}
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeFromByteArray", "Result:");
				DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeFromByteArray", result);
			}
			return result;
		}
		/// <summary>
		/// Reads the raw bytes stored for one attribute instance of the object at Index. The
		/// storage name comes from StorageAttributeName(AttributeName, AttributeIndex) and is
		/// passed to the store as bytes. The flag returned through O is not used, and an empty
		/// array is passed as the last argument.
		/// </summary>
		protected internal byte[] GetAttributeValue(short ObjectKind, int Index, string AttributeName, int AttributeIndex = 0)
		{
			byte[] result = default;
			bool O = false;
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeValue", "Object Kind: " + IntToStr(ObjectKind));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeValue", "Index: " + IntToStr(Index));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeValue", "Attribute Name: " + AttributeName);
			}
			// Cases 0 and 1 select the certificate and key stores; every other ObjectKind falls
			// through to the generic object store, so an unexpected kind never raises an error
			// here.
			switch (ObjectKind)
			{
				case 0:
					result = FStorage.GetCertAttribute(Index, BytesOfString(StorageAttributeName(AttributeName, AttributeIndex)), ref O, EmptyArray());
					break;
				case 1:
					result = FStorage.GetKeyAttribute(Index, BytesOfString(StorageAttributeName(AttributeName, AttributeIndex)), ref O, EmptyArray());
					break;
				default:
					result = FStorage.GetObjectAttribute(Index, BytesOfString(StorageAttributeName(AttributeName, AttributeIndex)), ref O, EmptyArray());
					break;
			}
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeValue", "Result:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeValue", result, 0, result == null ? 0 : result.Length);
			}
			return result;
		}
		/// <summary>
		/// Writes raw bytes for one attribute instance, using the same ObjectKind dispatch and
		/// storage-name scheme as GetAttributeValue. It does not touch the "Attribute List" entry,
		/// so a new name stays invisible to GetAttributeNames until the list is updated too.
		/// </summary>
		protected internal void SetAttributeValue(short ObjectKind, int Index, string AttributeName, int AttributeIndex, byte[] AttributeValue)
		{
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "SetAttributeValue", "Object Kind: " + IntToStr(ObjectKind));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "SetAttributeValue", "Index: " + IntToStr(Index));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "SetAttributeValue", "Attribute Name: " + AttributeName);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "SetAttributeValue", "Attribute Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "SetAttributeValue", AttributeValue, 0, AttributeValue == null ? 0 : AttributeValue.Length);
			}
			switch (ObjectKind)
			{
				case 0:
					FStorage.SetCertAttribute(Index, BytesOfString(StorageAttributeName(AttributeName, AttributeIndex)), AttributeValue, false);
					break;
				case 1:
					FStorage.SetKeyAttribute(Index, BytesOfString(StorageAttributeName(AttributeName, AttributeIndex)), AttributeValue, false);
					break;
				default:
					FStorage.SetObjectAttribute(Index, BytesOfString(StorageAttributeName(AttributeName, AttributeIndex)), AttributeValue, false);
					break;
			}
		}
		/// <summary>
		/// Writes the instance at index 0, which is also how the "Attribute List" entry itself is
		/// stored.
		/// </summary>
		protected internal void SetAttributeValue(short ObjectKind, int Index, string AttributeName, byte[] AttributeValue)
		{
			SetAttributeValue(ObjectKind, Index, AttributeName, 0, AttributeValue);
		}
		/// <summary>
		/// Writes every attribute in AttributesList to the object and records any missing storage
		/// names in its name list. It returns true when Index is -1 or below, writing nothing. It
		/// returns false if any step throws.
		/// </summary>
		protected internal bool SaveAtributes(short ObjectKind, int Index, TElKMIPAttributesList AttributesList)
		{
			bool result = false;
			int I = 0;
			TElStringList Names = default;
			object Tmp = null;
			result = true;
			// Index -1 marks an object that was not found, so there is nothing to write to.
			if (Index > -1)
			{
				Names = GetAttributeNames(ObjectKind, Index);
				try
				{
					{
						var stop = AttributesList.Count - 1;
						I = 0;
						if (I <= stop)
						{
							stop++;
							do
							{
								// Names are checked before adding so that rewriting an attribute
								// that is already stored does not duplicate its entry in the list.
								if (Names.IndexOf(StorageAttributeName(AttributesList[I].Name, AttributesList[I].Index)) == -1)
									Names.Add(StorageAttributeName(AttributesList[I].Name, AttributesList[I].Index));
								SetAttributeValue(ObjectKind, Index, AttributesList[I].Name, AttributesList[I].Index, AttributeValueAsByteArray(AttributesList[I]));
								I++;
							} while (I != stop);
						}
					}
					// The list is saved only after every value has been written. If a write throws
					// part-way, the values written so far stay in storage but the stored name list
					// is left as it was.
					SaveAttributeNames(ObjectKind, Index, Names);
				}
				catch (Exception E)
				{
					result = false;
				}
				finally
				{
					Tmp = Names;
					FreeAndNil(ref Tmp);
					Names = (TElStringList)Tmp;
				}
			}
			return result;
		}
		/// <summary>
		/// Merges the writable attributes of Source into Dest. A null Source does nothing;
		/// otherwise Dest must not be null. Read-only attributes are skipped. A single-valued
		/// attribute is copied only when Dest has none with that name, so values already in Dest
		/// win. Every instance of a multi-valued attribute is appended as a new copy.
		/// </summary>
		protected internal void CopyAttributes(TElKMIPAttributesList Source, TElKMIPAttributesList Dest)
		{
			int J = 0;
			int I = 0;
			int B = 0;
			TElKMIPAttributeFactory AF = default;
			object Tmp = null;
			if (Source != null)
			{
				if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
				{
					if (Source.Count > 0)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", "Source attributes:");
						{
							var stop = Source.Count - 1;
							I = 0;
							if (I <= stop)
							{
								stop++;
								do
								{
									DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", Source[I]);
									I++;
								} while (I != stop);
							}
						}
					}
					else
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", "Source attributes: empty");
					if (Dest.Count > 0)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", "Input Destination attributes:");
						{
							var stop = Dest.Count - 1;
							I = 0;
							if (I <= stop)
							{
								stop++;
								do
								{
									DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", Dest[I]);
									I++;
								} while (I != stop);
							}
						}
					}
					else
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", "Input Destination attributes: empty");
				}
				AF = new TElKMIPAttributeFactory();
				try
				{
					{
						var stop = Source.Count - 1;
						I = 0;
						if (I <= stop)
						{
							stop++;
							do
							{
								if (!Source[I].ReadOnly)
								{
									if (Source[I].Multiple)
									{
										J = 0;
										// Finds the lowest index not yet used for this name in
										// Dest. For example, if Dest holds indices 0 and 1, J ends
										// at 2; if it holds 0 and 2, J is 1 and the gap is filled.
										while (Dest.GetItemIndexByNameIndex(Source[I].Name, J) > -1)
											J++;
										// Assign copies Source's Index along with its value, so
										// the computed J must be set after Assign, or the copy
										// would keep the source index and could clash.
										B = Dest.Add(AF.CreateInstance(Source[I]));
										Dest[B].Assign(Source[I]);
										Dest[B].Index = J;
									}
									else if (Dest.GetItemByName(Source[I].Name) == null)
										Dest[Dest.Add(AF.CreateInstance(Source[I]))].Assign(Source[I]);
								}
								I++;
							} while (I != stop);
						}
					}
				}
				finally
				{
					Tmp = AF;
					FreeAndNil(ref Tmp);
					AF = (TElKMIPAttributeFactory)Tmp;
				}
				if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
				{
					if (Dest.Count > 0)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", "Result Destination attributes:");
						{
							var stop = Dest.Count - 1;
							I = 0;
							if (I <= stop)
							{
								stop++;
								do
								{
									DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", Dest[I]);
									I++;
								} while (I != stop);
							}
						}
					}
					else
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "CopyAttributes", "Result Destination attributes: empty");
				}
			}
		}
		/// <summary>
		/// Returns the stored instance of attribute Name with the lowest index, or null when none
		/// exists. It scans the object's name list, splits each storage name with KMIPAttributeName
		/// into a base name and an index, and keeps the smallest index among exact matches. For
		/// example, stored indices 2 and 0 give 0. That instance is then read and rebuilt with
		/// AttributeFromByteArray.
		/// </summary>
		protected internal TElKMIPAttribute AttributeWithMinIndex(short ObjectKind, int Index, string Name)
		{
			TElKMIPAttribute result = default;
			TElStringList N = default;
			string A = "";
			int J = 0;
			int I = 0;
			int NameIndex = 0;
			object Tmp = null;
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeWithMinIndex", "Object Kind: " + IntToStr(ObjectKind));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeWithMinIndex", "Index: " + IntToStr(Index));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeWithMinIndex", "Name: " + Name);
			}
			I = -1;
			NameIndex = 0;
			N = GetAttributeNames(ObjectKind, Index);
			try
			{
				{
					var stop = N.Count - 1;
					J = 0;
					if (J <= stop)
					{
						stop++;
						do
						{
							A = KMIPAttributeName(N[J], ref NameIndex);
							if (StringEquals(A, Name))
							{
								if (I == -1 || I > NameIndex)
									I = NameIndex;
							}
							J++;
						} while (J != stop);
					}
				}
			}
			finally
			{
				Tmp = N;
				FreeAndNil(ref Tmp);
				N = (TElStringList)Tmp;
			}
			if (I > -1)
				result = AttributeFromByteArray(Name, GetAttributeValue(ObjectKind, Index, Name, I), I);
			else
				result = null;
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeWithMinIndex", "Result:");
				DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "AttributeWithMinIndex", result);
			}
			return result;
		}
		/// <summary>
		/// Joins Names with ';' and stores the result as the object's "Attribute List" entry. For
		/// example, ["a","b","c"] is stored as "a;b;c". An empty list writes nothing, so any
		/// existing stored list is left unchanged.
		/// </summary>
		protected internal void SaveAttributeNames(short ObjectKind, int Index, TElStringList Names)
		{
			int J = 0;
			string V = "";
			if (Names.Count > 0)
			{
				V = Names[0];
				{
					var stop = Names.Count - 1;
					J = 1;
					if (J <= stop)
					{
						stop++;
						do
						{
							V = V + ";" + Names[J];
							J++;
						} while (J != stop);
					}
				}
				SetAttributeValue(ObjectKind, Index, "Attribute List", BytesOfString(V));
			}
		}
		/// <summary>
		/// Returns the object's stored name list, split on ';' with empty tokens dropped, so "a;;b"
		/// gives two names. The caller owns the returned list and must free it, as every caller in
		/// this class does.
		/// </summary>
		protected internal TElStringList GetAttributeNames(short ObjectKind, int Index)
		{
			TElStringList result = default;
			TElStringTokenizer T = default;
			object Tmp = null;
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeNames", "Object Kind: " + IntToStr(ObjectKind));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeNames", "Index: " + IntToStr(Index));
			}
			T = new TElStringTokenizer();
			try
			{
				T.ReturnEmptyTokens = false;
				T.Delimiters = ";";
				T.SourceString = StringOfBytes(GetAttributeValue(ObjectKind, Index, "Attribute List", 0));
				if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeNames", "Result: " + T.SourceString);
				result = T.GetAll();
			}
			finally
			{
				Tmp = T;
				FreeAndNil(ref Tmp);
				T = (TElStringTokenizer)Tmp;
			}
			return result;
		}
		/// <summary>
		/// Same parsing as the other overload, but it fills the caller's list. The list is cleared
		/// first, so entries it held before are lost.
		/// </summary>
		protected internal void GetAttributeNames(short ObjectKind, int Index, TElStringList ResultList)
		{
			TElStringTokenizer T = default;
			object Tmp = null;
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeNames", "Object Kind: " + IntToStr(ObjectKind));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeNames", "Index: " + IntToStr(Index));
			}
			T = new TElStringTokenizer();
			try
			{
				T.ReturnEmptyTokens = false;
				T.Delimiters = ";";
				T.SourceString = StringOfBytes(GetAttributeValue(ObjectKind, Index, "Attribute List", 0));
				if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "GetAttributeNames", "ResultList: " + T.SourceString);
				ResultList.Clear();
				T.GetAll(ResultList);
			}
			finally
			{
				Tmp = T;
				FreeAndNil(ref Tmp);
				T = (TElStringTokenizer)Tmp;
			}
		}
		/// <summary>
		/// Returns the position of the exact storage name in the object's name list, or -1 when it
		/// is absent.
		/// </summary>
		protected internal int GetAttributeNameIndex(short ObjectKind, int Index, string FullAttributeName)
		{
			int result = 0;
			TElStringList N = default;
			object Tmp = null;
			N = GetAttributeNames(ObjectKind, Index);
			try
			{
				result = N.IndexOf(FullAttributeName);
			}
			finally
			{
				Tmp = N;
				FreeAndNil(ref Tmp);
				N = (TElStringList)Tmp;
			}
			return result;
		}
		/// <summary>
		/// Adds FullAttributeName to the stored name list when it is missing and rewrites the whole
		/// list. It returns the existing position when the name was already present, and -1 both
		/// when it was just added and when the list was empty before. So -1 does not mean the add
		/// failed.
		/// </summary>
		protected internal int AddAttributeNameIfNotExist(short ObjectKind, int Index, string FullAttributeName)
		{
			int result = 0;
			TElStringList N = default;
			int J = 0;
			string V = "";
			object Tmp = null;
			N = GetAttributeNames(ObjectKind, Index);
			try
			{
				result = N.IndexOf(FullAttributeName);
				if (result == -1)
				{
					N.Add(FullAttributeName);
					// N holds at least the name just added, so N[0] exists here.
					V = N[0];
					{
						var stop = N.Count - 1;
						J = 1;
						if (J <= stop)
						{
							stop++;
							do
							{
								V = V + ";" + N[J];
								J++;
							} while (J != stop);
						}
					}
					SetAttributeValue(ObjectKind, Index, "Attribute List", BytesOfString(V));
				}
			}
			finally
			{
				Tmp = N;
				FreeAndNil(ref Tmp);
				N = (TElStringList)Tmp;
			}
			return result;
		}
		/// <summary>
		/// Removes the first occurrence of FullAttributeName from the stored name list and rewrites
		/// the list. If the name is absent, storage is left untouched. Only the list entry changes;
		/// the attribute's value entry is not deleted here.
		/// </summary>
		protected internal void DeleteAttributeName(short ObjectKind, int Index, string FullAttributeName)
		{
			int J = 0;
			int R = 0;
			string V = "";
			TElStringList N = default;
			object Tmp = null;
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DeleteAttributeName", "Object Kind: " + IntToStr(ObjectKind));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DeleteAttributeName", "Index: " + IntToStr(Index));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DeleteAttributeName", "Full Attribute Name: " + FullAttributeName);
			}
			N = GetAttributeNames(ObjectKind, Index);
			try
			{
				R = N.IndexOf(FullAttributeName);
				if (R > -1)
				{
					N.RemoveAt(R);
					// When no name is left after RemoveAt, an empty list is stored.
					V = N.Count > 0 ? N[0] : "";
					{
						var stop = N.Count - 1;
						J = 1;
						if (J <= stop)
						{
							stop++;
							do
							{
								V = V + ";" + N[J];
								J++;
							} while (J != stop);
						}
					}
					SetAttributeValue(ObjectKind, Index, "Attribute List", BytesOfString(V));
				}
			}
			finally
			{
				Tmp = N;
				FreeAndNil(ref Tmp);
				N = (TElStringList)Tmp;
			}
		}
		/// <summary>
		/// Draws random 10-character identifiers until one matches no existing object (FindObject
		/// returns -1) and differs from InadmissibleUniqueIdentifier. The loop has no retry limit,
		/// so it ends only when a free identifier is drawn.
		/// </summary>
		protected internal string GenerateUniqueIdentifier(string InadmissibleUniqueIdentifier = "")
		{
			string result = "";
			short I = 0;
			bool S = false;
			do
			{
				result = SBRndString(10);
				S = FindObject(result, ref I) == -1 && result != InadmissibleUniqueIdentifier;
			} while (S != true);
			return result;
		}
		/// <summary>
		/// Returns true for every object type; ObjectType is not examined.
		/// </summary>
		protected internal bool CanBeActivated(int ObjectType)
		{
			bool result = false;
			result = true;
			return result;
		}
		/// <summary>
		/// Like CanBeActivated, this accepts every object type without looking at ObjectType.
		/// </summary>
		protected internal bool CanBeRevoked(int ObjectType)
		{
			bool result = false;
			result = true;
			return result;
		}
		/// <summary>
		/// Validate is reset to false before the handler runs, so a handler must set it to true to
		/// accept the credentials. Without an OnAuthenticationValidate handler, the method throws
		/// instead of accepting by default.
		/// </summary>
		protected internal override void DoAuthenticationValidate(TElKMIPCredentialList Authentications, ref bool Validate)
		{
			Validate = false;
			if (FOnAuthenticationValidate != null)
				FOnAuthenticationValidate(this, FConnectionId, Authentications, ref Validate);
			else
				throw new EElKMIPError("Authentication validation handler is not assigned. Please handle the OnAuthenticationValidate event and implement proper authentication validation code there.");
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoAuthenticationValidate", "Validate result: " + SBBoolToStr(Validate));
		}
		/// <summary>
		/// Passes the operation and credentials to OnRequest. Without a handler, Reject keeps
		/// whatever value the caller passed in.
		/// </summary>
		protected internal override void DoRequest(int Operation, TElKMIPCredentialList Authentications, ref bool Reject)
		{
			if (FOnRequest != null)
				FOnRequest(this, FConnectionId, Operation, Authentications, ref Reject);
		}
		/// <summary>
		/// Remove defaults to true before OnDestroyAction runs, so an object is removed unless a
		/// handler sets Remove to false. The handler receives the object's identifier, type and
		/// state to decide.
		/// </summary>
		protected internal void DoDestroyAction(string UniqueIdentifier, int ObjectType, int ObjectState, ref bool Remove)
		{
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDestroyAction", "UniqueIdentifier: " + UniqueIdentifier);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDestroyAction", "Object Type: " + IntToStr(ObjectType));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDestroyAction", "Object State: " + IntToStr(ObjectState));
			}
			Remove = true;
			if (FOnDestroyAction != null)
				FOnDestroyAction(this, FConnectionId, UniqueIdentifier, ObjectType, ObjectState, ref Remove);
			if (Dumper != null && (int)(Dumper.Level) > (int)(TSBDumperLevel.dlOff))
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDestroyAction", "Remove: " + SBBoolToStr(Remove));
		}
	}
}
