/*
 * Layout stage that keeps ports under strong port constraints where they were before the core
 * layout. It records the relative source and target points of every edge whose source or target
 * constraint is strong, runs the core layout, and then restores the recorded ends that moved. Each
 * moved end is either written back as the port, or, with KeepCalculatedPorts, added as an extra
 * absolute point at that end of the path while the calculated port stays.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout
{
    public class FixPortLocationStage : LayoutStageBase
    {
        /// <summary>
        /// True means the calculated port stays, and the old location is added as an extra path
        /// point.
        /// </summary>
        private bool keepCalculatedPorts = true;

        public FixPortLocationStage(ILayoutAlgorithm coreLayouter = null) : base(coreLayouter)
        {
        }


        public virtual bool KeepCalculatedPorts
        {
            get { return keepCalculatedPorts; }
            set { keepCalculatedPorts = value; }
        }

        public override void ApplyLayout(LayoutGraph graph)
        {
            // Without a core layout the stage does nothing, and the graph is left untouched.
            if (CoreLayout == null)
            {
                return;
            }
            IDataProvider sourceProvider = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
            IDataProvider targetProvider = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
            // No constraint data of either kind means nothing needs fixing.
            if (sourceProvider == null && targetProvider == null)
            {
                ApplyLayoutCore(graph);
                return;
            }
            // Recorded relative port offsets keyed by edge. The target map is filled only for ends
            // with strong constraints.
            IEdgeMap sourcePoints = Maps.CreateHashedEdgeMap();
            IEdgeMap targetPoints = Maps.CreateHashedEdgeMap();
            var fixedEdges = new EdgeList();
            IEdgeCursor cursor = graph.GetEdgeCursor();
            Edge edge;
            while (cursor.Ok)
            {
                edge = cursor.Edge;
                if (HasStrongConstraint(edge, sourceProvider))
                {
                    sourcePoints.Set(edge, graph.GetSourcePointRel(edge));
                    fixedEdges.Add(edge);
                }
                if (HasStrongConstraint(edge, targetProvider))
                {
                    targetPoints.Set(edge, graph.GetTargetPointRel(edge));
                    // An edge already added for a strong source end is not added a second time.
                    if (sourcePoints.Get(edge) == null)
                    {
                        fixedEdges.Add(edge);
                    }
                }
                cursor.Next();
            }
            ApplyLayoutCore(graph);
            IEdgeCursor fixedCursor = fixedEdges.Edges();
            while (fixedCursor.Ok)
            {
                Edge fixedEdge = fixedCursor.Edge;
                YList path = null;
                var sourcePoint = (YPoint) sourcePoints.Get(fixedEdge);
                // The comparison uses relative offsets, so an end that stayed in place is left
                // alone.
                if (sourcePoint != null && !graph.GetSourcePointRel(fixedEdge).Equals(sourcePoint))
                {
                    if (keepCalculatedPorts)
                    {
                        path = graph.GetPathList(fixedEdge);
                        // The old port, converted to absolute coordinates, is added at the front
                        // of the edge's path list.
                        path.AddFirst(ToAbsolute(sourcePoint, fixedEdge.Source, graph));
                    }
                    else
                    {
                        graph.SetSourcePointRel(fixedEdge, sourcePoint);
                    }
                }
                var targetPoint = (YPoint) targetPoints.Get(fixedEdge);
                if (targetPoint != null && !graph.GetTargetPointRel(fixedEdge).Equals(targetPoint))
                {
                    if (keepCalculatedPorts)
                    {
                        // Reuses the list from the source step, so both ends are edited in one
                        // list and written once.
                        path = path == null ? graph.GetPathList(fixedEdge) : path;
                        path.AddLast(ToAbsolute(targetPoint, fixedEdge.Target, graph));
                    }
                    else
                    {
                        graph.SetTargetPointRel(fixedEdge, targetPoint);
                    }
                }
                if (path != null)
                {
                    graph.SetPath(fixedEdge, path);
                }
                fixedCursor.Next();
            }
        }

        /// <summary>
        /// Relative port offsets are measured from the node's centre. For example, offset (5,-3) on
        /// a node centred at (100,40) gives (105,37).
        /// </summary>
        private static YPoint ToAbsolute(YPoint offset, Node node, LayoutGraph graph)
        {
            return new YPoint(graph.GetCenterX(node) + offset.X, graph.GetCenterY(node) + offset.Y);
        }

        private static bool HasStrongConstraint(Edge edge, IDataProvider provider)
        {
            // A null provider or a missing constraint counts as not strong.
            return provider != null && provider.Get(edge) != null && ((PortConstraint) provider.Get(edge)).Strong;
        }
    }
}
