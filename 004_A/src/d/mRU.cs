/*
 * After the base Rk setup, sets context.H to false and passes a new instance of the empty class
 * fRR to context.b.
 */
namespace d
{
  internal sealed class mRU : mRy
  {
    public override void Rk(mmN context)
    {
      base.Rk(context);
      context.H = false;
      context.b((mmW) new mRU.fRR());
    }

    public mRU()
    {
    }

    internal sealed class fRR : mmW
    {
    }
  }
}
