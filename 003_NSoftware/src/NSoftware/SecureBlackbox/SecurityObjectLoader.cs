/*
 * Static helpers that load certificates, private keys, CRLs, OCSP responses and certificate
 * requests from files, byte ranges or streams into objects the caller already created. The
 * certificate and key loaders call the certificate's Auto methods, and a nonzero result code is
 * handed to sbx200jo.b together with a message. The combined loaders load the certificate first
 * and then, only when a key source is given, load the key into the same certificate object. CRL
 * and request loaders choose plain or PEM parsing by a format detector or by trying one and then
 * the other, and the OCSP file and stream paths read bytes into an array and pass it to the buffer
 * path.
 */
#pragma warning disable 0162, 0219, 0414, 0285, 219, 168
namespace nsoftware.SecureBlackbox {
	using System;
	
	internal class SecurityObjectLoader {
		public static void LoadCertificateFromFile(SBX509.TElX509Certificate certificate, string fileName, string password)
		{
			int errorCode = certificate.LoadFromFileAuto(fileName, password);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the certificate");
			}
		}
		
		public static void LoadCertificateFromBuffer(SBX509.TElX509Certificate certificate, byte[] buffer, int start, int count, string password)
		{
			int errorCode = certificate.LoadFromBufferAuto(buffer, start, count, password);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the certificate");
			}
		}
		
		/// <summary>
		/// A nonzero keyCount loads the key bytes into the same certificate after it; with keyCount
		/// 0 the key buffer is never touched, so it may then be null.
		/// </summary>
		public static void LoadCertificateAndKeyFromBuffer(SBX509.TElX509Certificate certificate, byte[] certBuffer, int certStart, int certCount, byte[] keyBuffer, int keyStart, int keyCount, string password)
		{
			int errorCode = certificate.LoadFromBufferAuto(certBuffer, certStart, certCount, password);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the certificate");
			}
			if (keyCount > 0)
			{
				errorCode = certificate.LoadKeyFromBufferAuto(keyBuffer, keyStart, keyCount, password);
				if (errorCode != 0)
				{
					sbx200jo.b(errorCode, "Failed to load the private key");
				}
			}
		}
		
		public static void LoadCertificateAndKeyFromFile(SBX509.TElX509Certificate certificate, string certFileName, string keyFileName, string password)
		{
			int errorCode = certificate.LoadFromFileAuto(certFileName, password);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the certificate");
			}
			// A null key file name and an empty one both skip the key step and leave only the
			// certificate loaded.
			if (keyFileName != null && keyFileName.Length > 0)
			{
				errorCode = certificate.LoadKeyFromFileAuto(keyFileName, password);
				if (errorCode != 0)
				{
					sbx200jo.b(errorCode, "Failed to load the private key");
				}
			}
		}
		
		public static void LoadCertificateFromStream(SBX509.TElX509Certificate certificate, System.IO.Stream stream, string password)
		{
			// The third argument to the Auto stream loaders is 0 everywhere in this class.
			int errorCode = certificate.LoadFromStreamAuto(stream, password, 0);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the certificate");
			}
		}
		
		public static void LoadCertificateAndKeyFromStream(SBX509.TElX509Certificate certificate, System.IO.Stream certStream, System.IO.Stream keyStream, string password)
		{
			int errorCode = certificate.LoadFromStreamAuto(certStream, password, 0);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the certificate");
			}
			// Unlike the file and buffer variants, this skips the key only when keyStream is null;
			// an empty stream is still passed to the key loader.
			if (keyStream != null)
			{
				errorCode = certificate.LoadKeyFromStreamAuto(keyStream, password, 0);
				if (errorCode != 0)
				{
					sbx200jo.b(errorCode, "Failed to load the private key");
				}
			}
		}
		
		public static void LoadCRLFromFile(SBCRL.TElCertificateRevocationList crl, string fileName)
		{
			// Names containing "://" take a separate branch and are never opened by name here.
			if (SBStrUtils.__Global.StringIndexOf(fileName, "://") >= 0)
			{
				sbx200jo.f();
			}
			else
			{
				// loaded records whether an attempt returned a zero result code; it decides both
				// whether the PEM attempt runs and whether the unsupported-format call is reached.
				bool loaded = false;
				System.IO.Stream stream = sbx200jo.o(fileName);
				object obj;
				try
				{
					if (crl.LoadFromStream(stream, 0) == 0)
					{
						loaded = true;
					}
				}
				finally
				{
					// The stream is copied into an object variable so it can be passed by ref to
					// sbx200jo.a; being in finally, this runs even when parsing throws.
					obj = stream;
					sbx200jo.a(ref obj);
				}
				if (!loaded)
				{
					// The PEM attempt uses a stream obtained again from the same file name, not
					// the one the first attempt read from.
					stream = sbx200jo.o(fileName);
					try
					{
						if (crl.LoadFromStreamPEM(stream, "", 0) == 0)
						{
							loaded = true;
						}
					}
					finally
					{
						obj = stream;
						sbx200jo.a(ref obj);
					}
					if (!loaded)
					{
						// Reached only when the plain parse and the PEM parse both returned
						// nonzero codes.
						sbx200jo.b(28311564, "Unsupported CRL format");
					}
				}
			}
		}
		
		public static void LoadCRLFromBuffer(SBCRL.TElCertificateRevocationList crl, byte[] buffer, int start, int count)
		{
			// The detector sees sbx200jt.a over the byte range; format 1 parses the range
			// directly, format 2 parses it as PEM, and any other format leaves errorCode nonzero.
			int format = SBCRL.TElCertificateRevocationList.DetectCRLFileFormat(sbx200jt.a(buffer, start, count));
			int errorCode;
			if (format == 1)
			{
				errorCode = crl.LoadFromBuffer(buffer, start, count);
			}
			else if (format == 2)
			{
				errorCode = crl.LoadFromBufferPEM(sbx200jt.a(buffer, start, count), "");
			}
			else
			{
				errorCode = 8705;
			}
			// Every failure, including a parse failure on a detected format, reports the same
			// fixed code and message instead of the parser's own code.
			if (errorCode != 0)
			{
				sbx200jo.b(28311564, "Unsupported CRL format");
			}
		}
		
		public static void LoadCRLFromStream(SBCRL.TElCertificateRevocationList crl, System.IO.Stream stream)
		{
			// Same three-way choice as LoadCRLFromBuffer, applied to the stream; the stream is
			// neither opened nor closed here, so it stays with the caller.
			int format = SBCRL.TElCertificateRevocationList.DetectCRLFileFormat(stream);
			int errorCode;
			if (format == 1)
			{
				errorCode = crl.LoadFromStream(stream, 0);
			}
			else if (format == 2)
			{
				errorCode = crl.LoadFromStreamPEM(stream, "", 0);
			}
			else
			{
				errorCode = 8705;
			}
			if (errorCode != 0)
			{
				sbx200jo.b(28311564, "Unsupported CRL format");
			}
		}
		
		public static void LoadOCSPResponseFromFile(SBOCSPClient.TElOCSPResponse response, string fileName)
		{
			byte[] data = null;
			if (SBStrUtils.__Global.StringIndexOf(fileName, "://") >= 0)
			{
				sbx200jo.f();
			}
			else
			{
				System.IO.Stream stream = sbx200jo.o(fileName);
				try
				{
					// data comes from sbx200jo.a with the stream length, and one Read call fills
					// it from offset 0 for its whole length; a null data gives a count of 0.
					data = sbx200jo.a(data, (int)stream.Length);
					stream.Read(data, 0, data != null ? data.Length : 0);
				}
				finally
				{
					object obj = stream;
					sbx200jo.a(ref obj);
				}
				// Parsing happens after the finally block has handed the stream to sbx200jo.a,
				// using only the bytes already read.
				LoadOCSPResponseFromBuffer(response, data, 0, data != null ? data.Length : 0);
			}
		}
		
		public static void LoadOCSPResponseFromBuffer(SBOCSPClient.TElOCSPResponse response, byte[] buffer, int start, int count)
		{
			// Both other OCSP loaders end here, handing the byte range straight to response.Load.
			response.Load(buffer, start, count);
		}
		
		public static void LoadOCSPResponseFromStream(SBOCSPClient.TElOCSPResponse response, System.IO.Stream stream)
		{
			byte[] data = null;
			// Length is cast to int, so the stream must report a Length; the Read starts at the
			// stream's current position, not necessarily at its beginning.
			data = sbx200jo.a(data, (int)stream.Length);
			stream.Read(data, 0, data != null ? data.Length : 0);
			LoadOCSPResponseFromBuffer(response, data, 0, data != null ? data.Length : 0);
		}
		
		public static void LoadRequestFromFile(SBPKCS10.TElCertificateRequest request, string fileName)
		{
			// The format is detected from fileName before the stream is obtained through
			// sbx200ki.e; 1 selects plain parsing, 2 PEM, and anything else the
			// unsupported-request message.
			int format = SBPKCS10.TElCertificateRequest.DetectCertReqFileFormat(fileName);
			System.IO.Stream stream = sbx200ki.e(fileName);
			try
			{
				switch (format)
				{
				case 1:
					request.LoadFromStream(stream, 0);
					break;
				case 2:
					request.LoadFromStreamPEM(stream, 0);
					break;
				default:
					sbx200jo.b(28311573, "Unsupported certificate request format");
					break;
				}
			}
			finally
			{
				object obj = stream;
				sbx200jo.a(ref obj);
			}
		}
		
		public static void LoadRequestFromBuffer(SBPKCS10.TElCertificateRequest request, byte[] buffer, int start, int count)
		{
			// No detector here: the plain parser is tried first and, if it throws, the PEM parser
			// gets the same range; an exception from the PEM attempt propagates to the caller.
			try
			{
				request.LoadFromBuffer(sbx200jt.a(buffer, start, count));
			}
			catch (System.Exception)
			{
				request.LoadFromBufferPEM(sbx200jt.a(buffer, start, count));
			}
		}
		
		public static void LoadRequestFromStream(SBPKCS10.TElCertificateRequest request, System.IO.Stream stream)
		{
			// Same switch as LoadRequestFromFile, but the stream comes from the caller and is not
			// closed here.
			int format = SBPKCS10.TElCertificateRequest.DetectCertReqFileFormat(stream);
			switch (format)
			{
			case 1:
				request.LoadFromStream(stream, 0);
				break;
			case 2:
				request.LoadFromStreamPEM(stream, 0);
				break;
			default:
				sbx200jo.b(28311573, "Unsupported certificate request format");
				break;
			}
		}
		
		/// <summary>
		/// Loads only a private key into an existing certificate object, with the same nonzero-code
		/// handling as the certificate loaders.
		/// </summary>
		public static void LoadKeyFromBuffer(SBX509.TElX509Certificate certificate, byte[] buffer, int start, int count, string password)
		{
			int errorCode = certificate.LoadKeyFromBufferAuto(buffer, start, count, password);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the private key");
			}
		}
		
		public static void LoadKeyFromFile(SBX509.TElX509Certificate certificate, string fileName, string password)
		{
			int errorCode = certificate.LoadKeyFromFileAuto(fileName, password);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the private key");
			}
		}
		
		public static void LoadKeyFromStream(SBX509.TElX509Certificate certificate, System.IO.Stream stream, string password)
		{
			int errorCode = certificate.LoadKeyFromStreamAuto(stream, password, 0);
			if (errorCode != 0)
			{
				sbx200jo.b(errorCode, "Failed to load the private key");
			}
		}
		
		public SecurityObjectLoader()
		{
		}
	}
}
