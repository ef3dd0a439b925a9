using System;
using System.Text;

namespace l
{
  /// <summary>
  /// This is a data structure to hold information about faces in a planar graph.
  /// Each face is described using a set of sequence of directed edges.
  /// There is a FWl iterator for iterating over all faces of the graph.
  /// </summary>
  internal partial class Fuv
  {
    protected zaldaNia.jalsaTro.Algorithms.Graph bzk;
    protected FWd bzl;
    private ug h;
    private readonly Fti bzm;
    public Fuv(zaldaNia.jalsaTro.Algorithms.Graph graph)
    {
      bzm = new TrN(this);
      bzk = graph;
      // The per-edge data lives in a map the graph supplies. Mx hands it back, so this list must
      // not be used after that.
      h = graph.Ot();
      this.l = new Ft();
    }

    /// <summary> Returns the graph for which this face list is valid.</summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual zaldaNia.jalsaTro.Algorithms.Graph k()
    {
      return bzk;
    }

    /// <summary> Makes the two half edges twins of each other.</summary>
    /// <param name="e1">the first half edge.
    /// </param>
    /// <param name="e2">the second half edge.
    /// </param>
    public virtual void  u(Fz e1, Fz e2)
    {
      // Twinship is set in both directions, so H of e1 gives e2 and H of e2 gives e1.
      K(e1).a(e2);
      K(e2).a(e1);
    }

    /// <summary> Gets the twin edge of <I>e </I>.</summary>
    public virtual Fz H(Fz e)
    {
      // Null if no twin was ever set for e.
      return (K(e).O());
    }

    /// <summary> Returns an iterator for the set of faces.</summary>
    public virtual FWl P()
    {
      return (new Fte(this.l));
    }
    /// <summary> Gets the representative of the outer face.</summary>
    [System.Runtime.CompilerServices.SpecialName]
    virtual public FWd s()
    {
      return bzl;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void  d(FWd v)
    {
      bzl = v;
    }

    /// <summary> Gets the number of faces. </summary>
    public virtual int X()
    {
      return this.l.l;
    }
    /// <summary> Gets the face of the given half edge.</summary>
    public virtual FWd P(Fz e)
    {
      return (K(e).X());
    }
    public virtual void  eU(Fz e, FWd f)
    {
      K(e).a(f);
    }

    /// <summary> Calculates the faces.</summary>
    public virtual void  Q()
    {
      // Computes the faces first and then calls Mx, which releases the edge map. Later lookups
      // need a fresh face list.
      Ftv handler = new Ftv(this);
      handler.f();
      handler.Mx();
    }

    public virtual void  g()
    {
      a(bzm);
    }

    public virtual FWb J()
    {
      return (new Ftx());
    }

    public virtual void  a(FWb h)
    {
      ((Ftx) h).Q();
    }

    protected virtual Fz N(Fz e)
    {
      // The next edge is DY applied to the twin of e.
      return (DY(H(e)));
    }
    
    /// <summary> Passes every marked edge to the graph and releases the edge map.</summary>
    public virtual void  Mx()
    {
      // Every edge flagged through O or eU is passed to the graph's N before the map is released.
      uF hnc = bzk.Oi();
      while (hnc.l)
      {
        Fz e = hnc.W;
        if (R(e))
          bzk.N(e);
        hnc.D();
      }
      bzk.wt(h);
    }
 


    /// <summary> Checks whether the outer face is one of the faces.	</summary>
    /// <returns>true if consistent, false if inconsistent.</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool j()
    {
      // A list with no outer face set counts as inconsistent.
      if (s() == null)
        return (false); // no outer face
      FWd outer = s();
      bool outerfound = false;
      FWl th_face = P();
      while (th_face.l)
      {
        // Compares by reference, so only the same face object counts as found.
        if ((outer == th_face.hd()))
          outerfound = true;
        th_face.D();
      }
      return (outerfound);
    }
    
    /// <summary> Gets a textual description of the faces.</summary>
    public  override System.String ToString()
    {
      System.Text.StringBuilder buf = new System.Text.StringBuilder();
      buf.Append("Facelist:\n");
      FWl fli = P();
      while (fli.l)
      {
        FWd v = fli.hd();
        buf.Append("Face :");
        if ((v == bzl))
          buf.Append("  --> Outer-Face <---");
        buf.Append("\n");
        buf.Append(v);
        buf.Append("\n");
        fli.D();
      }
      return buf.ToString();
    }


    /// <summary> Sets a flag on the present edge. (O(1))<p>
    /// Note that the semantics of the behaviour is not defined by this class, but
    /// by your usage of it.
    /// </summary>
    /// <param name="e">the edge.
    /// </param>
    public virtual void  O(Fz e)
    {
      eU(e, true);
    }

    /// <summary> Sets the status of the present edge to <I>b </I>. See the explanation of
    /// R(Fz) for more details.
    /// </summary>
    public virtual void  eU(Fz e, bool b)
    {
      K(e).J(b);
    }

    /// <summary> Gets the status of the present edge.</summary>
    public virtual bool R(Fz e)
    {
      return (K(e).f());
    }

    /// <summary> Prints the circular out edge ordering for each node.</summary>
    public virtual void  K()
    {
      ut.f("CIRCULAR OUTEDGE ORDER");
      uY nc = bzk.OF();
      while (nc.l)
      {
        ut.f("Node: " + nc.t);
        uF ec = nc.t.l();
        while (ec.l)
        {
          ut.f("  edge: " + ec.W);
          ec.D();
        }
        nc.D();
      }
    }

    /// <summary> Displays a face set in the following way:
    /// visits every face and prints it.
    /// </summary>
    public virtual void  E()
    {
      ut.f("SHOWING FACES");
      FWl fli = P();
      while (fli.l)
      {
        ut.f("Face: " + fli.hd());
        fli.D();
      }
    }
    
    /// <summary> Gets the data of the given half edge, creating it on first access.
    /// </summary>
    protected virtual Trc K(Fz e)
    {
      // Creates the data lazily, so the twin, face and flag of an edge never set read as null,
      // null and false.
      Trc h = (Trc) this.h.U(e);
      if (h == null)
      {
        h = MY();
        this.h.S(e, h);
      }
      return (h);
    }
    
    /// <summary> Helper class to create an instance of the inner data structure</summary>
    protected virtual Trc MY()
    {
      return (new Trc());
    }
    
    public class Trc
    {
      private Fz u;
      private bool bzn;
      private FWd j;
      internal virtual void  a(Fz twin)
      {
        u = twin;
      }
      internal virtual Fz O()
      {
        return (u);
      }
      internal virtual bool f()
      {
        return (bzn);
      }
      internal virtual void  J(bool flag)
      {
        bzn = flag;
      }
      internal virtual FWd X()
      {
        return (j);
      }
      internal virtual void  a(FWd face)
      {
        j = face;
      }
    }
    
    private sealed class TrN : Fti
    {

      public Fz De(Fz e)
      {
        return X.N(e);
      }
      
      private readonly Fuv X;
      public TrN(Fuv owner)
      {
        X = owner;
      }
    }
  }
}
