/*
 * Defines small processing units, each deriving from TElSwSBaseProcessingUnit and overriding
 * Process. Process reads and writes a shared ArrayList stack through the SwSPush/SwSPop helpers
 * and records outcomes on the license object from SwSGetLicense. In SB_SWS_C_6AA379E8, each
 * integer returned by InvokeSwSProcessingUnit is passed as the first argument of the next call, so
 * units run as a chain driven by those values. Some units only return a constant. Others compare
 * popped values with G_SwSID-derived constants, collect package, edition or executable lists into
 * the license, or decide from flags gathered earlier; failed checks OR bits into
 * FValidationFailures.
 */
using System;

using SBTypes;
using SBStrUtils;
using SBLists;
using SBEncoding;

namespace SBUtils
{
	/// <summary>
	/// Unit that touches neither the stack nor the license and always yields 20.
	/// </summary>
	internal class SB_SWS_C_332FFC99 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			
			Result = 20;
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_332FFC99);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_332FFC99();
		 }
      }
      
      /// <summary>
      /// Hands back the shared singleton, so every instance of this unit reports the same MetaClass
      /// object.
      /// </summary>
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	/// <summary>
	/// Constant unit yielding 80; the stack is left as it is.
	/// </summary>
	internal class SB_SWS_C_C2EDAF3F : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			Result = 80;
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_C2EDAF3F);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_C2EDAF3F();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	/// <summary>
	/// Constant unit yielding 69.
	/// </summary>
	internal class SB_SWS_C_90A1C8A0 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			
			Result = 69;
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_90A1C8A0);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_90A1C8A0();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
	};

	/// <summary>
	/// Constant unit yielding 104.
	/// </summary>
	internal class SB_SWS_C_7B1E9F19 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			Result = 104;
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_7B1E9F19);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_7B1E9F19();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	internal class SB_SWS_C_F08C0DF4 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			Result = 59;
			// Pushes 256 without popping anything, so the stack grows by one entry on each run.
			__Global.SwSPushInteger(Stack, 256);
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_F08C0DF4);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_F08C0DF4();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};
	

	internal class SB_SWS_C_C27DF535 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			try
			{
				// Pops a string, hex-decodes it with Base16DecodeString and pushes the bytes. If
				// the decode throws, the string has already been popped and nothing is pushed; the
				// exception is swallowed and the result becomes 1 instead of 33.
				__Global.SwSPushByteArray(Stack, SBEncoding.__Global.Base16DecodeString(__Global.SwSPopString(Stack)));
				Result = 33;
			}
			catch (System.Exception)
			{
				Result = 1;
			}
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_C27DF535);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_C27DF535();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	internal class SB_SWS_C_E099C5B2 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			TElSwSLicenseInformation LI;
			
			// The popped integer must equal 39815 XOR G_SwSID, cast to int. Any other value sets
			// bit 128 of FValidationFailures and yields 55 instead of 48.
			if (__Global.SwSPopInteger(Stack) == (int) (39815u ^ __Global.G_SwSID))
			{
				Result = 48;
			}
			else
			{
				Result = 55;
				LI = __Global.SwSGetLicense();
				LI.FValidationFailures = LI.FValidationFailures | 128;
			}
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_E099C5B2);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_E099C5B2();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	internal class SB_SWS_C_EDF7F8B8 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int i;
			int elCount;
			int Result;
			
			// The popped count is XORed with 46 and capped at 16, so at most 16 byte arrays are
			// taken. For example, a popped 44 gives 44^46 = 2, and a negative result skips the
			// loop.
			elCount = (int)Math.Min(__Global.SwSPopInteger(Stack) ^ 46, 16);
			
			// Each popped array is appended to FExecutables with no duplicate check, in the order
			// they come off the stack.
			for (i = elCount; i > 0; --i)
			{
				(__Global.SwSGetLicense().FExecutables as TElByteArrayList).Add(__Global.SwSPopByteArray(Stack));
			}
			
			Result = 60;
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_EDF7F8B8);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_EDF7F8B8();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	internal class SB_SWS_C_ED25F961 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			Result = 35;
			
			Int64 Value;
			Int64 LPackage;
			TElSwSLicenseInformation LI;
			int i;
			bool Found;
			
			// The included list is filled before the excluded one, so the included block must sit
			// above the excluded block on the stack.
			LI = __Global.SwSGetLicense();
			
			// ensure that we have a package number, signified by a preceding 5
			Value = __Global.SwSPopInteger(Stack);
			
			// A positive Value counts itself, so the loop pops Value - 1 numbers. For example, 3
			// pops two package numbers and 1 pops none.
			if (Value > 0)
			{
				for (; Value > 1; --Value)
				{
					LPackage = __Global.SwSPopInteger(Stack);
					Found = false;
					
					// The linear search keeps FIncludedPackages free of duplicates. Values are
					// compared as Int64 but stored narrowed to int.
					for (i = 0; i < LI.FIncludedPackages.Count; i++)
					{
						if ((Int64) LI.FIncludedPackages[i] == LPackage)
						{
							Found = true;
							break;
						}
					}
					
					if (!Found)
					{
						LI.FIncludedPackages.Add((int) LPackage);
					}
				}
			}
			else
			{
				// A zero or negative Value means a marker integer follows. Only 5 is accepted, and
				// it adds package 0. Anything else sets bit 1 and makes the result 55, but the
				// excluded block is still read so the stack stays consistent.
				Value = __Global.SwSPopInteger(Stack);
				
				if (Value != 5)
				{
					Result = 55;
					LI.FValidationFailures = LI.FValidationFailures | 1;
				}
				else
				{
					LI.FIncludedPackages.Add(0);
				}
			}
			
			// ensure that we have a package number, signified by a preceding 5
			Value = __Global.SwSPopInteger(Stack);
			
			// Excluded packages follow the same layout. A failure here sets the same bit 1 and
			// yields 55 even if the included block passed.
			if (Value > 0)
			{
				for (; Value > 1; --Value)
				{
					LPackage = __Global.SwSPopInteger(Stack);
					Found = false;
					
					for (i = 0; i < LI.FExcludedPackages.Count; i++)
					{
						if ((Int64) LI.FExcludedPackages[i] == LPackage)
						{
							Found = true;
							break;
						}
					}
					
					if (!Found)
					{
						LI.FExcludedPackages.Add((int) LPackage);
					}
				}
			}
			else
			{
				Value = __Global.SwSPopInteger(Stack);
				
				if (Value != 5)
				{
					Result = 55;
					LI.FValidationFailures = LI.FValidationFailures | 1;
				}
				else
				{
					LI.FExcludedPackages.Add(0);
				}
			}
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_ED25F961);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_ED25F961();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	internal class SB_SWS_C_BD5D8394 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			TElSwSLicenseInformation LI;
			
			// Same check as the 39815 unit, but with 34876; failure sets bit 2, success yields 15.
			if (__Global.SwSPopInteger(Stack) == (int) (34876u ^ __Global.G_SwSID))
			{
				Result = 15;
			}
			else
			{
				Result = 55;
				LI = __Global.SwSGetLicense();
				LI.FValidationFailures = LI.FValidationFailures | 2;
			}
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_BD5D8394);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_BD5D8394();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	internal class SB_SWS_C_DC4A68F6 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			Result = 25;
			
			Int64 Value;
			Int64 LEdition;
			TElSwSLicenseInformation LI;
			int i;
			bool Found;
			
			// Mirrors the package unit for editions. Failures set bit 2 instead of bit 1, and the
			// result without failure is 25.
			LI = __Global.SwSGetLicense();
			
			// ensure that we have an edition number, signified by a preceding 5
			Value = __Global.SwSPopInteger(Stack);
			
			if (Value > 0)
			{
				for (; Value > 1; --Value)
				{
					LEdition = __Global.SwSPopInteger(Stack);
					Found = false;
					
					for (i = 0; i < LI.FIncludedEditions.Count; i++)
					{
						if ((Int64) LI.FIncludedEditions[i] == LEdition)
						{
							Found = true;
							break;
						}
					}
					
					if (!Found)
					{
						LI.FIncludedEditions.Add((int) LEdition);
					}
				}
			}
			else
			{
				// A 5 marker adds edition 0. SB_SWS_C_787AF4F1 treats 0 in FIncludedEditions as
				// accepting any edition.
				Value = __Global.SwSPopInteger(Stack);
				
				if (Value != 5)
				{
					Result = 55;
					LI.FValidationFailures = LI.FValidationFailures | 2;
				}
				else
				{
					LI.FIncludedEditions.Add(0);
				}
			}
			
			// ensure that we have an edition number, signified by a preceding 5
			Value = __Global.SwSPopInteger(Stack);
			
			if (Value > 0)
			{
				for (; Value > 1; --Value)
				{
					LEdition = __Global.SwSPopInteger(Stack);
					Found = false;
					
					for (i = 0; i < LI.FExcludedEditions.Count; i++)
					{
						if ((Int64) LI.FExcludedEditions[i] == LEdition)
						{
							Found = true;
							break;
						}
					}
					
					if (!Found)
					{
						LI.FExcludedEditions.Add((int) LEdition);
					}
				}
			}
			else
			{
				// A 5 marker here adds 0 to FExcludedEditions, which SB_SWS_C_787AF4F1 treats as
				// rejecting every edition.
				Value = __Global.SwSPopInteger(Stack);
				
				if (Value != 5)
				{
					Result = 55;
					LI.FValidationFailures = LI.FValidationFailures | 2;
				}
				else
				{
					LI.FExcludedEditions.Add(0);
				}
			}
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_DC4A68F6);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_DC4A68F6();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	internal class SB_SWS_C_A64EE583 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			TElSwSLicenseInformation LI;
			
			// Constant 37137 with failure bit 1; success yields 62.
			if (__Global.SwSPopInteger(Stack) == (int) (37137u ^ __Global.G_SwSID))
			{
				Result = 62;
			}
			else
			{
				Result = 55;
				LI = __Global.SwSGetLicense();
				LI.FValidationFailures = LI.FValidationFailures | 1;
			}
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_A64EE583);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_A64EE583();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	/// <summary>
	/// Replays values from a copy of the stack onto the live stack in the layouts other units pop,
	/// runs further units on both stacks, then compares a byte array taken at the start with one
	/// taken at the end.
	/// </summary>
	internal class SB_SWS_C_6AA379E8 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			ArrayList LTemp;
			Int64[] IntBuf = new Int64[16];
			int i;
			// Starts at 4. Each InvokeSwSProcessingUnit call receives the current Result and its
			// return value replaces it, so reordering the calls changes every value passed on.
			int Result = 4;
			
			LTemp = new ArrayList();
			try
			{
				// Work is done on a copy so values can be popped from LTemp in a different order
				// than they are pushed onto Stack. The finally block clears and frees the copy
				// even if a step throws.
				__Global.SwSCopyStack(Stack, LTemp);
				
				byte[] LCurrBytes;
				byte[] LNewBytes;
				
				// This tick count goes onto Stack first, beneath every value pushed onto Stack
				// afterwards.
				__Global.SwSPushInteger(Stack, __Global.GetTickCount());
				// The topmost byte array of the copy is kept for the comparison at the end.
				LCurrBytes = __Global.SwSPopByteArray(LTemp);
				
				// pop to the buffer
				for (i = 0; i <= 15; ++i)
				{
					// The first integer popped lands in IntBuf[15] and the sixteenth in IntBuf[0].
					// Later steps use these as element counts or push them back as plain values.
					IntBuf[15 - i] = __Global.SwSPopInteger(LTemp);
				}
				
				// IntBuf[15] byte arrays move to Stack, then the count is pushed XORed with 46.
				// SB_SWS_C_EDF7F8B8 XORs it with 46 again to recover it; for example, 3 is pushed
				// as 45.
				for (i = (int)(IntBuf[15] - 1); i >= 0; --i)
				{
					__Global.SwSPushByteArray(Stack, __Global.SwSPopByteArray(LTemp));
				}

				__Global.SwSPushInteger(Stack, IntBuf[15] ^ 46);

				Result = __Global.InvokeSwSProcessingUnit(Result, Stack);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);
				
				// Rebuilds a list block in the layout SB_SWS_C_ED25F961 and SB_SWS_C_DC4A68F6 pop.
				// A positive count moves count - 1 integers; otherwise one integer is moved for
				// those units to check against 5. The count goes last so it is popped first.
				if (IntBuf[14] > 0)
				{
					for (i = (int)(IntBuf[14] - 2); i >= 0; --i)
					{
						__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
					}
				}
				else
				{
					__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
				}
				
				__Global.SwSPushInteger(Stack, IntBuf[14]);
				
				// The IntBuf[12] block is pushed after the IntBuf[14] block, so a consumer popping
				// two blocks reads IntBuf[12]'s first.
				if (IntBuf[12] > 0)
				{
					for (i = (int)(IntBuf[12] - 2); i >= 0; --i)
					{
						__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
					}
				}
				else
				{
					__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
				}
				
				__Global.SwSPushInteger(Stack, IntBuf[12]);

				Result = __Global.InvokeSwSProcessingUnit(Result, Stack);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);
				
				// Second pair of list blocks, for IntBuf[10] and IntBuf[8], with the same layout
				// and ordering.
				if (IntBuf[10] > 0)
				{
					for (i = (int)(IntBuf[10] - 2); i >= 0; --i)
					{
						__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
					}
				}
				else
				{
					__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
				}
				
				__Global.SwSPushInteger(Stack, IntBuf[10]);
				
				if (IntBuf[8] > 0)
				{
					for (i = (int)(IntBuf[8] - 2); i >= 0; --i)
					{
						__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
					}
				}
				else
				{
					__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
				}
				
				__Global.SwSPushInteger(Stack, IntBuf[8]);
				
				Result = __Global.InvokeSwSProcessingUnit(Result, Stack);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);
				
				// Four byte arrays are moved, each followed by one of IntBuf[6], [5], [4], [3] as
				// a plain value, so each value ends up directly above its array.
				__Global.SwSPushByteArray(Stack, __Global.SwSPopByteArray(LTemp));
				__Global.SwSPushInteger(Stack, IntBuf[6]);
				
				__Global.SwSPushByteArray(Stack, __Global.SwSPopByteArray(LTemp));
				__Global.SwSPushInteger(Stack, IntBuf[5]);
				
				__Global.SwSPushByteArray(Stack, __Global.SwSPopByteArray(LTemp));
				__Global.SwSPushInteger(Stack, IntBuf[4]);
				
				__Global.SwSPushByteArray(Stack, __Global.SwSPopByteArray(LTemp));
				__Global.SwSPushInteger(Stack, IntBuf[3]);

				Result = __Global.InvokeSwSProcessingUnit(Result, Stack);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);

				// Unlike the earlier blocks, nothing moves here when IntBuf[2] or IntBuf[1] is
				// zero or negative. Both counts are then pushed, followed by the integer pairs and
				// finally IntBuf[0].
				if (IntBuf[2] > 0)
				{
					for (i = (int)(IntBuf[2] - 2); i >= 0; --i)
					{
						__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
					}
				}
				if (IntBuf[1] > 0)
				{
					for (i = (int)(IntBuf[1] - 2); i >= 0; --i)
					{
						__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
					}
				}
				
				__Global.SwSPushInteger(Stack, IntBuf[2]);
				__Global.SwSPushInteger(Stack, IntBuf[1]);
				// Each iteration moves two integers, so IntBuf[0] = 3 moves six.
				for (i = (int)(IntBuf[0] - 1); i >= 0; --i)
				{
					__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
					__Global.SwSPushInteger(Stack, __Global.SwSPopInteger(LTemp));
				}
				
				__Global.SwSPushInteger(Stack, IntBuf[0]);
				
				// One call on Stack is followed by five on LTemp, each passing on the previous
				// return value.
				Result = __Global.InvokeSwSProcessingUnit(Result, Stack);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);
				Result = __Global.InvokeSwSProcessingUnit(Result, LTemp);

				// If CompareMem reports that this array differs from the one taken at the start,
				// the result is forced to 3, whatever the calls returned.
				LNewBytes = __Global.SwSPopByteArray(LTemp);
				
				if (!__Global.CompareMem(LNewBytes, LCurrBytes))
				{
					Result = 3;
				}
			}
			finally
			{
				// LTemp is cleared before it is freed. FreeAndNil takes an object by reference,
				// hence the round trip through LTempObj.
				__Global.SwSClearStack(LTemp);
				object LTempObj = LTemp;
				__Global.FreeAndNil(ref LTempObj);
				LTemp = (ArrayList) LTempObj;
			}
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_6AA379E8);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_6AA379E8();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};

	internal class SB_SWS_C_EE64C788 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			TElSwSLicenseInformation LI;
			int Result = 55;
			
			LI = __Global.SwSGetLicense();
			
			// Returns 55 unless FKeyVersion is 2, FMagic matches the decoded constant under
			// CompareContent, TickDiff of FT1 and FT2 is at most 40000 (40001 fails), and earlier
			// units recorded no failure bits.
			if (LI.FKeyVersion != 2 ||
				!__Global.CompareContent(LI.FMagic, SBEncoding.__Global.Base16DecodeString("63306E4E347434")) ||
				__Global.TickDiff((UInt32) LI.FT1, (UInt32) LI.FT2) > 40000 ||
				LI.FValidationFailures != 0)
			{
				return Result;
			}
	
			Result = 37;
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_EE64C788);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_EE64C788();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
	};
	
	internal class SB_SWS_C_787AF4F1 : TElSwSBaseProcessingUnit
	{
		
		public override int Process(ArrayList Stack)
		{
			TElSwSLicenseInformation LI;
			int LMod;
			int LEd;
			DateTime LDT;
			Boolean LFound;
			String LExe;
			int i;
			String LProd = null;
			Boolean b;
			int Result = 55;
			
			LI = __Global.SwSGetLicense();
			
			// Same timing and failure-flag gate as SB_SWS_C_EE64C788, yielding 55. Key version and
			// magic are not rechecked here.
			if (__Global.TickDiff((UInt32) LI.FT1, (UInt32) LI.FT2) > 40000 ||
				LI.FValidationFailures != 0)
			{
				return Result;
			}
			
			// StrToIntDef on the literal "20" gives 20. That version must be in FIncludedVersions
			// and absent from FExcludedVersions, otherwise the result is 63.
			LMod = SBStrUtils.__Global.StrToIntDef("20", -1);
			if (LI.FIncludedVersions.FirstIndexOf(LMod) < 0 ||
				LI.FExcludedVersions.FirstIndexOf(LMod) >= 0)
			{
				Result = 63;
				return Result;
			}
			
			// Edition 2 passes if it or wildcard 0 is included, and fails with 8 if either 2 or 0
			// is excluded. For example, included {0} with excluded {} passes.
			LEd = 2;
			if ((LI.FIncludedEditions.FirstIndexOf(LEd) < 0 &&
				LI.FIncludedEditions.FirstIndexOf(0) < 0) ||
				(LI.FExcludedEditions.FirstIndexOf(LEd) >= 0 ||
				LI.FExcludedEditions.FirstIndexOf(0) >= 0))
			{
				Result = 8;
				return Result;
			}
			
			// An empty date disables its bound. A start later than now, or an end earlier than
			// now, yields 24.
			LDT = __Global.DateTimeUtcNow();
			if ((!__Global.IsEmptyDateTime(LI.FUseFromTime) && 
				__Global.DateTimeAfter(LI.FUseFromTime, LDT)) ||
				(!__Global.IsEmptyDateTime(LI.FUseToTime) &&
				__Global.DateTimeBefore(LI.FUseToTime, LDT)))
			{
				Result = 24;
				return Result;
			}

			// Reached, and FCachedBuiltTime updated, only after the version, edition and date
			// checks have passed.
			LI.FCachedBuiltTime = __Global.UTCNow();
			
			// An empty FExecutables list skips this check. Otherwise at least one entry must
			// match, or the result is 13.
			if ((LI.FExecutables as TElByteArrayList).Count > 0)
			{
				LFound = false;
				for (i = 0; i < (LI.FExecutables as TElByteArrayList).Count; i++)
				{
					LExe = SBStrUtils.__Global.UTF8ToStr((LI.FExecutables as TElByteArrayList)[i]);
					
					// Only entries not starting with "ns:" refresh LProd from SB_SWS_C_787AF4F2.
					// If that call throws, the exception is swallowed and LProd becomes an empty
					// string.
					b = SBStrUtils.__Global.StringStartsWith(LExe, "ns:");
					
					if (!b)
					{
						try
						{
							LProd = __Global.SB_SWS_C_787AF4F2();
						}
						catch (Exception)
						{
							LProd = "";
						}
					}

					// The first entry that SameText finds equal to LProd ends the search.
					if (SBStrUtils.__Global.SameText(LProd, LExe))
					{
						LFound = true;
						break;
					}
				}
				
				if (!LFound)
				{
					Result = 13;
					return Result;
				}
			}
			
			// 36 is returned only after every check above has passed.
			Result = 36;
			
			return Result;
		}
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_787AF4F1);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_787AF4F1();
		 }
      }
      
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};
	
	internal class SB_SWS_C_962B2E08 : TElSwSBaseProcessingUnit
	{
		
		
		public override int Process(ArrayList Stack)
		{
			int Result;
			
			// Pushes the value from SBRndGenerate(65535) and pops it at once, so the stack ends as
			// it began. The unit then returns -1.
			__Global.SwSPushInteger(Stack, (Int64)SBRandom.__Global.SBRndGenerate(65535));
			__Global.SwSPopInteger(Stack);
			
			Result = -1;
			
			return Result;
		}

      
      
      
      public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
      {
		 public static readonly MetaClass Instance;
		 
		 protected MetaClass()
		 {
		 }
		 
		 static MetaClass()
			{
				Instance = new MetaClass();
			}
	
		 public override System.Type ActualType()
		 {
			return typeof(SB_SWS_C_962B2E08);
		 }
	
		 public override object @new()
		 {
			return new SB_SWS_C_962B2E08();
		 }
      }
      
      /// <summary>
      /// Like every unit here, returns the nested singleton instead of building a metaclass per
      /// call.
      /// </summary>
      public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() {
        return MetaClass.Instance;
      }
      
	};
}
