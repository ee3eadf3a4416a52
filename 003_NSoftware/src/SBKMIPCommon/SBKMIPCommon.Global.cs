using System;

namespace SBKMIPCommon
{
	/// <summary>
	/// Parsing-problem kinds as the request loaders name them. Each stands for a load result code
	/// (see SBKMIPConstants.__Global.SB_KMIP_LOAD_RESULT_*).
	/// </summary>
	public enum TSBKMIPParsingError
	{
		peNotSupported = 2,
		peInvalidField = 3,
		peInvalidValue = 5
	}

	/// <summary>Load result codes under the names the encrypt/decrypt request loaders use.</summary>
	public enum ELoadResult
	{
		lrUnexpectedContent = 2,
		lrDuplicateElements = 3,
		lrInvalidData = 5
	}

	/// <summary>Structure problems of a node (load result codes).</summary>
	public enum TSBKMIPEncodingStructureParsingError
	{
		eseUnknownItem = 2,
		eseDuplicateItem = 3,
		eseMandatoryItemMissing = 4
	}

	/// <summary>Value problems of a node (load result codes).</summary>
	public enum TSBKMIPValueParsingError
	{
		vpeSemanticError = 5
	}

	public partial class __Global
	{
		/// <summary>
		/// Reports a problem met while loading a KMIP structure. In liberal mode the problem is
		/// recorded (the latest one wins) and loading goes on; otherwise it is raised as EElKMIPError
		/// with the code.
		/// </summary>
		public static void ParsingError(int ErrorCode, string ErrorMessage, bool LiberalMode, ref int LoadResult, ref string LoadErrorMessage)
		{
			if (!LiberalMode)
			{
				throw new SBKMIPConstants.EElKMIPError(ErrorCode, ErrorMessage);
			}
			LoadResult = ErrorCode;
			LoadErrorMessage = ErrorMessage;
		}

		public static void ParsingError(TSBKMIPParsingError ErrorCode, string ErrorMessage, bool LiberalMode, ref int LoadResult, ref string LoadErrorMessage)
		{
			ParsingError((int)ErrorCode, ErrorMessage, LiberalMode, ref LoadResult, ref LoadErrorMessage);
		}

		public static void ParsingError(ELoadResult ErrorCode, string ErrorMessage, bool LiberalMode, ref int LoadResult, ref string LoadErrorMessage)
		{
			ParsingError((int)ErrorCode, ErrorMessage, LiberalMode, ref LoadResult, ref LoadErrorMessage);
		}

		public static void ParsingError(SBKMIPEnumerations.TElKMIPResultStatus ErrorCode, string ErrorMessage, bool LiberalMode, ref int LoadResult, ref string LoadErrorMessage)
		{
			ParsingError((int)ErrorCode, ErrorMessage, LiberalMode, ref LoadResult, ref LoadErrorMessage);
		}

		/// <summary>
		/// Writes a key value to the dumper as its node tree. A value that cannot be saved (it is
		/// incomplete) is named by its class instead.
		/// </summary>
		public static void DumperKMIPKeyValue(SBDumper.TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, TElKMIPKeyValue Value)
		{
			if (SBDumper.__Global.Dumper == null || Value == null)
				return;
			SBKMIPEncodingCommon.TElKMIPNode Node = new SBKMIPEncodingCommon.TElKMIPNode();
			try
			{
				Value.SaveToNode(Node);
			}
			catch (Exception E)
			{
				SBDumper.__Global.Dumper.WriteString(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, Value.GetType().Name + " (not complete: " + E.Message + ")");
				return;
			}
			SBKMIPEncodingCommon.__Global.DumperKMIPNode(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, Node);
		}

		/// <summary>Writes a managed object to the dumper as its node tree (or names it when incomplete).</summary>
		public static void DumperKMIPObject(SBDumper.TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, TElKMIPObject Value)
		{
			if (SBDumper.__Global.Dumper == null)
				return;
			if (Value == null)
			{
				SBDumper.__Global.Dumper.WriteString(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, "Object: none");
				return;
			}
			SBKMIPEncodingCommon.TElKMIPNode Node = new SBKMIPEncodingCommon.TElKMIPNode();
			try
			{
				Value.SaveToNode(Node);
			}
			catch (Exception E)
			{
				SBDumper.__Global.Dumper.WriteString(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, Value.GetType().Name + " (not complete: " + E.Message + ")");
				return;
			}
			SBKMIPEncodingCommon.__Global.DumperKMIPNode(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, Node);
		}

		/// <summary>Writes each set credential of the list as its node tree; unset ones are skipped.</summary>
		public static void DumperKMIPCredentials(SBDumper.TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, TElKMIPCredentialList Value)
		{
			if (SBDumper.__Global.Dumper == null || Value == null)
				return;
			SBDumper.__Global.Dumper.WriteString(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, "Credentials: " + Value.Count.ToString());
			for (int i = 0; i < Value.Count; i++)
			{
				if (Value[i] == null || !Value[i].IsSet())
					continue;
				SBKMIPEncodingCommon.TElKMIPNode Node = new SBKMIPEncodingCommon.TElKMIPNode();
				Value[i].SaveToNode(Node);
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, Node);
			}
		}
	}
}

namespace SBKMIPEnumerations
{
	/// <summary>Load result codes under the names some batch-item loaders use.</summary>
	public enum TElKMIPResultStatus
	{
		rsUnknownField = 2,
		rsDuplicateField = 3,
		rsInvalidMessage = 5
	}
}

namespace SBKMIPConstants
{
	public partial class __Global
	{
		/// <summary>Load result codes (KMIP_LRES_*), the same values as SB_KMIP_LOAD_RESULT_*.</summary>
		public const int KMIP_LRES_SUCCESS = 1;
		public const int KMIP_LRES_EXTRA_FIELD = 2;
		public const int KMIP_LRES_DUPLICATE_TAGS = 3;
		public const int KMIP_LRES_INVALID_ENUM = 4;
		public const int KMIP_LRES_INVALID_FIELD = 5;
	}
}
