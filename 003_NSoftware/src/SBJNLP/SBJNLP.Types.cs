/*
 * JNLP security values, mirrored as __Global constants, plus an error facility code, one error
 * code and its message text.
 */
using SBUtils;

namespace SBJNLP
{
    public enum TSBJNLPSecurityValue
    {
        jsvSandbox          =   0,
        jsvAllPermissions   =   1,
        // other names the callers use
        None = 2
    }
    
    public static class __Global
    {
        public const TSBJNLPSecurityValue jsvSandbox = TSBJNLPSecurityValue.jsvSandbox;
        
        public const TSBJNLPSecurityValue jsvAllPermissions = TSBJNLPSecurityValue.jsvAllPermissions;
        
        /// <summary>
        /// The node-not-found code is the facility value plus one.
        /// </summary>
        public const int
            ERROR_FACILITY_JLNP = 0x37000,
            SB_JLNP_ERROR_NODE_NOT_FOUND = 0x37001;

        public const string
            SNodeNotFound = "<jnlp> node not found";
    }
}
