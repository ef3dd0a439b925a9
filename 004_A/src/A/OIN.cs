/*
 * Joins ICollection and ICollection<object>, then adds bool members that each take another OIN,
 * bool members that take an object, an EP-returning method, and two QN overloads returning an
 * object array or an Array.
 */
namespace A
{
  using ICollection = System.Collections.ICollection;
  using IComparer   = System.Collections.IComparer;
  using Array       = System.Array;
  using Graph2D     = zaldaNia.jalsaTro.Algorithms.Graph;

  /// <summary>
  /// Both base interfaces declare Count; the Count declared here hides them, so reading Count
  /// through an OIN reference is not ambiguous.
  /// </summary>
  public interface OIN : System.Collections.ICollection,
    System.Collections.Generic.ICollection<object>
  {
    bool R(object W);
    bool T(OIN W);
    void Clear();
    bool Contains(object o);
    bool IN(OIN W);
    bool V    { get; }
    EP AN();
    bool Remove(object o);
    bool RN(OIN W);
    bool XN(OIN W);

    // properties
    int Count { get; }

    // methods
    object[] QN();
    Array QN(Array W);
  }
}
