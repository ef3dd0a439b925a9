/*
 * Runs a staged layout over a graph and writes each node's resulting position into the object
 * passed to a(rS). The graph and main stage must be set through the a overloads before a(rS) is
 * called; the pre stage is optional. Two coordinate maps, one per axis, are shared by every stage,
 * and each stage's running time is recorded for the c, e, f and a() getters. BGd marks edges with
 * a per-edge flag and marks nodes by storing the value 3.
 */
using M;
namespace M
{
  internal sealed class BGe
  {
    private BGK graph;
    private xB preStage;
    private BGC mainStage;
    private bool flag;
    private int initTime;
    private int preStageTime;
    private int mainStageTime;
    private int postStageTime;
    /// <summary>
    /// With the value 3, no post stage runs in a(rS); any other value is handed to the post stage.
    /// </summary>
    private int mode = 3;
    public BGe()
    {
    }
    public void a(BGK val)
    {
      graph = val;
    }

    public void a(BGC val)
    {
      mainStage = val;
    }

    public void a(xB val)
    {
      preStage = val;
    }

    public int d()
    {
      return mode;
    }

    public void a(int val)
    {
      mode = val;
    }

    public bool b()
    {
      return flag;
    }

    public void a(bool val)
    {
      flag = val;
    }

    public void a(M.rS ckg)
    {
      M.BO timer = new M.BO();
      M.BFy xCoordinates = new M.BFy(0, graph);
      M.BFy yCoordinates = new M.BFy(1, graph);
      // initTime covers creating both coordinate maps. Each later stage time is read the same way,
      // and then T() is called before the next stage.
      initTime = (int)timer.c();
      timer.T();
      if (this.preStage != null)
      {
        this.preStage.Mq(graph, xCoordinates, yCoordinates);
        preStageTime = (int)timer.c();
        timer.T();
      }
      this.mainStage.Ml(graph, xCoordinates, yCoordinates);
      mainStageTime = (int)timer.c();
      timer.T();
      if (mode != 3)
      {
        M.BFH postStage = new M.BFH();
        postStage.a(mode);
        postStage.Ml(graph, xCoordinates, yCoordinates);
        postStageTime = (int)timer.c();
      }
      // Copies each node's integer x and y into ckg as doubles, so x 4 and y 7 become (4.0, 7.0).
      for (M.rG cursor = this.graph.p().Mg(); cursor.I; cursor.X())
      {
        M.rF node = cursor.a;
        int y = yCoordinates.Dg(node).k();
        int x = xCoordinates.Dg(node).k();
        ckg.E(node, new M.BS((double)x, (double)y));
      }
      // p() is called on both maps only after the loop above has read them.
      yCoordinates.p();
      xCoordinates.p();
    }

    public int c()
    {
      return initTime;
    }

    public int e()
    {
      return preStageTime;
    }

    public int f()
    {
      return mainStageTime;
    }

    public int a()
    {
      return postStageTime;
    }
  }
  internal sealed class BGd : BGK
  {
    public BGd(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
    {
    }
    public bool a(M.Bz e)
    {
      return ((M.BGd.Wfx)this.kk(e)).a();
    }

    public void kH(M.Bz e)
    {
      ((M.BGd.Wfx)this.kk(e)).a(true);
    }

    /// <summary>
    /// Every edge gets its own Wfx, which holds the flag that a(Bz) reads and kH(Bz) sets.
    /// </summary>
    protected override M.BGK.WfD ou()
    {
      return new M.BGd.Wfx(this);
    }

    /// <summary>
    /// A node counts as marked when its stored value is 3, the value that kH(rF) writes.
    /// </summary>
    public bool a(M.rF n)
    {
      return this.kq(n) == 3;
    }

    public void kH(M.rF n)
    {
      this.oI(n, 3);
    }

    public sealed class Wfx : M.BGK.WfD
    {
      private bool marked;
      private readonly M.BGd owner;
      public bool a()
      {
        return this.marked;
      }

      public void a(bool val)
      {
        this.marked = val;
      }

      internal Wfx(M.BGd graph) : base(graph)
      {
        this.owner = graph;
      }
    }
  }
}
