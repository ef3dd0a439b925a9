/*
 * Replaces the paths of selected edges with straight connections between their two ports, ignoring
 * any node obstacles. ApplyLayout runs the core layout first and builds an edge filter from Scope
 * and the data provider key that this Scope uses. It resets each chosen edge's path and then
 * places its source and target points. Ends with a weak port constraint go to the middle of the
 * constrained node side, ends with a strong constraint keep their current point, and ends without
 * a constraint get the origin as relative point.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Router
{
    /// <summary>
    /// This layout stage routes edges directly from their source port to
    /// their target port without regarding any potential node obstacles.
    /// 
    /// <p>
    /// <see cref="Scope"/>
    /// specifies which edges are routed.
    /// </p>
    /// </summary>
    public class StraightLineEdgeRouter : LayoutStageBase
    {

        /// <summary>
        /// Holds the Scope value as an sbyte; until the setter runs, it reads back as whichever
        /// Scope has the value 0.
        /// </summary>
        private sbyte scope;
        private object affectedNodesDpKey;
        private object affectedEdgesDpKey;

        /// <summary>
        /// The affected node and edge keys start as the LayoutKeys entries and can be replaced
        /// through the two key properties.
        /// </summary>
        public StraightLineEdgeRouter(ILayoutAlgorithm core = null)
            : base(core)
        {
            affectedEdgesDpKey = LayoutKeys.AffectedEdgesDpKey;
            affectedNodesDpKey = LayoutKeys.AffectedNodesDpKey;
        }

        /// <summary>
        /// Gets or sets which edges are routed.
        /// </summary>
        public virtual Scope Scope
        {
            get { return (Scope)scope; }
            set
            {
                // Only the three known Scope values are accepted; any other cast number throws,
                // and the stored scope stays as it was.
                if ((value != Scope.RouteAllEdges) && (value != Scope.RouteAffectedEdges) &&
                       ( (value != Scope.RouteEdgesAtAffectedNodes)
                    ))
                {
                    throw new System.ArgumentException("Argument '" + ((sbyte)value).ToString() + "' not allowed.");
                }
                this.scope = (sbyte)value;
            }
        }

        /// <summary>
        /// Gets or sets which nodes should be affected.
        /// </summary>
        ///  <remarks>
        /// Only used when <see cref="Scope"/> is <see cref="Router.Scope.RouteEdgesAtAffectedNodes"/>.
        /// </remarks>
        public virtual object AffectedNodesDpKey
        {
            get { return affectedNodesDpKey; }
            set
            {
                // A null key is rejected because the key is later used to look up the data
                // provider for the edge selector.
                if (value == null)
                {
                    throw new System.ArgumentException("null");
                }
                this.affectedNodesDpKey = value;
            }
        }

        /// <summary>
        /// Gets or sets which edges should be affected.
        /// </summary>
        /// <remarks>
        /// Only used when <see cref="Scope"/> is <see cref="Router.Scope.RouteAffectedEdges"/>.
        /// </remarks>
        public virtual object AffectedEdgesDpKey
        {
            get { return affectedEdgesDpKey; }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentException("null");
                }
                this.affectedEdgesDpKey = value;
            }
        }

        public override void ApplyLayout(LayoutGraph graph)
        {
            ApplyLayoutCore(graph);
            // Graphs without edges skip building the selector and fetching the port constraint
            // providers.
            if (graph.EdgeCount > 0)
            {
                Predicate<Edge> edgeSelector = GetEdgeSelector(graph);
                // A null selector means the data provider needed by the current scope is not
                // registered, and then no edge is changed at all.
                if (edgeSelector != null)
                {
                    // One shared origin point serves as the relative port for every end that has
                    // no port constraint.
                    YPoint portPoint = YPoint.Origin;
                    IDataProvider sourcePortConstraintProvider = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
                    IDataProvider targetPortConstraintProvider = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
                    for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
                    {
                        Edge e = ec.Edge;
                        if (edgeSelector(e))
                        {

                            LayoutGraphUtilities.ResetPath(graph, e, false);

                            // set the port locations
                            object o = sourcePortConstraintProvider == null ? null : sourcePortConstraintProvider.Get(e);
                            if (o is PortConstraint)
                            {
                                PortConstraint portConstraint = (PortConstraint)o;
                                // Strong constraints leave the current relative source point in
                                // place; only weak ones are set from the constrained node side.
                                if (!portConstraint.Strong)
                                {
                                    INodeLayout nodeLayout = graph.GetNodeLayout(e.Source);
                                    graph.SetSourcePointRel(e, CalculatePortPoint(portConstraint, nodeLayout));
                                }
                            }
                            else
                            {
                                graph.SetSourcePointRel(e, portPoint);
                            }
                            // The target end is handled like the source end, using the target
                            // node's layout for the side computation.
                            o = targetPortConstraintProvider == null ? null : targetPortConstraintProvider.Get(e);
                            if (o is PortConstraint)
                            {
                                PortConstraint portConstraint = (PortConstraint)o;
                                if (!portConstraint.Strong)
                                {
                                    INodeLayout nodeLayout = graph.GetNodeLayout(e.Target);
                                    graph.SetTargetPointRel(e, CalculatePortPoint(portConstraint, nodeLayout));
                                }
                            }
                            else
                            {
                                graph.SetTargetPointRel(e, portPoint);
                            }
                        }
                    }
                }
            }
        }

        private Predicate<Edge> GetEdgeSelector(LayoutGraph layoutGraph)
        {
            switch (this.Scope)
            {
                case Scope.RouteAllEdges:

                    // all edges are selected
                    return edge => true;
                case Scope.RouteAffectedEdges:

                    // all affected edges are selected
                    IDataProvider affectedEdges = layoutGraph.GetDataProvider(AffectedEdgesDpKey);
                    if (affectedEdges == null)
                    {
                        return null;
                    }
                    return edge => affectedEdges.GetBool(edge);
                // Any Scope value other than the two affected-based ones selects every edge, just
                // like RouteAllEdges.
                default:

                    // all edges are selected
                    return edge => true;
                case Scope.RouteEdgesAtAffectedNodes:

                    // all edges connected to affected nodes are selected
                    IDataProvider affectedNodes = layoutGraph.GetDataProvider(AffectedNodesDpKey);
                    if (affectedNodes == null)
                    {
                        return null;
                    }
                    // An edge counts when either end node is marked, so an edge between an
                    // affected and an unaffected node is routed too.
                    return edge => affectedNodes.GetBool(edge.Source) || affectedNodes.GetBool(edge.Target);
            }
        }

        private static YPoint CalculatePortPoint(PortConstraint portConstraint, INodeLayout nodeLayout)
        {
            // Side points lie half the node size away on one axis: a node 60 wide and 30 high
            // gives (-30,0) for West, (0,-15) for North, (0,15) for South and (30,0) for East.
            double halfWidth = nodeLayout.Width * 0.5;
            double halfHeight = nodeLayout.Height * 0.5;

            switch (portConstraint.Side)
            {
                case PortSide.West:
                    return new YPoint(-halfWidth, 0);
                case PortSide.North:
                    return new YPoint(0, -halfHeight);
                case PortSide.South:
                    return new YPoint(0, halfHeight);
                case PortSide.East:
                    return new YPoint(halfWidth, 0);
                // Any other side yields the origin, the same point used for ends without a port
                // constraint.
                default:
                    return YPoint.Origin;
            }
        }
    }
}
