using System;
using System.Security.Cryptography;
using SBUtils;

using SBSimpleSSL;
using SBSimpleFTPS;
using SBSSLCommon;
using SBSSLConstants;
using SBConstants;
using SBSocket;
using SBSocketClient;
using SBTypes;
using System.Linq;

namespace nsoftware.SecureBlackbox
{
#if !CLOUD_BUILD
   using SBCustomCertStorage;
   using SBCertValidation;
#endif

   public abstract class sbx200bq : sbx200kg
   {
      #region Variable declaration
      protected sbx200u bhl;
      protected sbx200u bhm;
      protected sbx200u bhn;
      protected sbx200u bho;
      protected sbx200u bhp;
      protected sbx200u bhq;
      protected sbx200ac bhr;
      protected sbx200ac bhs;
      protected sbx200ad bht;
      protected sbx200ad bhu;
      protected SBCustomCertStorage.TElMemoryCertStorage bhv;
      protected SBCustomCertStorage.TElMemoryCertStorage bhw;
      protected SBCustomCertStorage.TElMemoryCertStorage bhx;
      protected SBCRLStorage.TElMemoryCRLStorage bhy;
      protected SBOCSPStorage.TElOCSPResponseStorage bhz;
      protected sbx200ae bia;
      protected sbx200af bib;
      protected sbx200ag bic;
      protected sbx200k1 bid;
      protected sbx200u bie;
      protected sbx200u bif;
      protected sbx200u big;
      protected SBCustomCertStorage.TElMemoryCertStorage bih;

      protected sbx200br bii;
      protected sbx200ab bij;
      protected int bik;
      protected string bil;
      protected bool bim;
      protected bool bin;
      protected bool bio;
      protected bool bip;

      protected override string cb(string A_0)
      {
        if (SBStrUtils.__Global.StringEquals(A_0, "TolerateMinorChainIssues", true))
        return (((sbx200t.lj)ml.a).a(bim));
        else if (SBStrUtils.__Global.StringEquals(A_0, "UseSystemCertificates", true))
        return (((sbx200t.lj)ml.a).a(bin));
        else if (SBStrUtils.__Global.StringEquals(A_0, "IgnoreSystemTrust", true))
        return (((sbx200t.lj)ml.a).a(bio));
        else if (SBStrUtils.__Global.StringEquals(A_0, "UseMicrosoftCTL", true))
        return (((sbx200t.lj)ml.a).a(bip));
        else if (SBStrUtils.__Global.StringEquals(A_0, "TLSExtensions", true))
        return (((sbx200t.lj)ml.a).a(bil));
        else
        return (base.cb(A_0));
      }

      protected override void cc(string A_0, string A_1)
      {
        if (SBStrUtils.__Global.StringEquals(A_0, "TolerateMinorChainIssues", true))
        bim = ((sbx200t.lj)ml.a).a(A_1, bim);
        else if (SBStrUtils.__Global.StringEquals(A_0, "UseSystemCertificates", true))
        bin = ((sbx200t.lj)ml.a).a(A_1, bin);
        else if (SBStrUtils.__Global.StringEquals(A_0, "IgnoreSystemTrust", true))
        bio = ((sbx200t.lj)ml.a).a(A_1, bio);
        else if (SBStrUtils.__Global.StringEquals(A_0, "UseMicrosoftCTL", true))
        bip = ((sbx200t.lj)ml.a).a(A_1, bip);
        else if (SBStrUtils.__Global.StringEquals(A_0, "TLSExtensions", true))
        bil = ml.a.b(A_1);
        else
        base.cc(A_0, A_1);
      }

      public sbx200bq(object A_0, object A_1) : base(A_0, A_1)
      {
         bhl = new sbx200u();
         bhn = new sbx200u();
         bhp = new sbx200u();
         bhr = new sbx200ac();
         bht = new sbx200ad();
         bhm = bhl;
         bho = bhn;
         bhq = bhp;
         bhs = bhr;
         bhu = bht;
         bhv = new SBCustomCertStorage.TElMemoryCertStorage(null);
         bhw = new SBCustomCertStorage.TElMemoryCertStorage(null);
         bhx = new SBCustomCertStorage.TElMemoryCertStorage(null);
         bhy = new SBCRLStorage.TElMemoryCRLStorage();
         bhz = new SBOCSPStorage.TElOCSPResponseStorage();
         bia = new sbx200ae();
         bib = new sbx200af();
         bic = new sbx200ag();
         bid = new sbx200k1(bib, bia, bic);
         bie = new sbx200u();
         bif = bie;
         big = new sbx200u();
         bih = new SBCustomCertStorage.TElMemoryCertStorage(null);
         bii = new sbx200br();
         bij = new sbx200ab();
         bil = "";
         bik = 0;
         bim = false;
         bin = true;
         bio = false;
         bip = false;

         sbx200k8.a().j();
      }

      public override void cj()
      {
         object L_0;

         bif = null;

         L_0 = bie;
         sbx200jo.a(ref L_0);
         bie = (sbx200u)L_0;

         L_0 = big;
         sbx200jo.a(ref L_0);
         big = (sbx200u)L_0;

         L_0 = bih;
         sbx200jo.a(ref L_0);
         bih = (SBCustomCertStorage.TElMemoryCertStorage)L_0;

         L_0 = bij;
         sbx200jo.a(ref L_0);
         bij = (sbx200ab)L_0;

         L_0 = bii;
         sbx200jo.a(ref L_0);
         bii = (sbx200br)L_0;

         L_0 = bid;
         sbx200jo.a(ref L_0);
         bid = (sbx200k1)L_0;

         L_0 = bhv;
         sbx200jo.a(ref L_0);
         bhv = (SBCustomCertStorage.TElMemoryCertStorage)L_0;

         L_0 = bhw;
         sbx200jo.a(ref L_0);
         bhw = (SBCustomCertStorage.TElMemoryCertStorage)L_0;

         L_0 = bhx;
         sbx200jo.a(ref L_0);
         bhx = (SBCustomCertStorage.TElMemoryCertStorage)L_0;

         L_0 = bhy;
         sbx200jo.a(ref L_0);
         bhy = (SBCRLStorage.TElMemoryCRLStorage)L_0;

         L_0 = bhz;
         sbx200jo.a(ref L_0);
         bhz = (SBOCSPStorage.TElOCSPResponseStorage)L_0;

         bhm = null;
         bho = null;
         bhq = null;
         bhs = null;
         bhu = null;

         L_0 = bhl;
         sbx200jo.a(ref L_0);
         bhl = (sbx200u)L_0;

         L_0 = bhn;
         sbx200jo.a(ref L_0);
         bhn = (sbx200u)L_0;

         L_0 = bhp;
         sbx200jo.a(ref L_0);
         bhp = (sbx200u)L_0;

         L_0 = bhr;
         sbx200jo.a(ref L_0);
         bhr = (sbx200ac)L_0;

         L_0 = bht;
         sbx200jo.a(ref L_0);
         bht = (sbx200ad)L_0;

         L_0 = bia;
         sbx200jo.a(ref L_0);
         bia = (sbx200ae)L_0;

         L_0 = bib;
         sbx200jo.a(ref L_0);
         bib = (sbx200af)L_0;

         L_0 = bic;
         sbx200jo.a(ref L_0);
         bic = (sbx200ag)L_0;

         base.cj();
      }
      #endregion

      #region Internal interface

      protected abstract void ae(string A_0, bool[] A_1);
      protected abstract void af(string A_0, string A_1, string A_2, string A_3, string[] A_4);
      protected virtual void ah(object A_0, SBSSLCommon.TSBSSLExtensionDisposition A_1)
      {
      }
      protected virtual void ai(object A_0)
      {
      }
      protected virtual void ag(string A_0, string A_1)
      {
      }
      protected void a(SBCertValidator.TElX509CertificateValidator A_0)
      {
         sbx200kj.a(A_0, bic.RevocationCheck, false, bim, 0, bin, bio, bip,
         bhv, bhx, bhy, bhz, bhw);
      }

      protected void a(SBHTTPSClient.TElHTTPSClient A_0)
      {
         a((TElCustomSimpleSSLClient)A_0);

         am(A_0);
      }

      protected void a(object A_0, SBX509.TElX509Certificate A_1, ref SBX509.TSBCertificateValidity A_2, ref int A_3)
      {
         string L_0 = f(A_0);

         if (A_1.Chain == null || A_1.Chain[0].Equals(A_1))
         {
            sbx200kk.a(A_1, big, true);

            bool[] validationResult = sbx200jo.b(A_2 == SBX509.TSBCertificateValidity.cvOk);

            ae(L_0, validationResult);

            if (sbx200jo.a(validationResult))
            {
               A_2 = SBX509.TSBCertificateValidity.cvOk;
               if (this.bif != null)
                  sbx200kk.a(bif, bih, true);
               else
                  bih.Clear();
            }
            else
               A_2 = SBX509.TSBCertificateValidity.cvInvalid;
         }
         else
            A_2 = SBX509.TSBCertificateValidity.cvOk;
      }

      protected void a(object A_0, SBSSLCommon.TSBSSLExtensionDisposition A_1)
      {
         ah(A_0, A_1);
      }

      protected void a(object A_0, ref SBCertValidator.TElX509CertificateValidator A_1, SBX509.TElX509Certificate A_2)
      {
         a(A_1);
         bid.a(A_1);
      }

      protected void a(object A_0, SBCertValidator.TElX509CertificateValidator A_1, SBX509.TElX509Certificate A_2, ref SBX509.TSBCertificateValidity A_3, ref int A_4)
      {
         string L_0 = f(A_0);

         bii.ValidationLog = bii.ValidationLog + A_1.InternalLogger.Log.Text;
         bii.ChainValidationResult = sbx200kj.a(A_3);
         bii.ChainValidationDetails = sbx200kj.q(A_4);

         sbx200kk.a(A_2, big, true);

         if (TLSSettings.AutoValidateCertificates)
         {
            bool[] validationResult = sbx200jo.b(A_3 == SBX509.TSBCertificateValidity.cvOk);

            ae(L_0, validationResult);

            if (sbx200jo.a(validationResult))
            {
               A_3 = SBX509.TSBCertificateValidity.cvOk;
               if (this.bif != null)
                  sbx200kk.a(bif, bih, true);
               else
                  bih.Clear();
            }
            else
               A_3 = SBX509.TSBCertificateValidity.cvInvalid;
         }

         bid.b(A_1);
      }

      protected void g(object A_0)
      {
         ai(A_0);
      }

      protected void a(object A_0, string A_1, ref byte[] A_2, ref byte[] A_3, ref int A_4)
      {
         bii.PreSharedIdentityHint = A_1;
         ag("TLSExtensions.PreSharedIdentityHint", A_1);

         A_2 = SBStrUtils.__Global.StrToUTF8(bic.PreSharedIdentity);
         A_3 = SBUtils.__Global.CloneArray(bic.PreSharedKeyBytes);
         A_4 = sbx200m9.a(bic.PreSharedKeyCiphersuite);
      }

      protected void a(object A_0, ref SBX509.TElX509Certificate A_1)
      {
         if (bih != null && bik < bih.Count)
         {
            A_1 = bih[bik];
            bik++;
         }
         else
         {
            A_1 = null;
            bik = 0;
         }
      }

      protected void a(object A_0, SBPublicKeyCrypto.TElPublicKeyMaterial A_1, SBPublicKeyCrypto.TElPublicKeyCrypto A_2, byte[] A_3, ref byte[] A_4)
      {
         try
         {
            string L_0 = "";
            string L_1 = "";
            string L_2;

            if (A_2 != null)
            {
               L_0 = sbx200kj.d(A_2.HashAlgorithm);

               if (A_2.InputIsHash)
                  L_1 = "InputIsHash=1";
               else
                  L_1 = "InputIsHash=0";

               if (A_2 is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
               {
                  SBPublicKeyCrypto.TElRSAPublicKeyCrypto L_3 = A_2 as SBPublicKeyCrypto.TElRSAPublicKeyCrypto;

                  if (L_3.CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3)
                     L_1 += ";Scheme=SSL3";
                  else if (L_3.CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS)
                     L_1 = L_1 + ";Scheme=PSS;SaltSize=" + sbx200jo.a(L_3.SaltSize) +
                        ";TrailerField=" + sbx200jo.a(L_3.TrailerField) +
                        ";MGFAlgorithm=" + sbx200jo.a(L_3.MGFAlgorithm) +
                        ";StrLabel=" + L_3.StrLabel;
                  else
                     L_1 += ";Scheme=PKCS1";
               }
            }

            string L_4 = sbx200jo.b(A_3, 0, A_3 != null ? A_3.Length : 0);

            if (bij.Mode == 3 || bij.Mode == 4)
               L_2 = sbx200kj.a(bij, "", L_0, L_1, L_4);
            else
               L_2 = L_4;

            string[] L_5 = sbx200jo.p("");

            af("", L_0, L_1, L_2, L_5);

            if (bij.Mode == 3 || bij.Mode == 4)
               A_4 = sbx200jo.e(sbx200kj.a(bij, sbx200jo.a(L_5)));
            else
               A_4 = sbx200jo.e(sbx200jo.a(L_5));
         }
         catch (Exception)
         {
            A_4 = SBUtils.__Global.EmptyArray();
         }
      }

      protected void a(object A_0, bool A_1, SBPublicKeyCrypto.TElPublicKeyMaterial A_2, SBPublicKeyCrypto.TElPublicKeyCrypto A_3, byte[] A_4, ref byte[] A_5)
      {
         a(A_0, A_2, A_3, A_4, ref A_5);
      }

      protected void a(SBSimpleSSL.TElCustomSimpleSSLClient A_0)
      {
         if (A_0 is SBHTTPSClient.TElHTTPSClient)
         {
            sbx200o5.a(A_0 as SBHTTPSClient.TElHTTPSClient, bib, bia, bic);
            sbx200m9.a(A_0.Client, bil);
         }
         else
            sbx200m9.a(A_0, bib, bia, bic, bil);

        if (ExternalCrypto.n() == 2)
        {
          A_0.RemoteSigningParams.CertificateIndex = 0;
          A_0.OnRemoteSign += a;
        }
        else
        {
          A_0.RemoteSigningParams.CertificateIndex = -1;
          A_0.OnRemoteSign -= a;
        }

        bik = 0;

         big.Clear();

         // client cert storage option


         A_0.ClientCertStorage = bih;
      }

      protected void a(SBSSLClient.TElSSLClient A_0,
      SBSocket.TElSocket A_1)
      {
         sbx200m9.a(A_0, bic, bil);
         sbx200m9.a(A_1, bib);

        if (ExternalCrypto.n() == 2)
        {
          A_0.RemoteSigningParams.CertificateIndex = 0;
          A_0.OnRemoteSign += a;
        }
        else
        {
          A_0.RemoteSigningParams.CertificateIndex = -1;
          A_0.OnRemoteSign -= a;
        }

        bik = 0;

        big.Clear();

        A_0.ClientCertStorage = bih;
      }

      protected void a(SBSimpleFTPS.TElSimpleFTPSClient A_0)
      {
         sbx200m9.a(A_0, bic, bil);
         sbx200m9.a(A_0, bib, bia);

         A_0.DataSocketBinding.LocalIntfAddress = bib.LocalAddress;

        if (ExternalCrypto.n() == 2)
        {
          A_0.RemoteSigningParams.CertificateIndex = 0;
          A_0.OnRemoteSign += a;
        }
        else
        {
          A_0.RemoteSigningParams.CertificateIndex = -1;
          A_0.OnRemoteSign -= a;
        }

        bik = 0;

        big.Clear();

        A_0.ClientCertStorage = bih;
      }

      protected internal void b(SBHTTPSClient.TElHTTPSClient A_0)
      {
         b((TElCustomSimpleSSLClient)A_0);
      }

      protected void b(SBSimpleSSL.TElCustomSimpleSSLClient A_0)
      {
         A_0.OnCertificateValidate += a;
         A_0.OnCertValidatorPrepared += a;
         A_0.OnCertValidatorFinished += a;

         A_0.OnKeyNeeded += a;

         A_0.OnCertificateNeededEx += a;

         A_0.OnCiphersNegotiated += g;
      }

      protected void a(SBSSLClient.TElSSLClient A_0)
      {
         A_0.OnCertificateValidate += a;
         A_0.OnCertValidatorPrepared += a;
         A_0.OnCertValidatorFinished += a;

         A_0.OnKeyNeeded += a;

         A_0.OnCertificateNeededEx += a;

         A_0.OnExtensionsReceived += a;

         A_0.OnCiphersNegotiated += g;
      }

      protected void b(SBSimpleFTPS.TElSimpleFTPSClient A_0)
      {
         A_0.OnCertificateValidate += a;

         A_0.OnCertValidatorPrepared += a;
         A_0.OnCertValidatorFinished += a;

         A_0.OnKeyNeeded += a;

         A_0.OnCertificateNeededEx += a;

         A_0.OnCiphersNegotiated += g;
      }

      protected string f(object A_0)
      {
         string L_0;
         if (A_0 is SBSimpleSSL.TElCustomSimpleSSLClient)
         {
            bii.bjj = (A_0 as SBSimpleSSL.TElCustomSimpleSSLClient).ConnectionInfo.ClientAuthRequested;

            L_0 = (A_0 as SBSimpleSSL.TElCustomSimpleSSLClient).RemoteHost;
            if (sbx200jo.y(L_0))
               L_0 = (A_0 as SBSimpleSSL.TElCustomSimpleSSLClient).RemoteIP;

            if ((A_0 as SBSimpleSSL.TElCustomSimpleSSLClient).ClientCertStorage == null)
               (A_0 as SBSimpleSSL.TElCustomSimpleSSLClient).ClientCertStorage = bih;
         }
         else if (A_0 is SBSSLClient.TElSSLClient)
         {
            bii.bjj = (A_0 as SBSSLClient.TElSSLClient).ConnectionInfo.ClientAuthRequested;

            L_0 = (A_0 as SBSSLClient.TElSSLClient).RemoteHost;
            if (sbx200jo.y(L_0))
               L_0 = (A_0 as SBSSLClient.TElSSLClient).RemoteIP;

            if ((A_0 as SBSSLClient.TElSSLClient).ClientCertStorage == null)
               (A_0 as SBSSLClient.TElSSLClient).ClientCertStorage = bih;
         }
         else if (A_0 is SBSimpleFTPS.TElSimpleFTPSClient)
         {
            bii.bjj = (A_0 as SBSimpleFTPS.TElSimpleFTPSClient).ControlConnectionInfo.ClientAuthRequested;

            L_0 = (A_0 as SBSimpleFTPS.TElSimpleFTPSClient).RemoteHost;
            if (sbx200jo.y(L_0))
               L_0 = (A_0 as SBSimpleFTPS.TElSimpleFTPSClient).RemoteIP;

            if ((A_0 as SBSimpleFTPS.TElSimpleFTPSClient).ClientCertStorage == null)
               (A_0 as SBSimpleFTPS.TElSimpleFTPSClient).ClientCertStorage = bih;
         }
         else
            L_0 = "";

         return (L_0);
      }

      protected void dr()
      {
         bhv.Clear();
         bhw.Clear();
         bhx.Clear();
         bhy.Clear();
         bhz.Clear();
         bih.Clear();
      }

      protected void ds()
      {
         sbx200kk.a(bhl, bhv, true);
         sbx200kk.a(bhn, bhw, true);
         sbx200kk.a(bhp, bhx, true);
         sbx200kk.a(bhr, bhy, true);
         sbx200kk.a(bht, bhz, true);

         sbx200kk.a(bie, bih, true);
      }
      #endregion

      #region Property access methods
      public sbx200u dt()
      {
         return (bhm);
      }

      public void a(sbx200u A_0)
      {
         if (A_0 != bhm)
         {
            if (A_0 != null)
            {
               bhl.c(A_0);
               bhm = bhl;
            }
            else
            {
               bhl.Clear();
               bhm = null;
            }
         }
      }

      public sbx200u du()
      {
         return (bhq);
      }

      public void b(sbx200u A_0)
      {
         if (A_0 != bhq)
         {
            if (A_0 != null)
            {
               bhp.c(A_0);
               bhq = bhp;
            }
            else
            {
               bhp.Clear();
               bhq = null;
            }
         }
      }

      public sbx200u dv()
      {
         return (bho);
      }

      public void c(sbx200u A_0)
      {
         if (A_0 != bho)
         {
            if (A_0 != null)
            {
               bhn.c(A_0);
               bho = bhn;
            }
            else
            {
               bhn.Clear();
               bho = null;
            }
         }
      }

      public sbx200ac dw()
      {
         return (bhs);
      }

      public void a(sbx200ac A_0)
      {
         if (A_0 != bhs)
         {
            if (A_0 != null)
            {
               bhr.c(A_0);
               bhs = bhr;
            }
            else
            {
               bhr.Clear();
               bhs = null;
            }
         }
      }

      public sbx200ad dx()
      {
         return (bhu);
      }

      public void a(sbx200ad A_0)
      {
         if (A_0 != bhu)
         {
            if (A_0 != null)
            {
               bht.c(A_0);
               bhu = bht;
            }
            else
            {
               bht.Clear();
               bhu = null;
            }
         }
      }

      public sbx200u dy()
      {
         return (bif);
      }

      public void d(sbx200u A_0)
      {
         if (A_0 != bif)
         {
            if (A_0 != null)
            {
               bie.c(A_0);
               bif = bie;
            }
            else
            {
               bie.Clear();
               bif = null;
            }
         }
      }

      public sbx200u dz()
      {
         return (big);
      }

      public sbx200ae d0()
      {
         return (bia);
      }

      public sbx200af d1()
      {
         return (bib);
      }

      public sbx200ag d2()
      {
         return (bic);
      }

      public sbx200br d3()
      {
         return (bii);
      }

      public sbx200ab d4()
      {
         return (bij);
      }
      #endregion

      #region Properties
      public sbx200u TrustedCertificates
      {
         get { return (dt()); }
         set { a(value); }
      }

      public sbx200u KnownCertificates
      {
         get { return (du()); }
         set { b(value); }
      }

      public sbx200u BlockedCertificates
      {
         get { return (dv()); }
         set { c(value); }
      }

      public sbx200ac KnownCRLs
      {
         get { return (dw()); }
         set { a(value); }
      }

      public sbx200ad KnownOCSPs
      {
         get { return (dx()); }
         set { a(value); }
      }

      public sbx200u ClientChain
      {
         get { return (dy()); }
         set { d(value); }
      }

      public sbx200u ServerChain
      {
         get { return (dz()); }
      }

      public sbx200ae Proxy
      {
         get { return (d0()); }
      }

      public sbx200af SocketSettings
      {
         get { return (d1()); }
      }

      public sbx200ag TLSSettings
      {
         get { return (d2()); }
      }

      public sbx200br ConnectionInfo
      {
         get { return (d3()); }
      }

      public sbx200ab ExternalCrypto
      {
         get { return (d4()); }
      }
      #endregion

      public static void e()
      {
         b(ml.a);
      }

      public static void c()
      {
         a(ml.a);
      }

      public override sbx200t.lj cd()
      {
         return (ml.a);
      }

      public static void b(sbx200t.lj A_0)
      {
         sbx200t.b(A_0);
      }

      public static void a(sbx200t.lj A_0)
      {
         sbx200t.a(A_0);
      }

      public class ml : sbx200kg.li
      {
         public static readonly ml a;

         protected ml()
         {
         }

         static ml()
         {
            a = new ml();
         }

         public override Type ce()
         {
            return (typeof(sbx200bq));
         }

         public override object cf(object A_0, object A_1)
         {
            throw (new Exception("abstract method"));
         }

         public override void cg()
         {
            sbx200bq.b(this);
         }

         public override void ch()
         {
            sbx200bq.a(this);
         }
      }

   }
}
