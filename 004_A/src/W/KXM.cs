/*
 * For each node the model accepts, passes 1.5 times the spacing as both values to graph.A and
 * folds eight entries of that node's port table into one shared value. TE and Tb return that
 * shared value for any node, and bg returns twice it. a8 must run first: until it has finished,
 * the cell size returned by Ts and Tl and the shared value are both 0. The remaining queries
 * return constants.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
  internal sealed class KXM : KXw
  {
    private Kwp representation;

    private int cellSize;

    private int spacing;

    private int maxPortCount;

    public KXM(int spacing)
    {
      this.spacing = spacing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool a9()
    {
      return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a8(Kwp model)
    {
      sY.C(this, "Kandinsky Node Model !");
      this.representation = model;
      // Starts at 1, so a model that accepts no node leaves TE and Tb at 1 and bg at 2.
      this.maxPortCount = 1;
      sv graph = (sv)model.p();
      sc nodes = model.p().S();
      while (nodes.W)
      {
        sH node = nodes.I;
        if (model.ib(node))
        {
          // The integer spacing is widened to double before scaling, so spacing 10 passes 15 and
          // 15.
          graph.A(nodes.I, (double)this.spacing * 1.5, (double)this.spacing * 1.5);
          // Entries [k][0] and [k][2] for k from 0 to 3 are folded into maxPortCount one after
          // another, and the last fold takes the larger value with Math.Max.
          int[][] ports = model.iT(node);
          this.maxPortCount = Hz.Xf.f(this.maxPortCount, ports[0][0], 108, 79);
          this.maxPortCount = Hz.Xf.f(this.maxPortCount, ports[1][0], 194, 225);
          this.maxPortCount = Hz.Xf.f(this.maxPortCount, ports[2][0], 76, 111);
          this.maxPortCount = Hz.Xf.f(this.maxPortCount, ports[3][0], 485, 454);
          this.maxPortCount = Hz.Xf.f(this.maxPortCount, ports[0][2], 507, 472);
          this.maxPortCount = Hz.Xf.f(this.maxPortCount, ports[1][2], 485, 454);
          this.maxPortCount = Hz.Xf.f(this.maxPortCount, ports[2][2], 86, 117);
          this.maxPortCount = System.Math.Max(this.maxPortCount, ports[3][2]);
        }
        nodes.V();
      }
      // Set only after the loop, so Ts and Tl return 0 until a8 has finished.
      this.cellSize = 2;
    }

    public bool TY(sH node)
    {
      return this.representation.ib(node);
    }

    public int Ts(sH node)
    {
      return this.cellSize;
    }

    public int Tl(sH node)
    {
      return this.cellSize;
    }

    public bool Tj(sH node)
    {
      return this.TY(node);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double bg()
    {
      // Twice the folded value, so a folded value of 3 gives 6.
      return 2 * this.maxPortCount;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int bh()
    {
      return 2;
    }

    public bool jp()
    {
      return true;
    }

    public int TE(sH node)
    {
      return this.maxPortCount;
    }

    public int Tb(sH node)
    {
      return this.maxPortCount;
    }

    public void jn()
    {
    }
  }
}
