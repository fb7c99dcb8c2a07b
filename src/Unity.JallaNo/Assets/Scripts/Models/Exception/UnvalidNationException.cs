/*
 * Serializable exception that forwards an optional message and inner exception to Exception, with
 * a protected serialization constructor.
 */
using System;

[Serializable]
public class UnvalidNationException : Exception
{
	public UnvalidNationException()
	{
	}

	public UnvalidNationException(string message)
		: base(message)
	{
	}

	public UnvalidNationException(string message, Exception inner)
		: base(message, inner)
	{
	}

	protected UnvalidNationException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
	}
}
