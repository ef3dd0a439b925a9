/*
 * Computes horizontal layer lines and snap lines for placing groups of nodes among nodes already
 * fixed in a layered arrangement. AssignLayers sweeps the fixed nodes by their lower vertical
 * bound and merges overlapping vertical extents into bands. It keeps each band's midpoint in
 * _layerCoordinates and each node's band index in _layerIndexMap. CreateLayerLines reads both to
 * find the layers between a group's fixed predecessors and successors, and calls AddLayer when no
 * layer is free. AssignNodeGroupsToLayers drives this per group in array order, handing each
 * processed group to fixedNodes.k before the next group is handled.
 */
using System;
using System.Collections;

namespace K { 
  

internal sealed partial class InteractiveOrganicLayouter
{

    /// <summary>
    /// These three fields, _maximumSize and _forceReduction make up the extent formula shared by
    /// GetMinY, GetMaxY, GetMinX and GetMaxX.
    /// </summary>
    private double _minimumSize;
    private double _spacing;
    /// <summary>
    /// Every AssignLayers call rebuilds both fields, and AddLayer later shifts indices and extends
    /// coordinates, so they describe only the fixedNodes of the latest CreateLayerLines call.
    /// </summary>
    private AH _layerIndexMap;
    private Av _layerCoordinates;

    private double _preferredEdgeLength = 30.0;

    internal QuadTreeBuilder QuadTreeBuilder = new QuadTreeBuilder();

    private double _forceReduction = 1.0;

    private double _maximumSize = Double.MaxValue;

    /// <summary>
    /// AddLayer uses this gap only when fewer than two layer coordinates exist to measure one from.
    /// </summary>
    private static double _defaultLayerDistance = 30.0;


    public InteractiveOrganicLayouter(){
        _preferredEdgeLength = 30.0;
        QuadTreeBuilder = new QuadTreeBuilder();
    }
    
   public void SetPreferredEdgeLength(double value){
        _preferredEdgeLength = value;
    }

  public double getPreferredEdgeLength(){
        return _preferredEdgeLength;
    }


    /// <summary>
    /// Groups are handled strictly in order: each group's lines are computed against fixedNodes,
    /// and then the group joins fixedNodes, so a later group treats an earlier one as fixed. The
    /// returned map pairs each group with its lines.
    /// </summary>
    public At AssignNodeGroupsToLayers(Ao graph, AA[] nodeGroups, AA placedNodes) {
        AA fixedNodes = new AA(placedNodes);
        At lineMap = new Ug();
        for (int i = 0; i < nodeGroups.Length; i++) {
            AA group = nodeGroups[i];
            NL lines = CreateLayerLines(graph, group, fixedNodes);
            lineMap.J(group, lines);
            NC lastLine = (NC)lines.T;
            // The offset is the y of the line read from lines.T minus graph.P of the group's w()
            // node, e.g. line y 120 and node value 90 give 30, passed to HQ.i as the second
            // displacement with 0.0 as the first.
            double offset = lastLine.a.r - graph.P(group.w());
            HQ.i(graph, group.U(), 0.0, offset);
            fixedNodes.k((AC)group);
        }
        return lineMap;
    }


    /// <summary>
    /// Without alignment lines the result is one horizontal line with cost 0 at the constraint
    /// anchor's y.
    /// </summary>
    public NLg CalculateSnapLines(Ao graph, AA nodes, AA referenceNodes, AH nodeMap, At lineMap, NH location,
        bool useAlignmentLines, LeafNode area, AH firstMap, AH secondMap) {
        Ak bounds = graph.sN();
        double minX = bounds.o;
        double maxX = bounds.D;
        AI layerLines = (AI)lineMap.sR(nodes);
        AnchoredRect constraint = H(graph, nodes, nodeMap, layerLines, location, area, firstMap, secondMap);
        NLg lines;
        if (useAlignmentLines) {
            lines = QuadTreeBuilder.CalculateAlignmentLines(graph, referenceNodes, nodes, constraint, location, true);
        }
        else {
            lines = new zJ(NQt.ODv.q);
            // The line spans the graph bounds plus one bounds width on each side, e.g. minX 0 and
            // maxX 100 give x from -100 to 200.
            NQt.ODv line = new NQt.ODv(new NH(minX - (maxX - minX), constraint.Anchor.r),
                new NH(maxX + (maxX - minX), constraint.Anchor.r), 0);
            lines.Add(line);
        }
        return lines;
    }


    /// <summary>
    /// Fixed predecessors set a lower layer limit and fixed successors an upper one, and the
    /// returned lines are the candidate layer rows between them. Each line runs from one width left
    /// of the graph bounds to two widths past their start.
    /// </summary>
    private NL CreateLayerLines(Ao graph, AA nodes, AA fixedNodes) {
        double width = graph.sN().O;
        double left = graph.sN().o - width;
        double right = graph.sN().o + 2.0 * width;
        NL lines = new NL();
        int maxPredecessorLayer = 0;
        // lastLayer is the highest layer index, so without fixed neighbours the limits stay at 0
        // and lastLayer.
        int lastLayer = AssignLayers(graph, fixedNodes);
        int minSuccessorLayer = lastLayer;
        int predecessorCount = 0;
        int successorCount = 0;

        AU nodeCursor = nodes.U();
        while (nodeCursor.U) {
            AW node = nodeCursor.I;

            AU predecessors = node.ji();
            while (predecessors.U) {
                AW predecessor = predecessors.I;
                if (fixedNodes.Contains(predecessor)) {
                    predecessorCount++;
                    int layer = _layerIndexMap.n(predecessor);
                    if (layer > maxPredecessorLayer) {
                        maxPredecessorLayer = layer;
                    }
                }
                predecessors.u();
            }

            AU successors = node.jf();
            while (successors.U) {
                AW successor = successors.I;
                if (fixedNodes.Contains(successor)) {
                    successorCount++;
                    int layer = _layerIndexMap.n(successor);
                    if (layer < minSuccessorLayer) {
                        minSuccessorLayer = layer;
                    }
                }
                successors.u();
            }

            nodeCursor.u();
        }

        // Example: predecessors up to layer 2 and successors from layer 3 leave no layer between
        // them, so the group goes next to whichever side has more fixed neighbours, with ties
        // going below the predecessors.
        if (maxPredecessorLayer >= minSuccessorLayer - 1) {
            // no free layer between predecessors and successors
            if (predecessorCount < successorCount) {
                // A successor in layer 0 leaves no layer above it, so a layer is added in front;
                // AddLayer raises every fixed node's index by one, and minSuccessorLayer follows
                // that shift.
                if (minSuccessorLayer <= 0) {
                    AddLayer(fixedNodes, true, nodes);
                    minSuccessorLayer++;
                }
                double y = GetLayerCoordinate(minSuccessorLayer - 1);
                lines.Add(new NC(new NH(left, y), new NH(right, y)));
            }
            else {
                // A predecessor in the last layer needs a new layer appended so that index
                // maxPredecessorLayer + 1 exists.
                if (maxPredecessorLayer >= lastLayer) {
                    AddLayer(fixedNodes, false, nodes);
                }
                double y = GetLayerCoordinate(maxPredecessorLayer + 1);
                lines.Add(new NC(new NH(left, y), new NH(right, y)));
            }
        }
        else if (predecessorCount == 0 && successorCount == 0) {
            double y = GetLayerCoordinate(0);
            lines.Add(new NC(new NH(left, y), new NH(right, y)));
        }
        else {
            // Example: maxPredecessorLayer 1 and minSuccessorLayer 4 yield lines at layers 2 and
            // 3.
            for (int layer = maxPredecessorLayer + 1; layer < minSuccessorLayer; layer++) {
                double y = GetLayerCoordinate(layer);
                lines.Add(new NC(new NH(left, y), new NH(right, y)));
            }
            // Without predecessors the list's last element is dropped, unless it is the only line.
            if (predecessorCount == 0 && minSuccessorLayer - maxPredecessorLayer > 2) {
                lines.HC();
            }
        }
        return lines;
    }


    private double GetLayerCoordinate(int index) {
        return AM.O((IConvertible)(double?)_layerCoordinates.F(index));
    }


    /// <summary>
    /// When atFront is set, the new coordinate lies one spacing before the first layer; otherwise
    /// it lies one spacing after the last. The spacing is taken from the first two or last two
    /// existing coordinates when there are at least two. Example: coordinates 15 and 45 give a
    /// front value of -15, or a back value of 75 if 45 is last.
    /// </summary>
    private void AddLayer(AA nodes, bool atFront, AA otherNodes) {
        double distance = _defaultLayerDistance;
        if (atFront) {
            AU cursor = nodes.U();
            while (cursor.U) {
                AW node = cursor.I;
                int layer = _layerIndexMap.n(node) + 1;
                _layerIndexMap.n(node, layer);
                cursor.u();
            }
            double first = 0.0;
            if (_layerCoordinates.Count > 0) {
                first = GetLayerCoordinate(0);
            }
            if (_layerCoordinates.Count > 1) {
                distance = GetLayerCoordinate(1) - first;
            }
            _layerCoordinates.k(0, first - distance);
        }
        else {
            double last = 0.0;
            if (_layerCoordinates.Count > 0) {
                last = GetLayerCoordinate(_layerCoordinates.Count - 1);
            }
            if (_layerCoordinates.Count > 1) {
                distance = last - GetLayerCoordinate(_layerCoordinates.Count - 2);
            }
            _layerCoordinates.Add(last + distance);
        }
    }


    /// <summary>
    /// Returns the index of the last band, which is the band count minus one.
    /// </summary>
    private int AssignLayers(Ao graph, AA nodes) {
        int layer = 0;
        _layerIndexMap = UL.v();
        _layerCoordinates = new Av();
        AW[] sortedNodes = nodes.HJ();
        UR.c(sortedNodes, new LowerBoundComparer(this, graph));
        if (sortedNodes == null || sortedNodes.Length <= 0) {
            _layerCoordinates.k(layer, (object)ss.H(0, 'Ͻ', 932));
            return layer;
        }

        // The first band is seeded from graph.G and graph.b of the first node, while later nodes
        // are measured with GetMinY and GetMaxY.
        double top = graph.G(sortedNodes[0]);
        double bottom = graph.b(sortedNodes[0]) + top;
        _layerIndexMap.n(sortedNodes[0], 0);
        for (int i = 1; i < sortedNodes.Length; i++) {
            AW node = sortedNodes[i];
            double minY = GetMinY(graph, node);
            double maxY = GetMaxY(graph, node);
            // Example: a band 0 to 20, a node from 10 to 30 widens it to 30, and a node starting
            // at 40 closes it at midpoint 15 and opens layer 1.
            if (minY > bottom) {
                _layerCoordinates.k(layer, top + (bottom - top) / 2.0);
                layer++;
                top = minY;
                bottom = maxY;
            }
            else if (maxY > bottom) {
                bottom = maxY;
            }
            _layerIndexMap.n(node, layer);
        }
        _layerCoordinates.k(layer, top + (bottom - top) / 2.0);
        return layer;
    }


    /// <summary>
    /// The extent is centred on layout.T + layout.o / 2, e.g. T 10, o 20 and extent 30 give a
    /// minimum of 5 here and a maximum of 35 in GetMaxY.
    /// </summary>
    protected double GetMinY(Ao graph, AW node) {
        Uf layout = graph.NF(node);
        double extent = Nv.Ub.H(_minimumSize, Nv.Ub.H(_maximumSize, _spacing * 2.0 + layout.o * _forceReduction, 659, 'ʲ'), 370, 'Ő');
        return layout.T + 0.5 * (layout.o - extent);
    }

    protected double GetMaxY(Ao graph, AW node) {
        Uf layout = graph.NF(node);
        double extent = Nv.Ub.H(_minimumSize, Nv.Ub.H(_maximumSize, _spacing * 2.0 + layout.o * _forceReduction, 253, 'Ü'), 228, 'Æ');
        return layout.T + 0.5 * (layout.o + extent);
    }

    protected double GetMinX(Ao graph, AW node) {
        Uf layout = graph.NF(node);
        double extent = Nv.Ub.H(_minimumSize, Nv.Ub.H(_maximumSize, _spacing * 2.0 + layout.A * _forceReduction, 382, 'ş'), 744, 'ˊ');
        return layout.O + 0.5 * (layout.A - extent);
    }

    protected double GetMaxX(Ao graph, AW node) {
        Uf layout = graph.NF(node);
        double extent = Nv.Ub.H(_minimumSize, Nv.Ub.H(_maximumSize, _spacing * 2.0 + layout.A * _forceReduction, 855, 'Ͷ'), 645, 'ʧ');
        return layout.O + 0.5 * (layout.A + extent);
    }


    /// <summary>
    /// Orders nodes by GetMinY, which is the order the band sweep in AssignLayers relies on.
    /// </summary>
    private sealed class LowerBoundComparer : IComparer {
        private readonly Ao _graph;
        private readonly InteractiveOrganicLayouter _layouter;

        public LowerBoundComparer(InteractiveOrganicLayouter layouter, Ao graph) {
            _layouter = layouter;
            _graph = graph;
        }

        public int Compare(object x, object y) {
            return NJ.E(_layouter.GetMinY(_graph, (AW)x), _layouter.GetMinY(_graph, (AW)y));
        }
    }


    /// <summary>
    /// Carries a quadrant code (one of the four constants) and a quadtree scale.
    /// </summary>
    internal sealed class InsertChildrenData {
        public static sbyte SOUTH_WEST = 0;
        public static sbyte NORTH_WEST = 1;
        public static sbyte SOUTH_EAST = 2;
        public static sbyte NORTH_EAST = 3;
        private sbyte _quadrant;
        private double _quad_tree_scale;
        internal InsertChildrenData(double quadTreeScale, sbyte quadrant) 
        {
           _quadrant = quadrant;
           _quad_tree_scale = quadTreeScale;
        }

        public sbyte Quadrant {
            get { return _quadrant; }
            set { _quadrant = value; }
        }

        public double QuadTreeScale {
            get { return _quad_tree_scale; }
            set { _quad_tree_scale = value; }
        }
    }


    public sealed class AnchoredRect : NY {
        private NH _anchor;

        public AnchoredRect(double x, double y, double width, double height, NH anchor) : base(x, y, width, height) {
            _anchor = anchor;
        }

        public NH Anchor {
            get { return _anchor; }
            set { _anchor = value; }
        }

        /// <summary>
        /// The result always keeps this rectangle's Anchor, not one from other.
        /// </summary>
        public AnchoredRect Intersect(NY other) {
            ar.UD thisRect = new ar.UD(H, f, ((Nk)this).H, ((Nk)this).f);
            ar.UD otherRect = new ar.UD(other.H, other.f, ((Nk)other).H, ((Nk)other).f);
            ar intersection = thisRect.Ns(otherRect);
            return new AnchoredRect(intersection.f, intersection.S, intersection.O, intersection.M, Anchor);
        }
    }
}
}
