// The interop names the readable POP3 server info wrapper (NSoftware/ZalreNo/POP3ServerInfo.cs) is written against:
// its descriptive-object interface and the library exception its getters catch (passed on as ZalreNoException).
global using POP3ServerInfo = global::nsoftware.ZalreNo.POP3ServerInfo;

namespace ZalreNoInterop
{
	/// <summary>An object that can list its descriptive properties (as the glue's IDescriptiveObject).</summary>
	public interface IJavaInterface
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	/// <summary>A library exception raised through the interop layer: the core exception under the name the wrappers catch.</summary>
	public class InteropException : sbx200n
	{
		public InteropException(int code, string message) : base(code, message)
		{
		}
	}
}
