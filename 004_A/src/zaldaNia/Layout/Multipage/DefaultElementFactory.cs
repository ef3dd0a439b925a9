using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Multipage
{
    /// <summary>
    /// Default implementation of element factory to create proxies and connectors for the <see cref="MultiPageLayout"/>.
    /// </summary>
    /// <remarks>
    /// Implementations may provide dedicated implementations for generating individual connector and
    /// proxy elements. This is required when the rendering for these elements has to be distinguishable.
    /// Furthermore, the size constraints need to be passed and a variety of different sizes might be provided.
    /// </remarks>
    public class DefaultElementFactory : IElementFactory
    {
        private static readonly YDimension connectorNodeSize = new YDimension(40.0, 30.0);
        private static readonly YDimension proxyReferenceNodeSize = new YDimension(40.0, 30.0);
        private static readonly YDimension proxyNodeSize = new YDimension(40.0, 30.0);
        private static readonly Insets labelInsets = new Insets(5.0, 5.0, 5.0, 5.0);

        public DefaultElementFactory()
        {
        }

        /// <summary>
        /// Implementation of <see cref="IElementFactory.CreateConnectorEdge"/>
        /// </summary>
        public virtual Edge CreateConnectorEdge(LayoutContext context, Node connector, Node opposite, Object origEdgeId,
                                                    bool atTarget)
        {

            // With atTarget true the connector becomes the source and the opposite node the
            // target. Otherwise the direction is reversed. The new edge is tied to origEdgeId so
            // it shares that edge's data.
            Edge connectorEdge = atTarget ? context.CreateEdge(connector, opposite, origEdgeId)
                : context.CreateEdge(opposite, connector, origEdgeId);

            // Labels come from the original edge for this id, not from any copy on the page.
            MultiPageLayout.CopyEdgeLabels(context.GetOriginalEdge(origEdgeId), connectorEdge, context);

            return connectorEdge;
        }


        /// <summary>
        /// Implementation of <see cref="IElementFactory.CreateConnectorNode"/>
        /// </summary>
        public virtual Node CreateConnectorNode(LayoutContext context, YList edgeIds, Object representedNodeId)
        {

            // A null id leaves the connector unlinked to any original, since it stands for a link,
            // not a copy.
            Node connector = context.CreateNode(null);
            // The type argument picks the size: 4 connector, 3 proxy reference, 2 proxy. Any other
            // value gets 30 x 30.
            context.Graph.SetSize(connector, GetDefaultNodeSize(context, representedNodeId, 4));
            CopyLabelLayouts(context.GetOriginalNode(representedNodeId), connector, context, true);
            return connector;
        }

        /// <summary>
        /// Implementation of <see cref="IElementFactory.CreateProxyReferenceNode(LayoutContext,object)"/>
        /// </summary>
        public virtual Node CreateProxyReferenceNode(LayoutContext context, Object referringProxyId)
        {

            Node proxyReference = context.CreateNode(null);
            context.Graph.SetSize(proxyReference, GetDefaultNodeSize(context, referringProxyId, 3));
            return proxyReference;
        }

        /// <summary>
        /// Implementation of <see cref="IElementFactory.CreateProxyNode(LayoutContext,object)"/>
        /// </summary>
        public virtual Node CreateProxyNode(LayoutContext context, Object origNodeId)
        {

            // Unlike connectors and references, a proxy is registered as holding the same data as
            // the original node.
            Node proxyNode = context.CreateNode(origNodeId);
            context.Graph.SetSize(proxyNode, GetDefaultNodeSize(context, origNodeId, 2));
            CopyLabelLayouts(context.GetOriginalNode(origNodeId), proxyNode, context, true);
            return proxyNode;
        }

        /// <summary>
        /// Implementation of <see cref="IElementFactory.CreateProxyReferenceEdge"/>
        /// </summary>
        public virtual Edge CreateProxyReferenceEdge(LayoutContext context, Node proxyReference, Node opposite, Object referencingCopyId)
        {
            // The page copy is preferred. The original node is used only when no copy with this id
            // exists on the current page.
            Node node = context.GetPageNode(referencingCopyId);
            if (node == null)
            {
                node = context.GetOriginalNode(referencingCopyId);
            }

            // A node with outgoing edges gets the reference as an edge target. A node without them
            // gets the reference as an edge source.
            if (node.OutDegree > 0)
            {
                return context.CreateEdge(opposite, proxyReference, null);
            }
            return context.CreateEdge(proxyReference, opposite, null);
        }

        /// <summary>
        /// Implementation of <see cref="IElementFactory.CreateProxyEdge"/>
        /// </summary>
        public virtual Edge CreateProxyEdge(LayoutContext context, Node proxyNode, Node opposite, Object replacingEdgeId, Object origNodeId)
        {
            Edge edge = context.GetPageEdge(replacingEdgeId);
            if (edge == null)
            {
                edge = context.GetOriginalEdge(replacingEdgeId);
            }

            // The new edge keeps the direction of the edge it replaces. If opposite was that
            // edge's target, the proxy becomes the source.
            Edge edge2 = (edge.Target == opposite) ? context.CreateEdge(proxyNode, opposite, replacingEdgeId) : context.CreateEdge(opposite, proxyNode, replacingEdgeId);

            MultiPageLayout.CopyEdgeLabels(edge, edge2, context);

            return edge2;
        }

        /// <summary>
        /// Returns the default size of nodes depending on the provided type.
        /// </summary>
        protected virtual YDimension GetDefaultNodeSize(LayoutContext context, Object elementId, sbyte type)
        {
            if (type == 4)
            {
                return connectorNodeSize;
            }

            if (type == 3)
            {
                return proxyReferenceNodeSize;
            }

            if (type == 2)
            {
                return proxyNodeSize;
            }

            // A new instance is returned for unknown types, while the known types share one static
            // instance each.
            return new YDimension(30.0, 30.0);
        }

        /// <summary>
        /// Copies the different labels from source to target.
        /// </summary>
        /// <remarks>
        /// All node labels are copied from node source to node
        /// target. If variable enlargeTarget equals true, the bounds of target are
        /// enlarged, so that they can accommodate the labels of source (if
        /// necessary).
        /// This method calls the internal method <see cref="DefaultElementFactory.CloneNodeLabel"/>
        /// for each label.
        /// </remarks>
        /// <param name="source">The source node</param>
        /// <param name="target">The target node</param>
        /// <param name="context">The layout context</param>
        /// <param name="enlargeTarget">Whether the bounds of target may be enlarged</param>
        internal static void CopyLabelLayouts(Node source, Node target, LayoutContext context, bool enlargeTarget)
        {
            INodeLabelLayout[] sourceLabels = ((LayoutGraph)source.Graph).GetNodeLabelLayout(source);
            if (sourceLabels != null && sourceLabels.Length != 0)
            {
                if (enlargeTarget)
                {
                    // num holds the widest label width and num2 the tallest label height. These
                    // are taken over all labels separately, not from any one label.
                    double num = 0.0;
                    double num2 = 0.0;
                    for (int i = 0; i < sourceLabels.Length; i++)
                    {
                        YRectangle boundingBox = sourceLabels[i].BoundingBox;
                        num2 = Math.Max(num2, boundingBox.Height);
                        num = Math.Max(num, boundingBox.Width);
                    }
                    LayoutGraph layoutGraph = (LayoutGraph)target.Graph;
                    YDimension size = layoutGraph.GetSize(target);
                    // The node only grows, never shrinks. Example: a 40 x 30 node with a widest
                    // label of 60 and tallest of 15 becomes 70 x 30, since the insets add 5 per
                    // side.
                    layoutGraph.SetSize(target, Math.Max(size.WidthValue, num + labelInsets.left + labelInsets.right), Math.Max(size.HeightValue, num2 + labelInsets.bottom + labelInsets.Top));
                }
                // The layout is read after resizing, so labels are placed against the final node
                // bounds.
                INodeLayout nodeLayout = ((LayoutGraph)target.Graph).GetNodeLayout(target);
                for (int j = 0; j < sourceLabels.Length; j++)
                {
                    INodeLabelLayout inodeLabelLayout = CloneNodeLabel(sourceLabels[j], target, context);
                    YOrientedRectangle orientedBox = new YOrientedRectangle(sourceLabels[j].OrientedBox);
                    // Each label is first centred on the target node. Its model parameter is then
                    // derived from that box, so the copy sits in a valid model position relative
                    // to the new node.
                    orientedBox.SetCenter(nodeLayout.X + nodeLayout.Width * 0.5, nodeLayout.Y + nodeLayout.Height * 0.5);
                    INodeLabelLayoutModel labelModel = inodeLabelLayout.LabelModel;
                    object obj = labelModel.CreateModelParameter(orientedBox, nodeLayout);
                    YOrientedRectangle labelPlacement = labelModel.GetLabelPlacement(orientedBox.Size, nodeLayout, obj);
                    inodeLabelLayout.ModelParameter = obj;
                    // The box is taken from the placement the model computes, so it matches the
                    // chosen parameter and not the raw centred box.
                    inodeLabelLayout.OrientedBox.AdoptValues(labelPlacement);
                }
            }
        }

        /// <summary>
        /// Creates a copy of the given node label and copies the relevant information to the given node.
        /// </summary>
        /// <param name="label">The node label to be copied</param>
        /// <param name="node">The node that will be assigned the new label</param>
        /// <param name="context">The layout context</param>
        /// <returns>A copy of the given label</returns>
        internal static INodeLabelLayout CloneNodeLabel(INodeLabelLayout label, Node node, LayoutContext context)
        {
            NodeLabelLayout nodeLabelLayout = new NodeLabelLayout();
            nodeLabelLayout.OrientedBox = new YOrientedRectangle(label.OrientedBox);
            nodeLabelLayout.ModelParameter = label.ModelParameter;
            nodeLabelLayout.SetLabelModel(label.LabelModel);

            // Label info is wrapped only when the source label has some. Copies of labels without
            // info stay unannotated.
            INodeLabelInfo nodeLabelInfo = context.GetNodeLabelInfo(label);
            if (nodeLabelInfo != null)
            {
                context.SetInfo(nodeLabelLayout, new MultiPageLayout.NodeLabelInfo(nodeLabelLayout, nodeLabelInfo));
            }
            // The clone is attached to the target node here, so callers must not add it a second
            // time.
            context.AddNodeLabel(nodeLabelLayout, node);

            return nodeLabelLayout;
        }
    }
}
