/*
 * Object collection contract over both the non-generic ICollection and ICollection<object>;
 * redeclaring Count, Clear, Contains and Remove keeps calls from being ambiguous between them.
 */
using System.Collections;

namespace A
{
  public interface DES : System.Collections.ICollection, System.Collections.Generic.ICollection<System.Object>
  {
    bool M(System.Object S);
    bool D(DES S);
    void Clear();
    bool Contains(System.Object o);
    bool YE(DES S);
    bool G { get;}
    HG HE();
    bool Remove(object o);
    bool ZE(DES S);
    bool QE(DES S);
    int Count { get; }
    object[] GE();
    System.Array GE(System.Array S);
  }
}
