/*
 * Orders the items of each group (YW objects) by building a weighted order graph, removing its
 * cycles and ranking its nodes, then answers through Compare. The constructor runs BuildOrder
 * once. AddGroupConstraints scores every pair of items in a group from their intervals and from
 * the turn directions of their neighbours, then either records the pair in fixedOrders or adds a
 * weighted constraint to an EdgeOrderGraph. Pairs recorded in fixedOrders also let
 * ApplyFixedOrders reorder that group's item list. The graph holds a low and a high node per edge
 * of context.K, and every constraint is mirrored onto the opposite nodes; Solve removes cycles
 * with the two-argument S and ranks nodes with the three-argument S, and ApplySolution splits the
 * ranks into firstRanks and secondRanks, which Compare falls back on when fixedOrders has no
 * entry.
 */
using zaldaNia.jalsaTro.Algorithms;

using System;
using System.Collections;
using System.Text;

namespace A
{
    /// <summary>
    /// Compare depends on fixedOrders and both rank arrays, and only the constructor fills them.
    /// </summary>
    internal class QKC : IComparer
    {
        /// <summary>
        /// Linked cells whose K values are VO groups; read only by BuildOrder.
        /// </summary>
        private readonly MBE groups;
        /// <summary>
        /// For an edge, gives the path object whose SE and CE return an item's previous and next
        /// item.
        /// </summary>
        private readonly ZW edgePaths;
        /// <summary>
        /// Maps an ItemPair of root items to a signed weight; a negative weight makes First sort
        /// before Second, and Compare negates the value when only the reversed key exists.
        /// </summary>
        private readonly IVC fixedOrders;
        /// <summary>
        /// Supplies graph K, whose SS sizes the EdgeOrderGraph and whose ES sizes the two rank
        /// arrays.
        /// </summary>
        private readonly AW context;
        /// <summary>
        /// Rank per edge index for items whose side test in Compare is true; secondRanks serves
        /// every other item.
        /// </summary>
        private int[] firstRanks;
        private int[] secondRanks;

        #region Internal classes

        /// <summary>
        /// Sorts items by the rank stored for them in the map, larger ranks first, because Compare
        /// subtracts the first rank from the second.
        /// </summary>
        private sealed class RankComparer : IComparer
        {
            private readonly IVC ranks;

            public RankComparer(IVC ranks)
            {
                this.ranks = ranks;
            }

            public int Compare(object o1, object o2)
            {
                var first = (YW) o1;
                var second = (YW) o2;
                var firstRank = MAC.P((IConvertible) (int?) this.ranks.M(first));
                var secondRank = MAC.P((IConvertible) (int?) this.ranks.M(second));
                return secondRank - firstRank;
            }
        }

        /// <summary>
        /// Sorts HiddenEdges by the weight of their Edge in the given map, heaviest first, so the
        /// two-argument S offers the heaviest removed edges back first.
        /// </summary>
        internal sealed class KKC : IComparer
        {
            private OBE weights;

            internal KKC(OBE weights)
            {
                this.weights = weights;
            }

            public int Compare(object o1, object o2)
            {
                var first = (HiddenEdges) o1;
                var second = (HiddenEdges) o2;
                var firstWeight = weights.J(first.Edge);
                var secondWeight = weights.J(second.Edge);
                return secondWeight - firstWeight;
            }
        }

        /// <summary>
        /// Couples an edge with its mirror so both are hidden and restored together. partner may be
        /// null, and the PS checks skip hiding a partner that is already absent or restoring one
        /// already present, which also covers a mirror that is the edge itself.
        /// </summary>
        private class HiddenEdges
        {
            internal readonly ABE Edge;

            private readonly ABE partner;

            private readonly zaldaNia.jalsaTro.Algorithms.Graph graph;

            internal HiddenEdges(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge, ABE partner)
            {
                Edge = edge;
                this.partner = partner;
                this.graph = graph;
            }

            internal virtual void Restore()
            {
                graph.JE(Edge);
                if (partner != null)
                    if (!graph.PS(partner))
                        graph.JE(partner);
            }

            internal virtual void Hide()
            {
                graph.ME(Edge);
                if (partner != null)
                    if (graph.PS(partner))
                        graph.ME(partner);
            }
        }

        /// <summary>
        /// Constraint graph for the whole order: node i below half is the low copy of source edge i
        /// and node i + half its high copy. Weights are summed per node pair, so repeated
        /// constraints between the same edges add up or cancel before Solve turns them into
        /// positive, directed edges.
        /// </summary>
        private class EdgeOrderGraph
        {
            private readonly int nodeCount;

            internal readonly zaldaNia.jalsaTro.Algorithms.Graph graph;

            internal readonly IES nodes;

            internal readonly XBE weights;
            private readonly QKC owner;

            internal EdgeOrderGraph(QKC owner, zaldaNia.jalsaTro.Algorithms.Graph sourceGraph)
            {
                this.owner = owner;
                // Two nodes per source-graph edge, created in index order so that Add's computed
                // numbers select them from nodes.
                this.nodeCount = 2*sourceGraph.SS;
                this.graph = new zaldaNia.jalsaTro.Algorithms.Graph();
                this.nodes = new IES(this.nodeCount);
                for (var i = 0; i < this.nodeCount; ++i)
                    this.nodes.M((object) this.graph.IE());
                this.weights = this.graph.BC();
            }

            internal virtual int NodeCount()
            {
                return this.nodeCount;
            }

            /// <summary>
            /// Adds weight to the pair of same-side nodes and -weight to the mirrored pair. Example
            /// with 10 nodes (half 5): first on edge 2 with side S, second on edge 3 with side T,
            /// weight 5. The calls are AddWeight(2, 8, 5) and AddWeight(7, 3, -5); after the swap
            /// in AddWeight and Normalize this yields edges 2→8 and 3→7, each with weight 5.
            /// </summary>
            internal virtual void Add(YW first, YW second, int weight)
            {
                // Sides S and P map to the low node of the item's edge, every other side to the
                // high node.
                var firstLow = AQE.S == first.CE || AQE.P == first.CE;
                var secondLow = AQE.S == second.CE || AQE.P == second.CE;
                var num3 = first.NE.U + (firstLow ? 0 : this.nodeCount/2);
                var num4 = second.NE.U + (secondLow ? 0 : this.nodeCount/2);
                this.AddWeight(num3, num4, weight);
                var num5 = first.NE.U + (firstLow ? this.nodeCount/2 : 0);
                var num6 = second.NE.U + (secondLow ? this.nodeCount/2 : 0);
                this.AddWeight(num5, num6, -weight);
            }

            /// <summary>
            /// Keeps one edge per node pair, always from the higher index to the lower, negating
            /// the weight when it swaps, so a constraint and its opposite land on the same edge and
            /// can cancel. An existing edge is found by scanning the source node's edges for the
            /// target; otherwise a new edge starts from 0.
            /// </summary>
            internal virtual void AddWeight(int source, int target, int weight)
            {
                if (source < target)
                {
                    var num = target;
                    target = source;
                    source = num;
                    weight = -weight;
                }
                var sourceNode = (KSE) this.nodes.NS(source);
                var targetNode = (KSE) this.nodes.NS(target);
                ABE edge = null;
                var oldWeight = 0;
                if (sourceNode.VE > 0)
                    for (var ye = sourceNode.JE(); ye.O; ye.G())
                    {
                        var candidate = ye.PE;
                        if (candidate.G.Equals((object) targetNode))
                        {
                            edge = candidate;
                            oldWeight = this.weights.J(edge);
                            break;
                        }
                    }
                if (edge == null)
                    edge = this.graph.ZE(sourceNode, targetNode);
                this.weights.G(edge, oldWeight + weight);
            }

            /// <summary>
            /// Normalize runs first so S sees no zero weights, only positive ones, with each edge
            /// pointing the way its weight's sign said.
            /// </summary>
            internal virtual int[] Solve()
            {
                Normalize();
                return this.owner.S(this.graph, this.nodes, this.weights);
            }

            private void Normalize()
            {
                for (var ye = this.graph.ZS(); ye.O; ye.G())
                {
                    var edge = ye.PE;
                    var weight = this.weights.J(edge);
                    // Zero means the constraints cancelled and the edge is removed; a negative
                    // weight is made positive by reversing the edge, so direction alone carries
                    // the order.
                    if (weight == 0)
                        this.graph.ME(edge);
                    else if (weight < 0)
                    {
                        this.graph.UE(edge);
                        this.weights.G(edge, -weight);
                    }
                }
            }

            /// <summary>
            /// Debug dump with one line per node and a blank line between the low and high halves;
            /// each edge shows its sign, its absolute weight padded to two digits and its target
            /// node.
            /// </summary>
            public override string ToString()
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.Append("Edge Order Graph:\n");
                for (var index = 0; index < this.nodeCount; ++index)
                {
                    var node = (KSE) this.nodes.NS(index);
                    if (index == this.nodeCount/2)
                        stringBuilder.Append("\n");
                    stringBuilder.Append(node.ToString());
                    var ye = node.JE();
                    while (ye.O)
                    {
                        var edge = ye.PE;
                        var weight = this.weights.J(edge);
                        if (weight < 0)
                            stringBuilder.Append("-");
                        else
                            stringBuilder.Append("+");
                        if (System.Math.Abs(weight) < 10)
                            stringBuilder.Append(0);
                        stringBuilder.Append(System.Math.Abs(weight));
                        stringBuilder.Append(" (");
                        stringBuilder.Append(edge.G.ToString());
                        stringBuilder.Append(")  ");
                        ye.G();
                    }
                    stringBuilder.Append("\n");
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Signed turn values of an item relative to its neighbours on its edge path; which
        /// neighbour Forward and Backward look at depends on the item's side.
        /// </summary>
        private class TurnDirections
        {
            private const int Positive = 1;
            private const int Negative = -1;
            private int backward;
            private int forward;

            internal TurnDirections(int backward, int forward)
            {
                this.backward = backward;
                this.forward = forward;
            }

            /// <summary>
            /// Example: current on side P gives sideSign 1, so forward uses next; if next has side
            /// S, GetTurn gives -1 and forward = 1 * -1 = -1. Backward then uses sign -1 and
            /// previous, and a null previous gives 0.
            /// </summary>
            internal TurnDirections(YW previous, YW current, YW next)
            {
                var sideSign = this.GetSideSign(current);
                var direction = 1;
                var sign = this.Multiply(sideSign, direction);
                var turn = this.GetTurn(this.Select(sign, previous, next));
                forward = sign*turn;
                direction = -1;
                sign = this.Multiply(sideSign, direction);
                turn = this.GetTurn(this.Select(sign, previous, next));
                backward = sign*turn;
            }

            private int GetSideSign(YW item)
            {
                var side = item.CE;
                if (AQE.P == side || AQE.S == side)
                    return 1;
                return -1;
            }

            private YW Select(int sign, YW previous, YW next)
            {
                if (sign > 0)
                    return next;
                return previous;
            }

            private int Multiply(int first, int second)
            {
                return first*second;
            }

            /// <summary>
            /// A missing neighbour adds no turn; sides S and T give -1 and all others +1, a pairing
            /// that differs from GetSideSign.
            /// </summary>
            private int GetTurn(YW item)
            {
                if (item == null)
                    return 0;
                var side = item.CE;
                if (AQE.S == side || AQE.T == side)
                    return -1;
                return 1;
            }

            public virtual int Backward()
            {
                return backward;
            }

            public virtual int Forward()
            {
                return forward;
            }
        }

        /// <summary>
        /// Key for fixedOrders; equality and hash use both items in order, so (a, b) and (b, a) are
        /// different keys, which is why Compare looks up both.
        /// </summary>
        private sealed class ItemPair
        {
            internal readonly YW First;

            internal readonly YW Second;
            private readonly QKC owner;

            public ItemPair(QKC owner, YW first, YW second)
            {
                this.owner = owner;
                this.First = first;
                this.Second = second;
            }

            public override bool Equals(object o)
            {
                if (this == o)
                    return true;
                if (o == null || GetType() != o.GetType())
                    return false;
                var pair = (ItemPair) o;
                if (!this.First.Equals(pair.First))
                    return false;
                return this.Second.Equals(pair.Second);
            }

            public override int GetHashCode()
            {
                var hash = First.GetHashCode();
                hash = 31*hash + Second.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Shared state for all items of one edge in a group, built by CreateEdgeStates. T is 0
        /// while only one item has been seen; each later item sets T to 1 if its side CE equals
        /// R's, or 2 if it differs, so T reflects only the latest comparison. R keeps the item with
        /// the smallest PE.
        /// </summary>
        public sealed class ZKC
        {
            internal const sbyte cap = 0;
            internal const sbyte P = 1;
            internal const sbyte L = 2;
            internal sbyte T;
            internal YW R;

            public ZKC(YW item)
            {
                T = 0;
                R = item;
            }

            public void S(YW item)
            {
                if (R.CE != item.CE)
                    T = 2;
                else
                    T = 1;
                // Ties keep the earlier item, since only a strictly smaller PE replaces R.
                if (item.PE >= R.PE)
                    return;
                R = item;
            }
        }

        #endregion
                #region Constructors
        
        /// <summary>
        /// The fields must be assigned before BuildOrder, which reads context, groups and edgePaths
        /// and writes fixedOrders and the rank arrays.
        /// </summary>
        public QKC(MBE S, ZW P, AW L)
        {
            this.groups = S;
            this.edgePaths = P;
            this.context = L;
            this.fixedOrders = new VAC();
            this.BuildOrder();
        }

        #endregion
        #region Implementation of IComparer

        /// <summary>
        /// Items sharing a TE are looked up through TE.V, so a recorded order covers the whole
        /// block. A stored weight is returned as is for (a, b) and negated for (b, a); a sorter
        /// uses only its sign. Otherwise the result is the difference of the two items' ranks, each
        /// taken from the array chosen by side and SE at the item's edge index.
        /// </summary>
        public virtual int Compare(object o1, object o2)
        {
            var first = (YW) o1;
            var second = (YW) o2;
            var parent1 = first.TE;
            var nodeA = parent1 != null ? parent1.V : first;
            var parent2 = second.TE;
            var nodeB = parent2 != null ? parent2.V : second;
            var pair = new ItemPair(this, nodeA, nodeB);
            if (this.fixedOrders.Q(pair))
                return MAC.P((IConvertible) (int?) this.fixedOrders.M(pair));
            var reversePair = new ItemPair(this, nodeB, nodeA);
            if (this.fixedOrders.Q(reversePair))
                return -MAC.P((IConvertible) (int?) this.fixedOrders.M(reversePair));
            // With SE false, side P picks firstRanks; with SE true, side S does; any other side
            // uses secondRanks.
            var flag1 = first.SE ? AQE.S == first.CE : AQE.P == first.CE;
            var flag2 = second.SE ? AQE.S == second.CE : AQE.P == second.CE;
            var num3 = flag1 ? this.firstRanks[first.NE.U] : this.secondRanks[first.NE.U];
            var num4 = flag2 ? this.firstRanks[second.NE.U] : this.secondRanks[second.NE.U];
            return num3 - num4;
        }

        #endregion
                #region Internal methods

        /// <summary>
        /// Groups whose G() is true add no constraints; every other group feeds the shared graph
        /// and may reorder its own list. The graph is solved once, after all groups.
        /// </summary>
        private void BuildOrder()
        {
            var orderGraph = new EdgeOrderGraph(this, this.context.K);
            for (var cell = this.groups.LE; cell != null; cell = cell.T())
            {
                var group = (VO) cell.K;
                if (!group.G())
                    this.AddGroupConstraints(group, orderGraph);
            }
            this.ApplySolution(orderGraph);
        }

        /// <summary>
        /// Scores each unordered pair i &lt; j; a negative weight means first should come before
        /// second. Disjoint intervals H give a strong ±5; overlapping ones are scored from turn
        /// directions, then interval centres, then O.
        /// </summary>
        private void AddGroupConstraints(VO group, EdgeOrderGraph orderGraph)
        {
            var items = group.D();
            var turns = new TurnDirections[items.get_Count()];
            // edgeStates[i] is the state shared by every item on the same edge as items[i].
            var edgeStates = this.CreateEdgeStates(group);
            for (var index = 0; index < items.get_Count(); ++index)
                turns[index] = this.CreateTurnDirections((YW) items.NS(index));
            // Collects pairs decided by FixOrder, each oriented with its earlier item first, for
            // ApplyFixedOrders.
            var fixedPairs = new IES();
            for (var index1 = 0; index1 < items.get_Count(); ++index1)
            {
                var first = (YW) items.NS(index1);
                var firstTurns = turns[index1];
                var firstEdge = first.NE;
                var firstInterval = first.H;
                var firstState = edgeStates[index1];
                for (var index2 = index1 + 1; index2 < items.get_Count(); ++index2)
                {
                    var weight = 0;
                    var second = (YW) items.NS(index2);
                    // Items under the same non-null TE move as one block and are not scored
                    // against each other.
                    if (first.TE != null && first.TE == second.TE)
                        continue;
                    var secondTurns = turns[index2];
                    var secondEdge = second.NE;
                    var secondInterval = second.H;
                    var secondState = edgeStates[index2];
                    var strong = false;
                    // Disjoint or touching intervals. Example: first H = [0, 2], second H = [2,
                    // 4]: first.T <= second.L holds and 0 < 4, so weight is -5 and strong. Two
                    // single points at the same place pass neither inner test and keep weight 0.
                    if (firstInterval.T <= secondInterval.L || firstInterval.L >= secondInterval.T)
                    {
                        if (firstInterval.L < secondInterval.T)
                        {
                            weight = -5;
                            strong = true;
                        }
                        else if (secondInterval.L < firstInterval.T)
                        {
                            weight = 5;
                            strong = true;
                        }
                        else
                        {
                            weight = 0;
                        }
                    }
                    else
                    {
                        // Overlapping intervals: the parts of each item's J outside its M are
                        // tested against the other item. first's turns add and second's subtract;
                        // a part lying within the other item's M counts as certain, any other near
                        // part as possible.
                        var firstLeading = this.GetLeadingInterval(first);
                        var firstTrailing = this.GetTrailingInterval(first);
                        var secondLeading = this.GetLeadingInterval(second);
                        var secondTrailing = this.GetTrailingInterval(second);
                        var certain = 0;
                        var possible = 0;
                        if (this.IsNear(firstLeading, second))
                        {
                            if (this.IsWithin(firstLeading, second))
                                certain += firstTurns.Backward();
                            else
                                possible += firstTurns.Backward();
                        }
                        if (this.IsNear(firstTrailing, second))
                        {
                            if (this.IsWithin(firstTrailing, second))
                                certain += firstTurns.Forward();
                            else
                                possible += firstTurns.Forward();
                        }
                        if (this.IsNear(secondLeading, first))
                        {
                            if (this.IsWithin(secondLeading, first))
                                certain -= secondTurns.Backward();
                            else
                                possible -= secondTurns.Backward();
                        }
                        if (this.IsNear(secondTrailing, first))
                        {
                            if (this.IsWithin(secondTrailing, first))
                                certain -= secondTurns.Forward();
                            else
                                possible -= secondTurns.Forward();
                        }
                        // Certain evidence wins and makes the pair strong; possible evidence is
                        // used only when the certain sum is zero.
                        if (certain != 0)
                        {
                            weight += certain;
                            strong = true;
                        }
                        else if (possible != 0)
                        {
                            weight += possible;
                        }
                        else
                        {
                            // No turn evidence: order by the centres R of the intervals, and if
                            // they match, by the difference of the O values taken as sbytes.
                            var centerOrder = this.CompareCenters(firstInterval, secondInterval);
                            if (centerOrder == 0)
                                weight += (sbyte) first.O - (sbyte) second.O;
                            else
                                weight += centerOrder;
                        }
                    }
                    if (weight == 0)
                        continue;
                    // The two edge states decide where the result goes. Here both edges hold a
                    // single item, so a strong result is recorded and every result also goes to
                    // the graph.
                    if (firstState.T == 0 && secondState.T == 0)
                    {
                        if (strong)
                            this.FixOrder(first, second, weight, fixedPairs);
                        orderGraph.Add(first, second, weight);
                    }
                    else if (firstState.Equals(secondState))
                    {
                        // The same state object means both items lie on one edge. Unless T is 1, a
                        // weak result is inverted before being recorded, and such pairs never
                        // enter the graph.
                        if (firstState.T != 1 && !strong)
                            weight = -weight;
                        this.FixOrder(first, second, weight, fixedPairs);
                    }
                    else if (firstState.T == 2 && secondState.T == 2)
                    {
                        // Both items' edges have items on differing sides: recorded when their R
                        // items differ in side, otherwise left to the graph.
                        if (firstState.R.CE != secondState.R.CE)
                            this.FixOrder(first, second, weight, fixedPairs);
                        else
                            orderGraph.Add(first, second, weight);
                    }
                    else if (firstState.T == 2 || secondState.T == 2)
                    {
                        // Exactly one edge has T 2, so the pair is always recorded. If the other
                        // edge has T 1, the items following each edge's R on its path also get a
                        // graph constraint of size |weight|, listed with the T-2 edge's item first
                        // and made negative when that edge's R is on side P or L.
                        this.FixOrder(first, second, weight, fixedPairs);
                        if (firstState.T == 1 || secondState.T == 1)
                        {
                            var firstPath = this.edgePaths.F(firstEdge);
                            var firstNext = firstPath.CE(firstState.R);
                            var secondPath = this.edgePaths.F(secondEdge);
                            var secondNext = secondPath.CE(secondState.R);
                            if (firstState.T == 2)
                            {
                                var side = firstState.R.CE;
                                var sideWeight = AQE.P == side || AQE.L == side
                                    ? -System.Math.Abs(weight)
                                    : System.Math.Abs(weight);
                                orderGraph.Add(firstNext, secondNext, sideWeight);
                            }
                            else
                            {
                                var side = secondState.R.CE;
                                var sideWeight = AQE.P == side || AQE.L == side
                                    ? -System.Math.Abs(weight)
                                    : System.Math.Abs(weight);
                                orderGraph.Add(secondNext, firstNext, sideWeight);
                            }
                        }
                    }
                    else
                    {
                        // Remaining mixes of T 0 and T 1 on different edges: strong results are
                        // recorded, and every result goes to the graph.
                        if (strong)
                            this.FixOrder(first, second, weight, fixedPairs);
                        orderGraph.Add(first, second, weight);
                    }
                }
            }
            // Only groups with recorded pairs get their item list reordered.
            if (fixedPairs.get_Count() > 0)
                this.ApplyFixedOrders(items, fixedPairs);
        }

        /// <summary>
        /// True when interval lies inside item.M widened by 1 plus 1e-6 on each side; an item
        /// without M never counts. Example: M = [3, 5] accepts [2.5, 5.5] but not [1.9, 5].
        /// </summary>
        private bool IsWithin(XG interval, YW item)
        {
            if (item.M == null)
                return false;
            var num1 = item.M.L - 1.0 - 1e-06;
            var num2 = item.M.T + 1.0 + 1e-06;
            return num1 < interval.L && interval.T < num2;
        }

        /// <summary>
        /// Near means interval.I applied to the item's J gives at most 1.0.
        /// </summary>
        private bool IsNear(XG interval, YW item)
        {
            return interval.I(item.J) <= 1.0;
        }

        /// <summary>
        /// Records the decision for the roots (TE.V where present) so Compare finds it for any
        /// member of a block; a pair inside one block is ignored. The fixedPairs copy is oriented
        /// earlier-first: weight -5 on (a, b) adds (a, b), weight +5 adds (b, a).
        /// </summary>
        private void FixOrder(YW first, YW second, int weight, IES fixedPairs)
        {
            var firstRoot = first.TE != null ? first.TE.V : first;
            var secondRoot = second.TE != null ? second.TE.V : second;
            if (firstRoot == secondRoot)
                return;
            this.fixedOrders.D(new ItemPair(this, firstRoot, secondRoot), (object) weight);
            if (weight < 0)
                fixedPairs.M(new ItemPair(this, firstRoot, secondRoot));
            else
                fixedPairs.M(new ItemPair(this, secondRoot, firstRoot));
        }

        /// <summary>
        /// Rebuilds the group's item list: one node per distinct root, a weight-1 edge from each
        /// earlier item to its later one, ranked by S and sorted by rank. An item with a TE expands
        /// into its sibling list TE.F. Items untouched by any pair are then inserted back at their
        /// original indices.
        /// </summary>
        private void ApplyFixedOrders(IES items, IES pairs)
        {
            var orderGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            var weights = orderGraph.BC();
            var nodes = new IES();
            var orderedItems = new IES();
            QVC seen = new IAC(items.get_Count());
            var itemOfNode = orderGraph.XS();
            var nodeOfItem = (IVC) new VAC();
            for (var index = 0; index < pairs.get_Count(); ++index)
            {
                var pair = (ItemPair) pairs.NS(index);
                var first = pair.First;
                // A node is made only when seen.M returns true, so each item gets a single node;
                // nodeOfItem and itemOfNode map both ways.
                if (seen.M(first))
                {
                    var node = orderGraph.IE();
                    nodes.M(node);
                    nodeOfItem.D(first, node);
                    itemOfNode.H(node, first);
                    orderedItems.M(first);
                }
                var second = pair.Second;
                if (seen.M(second))
                {
                    var node = orderGraph.IE();
                    nodes.M(node);
                    nodeOfItem.D(second, node);
                    itemOfNode.H(node, second);
                    orderedItems.M(second);
                }
                var source = (KSE) nodeOfItem.M(first);
                var target = (KSE) nodeOfItem.M(second);
                var edge = orderGraph.ZE(source, target);
                weights.G(edge, 1);
            }
            // RankComparer puts higher ranks first, and since S negates its ranks, nodes that S
            // dequeued earlier come first.
            var ranks = this.S(orderGraph, nodes, weights);
            var rankOfItem = (IVC) new VAC();
            for (var index = 0; index < nodes.get_Count(); ++index)
            {
                var node = (KSE) nodes.NS(index);
                rankOfItem.D(itemOfNode.Q(node), (object) ranks[index]);
            }
            PAC.S((DBE) orderedItems, (IComparer) new RankComparer(rankOfItem));
            var result = new IES(orderedItems.get_Count());
            for (var index = 0; index < orderedItems.get_Count(); ++index)
            {
                var item = (YW) orderedItems.NS(index);
                if (item.TE == null)
                {
                    result.M(item);
                }
                else
                {
                    // Marking all siblings as seen keeps the final loop from inserting them again.
                    var siblings = item.TE.F;
                    seen.D(siblings);
                    result.D(siblings);
                }
            }
            // An item in no pair returns to its old index, e.g. index 3 goes back to position 3 of
            // result, shifting later entries.
            for (var index = 0; index < items.get_Count(); ++index)
            {
                var item = (YW) items.NS(index);
                if (seen.M(item))
                    result.M(index, (object) item);
            }
            // items is cleared and refilled in place rather than replaced.
            items.Clear();
            items.D(result);
        }

        /// <summary>
        /// One ZKC per distinct edge NE, shared by all items on that edge, with states[i] lined up
        /// with the i-th item. The first item creates the state and later ones update it, so every
        /// item sees the state left by the last update.
        /// </summary>
        private ZKC[] CreateEdgeStates(VO group)
        {
            DBE items = group.D();
            var states = new ZKC[items.Count];
            var stateOfEdge = (IVC) new VAC();
            var index = 0;
            var cursor = items.HE();
            while (cursor.I)
            {
                var item = (YW) cursor.Z();
                var edge = item.NE;
                ZKC state;
                if (!stateOfEdge.Q(edge))
                {
                    state = new ZKC(item);
                    stateOfEdge.D(edge, state);
                }
                else
                {
                    state = (ZKC) stateOfEdge.M(edge);
                    state.S(item);
                }
                states[index++] = state;
            }
            return states;
        }

        /// <summary>
        /// Neighbours come from the path of the item's edge; a null neighbour contributes 0 in
        /// TurnDirections.
        /// </summary>
        private TurnDirections CreateTurnDirections(YW item)
        {
            var path = this.edgePaths.F(item.NE);
            var previous = path.SE(item);
            var next = path.CE(item);
            return new TurnDirections(previous, item, next);
        }

        /// <summary>
        /// With M present, the leading piece is the part of J beyond M on the side set by SE: (M.T,
        /// J.T) when SE is true, (J.L, M.L) otherwise. GetTrailingInterval returns the other piece,
        /// and without M both return all of J.
        /// </summary>
        private XG GetLeadingInterval(YW item)
        {
            if (item.M != null)
            {
                if (item.SE)
                    return new XG(item.M.T, item.J.T);
                return new XG(item.J.L, item.M.L);
            }
            return item.J;
        }

        private XG GetTrailingInterval(YW item)
        {
            if (item.M != null)
            {
                if (item.SE)
                    return new XG(item.J.L, item.M.L);
                return new XG(item.M.T, item.J.T);
            }

            return item.J;
        }

        /// <summary>
        /// Reduces the centre difference to -1, 0 or 1 with Sign before MAC.S turns it into the int
        /// result.
        /// </summary>
        private int CompareCenters(XG first, XG second)
        {
            return MAC.S(Sign(first.R - second.R));
        }

        /// <summary>
        /// Zero is returned unchanged, keeping its sign bit, and NaN passes through.
        /// </summary>
        private static double Sign(double value)
        {
            if (double.IsNaN(value))
                return double.NaN;
            if (value > 0.0)
                return 1.0;
            if (value < 0.0)
                return -1.0;
            return value;
        }

        /// <summary>
        /// ranks holds one entry per order-graph node; the first ES entries go to firstRanks and
        /// the next ES to secondRanks, both read by edge index in Compare.
        /// </summary>
        private void ApplySolution(EdgeOrderGraph orderGraph)
        {
            var ranks = orderGraph.Solve();
            this.firstRanks = new int[this.context.K.ES];
            this.secondRanks = new int[this.context.K.ES];
            Array.Copy(ranks, 0, this.firstRanks, 0, this.firstRanks.Length);
            Array.Copy(ranks, this.firstRanks.Length, this.secondRanks, 0, this.secondRanks.Length);
        }

        /// <summary>
        /// Topological ranking after the two-argument S has removed cycles. Nodes enter a priority
        /// queue once they have no pending incoming edges. A node whose mirror (index ± half) has
        /// no value yet gets a fresh priority 1, 2, …; otherwise it gets the mirror's value
        /// negated. Dequeued nodes receive sequence numbers, and all values are negated at the end.
        /// ranks is indexed both by list position and by node.U, so the two must agree.
        /// </summary>
        internal int[] S(zaldaNia.jalsaTro.Algorithms.Graph graph, IES nodes, XBE weights)
        {
            this.S(graph, (OBE) weights);
            KMC queue = new ZMC(graph);
            var nextPriority = 1;
            var inDegrees = new int[graph.XE];
            var ranks = new int[graph.XE];
            var half = graph.XE / 2;
            for (var index = 0; index < nodes.get_Count(); ++index)
            {
                var node = (KSE) nodes.NS(index);
                if (node.FE != 0)
                {
                    inDegrees[index] = node.FE;
                    continue;
                }
                // Example with 4 nodes (half 2): if nodes 0 and 2 are both sources, node 0 gets
                // priority 1, then node 2 finds ranks[0] = 1 and is queued with -1.
                var mirror = index < half ? index + half : index - half;
                if (ranks[mirror] == 0)
                {
                    ranks[index] = nextPriority;
                    queue.Q(node, nextPriority++);
                }
                else
                {
                    ranks[index] = -ranks[mirror];
                    queue.Q(node, ranks[index]);
                }
            }
            var rank = 1;
            while (!queue.I)
            {
                var node = queue.D();
                // The temporary priority in ranks is replaced by the dequeue order, starting at 1.
                ranks[node.U] = rank++;
                for (var edge = node.AE; edge != null; edge = edge.SE)
                {
                    var target = edge.G;
                    var degree = inDegrees[target.U];
                    --inDegrees[target.U];
                    // degree is the count before the decrement, so 1 means this was the target's
                    // last incoming edge.
                    if (degree != 1)
                        continue;
                    var mirror = (KSE) (target.U < half ? nodes.NS(target.U + half) : nodes.NS(target.U - half));
                    if (ranks[mirror.U] == 0)
                    {
                        ranks[target.U] = nextPriority;
                        queue.Q(target, nextPriority++);
                    }
                    else
                    {
                        // The mirror's value may already be its dequeue number rather than its
                        // priority; either way its negation is used.
                        queue.Q(target, -ranks[mirror.U]);
                    }
                }
            }
            // Negating makes earlier-dequeued nodes larger: order 1, 2, 3 becomes -1, -2, -3.
            for (var index = 0; index < ranks.Length; ++index)
                ranks[index] = -ranks[index];
            return ranks;
        }

        /// <summary>
        /// Removes cycles in place. Each found cycle has its smallest weight subtracted from every
        /// edge on it and from each edge's mirror (endpoints shifted by half); edges that reach
        /// zero are hidden with their mirrors. The working weights are a copy, so weights keeps the
        /// original values for the second phase, which tries to restore hidden edges.
        /// </summary>
        internal virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE weights)
        {
            // Returns at once when CEE.S holds for the graph.
            if (CEE.S(graph))
                return;
            XBE edgeWeights = TJC.R();
            for (var cursor = graph.ZS(); cursor.O; cursor.G())
            {
                var edge = cursor.PE;
                edgeWeights.G(edge, weights.J(edge));
            }
            var nodes = graph.VS();
            var half = graph.XE / 2;
            var hiddenEdges = new IES();
            UBE cycle;
            while (!(cycle = VBE.L(graph, true)).G)
            {
                if (cycle.Count == 1)
                    throw new InvalidOperationException("Selfloop in Order Graph!");
                // Example: a cycle with weights 5, 3, 7 becomes 2, 0, 4; the edge at 0 and its
                // mirror are hidden, so this cycle is gone for the next search.
                var minWeight = int.MaxValue;
                for (var cursor = cycle.DS(); cursor.O; cursor.G())
                {
                    var weight = edgeWeights.J(cursor.PE);
                    if (weight < minWeight)
                        minWeight = weight;
                }
                for (var cursor = cycle.DS(); cursor.O; cursor.G())
                {
                    var edge = cursor.PE;
                    var source = edge.O.U;
                    var target = edge.G.U;
                    var mirrorSource = source >= half ? source - half : source + half;
                    var mirrorTarget = target >= half ? target - half : target + half;
                    // The mirror edge gets the same new weight as the edge, keeping both halves
                    // symmetric.
                    var mirrorEdge = nodes[mirrorSource].GE(nodes[mirrorTarget]);
                    var newWeight = edgeWeights.J(edge) - minWeight;
                    edgeWeights.G(edge, newWeight);
                    edgeWeights.G(mirrorEdge, newWeight);
                    if (newWeight == 0)
                    {
                        var hidden = new HiddenEdges(graph, edge, mirrorEdge);
                        hidden.Hide();
                        hiddenEdges.M(hidden);
                    }
                }
            }
            // Heavier edges, by original weight, get the first chance to return.
            PAC.S((DBE) hiddenEdges, (IComparer) new KKC(weights));
            for (var index = 0; index < hiddenEdges.get_Count(); ++index)
            {
                var hidden = (HiddenEdges) hiddenEdges.NS(index);
                hidden.Restore();
                // An edge whose return leaves CEE.S false is hidden again together with its
                // mirror.
                if (!CEE.S(graph))
                    hidden.Hide();
            }
        }

        #endregion
    }
}
