/*
 * Extends eCg with marks. Each edge's data object, created by the XX override, carries a flag that
 * dS(BM) sets and a(BM) reads. Nodes are marked by storing 3 through MQ and tested by comparing bI
 * with 3.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace K
{
  internal sealed class eCp : eCg
  {
    public sealed class eaa : eCg.eaQ
    {
      private bool marked;
      private readonly eCp owner;

      public bool a()
      {
        return this.marked;
      }


      public void a(bool value)
      {
        this.marked = value;
      }

      internal eaa(eCp graph)
        : base((eCg) graph)
      {
        this.owner = graph;
      }
    }

    public eCp(Graph d)
      : base(d)
    {
    }

    public bool a(BM edge)
    {
      return ((eCp.eaa) (object) this.bz(edge)).a();
    }

    public void dS(BM edge)
    {
      ((eCp.eaa) (object) this.bz(edge)).a(true);
    }

    protected override eCg.eaQ XX()
    {
      return (eCg.eaQ) new eCp.eaa(this);
    }

    public bool a(BW node)
    {
      return (int) this.bI(node) == 3;
    }

    public void dS(BW node)
    {
      this.MQ(node, 3);
    }
  }
}
