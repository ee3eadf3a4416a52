/*
 * Puts a new outer encapsulated element on top of an entry's chain. The new element has ProtType 1
 * and the container's default protection, and the previous head becomes its inner element.
 */
using SBUtils;
using SBStrUtils;
using SBCryptoProv;

namespace SBCryptoProvBuiltIn
{
	public partial class TElBuiltInCryptoKeyContainerFile
	{
		public void WrapWithInheritedProtection(TElBuiltInCryptoKeyContainerFileElementInfo Info)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement NewElem = Info.CreateEncapsulatedElement();
			NewElem.FInnerElement = Info.EncapsulatedElement;
			NewElem.FInheritedProtection = FDefProtectionInfo;
			NewElem.FProtection.FProtType = 1;
			NewElem.Touch();
			Info.FEncapsulatedElement.FOuterElement = NewElem;
			Info.FEncapsulatedElement = NewElem;
		}
	}
}
