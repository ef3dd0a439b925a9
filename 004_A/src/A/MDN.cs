/*
 * Three methods that each take a WEN and SI values; only S returns a value, a VI.
 */
namespace A
{
  internal interface MDN
  {
    void W(WEN W, SI S, SI H);
    VI S(WEN W, NJ S, SI H, SI K);
    void H(WEN W, SI S, SI H);
  }
}
