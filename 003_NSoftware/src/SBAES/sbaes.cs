/*
 * Declares static holder classes that each expose one public static array field, bytes for buffer
 * and key types and uints for expanded keys, shared process-wide.
 */
namespace SBAES {
	public class Unit : __Global {
	}

	static class TAESBuffer {
		/// <summary>
		/// Starts null until assigned, and nothing here fixes its length.
		/// </summary>
		public static byte[] Value;
	}

	static class TAESKey128 {
		public static byte[] Value;
	}

	static class TAESExpandedKey128 {
		public static uint[] Value;
	}

	static class TAESKey192 {
		public static byte[] Value;
	}

	static class TAESExpandedKey192 {
		public static uint[] Value;
	}

	static class TAESKey256 {
		public static byte[] Value;
	}

	static class TAESExpandedKey256 {
		public static uint[] Value;
	}


}
