using System;

namespace zaldaNia.Annotations
{
  /// <summary>
  /// Marks a parameter, return value, property or field that never holds <c>null</c>.
  /// </summary>
  /// <remarks>
  /// A contract for readers and code-analysis tools only: nothing checks it at run time.
  /// </remarks>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                  AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event |
                  AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter,
                  AllowMultiple = false, Inherited = true)]
  public sealed class NotNullAttribute : Attribute
  {
  }

  /// <summary>
  /// Marks a parameter, return value, property or field that may hold <c>null</c>, so a caller
  /// has to check it.
  /// </summary>
  /// <remarks>
  /// A contract for readers and code-analysis tools only: nothing checks it at run time.
  /// </remarks>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                  AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event |
                  AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter,
                  AllowMultiple = false, Inherited = true)]
  public sealed class CanBeNullAttribute : Attribute
  {
  }
}
