/*
 * Offers the creation time in two forms, Creation_Time or Created.
 */
namespace IRP.Common.Enumerator
{
    public enum CreationTimeChoice
    {
        Creation_Time,
        Created,
    }
}
