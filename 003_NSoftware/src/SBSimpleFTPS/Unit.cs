/*
 * Unit inherits __Global, so every constant is reachable through Unit.
 */
namespace SBSimpleFTPS {
using SBSimpleFTPSClient;

    public class Unit : __Global
    {
        public Unit() {}
    }

}
