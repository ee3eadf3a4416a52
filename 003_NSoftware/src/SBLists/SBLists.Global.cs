namespace SBLists
{
	public partial class __Global
	{
		/// <summary>
		/// Sets the number of items of the list: extra items are dropped from the end, missing
		/// ones are added as null.
		/// </summary>
		public static void SetArrayListSize(System.Collections.ArrayList List, int Size)
		{
			if (Size < 0)
				Size = 0;
			if (List.Count > Size)
				List.RemoveRange(Size, List.Count - Size);
			while (List.Count < Size)
				List.Add(null);
		}
	}
}
