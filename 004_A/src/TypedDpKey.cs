/*
 * Key type that only adds a public constructor to DpKeyBase.
 */
using System;
using zaldaNia.Algorithms;

internal sealed class TypedDpKey<T> : DpKeyBase<T>
{
	public TypedDpKey(Type declaringType, string name) : base(declaringType, name)
	{
	}
}
