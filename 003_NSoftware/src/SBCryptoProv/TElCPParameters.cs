using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SBCryptoProv
{
	using System;
	using SBUtils;
	using SBRDN;
	
	/// <summary>
	/// Cryptographic parameters. 
	/// Object holds the container for the named parameters.
	/// Most common named parameters are: 'C', 'O', 'OU', 'E', 'CN', 'L', 'S' and so on. List of named
	/// parameters depends on crypto service provider you use.
	/// </summary>
	public class TElCPParameters : TElRelativeDistinguishedName
	{
		
		/// <summary>
		/// Holds named parameters the same way a relative distinguished name holds attributes;
		/// which names matter depends on the provider.
		/// </summary>
		public TElCPParameters() : base()
		{
		}
	}
}
