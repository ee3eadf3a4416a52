// The glue's configuration settings class (A's SBConstants/sbx200kg.cs) under the name its callers use.
global using sbx200kg = global::SBConstants.sbx200kg;
