/*
 * Serializable exception that passes an optional message and inner exception on to Exception, and
 * offers a protected serialization constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class NoMouvementLeftException : Exception
{
	public NoMouvementLeftException()
	{
	}

	public NoMouvementLeftException(string message)
		: base(message)
	{
	}

	public NoMouvementLeftException(string message, Exception inner)
		: base(message, inner)
	{
	}

	protected NoMouvementLeftException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
	}
}
