/*
 * Gives each node the model accepts a size in grid cells derived from its per-side port counts,
 * stores it as a KXf in a node map, and passes the scaled size to graph.A. a8 fills the map, and
 * Ts and Tl read width and height back from it. jn hands the map back to the graph, so jn must
 * come after the last Ts or Tl call. KXf is the mutable width/height pair kept in that map.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
  internal sealed class KXY : KXw
  {
    private Kwp representation;

    private si nodeSizes;

    private int gridSpacing;

    public KXY(int spacing)
    {
      this.gridSpacing = spacing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a8(Kwp model)
    {
      sY.C(this, "Big Node Model !");
      this.representation = model;
      sv graph = (sv)model.p();
      // This map is taken from Jh here and returned through OJ in jn.
      this.nodeSizes = model.p().Jh();
      sc nodes = model.p().S();
      while (nodes.W)
      {
        sH node = nodes.I;
        if (model.ib(node))
        {
          KXf size;
          int[] ports = model.iR(node);
          // A node with at most one port on every side stays at 0 by 0 cells.
          if (ports[0] > 1 || ports[1] > 1 || ports[2] > 1 || ports[3] > 1)
          {
            // Height takes the larger of entries 1 and 3, and width the larger of entries 0 and 2;
            // each is then reduced by one when positive. For example, ports {3,1,2,0} give width 2
            // and height 0.
            int height = ports[1] > ports[3] ? ports[1] : ports[3];
            int width = ports[0] > ports[2] ? ports[0] : ports[2];
            if (height > 0)
            {
              height--;
            }
            if (width > 0)
            {
              width--;
            }
            size = new KXf(width, height);
          }
          else
          {
            size = new KXf(0, 0);
          }
          this.nodeSizes.V(node, size);
          // Cells are scaled by gridSpacing plus half a spacing, using integer division: with
          // spacing 10, 2 by 0 cells become 25 and 5.
          graph.A(node, size.t * this.gridSpacing + this.gridSpacing / 2, size.V * this.gridSpacing + this.gridSpacing / 2);
        }
        nodes.V();
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool a9()
    {
      return false;
    }

    public bool TY(sH node)
    {
      return this.representation.ib(node);
    }

    public int Ts(sH node)
    {
      // Only nodes accepted in a8 were given an entry in this map.
      KXf size = (KXf)this.nodeSizes.D(node);
      return size.t;
    }

    public int Tl(sH node)
    {
      KXf size = (KXf)this.nodeSizes.D(node);
      return size.V;
    }

    public bool Tj(sH node)
    {
      return this.TY(node);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double bg()
    {
      return (double)1 * 1;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int bh()
    {
      return 1;
    }

    public bool jp()
    {
      return false;
    }

    public int TE(sH node)
    {
      return 0;
    }

    public int Tb(sH node)
    {
      return 0;
    }

    public void jn()
    {
      this.representation.p().OJ(this.nodeSizes);
    }
  }

  internal sealed class KXf : System.ICloneable
  {
    /// <summary>
    /// V holds the height and t the width, matching the constructor's (width, height) order; a()
    /// reads V and b() reads t.
    /// </summary>
    public int V;

    public int t;

    public KXf() : this(0, 0)
    {
    }

    public KXf(int width, int height)
    {
      this.t = width;
      this.V = height;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int a()
    {
      return this.V;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int b()
    {
      return this.t;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public KXf c()
    {
      return new KXf(this.t, this.V);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(KXf other)
    {
      this.t = other.b();
      this.V = other.a();
    }

    public void jT(int width, int height)
    {
      this.t = width;
      this.V = height;
    }

    public void jT(double width, double height)
    {
      // Each double is converted by sf.Ce before it is stored.
      this.t = sf.Ce(width);
      this.V = sf.Ce(height);
    }

    /// <summary>
    /// Mixes width and then height: (2,0) gives 37*23+2 = 853, then 37*853+0 = 31561. Equal pairs
    /// therefore hash alike, as Equals requires.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = 23;
      hash = 37 * hash + this.t;
      hash = 37 * hash + this.V;
      return hash;
    }

    public override bool Equals(object other)
    {
      if (other == this)
      {
        return true;
      }
      if (!(other is KXf))
      {
        return false;
      }
      KXf size = (KXf)other;
      if (size.b() != this.t)
      {
        return false;
      }
      return size.a() == this.V;
    }

    public override string ToString()
    {
      object[] parts = new object[6];
      parts[0] = KYz.L<System.Type>(JH.K<object>(this, 299, 'Ę'), 679, 748);
      parts[1] = "[width=";
      // Parts 1 to 5 render as [width=t,height=V] after the text in part 0.
      parts[2] = this.t;
      parts[3] = ",height=";
      parts[4] = this.V;
      parts[5] = "]";
      return string.Concat(parts);
    }

    public object Clone()
    {
      return new KXf(this.b(), this.a());
    }
  }
}
