/*
 * Serializable exception whose constructors pass an optional message and inner exception to
 * Exception, plus a protected serialization one.
 */
using System;

[Serializable]
public class UnvalidRegionException : Exception
{
	public UnvalidRegionException()
	{
	}

	public UnvalidRegionException(string message)
		: base(message)
	{
	}

	public UnvalidRegionException(string message, Exception inner)
		: base(message, inner)
	{
	}

	protected UnvalidRegionException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
	}
}
