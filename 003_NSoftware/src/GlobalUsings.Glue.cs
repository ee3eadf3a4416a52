// Joins for the glue's callers outside the declaring namespaces: the root-namespace and SB* files name these
// types unqualified.
global using sbx200n = nsoftware.SecureBlackbox.sbx200n;
global using sbx200c = nsoftware.SecureBlackbox.sbx200c;
global using sbx200f = nsoftware.SecureBlackbox.sbx200f;
global using sbx200d = nsoftware.SecureBlackbox.sbx200d;
global using sbx200p = nsoftware.SecureBlackbox.sbx200p;
global using sbx200k9 = nsoftware.SecureBlackbox.sbx200k9;
global using sbx200jcAttribute = nsoftware.async.ZalreNo.sbx200jc;
global using sbx200jdAttribute = nsoftware.async.ZalreNo.sbx200jd;
global using sbx200jeAttribute = nsoftware.async.ZalreNo.sbx200je;
global using sbx200jfAttribute = nsoftware.async.ZalreNo.sbx200jf;
global using sbx200jgAttribute = nsoftware.async.ZalreNo.sbx200jg;
global using sbx200jhAttribute = nsoftware.async.ZalreNo.sbx200jh;
global using sbx200jiAttribute = nsoftware.async.ZalreNo.sbx200ji;
global using sbx200jjAttribute = nsoftware.async.ZalreNo.sbx200jj;
global using sbx200jkAttribute = nsoftware.async.ZalreNo.sbx200jk;
global using sbx200jlAttribute = nsoftware.async.ZalreNo.sbx200jl;
global using sbx200jmAttribute = nsoftware.async.ZalreNo.sbx200jm;
global using sbx200jnAttribute = nsoftware.async.ZalreNo.sbx200jn;
global using sbx200hn = SBSSHKeyUtils.sbx200hn;
global using sbx200ho = SBSSHKeyUtils.sbx200ho;
global using sbx200hp = SBSSHKeyUtils.sbx200hp;
global using sbx200hq = SBSSHKeyUtils.sbx200hq;
global using CertificateImpl = global::sbx200w;
global using sbx200br = global::ConnectionInfo;
// The component wrappers name the glue connection summary ConnectionInfoCore (new ConnectionInfo(core) of the wrapper).
global using ConnectionInfoCore = global::ConnectionInfo;
// The WebDAV listing entry glue object (item of "WebDAVListEntryList", sbx200ja) is the readable SimpleWebDAVEntry
// (same "WebDAVListEntry" 2050 attribute).
global using sbx200g0 = SecureBlackbox.SimpleWebDAVEntry;
// The PGP key object (item of "PGPKeyList", sbx200eo) is the readable root PGPKey (same "PGPKey" 513 attribute); the
// names its callers use stand in PGPKey.Names.cs.
global using sbx200el = global::PGPKey;
// The JSON web signature settings glue object (item of "JWSettingsList", SBUserStorage.sbx200h3) is the readable root
// JWSettings (same "JWSettings" 5380 attribute).
global using sbx200b1 = global::JWSettings;
// The TLS server handle, named unqualified by the glue's WebDAV server core (namespace SecureBlackbox).
global using sbx200cc = global::SBTLSServerHandle.sbx200cc;
