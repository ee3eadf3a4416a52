/*
 * Holds one code point's Unicode combining class, decomposition type and value, and composition
 * flag.
 */
using SBChSUnicodeDecomposition;

namespace SBChSUnicodeDecomposition
{
	internal struct TDecompositionProperty
	{
	   internal short combining_class; 
	   internal short decomp_type;  
	   internal string decomp_value;
	   internal short is_comp;
	}
}
