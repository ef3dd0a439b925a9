using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout
{
    public class TemporaryGroupNodeInsertionStage : LayoutStageBase
    {
        private OverlayDataProvider nodeGroupDp;
        private OverlayDataProvider nodeParentIdsDp;
        private NodeIdProviderOverride nodeIdsDp;
        private OverlayDataProvider groupNodeLayoutDp;
        private GroupingSupport groupingSupport;

        /// <summary>
        /// Provides <see cref="Algorithms.IDataProvider"/> instances that associate nodes with
        /// a marker object such that all nodes that map to the same marker object should be
        /// laid out as a connected component.
        /// </summary>
        public static readonly Algorithms.NodeDpKey<object> ComponentIdDpKey =
                new Algorithms.NodeDpKey<object>(typeof(TemporaryGroupNodeInsertionStage),
                                                           "ComponentIdDpKey");
        /// <summary>
        /// Provides an instance of <see cref="ILayoutAlgorithm"/> for nodes whose connected component get a node group
        /// substituting node by means of the <see cref="TemporaryGroupNodeInsertionStage"/>. The <see cref="RecursiveGroupLayout"/>
        /// will consider all non-null provider values when determining which layout algorithm is to be used to layout a group
        /// substituted by its core layout algorithm.
        /// </summary>
        public static readonly Algorithms.NodeDpKey<ILayoutAlgorithm> ComponentLayoutAlgorithmDpKey =
                new Algorithms.NodeDpKey<ILayoutAlgorithm>(typeof(TemporaryGroupNodeInsertionStage), "ComponentLayoutAlgorithmDpKey");

        /// <inheritdoc/>
        public TemporaryGroupNodeInsertionStage(ILayoutAlgorithm core = null) : base(core) { }

        /// <inheritdoc/>
        public override void ApplyLayout(LayoutGraph graph) {
            // Without component ids, or with no node that has one, the core layout runs on the
            // graph unchanged.
            Algorithms.IDataProvider componentIdDp = graph.GetDataProvider(ComponentIdDpKey);
            if (componentIdDp == null) {
                ApplyLayoutCore(graph);
                return;
            }
            ComponentData[] descriptors = CollectComponents(graph, componentIdDp);
            if (descriptors == null || descriptors.Length == 0) {
                // nothing to do
                ApplyLayoutCore(graph);
                return;
            }

            // now create a group node for each component
            Algorithms.IDataProvider componentLayoutDp = graph.GetDataProvider(ComponentLayoutAlgorithmDpKey);
            if (componentLayoutDp != null) {
                // ensure that layout stage gets called for components
                groupNodeLayoutDp = new OverlayDataProvider(graph, RecursiveGroupLayout.GroupNodeLayoutDpKey);
                graph.AddDataProvider(RecursiveGroupLayout.GroupNodeLayoutDpKey, groupNodeLayoutDp);
            }
            for (int i = 0; i < descriptors.Length; ++i) {
                ComponentData d = descriptors[i];
                // create a group node for this component
                Algorithms.Node node = graph.CreateNode();
                // The temporary group node needs a size before layout; 1 by 1 is enough, as it is
                // removed again afterwards.
                graph.SetSize(node, 1, 1);
                d.groupNode = node;
                // Marking the new node as a group through the overlay leaves the group provider
                // the caller supplied untouched.
                nodeGroupDp.SetOverrideBool(node, true);
                // all nodes belonging to this component are supposed to share the same
                // parent node, so find that parent node using the first node of the component.
                Algorithms.NodeList componentNodes = d.componentNodes;
                object componentId = componentIdDp.Get(componentNodes.FirstNode());
                Algorithms.Node component_parent = null;
                if (groupingSupport != null) {
                    Algorithms.INodeCursor nc = componentNodes.Nodes();
                    for (; nc.Ok; nc.Next()) {
                        Algorithms.Node nd = groupingSupport.GetParent(nc.Node);
                        // The first parent whose component id differs from this component's is
                        // taken as the outer level, and the temporary group node is placed under
                        // it.
                        if (!componentId.Equals(componentIdDp.Get(nd))) {
                            component_parent = nd;
                            break;
                        }
                    }
                }
                if (component_parent != null) {
                    // if the component nodes are on the same hierarchy level, assign temporary node as
                    // parent to that original level
                    nodeParentIdsDp.SetOverrideValue(node, nodeIdsDp.Get(component_parent));
                }
                // use the layout algorithm of the first component node that specifies one
                ILayoutAlgorithm empty_core = null;
                Algorithms.INodeCursor nc2 = componentNodes.Nodes();
                for (; nc2.Ok; nc2.Next()) {
                    Algorithms.Node nd = nc2.Node;
                    // A component node whose parent has the same component id stays under that
                    // parent; only nodes at the component's top level are moved into the temporary
                    // group node.
                    if (!IsChildOfParentWithComponentId(nd, groupingSupport, componentIdDp)) {
                        // The temporary node itself is used as its parent id, and
                        // NodeIdProviderOverride falls back to the node itself when the original
                        // provider has no id for it.
                        nodeParentIdsDp.SetOverrideValue(nd, node);
                    }
                    if (componentLayoutDp != null && empty_core == null) {
                        ILayoutAlgorithm emptyLayout = (ILayoutAlgorithm) componentLayoutDp.Get(nd);
                        if (emptyLayout != null) {
                            empty_core = emptyLayout;
                        }
                    }
                }
                if (empty_core != null) {
                    // remember what layout to use for this component
                    groupNodeLayoutDp.SetOverrideValue(node, empty_core);
                }
            }

            // The core layout runs while the temporary group nodes exist, so each component is
            // laid out as one group.
            ApplyLayoutCore(graph);

            for (int i = 0; i < descriptors.Length; ++i) {
                ComponentData d = descriptors[i];
                // remove temporary group node
                graph.RemoveNode(d.groupNode);
            }

            Cleanup();
        }

        private static bool IsChildOfParentWithComponentId(Algorithms.Node node,
                GroupingSupport groupingSupport, Algorithms.IDataProvider componentIdParent) {

            if (groupingSupport != null) {
                Algorithms.Node parent = groupingSupport.GetParent(node);
                if (parent != null) {// if there is an original parent
                    // if all nodes that belong to the same component are on the same original hierarchy level, no temporary
                    // parent should be introduced and the original parent id should instead be assigned to all
                    // component nodes.
                    object component_id = componentIdParent.Get(node);
                    if (component_id != null) {
                        object component_parent_id = componentIdParent.Get(parent);
                        // The ids are compared with Equals, not by reference.
                        if (component_parent_id != null &&
                                component_parent_id.Equals(component_id)) {
                            // parent is the sought node level
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Every override is put back, or its key removed when there was none before, and the
        /// fields are cleared so the stage can run again.
        /// </summary>
        private void Cleanup() {
            if (groupingSupport != null) {
                groupingSupport.Dispose();
            }

            if (nodeGroupDp != null) nodeGroupDp.RestoreBaseProvider();
            if (nodeParentIdsDp != null) nodeParentIdsDp.RestoreBaseProvider();
            if (nodeIdsDp != null) nodeIdsDp.RestoreNodeIdProvider();
            if (groupNodeLayoutDp != null) groupNodeLayoutDp.RestoreBaseProvider();

            groupingSupport = null;
            nodeGroupDp = null;
            nodeParentIdsDp = null;
            nodeIdsDp = null;
            groupNodeLayoutDp = null;
        }

        private ComponentData[] CollectComponents(LayoutGraph layoutGraph, Algorithms.IDataProvider componentIdDp) {
            HashMap map = new HashMap();
            ObjectArrayList componentIds = new ObjectArrayList();
            for (Algorithms.INodeCursor nc = layoutGraph.GetNodeCursor(); nc.Ok; nc.Next()) {
                Algorithms.Node nd = nc.Node;
                object marker = componentIdDp.Get(nd);
                if (marker != null) {
                    Algorithms.NodeList nodes = null;
                    if (!map.ContainsKey(marker)) {
                        nodes = new Algorithms.NodeList();
                        map[marker] = nodes;
                        componentIds.Add(marker);
                    }
                    else {
                        nodes = (Algorithms.NodeList) map[marker];
                    }
                    nodes.Add(nd);
                }
            }
            // Returning null before any provider is replaced means ApplyLayout then runs the core
            // layout with nothing to restore.
            if (componentIds.IsEmpty()) {
                return null;
            }
            if (GroupingSupport.IsGrouped(layoutGraph)) {
                groupingSupport = new GroupingSupport(layoutGraph);
            }
            nodeGroupDp = new OverlayDataProvider(layoutGraph, GroupingKeys.GroupDpKey);
            layoutGraph.AddDataProvider(GroupingKeys.GroupDpKey, nodeGroupDp);
            nodeParentIdsDp = new OverlayDataProvider(layoutGraph, GroupingKeys.ParentNodeIdDpKey);
            layoutGraph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, nodeParentIdsDp);
            nodeIdsDp = new NodeIdProviderOverride(layoutGraph, layoutGraph.GetDataProvider(GroupingKeys.NodeIdDpKey));
            layoutGraph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIdsDp);
            ComponentData[] descriptors = new ComponentData[componentIds.Count];
            for (int i = 0; i < componentIds.Count; ++i) {
                object componentId = componentIds[i];
                Algorithms.NodeList componentNodes = (Algorithms.NodeList) map[componentId];
                descriptors[i] = new ComponentData(componentNodes);

                // make sure that all nodes in one component are on the same original hierarchy level
                // and vice versa make sure that nodes with same component id are on same original hierarchy
                Algorithms.NodeList replacementGroups = new Algorithms.NodeList();
                Algorithms.Node parentOfComponentsChildren = null;
                if (groupingSupport != null) {
                    Algorithms.INodeCursor nc = componentNodes.Nodes();
                    for (; nc.Ok; nc.Next()) {
                        Algorithms.Node node = nc.Node;
                        Algorithms.Node nodeChildsOriginalParent = groupingSupport.GetParent(node);
                        // Parents in the same component count as inside it; all other parents of a
                        // component must be one node, or the input is rejected.
                        if (!componentId.Equals(componentIdDp.Get(nodeChildsOriginalParent))) {
                            if (parentOfComponentsChildren == null) {
                                parentOfComponentsChildren = nodeChildsOriginalParent;
                            } else if (parentOfComponentsChildren != nodeChildsOriginalParent) {
                                throw new System.ArgumentException("Nodes of component must be on same original hierarchy level.");
                            }
                        }

                        if (groupingSupport.IsGroupNode(node)) {
                            replacementGroups.Add(node);
                        }
                    }
                }
                if (!replacementGroups.IsEmpty() && groupingSupport != null) {
                    // check that all children of these original groups are in same component
                    Algorithms.INodeCursor nc = replacementGroups.Nodes();
                    for (; nc.Ok; nc.Next()) {
                        Algorithms.Node groupNode = nc.Node;
                        object component_id = componentIdDp.Get(groupNode);
                        Algorithms.INodeCursor nc2 = groupingSupport.GetDescendants(groupNode).Nodes();
                        for (; nc2.Ok; nc2.Next()) {
                            Algorithms.Node descendant = nc2.Node;
                            // An original group node may join a component only when all its
                            // descendants share the same component id.
                            if (!component_id.Equals(componentIdDp.Get(descendant))) {
                                throw new System.ArgumentException("Original group node is assigned to component but not all descendant nodes are in the same component.");
                            }
                        }
                    }
                }
                else {
                    // make sure that all nodes in same component are on same original level
                    object parent_id = nodeParentIdsDp.Get(componentNodes.FirstNode());
                    Algorithms.INodeCursor nc = componentNodes.Nodes();
                    for (; nc.Ok; nc.Next()) {
                        if (parent_id != nodeParentIdsDp.Get(nc.Node)) {
                            throw new System.ArgumentException("Nodes with same component Id need to be in same original group node.");
                        }
                    }
                }
            }
            return descriptors;
        }


        /// <summary>
        /// Contains information about a component, i.e. the nodes that are
        /// tagged with the same ID and the temporary group node created for them.
        /// </summary>
        private class ComponentData
        {
            public ComponentData(Algorithms.NodeList componentNodes) {
                this.componentNodes = componentNodes;
            }

            internal Algorithms.Node groupNode;
            internal Algorithms.NodeList componentNodes;
        }

        private class NodeIdProviderOverride : Algorithms.Util.DataProviderAdapter
        {
            readonly Algorithms.Graph graph;
            Algorithms.IDataProvider origNodeIdsDp;
            internal NodeIdProviderOverride(Algorithms.Graph layoutGraph, Algorithms.IDataProvider origNodeIdsDp) {
                graph = layoutGraph;
                this.origNodeIdsDp = origNodeIdsDp;
            }

            internal virtual void RestoreNodeIdProvider() {
                if (origNodeIdsDp != null) {
                    graph.AddDataProvider(GroupingKeys.NodeIdDpKey, origNodeIdsDp);
                }
                else {
                    graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
                }
            }

            public override object Get(object dataHolder) {
                object nodeId = origNodeIdsDp != null ? origNodeIdsDp.Get(dataHolder) : null;
                // Nodes with no id from the original provider use themselves as their id, so
                // temporary nodes can be named as parents.
                return nodeId != null ? nodeId : dataHolder;
            }
        }

        private class OverlayDataProvider : Algorithms.Util.DataProviderAdapter
        {
            Algorithms.Graph graph;
            readonly object key;
            readonly Algorithms.INodeMap nodeMap;
            readonly Algorithms.IDataProvider origDp;

            internal OverlayDataProvider(Algorithms.Graph graph, object key) {
                this.graph = graph;
                this.key = key;
                origDp = graph.GetDataProvider(key);
                nodeMap = graph.CreateNodeMap();
            }

            internal virtual void RestoreBaseProvider() {
                // The overlay's node map is disposed here, so this must be called exactly once per
                // overlay.
                graph.DisposeNodeMap(nodeMap);
                if (origDp != null) {
                    graph.AddDataProvider(key, origDp);
                }
                else {
                    graph.RemoveDataProvider(key);
                }
            }

            public override object Get(object dataHolder) {
                if (origDp != null) {
                    object temp = nodeMap.Get(dataHolder);
                    // An override wins over the original value; a null override falls back to the
                    // original provider.
                    return temp != null ? temp : origDp.Get(dataHolder);
                }
                return nodeMap.Get(dataHolder);

            }
            public override bool GetBool(object dataHolder) {
                if (origDp != null) {
                    // A bool override counts only when the map holds a non-null entry for the
                    // node, otherwise the original provider answers.
                    return nodeMap.Get(dataHolder) != null ? nodeMap.GetBool(dataHolder) : origDp.GetBool(dataHolder);
                }
                return nodeMap.GetBool(dataHolder);
            }
            public virtual void SetOverrideValue(object dataHolder, object value) {
                nodeMap.Set(dataHolder, value);
            }
            public virtual void SetOverrideBool(object dataHolder, bool value) {
                nodeMap.SetBool(dataHolder, value);
            }
        }
    }
}
