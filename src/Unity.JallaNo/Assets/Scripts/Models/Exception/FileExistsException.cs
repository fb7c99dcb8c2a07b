/*
 * Serializable exception type with the usual constructors: none, a message, or a message with an
 * inner exception, plus one taking serialization info.
 */
using System;

[Serializable]
public class FileExistsException : Exception
{
    public FileExistsException()
    {
    }

    public FileExistsException(string message)
            : base(message)
    {
    }

    public FileExistsException(string message, Exception inner)
            : base(message, inner)
    {
    }

    protected FileExistsException(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
    {
    }
}
