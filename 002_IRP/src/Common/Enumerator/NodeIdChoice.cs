/*
 * Offers the node identifier in two spellings, Node_Id and NodeId.
 */
namespace IRP.Common.Enumerator
{
    public enum NodeIdChoice
    {
        Node_Id,
        NodeId,
    }
}
