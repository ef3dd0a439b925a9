using System;

namespace zaldaNia.Algorithms
{
  /// <summary>
  /// Instances of this class are used as a cancellation mechanism for other operations.
  /// The operation typically checks for the presence of a stop and/or cancel
  /// request in time periods of several milliseconds. These checks are generally done
  /// by polling a given instance of <see cref="AbortHandler" />. This means for an operation that the
  /// method <see cref="AbortHandler.Check()" />
  /// must be called.
  /// <para>
  /// The <see cref="AbortHandler.Check()" /> method will ignore a stop request but throw an
  /// <see cref="AlgorithmAbortedException" />
  /// if a cancel request was indicated to the instance. Upon receiving an exception
  /// execution must be stopped immediately.
  /// </para>
  /// </summary>
  /// <see cref="AbortHandler" />
  [Serializable]
  public class AlgorithmAbortedException : Exception
  {
    /// <summary>
    /// Creates a new instance with the given message string.
    /// </summary>
    /// <param name="message"> The exception message.</param>
    public AlgorithmAbortedException(String message)
      : base(message)
    {
    }

    /// <summary>
    /// Creates a new instance with an empty exception message.
    /// </summary>
    public AlgorithmAbortedException()
      : this(string.Empty)
    {
    }
  }
}
