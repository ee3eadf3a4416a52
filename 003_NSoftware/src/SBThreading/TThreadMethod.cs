/*
 * A parameterless delegate with no result, so any argument-free void method fits it.
 */
namespace SBThreading
{
  public delegate void TThreadMethod();
}
