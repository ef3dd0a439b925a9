using System;

namespace W
{
	/// <summary>
	/// A layout stage that lays out self-loops.
	/// </summary>
  public partial class Kpw : iY
  {
	  private Ma descriptor;

    /// <summary>
    /// Instantiates a new SelfLoopLayouter with a default edge layout descriptor.
    /// </summary>
	  public Kpw() {
		  // Both flags are set on the default descriptor only; a descriptor assigned through l
		  // keeps its own settings.
		  descriptor = new no();
		  descriptor.j = true;
		  descriptor.f = true;
	  }
	
    /// <summary>
    /// Get the edge layout descriptor this class uses for laying out self-loops.
    /// </summary>
    /// <returns>
    /// The descriptor that allows for further customization of the layout.
    /// </returns>
	  public virtual Ma l
    {
    get {
		    return descriptor;
	    }
    set {
		    descriptor = value;
	    }
    }

    /// <summary>
    /// Specifies whether or not this instance can be applied to the given graph.
    /// </summary>
    /// <param name="graph">The graph for which applicability is tested.</param>
    /// <returns>true.</returns>
    public override bool HU(sv graph) {
      return true;
    }
	
    /// <summary>
    /// Runs the core stage and then lays out the self-loops.
    /// </summary>
    /// <param name="graph">The graph to be laid out.</param>
    public override void Hf(sv graph) {
      // The core stage runs first so the self-loops are placed around the final node positions.
      Hc coreStage = this.M;
      if (coreStage != null) {
        coreStage.Hf(graph);
      }
      this.r(graph);
    }
	  
    /// <summary>
    /// Allows for customization of the layout style of self-loops.
    /// </summary>
    private sealed class OqD : nw {
      internal nn d;
      internal wo E;
      internal Kz o;
      internal OqD(wo options, Kz edge) {
        o = edge;
        E = options;
        // J decides which of the two nn modes is used, so the options in E must be set before
        // construction.
        if (this.J()) {
          d = new nn(zn.D);
        } else {
          d = new nn(zn.t);
        }
      }

      internal bool J() {
        wQ layoutOptions = E.m;
        return layoutOptions.w || layoutOptions.e;
      }
      
      public object k(sX a, HX b, iJ c, iJ e) { throw new System.NotSupportedException(); }
      public Object DefaultParameter {
        get {
          sv graph = (sv)(o.y);
          HX path = graph.Hl(o);
          iJ source = graph.Hl(o.F);
          iJ target = graph.Hl(o.j);
          return d.k(E.c, path, source, target);
        }
      }

      public KY i(np graph, HX path, iJ source, iJ target) {
        // The default parameter is the reference for the side filters below.
        nn.YC defaultParameter = (nn.YC)d.k(E.c, path, source, target);
        wQ layoutOptions = E.m;
        // A side of 1 keeps only candidates whose j is below the default's, 2 keeps only those
        // above it.
        int side = (int)layoutOptions.V;
        KY candidates = d.i(graph, path, source, target);
        Kw cell = candidates.y;
        while (cell != null) {
          Mz candidate = (Mz)cell.w;
          nn.YC parameter = (nn.YC)candidate.S;
          if (side == 1 && parameter.j >= defaultParameter.j) {
            candidates.U(cell);
          } else if (side == 2 && parameter.j <= defaultParameter.j) {
            candidates.U(cell);
          } else if (layoutOptions.w && parameter.c == 3) {
            candidates.U(cell);
          } else if (layoutOptions.e && parameter.c == 4) {
            candidates.U(cell);
          }
          // The next cell is fetched after a possible removal, so the loop relies on a removed
          // cell still linking to its successor.
          cell = cell.i();
        }
        Ki location = new Ki(E.f, E.w);
        // The default candidate is always added back, so the result is never empty even when every
        // generated candidate was filtered out.
        Mz defaultCandidate = new Mz(location, new KQ(E.A, E.k), defaultParameter, graph, !J());
        candidates.Add(defaultCandidate);
        return candidates;
      }

      public sX Y(KQ size, HX path, iJ source, iJ target, Object parameter) {
        return d.Y(size, path, source, target, parameter);
      }
    }

    internal sealed class OqU : nK {
    }
  }
}
