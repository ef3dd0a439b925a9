/*
 * Declares interfaces for graph layout: a priority queue of nodes, comparer and owner accessors,
 * tree elements with a visitor and a root provider, per-node layering queries, typed item setters,
 * a connection evaluator and edge segment accessors. It holds no state or logic of its own, so
 * implementers supply all behaviour.
 */
using System.Runtime.CompilerServices;
namespace n {
public interface INodePriorityQueue {
/// <summary>
/// Priorities are typed as object, so how they are ordered rests entirely on the implementer's
/// comparison.
/// </summary>
void Add(BI node, object priority);
void ChangePriority(BI node, object priority);
BI RemoveMin();
BI Min {
get;
}
void Clear();
bool Contains(BI node);
object GetPriority(BI node);
bool IsEmpty {
get;
}
/// <summary>
/// Count is a method while IsEmpty is a property, so callers need both forms.
/// </summary>
int Count();
}
public interface IComparerProvider : uu {
System.Collections.IComparer GetComparer();
}
}
namespace n {
interface IComparerDataSource : Wh {
System.Collections.IComparer GetComparer();
object GetFirstData();
object GetSecondData();
}
}
namespace n {
interface IOwnerProvider : Fc {
[SpecialName]
FtY GetOwner();
}
}
namespace n {
interface IItemDataSetter : FL {
void SetObject(FtY item, object value);
void SetBool(FtY item, bool value);
void SetDouble(FtY item, double value);
void SetInt(FtY item, int value);
}
}
namespace n {
interface IConnectionEvaluator {
/// <summary>
/// Each end gets its own node, point, bounds and offset, in source-then-target order, alongside one
/// shared int direction.
/// </summary>
int Evaluate(zaldaNia.jalsaTro.Algorithms.Graph graph, BI source, BI target,
BG sourcePoint, BG targetPoint, int direction,
BR sourceBounds, BR targetBounds, BG sourceOffset, BG targetOffset);
}
}
namespace n {
interface ITreeElementVisitor {
void Visit(ITreeElement element);
}
}
namespace n {
interface ITreeElement {
[SpecialName]
ITreeElement GetParent();
[SpecialName]
Fc GetContent();
[SpecialName]
bool IsLeaf();
[SpecialName]
bool IsRoot();
[SpecialName]
int GetDepth();
}
}
namespace n {
interface ITreeElementProvider {
[SpecialName]
ITreeElement GetRoot();
}
}
namespace n {
interface INodeLayering {
[SpecialName]
void SetData(FWJ data);
[SpecialName]
bool IsEnabled();
[SpecialName]
double GetSpacing();
[SpecialName]
int GetLayerCount();
bool Validate();
void Reset();
bool IsFirst(BI node);
bool IsLast(BI node);
int GetLayer(BI node);
int GetPosition(BI node);
int GetMinLayer(BI node);
int GetMaxLayer(BI node);
}
}
namespace n {
interface IContextReceiver : xx {
[SpecialName]
void SetContext(Fvn context);
}
}
namespace n {
interface IEdgeSegment : Fax {
[SpecialName]
Bv GetPath();
[SpecialName]
BF GetEdge();
[SpecialName]
void SetContext(Fvn context);
[SpecialName]
void SetPoint(BG point);
[SpecialName]
BI GetTarget();
[SpecialName]
BI GetSource();
}
}
