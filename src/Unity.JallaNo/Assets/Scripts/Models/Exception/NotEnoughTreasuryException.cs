/*
 * Serializable exception with empty, message, and message-plus-inner constructors forwarding to
 * Exception, and a protected one for serialization.
 */
using System;

[Serializable]
public class NotEnoughTreasuryException : Exception
{
	public NotEnoughTreasuryException()
	{
	}

	public NotEnoughTreasuryException(string message)
		: base(message)
	{
	}

	public NotEnoughTreasuryException(string message, Exception inner)
		: base(message, inner)
	{
	}

	protected NotEnoughTreasuryException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
	}
}
