/*
 * Holds two public integer constants: a product code and an extended product code.
 */
namespace nsoftware.SecureBlackbox {
public class BBConst {
public const int ProductCode = 2304;
public const int ProductCodeExtended = 2305;
public BBConst () {}
}

}
