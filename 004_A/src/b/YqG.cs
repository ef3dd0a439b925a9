/*
 * Stores the settings of a layout stage and provides private helpers that read them per edge and
 * per node. Setters store each value in its own field. The exception is a(int), which writes both
 * E and blw.C, and blw is the tW the constructor installs as base.E. F picks the Yqi for an edge
 * from a graph data provider, J tests a node against the context, and Y adds half sizes of
 * neighbouring nodes at an edge's ends.
 */
using zaldaNia.jalsaTro.Algorithms;
 
namespace b {
  internal sealed class YqG : tL {
    
    protected YOq V;
    
    protected bool R;
    
    protected bool U = true;
    
    protected bool L;
    
    protected bool w;
    
    protected bool B;
    
    /// <summary>
    /// Hides the base class's E, which the constructor points at blw; a(int) writes this int
    /// together with blw.C.
    /// </summary>
    protected int E;
    
    protected Yqk blt;
    
    protected YqE O;
    
    protected Yqt blu;
    
    protected Yqd blv;
    
    protected YYb y;
    
    protected tW blw;
    
    private Yfn handler;
    
    private Yij layoutInfo;

    private Ys store;

    private Yqi defaultSettings;
    
    /// <summary>
    /// blw is created before base.E is set to it, so the base class works on the same tW whose C
    /// a(int) later updates.
    /// </summary>
    public YqG() {
      this.V = null;
      this.blw = null;
      this.layoutInfo = null;
      this.store = new Ys();
      this.defaultSettings = new Yqi();
      base.B = false;
      base.f = false;
      this.blw = new tW();
      base.E = this.blw;
      base.i = true;
      this.y = new YYb();
      base.H = false;
    }
    
    public void a(Yqi value) {
      this.defaultSettings = value;
    }
    
    public void a(YOq value) {
      this.V = value;
    }

    public void a(Yfn value) {
      this.handler = value;
    }

    public int l() {
      return this.E;
    }
    
    public void a(int value) {
      this.blw.C = value;
      this.E = value;
    }
    
    public bool b() {
      return this.L;
    }
    
    public void d(bool value) {
      this.L = value;
    }
    
    public bool c() {
      return this.U;
    }
    
    public void c(bool value) {
      this.U = value;
    }
    
    public bool k() {
      return this.w;
    }
    
    public void a(bool value) {
      this.w = value;
    }
    
    public bool f() {
      return this.B;
    }
    
    public void e(bool value) {
      this.B = value;
    }
    
    /// <summary>
    /// R takes the value that is passed.
    /// </summary>
    public void b(bool value) {
      this.R = value;
    }
    
    public Yqk i() {
      return this.blt;
    }
    
    public void a(Yqk value) {
      this.blt = value;
    }
    
    public YqE h() {
      return this.O;
    }
    
    public void a(YqE value) {
      this.O = value;
    }
    
    public Yqt g() {
      return this.blu;
    }
    
    public void a(Yqt value) {
      this.blu = value;
    }
    
    public Yqd d() {
      return this.blv;
    }
    
    public void a(Yqd value) {
      this.blv = value;
    }
    
    public YYb e() {
      return this.y;
    }
    
    public void a(YYb value) {
      this.y = value;
    }
    
    
    public Yij j() {
      return this.layoutInfo;
    }
    
    public override bool RO(RW graph) {
      return true;
    }
    
    /// <summary>
    /// True only when g() is a Yqx whose d() returns 0; a null or any other Yqt gives false.
    /// </summary>
    private bool H() {
      bool result = false;
      if (this.g() is Yqx) {
        if (((Yqx) this.g()).d() == 0) {
          result = true;
        }
      }
      return result;
    }
    
    protected override void bM(UY item, object data) {
    }

    protected override void bq(UY item, object data) {
    }

    /// <summary>
    /// When hierarchy.fD(edge) is true, the lookup key comes from hierarchy.u(edge) rather than the
    /// edge. A null key, a null edge.u, a missing provider or a null entry all fall back to
    /// defaultSettings.
    /// </summary>
    private Yqi F(Yh edge, Yin context) {
      YOq hierarchy = (YOq) context.o();
      Yh key;
      if (hierarchy.fD(edge)) {
        key = hierarchy.jx(hierarchy.u(edge));
      } else {
        key = hierarchy.jx(edge);
      }
      if (key != null && edge.u != null) {
        Yx provider = edge.u.yT(Yqb.bkj);
        if (provider != null && provider.j(key) != null) {
          return (Yqi) provider.j(key);
        }
      }
      return this.defaultSettings;
    }

    /// <summary>
    /// A node qualifies if context.TO accepts it, or else if i() is a Yfd whose d() accepts it
    /// through WW.
    /// </summary>
    private bool J(RL node, Yin context) {
      if (context.TO(node)) {
        return true;
      }
      if (this.i() is Yfd) {
        return ((Yfd) this.i()).d().WW(node);
      }
      return false;
    }

    /// <summary>
    /// Sums half sizes of the far-end nodes of the other edges at this edge's source (out-edges)
    /// and target (in-edges). Each side is visited only if context.Th accepts that end, and
    /// neighbours rejected by context.TO are skipped.
    /// </summary>
    private int Y(Yh edge, RW graph, Yin context) {
      int total = 0;
      if (context.Th(edge.R)) {
        Rq outEdges = edge.R.yI();
        while (outEdges.h) {
          Yh other = outEdges.S;
          RL neighbor = other.e;
          if (other != edge && context.TO(neighbor)) {
            Yia direction = context.yu(other);
            bool horizontal = Yia.w.Wx(direction) || Yia.G.Wx(direction);
            // Direction w or G adds half of ll, any other direction half of lT. The sum is cast to
            // int after each addition, so two neighbours with ll 15 give 7, then 14, not 15.
            total = (int)(total + (horizontal ? ((double)graph.ll(neighbor) * 0.5) : ((double)graph.lT(neighbor) * 0.5)));
          }
          outEdges.G();
        }
      }
      if (context.Th(edge.e)) {
        Rq inEdges = edge.e.yK();
        while (inEdges.h) {
          Yh other = inEdges.S;
          RL neighbor = other.R;
          if (other != edge && context.TO(neighbor)) {
            Yia direction = context.yu(other);
            bool horizontal = Yia.w.Wx(direction) || Yia.G.Wx(direction);
            total = (int)(total + (horizontal ? ((double)graph.ll(neighbor) * 0.5) : ((double)graph.lT(neighbor) * 0.5)));
          }
          inEdges.G();
        }
      }
      return total;
    }
  }
}
