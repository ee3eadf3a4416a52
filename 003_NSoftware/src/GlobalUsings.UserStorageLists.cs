// The glue's typed lists (SBUserStorage, in sbx200hx.Foreign.cs) under the names the component list wrappers give them
// unqualified: CertificateRequestList, ConnectionInfoList, FTPListEntryList, HTTPRequestParametersList, HTTPResponseParametersList.
global using sbx200hz = global::SBUserStorage.sbx200hz;
global using sbx200h1 = global::SBUserStorage.sbx200h1;
global using sbx200h2 = global::SBUserStorage.sbx200h2;
global using sbx200h5 = global::SBUserStorage.sbx200h5;
global using sbx200h6 = global::SBUserStorage.sbx200h6;
