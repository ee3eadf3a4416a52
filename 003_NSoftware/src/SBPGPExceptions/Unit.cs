/*
 * Holds seven int constants with values 1 to 7 in __Global, which Unit inherits, so they can also
 * be reached through Unit.
 */
namespace SBPGPExceptions {

public class __Global  {
  public const int SB_PGP_INTEX_1 = 1;
  public const int SB_PGP_INTEX_2 = 2;
  public const int SB_PGP_INTEX_3 = 3;
  public const int SB_PGP_INTEX_4 = 4;
  public const int SB_PGP_INTEX_5 = 5;
  public const int SB_PGP_INTEX_6 = 6;
  public const int SB_PGP_INTEX_7 = 7;
}

public class Unit : __Global
{
}

}
