using System;

namespace W
{
	/// <summary>
	/// Layout stage that assigns the nodes to partitions, marks the edges between different
	/// partitions and lets configurable strategies route the edges.
	/// </summary>
  public class KpX : iY
  {
	  internal KpX.Oqa k;

	  internal KpX.Oqz W;
		
	  internal KpX.OJI l;

    /// <summary>
    /// Assigns the partitions, runs the core stage with the edges between partitions hidden
    /// and then routes the edges within and between the partitions.
    /// </summary>
    public override void Hf(sv graph) {
		  // Only the partition finder is required; either router may be null and is then skipped.
		  if (k == null) {
			  throw new System.InvalidOperationException ("PartitionFinder must not be null");
		  }
		  si partitions = graph.Jh ();
		  this.k.XY (graph, partitions);
		  sp interPartitionEdges = graph.Jq ();
		  sK edges = graph.A ();
		  while (edges.W) {
			  Kz edge = edges.D;
        // An edge counts as between partitions when its two ends got different partition values.
        interPartitionEdges.i(edge, partitions.U(edge.F) != partitions.U(edge.j));
        edges.V ();
      }
      if (M != null) {
        // Edges between partitions are hidden during the core layout and shown again before
        // routing, so the routers see them.
        iw hider = new iw(graph);
        hider.pH(new se(graph.A(), (Kg)interPartitionEdges));
        M.Hf(graph);
        hider.x();
      }
      if (this.W != null) {
        this.W.pn(graph, partitions, interPartitionEdges);
      }
      if (this.l != null) {
			  this.l.pX(graph, partitions, interPartitionEdges);
      }
      // The temporary maps are released last because both routers read them.
      graph.Of(interPartitionEdges);
      graph.OJ(partitions);
    }

    /// <summary>
    /// Specifies whether or not this instance can be applied to the given graph.
    /// </summary>
    /// <param name="graph">The graph for which applicability is tested.</param>
    public override bool HU(sv graph) {
      return d(graph);
    }

    /// <summary>
    /// Determines the strategy that assigns the nodes to partitions.
    /// </summary>
    public virtual KpX.Oqa F { 
      get {
		      return k;
	    }
      set {
		      k = value;
	    }
    }

    /// <summary>
    /// Determines the strategy of how to calculate the edge paths for edges between nodes of the
    /// same partition.
    /// </summary>
    public virtual KpX.Oqz IntraPartitionRouter {
      get {
        return W;
      }
      set {
		    W = value;
	    }
    }

    /// <summary>
    /// Determines the strategy of how to calculate the edge paths for edges between nodes of
    /// different partitions.
    /// </summary>
    public virtual KpX.OJI O { 
      get {
		    return l;
	    }
      set {
		    l = value;
	    }
    }

    /// <summary>
    /// Routes the edges between partitions with a configurable router, while temporary nodes
    /// frame the graph bounds.
    /// </summary>
    public class OJO : KpX.OJI { 
      private Hr router;

      private Object selectionKey;

      private bool useSelectionKey;

      private double spacingRatio;
		
      public virtual bool O {
        get {
		      return useSelectionKey;
	      }
        set {
		      useSelectionKey = value;
	      }
      }

      public virtual Object d {
        get {
          return selectionKey;
        }
        set {
		      selectionKey = value;
	      }
      }

      public virtual Hr F {
        get {
		      return router;
	      }
        set {
		      router = value;
	      }
      }

      public virtual double SpacingRatio {
        get {
		      return spacingRatio;
	      }
        set {
		      spacingRatio = value;
	      }
      }
      
      public virtual void pX(sv graph, Kg partitions, Kg interPartitionEdges) {
	      // With a selection key the edges to route are marked by key; otherwise port constraints
	      // are used to steer the router.
	      if(this.useSelectionKey)
              {
		      this.RouteSelectedEdges(graph, interPartitionEdges);
	      }
	      else
              {
		      this.RouteWithPortConstraints(graph, interPartitionEdges);
	      }
      }
	
      private void RouteSelectedEdges(sv graph, Kg selection) { 
        // The same key is handed to whichever known stage types the router uses, so they all route
        // the same selection.
        graph.S(this.selectionKey, selection);
        Hc stage = this.router.d;
        if (stage is Hr.Vh) {
          ((Hr.Vh)stage).G = this.selectionKey;
        } else if (stage is Hu) {
          ((Hu)stage).i = this.selectionKey;
        }
        stage = this.router.f;
        if (stage is HT) {
          ((HT)stage).l = this.selectionKey;
        }
        this.RouteInsideFrame(graph);
        // The key is removed afterwards so it does not stay registered on the graph.
        graph.Op(this.selectionKey);
      }
	
      private void RouteWithPortConstraints(sv graph, Kg interPartitionEdges) {
          Kg targetPorts = graph.Hj(wK.h);
          Kg sourcePorts = graph.Hj(wK.m);
          sp newSourcePorts = graph.Jq();
          sp newTargetPorts = graph.Jq();
          KpM portHelper = new KpM();
          sK edges = graph.A();
          while (edges.W) {
              Kz edge = edges.D;
              bool betweenPartitions = interPartitionEdges.C(edge);
              // An existing port constraint always wins. Edges within a partition get one fixed to
              // their current side; edges between partitions stay free.
              object sourcePort = sourcePorts != null ? sourcePorts.D(edge) : null;
              if (sourcePort != null) {
                  newSourcePorts.V(edge, sourcePort);
              } else if (!betweenPartitions) {
                  newSourcePorts.V(edge, portHelper.J(graph, edge, true, false));
              }
              object targetPort = targetPorts != null ? targetPorts.D(edge) : null;
              if (targetPort != null) {
                  newTargetPorts.V(edge, targetPort);
              } else if (!betweenPartitions) {
                  newTargetPorts.V(edge, portHelper.J(graph, edge, false, false));
              }
              edges.V();
          }
          // The temporary providers replace the originals only while routing; the originals are
          // re-registered afterwards.
          graph.S(wK.m, (Kg)newSourcePorts);
          graph.S(wK.h, (Kg)newTargetPorts);
          this.RouteInsideFrame(graph);
          graph.Op(wK.h);
          graph.Op(wK.m);
          graph.Of(newTargetPorts);
          graph.Of(newSourcePorts);
          if (sourcePorts != null) {
              graph.S(wK.m, sourcePorts);
          }
          if (targetPorts != null) {
              graph.S(wK.h, targetPorts);
          }
      }
	
      private void RouteInsideFrame(sv graph) {
          sQ bounds = graph.Hk();
          double width = bounds.gh;
          double height = bounds.gf;
          double ratio;

          // A zero height would divide by zero, so a flat graph is treated as square.
          if (height != 0.0) {
            ratio = width / height;
          } else {
            ratio = 1.0;
          }
          double horizontalGap;
          double verticalGap;
          // The frame keeps the graph's aspect ratio: e.g. width 200, height 100, spacingRatio 0.1
          // gives verticalGap 10, frame height 120, horizontalGap (240-200)/2 = 20.
          if (ratio > 1.0) {
            verticalGap = height * spacingRatio;
            double frameHeight = 2 * verticalGap + height;
            horizontalGap = (frameHeight * ratio - width) / 2;
          } else {
            horizontalGap = width * spacingRatio;
            double frameWidth = 2 * horizontalGap + width;
            verticalGap = (frameWidth / ratio - height) / 2;
          }
          double thickness = 10.0;
          sH top = null;
          sH left = null;
          sH bottom = null;
          sH right = null;
          // A negative gap means no bar is placed on that axis.
          if (verticalGap >= 0) {
            double extension = Qf.aI.m(horizontalGap, 0.0, '¨', 198);
            top = graph.q();
            // The top and bottom bars are 10 thick and span the width plus both side gaps and bar
            // thicknesses, so they meet the side bars at the corners.
            graph.A(top, width + 2 * extension + 2 * thickness, thickness);
            graph.P(top, bounds.ge - extension - thickness, bounds.X - verticalGap - thickness);
            bottom = graph.q();
            graph.A(bottom, width + 2 * extension + 2 * thickness, thickness);
            graph.P(bottom, bounds.ge - extension - thickness, bounds.X + height + verticalGap);
          }
          if (horizontalGap >= 0) {
            double extension = Qf.aI.m(verticalGap, 0.0, 'ɇ', 553);
            left = graph.q();
            graph.A(left, thickness, height + 2 * extension);
            graph.P(left, bounds.ge - horizontalGap - thickness, bounds.X - extension);
            right = graph.q();
            graph.A(right, thickness, height + 2 * extension);
            graph.P(right, bounds.ge + width + horizontalGap, bounds.X - extension);
          }
          // The four bars box the graph in while the router runs and are removed right after.
          router.Hf(graph);
          if (right != null) {
            ((zaldaNia.jalsaTro.Algorithms.Graph)graph).q(right);
          }
          if (left != null) {
            ((zaldaNia.jalsaTro.Algorithms.Graph)graph).q(left);
          }
          if (bottom != null) {
            ((zaldaNia.jalsaTro.Algorithms.Graph)graph).q(bottom);
          }
          if (top != null) {
            ((zaldaNia.jalsaTro.Algorithms.Graph)graph).q(top);
          }
      }
    }

    public class OJq : KpX.OJI {
      internal iQ h;

      public OJq() {
        h = new iQ();
        h.F = 0.0d;
      }
		
      public virtual Object l {
        get;
        set;
      }
		
      public virtual iQ J {
        get {
		      return h;
	      }
        set {
		      h = value;
	      }
      }
    }

    /// <summary>
    /// A strategy that derives the partitions from the structure of the graph.
    /// </summary>
    public class OJJ : KpX.Oqa { 
      internal int W;
		
      public virtual void XY(sv graph, si partitions) {
        // Each extra value from nr.L(graph) raises the limit by one; if that overflows into a
        // non-positive number, the unchanged limit is used instead.
        int count = nr.L(graph).Length;
        int limit = this.brc;
        if (count > 1) {
          limit += count - 1; 
          if (limit <= 0) {
            limit = this.brc;
		      }
        }
        Bf.d(graph, partitions, false, Yv.J(this.W, ((zaldaNia.jalsaTro.Algorithms.Graph)graph).l, 516, 580), limit, null);
      }

      public virtual int d {
        get {
		      return this.brc;
	      }
        set {
		      this.brc = value;
	      }
      }
      
      public virtual int f {
        get {
		      return this.W;
	      }
        set {
		      this.W = value;
	      }
      }
      /// <summary>
      /// The default limit is int.MaxValue.
      /// </summary>
      internal int brc = 2147483647;
    }

    /// <summary>
    /// A strategy that routes the edges within partitions with an edge router while the edges
    /// between partitions are hidden.
    /// </summary>
    public class OJf : KpX.Oqz { 
      internal ro R;
      
      public OJf() {
        R = new ro();
        R.F = gJ.E;
      }
      
      public virtual void pn(sv graph, Kg partitions, Kg interPartitionEdges) {
        iw hider = new iw(graph);
        // Only the edges between partitions are hidden, so the router handles the edges inside
        // partitions alone.
        hider.pH(new se(graph.A(), interPartitionEdges));
        this.R.Hf(graph);
        hider.x();
      }
		  
      public virtual ro y {
        get {
          return R;
	      }
        set {
		      R = value;
	      }
      }
    }

    /// <summary>
    /// The strategy for routing edges between different partitions.
    /// </summary>
    public interface OJI {
      void pX(sv graph, Kg partitions, Kg interPartitionEdges);
    }

    /// <summary>
    /// The strategy that assigns the nodes of a graph to partitions.
    /// </summary>
    public interface Oqa {
      void XY(sv graph, si partitions);
    }

    /// <summary>
    /// The strategy for routing edges within partitions.
    /// </summary>
    public interface Oqz {
      void pn(sv graph, Kg partitions, Kg interPartitionEdges);
    }
  }
}
