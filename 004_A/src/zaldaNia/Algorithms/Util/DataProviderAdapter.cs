namespace zaldaNia.Algorithms.Util {
  /// <summary>
  /// Convenience base class for providers that implement only few methods.
  /// This abstract class simply provides overrides for all <code>IDataProvider</code>
  /// methods that throw an appropriate kind of exception.
  /// </summary>
  /// <remarks>This class provides a default implementation for <see cref="Defined(object)"/>
  /// that returns false.</remarks>
  public abstract class DataProviderAdapter: IDataProvider {
    /// <summary>
    /// Always throws an <see cref="System.NotSupportedException"/>.
    /// </summary>
    /// <seealso cref="IDataProvider.Get"/>
    virtual public object Get(object dataHolder) {
      throw new System.NotSupportedException();
    }

    /// <summary>
    /// Always throws an <see cref="System.NotSupportedException"/>.
    /// </summary>
    /// <seealso cref="IDataProvider.GetInt"/>
    virtual public int GetInt(object dataHolder) {
      throw new System.NotSupportedException();
    }

    /// <summary>
    /// Always throws an <see cref="System.NotSupportedException"/>.
    /// </summary>
    /// <seealso cref="IDataProvider.GetDouble"/>
    virtual public double GetDouble(object dataHolder) {
      throw new System.NotSupportedException();
    }

    /// <summary>
    /// Always throws an <see cref="System.NotSupportedException"/>.
    /// </summary>
    /// <seealso cref="IDataProvider.GetBool"/>
    virtual public bool GetBool(object dataHolder) {
      throw new System.NotSupportedException();
    }

    /// <summary>
    /// Provides a default implementation that returns false.
    /// </summary>
    /// <seealso cref="IDataProvider.Defined"/>
    virtual public bool Defined(object dataHolder) {
      return false;
    }
  }
}
