/*
 * Drives an FYi layout with CPU throttling, pausing, cancelling and time slicing. With
 * updateEveryStep set, MD times each step and sleeps so running time stays near cpuShare of the
 * total; without it, MD only counts steps and MS ends the step when the current time slice runs
 * out. MS also handles cancellation, the handler's flags and the stop criterion, and may block on
 * pauseLock until X clears paused. stateLock guards cancelled, stopRequested, layoutActive and
 * finished, so vR and vv can stop a run from another thread and wait for xn to finish.
 */
namespace l{internal sealed class Fcs: FYi{private bool cancelled;private long runningTime;private long sleepTime;private long runStart;private bool paused;private bool calculating;private readonly object pauseLock;private long startTime;private FcJ handler;private bool finished;private bool layoutActive;private bool stopRequested;private readonly object stateLock;private long timeSliceStart;private long timeSliceLength;private int skippedSteps;private long lastCheckTime;public Fcs():this(true){}
/// <summary>
/// Starts with a plain FcM criterion and an FAJ handler.
/// </summary>
private double cpuShare=0.9;private bool updateEveryStep=true;private long stepsBetweenChecks=1;public Fcs(bool enabled): base(enabled){pauseLock=new object();handler=new FAJ();stateLock=new object();FcM criterion=new FcM();((FYi)this).a(criterion);}
/// <summary>
/// A stop requested before the run leaves it unstarted; otherwise cancelled and both clocks reset
/// before base.MS.
/// </summary>
public override void MS(uM graph){startTime=ui.l();object lockTaken;uA.Od.K<object>(lockTaken=stateLock,906,911);try{if(stopRequested){return;}}finally{System.Threading.Monitor.Exit(lockTaken);}
a(false);runningTime=0;sleepTime=0;StartClock();base.MS(graph);}
/// <summary>
/// Stop requested first: the run is marked finished without calling base.xn, so vv does not wait.
/// </summary>
public override void xn(uM graph){startTime=ui.l();object lockTaken;uA.Od.K<object>(lockTaken=stateLock,668,665);
try{if(stopRequested){layoutActive=false;finished=true;FiJ.o(stateLock,'Ğ',365);return;}layoutActive=true;finished=false;}finally{System.Threading.Monitor.Exit(lockTaken);}
// Always marks the run finished under stateLock, even when base.xn throws.
try{base.xn(graph);}finally{object finishLock;uA.Od.K<object>(finishLock=stateLock,924,921);try{layoutActive=false;finished=true;FiJ.o(stateLock,'ϒ',929);}finally{Fee.M<object>(finishLock,575,567);}
}}
/// <summary>
/// Sleeps while running time exceeds cpuShare of running plus sleep time. Example: cpuShare 0.9,
/// running 1000, sleep 100 gives 100 &gt; 90, so ui.t(50) runs. Any exception there becomes
/// AlgorithmAbortedException.R().
/// </summary>
private void Throttle(){if((double)runningTime*(1-cpuShare)>(double)sleepTime*cpuShare){long sleepStart=ui.l();try{try{ui.t(50);}catch(System.Exception){zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.R();}}finally{sleepTime+=ui.l()-sleepStart;}
}}
/// <summary>
/// True ends stepping. Cancelled ends it; a set handler flag keeps it going.
/// </summary>
protected override bool MS(){if(i()){return true;}if(handler.Mk()){return false;}if(handler.MG()){return false;}
if(!e()){if(IsTimeSliceOver()){return true;}}
// While the criterion's Sj is false, stepping continues.
if(!aj().Sj(t())){return false;}
// In sliced mode a met criterion marks paused and returns, and the caller drives any further
// slices.
if(!e()){paused=true;return true;}
object lockTaken;System.Threading.Monitor.Enter(lockTaken=pauseLock);
// Waits on pauseLock, re-checking each time, until X or vR clears paused; exceptions become
// AlgorithmAbortedException.R().
try{paused=true;while(true){if(!paused){break;}try{Yn.jM.S<object>(pauseLock,200,151);}catch(System.Exception){zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.R();}}}finally{Fee.M<object>(lockTaken,378,370);}
if(i()){return true;}StartClock();return false;}
/// <summary>
/// A paused runner counts as out of time. The clock is read only after more than stepsBetweenChecks
/// skipped steps, which also re-estimates that count.
/// </summary>
private bool IsTimeSliceOver(){if(f()){return true;}if(skippedSteps<=stepsBetweenChecks){return false;}long deadline=timeSliceStart+timeSliceLength;long now=ui.l();UpdateStepsBetweenChecks(now,deadline);skippedSteps=0;lastCheckTime=now;return now>=deadline;}
/// <summary>
/// skippedSteps is at least 2 here. Example: 10 steps in 50 units give 5 per step; 100 units left
/// give 100/5 + 1 = 21 steps before the next check.
/// </summary>
private void UpdateStepsBetweenChecks(long now,long deadline){if(!f()){long stepDuration=(now-lastCheckTime)/skippedSteps;long remaining=deadline-now;if(stepDuration>0&&remaining>0){stepsBetweenChecks=remaining/stepDuration+1;}}
}protected override void SB(int iteration){base.SB(iteration);if(handler.Mk()){handler.SW(L);((FYi)this).m();}if(handler.MG()){handler.SL(L);}}
/// <summary>
/// Clears paused under pauseLock so the wait in MS ends, then restarts the time that vm() measures.
/// </summary>
public void X(){object lockTaken;uA.Od.K<object>(lockTaken=pauseLock,199,194);try{if(paused){paused=false;FiJ.o(pauseLock,'é',154);}}finally{System.Threading.Monitor.Exit(lockTaken);}startTime=ui.l();}
/// <summary>
/// Only the timed mode throttles; the clock stops around base.MD and Throttle so sleeping is not
/// counted as running.
/// </summary>
protected override void MD(){if(e()){StopClock();base.MD();Throttle();StartClock();return;}skippedSteps++;}
private void StopClock(){runningTime+=ui.l()-runStart;calculating=false;}
private void StartClock(){runStart=ui.l();calculating=true;}
[System.Runtime.CompilerServices.SpecialName]public FcJ h(){return handler;}
[System.Runtime.CompilerServices.SpecialName]public void a(FcJ value){handler=value;}
public void a(Fct listener){handler.SF(listener);}
[System.Runtime.CompilerServices.SpecialName]public bool n(){return calculating;}
/// <summary>
/// Sets both flags so MS ends and MS(uM) refuses to start; a paused run is released through X.
/// </summary>
public void vR(){object lockTaken;uA.Od.K<object>(lockTaken=stateLock,364,361);try{stopRequested=true;cancelled=true;}finally{Fee.M<object>(lockTaken,662,670);}
if(f()){X();}}
/// <summary>
/// Waits on stateLock until xn has marked the run finished; exceptions from the wait are swallowed.
/// </summary>
public void vv(){vR();object lockTaken;uA.Od.K<object>(lockTaken=stateLock,477,472);try{while(layoutActive&&!finished){try{Yn.jM.S<object>(stateLock,542,577);}catch(System.Exception){}}}finally{System.Threading.Monitor.Exit(lockTaken);}
}
[System.Runtime.CompilerServices.SpecialName]public double m(){return cpuShare;}
[System.Runtime.CompilerServices.SpecialName]public void a(double value){cpuShare=value;}
internal void a(bool value){object lockTaken;uA.Od.K<object>(lockTaken=stateLock,525,520);try{cancelled=value;}finally{System.Threading.Monitor.Exit(lockTaken);}}
[System.Runtime.CompilerServices.SpecialName]public bool i(){bool result;object lockTaken;uA.Od.K<object>(lockTaken=stateLock,740,737);try{result=cancelled;}finally{Fee.M<object>(lockTaken,965,973);}
return result;}
[System.Runtime.CompilerServices.SpecialName]public bool f(){bool result;object lockTaken;uA.Od.K<object>(lockTaken=pauseLock,884,881);try{result=paused;}finally{Fee.M<object>(lockTaken,641,649);}
return result;}
[System.Runtime.CompilerServices.SpecialName]public long k(){return startTime;}
/// <summary>
/// Elapsed time since the last start or resume, as used by FcM's time progress.
/// </summary>
internal long vm(){return ui.l()-startTime;}
[System.Runtime.CompilerServices.SpecialName]public bool e(){return updateEveryStep;}
[System.Runtime.CompilerServices.SpecialName]public void b(bool value){updateEveryStep=value;}
/// <summary>
/// Resolves the item to its layout record through the handler's Mk, or returns null when no layout
/// graph exists.
/// </summary>
public FYJ a(object item){FYc layoutGraph=ah();if(layoutGraph==null){return null;}return h().Mk(layoutGraph,item);}
/// <summary>
/// Falls back to the node's own graph when no layout record exists; any exception there gives null.
/// </summary>
public Fc a(uA node){FYJ layout=a((object)node);if(layout!=null){FYW position=layout.h0();return new Fc(position.ex(),position.ez());}
try{return ((uM)node.N).t(node);}catch(System.Exception){return null;}}
public FAq.TgP a(uM graph){Fcs.TbN session=new Fcs.TbN(this,graph);session.l();return session;}
private sealed class TbN : FAq.TgP{private readonly uM graph;private int iteration;private readonly Fcs owner;public TbN(Fcs owner,uM graph){this.owner=owner;this.graph=graph;}
/// <summary>
/// Switches the owner to sliced mode before c(graph) and resets the iteration count.
/// </summary>
public void l(){owner.b(false);owner.c(graph);iteration=0;}
/// <summary>
/// Each call opens a new slice of the given duration and continues from the iteration count
/// returned last time.
/// </summary>
public void ox(long duration){owner.timeSliceLength=duration;owner.timeSliceStart=ui.l();owner.lastCheckTime=owner.timeSliceStart;iteration=((FYi)owner).a(iteration);}
/// <summary>
/// Stops the runner before Se(graph).
/// </summary>
public void MF(){owner.vR();owner.Se(graph);}}}}
