using SBKMIPEncodingCommon;

namespace SBKMIPCommon {
	/// <summary>
	/// This class represents the KMIP's client-server authentication credential.
	/// This class is abstract. 
	/// </summary>
	public abstract class TElKMIPCredential : SBBaseClasses.TSBDisposableBase {
		/// <summary>
		/// Set once by the constructor and copied by Assign. SaveToNode and LoadFromNode use it to
		/// write and match the credential type tag.
		/// </summary>
		protected internal int FCredentialType;

		/// <summary>
		/// Clears the internal structures, thus removing - possibly, sensitive - data.
		/// </summary>
		protected internal abstract void Clear();

		/// <summary>
		/// Checks whether the credential structure is filled properly and the credential can be submitted
		/// to the server.
		/// </summary>
		/// <returns>True if the credential is filled properly, false otherwise.</returns>
		public abstract bool IsSet();

		/// <summary>
		/// Saves the credential data into a message structure node.
		/// </summary>
		/// <param name="ANode">The node to save the credential data to.</param>
		public abstract void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode);

		/// <summary>
		/// Loads the credential data from a message structure node.
		/// </summary>
		/// <param name="ANode">The node to load the credential data from.</param>
		public abstract void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode);

		public TElKMIPCredential(int CredentialType)
		{
			FCredentialType = CredentialType;
		}

		/// <summary>
		/// Copies only the credential type. Subclasses copy their own fields after calling this.
		/// </summary>
		public virtual void Assign(TElKMIPCredential Source)
		{
			FCredentialType = Source.CredentialType;
		}

		public int CredentialType
		{
			get
			{
				return FCredentialType;
			}
		}
	}
}
