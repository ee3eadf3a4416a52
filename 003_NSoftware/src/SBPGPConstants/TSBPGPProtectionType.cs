/*
 * Graded protection levels for PGP data, from none to high.
 */
namespace SBPGPConstants
{
    public enum TSBPGPProtectionType { ptNone, ptLow, ptNormal, ptHigh }
}
