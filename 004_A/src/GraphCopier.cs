/*
 * Copies the nodes and edges of a source graph into a new or existing target graph, with an
 * ICopyFactory creating each element. Each copy call rebuilds a chain of decorator factories
 * around the base factory, based on the current flags: one layer for registered node maps, one for
 * registered edge maps, and one per data provider key. CopyCore drives the copy in a fixed order:
 * BeforeCopy, then every node from the cursor, then the edges, then AfterCopy with the old-to-new
 * node and edge mappings. The decorators hook into node and edge creation to carry per-element
 * data across to the target.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using zaldaNia.Algorithms;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;
using Graph = zaldaNia.Algorithms.Graph;
internal class GraphCopier
{
	/// <summary>
	/// Base factory that creates the elements; WrapFactory builds its wrappers in a local variable,
	/// so this field only changes through the constructor and the Factory setter.
	/// </summary>
	private ICopyFactory factory;

	private bool copyDataProviders;

	private bool copyNodeMaps;

	private bool copyEdgeMaps;

	/// <summary>
	/// The three copy flags are read by WrapFactory at the start of each copy call, so changing one
	/// affects only copies started afterwards.
	/// </summary>
	public virtual bool CopyNodeMaps
	{
		get
		{
			return copyNodeMaps;
		}
		set
		{
			copyNodeMaps = value;
		}
	}

	public virtual bool CopyEdgeMaps
	{
		get
		{
			return copyEdgeMaps;
		}
		set
		{
			copyEdgeMaps = value;
		}
	}

	public virtual bool CopyDataProviders
	{
		get
		{
			return copyDataProviders;
		}
		set
		{
			copyDataProviders = value;
		}
	}

	public GraphCopier(ICopyFactory copyFactory)
	{
		if (copyFactory == null)
		{
			throw new System.ArgumentNullException("copyFactory");
		}
		factory = copyFactory;
	}

	/// <summary>
	/// Copies all nodes and edges of source into the existing target and returns the new nodes in
	/// the order the node cursor yielded their originals.
	/// </summary>
	public virtual NodeList CopyNodes(Graph source, Graph target)
	{
		return CopyNodesTo(source, GetNodes(source), target);
	}

	public virtual Graph Copy(Graph source)
	{
		return CopyGraph(source, GetNodes(source));
	}

	/// <summary>
	/// The target graph comes from the wrapped factory, whose CreateGraph passes straight through
	/// to the base factory. Edges are taken from the whole source graph, and CopyCore keeps only
	/// those whose endpoints were both copied.
	/// </summary>
	public virtual Graph CopyGraph(Graph source, INodeCursor nodes)
	{
		ICopyFactory copyFactory = WrapFactory(factory, source);
		Graph graph = CreateTargetGraph(copyFactory, source);
		CopyCore(copyFactory, source, nodes, null, graph);
		return graph;
	}

	public virtual ICopyFactory Factory
	{
		get
		{
			return factory;
		}
		set
		{
			if (value == null)
			{
				throw new System.ArgumentNullException();
			}
			factory = value;
		}
	}

	protected virtual Graph CreateTargetGraph(ICopyFactory copyFactory, Graph source)
	{
		return copyFactory.CreateGraph();
	}

	/// <summary>
	/// Layers are added inside-out: node maps innermost, then edge maps, then the data provider
	/// layers outermost. The wrapper added last has its OnPrepareCopy run first in BeforeCopy.
	/// </summary>
	private ICopyFactory WrapFactory(ICopyFactory copyFactory, Graph source)
	{
		if (copyNodeMaps)
		{
			copyFactory = new NodeMapCopyFactory(copyFactory);
		}
		if (copyEdgeMaps)
		{
			copyFactory = new EdgeMapCopyFactory(copyFactory);
		}
		if (copyDataProviders)
		{
			// Adds one wrapper per data provider key, so a source with three keys adds three
			// layers, and the last key is the outermost.
			foreach (object dpKey in source.DataProviderKeys)
			{
				copyFactory = new DataProviderCopyFactory(copyFactory, dpKey);
			}
		}
		return copyFactory;
	}

	public virtual NodeList CopyNodesTo(Graph source, INodeCursor nodes, Graph target)
	{
		return CopyCore(WrapFactory(factory, source), source, nodes, null, target);
	}

	/// <summary>
	/// A null edge cursor falls back to every edge of the source graph.
	/// </summary>
	public virtual NodeList CopyNodesAndEdgesTo(Graph source, INodeCursor nodes, IEdgeCursor edges, Graph target)
	{
		return CopyCore(WrapFactory(factory, source), source, nodes, edges, target);
	}

	/// <summary>
	/// Returns only the new nodes. Each edge copy needs both endpoints already present in
	/// nodeMapping, so all nodes must be copied before any edge.
	/// </summary>
	private NodeList CopyCore(ICopyFactory copyFactory, Graph source, INodeCursor nodes, IEdgeCursor edges, Graph target)
	{
		OnBeforeCopy(copyFactory, source, target);
		NodeList newNodes = new NodeList();
		IDictionary<object, object> nodeMapping = CreateNodeMapping();
		IDictionary<object, object> edgeMapping = CreateEdgeMapping();
		// When copying a graph into itself, the cursor is first copied into a fixed list, so the
		// loop walks that list and not a cursor over the graph that is growing.
		if (source == target)
		{
			nodes = new NodeList(nodes).Nodes();
		}
		while (nodes.Ok)
		{
			Node original = nodes.Node;
			Node copy = CreateNode(copyFactory, target, original);
			// Records original to copy so that the edge loop and AfterCopy can translate endpoints
			// and elements.
			nodeMapping[original] = copy;
			newNodes.Add(copy);
			nodes.Next();
		}
		IEdgeCursor edgeCursor = edges ?? GetEdges(source);
		if (source == target)
		{
			// Same snapshot as for nodes, taken before any copied edge is added to the shared
			// graph.
			edgeCursor = new EdgeList(edgeCursor).Edges();
		}
		while (edgeCursor.Ok)
		{
			Edge originalEdge = edgeCursor.Edge;
			Node mappedSource = (Node)nodeMapping[originalEdge.Source];
			Node mappedTarget = (Node)nodeMapping[originalEdge.Target];
			// An edge is copied only when both endpoints map to non-null copies, so a partial node
			// cursor drops edges that leave the chosen node set.
			if (mappedSource != null && mappedTarget != null)
			{
				Edge copiedEdge = CreateEdge(copyFactory, target, mappedSource, mappedTarget, originalEdge);
				// CreateEdgeMapping may be overridden to return null, which turns off edge
				// tracking. CreateNodeMapping has no such check and must return a dictionary.
				if (edgeMapping != null)
				{
					edgeMapping[originalEdge] = copiedEdge;
				}
			}
			edgeCursor.Next();
		}
		OnAfterCopy(copyFactory, source, target, nodeMapping, edgeMapping);
		return newNodes;
	}

	protected virtual void OnBeforeCopy(ICopyFactory copyFactory, Graph source, Graph target)
	{
		copyFactory.BeforeCopy(source, target);
	}

	protected virtual void OnAfterCopy(ICopyFactory copyFactory, Graph source, Graph target, IDictionary<object, object> aNodeRef, IDictionary<object, object> aEdgeRef)
	{
		copyFactory.AfterCopy(source, target, aNodeRef, aEdgeRef);
	}

	protected virtual IDictionary<object, object> CreateEdgeMapping()
	{
		return new HashMap();
	}

	protected virtual Edge CreateEdge(ICopyFactory copyFactory, Graph target, Node sourceNode, Node targetNode, Edge edge)
	{
		return copyFactory.CopyEdge(target, sourceNode, targetNode, edge);
	}

	protected virtual IEdgeCursor GetEdges(Graph source)
	{
		return source.GetEdgeCursor();
	}

	protected virtual Node CreateNode(ICopyFactory copyFactory, Graph target, Node sourceNode)
	{
		return copyFactory.CopyNode(target, sourceNode);
	}

	protected virtual IDictionary<object, object> CreateNodeMapping()
	{
		return new HashMap();
	}

	protected virtual INodeCursor GetNodes(Graph source)
	{
		return source.GetNodeCursor();
	}

	/// <summary>
	/// Decorator that forwards every call to an inner factory and adds hooks around it. In
	/// BeforeCopy its own hook runs before the inner factory's, and in AfterCopy after it. In
	/// CopyNode and CopyEdge the inner factory creates the element first, so the innermost layer's
	/// hook sees each new element first.
	/// </summary>
	private abstract class DelegatingCopyFactory : ICopyFactory
	{
		private readonly ICopyFactory delegateFactory;

		protected DelegatingCopyFactory(ICopyFactory delegatingFactory)
		{
			if (delegatingFactory == null)
			{
				throw new System.ArgumentNullException("delegatingFactory");
			}
			delegateFactory = delegatingFactory;
		}

		public virtual void BeforeCopy(Graph source, Graph target)
		{
			OnPrepareCopy(source, target);
			delegateFactory.BeforeCopy(source, target);
		}

		public virtual void AfterCopy(Graph source, Graph target, IDictionary<object, object> aNodeRef, IDictionary<object, object> aEdgeRef)
		{
			delegateFactory.AfterCopy(source, target, aNodeRef, aEdgeRef);
			OnFinishCopy(source, target, aNodeRef, aEdgeRef);
		}

		public virtual Node CopyNode(Graph target, Node sourceNode)
		{
			Node node = delegateFactory.CopyNode(target, sourceNode);
			// The hook is skipped when no source element is given.
			if (sourceNode != null)
			{
				OnNodeCopied(sourceNode, node);
			}
			return node;
		}

		public virtual Graph CreateGraph()
		{
			return delegateFactory.CreateGraph();
		}

		protected virtual void OnPrepareCopy(Graph source, Graph target)
		{
		}

		protected virtual void OnFinishCopy(Graph source, Graph target, IDictionary<object, object> aNodeRef, IDictionary<object, object> aEdgeRef)
		{
		}

		protected virtual void OnNodeCopied(Node sourceNode, Node targetNode)
		{
		}

		protected virtual void OnEdgeCopied(Edge sourceEdge, Edge targetEdge)
		{
		}

		public virtual Edge CopyEdge(Graph target, Node sourceNode, Node targetNode, Edge edge)
		{
			Edge copiedEdge = delegateFactory.CopyEdge(target, sourceNode, targetNode, edge);
			if (edge != null)
			{
				OnEdgeCopied(edge, copiedEdge);
			}
			return copiedEdge;
		}
	}

	/// <summary>
	/// Keeps one target data map per provider key, chosen in OnPrepareCopy and shared by every
	/// element copied in that run.
	/// </summary>
	private abstract class DataMapCopyFactory : DelegatingCopyFactory
	{
		protected readonly object providerKey;

		private IDataMap dataMap;

		protected override void OnPrepareCopy(Graph source, Graph target)
		{
			base.OnPrepareCopy(source, target);
			// An existing data map under the key is reused. Otherwise a new map is created and
			// registered (unless it would replace the source's own provider), so every copied
			// element writes into the same map.
			IDataProvider existing = target.GetDataProvider(providerKey);
			dataMap = existing as IDataMap;
			if (dataMap == null)
			{
				dataMap = CreateDataMap(target);
				if (existing == null || source != target)
				{
					target.AddDataProvider(providerKey, dataMap);
				}
			}
		}

		protected abstract IDataMap CreateDataMap(Graph graph);

		/// <summary>
		/// Returns the map chosen in OnPrepareCopy. If none is set, it creates one for the given
		/// graph without registering it as a provider.
		/// </summary>
		protected virtual IDataMap GetOrCreateDataMap(Graph graph)
		{
			if (dataMap == null)
			{
				dataMap = CreateDataMap(graph);
			}
			return dataMap;
		}

		protected DataMapCopyFactory(GraphCopier.ICopyFactory delegatingFactory, object dpKey)
			: base(delegatingFactory)
		{
			providerKey = dpKey;
		}
	}

	/// <summary>
	/// Pairs each node map registered on the source with a new node map on the target, then copies
	/// every copied node's value across.
	/// </summary>
	private class NodeMapCopyFactory : DelegatingCopyFactory
	{
		private INodeMap[] sourceMaps;

		private INodeMap[] targetMaps;

		protected override void OnPrepareCopy(Graph source, Graph target)
		{
			base.OnPrepareCopy(source, target);
			sourceMaps = source.RegisteredNodeMaps;
			// sourceMaps and targetMaps are parallel arrays: target map i receives the values of
			// source map i. Both are filled in OnPrepareCopy, which must run before any
			// OnNodeCopied.
			targetMaps = new INodeMap[sourceMaps.Length];
			for (int i = 0; i < sourceMaps.Length; i++)
			{
				targetMaps[i] = target.CreateNodeMap();
			}
		}

		protected override void OnNodeCopied(Node sourceNode, Node targetNode)
		{
			base.OnNodeCopied(sourceNode, targetNode);
			for (int i = 0; i < sourceMaps.Length; i++)
			{
				INodeMap sourceMap = sourceMaps[i];
				INodeMap targetMap = targetMaps[i];
				// By default the same value object is stored in the target map, so source and
				// target share it. A derived class can override CopyNodeValue to change that.
				object value = CopyNodeValue(sourceNode, targetNode, sourceMap.Get(sourceNode));
				targetMap.Set(targetNode, value);
			}
		}

		public NodeMapCopyFactory(GraphCopier.ICopyFactory delegatingFactory)
			: base(delegatingFactory)
		{
		}

		protected virtual object CopyNodeValue(Node sourceNode, Node targetNode, object originalValue)
		{
			return originalValue;
		}
	}

	/// <summary>
	/// Edge counterpart of NodeMapCopyFactory, driven by OnEdgeCopied with the same index pairing
	/// of source and target maps.
	/// </summary>
	private class EdgeMapCopyFactory : DelegatingCopyFactory
	{
		private IEdgeMap[] sourceMaps;

		private IEdgeMap[] targetMaps;

		protected override void OnPrepareCopy(Graph source, Graph target)
		{
			base.OnPrepareCopy(source, target);
			sourceMaps = source.RegisteredEdgeMaps;
			targetMaps = new IEdgeMap[sourceMaps.Length];
			for (int i = 0; i < sourceMaps.Length; i++)
			{
				targetMaps[i] = target.CreateEdgeMap();
			}
		}

		protected override void OnEdgeCopied(Edge sourceEdge, Edge targetEdge)
		{
			base.OnEdgeCopied(sourceEdge, targetEdge);
			for (int i = 0; i < sourceMaps.Length; i++)
			{
				IEdgeMap sourceMap = sourceMaps[i];
				IEdgeMap targetMap = targetMaps[i];
				object value = CopyEdgeValue(sourceEdge, targetEdge, sourceMap.Get(sourceEdge));
				targetMap.Set(targetEdge, value);
			}
		}

		public EdgeMapCopyFactory(GraphCopier.ICopyFactory delegatingFactory)
			: base(delegatingFactory)
		{
		}

		protected virtual object CopyEdgeValue(Edge sourceEdge, Edge targetEdge, object originalValue)
		{
			return originalValue;
		}
	}

	/// <summary>
	/// Copies the values of one data provider key into a hashed data map on the target. The value
	/// is read from the provider of the source element's own graph.
	/// </summary>
	private class DataProviderCopyFactory : DataMapCopyFactory
	{
		protected override IDataMap CreateDataMap(Graph graph)
		{
			return zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
		}

		protected override void OnNodeCopied(Node sourceNode, Node targetNode)
		{
			base.OnNodeCopied(sourceNode, targetNode);
			IDataProvider dataProvider = sourceNode.Graph.GetDataProvider(providerKey);
			if (dataProvider != null)
			{
				object value = CopyNodeData(providerKey, sourceNode, targetNode, dataProvider.Get(sourceNode));
				// Null values are not written, so the target map has no entry for elements whose
				// value is null.
				if (value != null)
				{
					GetOrCreateDataMap(targetNode.Graph).Set(targetNode, value);
				}
			}
		}

		protected override void OnEdgeCopied(Edge sourceEdge, Edge targetEdge)
		{
			base.OnEdgeCopied(sourceEdge, targetEdge);
			IDataProvider dataProvider = sourceEdge.Graph.GetDataProvider(providerKey);
			if (dataProvider != null)
			{
				object value = CopyEdgeData(providerKey, sourceEdge, targetEdge, dataProvider.Get(sourceEdge));
				if (value != null)
				{
					GetOrCreateDataMap(targetEdge.Graph).Set(targetEdge, value);
				}
			}
		}

		protected virtual object CopyNodeData(object dpKey, Node sourceNode, Node targetNode, object originalValue)
		{
			return originalValue;
		}

		protected virtual object CopyEdgeData(object dpKey, Edge sourceEdge, Edge targetEdge, object originalValue)
		{
			return originalValue;
		}

		public DataProviderCopyFactory(GraphCopier.ICopyFactory delegatingFactory, object dpKey)
			: base(delegatingFactory, dpKey)
		{
		}
	}

	/// <summary>
	/// Contract used by CopyCore: BeforeCopy once, CopyNode per node, CopyEdge per kept edge, and
	/// AfterCopy once with both mappings. CreateGraph is called only when GraphCopier creates the
	/// target graph itself.
	/// </summary>
	internal interface ICopyFactory
	{
		Node CopyNode(Graph target, Node sourceNode);

		Edge CopyEdge(Graph target, Node sourceNode, Node targetNode, Edge edge);

		Graph CreateGraph();

		void BeforeCopy(Graph source, Graph target);

		void AfterCopy(Graph source, Graph target, IDictionary<object, object> aNodeRef, IDictionary<object, object> aEdgeRef);
	}
}
