namespace SBDCDef;

using SBConstants;
using SBCryptoProv;
using SBDC;
using SBDCCanonEnc;
using SBDCPKIConstants;
using SBDCSec;
using SBDCStateStorage;
using SBHashFunction;
using System;
using SBLists;
using SBRandom;
using System.IO;
using SBStrUtils;
using SBUtils;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBStrUtils.__Global;
using static SBConstants.__Global;
using static SBDCCanonEnc.__Global;

#region request factory
public class TElDCDefaultRequestFactory : SBBaseClasses.TSBDisposableBase
{
    protected TElCustomDCStateStorage FStateStorage;
    protected TElDCParameters FDefaultParameters;
    protected int FRequestExpirationTime;
    protected byte[] FMDCKey;
    protected bool FUseMDC;

    private static void FreeAndNil<T>(ref T Obj) where T : class
    {
        object tmp = Obj;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Obj = (T)tmp;
    }

    /// <summary>
    /// Computes an integrity code for one message, using the current epoch and FMDCKey, and returns
    /// it as a separate message. The caller owns the returned message.
    /// </summary>
    protected TElDCBaseMessage ComposeMDCMessage(TElDCBaseMessage TargetMsg)
    {
        var Result = default(TElDCBaseMessage);
        var MDC = new TElDCMDC();

        try
        {
            Result = MDC.CalculateMDC(TargetMsg, GetCurrentDCEpoch(), FMDCKey);
        }
        finally
        {
            FreeAndNil(ref MDC);
        }

        return Result;
    }

    /// <summary>
    /// The code is checked only when it names this exact message ID. If the IDs do not match, the
    /// result is a bad signature and no verification is attempted. An MDC result that is neither
    /// success nor expired is reported as a bad signature.
    /// </summary>
    protected TSBDCResponseVerificationResult VerifyMDCMessage(TElDCBaseMessage TargetMsg, TElDCMessageMDCMessage MdcMsg)
    {
        TSBDCResponseVerificationResult result;
        TElDCMDC mdc;
        TSBDCMDCVerificationResult vres;
        if (TargetMsg.ID == MdcMsg.TargetID)
        {
            mdc = new TElDCMDC();
            
            try
            {
                // The expiration time is passed in unsigned, so a negative RequestExpirationTime
                // turns into a very large window.
                vres = mdc.VerifyMDC(TargetMsg, MdcMsg, GetCurrentDCEpoch(), (uint)FRequestExpirationTime, FMDCKey);
                if (vres == TSBDCMDCVerificationResult.mdcSuccess)
                    result = TSBDCResponseVerificationResult.rvrSuccess;
                else if (vres == TSBDCMDCVerificationResult.mdcExpired)
                    result = TSBDCResponseVerificationResult.rvrExpired;
                else
                    result = TSBDCResponseVerificationResult.rvrBadSignature;
            }
            finally
            {
                FreeAndNil(ref mdc);
            }
        }
        else result = TSBDCResponseVerificationResult.rvrBadSignature;
        return result;
    }


    /// <summary>
    /// The epoch is the tick count. Request and response checks only line up when the same tick
    /// source and the same expiration window are used for both.
    /// </summary>
    protected uint GetCurrentDCEpoch()
    {
        return GetTickCount();
    }

    protected string GenerateTransactionID()
    {
        var rnd = default(byte[]);
        // Builds the ID as 8 hex digits of the current tick count followed by 12 random bytes
        // turned into a string, so two requests made in the same tick still differ in their random
        // tail.
        var Result = IntToHex((int)GetTickCount(), 8);
        SetLength(ref rnd, 12);
        // The buffer must be sized to 12 bytes first, because the generator fills exactly the
        // length it is given.
        SBRndGenerate(rnd, 0, rnd != null ? rnd.Length : 0);
        Result += BinaryToString(rnd, 0, rnd != null ? rnd.Length : 0);
        return Result;
    }

    /// <summary>
    /// Hashes every message already in the state and signs the hash with the handler chosen by the
    /// security parameters. The result is appended as a signature message that lists the ID of each
    /// message it covers.
    /// </summary>
    protected void SignRequest(TElDCAsyncState State, TElDCParameters Pars)
    {
        var SigMsg = new TElDCSignatureMessage();
        try
        {
            int i;
            var messages = new ArrayList();
            try
            {
                for (i = 0; i <= State.Messages.Count - 1; i++)
                    messages.Add(State.Messages[i]);

                var comparer = new TElDCSigMessageSortComparer();
                try
                {
                    // Sorting gives a fixed order that does not depend on the order messages were
                    // added, so the hash is the same on both sides.
                    messages.Sort(comparer);
                }
                finally
                {
                    FreeAndNil(ref comparer);
                }

                var Stream = new MemoryStream();
                try
                {
                    byte[] HashBytes;
                    var HF = new TElHashFunction(Pars.SecurityParameters.HashAlgorithm, (TElCustomCryptoProvider)null);
                    try
                    {
                        for (i = 0; i <= messages.Count - 1; i++)
                        {
                            var msg = (TElDCBaseMessage)messages[i];
                            SigMsg.Targets.Add(msg.ID);
                            Stream.SetLength(0);
                            // The stream is cleared before each message so every message is hashed
                            // from its own canonical encoding alone, with no bytes left over from
                            // the message before it.
                            msg.SaveToStream(Stream, DCCanonEncoding(), "");
                            var bmsg = StrToUTF8(msg.ID);
                            // For each message, its ID in UTF-8 is fed to the hash first and its
                            // canonical encoding second, in the sorted order. The party checking
                            // the signature has to rebuild the same byte sequence, so changing
                            // this order or the sort breaks every existing verification.
                            HF.Update(bmsg);
                            SetLength(ref bmsg, (int)Stream.Length);
                            Stream.Position = 0;
                            Stream.Read(bmsg, 0, bmsg != null ? bmsg.Length : 0);
                            HF.Update(bmsg);
                        }

                        HashBytes = HF.Finish();
                    }
                    finally
                    {
                        FreeAndNil(ref HF);
                    }

                    // The hash algorithm OID is written into the signature parameters before
                    // signing, so the handler and the verifier can both see which hash was used.
                    SigMsg.SignatureParams.Add("HashAlg=" + OIDToStr(GetOIDByAlgorithm(Pars.SecurityParameters.HashAlgorithm)));
                    var handler = Pars.SecurityParameters.GetAppropriateSignatureHandler();
                    HashBytes = handler.SignHash(HashBytes, Pars, SigMsg.SignatureParams);
                    var type = handler.GetName();
                    SigMsg.SignatureType = type;
                    SigMsg.Signature = HashBytes;

                    // The signature message is added only after every earlier message has been
                    // hashed. Because of this, it never covers itself, and any message added to
                    // the state later is not covered by it.
                    State.Messages.Add(SigMsg, false);
                }
                finally
                {
                    FreeAndNil(ref Stream);
                }
            }
            finally
            {
                FreeAndNil(ref messages);
            }
        }
        catch (Exception)
        {
            FreeAndNil(ref SigMsg);
            throw;
        }
    }

    public TElDCDefaultRequestFactory()
    {
        FDefaultParameters = new TElDCParameters();
        // MDC is on by default. With an expiration time of 0, the allowed window is whatever the
        // MDC check does with zero.
        FUseMDC = true;
        FRequestExpirationTime = 0;
    }

    /// <summary>
    /// Only the default parameters are freed here. The state storage and the MDC key belong to the
    /// caller.
    /// </summary>
    public override void Destroy()
    {
        FreeAndNil(ref FDefaultParameters);
        base.Destroy();
    }

    /// <summary>
    /// Creates an asynchronous state for PKCS1 signature operation.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method creates an asynchronous state instance encoding an instruction for SBDC server to perform 
    /// PKCS1 signature operation (<see href="https://datatracker.ietf.org/doc/html/rfc3447">PKCS #1: RSA Cryptography Specifications</see>) 
    /// on behalf of the client application. The internal default parameters are used.
    /// </para>
    /// </remarks>
    public TElDCAsyncState CreatePKCS1SignRequest(string OpName, byte[] Source, int HashAlgorithm, bool IncludeKeysInResponse,
        ref string TransactionID)
    {
        return CreatePKCS1SignRequest(OpName, Source, HashAlgorithm, null, IncludeKeysInResponse, EmptyArray(), null,
            ref TransactionID);
    }

    /// <summary>
    /// Creates an asynchronous state for PKCS1 signature operation.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method creates an asynchronous state instance encoding an instruction for SBDC server to perform 
    /// PKCS1 signature operation (<see href="https://datatracker.ietf.org/doc/html/rfc3447">PKCS #1: RSA Cryptography Specifications</see>) 
    /// on behalf of the client application, using the DCPars parameter (if not NULL) or the internal defaults otherwise.
    /// </para>
    /// </remarks>
    public TElDCAsyncState CreatePKCS1SignRequest(string OpName, byte[] Source, int HashAlgorithm,
        bool IncludeKeysInResponse, byte[] AdditionalData, TElDCParameters DCPars, ref string TransactionID)
    {
        return CreatePKCS1SignRequest(OpName, Source, HashAlgorithm, null, IncludeKeysInResponse, AdditionalData, DCPars, ref TransactionID);
    }

    /// <summary>
    /// Creates an asynchronous state for PKCS1 signature operation.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method creates an asynchronous state instance encoding an instruction for SBDC server to perform 
    /// PKCS1 signature operation (<see href="https://datatracker.ietf.org/doc/html/rfc3447">PKCS #1: RSA Cryptography Specifications</see>) 
    /// on behalf of the client application with a given signing certificate. This method always initializes next instructions: 
    /// </para>
    /// <list type="bullet">
    /// <item><description>use of information from the DCPars parameter (if not NULL) or from the internal defaults otherwise;</description></item>
    /// <item><description>use of authenticated de-centralized Digital Signing requests, as defined by the corresponding configuration settings (if requested);</description></item>
    /// <item><description>inclusion of the signing certificate information into the request, as defined by the corresponding configuration settings.</description></item>
    /// </list>
    /// <para>
    /// Besides the message describing the main operation, this method also creates and encodes into the state instance a number of auxiliary messages:
    /// </para>
    /// <list type="bullet">
    /// <item><description>if the DCPars parameter contains any parameters, an additional DC parameters message will be added to request;</description></item>
    /// <item><description>if AdditionalData parameter is not an empty array, it will be encoded in a DC data message;</description></item>
    /// <item><description>if IncludeKeysInResponse parameter is set to True, the server will be instructed to include the certificates requested by DCPars into the response;</description></item>
    /// <item><description>if MDC protection is enabled, MDC messages protecting the operation and data messages will be added.</description></item>
    /// </list>
    /// </remarks>
    public TElDCAsyncState CreatePKCS1SignRequest(string OpName, byte[] Source, int HashAlgorithm,
        TElDCX509SignParameters Pars, bool IncludeKeysInResponse, byte[] AdditionalData, TElDCParameters DCPars,
        ref string TransactionID)
    {
        // When DCPars is null, the factory defaults are used, so DCPars is never null after this
        // line and the later null checks never take their else branches.
        if (DCPars == null) DCPars = FDefaultParameters;
        // Reseeds the random generator before the transaction ID is made from it.
        SBRndSeed(EmptyArray());
        TransactionID = GenerateTransactionID();
        var Result = new TElDCAsyncState();
        Result.StateType = "standard";
        Result.StateSubtypes.Add("pkcs1sig");
        var OpReq = new TElDCOperationRequestMessage();
        // An empty or null operation name falls back to "MainOperation".
        if ((OpName != null ? OpName.Length : 0) > 0) OpReq.Name = OpName;
        else OpReq.Name = "MainOperation";
        OpReq.Operation = TSBDCOperation.dcRawSign;
        OpReq.Source = Source;
        OpReq.HashAlgorithm = GetOIDByHashAlgorithm(HashAlgorithm);
        OpReq.TransactionID = TransactionID;
        if (DCPars != null) OpReq.DocumentID = DCPars.DocumentID;
        // When IncludeKeysInResponse is false, no certificates are requested, whatever DCPars
        // says.
        if (IncludeKeysInResponse)
        {
            if (DCPars != null) OpReq.RequestedCertificates = DCPars.RequestedCertificates;
            else OpReq.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
        }
        else
        {
            OpReq.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoNone;
        }

        // A default parameter object is created only when the caller passed none. Only that object
        // is freed here; one supplied by the caller is left alone.
        var mustFreePars = false;
        if (Pars == null)
        {
            Pars = new TElDCX509SignParameters();
            mustFreePars = true;
        }

        try
        {
            Pars.SaveToRDN(OpReq.Pars);
        }
        finally
        {
            if (mustFreePars)
                FreeAndNil(ref Pars);
        }

        if (DCPars != null)
            OpReq.SigningCertInfo.Assign(DCPars.SigningCertInfo);
        Result.Messages.Add(OpReq, false);
        TElDCDataMessage dataMsg;
        // A data message is added only for non-empty additional data. Null and empty arrays both
        // produce no message.
        if (AdditionalData != null && AdditionalData.Length > 0)
        {
            dataMsg = new TElDCDataMessage();
            dataMsg.Data = AdditionalData;
            Result.Messages.Add(dataMsg, false);
        }
        else
        {
            dataMsg = null;
        }

        if (DCPars != null && DCPars.Parameters.Count > 0)
        {
            var parsMsg = new TElDCParametersMessage();
            parsMsg.Pars.Assign(DCPars.Parameters);
            Result.Messages.Add(parsMsg, false);
        }

        // Integrity codes cover only the operation message and the data message, not the
        // parameters message. They have to be composed after the messages are filled in, because
        // the code is computed over their contents.
        if (FUseMDC)
        {
            var MDCMsg = ComposeMDCMessage(OpReq);
            Result.Messages.Add(MDCMsg, false);
            if (dataMsg != null)
            {
                MDCMsg = ComposeMDCMessage(dataMsg);
                Result.Messages.Add(MDCMsg, false);
            }
        }

        // Signing must come last so that the signature covers the operation, data, parameters and
        // MDC messages added above.
        if (DCPars != null && DCPars.SecurityParameters.UseAuthenticatedRequests)
        {
            SignRequest(Result, DCPars);
        }

        return Result;
    }

    /// <summary>
    /// Creates an asynchronous state for PKCS7 signature operation.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method creates an asynchronous state instance encoding an instruction for SBDC server to perform 
    /// PKCS7 CMS signature operation (<see href="https://datatracker.ietf.org/doc/html/rfc5652">Cryptographic Message Syntax (CMS)</see>) 
    /// on behalf of the client application with a given signing certificate. 
    /// </para>
    /// <para>
    /// This method always initializes next instructions: 
    /// </para>
    /// <list type="bullet">
    /// <item><description>use of information from the DCPars parameter (if not NULL) or from the internal defaults otherwise;</description></item>
    /// <item><description>use of authenticated de-centralized Digital Signing requests, as defined by the corresponding configuration settings (if requested);</description></item>
    /// <item><description>inclusion of the signing certificate information into the request, as defined by the corresponding configuration settings.</description></item>
    /// </list>
    /// <para>
    /// Besides the message describing the main operation, this method also creates and encodes into the state instance a number of auxiliary messages:
    /// </para>
    /// <list type="bullet">
    /// <item><description>if the DCPars parameter contains any parameters, an additional DC parameters message will be added to request;</description></item>
    /// <item><description>if AdditionalData parameter is not an empty array, it will be encoded in a DC data message;</description></item>
    /// <item><description>the certificates the server is asked to include into the response are taken from DCPars (signing certificates only if no parameters are available);</description></item>
    /// <item><description>if MDC protection is enabled, MDC messages protecting the operation and data messages will be added.</description></item>
    /// </list>
    /// </remarks>
    public TElDCAsyncState CreatePKCS7SignRequest(string OpName, byte[] Source, int HashAlgorithm,
        TElDCPKCS7SignParameters Pars, byte[] AdditionalData, TElDCParameters DCPars, ref string TransactionID)
    {
        // Same steps as the PKCS1 request. The difference is that the requested certificates
        // always come from DCPars, since there is no IncludeKeysInResponse switch here.
        if (DCPars == null) DCPars = FDefaultParameters;
        SBRndSeed(EmptyArray());
        TransactionID = GenerateTransactionID();
        var Result = new TElDCAsyncState();
        Result.StateType = "standard";
        Result.StateSubtypes.Add("pkcs7sig");
        var OpReq = new TElDCOperationRequestMessage();
        if ((OpName != null ? OpName.Length : 0) > 0) OpReq.Name = OpName;
        else OpReq.Name = "MainOperation";
        OpReq.Operation = TSBDCOperation.dcPKCS7Sign;
        OpReq.Source = Source;
        OpReq.HashAlgorithm = GetOIDByHashAlgorithm(HashAlgorithm);
        OpReq.TransactionID = TransactionID;
        if (DCPars != null) OpReq.DocumentID = DCPars.DocumentID;
        var mustFreePars = false;
        if (Pars == null)
        {
            Pars = new TElDCPKCS7SignParameters();
            mustFreePars = true;
        }
        
        try
        {
            Pars.SaveToRDN(OpReq.Pars);
        }
        finally
        {
            if (mustFreePars) 
                FreeAndNil(ref Pars);
        }

        OpReq.RequestedCertificates = DCPars != null ? DCPars.RequestedCertificates : TSBDCRequestedCertificatesOption.rcoSigningOnly;

        if (DCPars != null)
            OpReq.SigningCertInfo.Assign(DCPars.SigningCertInfo);
        Result.Messages.Add(OpReq, false);
        TElDCDataMessage dataMsg;
        if (AdditionalData != null && AdditionalData.Length > 0)
        {
            dataMsg = new TElDCDataMessage();
            dataMsg.Data = AdditionalData;
            Result.Messages.Add(dataMsg, false);
        }
        else
        {
            dataMsg = null;
        }

        if (DCPars != null && DCPars.Parameters.Count > 0)
        {
            var parsMsg = new TElDCParametersMessage();
            parsMsg.Pars.Assign(DCPars.Parameters);
            Result.Messages.Add(parsMsg, false);
        }

        if (FUseMDC)
        {
            var MDCMsg = ComposeMDCMessage(OpReq);
            Result.Messages.Add(MDCMsg, false);
            if (dataMsg != null)
            {
                MDCMsg = ComposeMDCMessage(dataMsg);
                Result.Messages.Add(MDCMsg, false);
            }
        }

        // Must stay last so that the request signature covers every message added before it.
        if (DCPars != null && DCPars.SecurityParameters.UseAuthenticatedRequests)
        {
            SignRequest(Result, DCPars);
        }

        return Result;
    }

    /// <summary>
    /// Processes the response to the PKCS1 signature request.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method processes the response to the PKCS1 signature request (see <see cref="CreatePKCS1SignRequest(string ,byte[] ,int ,SBDCDef.TElDCX509SignParameters ,bool ,byte[] ,SBDCSec.TElDCParameters ,ref string )"/> for more details). 
    /// </para>
    /// <para>
    /// When the server responds with an error message, this routine will raise an exception. 
    /// In case MDC protection has been used for the request, the response is verified against it as well. 
    /// </para>
    /// <para>
    /// After the response has been processed and origin verified, this method returns all parameters 
    /// and additional data (if provided by the server) to the caller:
    /// </para>
    /// <list type="bullet">
    /// <item><description>source data;</description></item>
    /// <item><description>hash algorithm identifier (in the internal encoding, see the GetHashAlgorithmByOID method for more details);</description></item>
    /// <item><description>signature value (encoded in accordance with the corresponding signature standard);</description></item>
    /// <item><description>server-provided additional data, if any was included into the response;</description></item>
    /// <item><description>certificates provided by the server, if lists were provided via the Keys and SigningKeys parameters.</description></item>
    /// </list>
    /// </remarks>
    public void ProcessPKCS1SignResponse(TElDCAsyncState State, ref byte[] Source, ref int HashAlgorithm, ref byte[] Signature,
        ref byte[] AdditionalData, TElByteArrayList Keys, TElByteArrayList SigningKeys)
    {
        // The state type and subtype are checked first, then the integrity codes, before any
        // message is read. A state whose codes fail is rejected with 131077 before the server's
        // error messages are even looked at.
        if (!StringEquals(StringToLower(State.StateType), StringToLower("standard")))
            throw new EElDCProcessingError(131073, "Bad or unsupported async state");
        if (!State.SubtypePresent("pkcs1sig"))
            throw new EElDCProcessingError(131073, "Bad or unsupported async state");
        if (VerifyResponseMDC(State) != TSBDCResponseVerificationResult.rvrSuccess)
            throw new EElDCProcessingError(131077, "Request unauthenticated");
        SBRndSeed(EmptyArray());
        int i, code;
        TElDCOperationResponseMessage resp = null;
        TElDCDataMessage data = null;
        // If several messages match, the last operation response and the last data message win.
        // The first error message found stops processing and is raised, with code 0 replaced by
        // 131075.
        for (i = 0; i <= State.Messages.Count - 1; i++)
            if (State.Messages[i] is TElDCOperationResponseMessage && ((TElDCOperationResponseMessage)State.Messages[i]).Operation == TSBDCOperation.dcRawSign)
            {
                resp = (TElDCOperationResponseMessage)State.Messages[i];
            }
            else if (State.Messages[i] is TElDCDataMessage)
            {
                data = (TElDCDataMessage)State.Messages[i];
            }
            else if (State.Messages[i] is TElDCErrorMessage)
            {
                var msg = ((TElDCErrorMessage)State.Messages[i]).ErrorMessage;
                code = ((TElDCErrorMessage)State.Messages[i]).Code;
                if (code == 0) code = 131075;
                throw new EElDCProcessingError(code, msg);
            }

        // Rejects a missing response and a response that carries no original request. Source and
        // hash algorithm are taken from the echoed original request, not from this call's
        // arguments.
        if (resp is not {OriginalMessage: TElDCOperationRequestMessage})
            throw new EElDCProcessingError(131073, "Bad or unsupported async state");
        Source = CloneArray(((TElDCOperationRequestMessage)resp.OriginalMessage).Source);
        HashAlgorithm = GetHashAlgorithmByOID(((TElDCOperationRequestMessage)resp.OriginalMessage).HashAlgorithm);
        Signature = CloneArray(resp.OperationResult);
        // Each key entry goes to at most one list. An entry is matched against the certificate OID
        // first and then the signing-certificate OID. When Keys is null, certificate entries are
        // skipped rather than sent to SigningKeys.
        if (Keys != null || SigningKeys != null)
            for (i = 0; i <= resp.KeysRDN.Count - 1; i++)
                if (Keys != null && CompareContent(resp.KeysRDN.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE))
                {
                    Keys.Add(resp.KeysRDN[i]);
                }
                else if (SigningKeys != null && CompareContent(resp.KeysRDN.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE))
                {
                    SigningKeys.Add(resp.KeysRDN[i]);
                }

        // AdditionalData is always set on return: an empty array when there is no data message,
        // otherwise a copy of its data.
        if (data != null) AdditionalData = CloneArray(data.Data);
        else AdditionalData = EmptyArray();
    }

    /// <summary>
    /// Processes the response to the PKCS7 signature request.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method processes the response to the PKCS7 signature request (see <see cref="CreatePKCS7SignRequest(string ,byte[] ,int ,SBDCDef.TElDCPKCS7SignParameters ,byte[] ,SBDCSec.TElDCParameters ,ref string )"/> for more details). 
    /// </para>
    /// <para>
    /// When the server responds with an error message, this routine will raise an exception. 
    /// In case MDC protection has been used for the request, the response is verified against it as well. 
    /// </para>
    /// <para>
    /// After the response has been processed and origin verified, this method returns all parameters 
    /// and additional data (if provided by the server) to the caller:
    /// </para>
    /// <list type="bullet">
    /// <item><description>source data;</description></item>
    /// <item><description>hash algorithm identifier (in the internal encoding, see the GetHashAlgorithmByOID method for more details);</description></item>
    /// <item><description>signature value (encoded in accordance with the corresponding signature standard);</description></item>
    /// <item><description>server-provided additional data, if any was included into the response;</description></item>
    /// <item><description>certificates provided by the server, if lists were provided via the Keys and SigningKeys parameters.</description></item>
    /// </list>
    /// </remarks>
    public void ProcessPKCS7SignResponse(TElDCAsyncState State, ref byte[] Source, ref int HashAlgorithm, ref byte[] Signature,
        ref byte[] AdditionalData, TElByteArrayList Keys, TElByteArrayList SigningKeys)
    {
        // Same rules as the PKCS1 processing, but only responses for the PKCS7 operation are
        // accepted.
        if (!StringEquals(StringToLower(State.StateType), StringToLower("standard")))
            throw new EElDCProcessingError(131073, "Bad or unsupported async state");
        if (!State.SubtypePresent("pkcs7sig"))
            throw new EElDCProcessingError(131073, "Bad or unsupported async state");
        if (VerifyResponseMDC(State) != TSBDCResponseVerificationResult.rvrSuccess)
            throw new EElDCProcessingError(131077, "Request unauthenticated");
        SBRndSeed(EmptyArray());
        int i, code;
        TElDCOperationResponseMessage resp = null;
        TElDCDataMessage data = null;
        for (i = 0; i <= State.Messages.Count - 1; i++)
            if (State.Messages[i] is TElDCOperationResponseMessage && ((TElDCOperationResponseMessage)State.Messages[i]).Operation == TSBDCOperation.dcPKCS7Sign)
            {
                resp = (TElDCOperationResponseMessage)State.Messages[i];
            }
            else if (State.Messages[i] is TElDCDataMessage)
            {
                data = (TElDCDataMessage)State.Messages[i];
            }
            else if (State.Messages[i] is TElDCErrorMessage)
            {
                var msg = ((TElDCErrorMessage)State.Messages[i]).ErrorMessage;
                code = ((TElDCErrorMessage)State.Messages[i]).Code;
                if (code == 0) code = 131075;
                throw new EElDCProcessingError(code, msg);
            }

        if (resp is not {OriginalMessage: TElDCOperationRequestMessage})
            throw new EElDCProcessingError(131073, "Bad or unsupported async state");
        Source = CloneArray(((TElDCOperationRequestMessage)resp.OriginalMessage).Source);
        HashAlgorithm = GetHashAlgorithmByOID(((TElDCOperationRequestMessage)resp.OriginalMessage).HashAlgorithm);
        Signature = CloneArray(resp.OperationResult);
        if (Keys != null || SigningKeys != null)
            for (i = 0; i <= resp.KeysRDN.Count - 1; i++)
                if (Keys != null && CompareContent(resp.KeysRDN.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE))
                {
                    Keys.Add(resp.KeysRDN[i]);
                }
                else if (SigningKeys != null && CompareContent(resp.KeysRDN.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE))
                {
                    SigningKeys.Add(resp.KeysRDN[i]);
                }

        if (data != null) AdditionalData = CloneArray(data.Data);
        else AdditionalData = EmptyArray();
    }

    /// <summary>
    /// Verifies the MDC protection applied to the response messages.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method verifies the MDC protection of the operation and data messages contained in the response.
    /// </para>
    /// <para>
    /// The verification routine will return rvrSuccess only if all protected messages could be verified successfully against the encoded protection, 
    /// or if MDC protection is not used. 
    /// </para>
    /// <para>
    /// Otherwise it will return the result of the first message that failed verification.
    /// </para>
    /// </remarks>
    public TSBDCResponseVerificationResult VerifyResponseMDC(TElDCAsyncState AsyncState)
    {
        int i, j;
        TSBDCResponseVerificationResult result;
        TElDCBaseMessage orgMsg;
        if (!StringEquals(StringToLower(AsyncState.StateType), StringToLower("standard")))
            return TSBDCResponseVerificationResult.rvrUnsupported;
        if (!AsyncState.SubtypePresent("pkcs1sig") && !AsyncState.SubtypePresent("pkcs7sig"))
            return TSBDCResponseVerificationResult.rvrUnsupported;
        // When MDC is off, every standard PKCS1 or PKCS7 state passes. When it is on, a state with
        // no response or data message gives rvrUnsupported, because the loop never sets a result.
        if (UseMDC)
        {
            result = TSBDCResponseVerificationResult.rvrUnsupported;
            for (i = 0; i <= AsyncState.Messages.Count - 1; i++)
                if (AsyncState.Messages[i] is TElDCOperationResponseMessage || AsyncState.Messages[i] is TElDCDataMessage)
                {
                    if (AsyncState.Messages[i] is TElDCOperationResponseMessage)
                        orgMsg = ((TElDCOperationResponseMessage)AsyncState.Messages[i]).OriginalMessage;
                    else orgMsg = AsyncState.Messages[i];
                    // A response with no original request cannot be matched to a code, so the
                    // whole check fails as unsupported.
                    if (orgMsg == null)
                        return TSBDCResponseVerificationResult.rvrUnsupported;
                    // A protected message with no matching code stays rvrUnsigned. When several
                    // codes target the same ID, the first one that fails ends the search.
                    result = TSBDCResponseVerificationResult.rvrUnsigned;
                    for (j = 0; j <= AsyncState.Messages.Count - 1; j++)
                        if (AsyncState.Messages[j] is TElDCMessageMDCMessage && ((TElDCMessageMDCMessage)AsyncState.Messages[j]).TargetID == orgMsg.ID)
                        {
                            result = VerifyMDCMessage(orgMsg, (TElDCMessageMDCMessage)AsyncState.Messages[j]);
                            if (result != TSBDCResponseVerificationResult.rvrSuccess)
                                break;
                        }

                    if (result != TSBDCResponseVerificationResult.rvrSuccess)
                        break;
                }

            return result;
        }

        return TSBDCResponseVerificationResult.rvrSuccess;
    }

    /// <summary>
    /// Extracts the raw additional data from the DC message encoding and returns it.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method returns the data of the first DC data message contained in the asynchronous state. 
    /// </para>
    /// <para>
    /// If there is no raw additional data in the DC message (that is, that the server has 
    /// not returned any additional data), this method returns an empty array.
    /// </para>
    /// </remarks>
    public byte[] ExtractAdditionalData(TElDCAsyncState AsyncState)
    {
        // Only the state type is checked here, not the subtype, so any standard state is accepted.
        // Only the first data message is returned, as a copy.
        if (!StringEquals(StringToLower(AsyncState.StateType), StringToLower("standard")))
            throw new EElDCProcessingError(131073, "Bad or unsupported async state");
        var Result = EmptyArray();
        for (var i = 0; i <= AsyncState.Messages.Count - 1; i++)
            if (AsyncState.Messages[i] is TElDCDataMessage)
            {
                Result = CloneArray(((TElDCDataMessage)AsyncState.Messages[i]).Data);
                break;
            }

        return Result;
    }

    /// <summary>
    /// The asynchronous state storage.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Use this property to specify or return the asynchronous state storage used by the component.
    /// </para>
    /// </remarks>
    public TElCustomDCStateStorage StateStorage
    {
        get => FStateStorage;
        set => FStateStorage = value;
    }

    /// <summary>
    /// Stores default de-centralized Digital Signing parameters that will be included into the asynchronous state and utilized while
    /// communicating with the Digital Signing service.
    /// </summary>
    public TElDCParameters DefaultParameters => FDefaultParameters;

    /// <summary>
    /// Defines the time span (in milliseconds) within which the response received from the DC service is valid.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The default interval is 0. 
    /// </para>
    /// </remarks>
    public int RequestExpirationTime
    {
        get => FRequestExpirationTime;
        set => FRequestExpirationTime = value;
    }

    /// <summary>
    /// The key used to protect MDC-protected messages exchanged with the server. 
    /// </summary>
    /// <remarks>
    /// <para>
    /// Specify the key value within this property only if MDC protection is used to ensure the integrity of the messages being transmitted.
    /// </para>
    /// <para>
    /// The same key is used both when the request is composed and when the response is later verified.
    /// </para>
    /// </remarks>
    public byte[] MDCKey
    {
        get => FMDCKey;
        set => FMDCKey = value;
    }

    /// <summary>
    /// Determines whether MDC protection is used in de-centralized Digital Signing messages.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Set this property to True to protect the operation and data messages of the requests with MDC values 
    /// and to verify the MDC values of the responses. The default value is True.
    /// </para>
    /// <para>
    /// The server and the client must use the same MDCKey when this protection is enabled.
    /// </para>
    /// </remarks>
    public bool UseMDC
    {
        get => FUseMDC;
        set => FUseMDC = value;
    }
}
#endregion

#region common utils
public static class __Global
{
    /// <summary>
    /// This lazily created shared factory is registered as a global object; the double check around
    /// the lock ensures only one is created.
    /// </summary>
    internal static TElDCDefaultRequestFactory G_DefaultDCRequestFactory = null;

    public static TElDCDefaultRequestFactory DefaultDCRequestFactory()
    {
        if (G_DefaultDCRequestFactory == null)
        {
            // Checked again under the lock so two threads cannot both create and register a
            // factory.
            AcquireGlobalLock();
            try
            {
                if (G_DefaultDCRequestFactory == null)
                {
                    G_DefaultDCRequestFactory = new TElDCDefaultRequestFactory();
                    RegisterGlobalObject(G_DefaultDCRequestFactory);
                }
            }
            finally
            {
                ReleaseGlobalLock();
            }
        }

        var Result = G_DefaultDCRequestFactory;
        return Result;
    }

    /// <summary>
    /// These texts match the literals the factory throws with: 131073 for a bad state and 131077
    /// for an unauthenticated request.
    /// </summary>
    internal const string SUnsupportedAuthRecVersion = "Unsupported AuthRec version";
    internal const string SRequestUnauthenticated = "Request unauthenticated";
    internal const string SBadAsyncState = "Bad or unsupported async state";

    public const TSBDCResponseVerificationResult rvrSuccess = TSBDCResponseVerificationResult.rvrSuccess;
    public const TSBDCResponseVerificationResult rvrUnknown = TSBDCResponseVerificationResult.rvrUnknown;
    public const TSBDCResponseVerificationResult rvrUnsupported = TSBDCResponseVerificationResult.rvrUnsupported;
    public const TSBDCResponseVerificationResult rvrUnsigned = TSBDCResponseVerificationResult.rvrUnsigned;
    public const TSBDCResponseVerificationResult rvrBadSignature = TSBDCResponseVerificationResult.rvrBadSignature;
    public const TSBDCResponseVerificationResult rvrExpired = TSBDCResponseVerificationResult.rvrExpired;
    public const TSBDCResponseVerificationResult rvrDuplicate   = TSBDCResponseVerificationResult.rvrDuplicate;
}

public class EElDCProcessingError : SBBaseClasses.ESecureBlackboxError
{
    public EElDCProcessingError(string AMessage)
        : base(AMessage)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessage)
        : base(AErrorCode, AMessage)
    {
    }

    public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessage)
        : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessage, Exception InnerException)
        : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
        : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, string Param1)
        : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1)
        : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElDCProcessingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDCProcessingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}
#endregion
