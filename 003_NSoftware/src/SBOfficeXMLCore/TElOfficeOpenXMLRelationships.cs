using System;
using System.Runtime.CompilerServices;
using SBOfficeCommon;
using SBXMLCore;
using SBLists;

namespace SBOfficeXMLCore
{
	/// <summary>
	/// Contains relationships for Open Office XML
	/// </summary>
	public class TElOfficeOpenXMLRelationships : TElOfficeOpenXMLElement
	{
		#region Fields

		private ArrayList _Relationships;

		#endregion

		#region Private methods

		#region Getters

		/// <summary>
		/// Returns the count of relationships
		/// </summary>
		/// <returns>The count of relationships</returns>
		private int GetCount()
		{
			int Result = _Relationships.Count;

			return Result;
		}

		/// <summary>
		/// Returns a relationship by index
		/// </summary>
		/// <param name="Index">The index of the relationship. This value can vary from 0 to Count-1</param>
		/// <returns>The relationship</returns>
		private TElOfficeOpenXMLRelationship GetRelationship(int Index)
		{
			TElOfficeOpenXMLRelationship Result;
			if (Index >= 0 && Index < Count)
				Result = _Relationships[Index] as TElOfficeOpenXMLRelationship;
			else
				throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
			return Result;
		}

		#endregion

		#endregion

		#region Protected methods

		protected override bool GetIsModified()
		{
			bool Result = base.GetIsModified();
			if (Result)
				return Result;
			// Any single modified relationship makes the whole list count as modified.
			int ii1 = _Relationships.Count - 1;
			for (int i = 0; i <= ii1; i++)
			{
				if ((_Relationships[i] as TElOfficeOpenXMLRelationship).IsModified)
				{
					Result = true;
					break;
				}
			}
			return Result;
		}

		protected override void SetIsModified(bool Value)
		{
			base.SetIsModified(Value);
			// Setting false resets every relationship too; setting true only marks the list.
			if (Value)
				return;
			int ii1 = _Relationships.Count - 1;
			for (int i = 0; i <= ii1; i++)
				(_Relationships[i] as TElOfficeOpenXMLRelationship).IsModified = false;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes TElOfficeOpenXMLRelationships instance
		/// </summary>
		public TElOfficeOpenXMLRelationships()
		{
			_Relationships = new ArrayList();
		}

		/// <summary>
		/// Frees all the used resources and deinitializes the object
		/// </summary>
		public override void Destroy()
		{
			// Relationships are freed before the list because the list owns them.
			Clear();

			object __temp = _Relationships;
			SBUtils.__Global.FreeAndNil(ref __temp);
			_Relationships = (ArrayList)__temp;

			base.Destroy();
		}

		/// <summary>
		/// Adds a new relationship to the end of the list
		/// </summary>
		/// <param name="ARelationship">The XML relationship</param>
		/// <returns>The index of the added relationship</returns>
		public int Add(TElOfficeOpenXMLRelationship ARelationship)
		{
			int Result;
			// A null relationship is not stored and -1 is returned, but the list is still marked
			// as modified.
			if (ARelationship != null)
				Result = _Relationships.Add(ARelationship);
			else
				Result = -1;
			FModified = true;
			return Result;
		}

		public int Add(string ID, string Target, string RelationshipType)
		{
			int Result;
			TElOfficeOpenXMLRelationship relationship = new TElOfficeOpenXMLRelationship();
			relationship.ID = ID;
			relationship.Target = Target;
			relationship.RelationshipType = RelationshipType;
			// This overload always creates an internal target.
			relationship.TargetMode = TSBOfficeOpenXMLTargetMode.Internal;
			Result = Add(relationship);
			return Result;
		}

		/// <summary>
		/// Inserts a new relationship to a particular position in the list.
		/// </summary>
		/// <param name="Index">The position in the list where the relationship will be inserted</param>
		/// <param name="ARelationship">The relationship that will be inserted</param>
		public void Insert(int Index, TElOfficeOpenXMLRelationship ARelationship)
		{
			// This does not check the index or mark the list as modified, unlike Add and Delete.
			_Relationships.Insert(Index, ARelationship);
		}

		/// <summary>
		/// Deletes the relationship at the specified position from the list
		/// </summary>
		/// <param name="Index">The position of the relationship that will be deleted</param>
		public void Delete(int Index)
		{
			// The relationship is freed before removal; callers must not keep using it.
			if (Index >= 0 && Index < Count)
			{
				(_Relationships[Index] as TElOfficeOpenXMLRelationship).Free();
				_Relationships.RemoveAt(Index);
			}
			else
				throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
			FModified = true;
		}

		/// <summary>
		/// Clears the relationships
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			int ii1 = _Relationships.Count - 1;
			for (int i = 0; i <= ii1; i++)
			{
				(_Relationships[i] as TElOfficeOpenXMLRelationship).Free();
				// The slot is nulled after freeing so no freed object stays reachable.
				_Relationships[i] = null;
			}
			_Relationships.Clear();
		}

		/// <summary>
		/// Creates a new relationship instance and inserts it into the collection
		/// </summary>
		/// <param name="Target">The target of the relationship</param>
		/// <param name="TargetMode">Determines if the target is related to the part</param>
		/// <param name="RelationshipType">The type of the relationship</param>
		/// <param name="ID">The identifier of the relationship</param>
		/// <returns>The created relationship object</returns>
		public TElOfficeOpenXMLRelationship CreateRelationship(string Target, TSBOfficeOpenXMLTargetMode TargetMode, string RelationshipType, string ID)
		{
			// Unlike Add, this returns the new object rather than its index; the list owns it.
			TElOfficeOpenXMLRelationship Result = new TElOfficeOpenXMLRelationship();
			Result.Target = Target;
			Result.TargetMode = TargetMode;
			Result.RelationshipType = RelationshipType;
			Result.ID = ID;
			_Relationships.Add(Result);
			FModified = true;
			return Result;
		}

		/// <summary>
		/// Returns a relationship from this part with the specified identifier
		/// </summary>
		/// <param name="ID">The identifier of the relationship</param>
		/// <returns>The relationship object</returns>
		public TElOfficeOpenXMLRelationship GetRelationshipById(string ID)
		{
			int i;
			TElOfficeOpenXMLRelationship Result = null;
			int ii1 = _Relationships.Count - 1;
			// Ids are compared by exact, case-sensitive string equality; the first match wins and
			// null means none found.
			for (i = 0; i <= ii1; i++)
			{
				if ((_Relationships[i] as TElOfficeOpenXMLRelationship).ID == ID)
				{
					Result = _Relationships[i] as TElOfficeOpenXMLRelationship;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Returns a relationship from this part with the specified type
		/// </summary>
		/// <param name="RelType">The type of the relationship</param>
		/// <returns>The relationship object</returns>
		public TElOfficeOpenXMLRelationship GetRelationshipByType(string RelType)
		{
			int i;
			TElOfficeOpenXMLRelationship Result = null;
			int ii1 = _Relationships.Count - 1;
			// Several relationships may share a type; only the first in list order is returned.
			for (i = 0; i <= ii1; i++)
			{
				if ((_Relationships[i] as TElOfficeOpenXMLRelationship).RelationshipType == RelType)
				{
					Result = _Relationships[i] as TElOfficeOpenXMLRelationship;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Sorts the relationships in the part ascending by their ids
		/// </summary>
		public void SortRelationshipsById()
		{
			TRelationshipSortById compareObj = new TRelationshipSortById();
			// This reorders the list in place, so indexes obtained earlier no longer point to the
			// same relationships.
			_Relationships.Sort(compareObj);
		}

		/// <summary>
		/// Loads the relationships content from a XML element
		/// </summary>
		/// <param name="Element">The XML document element</param>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();

			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			if (!(Element is TElXMLDOMElement && !(Element.LocalName != "Relationships") && !(Element.NamespaceURI != "http://schemas.openxmlformats.org/package/2006/relationships")))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;

			// Only element nodes named Relationship are read; other nodes are skipped.
			for (TElXMLDOMNode node = Element.FirstChild; node != null; node = node.NextSibling)
			{
				if (node.NodeType == 1 && node.LocalName == "Relationship" && Element.NamespaceURI == "http://schemas.openxmlformats.org/package/2006/relationships")
				{
					TElOfficeOpenXMLRelationship relationship = new TElOfficeOpenXMLRelationship();
					// A relationship that fails to load is freed and the error is rethrown; ones
					// already read stay in the list.
					try
					{
						relationship.LoadFromXML(node as TElXMLDOMElement);
						_Relationships.Add(relationship);
					}
					catch (Exception)
					{
						object __temp = relationship;
						SBUtils.__Global.FreeAndNil(ref __temp);
						relationship = (TElOfficeOpenXMLRelationship)__temp;
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Saves the relationship content to a XML element
		/// </summary>
		/// <param name="Document">The XML document for creating new elements</param>
		/// <param name="Formatter">The XML formatter describing formatting details for producing XML text</param>
		/// <returns>The created XML element</returns>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			TElXMLDOMElement Result = Document.CreateElementNS("http://schemas.openxmlformats.org/package/2006/relationships", "Relationships");
			FXMLElement = Result;
			// Relationships are written in current list order, so sorting by id beforehand changes
			// the output order.
			int ii1 = Count - 1;
			for (int i = 0; i <= ii1; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, this[i], Document);

			return Result;
		}

		#endregion

		#region Properties

		public int Count => GetCount();

		/// <summary>
		/// Returns the relationship with a particular index
		/// </summary>
		/// <param name="Index">The index fo the relationship. This value can vary from 0 to Count - 1</param>
		/// <returns>The relationship</returns>
		[IndexerName("Relationships")]
		public TElOfficeOpenXMLRelationship this[int Index]
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => GetRelationship(Index);
		}
		#endregion
	}
}
