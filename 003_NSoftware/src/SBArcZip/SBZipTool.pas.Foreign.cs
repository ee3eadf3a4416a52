using System;

// The SBZipUtils declaration that stood at the end of SBArcZip/SBZipTool.pas.cs (moved here unchanged).
namespace SBZipUtils
{
	  internal class EElZipError : SBBaseClasses.ESecureBlackboxError
	  {
	  	 public EElZipError(string AMessage) : base(AMessage)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
		 
		 public EElZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		 {
		 
		 }
	  }
}
