// The About*TypeEditor classes derive from the components' design-time editor base (sbx200a) under these names
// (Messagesigner.cs and AboutXmlverifierTypeEditor.cs alias AboutTypeEditorBase to it themselves).
global using AboutTypeEditorBase = nsoftware.SecureBlackbox.sbx200a;
global using AboutTypeEditor = nsoftware.SecureBlackbox.sbx200a;
global using SBAboutTypeEditor = nsoftware.SecureBlackbox.sbx200a;
global using About = nsoftware.SecureBlackbox.sbx200a;
global using SBTypeEditor = nsoftware.SecureBlackbox.sbx200a;
global using SnapDotNetAttribute = nsoftware.SecureBlackbox.sbx200a;
