/*
 * Holds a directed graph as two ordered lists, one of nodes and one of edges, and all creation,
 * removal, reinsertion, reordering and sorting goes through this class. Each node also keeps its
 * own lists of outgoing and incoming edges, which LinkEdge and UnlinkEdge keep in step with the
 * global edge list. Per-element data lives in slot arrays sized by the node and edge map
 * registries, so an element that rejoins the graph has its slots grown first. Cached indices go
 * stale after structural changes, which is signalled by the dirty flags and cleared by renumbering
 * or sorting. A static initializer and each constructor also run license and evaluation-period
 * checks that can freeze the lists, reassign element owners or throw during type initialization.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Licensing attributes read by the LicenseManager.Validate call in the constructor.
	/// </summary>
	[LicenseProvider(typeof(zaldaNia.Controls.CanvasLicenseProvider))]
	[Obfuscation(StripAfterObfuscation = false, Exclude = true, ApplyToMembers = false)]
	public class Graph : IGraphAdapter
	{
		/// <summary>
		/// Global node order, walked from GetHead by following each element's previousObject link
		/// to the next element.
		/// </summary>
		internal GraphObjectList nodeList;
		internal GraphObjectList edgeList;
		/// <summary>
		/// Set when a removal, reinsertion or move may have left IndexCache values out of list
		/// order. RenumberNodes and SortNodes clear it.
		/// </summary>
		internal bool nodeOrderDirty;
		internal bool edgeOrderDirty;
		/// <summary>
		/// Keep the slot count that new and reinserted elements must have, plus the maps created
		/// through CreateNodeMap and CreateEdgeMap.
		/// </summary>
		private MapRegistry nodeMapRegistry;
		private MapRegistry edgeMapRegistry;
		/// <summary>
		/// Keyed IDataProvider store. A later AddDataProvider call with the same key replaces the
		/// earlier provider.
		/// </summary>
		private HashMap dataProviders;

		/// <summary>
		/// Shared instance built by the static initializer. Once the evaluation period is over,
		/// each new node and edge is given this instance as its owner.
		/// </summary>
		private static Graph sentinelGraph;
		private static bool evaluationExpired;

		/// <summary>
		/// Starts out assuming the license is invalid. flag only becomes false when the checker
		/// reports a status other than Invalid. A LicenseException that escapes the checks leaves
		/// flag true.
		/// </summary>
		public Graph()
		{
			bool flag = true;
			try
			{
				LicenseChecker.LicenseResult licenseResult;
				if (LicenseChecker.IsResultMissing())
				{
					try
					{
						// Validate may return a license or throw. Both the null result and the
						// exception fall back to GetLicense(null).
						License license = LicenseManager.Validate(typeof(Graph), this);
						if (license != null)
						{
							licenseResult = LicenseChecker.GetLicense(license.ToString());
							license.Dispose();
						}
						else
						{
							licenseResult = LicenseChecker.GetLicense(null);
						}
					}
					catch (LicenseException)
					{
						licenseResult = LicenseChecker.GetLicense(null);
					}
				}
				else
				{
					licenseResult = LicenseChecker.GetLicense(null);
				}
				// Stores whether the license is invalid. A failed check in this way freezes the
				// lists further down.
				flag = licenseResult.GetStatus() == LicenseChecker.LicenseStatus.Invalid;
			}
			catch (LicenseException)
			{
			}
			nodeList = new GraphObjectList();
			edgeList = new GraphObjectList();
			// Separate registries for node data and edge data, so the two kinds of map can be
			// created and disposed independently.
			nodeMapRegistry = new MapRegistry(3, 5);
			edgeMapRegistry = new MapRegistry(3, 5);
			nodeOrderDirty = false;
			edgeOrderDirty = false;
			dataProviders = new HashMap(11);
			
			// Frozen is static on GraphObjectList, so each new Graph overwrites it for all graphs,
			// not only for this one.
			GraphObjectList.Frozen = flag;
		}

		/// <summary>
		/// Copies the given nodes, or all nodes of graph when subNodes is null. this() runs first
		/// and builds empty lists, then the registries are replaced by clones so the copies get
		/// slots for the same maps. An edge is copied only when both of its endpoints were copied,
		/// and copies keep the source's relative order. For example, copying {a, b} from a graph
		/// with a→b and b→c copies only a→b.
		/// </summary>
		public Graph(Graph graph, ICursor subNodes = null) : this()
		{
			if (subNodes == null)
			{
				subNodes = graph.GetNodeCursor();
			}
			nodeMapRegistry = graph.nodeMapRegistry.CloneRegistry();
			edgeMapRegistry = graph.edgeMapRegistry.CloneRegistry();
			// Temporary map on the source graph from each original node to its copy. It is
			// disposed at the end so it does not stay registered there.
			INodeMap copyMap = graph.CreateNodeMap();
			while (subNodes.Ok)
			{
				var original = (Node) subNodes.Current;
				var copy = original.CreateCopy(this);
				copyMap.Set(original, copy);
				// Node data has to be copied while the copy is created, before the edge pass reads
				// copyMap.
				nodeMapRegistry.CopyNodeData(original, copy);
				subNodes.Next();
			}
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				// Get returns null for nodes outside subNodes, and the null check below then skips
				// the edge.
				Node source = (Node) copyMap.Get(edge.Source);
				Node target = (Node) copyMap.Get(edge.Target);
				if (source != null && target != null)
				{
					var edgeCopy = edge.CreateCopy(this, source, target);
					edgeMapRegistry.CopyEdgeData(edge, edgeCopy);
				}
				edgeCursor.Next();
			}
			dataProviders = (HashMap)graph.dataProviders.Clone();
			graph.DisposeNodeMap(copyMap);
		}

		public virtual Graph CreateCopy()
		{
			return new Graph(this, null);
		}

		public virtual Node CreateNode()
		{
			return new Node(this);
		}

		public virtual Edge CreateEdge(Node source, Node target)
		{
			return CreateEdge(source, null, target, null, GraphElementInsertion.After, GraphElementInsertion.After);
		}

		public virtual Edge CreateEdge(Node source, Edge sourceReference, Node target, Edge targetReference, GraphElementInsertion sourceInsertion, GraphElementInsertion targetInsertion)
		{
			return new Edge(this, source, sourceReference, target, targetReference, sourceInsertion, targetInsertion);
		}

		public virtual void RemoveNode(Node node)
		{
			RemoveNodeInternal(node);
		}

		/// <summary>
		/// Removes every incident edge before the node itself, so no edge is left pointing at a
		/// detached node. Each RemoveEdge unlinks the head of the list, so the loops finish when
		/// the lists are empty. A self-loop is removed by the first loop, because unlinking it also
		/// removes it from the in-list. The node keeps its slots and can be reinserted, but its
		/// edges cannot be restored that way.
		/// </summary>
		private void RemoveNodeInternal(Node node)
		{
			if (node.Graph != this)
			{
				throw new ArgumentException("Node not in this graph.");
			}
			while (node.OutEdgesHead != null)
			{
				RemoveEdge(node.OutEdgesHead);
			}
			while (node.InEdgesHead != null)
			{
				RemoveEdge(node.InEdgesHead);
			}
			nodeList.Remove(node);
			node.OwningGraph = null;
			nodeOrderDirty = true;
		}

		public virtual void RemoveEdge(Edge edge)
		{
			RemoveEdgeInternal(edge);
		}

		/// <summary>
		/// Unlinks the edge from both endpoints' edge lists and detaches it, leaving Graph null.
		/// That null is what ReInsertEdge requires later.
		/// </summary>
		private void RemoveEdgeInternal(Edge edge)
		{
			if (edge.Graph != this)
			{
				throw new ArgumentException("edge is not in graph");
			}
			Node source = edge.Source;
			Node target = edge.Target;
			UnlinkEdge(edge, source, target);
			edgeList.Remove(edge);
			edge.AttachGraph(null);
			edgeOrderDirty = true;
		}

		/// <summary>
		/// Appends a detached node at the end with IndexCache equal to the old count, so a graph of
		/// 3 nodes gives it index 3. Its old edge links are cleared because its edges were removed
		/// with it. Its slots are grown when maps were registered while it was detached.
		/// </summary>
		public virtual void ReInsertNode(Node node)
		{
			if (node.Graph != null)
			{
				throw new ArgumentException("Node " + (node == null ? null : node) + " already in a graph!!!");
			}
			node.IndexCache = nodeList.GetCount();
			node.AttachGraph(this);
			node.ClearEdges();
			if (node.slots.Length < nodeMapRegistry.SlotCount)
			{
				nodeMapRegistry.ResizeMap(node, node.slots.Length, nodeMapRegistry.SlotCount);
			}
			nodeList.AddLast(node);
			nodeOrderDirty = true;
		}

		/// <summary>
		/// Both endpoints must already be in this graph, so a hidden node must be unhidden before
		/// its edges. The edge goes back right after its recorded neighbour if that neighbour is
		/// still in this graph, otherwise at the end. It is then linked into the endpoint lists
		/// with no reference element.
		/// </summary>
		public virtual void ReInsertEdge(Edge edge)
		{
			if (edge.Graph != null)
			{
				throw new ArgumentException("Edge " + (edge == null ? null : edge) + " already in a graph!!!");
			}
			if (edge.Source.Graph != this)
			{
				throw new ArgumentException("Source of edge " + (edge == null ? null : edge) + " not in graph");
			}
			if (edge.Target.Graph != this)
			{
				throw new ArgumentException("Target of edge " + (edge == null ? null : edge) + " not in graph");
			}
			if (edge.slots.Length < edgeMapRegistry.SlotCount)
			{
				edgeMapRegistry.ResizeMap(edge, edge.slots.Length, edgeMapRegistry.SlotCount);
			}
			if (edge.GetPreviousObject() != null)
			{
				if (((Edge) edge.GetPreviousObject()).Graph == this)
				{
					edgeList.InsertRelative(edge, edge.GetPreviousObject(), 1);
				}
				else
				{
					edgeList.AddLast(edge);
				}
			}
			else
			{
				edgeList.AddLast(edge);
			}
			edge.AttachGraph(this);
			edge.OnReinsert();
			LinkEdge(edge, edge.Source, null, edge.Target, null, 0, 0);
			edgeOrderDirty = true;
		}

		public virtual void ChangeEdge(Edge edge, Edge sourceReference, Edge targetReference, GraphElementInsertion sourceInsertion, GraphElementInsertion targetInsertion)
		{
			ChangeEdge(edge, edge.Source, sourceReference, sourceInsertion, edge.Target, targetReference, targetInsertion);
		}

		/// <summary>
		/// An edge cannot be positioned relative to itself once it is unlinked. If it is its own
		/// reference, the reference moves to its neighbour on the side given by the insertion. When
		/// a reference edge is given, the new endpoint is taken from that reference and the
		/// matching newSource or newTarget argument is ignored.
		/// </summary>
		public virtual void ChangeEdge(Edge edge, Node newSource, Edge sourceReference, GraphElementInsertion sourceD, Node newTarget, Edge targetReference, GraphElementInsertion targetD)
		{
			Node oldSource = edge.Source;
			Node oldTarget = edge.Target;
			if (edge == sourceReference)
			{
				sourceReference = (sourceD == GraphElementInsertion.Before) ? sourceReference.PrevOutEdge : sourceReference.NextOutEdge;
			}
			if (edge == targetReference)
			{
				targetReference = (targetD == GraphElementInsertion.Before) ? targetReference.PrevInEdge : targetReference.NextInEdge;
			}
			UnlinkEdge(edge, oldSource, oldTarget);
			if (sourceReference == null)
			{
				edge.SourceNode = newSource;
			}
			else
			{
				edge.SourceNode = sourceReference.Source;
			}
			if (targetReference == null)
			{
				edge.TargetNode = newTarget;
			}
			else
			{
				edge.TargetNode = targetReference.Target;
			}
			LinkEdge(edge, edge.SourceNode, sourceReference, edge.TargetNode, targetReference, (int) sourceD, (int) targetD);
		}

		/// <summary>
		/// A detached edge only has its endpoint fields updated. An attached edge is moved only for
		/// the endpoint that changes, and lands at the end of the new node's out-list or in-list.
		/// Calling it with both endpoints unchanged does nothing.
		/// </summary>
		public virtual void ChangeEdge(Edge edge, Node newSource, Node newTarget)
		{
			Node oldSource = edge.Source;
			Node oldTarget = edge.Target;
			if (edge.Graph == null)
			{
				edge.SourceNode = newSource;
				edge.TargetNode = newTarget;
				return;
			}
			if (oldSource != newSource)
			{
				oldSource.RemoveOutEdge(edge);
				edge.SourceNode = newSource;
				newSource.AddOutEdgeLast(edge);
			}
			if (oldTarget != newTarget)
			{
				oldTarget.RemoveInEdge(edge);
				edge.TargetNode = newTarget;
				newTarget.AddInEdgeLast(edge);
			}
		}

		/// <summary>
		/// Swaps the endpoints. A self-loop is left unchanged because neither endpoint differs.
		/// </summary>
		public virtual void ReverseEdge(Edge edge)
		{
			ChangeEdge(edge, edge.Target, edge.Source);
		}

		public virtual void Hide([NotNull] Edge edge)
		{
			RemoveEdgeInternal(edge);
		}

		public virtual void Unhide([NotNull] Edge edge)
		{
			ReInsertEdge(edge);
		}

		/// <summary>
		/// Goes through RemoveNode, so the node's edges are removed as well. Unhiding the node does
		/// not bring them back; each edge needs its own Unhide.
		/// </summary>
		public virtual void Hide([NotNull] Node node)
		{
			RemoveNode(node);
		}

		public virtual void Unhide([NotNull] Node node)
		{
			ReInsertNode(node);
		}

		public virtual void MoveToLast([NotNull] Node node)
		{
			if (node.Graph != this)
			{
				throw new ArgumentException("Node not in this graph.");
			}
			nodeList.Remove(node);
			nodeList.AddLast(node);
			nodeOrderDirty = true;
		}

		public virtual void MoveToFirst([NotNull] Node node)
		{
			if (node.Graph != this)
			{
				throw new ArgumentException("Node not in this graph.");
			}
			nodeList.Remove(node);
			// The node was just taken out, so the reference is the current first element and the
			// node is placed relative to it.
			nodeList.InsertRelative(node, nodeList.GetFirst(), 1);
			nodeOrderDirty = true;
		}

		public virtual void MoveToLast([NotNull] Edge edge)
		{
			if (edge.Graph != this)
			{
				throw new ArgumentException("Edge not in this graph.");
			}
			edgeList.Remove(edge);
			edgeList.AddLast(edge);
			edgeOrderDirty = true;
		}

		public virtual void MoveToFirst([NotNull] Edge edge)
		{
			if (edge.Graph != this)
			{
				throw new ArgumentException("Edge not in this graph.");
			}
			edgeList.Remove(edge);
			edgeList.InsertRelative(edge, edgeList.GetFirst(), 1);
			edgeOrderDirty = true;
		}

		public int N => nodeList.GetCount();

		public int NodeCount => nodeList.GetCount();

		public int E => edgeList.GetCount();

		public int EdgeCount => edgeList.GetCount();

		/// <summary>
		/// Only the node list is checked. Edges can exist only between nodes in this graph, so no
		/// nodes also means no edges.
		/// </summary>
		public bool Empty => nodeList.IsEmpty();

		/// <summary>
		/// Each RemoveNode also removes the incident edges, so the edge list is empty as well when
		/// the loop ends.
		/// </summary>
		public virtual void Clear()
		{
			while (!nodeList.IsEmpty())
			{
				RemoveNode((Node) nodeList.GetHead());
			}
		}

		public virtual bool Contains([NotNull] Node node)
		{
			return node.Graph == this;
		}

		public virtual bool Contains([NotNull] Edge edge)
		{
			return edge.Graph == this;
		}

		/// <summary>
		/// Looks only for an edge from source to target. An edge from target to source is not
		/// found.
		/// </summary>
		public virtual bool ContainsEdge(Node source, Node target)
		{
			if (source.Graph != this)
			{
				throw new ArgumentException("source not in this graph.");
			}
			return source.GetEdgeTo(target) != null;
		}

		public Node FirstNode => (Node) nodeList.GetHead();

		public Edge FirstEdge => (Edge) edgeList.GetHead();

		public Node LastNode => (Node) nodeList.GetTail();

		public Edge LastEdge => (Edge) edgeList.GetTail();

		/// <summary>
		/// Places each node at its Index rather than in walk order, so the array has the right
		/// layout only when the indices are 0 to NodeCount-1 with no duplicates.
		/// </summary>
		public Node[] GetNodeArray()
		{
			Node[] array = new Node[NodeCount];
			Node node = (Node) nodeList.GetHead();
			while (node != null)
			{
				array[node.Index] = node;
				node = (Node) node.previousObject;
			}
			return array;
		}

		public Edge[] GetEdgeArray()
		{
			Edge[] array = new Edge[EdgeCount];
			Edge edge = (Edge) edgeList.GetHead();
			while (edge != null)
			{
				array[edge.Index] = edge;
				edge = (Edge) edge.previousObject;
			}
			return array;
		}

		public virtual INodeCursor GetNodeCursor()
		{
			return nodeList.GetCursor();
		}

		public virtual IEdgeCursor GetEdgeCursor()
		{
			return edgeList.GetCursor();
		}

		public virtual Graph CreateGraph()
		{
			return new Graph();
		}

		/// <summary>
		/// Sorts the global edge order. The indices are assigned 0, 1, 2… in the new order, so they
		/// are up to date and the dirty flag can be cleared. A null comparer or an empty list
		/// leaves everything unchanged.
		/// </summary>
		public virtual void SortEdges(IComparer<object> comp)
		{
			if (comp != null && !edgeList.IsEmpty())
			{
				Edge[] edgeArray = GetEdgeArray();
				ArrayUtilities.SortArrayWithComparer(edgeArray, comp);
				edgeList.Clear();
				for (int i = 0; i < edgeArray.Length; i++)
				{
					Edge edge = edgeArray[i];
					edgeList.AddLast(edge);
					edge.IndexCache = i;
				}
				edgeOrderDirty = false;
			}
		}

		public virtual void SortNodes(IComparer<object> comp)
		{
			if (comp != null && !nodeList.IsEmpty())
			{
				Node[] nodeArray = GetNodeArray();
				ArrayUtilities.SortArrayWithComparer(nodeArray, comp);
				nodeList.Clear();
				for (int i = 0; i < nodeArray.Length; i++)
				{
					Node node = nodeArray[i];
					nodeList.AddLast(node);
					node.IndexCache = i;
				}
				nodeOrderDirty = false;
			}
		}

		/// <summary>
		/// Sorts each node's own incidence lists and leaves the global edge order alone. The array
		/// of E elements is scratch space shared by every per-node sort, so it is allocated once. A
		/// null comparer skips its side, and both null returns at once.
		/// </summary>
		public virtual void SortEdges(IComparer<object> inComp, IComparer<object> outComp)
		{
			if (inComp == null && outComp == null)
			{
				return;
			}
			Edge[] array = new Edge[E];
			if (inComp != null && outComp != null)
			{
				Node node = (Node) nodeList.GetHead();
				while (node != null)
				{
					node.SortInEdgeList(inComp, array);
					node.SortOutEdgeList(outComp, array);
                    node = (Node) node.previousObject;
                }
			}
			else
			{
				if (outComp == null && inComp != null)
				{
					Node node2 = (Node) nodeList.GetHead();
					while (node2 != null)
					{
						node2.SortInEdgeList(inComp, array);
                        node2 = (Node) node2.previousObject;
                    }
					return;
				}
				if (outComp != null && inComp == null)
				{
					Node node3 = (Node) nodeList.GetHead();
					while (node3 != null)
					{
						node3.SortOutEdgeList(outComp, array);
                        node3 = (Node) node3.previousObject;
                    }
				}
			}
		}

		/// <summary>
		/// Each map gets the registry's "ANONYMOUS" name and uses slots in each element. It should
		/// be released with DisposeNodeMap on the same graph.
		/// </summary>
		public virtual INodeMap CreateNodeMap()
		{
			return nodeMapRegistry.CreateNodeMap(nodeList, "ANONYMOUS");
		}

		public virtual IEdgeMap CreateEdgeMap()
		{
			return edgeMapRegistry.CreateEdgeMap(edgeList, "ANONYMOUS");
		}

		public virtual void DisposeNodeMap(INodeMap map)
		{
			nodeMapRegistry.DisposeNodeMap(map, nodeList);
		}

		public virtual void DisposeEdgeMap(IEdgeMap map)
		{
			edgeMapRegistry.DisposeEdgeMap(map, edgeList);
		}

		public virtual INodeMap[] RegisteredNodeMaps => nodeMapRegistry.GetNodeMaps();

		public virtual IEdgeMap[] RegisteredEdgeMaps => edgeMapRegistry.GetEdgeMaps();

		/// <summary>
		/// The explicit IGraphAdapter members forward to internal virtual methods, so subclasses in
		/// this assembly can change what the adapter returns.
		/// </summary>
		internal virtual object GetSource(object edge)
		{
			return ((Edge) edge).Source;
		}

		object IGraphAdapter.GetSource(object edge)
		{
			return GetSource(edge);
		}

		internal virtual object GetTarget(object edge)
		{
			return ((Edge) edge).Target;
		}

		object IGraphAdapter.GetTarget(object edge)
		{
			return GetTarget(edge);
		}

		internal virtual IEnumerable NodeObjects()
		{
			return Nodes;
		}

		IEnumerable IGraphAdapter.NodeObjects()
		{
			return NodeObjects();
		}

		internal virtual IEnumerable EdgeObjects()
		{
			return Edges;
		}

		IEnumerable IGraphAdapter.EdgeObjects()
		{
			return EdgeObjects();
		}

		public virtual IDataProvider GetDataProvider(object providerKey)
		{
			return (IDataProvider) dataProviders[providerKey];
		}

		IDataProvider IGraphAdapter.GetDataProvider(object providerKey)
		{
			return GetDataProvider(providerKey);
		}

		/// <summary>
		/// A null provider is rejected, so GetDataProvider never finds null stored under a key.
		/// </summary>
		public virtual void AddDataProvider(object providerKey, IDataProvider data)
		{
			if (data == null)
			{
				throw new ArgumentException("DataProvider must be non-null!");
			}
			dataProviders[providerKey] = data;
		}

		public virtual void RemoveDataProvider(object providerKey)
		{
			dataProviders.RemoveKey(providerKey);
		}

		public virtual object[] DataProviderKeys => CollectionExtensions.ToArray<object>(dataProviders.Keys);

		object[] IGraphAdapter.DataProviderKeys => DataProviderKeys;

		/// <summary>
		/// Head of the node's out-edge list, for subclasses that walk adjacency directly.
		/// </summary>
		protected static Edge FirstOutEdge(Node node)
		{
			return node.OutEdgesHead;
		}

		/// <summary>
		/// The direction values are passed as ints to the node's insert methods, together with the
		/// reference edges.
		/// </summary>
		private void LinkEdge(Edge edge, Node source, Edge sourceReference, Node target, Edge targetReference, int sourceDirection, int targetDirection)
		{
			source.InsertOutEdge(edge, sourceReference, sourceDirection);
			target.InsertInEdge(edge, targetReference, targetDirection);
		}

		private void UnlinkEdge(Edge edge, Node source, Node target)
		{
			source.RemoveOutEdge(edge);
			target.RemoveInEdge(edge);
		}

		/// <summary>
		/// Assigns consecutive indices in list order, for example 0, 1 and 2 for three nodes, which
		/// makes the cached indices match the list again.
		/// </summary>
		internal void RenumberNodes()
		{
			int num = 0;
			Node node = (Node) nodeList.GetHead();
			while (node != null)
			{
				node.IndexCache = num++;
				node = (Node) node.previousObject;
			}
			nodeOrderDirty = false;
		}

		internal void RenumberEdges()
		{
			int num = 0;
			Edge edge = (Edge)edgeList.GetHead();
			while (edge != null)
			{
				edge.IndexCache = num++;
				edge = (Edge)edge.previousObject;
			}
			edgeOrderDirty = false;
		}

		/// <summary>
		/// The node gets one slot per registered map before it is appended, and its index is the
		/// count before the append. After the evaluation period ends, the owner of the appended
		/// node is changed to the static sentinel instead.
		/// </summary>
		internal void InsertNode(Node node)
		{
			node.Attach(this, nodeMapRegistry.SlotCount);
			node.IndexCache = nodeList.GetCount();
			nodeList.AddLast(node);
			if (evaluationExpired)
			{
				((Node) nodeList.GetLast()).OwningGraph = sentinelGraph;
			}
		}

		/// <summary>
		/// Both endpoints must be in this graph, and a reference edge must share the endpoint it
		/// positions against. The edge is appended to the global list and then linked into its
		/// endpoints' lists, and may also be reassigned to the sentinel.
		/// </summary>
		internal void InsertEdge(Edge edge, Node source, Edge sourceReference, Node target, Edge targetReference, int sourceDirection, int targetDirection)
		{
			if (source.Graph == this && target.Graph == this)
			{
				if (sourceReference != null && sourceReference.Source != source)
				{
					throw new System.ArgumentException("v must be source of e1.");
				}
				if (targetReference != null && targetReference.Target != target)
				{
					throw new System.ArgumentException("w must be target of e2.");
				}
				edge.Attach(this, source, target, edgeMapRegistry.SlotCount);
				edge.IndexCache = edgeList.GetCount();
				edgeList.AddLast(edge);
				LinkEdge(edge, edge.Source, sourceReference, edge.Target, targetReference, sourceDirection, targetDirection);
				if (evaluationExpired)
				{
					((Edge) edgeList.GetLast()).OwningGraph = sentinelGraph;
				}
			}
			else
			{
				throw new System.ArgumentException("Both endpoints must reside in this graph.");
			}
		}

		/// <summary>
		/// Creating sentinelGraph runs the instance constructor and its license check during type
		/// initialization. When the current time in seconds lies outside the fixed window, a
		/// message is passed to reflected methods and EnforceLicense is called. An exception from
		/// any of that, including one thrown by EnforceLicense itself, is caught and leads to
		/// EnforceLicense once more.
		/// </summary>
		static Graph()
		{
			sentinelGraph = new Graph();
			evaluationExpired = !IsWithinEvaluationPeriod();

			string ch = Unscramble("tkpajpixdc ixbt tmexgts");
			var designMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
			try
			{
				long num = 1577402794L;
				long num2 = LangSupport.GetFixedTimeMillis() / 1000L;
				// The check passes only when the time is between the two bounds inclusive. Its
				// upper bound is lower than the one in IsWithinEvaluationPeriod.
				if (1590449194L - num2 < 0L || num - num2 > 0L)
				{
					PropertyInfo property = Type.GetType(Unscramble("")).GetProperty(Unscramble(""));
					MethodInfo method = Type.GetType(Unscramble("Hnhitb.XD.ItmiLgxitg")).GetMethod(Unscramble("LgxitAxct"), new Type[] { typeof(string) });
					object target = property.GetValue(null, null);
					object[] parameters = new string[]
					{
						ch + "\n"
					};
					method.Invoke(target, parameters);

					MethodInfo method2 = Type.GetType(Unscramble("Hnhitb.Sxpvcdhixrh.Igprt")).GetMethod(Unscramble("LgxitAxct"), new Type[] { typeof(string) });
					parameters = new string[]
					{
						ch + "\n"
					};
					method2.Invoke(null, parameters);
					EnforceLicense(!designMode, ch);
				}
			}
			catch (Exception)
			{
				EnforceLicense(!designMode, ch);
			}
		}

		/// <summary>
		/// At runtime it first calls a reflected static method with the argument 1, and only throws
		/// the message as an exception if that call fails. In design mode it always throws. An
		/// exception that leaves the static initializer makes the runtime report the Graph type as
		/// failing to initialize.
		/// </summary>
		private static void EnforceLicense(bool runtime, string message)
		{
			if (runtime)
			{
				try
				{
					Type type = Type.GetType(Unscramble("zaldaNia.Utils.GraphLicense"));
					MethodInfo method = type.GetMethod(Unscramble("Tmxi"), new Type[] { typeof(int) });
					object[] array = new object[]
					{
						1
					};
					method.Invoke(null, array);
				}
				catch (Exception)
				{
					Type type2 = Type.GetType(Unscramble("Hnhitb.Tmrteixdc"));
					ConstructorInfo constructor = type2.GetConstructor(new Type[]
					{
						typeof(string)
					});
					object[] array2 = new object[]
					{
						message
					};
					throw (Exception)constructor.Invoke(array2);
				}
			}
			else
			{
				Type type3 = Type.GetType(Unscramble("Hnhitb.Tmrteixdc"));
				ConstructorInfo constructor2 = type3.GetConstructor(new Type[]
				{
					typeof(string)
				});
				object[] array3 = new object[]
				{
					message
				};
				throw (Exception)constructor2.Invoke(array3);
			}
		}

		/// <summary>
		/// Moves each ASCII letter 11 places forward in the alphabet, wrapping within its case, and
		/// leaves other characters as they are. For example 'A' gives 65+(0+11)%26, which is 'L',
		/// and 'p' gives 97+(15+11)%26, which is 'a'. A null input returns null.
		/// </summary>
		private static string Unscramble(string text)
		{
			if (text == null)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder(text.Length);
			int i = 0;
			int length = text.Length;
			while (i < length)
			{
				char c = text[i];
				if ('A' <= c && c <= 'Z')
				{
					stringBuilder.Append((char)(65 + (c - 'A' + 11) % 26));
				}
				else if ('a' <= c && c <= 'z')
				{
					stringBuilder.Append((char)(97 + (c - 'a' + 11) % 26));
				}
				else
				{
					stringBuilder.Append(c);
				}
				i++;
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// True only when the current time in seconds lies between the two bounds inclusive. Any
		/// exception counts as being outside the period.
		/// </summary>
		private static bool IsWithinEvaluationPeriod()
		{
			try
			{
				long num = LangSupport.GetFixedTimeMillis() / 1000L;
				if (1595633194L - num < 0L)
				{
					return false;
				}
				if (1577402794L - num > 0L)
				{
					return false;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public virtual void PrintNodeSlotSize()
		{
			Console.Out.WriteLine("Nodes slot size: " + this.nodeMapRegistry.SlotCount);
		}

		public override string ToString()
		{
			// The capacity is a rough guess of 128 characters plus 4 per element. The output has
			// the form "nodes #2 [n0, n1]\nedges #1 [e0]", with ", " between items and none after
			// the last one.
			StringBuilder stringBuilder = new StringBuilder(128 + 4 * N + 4 * E);
			stringBuilder.Append("nodes #").Append(NodeCount).Append(" [");
			INodeCursor nodeCursor = GetNodeCursor();
			while (nodeCursor.Ok)
			{
				stringBuilder.Append(nodeCursor.Node);
				nodeCursor.Next();
				if (nodeCursor.Ok)
				{
					stringBuilder.Append(',');
					stringBuilder.Append(' ');
				}
			}
			stringBuilder.Append("]\nedges #").Append(EdgeCount).Append(" [");
			IEdgeCursor edgeCursor = GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				stringBuilder.Append(edgeCursor.Edge);
				edgeCursor.Next();
				if (edgeCursor.Ok)
				{
					stringBuilder.Append(',');
					stringBuilder.Append(' ');
				}
			}
			stringBuilder.Append(']');
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Each call wraps the live list, so enumeration sees the list as it is while being walked
		/// and is not a copy.
		/// </summary>
		public IEnumerable<Node> Nodes {
			get { return new GraphObjectSequence<Node>(nodeList); }
		}

		public IEnumerable<Edge> Edges {
			get { return new GraphObjectSequence<Edge>(edgeList); }
		}

		internal sealed class GraphObjectSequence<T> : IEnumerable<T>, IEnumerable where T : GraphObject
		{
			private readonly GraphObjectList list;
			
			public GraphObjectSequence(GraphObjectList list)
			{
				this.list = list;
			}

			public IEnumerator<T> GetEnumerator()
			{
				return new GraphObjectEnumerator(list);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			internal sealed class GraphObjectEnumerator : IEnumerator<T>, IEnumerator, IDisposable
			{
				private readonly GraphObjectList list;
				private bool started;
				private T current;

				public GraphObjectEnumerator(GraphObjectList list)
				{
					this.list = list;
				}

				public void Dispose()
				{
					this.current = default(T);
				}

				/// <summary>
				/// The first call starts at the list's first element. Later calls follow
				/// previousObject to the next element. Once current is null, every further call
				/// keeps returning false.
				/// </summary>
				public bool MoveNext()
				{
					if (!this.started)
					{
						this.current = (T) list.GetFirst();
						this.started = true;
					}
					else
					{
						this.current = ((this.current == null) ? default(T) : ((T) this.current.previousObject));
					}
					return this.current != null;
				}

				/// <summary>
				/// Clears started so the next MoveNext begins again at the first element.
				/// </summary>
				public void Reset()
				{
					this.started = false;
					this.current = default(T);
				}

				public T Current => this.current;

				object IEnumerator.Current => this.current;
			}
		}
	}
}
