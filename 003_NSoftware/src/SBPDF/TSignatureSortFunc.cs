/*
 * Orders PDF signatures by the original file offset of their PDF objects, giving 0 for the same
 * reference and otherwise the difference cast to int.
 */
namespace SBPDF
{
	using System.Collections;
	using SBUtils;
	internal class TSignatureSortFunc : IComparer
	{
		public int Compare(object X, object Y)
		{
			int rv;
			TElPDFSignature Sig1, Sig2;
			if(X == Y)
			{
				rv = 0;
				return rv;
			}
			Sig1 = (TElPDFSignature)X;
			Sig2 = (TElPDFSignature)Y;
			rv = (int)(Sig1.PDFObject.OrigOffset - Sig2.PDFObject.OrigOffset);
			return rv;
		}
	}
}
