using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// A node placer that divides the children of a local root into primary and secondary children.
	/// Each group is placed by its own node placer, and the resulting shapes are aligned and merged.
	/// The primary children can be marked using the <see cref="PrimaryNodesDpKey" /> key.
	/// Without such a data provider, the first half of the children are primary and the rest are secondary.
	/// </summary>
    public class DelegatingNodePlacer : RotatableNodePlacerBase
    {
        /// <summary>
        /// Only the values 0 and 1 are accepted; anything else throws. With 0, primary children are
        /// aligned to the left edge and secondary children to the right edge, both vertically
        /// centred on the root. With 1, primary children go to the top edge and secondary children
        /// to the bottom edge, both horizontally centred.
        /// </summary>
        internal virtual SwitchState Orientation{
            set{
                sbyte type = (sbyte)value;
                if (type < 0 || type > 1)
                    throw new ArgumentException();
                this.orientation = (sbyte)value;
            }
            get{
                return (SwitchState)(this.orientation);
            }
        }

        /// <summary>
        /// A boolean per child: true marks it primary, false marks it secondary. Once this provider
        /// is registered, the half-and-half split is no longer used.
        /// </summary>
        public static readonly NodeDpKey<bool> PrimaryNodesDpKey = new NodeDpKey<bool>(typeof(DelegatingNodePlacer), "PrimaryNodesDpKey");

        sbyte orientation;

        readonly INodePlacer primaryPlacer;

        readonly INodePlacer secondaryPlacer;


        /// <summary>
        /// The primary placer is meant for the upper-left group and the secondary placer for the
        /// lower-right group. The actual positioning happens through the processor's helper nodes,
        /// not in this class.
        /// </summary>
        public DelegatingNodePlacer(RotatableNodePlacerBase.Matrix modificationMatrix, INodePlacer placerUpperLeft, INodePlacer placerLowerRight) : base(modificationMatrix)
        {
            primaryPlacer = placerUpperLeft;
            secondaryPlacer = placerLowerRight;
        }


        public override IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
        {
            return new DelegatingProcessor(this, graph, currentRoot);
        }


        /// <summary>
        /// Left empty on purpose. After preprocessing, the root's only children are the two helper
        /// nodes, and their connectors need no special handling.
        /// </summary>
        public override void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
        {
        }


        public override TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection)
        {
            // A leaf has no helper nodes to merge, so its own node shape is the whole subtree
            // shape.
            if (localRoot.OutDegree == 0)
                return (TreeLayout.SubtreeShape)nodeShapeProvider.Get(localRoot);

            // These are stored in base-class fields so that GetNodeShape and GetSubtreeShape can
            // resolve shapes in rotated coordinates.
            this.nodeShapeProvider = nodeShapeProvider;
            this.subtreeShapeProvider = subtreeShapeProvider;
            this.graph = graph;

            createdChildren = new ObjectArrayList();

            RotatedSubtreeShape rotatedSubtreeShape = GetNodeShape(localRoot);

            // get information about the bounding box of the plain subtree before
            // modifying it so we can create required modifications to the other
            // two subtrees...
            TreeLayout.SubtreeShape.ShapeBounds bounds = rotatedSubtreeShape.GetPlainSubTreeBounds();
            double minX = bounds.GetMinX();
            double minY = bounds.GetMinY();
            double maxX = bounds.GetMaxX();
            double maxY = bounds.GetMaxY();
            double centerX = bounds.GetCenterX();
            double centerY = bounds.GetCenterY();

            // By this point the children are the helper nodes carrying the delegated subtrees:
            // the first out edge leads to the primary helper, the last to the secondary helper.
            NodeList primaryNodes = new NodeList(localRoot.FirstOutEdge.Target);
            NodeList secondaryNodes = new NodeList(localRoot.LastOutEdge.Target);

            // align the shape of the primary children ...
            for (int i = 0; i < primaryNodes.Count; i++)
            {
                Node child = (Node)primaryNodes[i];
                RotatedSubtreeShape childSubtreeShape = GetSubtreeShape(child);
                RotatedSubtreeShape childNodeShape = GetNodeShape(child);
                if (orientation == (sbyte) SwitchState.Horizontal)
                {
                    // The subtree is moved so that its node's left edge meets the root's left edge
                    // and its vertical centre matches the root's.
                    childSubtreeShape.MoveX(-childNodeShape.GetMinX() + minX);
                    childSubtreeShape.MoveY(-childNodeShape.GetCenterY() + centerY);
                }
                else
                {
                    childSubtreeShape.MoveX(-childNodeShape.GetCenterX() + centerX);
                    childSubtreeShape.MoveY(-childNodeShape.GetMinY() + minY);
                }
                // merge to the common shape
                rotatedSubtreeShape.MergeWith(childSubtreeShape);
            }

            // align the shape of the secondary children...
            for (int i = 0; i < secondaryNodes.Count; i++)
            {
                Node child = (Node)secondaryNodes[i];
                RotatedSubtreeShape childSubtreeShape = GetSubtreeShape(child);
                RotatedSubtreeShape childNodeShape = GetNodeShape(child);
                if (orientation == (sbyte) SwitchState.Horizontal)
                {
                    // Secondary children are aligned by their right edge to the root's right edge.
                    // This mirrors the primary alignment.
                    childSubtreeShape.MoveX(-childNodeShape.GetMaxX() + maxX);
                    childSubtreeShape.MoveY(-childNodeShape.GetCenterY() + centerY);
                }
                else
                {
                    childSubtreeShape.MoveX(-childNodeShape.GetCenterX() + centerX);
                    childSubtreeShape.MoveY(-childNodeShape.GetMaxY() + maxY);
                }
                // merge to the common shape
                rotatedSubtreeShape.MergeWith(childSubtreeShape);
            }
            // The merge happened in rotated space, so the result must be written back before the
            // unrotated shape is returned.
            rotatedSubtreeShape.UpdateOriginalShape();
            return rotatedSubtreeShape.GetOriginalShape();
        }


        protected internal virtual NodeList SecondaryChildren(Node localRoot, LayoutGraph graph)
        {
            NodeList secondaryChildren = new NodeList();
            IDataProvider primaryNodesDP = graph.GetDataProvider(PrimaryNodesDpKey);
            if (primaryNodesDP == null)
            {
                // unspecified criterion, the second half of the children is secondary
                int numOfPrimaryChildNodes = localRoot.OutDegree / 2;
                int numOfSecondaryChildNodes = localRoot.OutDegree - numOfPrimaryChildNodes;
                
                // the secondary children are collected from the last out edge backwards
                int i = 0;
                // Walking backwards from the last out edge means Add builds this list in reverse
                // edge order.
                Edge edge = localRoot.LastOutEdge;
                while (edge != null && i < numOfSecondaryChildNodes)
                {
                    secondaryChildren.Add(edge.Target);
                    i++;
                    edge = edge.PrevOutEdge;
                }
            }
            else
            {
                IEdgeCursor outEdges = localRoot.GetOutEdgeCursor(null);
                while (outEdges.Ok)
                {
                    Edge current = outEdges.Edge;
                    if (primaryNodesDP.GetBool(current.Target) == false)
                    {
                        // AddFirst keeps this list reversed, matching the order of the backward
                        // walk in the default branch.
                        secondaryChildren.AddFirst(current.Target);
                    }
                    outEdges.Next();
                }
            }
            return secondaryChildren;
        }


        protected internal virtual NodeList PrimaryChildren(Node localRoot, LayoutGraph graph)
        {
            NodeList primaryChildren = new NodeList();
            IDataProvider primaryNodesDP = graph.GetDataProvider(PrimaryNodesDpKey);
            if (primaryNodesDP == null)
            {
                // unspecified criterion, the first half of the children is primary
                int numOfPrimaryChildNodes = localRoot.OutDegree / 2;

                int i = 0;
                Edge edge = localRoot.FirstOutEdge;
                while (edge != null && i < numOfPrimaryChildNodes)
                {
                    primaryChildren.Add(edge.Target);
                    i++;
                    edge = edge.NextOutEdge;
                }
            }
            else
            {
                // use the data provider for the primary tree...
                IEdgeCursor outEdges = localRoot.GetOutEdgeCursor(null);
                while (outEdges.Ok)
                {
                    Edge current = outEdges.Edge;
                    // Children with no value set return false from GetBool, so they count as
                    // secondary.
                    if (primaryNodesDP.GetBool(current.Target) == true)
                    {
                        primaryChildren.Add(current.Target);
                    }
                    outEdges.Next();
                }
            }
            return primaryChildren;
        }


        /// <summary>
        /// Not reached, because the public PlaceSubtree and DetermineChildConnectors overrides
        /// bypass the rotated template.
        /// </summary>
        protected override ParentConnectorDirection DetermineChildConnector(Node child)
        {
            throw new InvalidOperationException("Should not reach");
        }


        protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
        {
            throw new InvalidOperationException("Should not reach");
        }

        /// <summary>
        /// Gets the INodePlacer used for placing the secondary children.
        /// </summary>
        public virtual INodePlacer SecondaryPlacer { get { return secondaryPlacer; } }

        /// <summary>
        /// Gets the INodePlacer used for placing the primary children.
        /// </summary>
        public virtual INodePlacer PrimaryPlacer { get { return primaryPlacer; } }


        private class DelegatingProcessor : IProcessor
        {
            private LayoutGraph layoutGraph;
            private Node root;
            private Node preNode;
            private Node postNode;
            private readonly DelegatingNodePlacer placer;


            internal DelegatingProcessor(DelegatingNodePlacer placer, LayoutGraph layoutGraph, Node root)
            {
                this.placer = placer;
                this.layoutGraph = layoutGraph;
                this.root = root;
            }


            public virtual void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider)
            {
                INodeLayout nodeLayout = layoutGraph.GetNodeLayout(root);

                // Create the pre-node
                preNode = layoutGraph.CreateNode();
                INodeLayout layout1 = layoutGraph.GetLayout(preNode);
                layout1.SetSize(nodeLayout.Width, nodeLayout.Height);
                layout1.SetLocation(nodeLayout.X, nodeLayout.Y);

                nodePlacerDataProvider.Set(preNode, this.placer.primaryPlacer);
                // Port assignment and child order are copied from the root, so the delegated
                // placers treat their children the same way the root's own placer would.
                portAssignmentDataProvider.Set(preNode, portAssignmentDataProvider.Get(root));
                childComparatorProvider.Set(preNode, childComparatorProvider.Get(root));

                // create the post-node
                postNode = layoutGraph.CreateNode();
                INodeLayout layout2 = layoutGraph.GetLayout(postNode);
                layout2.SetSize(nodeLayout.Width, nodeLayout.Height);
                layout2.SetLocation(nodeLayout.X, nodeLayout.Y);

                nodePlacerDataProvider.Set(postNode, placer.secondaryPlacer);
                portAssignmentDataProvider.Set(postNode, portAssignmentDataProvider.Get(root));
                childComparatorProvider.Set(postNode, childComparatorProvider.Get(root));

                // The children must be split before any edge is redirected. Afterwards the root
                // only has edges to the helper nodes, and the split would be computed on those
                // instead.
                NodeList primaryChildren = placer.PrimaryChildren(root, layoutGraph);
                NodeList secondaryChildren = placer.SecondaryChildren(root, layoutGraph);

                // re-direct all edges from left children to pre-node
                INodeCursor leftChildren = primaryChildren.Nodes();
                while (leftChildren.Ok) 
                {
                    Node child = leftChildren.Node;
                    Edge edge = root.GetEdge(child);
                    layoutGraph.ChangeEdge(edge, preNode, edge.Target);
                    leftChildren.Next();
                }
                // re-direct all edges from right children to post-node
                INodeCursor rightChildren = secondaryChildren.Nodes();
                while (rightChildren.Ok) 
                {
                    Node child = rightChildren.Node;
                    Edge edge = root.GetEdge(child);
                    layoutGraph.ChangeEdge(edge, postNode, edge.Target);
                    rightChildren.Next();
                }

                // create edges from original node to pre-node and post-node 
                layoutGraph.CreateEdge(root, preNode);
                layoutGraph.CreateEdge(root, postNode);
            }


            /// <summary>
            /// Edges are redirected back to the root before the helper is removed. Otherwise
            /// RemoveNode would also delete the edges to the real children.
            /// </summary>
            public virtual void PostProcess()
            {
                {
                    // re-direct all edges that now still start at incorporated node to original node
                    Edge edge = preNode.FirstOutEdge;
                    while (edge != null) 
                    {
                        // The next edge is saved first because ChangeEdge takes the current edge
                        // out of this node's out-edge list.
                        Edge next = edge.NextOutEdge;
                        layoutGraph.ChangeEdge(edge, root, edge.Target);
                        edge = next;
                    }
                }
                // remove node from graph (this also removes incident edges)
                layoutGraph.RemoveNode(preNode);
                {
                    // re-direct all edges that now still start at incorporated node to original node
                    Edge edge = postNode.FirstOutEdge;
                    while (edge != null) 
                    {
                        Edge next = edge.NextOutEdge;
                        layoutGraph.ChangeEdge(edge, root, edge.Target);
                        edge = next;
                    }
                }
                // remove node from graph (this also removes incident edges)
                layoutGraph.RemoveNode(postNode);
            }
        }
    }
}
