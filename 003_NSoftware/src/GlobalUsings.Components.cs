// The component files (namespace nsoftware.SecureBlackbox) call the licensing unit's sbx200r (SBLicensing) unqualified.
global using sbx200r = SBLicensing.sbx200r;
// Glue objects the item wrappers name unqualified: HTTP request/response parameters (SBHTTPSParams) and the XML
// namespace entry (SecureBlackbox).
global using sbx200b7 = global::SBHTTPSParams.sbx200b7;
global using sbx200b8 = global::SBHTTPSParams.sbx200b8;
global using sbx200i8 = global::SecureBlackbox.sbx200i8;
