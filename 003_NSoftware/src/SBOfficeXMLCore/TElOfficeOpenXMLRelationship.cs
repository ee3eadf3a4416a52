/*
 * Holds one package relationship (Id, Type, Target, TargetMode) and converts it to and from a
 * Relationship element in the package relationships namespace. Property setters record edits in
 * FModified, while LoadFromXML fills the fields directly after Clear and SaveToXML builds a new
 * element from them. Both load and save keep the element they handled in FXMLElement.
 */
using System;
using System.Runtime.CompilerServices;
using SBOfficeCommon;
using SBXMLCore;

namespace SBOfficeXMLCore
{
	public class TElOfficeOpenXMLRelationship : TElOfficeOpenXMLElement
	{
		#region Fields

		private string FID;

		private string FRelType;

		private string FTarget;

		/// <summary>
		/// Defaults to Internal on construction and on Clear; a load yields External only from an
		/// explicit External attribute.
		/// </summary>
		private TSBOfficeOpenXMLTargetMode FTargetMode;

		#endregion

		#region Private methods

		#region Setters

		/// <summary>
		/// Each setter stores the value and raises FModified, so edits made through the public
		/// properties show up in the modified state.
		/// </summary>
		private void SetID(string Value)
		{
			FID = Value;
			FModified = true;
		}

		private void SetRelType(string Value)
		{
			FRelType = Value;
			FModified = true;
		}

		private void SetTarget(string Value)
		{
			FTarget = Value;
			FModified = true;
		}

		private void SetTargetMode(TSBOfficeOpenXMLTargetMode Value)
		{
			FTargetMode = Value;
			FModified = true;
		}

		#endregion

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes TElOfficeOpenXMLRelationship instance
		/// </summary>
		public TElOfficeOpenXMLRelationship()
		{
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FRelType = SBXMLDefs.__Global.EmptyXMLString;
			FTarget = SBXMLDefs.__Global.EmptyXMLString;
			FTargetMode = TSBOfficeOpenXMLTargetMode.Internal;
		}

		/// <summary>
		/// Frees all the used resources and deinitializes the object
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FRelType);
			SBUtils.__Global.ReleaseString(ref FTarget);

			base.Destroy();
		}

		/// <summary>
		/// Clears the relationship element
		/// </summary>
		public override void Clear()
		{
			// Base state is reset first, then the four fields return to the same defaults the
			// constructor sets.
			base.Clear();

			FID = SBXMLDefs.__Global.EmptyXMLString;
			FRelType = SBXMLDefs.__Global.EmptyXMLString;
			FTarget = SBXMLDefs.__Global.EmptyXMLString;
			FTargetMode = TSBOfficeOpenXMLTargetMode.Internal;
		}

		/// <summary>
		/// Loads the relationship content from a XML element
		/// </summary>
		/// <param name="Element">The XML document element</param>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// Clearing before validation means a rejected element leaves this object emptied
			// rather than holding its previous values.
			Clear();

			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			// Only an element with local name Relationship in the package relationships namespace
			// is accepted; anything else raises a parse error.
			if (!(Element is TElXMLDOMElement && !(Element.LocalName != "Relationship") && !(Element.NamespaceURI != "http://schemas.openxmlformats.org/package/2006/relationships")))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;

			// Fields are assigned directly rather than through the setters, so loading does not
			// itself raise FModified.
			FID = Element["Id"];
			FRelType = Element["Type"];
			FTarget = Element["Target"];
			// Only the exact string External selects External; any other value, including a
			// differently cased one, maps to Internal.
			if (Element["TargetMode"] == "External")
				FTargetMode = TSBOfficeOpenXMLTargetMode.External;
			else
				FTargetMode = TSBOfficeOpenXMLTargetMode.Internal;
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
			TElXMLDOMElement Result = Document.CreateElementNS("http://schemas.openxmlformats.org/package/2006/relationships", "Relationship");
			FXMLElement = Result;
			Result["Id"] = FID;
			Result["Type"] = FRelType;
			Result["Target"] = FTarget;
			// TargetMode is always written, Internal included, so a loaded element without the
			// attribute gains it on save.
			if (FTargetMode == TSBOfficeOpenXMLTargetMode.External)
				Result["TargetMode"] = "External";
			else
				Result["TargetMode"] = "Internal";

			return Result;
		}

		#endregion
		#region Properties

		public string ID
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FID;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetID(value);
		}

		public string RelationshipType
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FRelType;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetRelType(value);
		}

		public string Target
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FTarget;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetTarget(value);
		}

		public TSBOfficeOpenXMLTargetMode TargetMode
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FTargetMode;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetTargetMode(value);
		}
		#endregion
	}
}
