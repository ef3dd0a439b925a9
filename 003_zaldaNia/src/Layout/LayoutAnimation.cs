/*
 * Builds an animation that moves an IGraph from its current geometry to the geometry computed by a
 * layout run. The constructor creates four empty dictionaries, passes them to
 * Animations.CreateGraphAnimation, and only then fills them from the CopiedLayoutGraph's layout
 * for the original graph. Targets are collected for node bounds, edge bends, port location
 * parameters and label model parameters. Initialize, Animate, CleanUp and PreferredDuration all
 * pass through to the wrapped animation.
 */
namespace zaldaNia.Layout
{
    using System;

    using zaldaNia.Algorithms.Geometry;
    using zaldaNia.Controls;
    using zaldaNia.Geometry;
    using zaldaNia.Graph;
    using zaldaNia.Graph.LabelModels;
    using zaldaNia.Graph.PortLocationModels;
    using zaldaNia.Utils;

    internal class LayoutAnimation : IAnimation
    {
        private readonly IAnimation animation;
        private readonly IMapper<INode, IRectangle> nodeLayouts;
        private readonly IMapper<IEdge, IPoint[]> edgeLayouts;
        private readonly IMapper<IPort, IPortLocationModelParameter> portLayouts;
        private readonly IMapper<ILabel, ILabelModelParameter> labelLayouts;

        public LayoutAnimation(IGraph graph, CopiedLayoutGraph layout, TimeSpan preferredDuration)
        {
            nodeLayouts = new DictionaryMapper<INode, IRectangle>();
            edgeLayouts = new DictionaryMapper<IEdge, IPoint[]>();
            portLayouts = new DictionaryMapper<IPort, IPortLocationModelParameter>();
            labelLayouts = new DictionaryMapper<ILabel, ILabelModelParameter>();
            animation = Animations.CreateGraphAnimation(graph, nodeLayouts, edgeLayouts, portLayouts, labelLayouts, preferredDuration);
            LayoutGraphAdapter adapter = layout.OriginalGraph as LayoutGraphAdapter;
            // Edges attached to other edges are skipped only when the layout's original graph is a
            // LayoutGraphAdapter with HideEdgesAtEdges set; for any other original graph, the flag
            // is false.
            ApplyLayout(graph, layout.LayoutForOriginalGraph, adapter != null && adapter.HideEdgesAtEdges);
        }

        private void ApplyLayout(IGraph graph, ILayoutProvider layout, bool ignoreEdgesAtBadEdges)
        {
            foreach (INode node in graph.Nodes)
            {
                INodeLayout nl = layout.GetNodeLayout(node);
                // Each node's target bounds are copied out of its node layout into a new
                // MutableRectangle.
                var rect = new MutableRectangle(nl.X, nl.Y, nl.Width, nl.Height);
                nodeLayouts[node] = rect;
            }

            // Holds only the edges whose layout was fetched without error. Only these edges get
            // label targets below.
            var allEdges = new System.Collections.Generic.List<IEdge>();
            foreach (IEdge edge in graph.Edges)
            {
                IEdgeLayout el = null;
                // True when the source or the target port sits on another edge rather than a node.
                if (edge.SourcePort.Owner is IEdge || edge.TargetPort.Owner is IEdge)
                {
                    if (ignoreEdgesAtBadEdges)
                    {
                        continue;
                    }

                    // For edges attached to edges, an exception from GetEdgeLayout is swallowed
                    // and the edge is skipped, so it gets no port, bend or label targets.
                    try {
                        el = layout.GetEdgeLayout(edge);
                        allEdges.Add(edge);
                    }
                    catch(Exception) {
                        continue;
                    }
                }
                else {
                    // For ordinary edges, an exception from GetEdgeLayout leaves the constructor.
                    el = layout.GetEdgeLayout(edge);
                    allEdges.Add(edge);
                }

                // A null layout skips port and bend targets, but the edge is already in allEdges,
                // so its labels still get targets.
                if (el == null)
                {
                    continue;
                }

                // A port shared by several edges keeps the parameter from the last of those edges.
                portLayouts[edge.SourcePort] = SetSourceParameter(edge, el, layout);
                portLayouts[edge.TargetPort] = SetTargetParameter(edge, el, layout);
                edgeLayouts[edge] = GetBends(el);
            }

            foreach (INode node in graph.Nodes)
            {
                INodeLabelLayout[] labels = layout.GetNodeLabelLayout(node);
                // c pairs the i-th label with the i-th label layout. The layout array needs at
                // least as many entries as node.Labels, or the index throws
                // IndexOutOfRangeException.
                int c = 0;
                foreach (ILabel label in node.Labels)
                {
                    var modelParameter = (ILabelModelParameter) labels[c].ModelParameter;

                    labelLayouts[label] = modelParameter;

                    ++c;
                }
            }

            foreach(IEdge edge in allEdges) {
                IEdgeLabelLayout[] labels = layout.GetEdgeLabelLayout(edge);
                int c = 0;
                foreach (ILabel label in edge.Labels)
                {
                    var modelParameter = (ILabelModelParameter) labels[c].ModelParameter;

                    labelLayouts[label] = modelParameter;

                    ++c;
                }
            }
        }

        private static IPoint[] GetBends(IEdgeLayout layout)
        {
            // One MutablePoint per layout point, in order. An edge with no points gets an empty
            // array, and PointCount 2 gives two entries.
            var bends = new IPoint[layout.PointCount()];

            for (var i = 0; i < layout.PointCount(); i++)
            {
                var p = layout.GetPoint(i);
                double x = p.X;
                double y = p.Y;
                bends[i] = new MutablePoint(x, y);
            }

            return bends;
        }

        private static IPortLocationModelParameter SetTargetParameter(IEdge edge, IEdgeLayout edgeLayout, ILayoutProvider layout)
        {
            // The target point is relative to the owner's center, which is why the center is added
            // below.
            YPoint point = edgeLayout.TargetPoint;
            IPort port = edge.TargetPort;
            IPortOwner owner = port.Owner;
            IPortLocationModel model = port.LocationParameter.Model;
            if (owner is INode)
            {
                INodeLayout nl = layout.GetNodeLayout(owner);
                var dummyNode = new SimpleNode { Layout = new RectD(nl.X, nl.Y, nl.Width, nl.Height), Style = ((INode)owner).Style, Tag = owner.Tag };
                // Example: new bounds at (10, 20) of size 40x20 have center (30, 30), so a
                // relative point (20, 0) becomes (50, 30) before the model turns it into a
                // parameter.
                return model.CreateParameter(dummyNode, point.ToPointD() + dummyNode.Layout.GetCenter());
            }
            if (owner is IEdge)
            {
                // When the port sits on an edge, the layout gives the port itself a node layout,
                // and the center of that layout is the reference for the relative point.
                INodeLayout childLayout = layout.GetNodeLayout(port);
                var sourceNode = new SimpleNode();
                var targetNode = new SimpleNode();
                var childEdge = (IEdge)owner;
                IEdgeLayout childEdgeLayout = layout.GetEdgeLayout(childEdge);
                // Either end of the owner edge may be a node or a port on yet another edge. In the
                // second case the layout of that port is used as the end box.
                INodeLayout sLayout = layout.GetNodeLayout(childEdge.SourcePort.Owner is INode ? childEdge.GetSourceNode() : (IPortOwner)childEdge.SourcePort);
                INodeLayout tLayout = layout.GetNodeLayout(childEdge.TargetPort.Owner is INode ? childEdge.GetTargetNode() : (IPortOwner)childEdge.TargetPort);
                sourceNode.Layout = new RectD(sLayout.X, sLayout.Y, sLayout.Width, sLayout.Height);
                targetNode.Layout = new RectD(tLayout.X, tLayout.Y, tLayout.Width, tLayout.Height);

                var dummyPortA = new SimplePort(sourceNode, FreeNodePortLocationModel.NodeCenterAnchored);
                var dummyPortB = new SimplePort(targetNode, FreeNodePortLocationModel.NodeCenterAnchored);
                var dummyEdge = new SimpleEdge(dummyPortA, dummyPortB) { Style = childEdge.Style, Tag = childEdge.Tag };
                var l = new System.Collections.Generic.List<IBend>();
                for (int i = 0; i < childEdgeLayout.PointCount(); i++)
                {
                    l.Insert(i, new SimpleBend(dummyEdge, childEdgeLayout.GetPoint(i).ToPointD().ToMutablePoint()));
                }
                dummyEdge.Bends = new ListEnumerable<IBend>(l);
                return model.CreateParameter(dummyEdge, point.ToPointD() + new PointD(childLayout.X + childLayout.Width * 0.5, childLayout.Y + childLayout.Height * 0.5));
            }
            // Owners that are neither a node nor an edge keep their current parameter, with no
            // change animated.
            return edge.TargetPort.LocationParameter;
        }

        /// <summary>
        /// Mirrors SetTargetParameter, using SourcePoint and the source port.
        /// </summary>
        private static IPortLocationModelParameter SetSourceParameter(IEdge edge, IEdgeLayout edgeLayout, ILayoutProvider layout)
        {
            YPoint point = edgeLayout.SourcePoint;
            IPort port = edge.SourcePort;
            IPortOwner owner = port.Owner;
            IPortLocationModel model = port.LocationParameter.Model;
            if (owner is INode)
            {
                INodeLayout nl = layout.GetNodeLayout(owner);
                var dummyNode = new SimpleNode { Layout = new RectD(nl.X, nl.Y, nl.Width, nl.Height), Style = ((INode)owner).Style, Tag = owner.Tag };
                return model.CreateParameter(dummyNode, point.ToPointD() + dummyNode.Layout.GetCenter());
            }
            if (owner is IEdge)
            {
                INodeLayout childLayout = layout.GetNodeLayout(port);
                var sourceNode = new SimpleNode();
                var targetNode = new SimpleNode();
                var childEdge = (IEdge)owner;
                IEdgeLayout childEdgeLayout = layout.GetEdgeLayout(childEdge);
                INodeLayout sLayout = layout.GetNodeLayout(childEdge.SourcePort.Owner is INode ? childEdge.GetSourceNode() : (IPortOwner)childEdge.SourcePort);
                INodeLayout tLayout = layout.GetNodeLayout(childEdge.TargetPort.Owner is INode ? childEdge.GetTargetNode() : (IPortOwner)childEdge.TargetPort);
                sourceNode.Layout = new RectD(sLayout.X, sLayout.Y, sLayout.Width, sLayout.Height);
                targetNode.Layout = new RectD(tLayout.X, tLayout.Y, tLayout.Width, tLayout.Height);

                var dummyPortA = new SimplePort(sourceNode, FreeNodePortLocationModel.NodeCenterAnchored);
                var dummyPortB = new SimplePort(targetNode, FreeNodePortLocationModel.NodeCenterAnchored);
                var dummyEdge = new SimpleEdge(dummyPortA, dummyPortB) { Style = childEdge.Style, Tag = childEdge.Tag };
                var l = new System.Collections.Generic.List<IBend>();
                for (int i = 0; i < childEdgeLayout.PointCount(); i++)
                {
                    l.Insert(i, new SimpleBend(dummyEdge, childEdgeLayout.GetPoint(i).ToPointD().ToMutablePoint()));
                }
                dummyEdge.Bends = new ListEnumerable<IBend>(l);
                return model.CreateParameter(dummyEdge, point.ToPointD() + new PointD(childLayout.X + childLayout.Width * 0.5, childLayout.Y + childLayout.Height * 0.5));
            }
            return edge.SourcePort.LocationParameter;
        }

        /// <summary>
        /// Initialize, Animate and CleanUp only forward to the wrapped graph animation, which reads
        /// the dictionaries filled in the constructor.
        /// </summary>
        public virtual void Initialize()
        {
            animation.Initialize();
        }

        public virtual void Animate(double time)
        {
            animation.Animate(time);
        }

        public virtual void CleanUp()
        {
            animation.CleanUp();
        }

        public TimeSpan PreferredDuration
        {
            get
            {
                return animation.PreferredDuration;
            }
        }
    }
}
