/*
 * Lists entity kinds, USER or NODE; USER holds 0, so it is the default.
 */
namespace IRP.Common.Enumerator
{
    public enum EntityType
    {
        USER,
        NODE
    }
}
