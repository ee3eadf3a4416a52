namespace SBOffice
{
	using System;
	/*Begin region "Public interface"*/
	using SBArrayUtils;
	using SBOfficeCommon;
	using SBOfficePackage;
	using SBOfficeXMLCore;
	using SBUtils;
	
	/// <summary>
	/// Base for views bound to a package; the package link lets a signature handler be attached
	/// through the package instead of being set directly.
	/// </summary>
	public abstract class TElOfficeOpenXMLSignatureView : SBBaseClasses.TSBDisposableBase
	{
		internal protected TElOfficeOpenXMLPackage FPackage;
		internal protected TElOfficeOpenXMLCustomSignatureHandler FSignatureHandler;
		
		/// <summary>
		///         Sets a signature handler attached to the instance.
		///         </summary>
		/// <param name="Value">
		///         A signature handler.
		///         </param>
		internal protected void SetSignatureHandler(TElOfficeOpenXMLCustomSignatureHandler Value) /*throws Exception*/
		{
			// Attaching goes through the package, which is expected to update FSignatureHandler;
			// the view never assigns it itself.
			if (this.FPackage == null)
			{
				throw new SBOfficeCommon.EElOfficeDocumentError(733205, "The signature handler is not attached to a document");
			}
			this.FPackage.AttachSignatureHandlerToSignatureView(Value, this);
		}
		
		public TElOfficeOpenXMLSignatureView(TElOfficeOpenXMLPackage APackage) : base()
		{
			this.FPackage = APackage;
			this.FSignatureHandler = null;
		}
		
		/// <summary>
		///         Destructor.
		///         </summary>
		public override void Destroy()
		{
			// Only the references are cleared; the package and handler are not freed here.
			this.FPackage = null;
			this.FSignatureHandler = null;
			base.Destroy();
		}
		
		/// <summary>
		///         A signature handler attached to the instance.
		///         </summary>
		public TElOfficeOpenXMLCustomSignatureHandler SignatureHandler
		{ 
			get
			{
				return this.FSignatureHandler;
			}
			set
			{
				TElOfficeOpenXMLSignatureView
				_ = this;
				_.SetSignatureHandler(value);
			}

		}

		/// <summary>
		///         A package the instance belongs to.
		///         </summary>
		public TElOfficeOpenXMLPackage Package
		{ 
			get
			{
				return this.FPackage;
			}

		}

	}
	/*End region "Public interface"*/
}
