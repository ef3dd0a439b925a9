using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Multipage
{

    /// <summary>
    /// Context class that maintains and provides the copy information among the involved elements.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Besides of information that has to be kept for the
    /// final reassembling also algorithm internal information has to be kept up to date. Because this algorithm
    /// copies elements around several times it is necessary to track the various state information and affiliations.
    /// For instance it is necessary to find "original" <see cref="Node">nodes</see> and for "original" <see cref="Edge">edges</see> for elements of the "page graph". Furthermore,
    /// <see cref="IElementInfo"/> instances representing the layout information of labels, for instance, have to be annotated to
    /// the original nodes.
    /// </para>
    /// <para>
    /// This class is primarily used to organize all the information between these algorithm steps.
    /// It provides access to methods that maintain state information in one place and is useful to simplify the
    /// algorithm.
    /// </para>
    /// </remarks>
    public class LayoutContext : IElementInfoManager
    {
        private IEdgeMap edgeInfos;
        private INodeMap nodeInfos;
        private ReferenceDictionary nodeLabelInfos;
        private ReferenceDictionary edgeLabelInfos;
        private ReferenceDictionary originalNodes;
        private ReferenceDictionary pageNodes;
        private ReferenceDictionary pageEdges;
        private ReferenceDictionary originalEdges;
        private LayoutGraph currentGraph;
        private ReferenceDictionary sameDataMap;
        private MultiPageLayout multiPageLayout;

        internal LayoutContext(LayoutGraph graph, MultiPageLayout layout)
        {
            multiPageLayout = layout;
            sameDataMap = new ReferenceDictionary();
            nodeInfos = Maps.CreateHashedNodeMap();
            nodeLabelInfos = new ReferenceDictionary();
            originalNodes = new ReferenceDictionary();
            pageNodes = new ReferenceDictionary();
            pageEdges = new ReferenceDictionary();
            GroupingSupport groupingSupport = new GroupingSupport(graph);
            // The node id and node label id providers are used without a null check, so they must
            // be registered. The cluster id provider is optional and gives a null cluster id when
            // missing.
            IDataProvider nodeDataProvider = graph.GetDataProvider(MultiPageLayout.NodeIdDpKey);
            IDataProvider nodeLabelDataProvider = graph.GetDataProvider(MultiPageLayout.NodeLabelIdDpKey);
            IDataProvider clusterIDnodeDataProvider = graph.GetDataProvider(MultiPageLayout.NodeClusterIdDpKey);

            INodeCursor iteratorI = graph.GetNodeCursor();
            while (iteratorI.Ok)
            {
                Node node = iteratorI.Node;
                object id = nodeDataProvider.Get(node);
                // Ids are used as keys. If two nodes share an id, the later one replaces the
                // earlier in this lookup.
                originalNodes[id] = node;
                var ockNodeID = (clusterIDnodeDataProvider == null) ? null : clusterIDnodeDataProvider.Get(node);
                SetInfo(node, new MultiPageLayout.MultiPageNodeInfo(node, id, groupingSupport.IsGroupNode(node), ockNodeID, this));
                
                INodeLabelLayout[] nodeLabels = graph.GetNodeLabelLayout(node);
                for (int i = 0; i < nodeLabels.Length; i++)
                {
                    SetInfo(nodeLabels[i], new MultiPageLayout.NodeLabelInfo(nodeLabels[i], nodeLabelDataProvider.Get(nodeLabels[i])));
                }
                iteratorI.Next();
            }
            // Grouping support is needed only to flag group nodes while building node info. It is
            // disposed before the edges are processed.
            groupingSupport.Dispose();
            edgeInfos = Maps.CreateHashedEdgeMap();
            edgeLabelInfos = new ReferenceDictionary();
            originalEdges = new ReferenceDictionary();

            // As with nodes, the edge id and edge label id providers must be registered.
            IDataProvider edgeDataProvider = graph.GetDataProvider(MultiPageLayout.EdgeIdDpKey);
            IDataProvider edgeLabelDataProvider = graph.GetDataProvider(MultiPageLayout.EdgeLabelIdDpKey);

            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                object edgeId = edgeDataProvider.Get(edge);
                originalEdges[edgeId] = edge;
                // Every original edge starts with type 0 in its info.
                SetInfo(edge, new MultiPageLayout.MultiPageEdgeInfo(edge, edgeId, 0, this));
                IEdgeLabelLayout[] edgeLabels = graph.GetEdgeLabelLayout(edge);
                for (int i = 0; i < edgeLabels.Length; i++)
                {
                    SetInfo(edgeLabels[i], new MultiPageLayout.EdgeLabelInfo(edgeLabels[i], edgeLabelDataProvider.Get(edgeLabels[i])));
                }
                edgeCursor.Next();
            }
        }

        /// <summary>
        /// Creates an edge based on the given source and target.
        /// </summary>
        /// <remarks>
        /// This method is used in all stages of the algorithm to create <see cref="Edge">edges</see> and makes sure
        /// to keep track of affiliations with other already existing elements.
        ///</remarks>
        public virtual Edge CreateEdge(Node source, Node target, Object sameDataElementId)
        {
            // Edges are created in whatever graph SetGraph set last. Before that call, Graph is
            // null.
            Edge edge = Graph.CreateEdge(source, target);
            if (sameDataElementId != null)
            {
                // With a null id the new edge stays unlinked to any original or page element.
                SetSameDataAs(edge, sameDataElementId);
            }
            return edge;
        }

        /// <summary>
        /// Creates a node that represents the given node
        /// </summary>
        /// <remarks>
        /// All information that is usually kept for an <see cref="Node"/> in the LayoutGraph are transfered,
        /// especially layout information for the node itself, and node data provider information.
        /// </remarks>
        public virtual Node CreateNode(Object sameDataElementId)
        {
            Node node = Graph.CreateNode();
            if (sameDataElementId != null)
            {
                SetSameDataAs(node, sameDataElementId);
            }
            return node;
        }

        /// <summary>
        /// Registers a property with the node that adds a node label.
        /// </summary>
        /// <remarks>
        /// From algorithm its internal point of view, this adds the <see cref="INodeLabelLayout"/> to the <see cref="LayoutGraph"/>
        /// representing the copied node or node copy.
        /// </remarks>
        public virtual void AddNodeLabel(INodeLabelLayout label, Node labeledElement)
        {
            // Labels are changed only on a DefaultLayoutGraph. For any other graph type the call
            // does nothing.
            DefaultLayoutGraph labelGraph = labeledElement.Graph as DefaultLayoutGraph;
            if (labelGraph != null)
            {
                INodeLabelLayout[] oldLabels = labelGraph.GetLabelLayout(labeledElement);
                // The label array is rebuilt one element larger, with the new label appended last,
                // so existing label order is kept.
                INodeLabelLayout[] newLabels = new INodeLabelLayout[oldLabels.Length + 1];
                Array.Copy(oldLabels, newLabels, oldLabels.Length);
                newLabels[oldLabels.Length] = label;
                labelGraph.SetLabelLayout(labeledElement, newLabels);
            }
        }

        /// <summary>
        /// Registers a property with the edge that adds a edge label to this edge.
        /// </summary>
        /// <remarks>
        /// From algorithm its internal perspective, this adds the <see cref="IEdgeLabelLayout"/> to
        /// the <see cref="LayoutGraph"/> representing the copied edge or edge copy.
        /// </remarks>
        /// <param name="label">The edge label to add.</param>
        /// <param name="labeledElement">The <see cref="Edge"/> representing the edge the label should be added to.</param>
        /// <seealso cref="T:zaldaNia.Layout.IEdgeLabelLayout"/>
        public virtual void AddEdgeLabel(IEdgeLabelLayout label, Edge labeledElement)
        {
            DefaultLayoutGraph labelGraph = labeledElement.Graph as DefaultLayoutGraph;
            if (labelGraph != null)
            {
                IEdgeLabelLayout[] oldLabels = labelGraph.GetLabelLayout(labeledElement);
                IEdgeLabelLayout[] newLabels = new IEdgeLabelLayout[oldLabels.Length + 1];
                Array.Copy(oldLabels, newLabels, oldLabels.Length);
                newLabels[oldLabels.Length] = label;
                labelGraph.SetLabelLayout(labeledElement, newLabels);
            }
        }

        /// <summary>
        /// De-registers a property with the node that removes a node label.
        /// </summary>
        /// <remarks>
        /// From algorithm its internal point of view, this removes the <see cref="INodeLabelLayout"/> from
        /// the <see cref="LayoutGraph"/> representing the copied node or node copy.
        /// </remarks>
        /// <param name="label">The node label to remove.</param>
        /// <param name="labeledElement">The <see cref="Node"/> representing the node the label should be removed from.</param>
        /// <returns>Whether the node label layout property was actually removed.</returns>
        /// <seealso cref="T:zaldaNia.Layout.INodeLabelLayout"/>
        public virtual bool RemoveNodeLabel(INodeLabelLayout label, Node labeledElement)
        {
            bool removed = false;
            DefaultLayoutGraph labelGraph = labeledElement.Graph as DefaultLayoutGraph;
            if (labelGraph != null)
            {
                INodeLabelLayout[] oldLabels = labelGraph.GetLabelLayout(labeledElement);
                YList remaining = new YList();
                foreach (INodeLabelLayout oldLabel in oldLabels)
                {
                    // Every label equal to the given one is dropped, not just the first. The
                    // result is true if at least one was removed.
                    if (oldLabel.Equals(label))
                    {
                        removed = true;
                    }
                    else
                    {
                        remaining.Add(oldLabel);
                    }
                }
                INodeLabelLayout[] newLabels = new INodeLabelLayout[remaining.Count];
                int index = 0;
                for (ICursor cursor = remaining.Cursor(); cursor.Ok; cursor.Next())
                {
                    newLabels[index++] = (INodeLabelLayout)cursor.Current;
                }
                labelGraph.SetLabelLayout(labeledElement, newLabels);
            }
            return removed;
        }

        /// <summary>
        /// De-registers a property with the edge that removes a edge label to this edge.
        /// </summary>
        /// <remarks>
        /// From algorithm its internal perspective, this removes the <see cref="IEdgeLabelLayout"/> from
        /// the <see cref="LayoutGraph"/> representing the copied edge or edge copy.
        /// </remarks>
        /// <param name="label">The edge label to remove.</param>
        /// <param name="labeledElement">The <see cref="Edge"/> representing the edge the label should be removed from.</param>
        /// <returns>Whether the edge label layout property was actually removed.</returns>
        /// <seealso cref="T:zaldaNia.Layout.IEdgeLabelLayout"/>
        public virtual bool RemoveEdgeLabel(IEdgeLabelLayout label, Edge labeledElement)
        {
            bool removed = false;
            DefaultLayoutGraph labelGraph = labeledElement.Graph as DefaultLayoutGraph;
            if (labelGraph != null)
            {
                IEdgeLabelLayout[] oldLabels = labelGraph.GetLabelLayout(labeledElement);
                YList remaining = new YList();
                foreach (IEdgeLabelLayout oldLabel in oldLabels)
                {
                    if (oldLabel.Equals(label))
                    {
                        removed = true;
                    }
                    else
                    {
                        remaining.Add(oldLabel);
                    }
                }
                IEdgeLabelLayout[] newLabels = new IEdgeLabelLayout[remaining.Count];
                int index = 0;
                for (ICursor cursor = remaining.Cursor(); cursor.Ok; cursor.Next())
                {
                    newLabels[index++] = (IEdgeLabelLayout)cursor.Current;
                }
                labelGraph.SetLabelLayout(labeledElement, newLabels);
            }
            return removed;
        }

        /// <summary>
        /// Relates the given <see cref="Node"/> to the given element from the "page graph" in that this node
        /// is recognized as "copy" of the source element.
        /// </summary>
        /// <remarks>
        /// For elements from the "page graph" it is necessary to locate original "element".
        /// <see cref="MultiPageLayout"/>.
        /// </remarks>
        /// <seealso cref="GetSameDataAs"/>
        internal virtual void SetSameDataAs(Node node, Object sameDataElementId)
        {
            // The direct link is stored first. If the id is not an original, it is then followed
            // further.
            sameDataMap[node] = sameDataElementId;
            if (GetOriginalNode(sameDataElementId) == null)
            {
                // If the id is itself a copy, the link is overwritten with what that copy refers
                // to. Repeating this makes chains of copies end at the original element.
                Object obj2 = GetSameDataAs(sameDataElementId);
                if (obj2 != null)
                {
                    SetSameDataAs(node, obj2);
                }
                else
                {
                    // The end of the chain is a page element, not an original. Its data providers
                    // are copied to the new node.
                    MultiPageLayout.CopyDataProviders(GetPageNode(sameDataElementId), node);
                }
            }
        }

        /// <summary>
        /// Relates the given <see cref="Edge"/> to the given element from the "page graph" in that this edge
        /// is recognized as "copy" of the source element.
        /// </summary>
        /// <remarks>
        /// For elements from the "page graph" it is necessary to locate original "element".
        /// <see cref="MultiPageLayout"/>.
        /// </remarks>
        /// <seealso cref="GetSameDataAs"/>
        internal virtual void SetSameDataAs(Edge edge, Object sameDataElementId)
        {
            sameDataMap[edge] = sameDataElementId;
            // Same chain rule as for nodes: copies of copies are resolved toward the original
            // edge.
            if (GetOriginalEdge(sameDataElementId) == null)
            {
                Object obj2 = GetSameDataAs(sameDataElementId);
                if (obj2 != null)
                {
                    SetSameDataAs(edge, obj2);
                }
                else
                {
                    MultiPageLayout.CopyDataProviders(GetPageEdge(sameDataElementId), edge);
                }
            }
        }

        /// <summary>
        /// Retrieves the "original element" or the element that is represented by the element with the given id.
        /// </summary>
        internal virtual Object GetSameDataAs(Object id)
        {
            // Returns null for an id that was never linked.
            return sameDataMap[id];
        }

        /// <summary>
        /// Returns the currently used associated <see cref="LayoutGraph"/>.
        /// </summary>
        public virtual LayoutGraph Graph
        {
            get { return currentGraph; }
        }

        /// <summary>
        /// Returns the associated layout algorithm instance.
        /// </summary>
        public virtual MultiPageLayout Layout
        {
            get
            {
                return multiPageLayout;
            }
        }

        /// <summary>
        /// Sets the <see cref="LayoutGraph"/> instance used by this context.
        /// </summary>
        internal virtual void SetGraph(LayoutGraph graph)
        {
            // Must be called before CreateNode or CreateEdge, which create elements in this graph.
            currentGraph = graph;
        }

        /// <summary>
        /// Annotates identification information used to match copies on the page graph with copies in the "node graph".
        /// </summary>
        internal virtual void SetId(Node node, Object id)
        {
            // A later call with the same id replaces the earlier node. Only one page copy per id
            // is kept.
            pageNodes[id] = node;
        }

        /// <summary>
        /// Annotates identification information used to match copies on the page graph with copies in the "edge graph".
        /// </summary>
        internal virtual void SetId(Edge edge, Object id)
        {
            pageEdges[id] = edge;
        }

        /// <summary>
        /// Gets the corresponding copy for the given id.
        /// </summary>
        public virtual Node GetPageNode(Object id)
        {
            return (Node)pageNodes[id];
        }

        /// <summary>
        /// Gets the corresponding copy for the given id.
        /// </summary>
        public virtual Edge GetPageEdge(Object id)
        {
            return (Edge)pageEdges[id];
        }

        /// <summary>
        /// Gets the identification information stored for the given node.
        /// </summary>
        internal virtual Object GetId(Node node)
        {
            // Null is returned both for a null node and for a node without registered info.
            if (node == null)
            {
                return null;
            }
            INodeInfo nodeInfo = GetNodeInfo(node);
            if (nodeInfo != null)
            {
                return nodeInfo.Id;
            }
            return null;
        }


        /// <summary>
        /// Gets the original node belonging to the given id.
        /// </summary>
        public virtual Node GetOriginalNode(Object id)
        {
            // A null id returns null instead of being used as a key.
            if (id == null)
            {
                return null;
            }
            return (Node)originalNodes[id];
        }

        /// <summary>
        /// Gets the original edge belonging to the given id.
        /// </summary>
        public virtual Edge GetOriginalEdge(Object id)
        {
            if (id == null)
            {
                return null;
            }
            return (Edge)originalEdges[id];
        }

        /// <summary>
        /// Implementation of <see cref="IElementInfoManager.GetEdgeLabelInfo"/>
        /// </summary>
        public virtual IEdgeLabelInfo GetEdgeLabelInfo(IEdgeLabelLayout edgeLabelLayout)
        {
            if (edgeLabelInfos != null)
            {
                return (IEdgeLabelInfo)edgeLabelInfos[edgeLabelLayout];
            }
            return null;
        }

        /// <summary>
        /// Implementation of <see cref="IElementInfoManager.GetNodeLabelInfo"/>
        /// </summary>
        public virtual INodeLabelInfo GetNodeLabelInfo(INodeLabelLayout nodeLabelLayout)
        {
            if (nodeLabelInfos != null)
            {
                return (INodeLabelInfo)nodeLabelInfos[nodeLabelLayout];
            }
            return null;
        }

        /// <summary>
        /// Annotates some information to the given node label.
        /// </summary>
        internal virtual void SetInfo(INodeLabelLayout label, INodeLabelInfo info)
        {
            if (nodeLabelInfos != null)
            {
                nodeLabelInfos[label] = info;
            }
        }

        /// <summary>
        /// Annotates some information to the given edge label.
        /// </summary>
        internal virtual void SetInfo(IEdgeLabelLayout label, IEdgeLabelInfo info)
        {
            if (edgeLabelInfos != null)
            {
                edgeLabelInfos[label] = info;
            }
        }

        /// <summary>
        /// Annotates some information to the given edge.
        /// </summary>
        internal virtual void SetInfo(Edge edge, IEdgeInfo info)
        {
            if (edgeInfos != null)
            {
                edgeInfos.Set(edge, info);
            }
        }

        /// <summary>
        /// Annotates some information to the given node.
        /// </summary>
        internal virtual void SetInfo(Node node, INodeInfo info)
        {
            if (nodeInfos != null)
            {
                nodeInfos.Set(node, info);
            }
        }

        /// <summary>
        /// Implementation of <see cref="IElementInfoManager.GetNodeInfo"/>
        /// </summary>
        public virtual INodeInfo GetNodeInfo(Node node)
        {
            if (nodeInfos != null)
            {
                return (INodeInfo)nodeInfos.Get(node);
            }
            return null;
        }


        /// <summary>
        /// Implementation of <see cref="IElementInfoManager.GetEdgeInfo"/>
        /// </summary>
        public virtual IEdgeInfo GetEdgeInfo(Edge edge)
        {
            if (edgeInfos != null)
            {
                return (IEdgeInfo)edgeInfos.Get(edge);
            }
            return null;
        }
    }
}
