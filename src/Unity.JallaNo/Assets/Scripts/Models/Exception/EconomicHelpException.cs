/*
 * Serializable exception that forwards an optional message and inner exception to Exception, with
 * a protected constructor for serialization.
 */
using System;

[Serializable]
public class EconomicHelpException : Exception
{
	public EconomicHelpException()
	{
	}

	public EconomicHelpException(string message)
		: base(message)
	{
	}

	public EconomicHelpException(string message, Exception inner)
		: base(message, inner)
	{
	}

	protected EconomicHelpException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
	}
}
