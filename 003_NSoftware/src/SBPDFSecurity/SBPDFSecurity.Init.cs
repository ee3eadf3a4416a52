using System.Runtime.CompilerServices;
namespace SBPDFSecurity
{
    public partial class __Global
    {
        public static void Initialize()
        {
            InternalInitialize();
        }

        internal static void InternalInitialize()
        {
            RuntimeHelpers.RunClassConstructor(typeof(TElPDFPasswordSecurityHandler).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(TElPDFPublicKeySecurityHandler).TypeHandle);
        }
    }
}
