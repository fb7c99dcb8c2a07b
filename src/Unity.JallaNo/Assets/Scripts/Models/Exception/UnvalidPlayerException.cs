/*
 * Serializable exception offering empty, message, and message-with-inner constructors, plus a
 * protected constructor taking serialization info.
 */
using System;

[Serializable]
public class UnvalidPlayerException : Exception
{
	public UnvalidPlayerException()
	{
	}

	public UnvalidPlayerException(string message)
		: base(message)
	{
	}

	public UnvalidPlayerException(string message, Exception inner)
		: base(message, inner)
	{
	}

	protected UnvalidPlayerException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
	}
}
