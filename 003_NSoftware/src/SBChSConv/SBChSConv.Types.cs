/*
 * Declares a charset enumeration callback with a ref Stop flag, line and UTF-7 converter states,
 * and the delegate through which a charset library registers itself.
 */
using System;
using List = System.Collections.Generic.List<object>;
using SBChSConvBase;
using SBChSConv;
using SBStrUtils;


namespace SBChSConv
{
	public delegate void TEnumCharsetsProc(String Category, String Description, String Name, String Aliases, Object UserData, ref bool Stop);
	public enum TPlConverterLineState
	{ 
		lsStarted,                   
		lsFinished                   
	}
	public enum TPlUTF7State
	{ 
		usDirect,                    
		usBase64,                    
		usShift                      
	}
	internal delegate void TRegisterCharsetLibrary(TCharsetLibraryRegProc RegistrationProc);
}
