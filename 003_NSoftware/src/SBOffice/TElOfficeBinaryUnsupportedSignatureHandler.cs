/*
 * A concrete binary signature handler named "Unsupported Binary Signature Handler". Unlike the
 * abstract bases, its metaclass and NewInstance create real objects, so it can be passed to
 * RegisterSecurityHandler and handed out by GetBinarySignatureHandler.
 */
using System;
using SBConstants;
using SBUtils;
using SBOfficeCommon;
using SBOfficePackage;

namespace SBOffice
{
	public class TElOfficeBinaryUnsupportedSignatureHandler : TElOfficeBinaryCustomSignatureHandler 
	{
		/// <summary>
		/// Returns a new handler with no owner; the registry lookups call this on the stored
		/// prototype.
		/// </summary>
		protected internal override TElOfficeCustomSecurityHandler NewInstance() 
		{
			TElOfficeCustomSecurityHandler Result = new TElOfficeBinaryUnsupportedSignatureHandler();
			return Result;
		}

		public override string GetName() 
		{
			string Result = "Unsupported Binary Signature Handler";
			return Result;
		}

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() 
		{
			return TElOfficeBinaryUnsupportedSignatureHandler.MetaClass.Instance;
		}

		public TElOfficeBinaryUnsupportedSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}

		public TElOfficeBinaryUnsupportedSignatureHandler() 
		{
		}


		public class MetaClass : TElOfficeBinaryCustomSignatureHandler.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override Type ActualType() 
			{
				return typeof(TElOfficeBinaryUnsupportedSignatureHandler);
			}

			/// <summary>
			/// Both overloads construct a handler, which RegisterSecurityHandler needs in order to
			/// build its prototype.
			/// </summary>
			public override object @new(SBBaseClasses.TSBComponentBase Owner) 
			{
				return new TElOfficeBinaryUnsupportedSignatureHandler(Owner);
			}

			public override object @new() 
			{
				return new TElOfficeBinaryUnsupportedSignatureHandler();
			}
		}
	}
}
