// Names of SAMLPOSTBinding.Lists.cs (seven wrapper lists over the typed glue lists of SecureBlackbox_NetStd.cs)
// and of the SSH settings / SSH client entry wrappers: each is the glue class already standing under its short name.
global using Wrapper = global::nsoftware.SecureBlackbox.WrapDelegate;
global using InternalObjectList = global::nsoftware.SecureBlackbox.ObjectList;
global using SAMLPOSTBindingInternalList = global::sbx200iz;
global using SAMLPOSTBindingInternal = global::sbx200fp;
global using SAMLRedirectBindingInternalList = global::sbx200i0;
global using SAMLRedirectBindingInternal = global::sbx200fq;
global using SAMLResponseInternalList = global::sbx200i1;
global using SAMLResponseInternal = global::sbx200fr;
global using SSHInfoInternalList = global::sbx200i2;
global using SSHInfoInternal = global::sbx200fy;
global using SFTPListEntryInternalList = global::sbx200i3;
global using SFTPListEntryInternal = global::SBSSHTypes.SFTPListEntry;
global using SSHSettingsInternalList = global::sbx200i4;
global using SSHSettingsInternal = global::sbx200f1;
global using SSHSettingsImpl = global::sbx200f1;
global using SSHClientEntryInternalList = global::sbx200i5;
global using SSHClientEntryInternal = global::sbx200f4;
global using SSHClientEntryCore = global::sbx200f4;
