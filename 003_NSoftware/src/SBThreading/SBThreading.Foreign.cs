// Declaration of another unit that stood in SBThreading.cs (moved here unchanged).

/// <summary>
/// A queued outgoing datagram, linked with its neighbours in a doubly linked list.
/// </summary>
public class sbx200m8 : sbx200s{
    private string FAddr;
    private byte[] FData;
    private sbx200m8 FNext;
    private int FPort;
    private sbx200m8 FPrev;

    /// <summary>
    /// Creates a datagram holding a copy of the given part of the buffer.
    /// </summary>
    public sbx200m8(string addr, int port, byte[] buffer, int offset, int count){
        FAddr = addr;
        // The datagram keeps its own copy of the bytes, so the caller may reuse its buffer
        // afterwards.
        SBUtils.__Global.SetLength(ref FData, count);
        sbx200jo.a(buffer, offset, FData, 0, count);
        FNext = null;
        FPort = port;
        FPrev = null;
    }

    public override void cj(){
        FNext = null;
        FPrev = null;
        base.cj();
    }

    /// <summary>
    /// This method removes the datagram from its list by joining its neighbours, and it does
    /// nothing if the datagram is not linked.
    /// </summary>
    public void c(){
        if ((FPrev is object)) {
            FPrev.FNext = FNext;
        }
        if ((FNext is object)) {
            FNext.FPrev = FPrev;
        }
        FNext = null;
        FPrev = null;
    }

    /// <summary>
    /// This method first takes the datagram out of any list it is in and then links it after prev.
    /// The old successor of prev is not re-linked to this datagram.
    /// </summary>
    public void a(sbx200m8 prev){
        if ((FPrev is object) || (FNext is object)) {
            this.c();
        }
        if ((prev is object)) {
            FPrev = prev;
            prev.FNext = this;
        }
    }

    public string Addr{
        get { return FAddr;}
    }

    public byte[] Data{
        get { return FData;}
    }

    public sbx200m8 Next{
        get { return FNext;}
    }

    public int Port{
        get { return FPort;}
    }

    public sbx200m8 Prev{
        get { return FPrev;}
    }
}
