/*
 * Serializable exception forwarding an optional message and inner exception to Exception, with a
 * protected constructor used for serialization.
 */
using System;

[Serializable]
public class UnvalidUnitException : Exception
{
	public UnvalidUnitException()
	{
	}

	public UnvalidUnitException(string message)
		: base(message)
	{
	}

	public UnvalidUnitException(string message, Exception inner)
		: base(message, inner)
	{
	}

	protected UnvalidUnitException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
	}
}
