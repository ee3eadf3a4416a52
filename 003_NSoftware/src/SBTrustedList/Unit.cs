/*
 * Declares Unit, an empty public subclass of __Global that adds no members.
 */
using SBUtils;
using SBArchive;
using SBConstants;
using SBCustomCertStorage;
using SBPublicKeyCrypto;
using SBTSPClient;
using SBX509;
using SBSPKI;

namespace SBTrustedList {
  public class Unit : __Global {
  }
}
