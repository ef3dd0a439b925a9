/*
 * Equals and GetHashCode are met by any class through its inherited object members; G, U and Z add
 * object values.
 */
namespace A
{
  public interface SFH
  {
    bool Equals(object o);
    object G
    { get; }
    object U
    { get; }
    int GetHashCode();
    object Z(object W);
  }
}
