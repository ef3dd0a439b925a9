using System;

namespace zaldaNia.Utils.Annotations
{
	/// <summary>
	/// Marks a parameter, return value, field or property whose value may be <c>null</c>, so
	/// callers have to check it. Like <see cref="NotNullAttribute"/> it only documents the contract.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter | AttributeTargets.ReturnValue)]
	public sealed class CanBeNullAttribute : Attribute
	{
	}
}
