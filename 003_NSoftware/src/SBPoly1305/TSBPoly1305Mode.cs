/*
 * Poly1305 variants: the default and two protocol-specific forms.
 */
namespace SBPoly1305
{
    public enum TSBPoly1305Mode { pmDefault, pmOpenSSH, pmSSL }
}
