using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	/// <summary>
	/// This class represents the base class for all the message data structures that can be saved and loaded.
	/// </summary>
	public abstract class TElKMIPObject : SBBaseClasses.TSBDisposableBase {
		
		/// <summary>
		/// Checks whether the object has all mandatory properties set to non-default values.
		/// </summary>
		/// <returns>True if all mandatory properties have specific values, false otherwise.</returns>
		public abstract bool IsSet();
		
		/// <summary>
		/// Saves this object to a message structure node structure.
		/// </summary>
		/// <param name="ANode">The node to save the object data to.</param>
		public abstract void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode);
		
		/// <summary>
		/// Loads this object from a message structure node structure.
		/// </summary>
		/// <param name="ANode">The node to load the object data from.</param>
		public abstract void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode);
		/// <summary>
		/// Copies the state of Source into this object. Subclasses decide which source types they
		/// accept.
		/// </summary>
		public abstract void Assign(TElKMIPObject Source);

		protected TElKMIPObject()
		{
		}
	}
}
