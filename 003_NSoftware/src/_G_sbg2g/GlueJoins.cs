// Root-namespace callers (sbx200bt.cs, sbx200m6.cs) name the server connection entry unqualified; it stands in the
// SBX200B namespace.
global using sbx200bn = SBX200B.sbx200bn;
