// The glue's four-valued enums whose members sbx200me.cs names as its constants (eoa..eod, eoe..eoi, i..l).
// sbx200re is the CAdES signing mode of the signer core (b = detached, c = no time-stamp taken).

public enum sbx200re { a, b, c, d }

public enum sbx200rf { a, b, c, d }

public enum sbx200rg { a, b, c, d }
