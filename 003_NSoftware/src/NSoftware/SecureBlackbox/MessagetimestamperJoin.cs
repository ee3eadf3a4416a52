// Messagetimestamper's core (MessagetimestamperImpl) is the glue's readable MessageTimestamper (sbx200h.sbx200hi), whose
// GetXxx/SetXxx/Timestamp are the names the component calls.
global using MessagetimestamperImpl = global::sbx200h.sbx200hi.MessageTimestamper;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The component as its core's event target (sbx200c8: the core tells it of each time-stamp request).</summary>
	public interface ISbxEventSource : sbx200c8
	{
	}
}
