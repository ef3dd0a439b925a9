using System;

namespace zaldaNia.Utils.Annotations
{
	/// <summary>
	/// Marks a parameter, return value, field or property whose value is never <c>null</c>.
	/// The attribute only documents the contract for readers and code analysis; nothing checks it
	/// at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter | AttributeTargets.ReturnValue)]
	public sealed class NotNullAttribute : Attribute
	{
	}
}
