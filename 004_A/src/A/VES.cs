/*
 * Wraps one AES layouter, configured at construction with a GFS limits object and an MFS, and
 * forwards most calls to it or to its Z() queue. Each run is bracketed by Prepare and Cleanup.
 * Prepare detaches any earlier listener, records the graph, drops the cached updater and
 * evaluator, installs FFS or LFS by graph type, and runs hooks U then Z. Cleanup runs hook M and
 * detaches the listener. KU runs synchronously, VKN runs KU on a background thread, DKN swaps
 * graphs while running, and DFN queues a CompletionCommand and can block until it has run.
 */
namespace A {
  using System;
  using System.Runtime.CompilerServices;
  using System.Threading;
  public class VES : UQ {
    private readonly AES layouter;
    private GFS limits;
    private bool observeGraph;
    private WGH hooks;
    /// <summary>
    /// This is set by Prepare and cleared by Cleanup. WFN, NFN and DFN do nothing useful while it
    /// is null.
    /// </summary>
    private WEN currentGraph;
    private TZS graphListener;
    /// <summary>
    /// The updater and evaluator are created lazily for the current graph. Prepare resets both, so
    /// they never refer to a previous graph.
    /// </summary>
    private SGS.NGS updater;
    private SGS.WGS evaluator;
    public VES() {
      this.hooks=WGH.W;
      this.layouter=new AES(false);
      this.limits=new GFS();
      this.layouter.W(limits);
      this.layouter.W(new MFS());
      CU();
    }
    public virtual void CU() {
      this.layouter.CU();
    }
    public virtual bool QKN {
      set {
        this.observeGraph=value;
      }
      get {
        return this.observeGraph;
      }
    }
    public virtual bool OU(A.WEN W) {
      return this.layouter.OU(W);
    }
    public virtual void KU(A.WEN W) {
      this.Prepare(W);
      this.layouter.KU(W);
      this.Cleanup(W);
    }
    private void Prepare(A.WEN graph) {
      // The listener is removed from the previous graph before it is replaced. The cast holds
      // because a listener is only ever created for an AEN whose MK is the jalsaTro graph.
      if (this.graphListener!=null) {
        ((zaldaNia.jalsaTro.Algorithms.Graph)((AEN)this.currentGraph).MK).JS(this.graphListener);
      }
      this.currentGraph=graph;
      this.graphListener=null;
      this.updater=null;
      this.evaluator=null;
      if (graph is AEN) {
        AEN copiedGraph=(AEN)graph;
        ZA structure=copiedGraph.MK;
        // A listener is attached only when observation is enabled and the underlying structure is
        // the jalsaTro graph type, so edits made during the run reach the layouter.
        if (this.observeGraph&&(structure is zaldaNia.jalsaTro.Algorithms.Graph)) {
          this.graphListener=new TZS(this.layouter,copiedGraph);
          ((zaldaNia.jalsaTro.Algorithms.Graph)structure).AS(this.graphListener);
        }
        // Copied graphs get FFS bound to the layouter, and any other graph gets LFS.
        this.layouter.W(new FFS(this.layouter));
      }
      else {
        this.layouter.W(new LFS());
      }
      // U runs before Z, and Cleanup later calls M, so hooks see the start and the end of each
      // run.
      this.hooks.U(this.layouter);
      this.hooks.Z(this.layouter,graph);
    }
    private void Cleanup(A.WEN graph) {
      this.hooks.M(this.layouter,graph);
      if (this.graphListener!=null) {
        ((zaldaNia.jalsaTro.Algorithms.Graph)((AEN)graph).MK).JS(this.graphListener);
        this.graphListener=null;
      }
      this.currentGraph=null;
    }
    public virtual System.Threading.Thread VKN(A.WEN W) {
      LayoutRunner runner=new LayoutRunner();
      runner.graph=W;
      runner.owner=this;
      // S(true) is called on the calling thread before the thread starts, so it is in effect
      // before KU begins.
      this.layouter.S(true);
      System.Threading.Thread thread=new System.Threading.Thread(new System.Threading.ThreadStart(runner.Run));
      // A background thread does not keep the process alive once foreground threads end.
      thread.IsBackground=true;
      thread.Start();
      return thread;
    }
    public virtual VES.JES DKN(A.WEN W) {
      // Cleanup may get a null graph here when nothing is running. In that case only hook M runs,
      // because no listener exists.
      this.Cleanup(this.currentGraph);
      this.Prepare(W);
      return this.layouter.W(W);
    }
    public virtual void WFN() {
      // While D() is false the updater is neither created nor called, and NFN returns 0 for the
      // same case.
      if (!this.layouter.D()) {
        return ;
      }
      if (this.currentGraph!=null) {
        if (this.updater==null) {
          this.updater=new SGS.NGS(this.layouter,this.currentGraph);
        }
        this.updater.W();
      }
    }
    public virtual double NFN(double W,double S) {
      if (!this.layouter.D()) {
        return 0;
      }
      if (this.currentGraph!=null) {
        if (this.evaluator==null) {
          this.evaluator=new SGS.WGS(this.layouter,this.currentGraph);
        }
        return this.evaluator.W(W,S);
      }
      return 0;
    }
    public virtual void SFN() {
      this.layouter.I();
    }
    public virtual long HFN {
      get {
        return this.layouter.R();
      }
    }
    public virtual void CFN(System.EventHandler W,System.EventArgs S) {
      this.layouter.Z().T(new EventCommand(W,S));
    }
    public virtual void KFN() {
      this.layouter.L();
    }
    public virtual bool FFN {
      get {
        return this.layouter.M();
      }
    }
    public virtual bool OFN {
      get {
        return this.layouter.O();
      }
    }
    public virtual bool EFN {
      get {
        return this.layouter.D();
      }
    }
    public virtual double GFN {
      set {
        this.layouter.W(value);
      }
      get {
        return this.layouter.P();
      }
    }
    public virtual double UFN {
      set {
        this.layouter.H(value);
      }
    }
    public virtual double ZFN {
      set {
        this.layouter.S(value);
      }
    }
    public virtual void MFN(NJ W,double S) {
      this.layouter.Z().V(W,S);
    }
    public virtual void LFN(VI W,double S) {
      this.layouter.Z().WN(W,S);
    }
    public virtual void RFN(VI W,double S,double H) {
      this.layouter.Z().FN(W,S,H);
    }
    public virtual void XFN(VI W,double S) {
      this.layouter.Z().CN(W,S);
    }
    public virtual void TFN(VI W,double S) {
      this.layouter.Z().D(W,S);
    }
    public virtual double PFN(VI W) {
      UOS element=this.layouter.W((object)W);
      // An unknown node yields 0 rather than an exception.
      if (element==null) {
        return 0;
      }
      return element.ZN();
    }
    public virtual void BFN(VI W,double S) {
      this.layouter.Z().NN(W,S);
    }
    public virtual void AFN(VI W,double S) {
      this.layouter.Z().SN(W,S);
    }
    public virtual QR JFN(VI W) {
      return this.layouter.W(W);
    }
    public virtual double IFN(VI W) {
      return this.layouter.W(W).K;
    }
    public virtual double YFN(VI W) {
      return this.layouter.W(W).F;
    }
    public virtual long QFN {
      set {
        this.limits.W(value);
      }
      get {
        return this.limits.K();
      }
    }
    public virtual double VFN {
      set {
        this.limits.S(value);
      }
      get {
        return this.limits.W();
      }
    }
    public virtual void DFN() {
      this.DFN(false);
    }
    public virtual void DFN(bool W) {
      if (!this.EFN) {
        return ;
      }
      if (this.currentGraph==null) {
        return ;
      }
      // Only AEN graphs support completion. Any other graph throws, while a stopped layouter or a
      // missing graph returns silently.
      if (this.currentGraph is AEN) {
        if (W) {
          CompletionCommand command=new CompletionCommand(this);
          lock (command) {
            this.layouter.Z().T(command);
            do {
              this.layouter.I();
              System.Threading.Monitor.Wait(command,100);
              if (command.done) {
                break;
              }
            } while (this.EFN);
          }
        }
        else {
          CompletionCommand command=new CompletionCommand(this);
          this.layouter.Z().T(command);
        }
      }
      else {
        throw new System.InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
      }
    }
    public virtual WGH WON {
      set {
        this.hooks=value;
      }
      get {
        return this.hooks;
      }
    }
    public virtual void NON() {
      this.layouter.G();
    }
    public interface JES {
      void K(long W);
      void F();
    }
    private sealed class EventCommand : DES {
      private readonly System.EventHandler handler;
      private readonly System.EventArgs args;
      public EventCommand(System.EventHandler handler,System.EventArgs args) {
        this.handler=handler;
        this.args=args;
      }
      public void F() {
        // The handler is invoked with a null sender.
        handler.Invoke(null,args);
      }
    }
    private sealed class CompletionCommand : DES {
      private readonly VES owner;
      internal volatile bool done;
      public CompletionCommand(VES owner) {
        this.owner=owner;
      }
      public void F() {
        // CK runs in try so that the finally block always marks done and wakes any DFN waiter,
        // even if CK throws.
        try {
          ((AEN)owner.currentGraph).CK();
        }
        finally {
          lock (this) {
            done=true;
            System.Threading.Monitor.PulseAll(this);
          }
        }
      }
    }
    private sealed class LayoutRunner {
      public VES owner;
      public A.WEN graph;
      public LayoutRunner() {
      }
      public void Run() {
        // Run goes through KU, so Prepare and Cleanup bracket the background run as well.
        owner.KU(graph);
      }
    }
  }
}
