/*
 * Pairs an untyped identifier with a typed result, both starting null.
 */
using UnityEngine;
using Common.Logging;

public class ResourceRequest<T> where T : class
{
	public object Id		= null;
	/// <summary>
	/// The class constraint on T lets this field default to null.
	/// </summary>
	public T Result			= null;
}
