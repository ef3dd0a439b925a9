/*
 * Public object collection implementing both the generic and non-generic ICollection. It adds bool
 * methods that take another UXT, and LX overloads that return arrays.
 */
namespace A{
public interface UXT:System.Collections.ICollection,System.Collections.Generic.ICollection<object>{bool O(object Z);bool G(UXT Z);void Clear();bool Contains(object o);bool MX(UXT Z);bool K{get;}UL
AX();bool Remove(object o);bool HX(UXT Z);bool EX(UXT Z);int Count{get;}object[]LX();System.Array LX(System.Array Z);}}
