// The component files (namespace nsoftware.SecureBlackbox) call the licensing unit's sbx200r (SBLicensing) unqualified.
global using sbx200r = SBLicensing.sbx200r;
