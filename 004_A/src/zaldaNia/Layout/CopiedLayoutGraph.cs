/*
 * Builds a separate LayoutGraph that mirrors an original graph, given as an IGraphAdapter plus an
 * ILayoutProvider, so layout can run on the copy and the results can be written back later. The
 * constructor copies the nodes first and then the edges, each with new layout and label objects,
 * and records two-way mappings between copies and originals in node maps, edge maps and
 * dictionaries. Data providers of the original are registered again on the copy through wrapper
 * classes, which translate a copied node, edge or label into its original before reading or
 * writing. SyncStructure reconciles added and removed elements. CommitLayoutToOriginalGraph pushes
 * node boxes, edge paths and label boxes back along the same mappings. A nested label factory
 * keeps label arrays and owners in this class's own maps and orders inserted labels by the order
 * of their originals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout
{

    /// <summary>
    /// Convenience class for managing layout on a copy of a graph.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Instances of this class are intended for maintaining a copy
    /// of an original graph and related layout information.
    /// The algorithms are then executed with respect to this inner copy 
    /// leaving the original graph unchanged until the computation
    /// has finished. In a postprocessing step, the results can be copied
    /// to the original graph by a call of <see cref="CommitLayoutToOriginalGraph"/>.
    /// </para>    
    /// <para>
    /// The structure of the copied graph can be synchronized with the original graph by means 
    /// of a call to <see cref="SyncStructure"/>.
    /// </para>
    /// <para>
    /// The data providers of the original graph are mapped so that their data can be accessed from
    /// the copied graph.
    /// </para>
    /// </remarks>
    public class CopiedLayoutGraph : LayoutGraph
    {

        /// <summary>
        /// Runtime type of the node map that a plain Graph creates. CopyDataProviders compares
        /// provider types against it exactly, so a subclass of that type does not match.
        /// </summary>
        private static readonly Type NODE_MAP_TYPE;
        /// <summary>
        /// Edge map counterpart of NODE_MAP_TYPE, filled by the static constructor and compared the
        /// same way.
        /// </summary>
        private static readonly Type EDGE_MAP_TYPE;

        // layouts of the nodes and edges of this graph (inner copy)
        private INodeMap defaultNodeMap;
        /// <summary>
        /// Holds the IEdgeLayout of each copied edge. GetLayout stores an empty EdgeLayout on first
        /// access when none was stored.
        /// </summary>
        private IEdgeMap defaultEdgeMap;

        // label layouts of the nodes and edges of the inner copy and the owners of these label layouts
        internal INodeMap NodeLabelLayouts;
        /// <summary>
        /// Each entry is an IEdgeLabelLayout array. GetLabelLayout stores an empty array for edges
        /// that have none, and the label factory replaces the array when a label is inserted.
        /// </summary>
        internal IEdgeMap EdgeLabelLayouts;
        /// <summary>
        /// Maps each copied node label layout to its copied node. GetOwner and the factory's
        /// duplicate check read it, so a label must be registered here before GetOwner can find it.
        /// </summary>
        internal IDictionary<object, object> NodeLabelOwners;
        /// <summary>
        /// Edge label counterpart of NodeLabelOwners, filled by CreateEdge and by the label
        /// factory.
        /// </summary>
        internal IDictionary<object, object> EdgeLabelOwners;

        /// <summary>
        /// Maps each copied node to its original node. The data wrappers, id providers and commit
        /// step all resolve originals through it, and nodes created without an original have no
        /// entry.
        /// </summary>
        private INodeMap innerNodeOriginalNodeMap;
        /// <summary>
        /// Maps each copied node label layout to the original label it was built from. Labels added
        /// later through the factory have no entry here, so commit skips them.
        /// </summary>
        internal IDictionary<object, object> OriginalNodeLabels;

        /// <summary>
        /// Maps each copied edge to its original edge; it is the edge counterpart of
        /// innerNodeOriginalNodeMap.
        /// </summary>
        private IEdgeMap innerEdgeOriginalEdgeMap;
        /// <summary>
        /// Maps each copied edge label layout to its original label layout and is filled by
        /// CreateEdge.
        /// </summary>
        internal IDictionary<object, object> OriginalEdgeLabels;

        /// <summary>
        /// Reverse lookup keyed by original objects. It holds both original nodes and original
        /// edges, each mapped to its copy, and GetCopiedNode, GetCopiedEdge, CreateEdge and
        /// OriginalLayoutView all read this one dictionary.
        /// </summary>
        private IDictionary<object, object> innerOriginalNodeMap;

        // original layout graph
        private IGraphAdapter originalGraph;
        /// <summary>
        /// Source of the original node, edge and label layouts. CreateNode and CreateEdge read from
        /// it, and CommitLayoutToOriginalGraph writes into the layouts it returns.
        /// </summary>
        internal ILayoutProvider originalLayout;

        /// <summary>
        /// Creates a throwaway Graph only to learn the concrete types its CreateNodeMap and
        /// CreateEdgeMap return, and disposes each map right after reading its type.
        /// </summary>
        static CopiedLayoutGraph()
        {
            // get types of NodeMap and EdgeMap of a default graph implementation
            Graph g = new Graph();
            INodeMap nm = g.CreateNodeMap();
            NODE_MAP_TYPE = nm.GetType();
            g.DisposeNodeMap(nm);
            IEdgeMap em = g.CreateEdgeMap();
            EDGE_MAP_TYPE = em.GetType();
            g.DisposeEdgeMap(em);
        }

        ///<summary>Create a new instance of this class with an independent copy of the specified graph and layout information.</summary>
        ///<param name="graph">The graph to be copied</param>
        public CopiedLayoutGraph(LayoutGraph graph) :
            this(graph, graph)
        {

        }

        ///<summary>Create a new <c>CopiedLayoutGraph</c> instance with an inner copy of the given data.</summary>
        ///<param name="originalGraph">The original graph structure and user data.</param>
        ///<param name="originalLayout">The original graph's layout data (labels, etc.)</param>
        ///<exclude/>
        internal CopiedLayoutGraph(IGraphAdapter originalGraph, ILayoutProvider originalLayout)
            : this(originalGraph, originalLayout, true)
        {
        }

        ///<summary>Create a new <c>CopiedLayoutGraph</c> instance with an inner copy of the given data.</summary>
        ///<param name="originalGraph">The original graph structure and user data.</param>
        ///<param name="originalLayout">The original graph's layout data (labels, etc.)</param>
        ///<param name="copyDataProviders">whether to copy all data providers in the source graph in the copy.</param>
        ///<exclude/>
        internal CopiedLayoutGraph(IGraphAdapter originalGraph, ILayoutProvider originalLayout, bool copyDataProviders)
        {
            // The owner dictionaries, original-label dictionaries and all maps are created before
            // any element is copied, because CreateNode and CreateEdge write into every one of
            // them.
            NodeLabelOwners = new HashMap();
            EdgeLabelOwners = new HashMap();
            this.originalGraph = originalGraph;
            this.originalLayout = originalLayout;
            defaultNodeMap = CreateNodeMap();
            NodeLabelLayouts = CreateNodeMap();
            defaultEdgeMap = CreateEdgeMap();
            EdgeLabelLayouts = CreateEdgeMap();

            innerNodeOriginalNodeMap = CreateNodeMap();
            innerEdgeOriginalEdgeMap = CreateEdgeMap();
            OriginalNodeLabels = new HashMap();
            OriginalEdgeLabels = new HashMap();

            innerOriginalNodeMap = new HashMap();

            // copy nodes
            copyNodes(originalGraph);
            // copy edges
            CopyEdges(originalGraph);
            // Nodes are copied before edges because CreateEdge finds its endpoints through
            // innerOriginalNodeMap. With copyDataProviders false, no provider of the original is
            // registered here until PrepareForLayout or ApplyPreferredPlacements is called.
            if (copyDataProviders)
            {
                // copy data providers
                ApplyPreferredPlacements(null);
            }
        }

        /// <summary>
        /// Passes the same key straight on to ApplyPreferredPlacements.
        /// </summary>
        internal void PrepareForLayout(IEdgeLabelLayoutDpKey<PreferredPlacementDescriptor> preferredPlacementDescriptorsKey) { ApplyPreferredPlacements(preferredPlacementDescriptorsKey); }

        /// <summary>
        /// Registers a wrapper for every provider of the original graph. It then sets the node and
        /// edge id keys to providers that answer with the original's id, or with the original
        /// element itself when the original graph has no id provider under that key. When a key is
        /// given, each copied edge label gets the descriptor that the provider under that key
        /// returns for it. Labels for which that provider returns null keep their current
        /// descriptor.
        /// </summary>
        internal void ApplyPreferredPlacements(IEdgeLabelLayoutDpKey<PreferredPlacementDescriptor> preferredPlacementDescriptorsKey)
        {
            CopyDataProviders(originalGraph);

            // add data providers for NODE_ID and EDGE_ID
            IDataProvider nodeIdDp = originalGraph.GetDataProvider(LayoutKeys.NodeIdDpKey);
            AddDataProvider(LayoutKeys.NodeIdDpKey, new NodeIdProvider(this, nodeIdDp));

            IDataProvider edgeIdDp = originalGraph.GetDataProvider(LayoutKeys.EdgeIdDpKey);
            AddDataProvider(LayoutKeys.EdgeIdDpKey, new EdgeIdProvider(this, edgeIdDp));

            // special case: copy only PPLE descriptor for edge label layouts
            if (preferredPlacementDescriptorsKey != null)
            {
                // This reads the provider registered on the copy, which is normally one of the
                // wrappers added above. An OriginalDataProvider wrapper resolves a copied edge
                // label to its original label through OriginalEdgeLabels before asking the
                // original provider.
                IDataProvider @in = GetDataProvider(preferredPlacementDescriptorsKey);
                if (@in != null)
                {
                    foreach (zaldaNia.Algorithms.Edge ce in Edges)
                    {
                        foreach (IEdgeLabelLayout ll in GetEdgeLabelLayout(ce))
                        {
                            PreferredPlacementDescriptor ppd = @in.Get(ll) as PreferredPlacementDescriptor;
                            // Only labels of the concrete EdgeLabelLayout type can take the
                            // descriptor; labels of any other implementation are left as they are.
                            EdgeLabelLayout copiedLabel = ll as EdgeLabelLayout;
                            if (ppd != null && copiedLabel != null)
                            {
                                copiedLabel.SetPreferredPlacementDescriptor(ppd);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps every provider of the given graph under the same key on this graph and picks the
        /// wrapper by the provider's type. The exact default node map type gets NodeMapAdapter and
        /// the exact default edge map type gets EdgeMapAdapter. Any other provider that also
        /// accepts data gets OriginalDataAcceptor, and the rest get the read-only
        /// OriginalDataProvider. Each wrapper keeps the original provider and translates holders at
        /// the time of each call, so elements copied later are resolved as well.
        /// </summary>
        private void CopyDataProviders(IGraphAdapter graph)
        {
            object[] keys = graph.DataProviderKeys;
            for(int i = 0; i < keys.Length; ++i)
            {
                IDataProvider dataprovider = graph.GetDataProvider(keys[i]);
                if (dataprovider.GetType().Equals(NODE_MAP_TYPE))
                {
                    AddDataProvider(keys[i], new NodeMapAdapter(this, (INodeMap) dataprovider));         
                } 
                else
                {
                    if (dataprovider.GetType().Equals(EDGE_MAP_TYPE))
                    {
                        AddDataProvider(keys[i], new EdgeMapAdapter(this, (IEdgeMap) dataprovider));
                    } 
                    else
                    {
                        if (dataprovider is IDataAcceptor)
                        {
                            AddDataProvider(keys[i], new OriginalDataAcceptor(this, dataprovider));
                        } 
                        else
                        {
                            AddDataProvider(keys[i], new OriginalDataProvider(this, dataprovider));                    
                        }    
                    }           
                }
            }
        }

        private void CopyEdges(IGraphAdapter graph)
        {
            // Visits every original edge through the adapter's iterator and copies it with
            // CreateEdge(object).
            IToggleable edgeIterator = CollectionExtensions.EdgeObjectIterator(graph);
            while (edgeIterator.IsEnabled())
            {
                CreateEdge(edgeIterator.GetValue());
            }
        }

        ///<summary>Create a copy of the given edge in this graph.</summary>
        ///<param name="originalEdge">the edge of the original graph to copy to this graph</param>
        ///<returns>an edge that is the copy of the given originalEdge</returns>
        public virtual zaldaNia.Algorithms.Edge CreateEdge(object originalEdge)
        {
            // Both endpoints must already have copies in innerOriginalNodeMap. This is why nodes
            // are copied first and why SyncStructure handles nodes before edges.
            zaldaNia.Algorithms.Node src = (zaldaNia.Algorithms.Node) innerOriginalNodeMap[originalGraph.GetSource(originalEdge)];
            zaldaNia.Algorithms.Node tgt = (zaldaNia.Algorithms.Node) innerOriginalNodeMap[originalGraph.GetTarget(originalEdge)];
            zaldaNia.Algorithms.Edge copiedEdge = CreateEdge(src, tgt);

            // Set link to original object
            innerEdgeOriginalEdgeMap.Set(copiedEdge, originalEdge);
            // The original edge is stored as a key in the same dictionary that maps original
            // nodes, which is where GetCopiedEdge and OriginalLayoutView look for it.
            innerOriginalNodeMap[originalEdge] = copiedEdge;

            // The copy gets a new EdgeLayout built from the original edge layout and stored in
            // defaultEdgeMap, where GetLayout finds it.
            IEdgeLayout copiedLayout = new EdgeLayout(originalLayout.GetEdgeLayout(originalEdge));
            defaultEdgeMap.Set(copiedEdge, copiedLayout);

            IEdgeLabelLayout[] originalEdgeLabelLayouts = originalLayout.GetEdgeLabelLayout(originalEdge);
            IEdgeLabelLayout[] copiedEdgeLabelLayouts = new IEdgeLabelLayout[originalEdgeLabelLayouts.Length];
            // Each original label gets a fresh EdgeLabelLayout at the same index. It carries a new
            // oriented rectangle built from the original box, plus the original's model parameter,
            // label model and preferred placement descriptor. Each copy is then registered with
            // its owning edge and with its original, so GetOwner, the data wrappers and commit can
            // find them.
            for(int i = 0; i < copiedEdgeLabelLayouts.Length; ++i)
            {
                EdgeLabelLayout copiedLabel = new EdgeLabelLayout();
                copiedLabel.OrientedBox = new YOrientedRectangle(originalEdgeLabelLayouts[i].OrientedBox);
                copiedLabel.ModelParameter = originalEdgeLabelLayouts[i].ModelParameter;
                copiedLabel.SetLabelModel(originalEdgeLabelLayouts[i].LabelModel);
                copiedLabel.SetPreferredPlacementDescriptor(originalEdgeLabelLayouts[i].PreferredPlacementDescriptor);
                copiedEdgeLabelLayouts[i] = copiedLabel;            
                EdgeLabelOwners[copiedEdgeLabelLayouts[i]] = copiedEdge;
                OriginalEdgeLabels[copiedEdgeLabelLayouts[i]] = originalEdgeLabelLayouts[i];
            }
            EdgeLabelLayouts.Set(copiedEdge, copiedEdgeLabelLayouts);
            return copiedEdge;
        }

        private void copyNodes(IGraphAdapter graph)
        {
            // Copies every original node in the order the adapter's iterator yields them.
            IToggleable nodeIterator = CollectionExtensions.NodeObjectIterator(graph);
            while (nodeIterator.IsEnabled())
            {
                CreateNode(nodeIterator.GetValue());
            }
        }

        ///<summary>Create a copy of the given node in this graph.</summary>
        ///<param name="originalNode">the node of the original graph to copy to this graph</param>
        ///<returns>a node that corresponds to the original node</returns>
        public virtual zaldaNia.Algorithms.Node CreateNode(object originalNode)
        {
            // The parameterless CreateNode adds a bare node to this graph; the steps below attach
            // the copy's mappings, layout and labels to it.
            zaldaNia.Algorithms.Node copiedNode = CreateNode();

            // store node mappings in both directions
            innerOriginalNodeMap[originalNode] = copiedNode;
            innerNodeOriginalNodeMap.Set(copiedNode, originalNode);

            // create and store a copied node layout
            defaultNodeMap.Set(copiedNode, new NodeLayout(originalLayout.GetNodeLayout(originalNode)));

            // create and store copied label layouts
            INodeLabelLayout[] originalNodeLabelLayouts = originalLayout.GetNodeLabelLayout(originalNode);
            // Node labels are copied like edge labels but without a preferred placement
            // descriptor. An original node with no labels yields a stored empty array, never a
            // missing entry.
            INodeLabelLayout[] copiedNodeLabelLayouts = new INodeLabelLayout[originalNodeLabelLayouts.Length];
            // copy each label layout
            for(int i = 0; i < copiedNodeLabelLayouts.Length; ++i)
            {
                NodeLabelLayout copiedLabel = new NodeLabelLayout();
                copiedLabel.OrientedBox = new YOrientedRectangle(originalNodeLabelLayouts[i].OrientedBox);
                copiedLabel.ModelParameter = originalNodeLabelLayouts[i].ModelParameter;
                copiedLabel.SetLabelModel(originalNodeLabelLayouts[i].LabelModel);
                
                copiedNodeLabelLayouts[i] = copiedLabel;
                NodeLabelOwners[copiedNodeLabelLayouts[i]] = copiedNode;
                OriginalNodeLabels[copiedNodeLabelLayouts[i]] = originalNodeLabelLayouts[i];
            }

            NodeLabelLayouts.Set(copiedNode, copiedNodeLabelLayouts);

            return copiedNode;
        }

        ///<summary>Synchronize the copy with the original graph.</summary>
        ///<remarks>In detail, the structure of the copied graph is synchronized with the original graph:
        ///elements that were removed from the original graph are removed from the copy and new elements are copied.
        ///Node layouts and edge layouts of existing elements are <b>NOT</b> synchronized. Also provided layout information
        ///such as label candidates are <b>NOT</b> synchronized.
        ///Use method <see cref="ApplyPreferredPlacements"/> for (re-)establishing information
        ///from preferred placement descriptors.
        ///</remarks>
        public virtual void SyncStructure()
        {
            // Nodes are reconciled before edges, so that new original edges whose endpoints are
            // new original nodes find those endpoint copies when CreateEdge runs.
            removeDeletedNodes();
            removeDeletedEdges();
        }

        /// <summary>
        /// Collects every edge currently in the original graph into a set and removes each copied
        /// edge whose original is not in that set. It then copies every original edge that has no
        /// copy, or whose copy no longer belongs to a graph. Copies that survive keep their layouts
        /// and labels unchanged.
        /// </summary>
        private void removeDeletedEdges()
        {
            HashSet touched = new HashSet(EdgeCount);
            IToggleable edgeIterator = CollectionExtensions.EdgeObjectIterator(originalGraph);
            while (edgeIterator.IsEnabled())
            {
                object edge = edgeIterator.GetValue();
                touched.TryAdd(edge);
            }
            for(IEdgeCursor cursor = GetEdgeCursor(); cursor.Ok; cursor.Next())
            {
                zaldaNia.Algorithms.Edge ce = cursor.Edge;
                object oe = GetOriginalEdge(ce);
                if (!touched.Contains(oe))
                {
                    RemoveEdge(ce);
                }
            }
            IToggleable keys = touched.AsObjectCollection();
            while (keys.IsEnabled())
            {
                object okey = keys.GetValue();
                zaldaNia.Algorithms.Edge copiedEdge = GetCopiedEdge(okey);

                // A null result means the original edge was never copied, and a copy with no graph
                // has been removed from this graph. In both cases a fresh copy is made, and the
                // dictionary entry for the original is overwritten by CreateEdge.
                if (copiedEdge == null || copiedEdge.Graph == null)
                {
                    //copy the new
                    CreateEdge(okey);
                }
            }
        }

        /// <summary>
        /// Applies the same three passes as removeDeletedEdges to nodes: gather the current
        /// originals, remove copies whose original has gone, and copy originals that have no live
        /// copy.
        /// </summary>
        private void removeDeletedNodes()
        {
            HashSet touched = new HashSet(NodeCount);
            IToggleable nodeIterator = CollectionExtensions.NodeObjectIterator(originalGraph);
            while (nodeIterator.IsEnabled())
            {
                object node = nodeIterator.GetValue();
                touched.TryAdd(node);
            }
            for(INodeCursor nodeCursor = GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
            {
                zaldaNia.Algorithms.Node copiedNode = nodeCursor.Node;
                object originalNode = GetOriginalNode(copiedNode);
                if (!touched.Contains(originalNode))
                {
                    RemoveNode(copiedNode);
                }
            }
            IToggleable keys = touched.AsObjectCollection();
            while (keys.IsEnabled())
            {
                object okey = keys.GetValue();
                zaldaNia.Algorithms.Node copiedNode = GetCopiedNode(okey);

                if (copiedNode == null || copiedNode.Graph == null)
                {
                    // copy the new nodes
                    CreateNode(okey);
                }

            }
        }

        ///<inheritdoc/>
        public override INodeLayout GetLayout(zaldaNia.Algorithms.Node copiedNode)
        {
            // Creates and stores an empty NodeLayout on first access for a node that has none,
            // such as a node added to this graph without an original, so the result is never null.
            INodeLayout result = (INodeLayout) defaultNodeMap.Get(copiedNode);
            if (result == null)
            {
                result = new NodeLayout();
                defaultNodeMap.Set(copiedNode, result);
            }
            return result;
        }

        ///<inheritdoc/>
        public override IEdgeLayout GetLayout(zaldaNia.Algorithms.Edge copiedEdge)
        {
            // Edge counterpart: an edge without a stored layout receives an empty EdgeLayout,
            // which is kept for later calls.
            IEdgeLayout result = (IEdgeLayout) defaultEdgeMap.Get(copiedEdge);
            if (result == null)
            {
                result = new EdgeLayout();
                defaultEdgeMap.Set(copiedEdge, result);
            }
            return result;
        }

        ///<inheritdoc/>
        public override INodeLabelLayout[] GetLabelLayout(zaldaNia.Algorithms.Node copiedNode)
        {          
            // Returns the stored label array itself, so changes callers make to its elements are
            // seen by later calls. A missing entry is replaced by a stored empty array.
            INodeLabelLayout[] result = (INodeLabelLayout[]) NodeLabelLayouts.Get(copiedNode);
            if (result == null)
            {
                result = new INodeLabelLayout[0];
                NodeLabelLayouts.Set(copiedNode, result);
            }
            return result;
        }

        ///<inheritdoc/>
        public override IEdgeLabelLayout[] GetLabelLayout(zaldaNia.Algorithms.Edge copiedEdge)
        {
            // Same lookup for edges: a missing entry becomes a stored empty array.
            IEdgeLabelLayout[] result = (IEdgeLabelLayout[]) EdgeLabelLayouts.Get(copiedEdge);
            if (result == null)
            {
                result = new IEdgeLabelLayout[0];
                EdgeLabelLayouts.Set(copiedEdge, result);
            }
            return result;
        }

        ///<inheritdoc/>
        public override zaldaNia.Algorithms.Node GetOwner(INodeLabelLayout labelLayout)
        {
            // Looks the label up in the owner dictionary that CreateNode and the label factory
            // fill; a label never registered there has no owner recorded.
            return (zaldaNia.Algorithms.Node) NodeLabelOwners[labelLayout];
        }

        ///<inheritdoc/>
        public override zaldaNia.Algorithms.Edge GetOwner(IEdgeLabelLayout labelLayout)
        {
            // Looks the label up in EdgeLabelOwners, which CreateEdge and the label factory fill.
            return (zaldaNia.Algorithms.Edge) EdgeLabelOwners[labelLayout];
        }
    
        /// <summary>
        /// Builds a new view on each access. The view answers layout queries for original elements
        /// with the copy's layout objects, so code holding original elements can read or change the
        /// copy's current layout.
        /// </summary>
        internal virtual ILayoutProvider LayoutForOriginalGraph => new OriginalLayoutView(this);

        ///<summary> Synchronize the original graph with the copy for
        /// the original graph's layout.</summary>
        ///<remarks>In particular, the node layouts, edge paths and label layouts of the copied graph
        /// are written back to the original graph.
        ///</remarks>
        public virtual void CommitLayoutToOriginalGraph()
        {
            // update node labels and -sizes
            for(INodeCursor nodeCursor = GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
            {
                // Copied nodes without an original are skipped. For the rest, the size is written
                // before the location. Each copied label that has an original label passes on its
                // model parameter, and its oriented box values are adopted by the original. Labels
                // added to the copy later have no original and are not written back.
                zaldaNia.Algorithms.Node copiedNode = nodeCursor.Node;
                object originalNode = innerNodeOriginalNodeMap.Get(copiedNode);
                if (originalNode != null)
                {
                    INodeLayout copiedLayout = GetLayout(copiedNode);
                    if(copiedLayout != null) {
                        // The local named originalLayout is a node layout that hides the field, so
                        // the field is reached through this.
                        INodeLayout originalLayout = this.originalLayout.GetNodeLayout(originalNode);
                        // update size
                        originalLayout.SetSize(copiedLayout.Width, copiedLayout.Height);
                        // update position
                        originalLayout.SetLocation(copiedLayout.X, copiedLayout.Y);
                    }

                    INodeLabelLayout[] copiedLabelLayouts = GetLabelLayout(copiedNode);
                    if(copiedLabelLayouts != null) {
                        for(int j = 0; j < copiedLabelLayouts.Length; ++j)
                        {
                            INodeLabelLayout originalLabelLayout = (INodeLabelLayout) OriginalNodeLabels[copiedLabelLayouts[j]];
                            if (originalLabelLayout != null) {
                                originalLabelLayout.ModelParameter = copiedLabelLayouts[j].ModelParameter;
                                originalLabelLayout.OrientedBox.AdoptValues(copiedLabelLayouts[j].OrientedBox);
                            }
                        }
                    }
                }
            }
            //update edge paths and label layouts
            for(IEdgeCursor edgeCursor = GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
            {
                // Edges follow the same rule: only copies with an original edge are written back,
                // and their end points, bends and label boxes replace the original's.
                zaldaNia.Algorithms.Edge copiedEdge = edgeCursor.Edge;
                object originalEdge = innerEdgeOriginalEdgeMap.Get(copiedEdge);
                if (originalEdge != null)
                {
                    IEdgeLayout copiedEdgeLayout = GetLayout(copiedEdge);

                    if(copiedEdgeLayout != null) {
                        IEdgeLayout origLayout = originalLayout.GetEdgeLayout(originalEdge);
                        // source point
                        origLayout.SourcePoint = copiedEdgeLayout.SourcePoint;
                        // end point
                        origLayout.TargetPoint = copiedEdgeLayout.TargetPoint;

                        // When the bend counts differ, the original's bends are cleared and
                        // rebuilt. For example, 1 bend in the original and 3 in the copy gives
                        // ClearPoints followed by three AddPoint calls. With equal counts, say 2
                        // and 2, each bend is moved in place with SetPoint for indices 0 and 1.
                        if (origLayout.PointCount() != copiedEdgeLayout.PointCount())
                        {
                            // remove old bends
                            origLayout.ClearPoints();
                            // assign new paths
                            for(int j = 0; j < copiedEdgeLayout.PointCount(); ++j)
                            {
                                YPoint p = copiedEdgeLayout.GetPoint(j);
                                origLayout.AddPoint(p.X, p.Y);
                            }
                        } 
                        else
                        {
                            // assign new paths
                            for(int j = 0; j < copiedEdgeLayout.PointCount(); ++j)
                            {
                                YPoint p = copiedEdgeLayout.GetPoint(j);
                                origLayout.SetPoint(j, p.X, p.Y);
                            }
                        }
                    }

                    IEdgeLabelLayout[] copiedLabelLayouts = GetLabelLayout(copiedEdge);
                    if(copiedLabelLayouts != null) {
                        // assign labels
                        for(int j = 0; j < copiedLabelLayouts.Length; ++j)
                        {
                            IEdgeLabelLayout originalLabelLayout = (IEdgeLabelLayout) OriginalEdgeLabels[copiedLabelLayouts[j]];
                            if (originalLabelLayout != null) 
                            {
                                originalLabelLayout.ModelParameter = copiedLabelLayouts[j].ModelParameter;
                                originalLabelLayout.OrientedBox.AdoptValues(copiedLabelLayouts[j].OrientedBox);
                            }
                        }
                    }
                }
            }
        }

        ///<summary>Returns the node of the original graph for the given node in this graph.</summary>
        ///<param name="copiedNode">a node of this graph</param>
        ///<returns>the corresponding node in the original graph</returns>
        public virtual object GetOriginalNode(zaldaNia.Algorithms.Node copiedNode)
        {
            // Other members of this class treat a null result as a copy that has no original.
            return innerNodeOriginalNodeMap.Get(copiedNode);
        }

        ///<summary>Returns the edge of the original graph for the given edge in this graph.</summary>
        ///<param name="copiedEdge">an edge in this graph</param>
        ///<returns>the corresponding edge in the original graph</returns>
        public virtual object GetOriginalEdge(zaldaNia.Algorithms.Edge copiedEdge)
        {
            return innerEdgeOriginalEdgeMap.Get(copiedEdge);
        }

        ///<summary>Returns a node of this graph that represents the original node. </summary>
        ///<param name="originalNode">a node in the original graph  </param>
        ///<returns>a node in the Copy</returns>
        public virtual zaldaNia.Algorithms.Node GetCopiedNode(object originalNode)
        {
            // Reads the shared original-to-copy dictionary. A copy already removed from this graph
            // can still be returned, and SyncStructure detects that case through the copy's Graph
            // property.
            return (zaldaNia.Algorithms.Node) innerOriginalNodeMap[originalNode];
        }

        ///<summary>Return an edge of this graph that represents the original edge.</summary>
        ///<param name="originalEdge">an edge in the original graph</param>
        ///<returns>an edge in the Copy</returns>
        public virtual zaldaNia.Algorithms.Edge GetCopiedEdge(object originalEdge)
        {
            // Uses the same dictionary as GetCopiedNode, since CreateEdge stores original edges in
            // innerOriginalNodeMap alongside original nodes.
            return (zaldaNia.Algorithms.Edge) innerOriginalNodeMap[originalEdge];
        }

        /// <summary>
        /// Gets the original graph, the copied nodes are representing
        /// </summary>
        internal virtual IGraphAdapter OriginalGraph => originalGraph;

        /// <summary>
        /// Gets the original graph's layout information
        /// </summary>
        internal virtual ILayoutProvider OriginalLayout => originalLayout;

        /// <summary>
        /// Id provider for the copy. A copied node is translated to its original, which is either
        /// passed to the original id provider or, when there is none, returned itself as the id.
        /// </summary>
        private sealed class NodeIdProvider : DataProviderAdapter
        {
            
            private readonly IDataProvider inodeDataProvider;
            private readonly CopiedLayoutGraph parent;
            
            internal NodeIdProvider( CopiedLayoutGraph _parent, IDataProvider inodeDataProvider )
            {
                this.parent = _parent;
                this.inodeDataProvider = inodeDataProvider;
            }

            ///<inheritdoc/>
            public override object Get(object nodeDataHolder)
            {
                // Holders that are not nodes, and copied nodes with no original, yield null.
                if (nodeDataHolder is zaldaNia.Algorithms.Node)
                {
                    object originalNode = parent.innerNodeOriginalNodeMap.Get(nodeDataHolder);
                    if (originalNode != null)
                    {
                        if(inodeDataProvider != null) {
                            return inodeDataProvider.Get(originalNode);
                        }
                        return originalNode;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Edge counterpart of NodeIdProvider, resolving through innerEdgeOriginalEdgeMap.
        /// </summary>
        private sealed class EdgeIdProvider : DataProviderAdapter
        {
            
            private readonly IDataProvider edgeDataProvider;
            private readonly CopiedLayoutGraph parent;
            
            internal EdgeIdProvider( CopiedLayoutGraph _parent, IDataProvider edgeDataProvider)
            {
                this.parent = _parent;
                this.edgeDataProvider = edgeDataProvider;
            }

            ///<inheritdoc/>
            public override object Get(object edgeDataHolder)
            {
                if (edgeDataHolder is zaldaNia.Algorithms.Edge)
                {
                    object originalEdge = parent.innerEdgeOriginalEdgeMap.Get(edgeDataHolder);
                    if (originalEdge != null)
                    {
                        if(edgeDataProvider != null) {
                            return edgeDataProvider.Get(originalEdge);
                        }
                        return originalEdge;
                    }
                }
                return null;
            }
        }   
        
        ///<summary>Provides the data of the original graph for the elements of the copied graph.</summary>
        ///<seealso cref="OriginalDataAcceptor"/>
        ///<seealso cref="NodeMapAdapter"/>
        ///<seealso cref="EdgeMapAdapter"/>
        internal class OriginalDataProvider : IDataProvider
        {
            /// <summary>
            /// The original graph's provider; every read goes to it after the holder has been
            /// translated.
            /// </summary>
            internal IDataProvider SourceProvider;
            private readonly CopiedLayoutGraph copiedLayoutGraph;

            internal OriginalDataProvider(CopiedLayoutGraph copiedLayoutGraph, IDataProvider sourceProvider)
            {
                this.copiedLayoutGraph = copiedLayoutGraph;
                this.SourceProvider = sourceProvider;
            }

            ///<inheritdoc/>
            public virtual object Get(object dataHolder)
            {
                // A holder whose translation is null, such as a copied node without an original,
                // reads as null without consulting the source provider.
                object originalDataHolder = ResolveOriginal(dataHolder);
                if(originalDataHolder != null) {
                    return SourceProvider.Get(originalDataHolder);
                }
                return null;
            }

            ///<inheritdoc/>
            public virtual int GetInt(object dataHolder)
            {
                // Holders that cannot be resolved read as 0 here, as 0 in GetDouble and as false
                // in GetBool.
                object originalDataHolder = ResolveOriginal(dataHolder);
                if(originalDataHolder != null) {
                    return SourceProvider.GetInt(originalDataHolder);
                }
                return 0;
            }

            ///<inheritdoc/>
            public virtual double GetDouble(object dataHolder)
            {
                object originalDataHolder = ResolveOriginal(dataHolder);
                if(originalDataHolder != null) {
                    return SourceProvider.GetDouble(originalDataHolder);
                }
                return 0;
            }

            ///<inheritdoc/>
            public virtual bool GetBool(object dataHolder)
            {
                object originalDataHolder = ResolveOriginal(dataHolder);
                return originalDataHolder != null && SourceProvider.GetBool(originalDataHolder);
            }

            /// <summary>
            /// Translates a copied node, edge, node label or edge label into its original through
            /// the parent's maps. Any other object is passed through unchanged and used as the key
            /// as it is. NodeMapAdapter and EdgeMapAdapter override this to accept only one kind of
            /// holder.
            /// </summary>
            internal virtual object ResolveOriginal(object dataHolder) {
                if (dataHolder is zaldaNia.Algorithms.Node)
                {
                    return copiedLayoutGraph.innerNodeOriginalNodeMap.Get(dataHolder);
                }
                if (dataHolder is zaldaNia.Algorithms.Edge)
                {
                    return copiedLayoutGraph.innerEdgeOriginalEdgeMap.Get(dataHolder);
                }
                if (dataHolder is INodeLabelLayout)
                {
                    return copiedLayoutGraph.OriginalNodeLabels[dataHolder];
                }
                if (dataHolder is IEdgeLabelLayout)
                {
                    return copiedLayoutGraph.OriginalEdgeLabels[dataHolder];
                }
                return dataHolder;
            }
        }   
        
        /// <summary>
        /// Adds writes to OriginalDataProvider. Each Set call translates the holder and writes to
        /// the original acceptor, and a holder without an original is ignored without any error.
        /// </summary>
        internal class OriginalDataAcceptor : OriginalDataProvider, IDataAcceptor
        {
            internal IDataAcceptor SourceAcceptor;
            private readonly CopiedLayoutGraph copiedLayoutGraph;

            internal OriginalDataAcceptor(CopiedLayoutGraph copiedLayoutGraph, IDataProvider dataAcceptor) : base(copiedLayoutGraph, dataAcceptor)
            {
                this.copiedLayoutGraph = copiedLayoutGraph;
                // The cast requires the provider to implement IDataAcceptor; CopyDataProviders
                // checks this before choosing this wrapper.
                SourceAcceptor = (IDataAcceptor) dataAcceptor;
            }

            ///<inheritdoc/>
            public virtual void Set(object dataHolder, Object value)
            {
                object originalDataHolder = ResolveOriginal(dataHolder);
                if(originalDataHolder != null) {
                    SourceAcceptor.Set(originalDataHolder, value);
                }
            }

            ///<inheritdoc/>
            public virtual void SetInt(object dataHolder, int value)
            {
                object originalDataHolder = ResolveOriginal(dataHolder);
                if(originalDataHolder != null) {
                    SourceAcceptor.SetInt(originalDataHolder, value);
                }
            }

            ///<inheritdoc/>
            public virtual void SetDouble(object dataHolder, double value)
            {
                object originalDataHolder = ResolveOriginal(dataHolder);
                if(originalDataHolder != null) {
                    SourceAcceptor.SetDouble(originalDataHolder, value);
                }
            }

            ///<inheritdoc/>
            public virtual void SetBool(object dataHolder, bool value)
            {
                object originalDataHolder = ResolveOriginal(dataHolder);
                if(originalDataHolder != null) {
                    SourceAcceptor.SetBool(originalDataHolder, value);
                }
            }
        }

        ///<summary>Access to the node data of the original graph.</summary>
        internal class NodeMapAdapter : OriginalDataAcceptor
        {
            /// <summary>
            /// Wrapper for providers of the default node map type. Only nodes are translated, so
            /// edges, labels and other holders resolve to null: reads return default values and
            /// writes are ignored.
            /// </summary>
            private readonly CopiedLayoutGraph copiedLayoutGraph;

            internal NodeMapAdapter(CopiedLayoutGraph copiedLayoutGraph, INodeMap nodeMap) : base(copiedLayoutGraph, nodeMap)
            {
                this.copiedLayoutGraph = copiedLayoutGraph;
            }

            internal override object ResolveOriginal(object dataHolder)
            {
                if (dataHolder is zaldaNia.Algorithms.Node)
                {
                    return copiedLayoutGraph.innerNodeOriginalNodeMap.Get(dataHolder);
                }
                return null;
            }
        }

        ///<summary>Access to the edge data of the original graph.</summary>
        internal class EdgeMapAdapter : OriginalDataAcceptor
        {
            /// <summary>
            /// Edge map counterpart of NodeMapAdapter: only edges are translated, and every other
            /// holder resolves to null.
            /// </summary>
            private readonly CopiedLayoutGraph copiedLayoutGraph;

            internal EdgeMapAdapter(CopiedLayoutGraph copiedLayoutGraph, IEdgeMap edgeMap) : base(copiedLayoutGraph, edgeMap)
            {
                this.copiedLayoutGraph = copiedLayoutGraph;
            }

            internal override object ResolveOriginal(object dataHolder)
            {
                if (dataHolder is zaldaNia.Algorithms.Edge)
                {
                    return copiedLayoutGraph.innerEdgeOriginalEdgeMap.Get(dataHolder);
                }
                return null;
            }
        }

        /// <summary>
        /// Implements ILayoutProvider over the copy for callers that hold original elements. Each
        /// lookup maps the original node or edge to its copy through innerOriginalNodeMap. It then
        /// returns the copy's layout or label array, and GetLayout and GetLabelLayout create empty
        /// entries where none exist.
        /// </summary>
        private sealed class OriginalLayoutView : ILayoutProvider
        {
            private readonly CopiedLayoutGraph copiedLayoutGraph;
            internal OriginalLayoutView(CopiedLayoutGraph copiedLayoutGraph)
            {
                this.copiedLayoutGraph = copiedLayoutGraph;
            }

            ///<inheritdoc/>
            public INodeLayout GetNodeLayout(object node)
            {
                return copiedLayoutGraph.GetLayout((zaldaNia.Algorithms.Node) copiedLayoutGraph.innerOriginalNodeMap[node]);
            }

            ///<inheritdoc/>
            public IEdgeLayout GetEdgeLayout(object edge)
            {
                return copiedLayoutGraph.GetLayout((zaldaNia.Algorithms.Edge) copiedLayoutGraph.innerOriginalNodeMap[edge]);
            }

            ///<inheritdoc/>
            public INodeLabelLayout[] GetNodeLabelLayout(object node)
            {
                return copiedLayoutGraph.GetLabelLayout((zaldaNia.Algorithms.Node) copiedLayoutGraph.innerOriginalNodeMap[node]);
            }

            ///<inheritdoc/>
            public IEdgeLabelLayout[] GetEdgeLabelLayout(object edge)
            {
                return copiedLayoutGraph.GetLabelLayout((zaldaNia.Algorithms.Edge) copiedLayoutGraph.innerOriginalNodeMap[edge]);
            }

            /// <summary>
            /// Bounds come from the copy's current layout through the inherited
            /// GetBoundingBoxInternal; the explicit ILayoutProvider.GetBounds below returns the
            /// same value.
            /// </summary>
            public Rectangle2D GetBoundingBox()
            {
                return copiedLayoutGraph.GetBoundingBoxInternal();
            }

            Rectangle2D ILayoutProvider.GetBounds()
            {
                return GetBoundingBox();
            }
        }

        /// <summary>
        /// Label factory bound to this copy. It stores label arrays in NodeLabelLayouts and
        /// EdgeLabelLayouts and owners in the owner dictionaries. When it inserts a label that has
        /// an original, it keeps the copy's labels in the same order as the original's labels.
        /// </summary>
        private class CopiedLabelFactory : LayoutGraph.LabelLayoutFactoryBase {
            private readonly CopiedLayoutGraph copiedLayoutGraph;

            internal CopiedLabelFactory(CopiedLayoutGraph copiedLayoutGraph) {
                this.copiedLayoutGraph = copiedLayoutGraph;
            }

            ///<inheritdoc/>
            public override LayoutGraph Graph {
                get {
                    return copiedLayoutGraph;
                }
            }

            /// <summary>
            /// Returns the original label recorded in OriginalNodeLabels for the given copied
            /// label.
            /// </summary>
            private INodeLabelLayout getCopy(INodeLabelLayout inodeLabelLayout) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) Graph;
                return (INodeLabelLayout) cgraph.OriginalNodeLabels[inodeLabelLayout];
            }

            private IEdgeLabelLayout getCopy(IEdgeLabelLayout iedgeLabelLayout) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) Graph;
                return (IEdgeLabelLayout) cgraph.OriginalEdgeLabels[iedgeLabelLayout];
            }

            /// <summary>
            /// Label array that the original layout holds for the original of the given copied
            /// node; its order is the reference order for insertions.
            /// </summary>
            private INodeLabelLayout[] getOriginals(zaldaNia.Algorithms.Node node) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) Graph;
                return cgraph.originalLayout.GetNodeLabelLayout(cgraph.GetOriginalNode(node));
            }

            private IEdgeLabelLayout[] getOriginals(zaldaNia.Algorithms.Edge edge) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) Graph;
                return cgraph.originalLayout.GetEdgeLabelLayout(cgraph.GetOriginalEdge(edge));
            }   

            ///<inheritdoc/>
            public override void AddLabelLayout(zaldaNia.Algorithms.Node node, INodeLabelLayout labelLayout) {
                // Inserts labelLayout into the node's label array and grows the array by one; a
                // label already owned by any node is rejected. The new array is stored before it
                // is filled, so the filling below writes into the stored array. With existing
                // labels and an original for the new label, it goes before the first existing
                // label whose original index is not lower than its own. Otherwise it is appended,
                // or placed alone when the node had none.
                LayoutGraph graph = Graph;
                if (hasOwner(graph, labelLayout)) {
                    throw new ArgumentException("NodeLabelLayout already added!");
                }
                INodeLabelLayout[] oldLayouts = GetNodeLabelLayouts(graph, node);
                INodeLabelLayout[] newLayouts = new INodeLabelLayout[oldLayouts == null ? 1 : oldLayouts.Length + 1];
                SetNodeLabelLayouts(graph, node, newLayouts);
                setOwner(graph, node, labelLayout);
                if (oldLayouts != null && oldLayouts.Length > 0) {
                    INodeLabelLayout anchor = getCopy(labelLayout);
                    if (anchor != null) {
                        // Maps each original label to its position in the original array. Example:
                        // originals A, B and C give 0, 1 and 2. With copies of A and C present and
                        // a copy of B added, anchorVal is 1, so the walk keeps A at index 0. It
                        // stops at C because 2 is not below 1, puts B at index 1 and shifts C to
                        // index 2.
                        IDataMap anchorMap = Maps.CreateHashedDataMap();
                        INodeLabelLayout[] originals = getOriginals(node);
                        for (int i = 0; i < originals.Length; i++) {
                            anchorMap.SetInt(originals[i], i);
                        }
                        int anchorVal = anchorMap.GetInt(anchor);
                        int i2 = 0;
                        // The walk also stops at the end of the old array, or at the first old
                        // label that has no original. The new label is inserted at that point, and
                        // every label from there on shifts one place right.
                        for (INodeLabelLayout curr = getCopy(oldLayouts[0]); curr != null; curr = i2 == oldLayouts.Length ? null : getCopy(oldLayouts[i2])) {
                            if (anchorMap.GetInt(curr) >= anchorVal) {
                                break;
                            }
                            newLayouts[i2] = oldLayouts[i2];
                            i2++;
                        }
                        newLayouts[i2] = labelLayout;
                        int num = oldLayouts.Length - i2;
                        if (num > 0) {
                            Array.Copy(oldLayouts, i2, newLayouts, i2 + 1, num);
                            return;
                        }
                        return;
                    }
                    // A new label without an original is appended after all existing labels.
                    Array.Copy(oldLayouts, 0, newLayouts, 0, oldLayouts.Length);
                    newLayouts[oldLayouts.Length] = labelLayout;
                    return;
                }
                newLayouts[0] = labelLayout;
            }

            ///<inheritdoc/>
            public override void AddLabelLayout(zaldaNia.Algorithms.Edge edge, IEdgeLabelLayout labelLayout) {
                // Applies the same insertion rules as the node overload to the edge's label array,
                // using the original edge's label order.
                LayoutGraph graph = Graph;
                if (this.hasOwner(graph, labelLayout)) {
                    throw new ArgumentException("EdgeLabelLayout already added!");
                }
                IEdgeLabelLayout[] oldLayouts = GetEdgeLabelLayouts(graph, edge);
                IEdgeLabelLayout[] newLayouts = new IEdgeLabelLayout[oldLayouts == null ? 1 : oldLayouts.Length + 1];
                SetEdgeLabelLayouts(graph, edge, newLayouts);
                setOwner(graph, edge, labelLayout);
                if (oldLayouts != null && oldLayouts.Length > 0) {
                    IEdgeLabelLayout anchor = getCopy(labelLayout);
                    if (anchor != null) {
                        IDataMap anchorMap = Maps.CreateHashedDataMap();
                        IEdgeLabelLayout[] originals = getOriginals(edge);
                        for (int i = 0; i < originals.Length; i++) {
                            anchorMap.SetInt(originals[i], i);
                        }
                        int anchorVal = anchorMap.GetInt(anchor);
                        int i2 = 0;
                        for (IEdgeLabelLayout curr = getCopy(oldLayouts[0]); curr != null; curr = i2 == oldLayouts.Length ? null : getCopy(oldLayouts[i2])) {
                            if (anchorMap.GetInt(curr) >= anchorVal) {
                                break;
                            }
                            newLayouts[i2] = oldLayouts[i2];
                            i2++;
                        }
                        newLayouts[i2] = labelLayout;
                        int num = oldLayouts.Length - i2;
                        if (num > 0) {
                            Array.Copy(oldLayouts, i2, newLayouts, i2 + 1, num);
                            return;
                        }
                        return;
                    }
                    Array.Copy(oldLayouts, 0, newLayouts, 0, oldLayouts.Length);
                    newLayouts[oldLayouts.Length] = labelLayout;
                    return;
                }
                newLayouts[0] = labelLayout;
            }

            /// <summary>
            /// Records the owning node, so GetOwner works for labels added after construction.
            /// </summary>
            private void setOwner(LayoutGraph graph, zaldaNia.Algorithms.Node node, INodeLabelLayout labelLayout) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                cgraph.NodeLabelOwners[labelLayout] = node;
            }

            /// <summary>
            /// A label counts as already added as soon as it has an owner entry, whichever node
            /// owns it.
            /// </summary>
            private bool hasOwner(LayoutGraph graph, INodeLabelLayout labelLayout) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                return cgraph.NodeLabelOwners.ContainsKey(labelLayout);
            }

            private void setOwner(LayoutGraph graph, zaldaNia.Algorithms.Edge edge, IEdgeLabelLayout labelLayout) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                cgraph.EdgeLabelOwners[labelLayout] = edge;
            }

            private bool hasOwner(LayoutGraph graph, IEdgeLabelLayout labelLayout) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                return cgraph.EdgeLabelOwners.ContainsKey(labelLayout);
            }

            /// <summary>
            /// Replaces the stored label array; GetNodeLabelLayouts returns the stored array as it
            /// is, without copying.
            /// </summary>
            internal override void SetNodeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Node node, INodeLabelLayout[] labels) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                cgraph.NodeLabelLayouts.Set(node, labels);
            }

            internal override INodeLabelLayout[] GetNodeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Node node) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                return (INodeLabelLayout[]) cgraph.NodeLabelLayouts.Get(node);
            }

            /// <summary>
            /// Removes only the owner entry. The label's link in OriginalNodeLabels remains, and
            /// the label array itself is not changed here.
            /// </summary>
            internal override void ClearNodeLabelLayout(LayoutGraph graph, INodeLabelLayout labelLayout) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                cgraph.NodeLabelOwners.Remove(labelLayout);
            }

            internal override void SetEdgeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Edge edge, IEdgeLabelLayout[] labels) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                cgraph.EdgeLabelLayouts.Set(edge, labels);
            }

            internal override IEdgeLabelLayout[] GetEdgeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Edge edge) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                return (IEdgeLabelLayout[]) cgraph.EdgeLabelLayouts.Get(edge);
            }

            /// <summary>
            /// Edge counterpart of ClearNodeLabelLayout, with the same scope: only the owner entry
            /// is removed.
            /// </summary>
            internal override void ClearEdgeLabelLayout(LayoutGraph graph, IEdgeLabelLayout labelLayout) {
                CopiedLayoutGraph cgraph = (CopiedLayoutGraph) graph;
                cgraph.EdgeLabelOwners.Remove(labelLayout);
            }
        }   

        ///<inheritdoc/>
        protected override ILabelLayoutFactory CreateLabelFactory() {
            // Supplies the label factory above, bound to this instance, whose accessors keep label
            // arrays and owners in this graph's own maps.
            return new CopiedLabelFactory(this);
        }
    }
}
