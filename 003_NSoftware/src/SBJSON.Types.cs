/*
 * Holds the JWS header settings that HashFunction reads when signing: protected and unprotected
 * headers as parsed JSON, plus two parameter strings. Headers are set and read as text. The
 * setters parse the text and accept only a JSON object or array, and the getters write the parsed
 * entity back out, returning an empty string when none is set. The Native properties expose the
 * parsed entities directly.
 */
using System;

[sbx200jd("JWSettings", 5380, "")]
public partial class JWSettings : sbx200hl {
	protected internal string keyHeaderParams;
	protected internal SBJSON.TElJsonEntity protectedHeader;
	protected internal SBJSON.TElJsonEntity unprotectedHeader;
	protected internal string unprotectedHeaderParams;
	/// <summary>
	/// Passes both parsed headers through sbx200jo.a; j calls this before copying so the old
	/// entities are dropped.
	/// </summary>
	protected internal void ReleaseHeaders() {
		object released = protectedHeader;
		sbx200jo.a(ref released);
		protectedHeader = (SBJSON.TElJsonEntity)released;
		released = unprotectedHeader;
		sbx200jo.a(ref released);
		unprotectedHeader = (SBJSON.TElJsonEntity)released;
	}
	/// <summary>
	/// Copies ProtectedHeader, UnprotectedHeader, KeyHeaderParams and UnprotectedHeaderParams.
	/// </summary>
	public override void j(sbx200hl source) {
		// Rejects sources that are not JWSettings. Headers come through the source's text getters,
		// so the copy parses its own entities instead of sharing the source's.
		if (!(source is JWSettings)) {
			sbx200jo.c();
		}
		ReleaseHeaders();
		SetProtectedHeader((source as JWSettings).ProtectedHeader);
		SetUnprotectedHeader((source as JWSettings).UnprotectedHeader);
		SetKeyHeaderParams((source as JWSettings).KeyHeaderParams);
		SetUnprotectedHeaderParams((source as JWSettings).UnprotectedHeaderParams);
	}
	public override sbx200hl i() {
		return new JWSettings();
	}
	public string GetKeyHeaderParams() {
		return keyHeaderParams;
	}
	public void SetKeyHeaderParams(string value) {
		keyHeaderParams = value;
	}
	public string GetProtectedHeader() {
		if (protectedHeader != null) {
			return protectedHeader.Write();
		}
		return "";
	}
	/// <summary>
	/// Any previous entity is released and nulled first, so an empty value leaves no header. A
	/// parse failure, or a scalar such as a number, reports "Invalid JSON value".
	/// </summary>
	public void SetProtectedHeader(string value) {
		if (protectedHeader != null) {
			try {
				object released = protectedHeader;
				sbx200jo.a(ref released);
				protectedHeader = (SBJSON.TElJsonEntity)released;
			}
			finally {
				protectedHeader = null;
			}
		}
		if (!SBStrUtils.__Global.StringIsEmpty(value)) {
			try {
				protectedHeader = SBJSON.TElJsonEntity.Read(value);
				if (!(protectedHeader is SBJSON.TElJsonObject || protectedHeader is SBJSON.TElJsonArray)) {
					sbx200jo.b(1048580, "Invalid JSON value");
				}
			}
			catch (Exception) {
				sbx200jo.b(1048580, "Invalid JSON value");
			}
		}
	}
	public string GetUnprotectedHeader() {
		if (unprotectedHeader != null) {
			return unprotectedHeader.Write();
		}
		return "";
	}
	/// <summary>
	/// Works the same way as SetProtectedHeader, for the unprotected header.
	/// </summary>
	public void SetUnprotectedHeader(string value) {
		if (unprotectedHeader != null) {
			try {
				object released = unprotectedHeader;
				sbx200jo.a(ref released);
				unprotectedHeader = (SBJSON.TElJsonEntity)released;
			}
			finally {
				unprotectedHeader = null;
			}
		}
		if (!SBStrUtils.__Global.StringIsEmpty(value)) {
			try {
				unprotectedHeader = SBJSON.TElJsonEntity.Read(value);
				if (!(unprotectedHeader is SBJSON.TElJsonObject || unprotectedHeader is SBJSON.TElJsonArray)) {
					sbx200jo.b(1048580, "Invalid JSON value");
				}
			}
			catch (Exception) {
				sbx200jo.b(1048580, "Invalid JSON value");
			}
		}
	}
	public string GetUnprotectedHeaderParams() {
		return unprotectedHeaderParams;
	}
	public void SetUnprotectedHeaderParams(string value) {
		unprotectedHeaderParams = value;
	}
	/// <summary>
	/// Defaults are "kid" for the key header parameters, no headers, and empty unprotected header
	/// parameters.
	/// </summary>
	public JWSettings() : base() {
		keyHeaderParams = "kid";
		protectedHeader = null;
		unprotectedHeader = null;
		unprotectedHeaderParams = "";
	}
	public override void cj() {
		object released = protectedHeader;
		sbx200jo.a(ref released);
		protectedHeader = (SBJSON.TElJsonEntity)released;
		released = unprotectedHeader;
		sbx200jo.a(ref released);
		unprotectedHeader = (SBJSON.TElJsonEntity)released;
		base.cj();
	}
	public string KeyHeaderParams {
		get {
			return GetKeyHeaderParams();
		}
		set {
			SetKeyHeaderParams(value);
		}
	}
	public string ProtectedHeader {
		get {
			return GetProtectedHeader();
		}
		set {
			SetProtectedHeader(value);
		}
	}
	public string UnprotectedHeader {
		get {
			return GetUnprotectedHeader();
		}
		set {
			SetUnprotectedHeader(value);
		}
	}
	public string UnprotectedHeaderParams {
		get {
			return GetUnprotectedHeaderParams();
		}
		set {
			SetUnprotectedHeaderParams(value);
		}
	}
	/// <summary>
	/// Returns the live parsed entity, not a copy; HashFunction assigns it straight to the
	/// signature.
	/// </summary>
	[sbx200je(false)]
	public SBJSON.TElJsonEntity NativeProtectedHeader {
		get {
			return protectedHeader;
		}
	}
	[sbx200je(false)]
	public SBJSON.TElJsonEntity NativeUnprotectedHeader {
		get {
			return unprotectedHeader;
		}
	}
}
