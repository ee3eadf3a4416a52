// The certificate/CRL/OCSP retriever registrar (nsoftware.SecureBlackbox.sbx200k8, in sbx200k1.cs) under the name
// root callers use, and the holder of its one process-wide instance. In the build together with sbx200k1.cs.
global using sbx200k8 = global::nsoftware.SecureBlackbox.sbx200k8;

/// <summary>Holds the registrar's single instance; sbx200k8.a() creates it under the global lock on first use.</summary>
public static class sbx200sf
{
	public static nsoftware.SecureBlackbox.sbx200k8 a;
}
