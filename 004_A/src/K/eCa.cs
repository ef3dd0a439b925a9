/*
 * Runs one layout pass over the graph set through a(eCg). The steps are an optional pre-stage, the
 * required main stage, and a compaction step unless the mode is 3. All of them share two eFy
 * lists, built with 0 and 1. After each stage the Be timer's c() reading is stored and n() is
 * called. Finally each node's values from the two lists become an eQ written into g, and D() is
 * called on both lists.
 */
namespace K
{
  internal sealed class eCa
  {
    private eCg graph;
    /// <summary>
    /// 3 skips compaction; any other value is handed to eFk.
    /// </summary>
    private int compactionMode = 3;
    private yv preStage;
    private eCt mainStage;
    private bool flag;
    private int startTime;
    private int preStageTime;
    private int mainStageTime;
    private int compactionTime;

    public void a(eCg value)
    {
      this.graph = value;
    }

    public void a(eCt value)
    {
      this.mainStage = value;
    }

    public void a(yv value)
    {
      this.preStage = value;
    }

    public int d()
    {
      return this.compactionMode;
    }

    public void a(int value)
    {
      this.compactionMode = value;
    }

    public bool b()
    {
      return this.flag;
    }

    public void a(bool value)
    {
      this.flag = value;
    }

    public void a(BR g)
    {
      Be be1 = new Be();
      eFy rqqInterruptionList1 = new eFy(0, this.graph);
      eFy rqqInterruptionList2 = new eFy(1, this.graph);
      this.startTime = (int) be1.c();
      be1.n();
      if (this.preStage != null)
      {
        this.preStage.rT(this.graph, rqqInterruptionList1, rqqInterruptionList2);
        this.preStageTime = (int) be1.c();
        be1.n();
      }
      this.mainStage.rQ(this.graph, rqqInterruptionList1, rqqInterruptionList2);
      this.mainStageTime = (int) be1.c();
      be1.n();
      // When compaction is skipped, compactionTime keeps its earlier value, which is 0 on a new
      // instance. preStageTime behaves the same when no pre-stage is set.
      if (this.compactionMode != 3)
      {
        eFk eFk = new eFk();
        eFk.a(this.compactionMode);
        eFk.rQ(this.graph, rqqInterruptionList1, rqqInterruptionList2);
        this.compactionTime = (int) be1.c();
      }
      Bp bp = this.graph.p().vS();
      while (bp.b)
      {
        BW bw = bp.m;
        int num1 = rqqInterruptionList2.EY(bw).k();
        int num2 = rqqInterruptionList1.EY(bw).k();
        g.H((object) bw, (object) new eQ((double) num2, (double) num1));
        bp.Q();
      }
      rqqInterruptionList2.D();
      rqqInterruptionList1.D();
    }

    public int c()
    {
      return this.startTime;
    }

    public int e()
    {
      return this.preStageTime;
    }

    public int f()
    {
      return this.mainStageTime;
    }

    public int a()
    {
      return this.compactionTime;
    }
  }
}
