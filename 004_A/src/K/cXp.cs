/*
 * Collects layout hints under one lock and applies them later. Callers queue cXr tasks with Dy and
 * record per-node or per-edge values through the setters. Dl runs the queued tasks. DP copies
 * every recorded value onto the hints returned by the abstract Xq and XT, then empties each store.
 * Xq() and XT() report whether tasks or recorded values are pending. All of this state is guarded
 * by the pendingTasks object, which every method uses as its lock.
 */
namespace k {
internal abstract class cXp : cXO {
/// <summary>
/// Readonly and created in the constructor, so every method locks the same object.
/// </summary>
private readonly HQ pendingTasks;
protected cHp cgd;
/// <summary>
/// These are recorded values waiting for DP, keyed by edge or node. markedNodes holds bare nodes.
/// Each store is emptied after DP applies it.
/// </summary>
private XV edgeValues;
private XV firstNodeValues;
private XV secondNodeValues;
private XV thirdNodeValues;
private XV fourthNodeValues;
private XV fifthNodeValues;
private XV sixthNodeValues;
private HQ markedNodes;
private XV nodeObjects;
private XV nodePairs;
public abstract cHg.Dez XT(cHg p0, object p1);
public abstract cHg.Dey Xq(cHg p0, object p1);
public virtual void Dy(cXr task) {
HQ lockObject;
// The cHj.DeB.N call is paired with Monitor.Exit in finally, so the lock is released even if Add
// throws. Every setter below uses the same pattern.
cHj.DeB.N<object>(lockObject = pendingTasks, 24, 82);
try {
pendingTasks.Add(task);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void Dl(cHe a) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 695, 765);
try {
// When pendingTasks.H holds, the method returns without reaching a.W().Y().
if (pendingTasks.H) {
return;
}
Hz cursor = ((XW)pendingTasks).N();
while (cursor.W) {
try {
// S is called on the cursor before XE runs. An exception from XE is rethrown as a new
// System.Exception built from QB.DDC.H's result, which stops the remaining tasks.
cXr task = (cXr)cursor.X();
cursor.S();
task.XE();
} catch (System.Exception exception) {
throw new System.Exception(QB.DDC.H<System.Exception>(exception, 653, '˽'));
}
}
} finally {
System.Threading.Monitor.Exit(lockObject);
}
// Runs after the lock is released.
a.W().Y();
}
public virtual void Xc(Hd edge, double value) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 833, 779);
try {
// The null check is inside the try, so the finally block still releases the lock when it throws.
if (edge == null) {
throw new System.ArgumentNullException("Edge must not be null");
}
edgeValues.P(edge, (object)value);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void XI(Hg node, double value) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 300, 358);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
firstNodeValues.P(node, (object)value);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void XV(Hg node, double value) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 757, 703);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
secondNodeValues.P(node, (object)value);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void Xr(Hg node, double value) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 304, 378);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
thirdNodeValues.P(node, (object)value);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void XG(Hg node, double value) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 764, 694);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
fourthNodeValues.P(node, (object)value);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void XD(Hg node, double value) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 297, 355);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
fifthNodeValues.P(node, (object)value);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void Xb(Hg node, double value) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 286, 340);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
sixthNodeValues.P(node, (object)value);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void DF(Hg node) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 412, 470);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
markedNodes.Add(node);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void Xh(Hg node, cHS value) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 70, 12);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
nodeObjects.P(node, value);
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual void Ky(Hg node, double first, double second) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 225, 171);
try {
if (node == null) {
throw new System.ArgumentNullException("Node must not be null");
}
// Both numbers are stored as one XF.OQ. DP later passes its J to hint.g and its A to hint.f.
nodePairs.P(node, new XF.OQ(first, second));
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public virtual bool Xq() {
bool result;
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 935, 1005);
try {
result = pendingTasks.j > 0;
} finally {
// Xq() and XT() leave the lock through caB.h rather than Monitor.Exit.
caB.h<object>(lockObject, 'ɿ', 612);
}
return result;
}
public virtual bool XT() {
bool result;
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 654, 708);
try {
// True when any store holds something. nodePairs is tested through its A flag, the others through
// NT or j.
result = !nodePairs.A
|| fifthNodeValues.NT() > 0
|| fourthNodeValues.NT() > 0
|| thirdNodeValues.NT() > 0
|| secondNodeValues.NT() > 0
|| firstNodeValues.NT() > 0
|| edgeValues.NT() > 0
|| markedNodes.j > 0
|| sixthNodeValues.NT() > 0
|| nodeObjects.NT() > 0;
} finally {
caB.h<object>(lockObject, 'ϧ', 1020);
}
return result;
}
public virtual void DP(cHe a) {
HQ lockObject;
cHj.DeB.N<object>(lockObject = pendingTasks, 762, 688);
try {
cHg graph = a.W();
// Each store is drained in a fixed order. A store whose A flag is set is skipped. Otherwise each
// key is looked up with Xq, or with XT for edges, and an entry with a null hint is skipped. The
// store is emptied afterwards whether or not any hint was found.
if (!firstNodeValues.A) {
Hz cursor = ((XW)firstNodeValues.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dey hint = Xq(graph, (Hg)entry.D);
if (hint != null) {
// The values were boxed as double. Hr.s converts them back through IConvertible.
hint.e(Hr.s((System.IConvertible)entry.h));
}
}
firstNodeValues.NE();
}
if (!secondNodeValues.A) {
Hz cursor = ((XW)secondNodeValues.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dey hint = Xq(graph, (Hg)entry.D);
if (hint != null) {
hint.d(Hr.s((System.IConvertible)entry.h));
}
}
secondNodeValues.NE();
}
if (!thirdNodeValues.A) {
Hz cursor = ((XW)thirdNodeValues.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dey hint = Xq(graph, (Hg)entry.D);
if (hint != null) {
hint.g(Hr.s((System.IConvertible)entry.h));
}
}
thirdNodeValues.NE();
}
// nodePairs runs after thirdNodeValues and before fourthNodeValues. For a node in all three
// stores, hint.g gets the pair's J after the third value, and hint.f gets the fourth value after
// the pair's A. This call order decides which value each setter receives last.
if (!nodePairs.A) {
Hz cursor = ((XW)nodePairs.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dey hint = Xq(graph, (Hg)entry.D);
if (hint != null) {
XF.OQ pair = (XF.OQ)entry.h;
hint.g(pair.J);
hint.f(pair.A);
}
}
nodePairs.NE();
}
if (!fourthNodeValues.A) {
Hz cursor = ((XW)fourthNodeValues.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dey hint = Xq(graph, (Hg)entry.D);
if (hint != null) {
hint.f(Hr.s((System.IConvertible)entry.h));
}
}
fourthNodeValues.NE();
}
if (!fifthNodeValues.A) {
Hz cursor = ((XW)fifthNodeValues.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dey hint = Xq(graph, (Hg)entry.D);
if (hint != null) {
hint.b(Hr.s((System.IConvertible)entry.h));
}
}
fifthNodeValues.NE();
}
if (!sixthNodeValues.A) {
Hz cursor = ((XW)sixthNodeValues.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dey hint = Xq(graph, (Hg)entry.D);
if (hint != null) {
hint.a(Hr.s((System.IConvertible)entry.h));
}
}
sixthNodeValues.NE();
}
if (!nodeObjects.A) {
Hz cursor = ((XW)nodeObjects.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dey hint = Xq(graph, (Hg)entry.D);
if (hint != null) {
hint.c((cHS)entry.h);
}
}
nodeObjects.NE();
}
if (!edgeValues.A) {
Hz cursor = ((XW)edgeValues.Nl()).N();
while (cursor.W) {
rX entry = (rX)cursor.X();
cHg.Dez edgeHint = XT(graph, (Hd)entry.D);
if (edgeHint != null) {
edgeHint.a(Hr.s((System.IConvertible)entry.h));
}
}
edgeValues.NE();
}
if (!markedNodes.H) {
// markedNodes carries no values, so each hint that is found just gets W().
Hz cursor = ((XW)markedNodes).N();
while (cursor.W) {
cHg.Dey hint = Xq(graph, (Hg)cursor.X());
if (hint != null) {
hint.W();
}
}
markedNodes.Clear();
}
} finally {
System.Threading.Monitor.Exit(lockObject);
}
}
public cXp() {
// pendingTasks and markedNodes are Xc instances. Every other store is an Xj.
pendingTasks = new Xc();
edgeValues = new Xj();
firstNodeValues = new Xj();
secondNodeValues = new Xj();
thirdNodeValues = new Xj();
fourthNodeValues = new Xj();
fifthNodeValues = new Xj();
sixthNodeValues = new Xj();
markedNodes = new Xc();
nodeObjects = new Xj();
nodePairs = new Xj();
}
}
}
