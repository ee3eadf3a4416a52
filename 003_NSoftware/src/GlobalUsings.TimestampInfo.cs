// TimestampInfo (sbx200ak.cs) under the name its callers use; in the build together with sbx200ak.cs.
global using sbx200al = global::TimestampInfo;
global using TimestampInfoImpl = global::TimestampInfo;
