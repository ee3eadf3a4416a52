using System;

using SBBaseClasses;

namespace SBCompoundFile
{

/// <exclude/>
public class EElCompoundFileReadError : EElCompoundFileError
{
	/// <exclude/>
	public EElCompoundFileReadError(string AMessage) : 
			base(AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessage) : 
			base(AErrorCode, AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessage, System.Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <exclude/>
public class EElCompoundFileError : ESecureBlackboxError
{
	/// <exclude/>
	public EElCompoundFileError(string AMessage) : 
			base(AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessage) : 
			base(AErrorCode, AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessage, System.Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}
/// <exclude/>
public class EElCompoundFileWriteError : EElCompoundFileError
{
	/// <exclude/>
	public EElCompoundFileWriteError(string AMessage) : 
			base(AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessage) : 
			base(AErrorCode, AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessage, System.Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileWriteError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}
/// <exclude/>
public class EElCompoundFileStructureError : EElCompoundFileError
{
	/// <exclude/>
	public EElCompoundFileStructureError(string AMessage) : 
			base(AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessage) : 
			base(AErrorCode, AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessage, System.Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		: 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	/// <exclude/>
	public EElCompoundFileStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}
}
