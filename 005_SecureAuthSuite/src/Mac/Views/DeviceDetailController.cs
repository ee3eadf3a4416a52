using AppKit;
using Foundation;
using IRP.Common;
using Microsoft.EntityFrameworkCore;
using NLog;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Utilities;
using Secure.Auth.Suite.Mac.Views.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CertificateStatus = Secure.Auth.Suite.Common.Models.Data.CertificateStatus;
using Profile = Secure.Auth.Suite.Common.Models.Data.Profile;

namespace Secure.Auth.Suite.Mac.Views
{

	/// <summary>
	/// Device Detail Controller - manages the detail view functionality for mobile device
	/// access provisioning.
	/// </summary>
    [Register("DeviceDetailController")]
	public class DeviceDetailController : BaseController
	{

		/// <summary>
		/// Factory method to create a new DeviceDetailController from the Main.storyboard.
		/// </summary>
		/// <returns>The new DeviceDetailController instance.</returns>
        public static DeviceDetailController NewInstance()
        {
			return NSStoryboard.FromName("Main", null).
				               InstantiateControllerWithIdentifier("DeviceDetailCtrl") as DeviceDetailController;
        }

		/// <summary>
		/// The current mobile device for which the details are being displayed.
		/// </summary>
		SessionDevice _currentDevice;

		/// <summary>
		/// Attribute table data source.
		/// </summary>
		AttributesDataSource _attrTableSource;

		/// <summary>
		/// Attribute table delegate.
		/// </summary>
		AttributesTableDelegate _attrTableDelegate;

		/// <summary>
		/// Main constructor.
		/// </summary>
		/// <param name="handle">
		/// For internal use only.
		/// </param>
		public DeviceDetailController (nint handle) : base (handle) { }

		/// <summary>
		/// Perform initializations here.
		/// </summary>
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			// Get the device  to display:
			if(_sharedActions != null){
				// This replaces any device set earlier through SetData with the session user's
				// device for this product.
				_currentDevice = _sharedActions.SessionUser.GetDevice(Common.Models.Data.Product.STRONG_DEVICE_AUTHENTICATION);
			}

			// Prepare the attributes table:
			this.TblDeviceAttributes.RowHeight = 64;
			this.TblDeviceAttributes.BackgroundColor = NSColor.Clear;
            this.TblDeviceAttributes.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			this.DisplayDetails ();
		}
		/// <summary>
		/// This method is called when the controller is to be displayed.
		/// In this case, hand over the Mobile Device object is to be displayed.
		/// </summary>
		/// <param name="data">The device to be displayed (object).</param>
		public override void SetData (object data)
		{
			if (data != null) {

				// Data of any other type leaves the previously shown device in place.
				SessionDevice device = data as SessionDevice;
				if (device != null) {
					this._currentDevice = device;
				}
			}

			// An IRP.Client passed as data starts a sync instead of a plain refresh. The early
			// return skips DisplayDetails because the sync redisplays the details itself.
			if (data is IRP.Client){
				this.OnSyncClicked (null);
				return;
			} if (this.ViewLoaded) {
				this.DisplayDetails ();
			}
		}
		/// <summary>
		/// Syncs device configuration with IRP server
		/// </summary>
		void SyncDeviceConfiguration()
        {            
			try
			{
				BaseController.log.Info("Device configuration sync started...");       
				// Contact the IRP Server and get this device detail:
				Node node = _sharedActions.IrpClient.GetNode(_currentDevice.DeviceId, false);
				// The server node status is converted to the local model, given the device's
				// current status.
				DeviceStatus devStatus = node.Status.ToDbModel(_currentDevice.Status);
             
				// The device status is written only when the server value differs from the local
				// one.
				if(devStatus != _currentDevice.Status)
                {
					_currentDevice.UpdateStatus(devStatus);
                }

				// Update certificate status
				SyncCertStatusFromServer();	
                
               // reload data
				RunOnUi(() => DisplayDetails());
				BaseController.log.Info(String.Format("Device configuration synced successfully: {0} | {1}", node.Status, devStatus));
           
				// Notify that everything went well
				_sharedActions.DisplayToast(ToastType.SUCCESS, Resources.DeviceSyncSuccess);           
			}
			catch(Exception ex)
			{
				ex.PrintIrpFailureInfo(BaseController.log);
				_sharedActions.DisplayToast(ToastType.ERROR, Resources.ErrDeviceSync, ex.GetErrorMessage());
				BaseController.log.Error(ex, "Unable to sync device configuration");
			}
			// This sits outside the try block, so the client disconnects after both a successful
			// and a failed sync.
			_sharedActions.IrpClient.Disconnect();
        }
        
		/// <summary>
		/// Verifies the certificate status from IRP server
		/// </summary>
		void SyncCertStatusFromServer()
        {
            SessionCertificate sessionCert = _currentDevice.GetLatestCertificate();                        
            System.Security.Cryptography.X509Certificates.X509Certificate2 cert = sessionCert?.XCertificate;

            // With no local certificate there is nothing to compare against, so the server is not
            // queried.
            if (cert == null) { return; }

			BaseController.log.Info("Syncing certificate status for " + _currentDevice.DeviceId);
			try
			{
				IRP.Common.Certificate irpCert = _sharedActions.IrpClient.GetCertificate(default(DateTime), 
				                                                                         _currentDevice.DeviceId, 
				                                                                         false);     
				BaseController.log.Info(String.Format("Certificate sync completed, " + 
				                                     "obtained status {0}", irpCert?.Status));   
				System.Security.Cryptography.X509Certificates.X509Certificate2 remoteCert = irpCert?.XCert;   

				// If the certificate is current
				if (remoteCert != null 
				    && remoteCert.SerialNumber == cert.SerialNumber 
				    && remoteCert.ComputeDNHash(true) == sessionCert.Certificate.IssuerDNHash
				    && sessionCert.Certificate.Status != CertificateStatus.EXPIRED)
				{
					// Sync status: REVOKED/VALID from server, otherwise keep the local status
					CertificateStatus status = irpCert.Status == IRP.Common.Enumerator.CertificateStatus.REVOKED ? CertificateStatus.REVOKED : irpCert.Status == IRP.Common.Enumerator.CertificateStatus.ISSUED ? CertificateStatus.VALID : sessionCert.Certificate.Status;                    
					// The store is written only on a real change.
					if(status != sessionCert.Certificate.Status)
					{
						sessionCert.UpdateStatus(status);
					}
				}	
			}
			catch (Exception ex)
			{
				BaseController.log.Error(ex, "Failed to get certificate [" + _currentDevice.DeviceId + "] during device sync");
				ex.PrintIrpFailureInfo(BaseController.log);
				// The server reports a missing certificate only through this message text. In that
				// case the local certificate is treated as revoked, and other errors leave it
				// unchanged.
				if(ex.GetErrorMessage().Contains("does not exist or request invalid"))
				{
					sessionCert.UpdateStatus(CertificateStatus.REVOKED);							
				}
			}
		}
        
		/// <summary>
		/// Displays the device and certificate details.
		/// </summary>
		void DisplayDetails ()
		{
			// The sync button stays hidden while the details are filled in, so it cannot be
			// clicked during the refresh.
			this.BtnSyncConfiguration.Hide ();
			this.ImgLoading.Show ();
			// Set device informaton:
			SetDeviceInformation();                       
            SetCeritificateInformation();            
			this.ImgLoading.Hide ();
			this.BtnSyncConfiguration.Show ();
			this.VDeviceDetailsHeader.Show ();
			this.TblDeviceAttributes.Show ();
		}

		/// <summary>
		/// Set information about the device
		/// </summary>
		void SetDeviceInformation()
        {
			List<Common.Models.Data.Attribute> attributes = _currentDevice.Attributes;
			// The sort works in place, so the device's own attribute list stays sorted by name
			// afterwards.
			attributes.Sort((Common.Models.Data.Attribute x, Common.Models.Data.Attribute y) => x.Name.CompareTo(y.Name));
            TfDeviceName.SetText(_currentDevice.Device.DeviceName);
            TfDeviceSerialNumber.SetText(String.Format(Resources.DeviceInfoSerialNumber, _currentDevice.DeviceId));
			// The model name falls back to the local machine's model when the attributes hold
			// none.
			TfDeviceModelName.SetText(attributes.GetAttribute("Model Name") ?? SystemInformation.Instance.ModelName); // Get model name from attributes OR system                  
            TfDeviceOwnerName.SetText(String.Format(Resources.DeviceInfoOwner, _sharedActions.SessionUser.UserId));
			_attrTableSource = new AttributesDataSource() { Attributes = attributes};
			_attrTableDelegate = new AttributesTableDelegate (_attrTableSource);
			this.TblDeviceAttributes.DataSource = _attrTableSource;
			this.TblDeviceAttributes.Delegate = _attrTableDelegate;
			this.TblDeviceAttributes.ReloadData ();
        }

		/// <summary>
		/// Set certificate status for the device and displays it along with the certificate information 
		/// (if present)
		/// </summary>
		void SetCeritificateInformation()
        {
            SessionCertificate sessionCert = _currentDevice.GetLatestCertificate();
            
			// If the device is not issued a certificate yet (pending/rejected)
			if (sessionCert == null)
			{
				// A device with no certificate still gets its status panel and actions set up, but
				// the certificate details cannot be opened.
				this.BtnCertificates.Disable ();
				SetStatus();
				return;
			}

            Profile profile = sessionCert.Profile;               

            // TimeSpan.Days truncates toward zero, so the remaining time counts in whole days
            // only. With 2.9 days left this gives 2; with 12 hours left it gives 0, so a
            // certificate in its last day is already treated as expired.
            int expirationDays = (sessionCert.ValidTo - DateTime.UtcNow).Days;
			if (expirationDays <= 0)
			{
                // Update certificate status
				if (_currentDevice.Status != DeviceStatus.EXPIRED)
                {
					BaseController.log.Info(String.Format("Device certificate has expired on {0}", sessionCert.ValidTo));
					_currentDevice.UpdateStatus(DeviceStatus.EXPIRED);
					sessionCert.UpdateStatus(CertificateStatus.EXPIRED);
                }                                 
			}
			else if(expirationDays <= profile.RenewalThreshold)
			{
				if(_currentDevice.Status != DeviceStatus.EXPIRING)
				{
					BaseController.log.Info(String.Format("Device certificate is about to expire on {0}", sessionCert.ValidTo));
					_currentDevice.UpdateStatus(DeviceStatus.EXPIRING);                    
				}                
			}
			else 
			{                
                if(_currentDevice.Status != DeviceStatus.ACTIVE){
                    _currentDevice.UpdateStatus(DeviceStatus.ACTIVE);
                }                
			}

            var cert = sessionCert.XCertificate;
            var cn = cert.CommonName(false);
            var email = cert.Email(false);
            var userId = cert.UserId(false);
            var org = cert.Organization(false);
            var orgUnit = cert.OrganizationUnit(false);
            var country = cert.Country(false);
            var locality = cert.Locality(false);
            var issuerCN = cert.CommonName(true);
            var issuerOrg = cert.Organization(true);
            var issuerOrgUnit = cert.OrganizationUnit(true);
            var issuerCountry = cert.Country(true);
            var issuerLocality = cert.Locality(true);
            // The date is day first and the time fields are not zero-padded, for example
            // 05/03/2024 3:7:9 PM.
            var validFrom = cert.ValidFrom().ToLocalTime().ToString("dd/MM/yyyy h:m:s tt");
            var validTo = cert.ValidTo().ToLocalTime().ToString("dd/MM/yyyy h:m:s tt");
            var dnsName = cert.DNSName(false);
            var rfc822Name = cert.RFC822Name(false);
            var upn = cert.UPN(false);
            var serialNumber = cert.SerialNumber;
            // A locally stored REVOKED status is kept as it is; any other status is worked out
            // again from the X.509 certificate and its trusted authorities. This keeps a
            // revocation from being lost on the next display.
            CertificateStatus status = sessionCert.Certificate.Status == CertificateStatus.REVOKED ? sessionCert.Certificate.Status : cert.GetStatus(0,sessionCert.TrustedAuthorities);

			// Update device status
			if(status == CertificateStatus.REVOKED)
			{
				_currentDevice.UpdateStatus(DeviceStatus.APPROVED);
			}
            
            // Update certificate status:
			if(sessionCert.Certificate.Status != status)
            {				
				sessionCert.UpdateStatus(status);
            }

			// Enable certificate details link
			this.BtnCertificates.Enable ();

			// Set the certificate view with the information fetched.
			this.TfSubjectName.SetSafeText (cn);
			this.TfSubjectEmail.SetSafeText (email);
            this.TfSubjectUserId.SetSafeText(userId);
			this.TfSubjectOrganization.SetSafeText (org);
			this.TfSubjectOrganizationUnit.SetSafeText (orgUnit);
			this.TfSubjectCountry.SetSafeText (country);
			this.TfSubjectLocality.SetSafeText (locality);
			this.TfIssuerName.SetSafeText (issuerCN);
			this.TfIssuerOrganization.SetSafeText (issuerOrg);
			this.TfIssuerOrganizationUnit.SetSafeText (issuerOrgUnit);
			this.TfIssuerCountry.SetSafeText (issuerCountry);
			this.TfIssuerLocality.SetSafeText (issuerLocality);
			this.TfValidFrom.SetText (validFrom);
			this.TfValidTo.SetText (validTo);
			this.TfDnsName.SetSafeText (dnsName);
			this.TfRfc822Name.SetSafeText (rfc822Name);
			this.TfUpn.SetSafeText (upn);
			this.TfCertificateSerialNumber.SetSafeText (serialNumber);
			this.TfCertificateStatus.SetText (String.Format ("{0}", status));

            // Set certificate status in label and return status color enum
            CertViewStatus certStatus = (CertViewStatus)(_currentDevice.Status == DeviceStatus.EXPIRING ? CertificateStatus.EXPIRING : status);
            SetCertificateStatus (certStatus);	       
            
            // Configure action buttons
			SetStatus ();
		}
              
		/// <summary>
		/// Sets the certificate status label and color based on cert status
		/// </summary>
		/// <param name="status">status of the certificate</param>
		void SetCertificateStatus(CertViewStatus status){
			var message = status.GetEnumDescription();
			this.TfCertificateStatus.SetText(message);
			// Colours are 0xRRGGBB values. A status with no case below keeps 0 for both background
			// and text.
			int backgroundColor = 0, txtColor = 0;

			// Get colors for each status.                  
			switch(status)
			{
				case CertViewStatus.VALID:
					backgroundColor = 0x79E869;
					txtColor = 0x31572C;
					break;
				case CertViewStatus.EXPIRING:
					backgroundColor = 0xFFF3CD;
					txtColor = 0x856404;
					break;
				case CertViewStatus.INVALID:
				case CertViewStatus.EXPIRED:
				case CertViewStatus.REVOKED:
					backgroundColor = 0xF8D7DA;
					txtColor = 0x721C24;
					break;
				default:
					break;
			}
			this.BxCertificateStatus.FillColor = backgroundColor.ToNSColor();
			this.TfCertificateStatus.TextColor = txtColor.ToNSColor();
		}

		/// <summary>
		/// Configures the available action buttons based on the device status.
		/// </summary>
		void SetStatus ()
		{
			// Every status panel and action is hidden first, so exactly one set is visible
			// afterwards. A status with no case leaves them all hidden.
			this.VStatusActive.Hide ();
			this.VStatusApproved.Hide ();
			this.VStatusPending.Hide ();
			this.VStatusExpiring.Hide ();
			this.VStatusBlocked.Hide ();
			this.VStatusRejected.Hide ();
			this.VStatusExpired.Hide ();
			this.BxActivate.Hide ();
			this.BxActivateDisabled.Hide ();
			this.BxReinitate.Hide ();
			this.BxRenew.Hide ();
			this.BxVerify.Hide ();
			this.BxVerifyDisabled.Hide ();

			switch(_currentDevice.Status)
			{
				case DeviceStatus.PENDING:
					this.VStatusPending.Show ();
					this.BxVerify.Show ();
					break;
				case DeviceStatus.APPROVED:
					this.VStatusApproved.Show ();
					this.BxActivate.Show ();
					break;
				case DeviceStatus.ACTIVE:
					this.VStatusActive.Show ();
					break;
				case DeviceStatus.EXPIRING:
					this.BxRenew.Show ();
					this.VStatusExpiring.Show ();
					break;
				case DeviceStatus.EXPIRED:
					this.VStatusExpired.Show ();
					this.BxActivateDisabled.Show ();
					break;
				case DeviceStatus.BLOCKED:
					this.VStatusBlocked.Show ();
					this.BxActivateDisabled.Show ();
					break;
				case DeviceStatus.REJECTED:
					this.VStatusRejected.Show ();
					this.BxReinitate.Show ();
					break;
			}
		}

		/// <summary>
		/// Hide the verify or reverify or details button
		/// </summary>
		void HideActionButton()
        {
			this.ShowHideActionButton(false);
        }

		/// <summary>
		/// Show the verify or reverify or details button
		/// </summary>
		void ShowActionButton()
        {
			this.ShowHideActionButton(true);
        }

		/// <summary>
		/// If show = true, shows the verify or reverify button for pending or rejected devices, hides otherwise.
		/// Show = false does the exact opposite.
		/// </summary>
		void ShowHideActionButton(bool show)
        {
			// Only PENDING devices have a verify button to toggle. For any other status this call
			// does nothing.
			if(_currentDevice.Status == DeviceStatus.PENDING)
            {
				// The enabled and disabled verify boxes are always shown as opposites, so only one
				// of them is visible at a time.
				this.BxVerify.ShowHide(show);
				this.BxVerifyDisabled.ShowHide(!show);
            }
        }

		#region Outlets:

		[Outlet]
		NSButton BtnAbout { get; set; }

		[Outlet]
		NSButton BtnCertificates { get; set; }

		[Outlet]
		NSButton BtnSyncConfiguration { get; set; }

		[Outlet]
		NSBox BxAboutSelectionView { get; set; }

		[Outlet]
		NSBox BxActivate { get; set; }

		[Outlet]
		NSBox BxActivateDisabled { get; set; }

		[Outlet]
		NSBox BxCertificatesSelectionView { get; set; }

		[Outlet]
		NSBox BxCertificateStatus { get; set; }

		[Outlet]
		NSBox BxDeviceStatusView { get; set; }

		[Outlet]
		NSBox BxReinitate { get; set; }

		[Outlet]
		NSBox BxRenew { get; set; }

		[Outlet]
		NSBox BxVerify { get; set; }

		[Outlet]
		NSBox BxVerifyDisabled { get; set; }

		[Outlet]
		NSImageView ImgLoading { get; set; }

		[Outlet]
		NSTableView TblDeviceAttributes { get; set; }

		[Outlet]
		NSTextField TfCertificateSerialNumber { get; set; }

		[Outlet]
		NSTextField TfCertificateStatus { get; set; }

		[Outlet]
		NSTextField TfDeviceModelName { get; set; }

		[Outlet]
		NSTextField TfDeviceName { get; set; }

		[Outlet]
		NSTextField TfDeviceOwnerName { get; set; }

		[Outlet]
		NSTextField TfDeviceSerialNumber { get; set; }

		[Outlet]
		NSTextField TfDnsName { get; set; }

		[Outlet]
		NSTextField TfIssuerCountry { get; set; }

		[Outlet]
		NSTextField TfIssuerLocality { get; set; }

		[Outlet]
		NSTextField TfIssuerName { get; set; }

		[Outlet]
		NSTextField TfIssuerOrganization { get; set; }

		[Outlet]
		NSTextField TfIssuerOrganizationUnit { get; set; }

		[Outlet]
		NSTextField TfRfc822Name { get; set; }

		[Outlet]
		NSTextField TfSubjectCountry { get; set; }

		[Outlet]
		NSTextField TfSubjectEmail { get; set; }

		[Outlet]
		NSTextField TfSubjectLocality { get; set; }

		[Outlet]
		NSTextField TfSubjectName { get; set; }

		[Outlet]
		NSTextField TfSubjectOrganization { get; set; }

		[Outlet]
		NSTextField TfSubjectOrganizationUnit { get; set; }

		[Outlet]
		NSTextField TfSubjectUserId { get; set; }

		[Outlet]
		NSTextField TfUpn { get; set; }

		[Outlet]
		NSTextField TfValidFrom { get; set; }

		[Outlet]
		NSTextField TfValidTo { get; set; }

		[Outlet]
		NSScrollView VCertificateDetails { get; set; }

		[Outlet]
		NSBox VDeviceDetailsHeader { get; set; }

		[Outlet]
		NSBox VStatusActive { get; set; }

		[Outlet]
		NSBox VStatusApproved { get; set; }

		[Outlet]
		NSBox VStatusBlocked { get; set; }

		[Outlet]
		NSBox VStatusExpired { get; set; }

		[Outlet]
		NSBox VStatusExpiring { get; set; }

		[Outlet]
		NSBox VStatusInactive { get; set; }

		[Outlet]
		NSBox VStatusPending { get; set; }

		[Outlet]
		NSBox VStatusRejected { get; set; }

		[Outlet]
		NSBox VStatusUnavailable { get; set; }

		/// <summary>
		/// Releases the outlets connected from the storyboard.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			// Each outlet is disposed and set to null, so calling this more than once is harmless.
			if (BtnAbout != null) { BtnAbout.Dispose (); BtnAbout = null; }
			if (BtnCertificates != null) { BtnCertificates.Dispose (); BtnCertificates = null; }
			if (BtnSyncConfiguration != null) { BtnSyncConfiguration.Dispose (); BtnSyncConfiguration = null; }
			if (BxAboutSelectionView != null) { BxAboutSelectionView.Dispose (); BxAboutSelectionView = null; }
			if (BxActivate != null) { BxActivate.Dispose (); BxActivate = null; }
			if (BxActivateDisabled != null) { BxActivateDisabled.Dispose (); BxActivateDisabled = null; }
			if (BxCertificatesSelectionView != null) { BxCertificatesSelectionView.Dispose (); BxCertificatesSelectionView = null; }
			if (BxCertificateStatus != null) { BxCertificateStatus.Dispose (); BxCertificateStatus = null; }
			if (BxDeviceStatusView != null) { BxDeviceStatusView.Dispose (); BxDeviceStatusView = null; }
			if (BxReinitate != null) { BxReinitate.Dispose (); BxReinitate = null; }
			if (BxRenew != null) { BxRenew.Dispose (); BxRenew = null; }
			if (BxVerify != null) { BxVerify.Dispose (); BxVerify = null; }
			if (BxVerifyDisabled != null) { BxVerifyDisabled.Dispose (); BxVerifyDisabled = null; }
			if (ImgLoading != null) { ImgLoading.Dispose (); ImgLoading = null; }
			if (TblDeviceAttributes != null) { TblDeviceAttributes.Dispose (); TblDeviceAttributes = null; }
			if (TfCertificateSerialNumber != null) { TfCertificateSerialNumber.Dispose (); TfCertificateSerialNumber = null; }
			if (TfCertificateStatus != null) { TfCertificateStatus.Dispose (); TfCertificateStatus = null; }
			if (TfDeviceModelName != null) { TfDeviceModelName.Dispose (); TfDeviceModelName = null; }
			if (TfDeviceName != null) { TfDeviceName.Dispose (); TfDeviceName = null; }
			if (TfDeviceOwnerName != null) { TfDeviceOwnerName.Dispose (); TfDeviceOwnerName = null; }
			if (TfDeviceSerialNumber != null) { TfDeviceSerialNumber.Dispose (); TfDeviceSerialNumber = null; }
			if (TfDnsName != null) { TfDnsName.Dispose (); TfDnsName = null; }
			if (TfIssuerCountry != null) { TfIssuerCountry.Dispose (); TfIssuerCountry = null; }
			if (TfIssuerLocality != null) { TfIssuerLocality.Dispose (); TfIssuerLocality = null; }
			if (TfIssuerName != null) { TfIssuerName.Dispose (); TfIssuerName = null; }
			if (TfIssuerOrganization != null) { TfIssuerOrganization.Dispose (); TfIssuerOrganization = null; }
			if (TfIssuerOrganizationUnit != null) { TfIssuerOrganizationUnit.Dispose (); TfIssuerOrganizationUnit = null; }
			if (TfRfc822Name != null) { TfRfc822Name.Dispose (); TfRfc822Name = null; }
			if (TfSubjectCountry != null) { TfSubjectCountry.Dispose (); TfSubjectCountry = null; }
			if (TfSubjectEmail != null) { TfSubjectEmail.Dispose (); TfSubjectEmail = null; }
			if (TfSubjectLocality != null) { TfSubjectLocality.Dispose (); TfSubjectLocality = null; }
			if (TfSubjectName != null) { TfSubjectName.Dispose (); TfSubjectName = null; }
			if (TfSubjectOrganization != null) { TfSubjectOrganization.Dispose (); TfSubjectOrganization = null; }
			if (TfSubjectOrganizationUnit != null) { TfSubjectOrganizationUnit.Dispose (); TfSubjectOrganizationUnit = null; }
			if (TfUpn != null) { TfUpn.Dispose (); TfUpn = null; }
			if (TfValidFrom != null) { TfValidFrom.Dispose (); TfValidFrom = null; }
			if (TfValidTo != null) { TfValidTo.Dispose (); TfValidTo = null; }
			if (VCertificateDetails != null) { VCertificateDetails.Dispose (); VCertificateDetails = null; }
			if (VDeviceDetailsHeader != null) { VDeviceDetailsHeader.Dispose (); VDeviceDetailsHeader = null; }
			if (VStatusActive != null) { VStatusActive.Dispose (); VStatusActive = null; }
			if (VStatusApproved != null) { VStatusApproved.Dispose (); VStatusApproved = null; }
			if (VStatusBlocked != null) { VStatusBlocked.Dispose (); VStatusBlocked = null; }
			if (VStatusExpired != null) { VStatusExpired.Dispose (); VStatusExpired = null; }
			if (VStatusExpiring != null) { VStatusExpiring.Dispose (); VStatusExpiring = null; }
			if (VStatusInactive != null) { VStatusInactive.Dispose (); VStatusInactive = null; }
			if (VStatusPending != null) { VStatusPending.Dispose (); VStatusPending = null; }
			if (VStatusRejected != null) { VStatusRejected.Dispose (); VStatusRejected = null; }
			if (VStatusUnavailable != null) { VStatusUnavailable.Dispose (); VStatusUnavailable = null; }
			if (TfSubjectUserId != null) { TfSubjectUserId.Dispose (); TfSubjectUserId = null; }
		}

		#endregion

		#region Actions:

		/// <summary>
		/// Handles the "About" tab click.
		/// </summary>
		/// <param name="sender">The click event sender object.</param>
		[Action("OnAboutClicked:")]
		void OnAboutClicked(NSObject sender){
			this.BxCertificatesSelectionView.Hide ();
			this.BxAboutSelectionView.Show ();
			this.VCertificateDetails.Hide ();
			this.TblDeviceAttributes.Show ();
		}

		/// <summary>
		/// Handles the "Activate" action button click.
		/// </summary>
		/// <param name="sender">The click event sender object. In this case, the button that was
		/// clicked is</param>
		[Action("OnActivateClicked:")]
		void OnActivateClicked(NSObject sender)
		{
            this.Navigate(ViewState.DeviceRegistration, this._currentDevice);
		}	

		/// <summary>
        /// Handles the "Back" button click.
        /// </summary>
        /// <param name="sender">The click event sender object. In this case, the button that was
        /// clicked is</param>
		[Action ("OnBackClicked:")]
		void OnBackClicked (NSObject sender)
		{
			this.Navigate (ViewState.Products);
		}

		/// <summary>
        /// Handles the "View Certificate details" button click.
        /// </summary>
        /// <param name="sender">The click event sender object. In this case, the button that was
        /// clicked is</param>
		[Action ("OnCertificatesClicked:")]
		void OnCertificatesClicked (NSObject sender)
		{
			this.BxAboutSelectionView.Hide ();
			this.BxCertificatesSelectionView.Show ();
			this.TblDeviceAttributes.Hide ();
			this.VCertificateDetails.Show ();
		}

		/// <summary>
		/// Handles the "Reinitate" action button click.
		/// </summary>
		/// <param name="sender">The click event sender object. In this case, the button that was
		/// clicked is</param>
		[Action ("OnReinitiateClicked:")]
		void OnReinitiateClicked (NSObject sender)
		{
			this.Navigate (ViewState.DeviceRegistration, this._currentDevice);
		}

		/// <summary>
		/// Handles the "Renew" action button click.
		/// </summary>
		/// <param name="sender">The click event sender object. In this case, the button that was
		/// clicked is</param>
		[Action ("OnRenewClicked:")]
		void OnRenewClicked (NSObject sender)
		{
			this.Navigate (ViewState.DeviceRegistration, this._currentDevice);
		}
        
		/// <summary>
		/// Handles the "Reload Configuration" button click.
		/// </summary>
		/// <param name="sender">Sender.</param>
        [Action ("OnSyncClicked:")]
        void OnSyncClicked(NSObject sender)
		{
            // Disable button to prevent multiple refresh clicks
            this.HideActionButton();
			this.BtnSyncConfiguration.Hide();
            this.ImgLoading.Show();

			// The app stays locked while the background sync runs. SyncDeviceConfiguration catches
			// its own exceptions, so the unlock below is always reached.
			LockApp();
			ThreadPool.QueueUserWorkItem((state) => 
			{
				SyncDeviceConfiguration();
				RunOnUi(() =>
				{
					UnlockApp();
					// PENDING and APPROVED devices get their action button back; every other
					// status gets the sync button back instead.
					if(this._currentDevice.Status == DeviceStatus.PENDING
                       || this._currentDevice.Status == DeviceStatus.APPROVED)
					{
						this.ShowActionButton();
					}
					else
					{
						this.BtnAbout.Show();                        
						this.BtnSyncConfiguration.Show();
					}
					this.ImgLoading.Hide();

					// Handle back click pressed during refresh.
					if(this._currentDevice.Status == DeviceStatus.PENDING 
					   && sender?.GetType() == typeof(IRP.Client))
					{
						// send as param(null) to avoid infinite looping
						this.OnVerifyclicked(null);          
					}
				});

			});
		}
        
		/// <summary>
		/// Handles the "Verify" action button click.
		/// </summary>
		/// <param name="sender">The click event sender object. In this case, the button that was
		/// clicked is</param>
		[Action ("OnVerifyclicked:")]
		void OnVerifyclicked (NSObject sender)
		{
			// Verifying is the same as a sync; the follow-up for PENDING devices happens in
			// OnSyncClicked.
			OnSyncClicked(sender);
		}
		#endregion
	}
}
