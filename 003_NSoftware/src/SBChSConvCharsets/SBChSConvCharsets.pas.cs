/*
 * Registers a long list of charsets in one call. Initialize takes a private lock and runs
 * InitializeOnce, which checks and sets bIsInit. It then calls Initialize on each ISO 8859, code
 * page, Big Five, KOI8, Mac and other charset unit in turn. Finally it hands the six Unicode
 * charsets of SBChSConv straight to SBChSConvBase's RegisterCharset. The Korean classes of
 * SBChSCJK are not touched here; they register from their own static constructors.
 */
using System.Runtime.CompilerServices;
using SBCharset;
using SBChSConv;
using csISO_8859_2;
using csISO_8859_3;
using csISO_8859_4;
using csISO_8859_5;
using csISO_8859_6;
using csISO_8859_7;
using csISO_8859_8;
using csISO_8859_8i;
using csISO_8859_9;
using csISO_8859_10;
using csISO_8859_11;
using csISO_8859_13;
using csISO_8859_14;
using csISO_8859_15;
using csISO_8859_16;
using csCP1250;
using csCP1251;
using csCP1252;
using csCP1253;
using csCP1254;
using csCP1255;
using csCP1256;
using csCP1257;
using csCP1258;
using csCP037;
using csCP424;
using csCP437;
using csCP500;
using csCP737;
using csCP775;
using csCP850;
using csCP852;
using csCP853;
using csCP855;
using csCP856;
using csCP857;
using csCP860;
using csCP861;
using csCP862;
using csCP863;
using csCP864;
using csCP865;
using csCP866;
using csCP869;
using csCP874;
using csCP875;
using csCP1006;
using csCP1131;
using csCP1133;
using csBigFive;
using csKOI8R;
using csKOI8U;
using csKOI8RU;
using csKOI8T;
using csGeorgianAcademy;
using csGeorgianPS;
using csGEOSTD8;
using csARMSCII_8;
using csVISCII;
using csAtariST;
using csHPRoman8;
using csNextStep;
using csMacCeltic;
using csMacCentralEuropean;
using csMacCroatian;
using csMacCyrillic;
using csMacGaelic;
using csMacGreek;
using csMacHebrew;
using csMacIcelandic;
using csMacRoman;
using csMacRomanian;
using csMacThai;
using csMacTurkish;
using SBConstants;
using SBRegEx;
namespace SBChSConvCharsets
{
    public class __Global
    {
        /// <summary>
        /// Guard flag: Initialize runs its body only once, however many times it is called. The
        /// body runs under InitLock, so a second thread waits until the charsets are registered.
        /// </summary>
        internal static bool bIsInit = false;
        /// <summary>
        /// Private to this class, so no other code can take or hold this monitor and delay
        /// initialization.
        /// </summary>
        static readonly object InitLock = new object();
        /// <summary>
        /// Can be called any number of times from any thread. Calls after the first only take the
        /// lock, see bIsInit set and return. Concurrent first calls wait here until the whole list
        /// below has run.
        /// </summary>
        public static void Initialize()
        {
            lock (InitLock)
                InitializeOnce();
        }

        /// <summary>
        /// Callers must hold InitLock; Initialize is its only caller.
        /// </summary>
        static void InitializeOnce()
        {
            if (bIsInit)
            {
                return ;
            }

            // The flag is set before any charset is registered. C# locks are reentrant, so if a
            // unit's Initialize reached Initialize again on the same thread, it would return here
            // instead of recursing. If one of the calls throws, the flag stays set and later calls
            // do not retry the remaining units.
            bIsInit = true;
            // Units run strictly in the listed order, one after another on the calling thread, all
            // while InitLock is held.
            csISO_8859_2.__Global.Initialize();
            csISO_8859_3.__Global.Initialize();
            csISO_8859_4.__Global.Initialize();
            csISO_8859_5.__Global.Initialize();
            csISO_8859_6.__Global.Initialize();
            csISO_8859_7.__Global.Initialize();
            csISO_8859_8.__Global.Initialize();
            csISO_8859_8i.__Global.Initialize();
            csISO_8859_9.__Global.Initialize();
            csISO_8859_10.__Global.Initialize();
            csISO_8859_11.__Global.Initialize();
            csISO_8859_13.__Global.Initialize();
            csISO_8859_14.__Global.Initialize();
            csISO_8859_15.__Global.Initialize();
            csISO_8859_16.__Global.Initialize();
            csCP1250.__Global.Initialize();
            csCP1251.__Global.Initialize();
            csCP1252.__Global.Initialize();
            csCP1253.__Global.Initialize();
            csCP1254.__Global.Initialize();
            csCP1255.__Global.Initialize();
            csCP1256.__Global.Initialize();
            csCP1257.__Global.Initialize();
            csCP1258.__Global.Initialize();
            csCP037.__Global.Initialize();
            csCP424.__Global.Initialize();
            csCP437.__Global.Initialize();
            csCP500.__Global.Initialize();
            csCP737.__Global.Initialize();
            csCP775.__Global.Initialize();
            csCP850.__Global.Initialize();
            csCP852.__Global.Initialize();
            csCP853.__Global.Initialize();
            csCP855.__Global.Initialize();
            csCP856.__Global.Initialize();
            csCP857.__Global.Initialize();
            csCP860.__Global.Initialize();
            csCP861.__Global.Initialize();
            csCP862.__Global.Initialize();
            csCP863.__Global.Initialize();
            csCP864.__Global.Initialize();
            csCP865.__Global.Initialize();
            csCP866.__Global.Initialize();
            csCP869.__Global.Initialize();
            csCP874.__Global.Initialize();
            csCP875.__Global.Initialize();
            csCP1006.__Global.Initialize();
            csCP1131.__Global.Initialize();
            csCP1133.__Global.Initialize();
            csBigFive.__Global.Initialize();
            csKOI8R.__Global.Initialize();
            csKOI8U.__Global.Initialize();
            csKOI8RU.__Global.Initialize();
            csKOI8T.__Global.Initialize();
            csGeorgianAcademy.__Global.Initialize();
            csGeorgianPS.__Global.Initialize();
            csGEOSTD8.__Global.Initialize();
            csARMSCII_8.__Global.Initialize();
            csVISCII.__Global.Initialize();
            csAtariST.__Global.Initialize();
            csHPRoman8.__Global.Initialize();
            csNextStep.__Global.Initialize();
            csMacCeltic.__Global.Initialize();
            csMacCentralEuropean.__Global.Initialize();
            csMacCroatian.__Global.Initialize();
            csMacCyrillic.__Global.Initialize();
            csMacGaelic.__Global.Initialize();
            csMacGreek.__Global.Initialize();
            csMacHebrew.__Global.Initialize();
            csMacIcelandic.__Global.Initialize();
            csMacRoman.__Global.Initialize();
            csMacRomanian.__Global.Initialize();
            csMacThai.__Global.Initialize();
            csMacTurkish.__Global.Initialize();
            // The six Unicode charsets have no unit Initialize here and are registered directly
            // from their MetaClass singletons: UTF-32, UTF-32 big endian, UTF-16, UTF-16 big
            // endian, UTF-8 and UTF-7.
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF32.MetaClass.Instance);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF32BE.MetaClass.Instance);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF16.MetaClass.Instance);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF16BE.MetaClass.Instance);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF8.MetaClass.Instance);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF7.MetaClass.Instance);
        }

    }

    /// <summary>
    /// Adds no members; it exposes __Global's Initialize under the name Unit.
    /// </summary>
    public class Unit : __Global
    {
    }
}
