/*
 * A serializable Exception subtype that adds no members of its own and only passes messages, inner
 * exceptions and serialization data to the base constructors.
 */
using System;
using System.Runtime.Serialization;


namespace Intel.Ixterix.PartitionInterop
{
  [Serializable]
  public class PartitionInteropException : Exception
  {

    #region Constructors

    public PartitionInteropException()
    {
    }

    public PartitionInteropException(string message) : base(message)
    {
    }

    public PartitionInteropException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Called during formatter-based deserialization; the base constructor restores the message and
    /// inner exception from the serialized data.
    /// </summary>
    protected PartitionInteropException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    #endregion Constructors

  }
}
