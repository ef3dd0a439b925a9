using System.Runtime.CompilerServices;

namespace FastIdentityHashMap
{
  /// <summary>
  /// Strategy that uses reference equality to compare elements.
  /// </summary>
  public class ReferenceHashingStrategy : ZF
  {

    private NCO _inner;

    /// <summary>
    /// Creates a new hashing strategy that uses a default reference equality comparer.
    /// </summary>
    public ReferenceHashingStrategy() : this(new TAO())
    {
    }

    /// <summary>
    /// Creates a new hashing strategy that uses the specified comparer.
    /// </summary>
    /// <param name="referenceEqualityComparer">The comparer to use.</param>
    public ReferenceHashingStrategy(EM referenceEqualityComparer)
    {
      _inner = new NCO();
      // Goes through the virtual TJU setter, so the comparer is stored as _inner.SS, not in the SS
      // that CK consults.
      TJU = referenceEqualityComparer;
    }

    /// <inheritdoc/>
    public override bool CK(NCU v1)
    {
      if (v1 == null)
      {
        return false;
      }
      // A null SS places no restriction here.
      if (SS != null && !SS.CK(v1))
      {
        return false;
      }
      // Only reached for a non-null element that SS accepts or when SS is unset; a null value
      // comparer still rejects it, so constructing with null makes CK always false.
      return TJU != null;
    }

    /// <inheritdoc/>
    public override void WK(NCU v1)
    {
      // SS is notified before _inner; when SS is null only _inner is registered.
      SS?.WK(v1);
      _inner.WK(v1);
    }

    /// <summary>
    /// Gets/sets the equality comparer defining the hashing strategy for keys.
    /// </summary>
    public virtual CCO QF
    {
      get
      {
        return _inner.QF;
      }
      set
      {
        _inner.QF = value;
      }
    }

    /// <summary>
    /// Gets/sets the equality comparer defining the hashing strategy for values.
    /// </summary>
    public virtual EM TJU
    {
      get
      {
        return _inner.SS;
      }
      set
      {
        _inner.SS = value;
      }
    }
  }
}
