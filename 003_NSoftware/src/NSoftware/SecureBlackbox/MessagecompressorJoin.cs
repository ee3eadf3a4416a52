// The Messagecompressor component's core is the glue's readable MessageCompressorImpl ("MessageCompressor" 288), named
// sbx200cz by the wrapper, which calls its members under short names.
global using sbx200cz = global::SecureBlackbox.MessageCompressorImpl;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The short names the Messagecompressor component calls on its core.</summary>
	internal static class MessagecompressorCoreNames
	{
		public static int w(this global::SecureBlackbox.MessageCompressorImpl c) { return c.GetCompressionLevel(); }
		public static void c(this global::SecureBlackbox.MessageCompressorImpl c, int value) { c.SetCompressionLevel(value); }
		public static byte[] u(this global::SecureBlackbox.MessageCompressorImpl c) { return c.GetInputBytes(); }
		public static void a(this global::SecureBlackbox.MessageCompressorImpl c, byte[] value) { c.SetInputBytes(value); }
		public static string p(this global::SecureBlackbox.MessageCompressorImpl c) { return c.GetInputFile(); }
		public static void e(this global::SecureBlackbox.MessageCompressorImpl c, string value) { c.SetInputFile(value); }
		public static System.IO.Stream s(this global::SecureBlackbox.MessageCompressorImpl c) { return c.GetInputStream(); }
		public static void a(this global::SecureBlackbox.MessageCompressorImpl c, System.IO.Stream value) { c.SetInputStream(value); }
		public static byte[] v(this global::SecureBlackbox.MessageCompressorImpl c) { return c.GetOutputBytes(); }
		public static string r(this global::SecureBlackbox.MessageCompressorImpl c) { return c.GetOutputFile(); }
		public static void f(this global::SecureBlackbox.MessageCompressorImpl c, string value) { c.SetOutputFile(value); }
		public static System.IO.Stream t(this global::SecureBlackbox.MessageCompressorImpl c) { return c.GetOutputStream(); }
		public static void b(this global::SecureBlackbox.MessageCompressorImpl c, System.IO.Stream value) { c.SetOutputStream(value); }
		public static void x(this global::SecureBlackbox.MessageCompressorImpl c) { c.Compress(); }
	}
}
