// The glue's configuration settings class (SBConstants/sbx200kg.cs) under the name its callers use.
global using sbx200kg = global::SBConstants.sbx200kg;
