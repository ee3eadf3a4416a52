/*
 * Defines an exception type with no members of its own; each constructor passes its arguments
 * unchanged to System.Exception.
 */
using System; 

class ToolkitException : System.Exception {
  public ToolkitException(
   System.String message,
   System.Exception inner
   ): base (message, inner)
  {
  }

  public ToolkitException(
   System.String message
   ): base (message)
  {
  }

  /// <summary>
  /// Rebuilds the exception from serialized data.
  /// </summary>
  public ToolkitException(
   System.Runtime.Serialization.SerializationInfo info,
   System.Runtime.Serialization.StreamingContext context
   ): base (info, context)
  {
  }

  public ToolkitException()
  {
  }
}
