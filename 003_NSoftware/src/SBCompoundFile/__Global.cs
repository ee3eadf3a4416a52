namespace SBCompoundFile
{
	using System.Security.Cryptography;
}
