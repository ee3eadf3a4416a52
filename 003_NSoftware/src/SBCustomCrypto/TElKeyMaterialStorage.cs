using System;

namespace SBCustomCrypto
{
	public partial class TElKeyMaterialStorage
	{
		/// <summary>The stored key materials (clones the storage owns and frees).</summary>
		protected internal SBLists.TSBDisposableObjectList FKeyList;
	}
}
