namespace B {
  /// <summary>
  /// A structure for a set of node where  consecutive  access is important but whose content may be altered at every iteration.
  /// </summary>
  public partial class DMP : Lx {
    /// <summary>
    /// A mapping from the items to their entry within their bucket.
    /// </summary>
    internal wV w;
    /// <summary>
    /// A mapping from the items to the bucket list entry they belong to.
    /// </summary>
    internal wV B;
    /// <summary>
    /// The underlying graph.
    /// </summary>
    internal zaldaNia.jalsaTro.Algorithms.Graph G;
    /// <summary>
    /// The number of elements that are currently in the stack.
    /// </summary>
    internal int x;

    #region Constructor and Creation Routines

    /// <summary>
    /// Constructs a new instance the given graph.
    /// </summary>
    /// <param name="graph">The graph whose nodes to structure.</param>
    public DMP(zaldaNia.jalsaTro.Algorithms.Graph graph) {
      this.G = graph;
      this.w = graph.OQ();
      this.B = graph.OQ();
      this.N = new Dx();
      this.x = 0;
    }

    /// <summary>
    /// Constructs a new instance using the given graph and bounds for the max. Calculation complexity.
    /// </summary>
    /// <param name="graph">The graph whose nodes to structure.</param>
    /// <param name="calculator">The calculator that is utilised for determining the  complexity of the calculation of an item.</param>
    /// <param name="lower">The lowest complexity degrees this does accept</param>
    /// <param name="upper">Highest complexity degrees this structure does accept</param>
    public DMP(zaldaNia.jalsaTro.Algorithms.Graph graph, DS calculator, int lower, int upper) : this(graph, calculator, lower, upper, (DS)null) {
    }

    /// <summary>
    /// Constructs a new instance using the given graph, the bounds for the max. Calculation complexity and
    /// the nodes to include.
    /// </summary>
    /// <param name="graph">The graph whose nodes to structure.</param>
    /// <param name="calculator">The calculator that is utilised for determining the  complexity of the calculation of an item.</param>
    /// <param name="lower">The lowest complexity degrees this does accept</param>
    /// <param name="upper">Highest complexity degrees this structure does accept</param>
    /// <param name="categories">Marks the nodes to include; if null, all nodes are included.</param>
    public DMP(zaldaNia.jalsaTro.Algorithms.Graph graph, DS calculator, int lower, int upper, DS categories) : this(graph) {
      P(calculator, lower, upper, categories);
    }
    #endregion

    #region Adding new node(s) to the stack

    /// <summary>
    /// Creates a bucket for each complexity degree of the interval and adds the included nodes to them.
    /// </summary>
    internal virtual void P(DS calculator, int lower, int upper, DS categories) {
      // Buckets are created for every level from lower to upper inclusive. Any node whose level
      // lies outside that range makes the index out of bounds.
      ww[] buckets = new ww[upper - lower + 1];
      for(int loop = lower; loop<= upper; loop++) {
        buckets[loop - lower] = new VSR(loop);
      }
      for(int i = 0; i < buckets.Length; i++) {
        ww cur = buckets[i];
        Dj iterator = N.X(cur);
        // Records the bucket list entry for items already present. The buckets are new and empty
        // here, so this loop normally finds nothing.
        for(wU nodes = cur.l(); nodes.C; nodes.T()) {
          B.m(nodes.f, iterator);
        }
      }
      for(wU nodes = G.OT(); nodes.C; nodes.T()) {
        wG node = nodes.f;
        // A null category map includes every node of the graph.
        if(categories == null || categories.p(node)) {
          int index = calculator.q(node) - lower;
          w.m(node, buckets[index].d(node));
          x++;
        }
      }
    }
    #endregion

    #region Removing and re-inserting node(s) to or from the stack
    /// <summary>
    /// Releases the node maps of this structure.
    /// </summary>
    public virtual void Jz() {
      G.TG(B);
      G.TG(w);
    }

    /// <summary>
    /// Is this stack currently empty or not?
    /// </summary>
    public virtual bool n {
      get {
        return x == 0;
      }
    }

    /// <summary>
    /// Checks whether the argument was evaluated at some point or not.
    /// </summary>
    public virtual bool yW(wG node) {
      return this.B.m(node)!=null;
    }

    /// <summary>
    /// The number of items currently in this stack
    /// </summary>
    public virtual int j() {
      return x;
    }

    /// <summary>
    /// Adds the given node to the bucket of the given complexity degree, creating missing buckets.
    /// </summary>
    public virtual void BI(wG critical, int level) {
      // The count is raised before insertion. The caller must ensure the node is not already
      // stored, or it will be counted twice.
      this.x++;
      if(N.A) {
        VSR first = new VSR(level);
        M(N.d(first), first.X(critical), critical);
        return;
      }
      VSR bucket = (VSR)N.u;
      // Buckets are kept contiguous by level, so lower levels are reached by prepending one bucket
      // per missing level.
      if(bucket.S()>level) {
        // prepend buckets down to the given level
        while(bucket.S()>level) {
          bucket = new VSR(bucket.S() - 1);
          N.d(bucket);
        }
        M(N.G, bucket.X(critical), critical);
        return;
      }
      bucket = (VSR)N.t;
      if(bucket.S()<level) {
        // append buckets up to the given level
        while(bucket.S()<level) {
          bucket = new VSR(bucket.S() + 1);
          N.X(bucket);
        }
        M(N.R, bucket.X(critical), critical);
        return;
      }
      // add item to existing bucket
      Dj cell = N.G;
      // The level lies between the first and last buckets, and contiguity guarantees that a
      // matching bucket exists.
      while(cell!=null) {
        bucket = (VSR)cell.l;
        if(bucket.S()==level) {
          break;
        }
        cell = cell.R();
      }
      M(cell, bucket.X(critical), critical);
    }

    /// <summary>
    /// insert node into structure, assume it doesn't exists before
    /// </summary>
    private void M(Dj a, Dj b, wG c) {
      this.B.m(c, a);
      this.w.m(c, b);
    }

    /// <summary>
    /// Moves the given node down bucket by bucket until the given level has been reached.
    /// </summary>
    public virtual void Bu(wG d, int to) {
      // Bu and t depend on un and uP to re-read both maps after each step; the entries fetched
      // here are not used again.
      Dj pos_dbl1 = (Dj)this.w.m(d);
      Dj pos_dph = (Dj)this.B.m(d);
      VSR pos = (VSR)pos_dph.l;
      int now = pos.S();
      while(to<now) {
        un(d);
        now--;
      }
    }

    /// <summary>
    /// The index of the complexity degree to which max. the given node is copied currently
    /// </summary>
    public virtual int yv(wG a) {
      Dj iter = (Dj)B.m(a);
      VSR tmp = (VSR)iter.l;
      return tmp.S();
    }

    /// <summary>
    /// Moves the given node up bucket by bucket until the given level has been reached.
    /// </summary>
    public virtual void t(wG last, int to) {
      Dj pos_dbl1 = (Dj)this.w.m(last);
      Dj pos_dph = (Dj)this.B.m(last);
      VSR pos = (VSR)pos_dph.l;
      int now = pos.S();
      while(to>now) {
        uP(last);
        now++;
      }
    }
    #endregion


    #region Head related methods

    /// <summary>
    /// Returns the node that is associated with the head-element
    /// </summary>
    public virtual wG l {
      get {
        // Empty leading buckets are removed for good, so the first bucket always has a head. This
        // fails if the structure holds no nodes.
        while(((ww)N.u).A) {
          N.H();
        }
        return ((ww)N.u).P();
      }
    }

    /// <summary>
    /// Removes all nodes from the data structure.
    /// </summary>
    public virtual void JR() {
      N.Clear();
      Jz();
      this.w = G.OQ();
      this.B = G.OQ();
      x = 0;
    }

    /// <summary>
    /// Removes the given node from the current stack.
    /// </summary>
    public virtual void P(wG a) {
      Dj d = (Dj)this.w.m(a);
      Dj c = (Dj)this.B.m(a);
      this.w.m(a, null);
      this.B.m(a, null);
      // The count x is decreased here, like in X and S.
      x--;
      ww b = (ww)c.l;
      b.@as(d);
    }

    /// <summary>
    /// Returns the head-element and removes it from the stack.
    /// </summary>
    public virtual wG Jp() {
      return X();
    }
    #endregion

    #region Queue related methods

    /// <summary>
    /// Returns the first node and removes it from the head-list
    /// </summary>
    public virtual wG X() {
      // Like the head getter, this discards empty front buckets. The caller must check n first.
      while(((ww)N.u).A) {
        N.H();
      }
      x--;
      wG a = ((ww)N.u).P();
      B.m(a, null);
      this.w.m(a, null);
      return a;
    }

    /// <summary>
    /// Returns the last node and removes it.
    /// </summary>
    public virtual wG S() {
      while(((ww)N.t).A) {
        N.k();
      }
      x--;
      wG a = ((ww)N.t).P();
      this.B.m(a, null);
      this.w.m(a, null);
      return a;
    }
    #endregion

    #region Stack related methods

    /// <summary>
    /// Moves the given node to the next higher bucket.
    /// </summary>
    public virtual void uP(wG a) {
      Dj d = (Dj)this.w.m(a);
      Dj c = (Dj)this.B.m(a);
      VSR b = (VSR)c.l;
      ww f = null;
      {
        // Uses the neighbouring bucket when it exists, otherwise appends a new one at level + 1,
        // so levels stay consecutive.
        Dj e = c.R();
        if(e!=null) {
          f = (ww)e.l;
          this.B.m(a, e);
        } else {
          f = new VSR(b.S() + 1);
          this.B.m(a, N.X(f));
        }
      };
      b.@as(d);
      w.m(a, f.d(a));
    }

    /// <summary>
    /// Moves the given node to the next lower bucket.
    /// </summary>
    public virtual void un(wG a) {
      Dj d = (Dj)this.w.m(a);
      Dj c = (Dj)this.B.m(a);
      VSR b = (VSR)c.l;
      ww f = null;
      {
        // Mirrors uP: the previous bucket is used, or a new level - 1 bucket is prepended.
        Dj e = c.P();
        if(e!=null) {
          f = (ww)e.l;
          this.B.m(a, e);
        } else {
          f = new VSR(b.S() - 1);
          this.B.m(a, N.d(f));
        }
      };
      b.@as(d);
      this.w.m(a, f.d(a));
    }

    #endregion
  }
}
