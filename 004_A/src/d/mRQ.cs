/*
 * Abstract base that keeps an item list W and two settable collaborators, E and bsd; e() exposes W
 * through IS.h, Xo clears W and refills it from the given items, and CW does nothing unless
 * overridden.
 */
namespace d
{
  internal abstract class mRQ : mRp
  {
    protected Im W;
    protected mRh E;
    protected mRl bsd;

    [System.Runtime.CompilerServices.SpecialName]
    public virtual Im e() => IS.h(W);

    public virtual void Xo(Im items)
    {
      W.Clear();
      W.p(items);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual mRh c() => E;

    public virtual void Xn(mRh value) => E = value;

    [System.Runtime.CompilerServices.SpecialName]
    public virtual mRl d() => bsd;

    public virtual void XJ(mRl value) => bsd = value;

    public abstract void XY(mmB p0);

    public virtual void CW()
    {
    }

    public mRQ() => W = (Im) new Ia();
  }
}
