/*
 * Holds a Kwp model and a double limit, which stays -1 until a(double) sets it.
 */
namespace W
{
  internal sealed class KXc
  {
    private Kwp representation;

    private iw context;

    private double limit = -1d;

    [System.Runtime.CompilerServices.SpecialName]
    public void a(double value)
    {
      this.limit = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(Kwp value)
    {
      this.representation = value;
    }

    public KXc()
    {
    }
  }
}
