/*
 * Runs another IEdgeSource planarizer on one biconnected component at a time by hiding all other
 * edges and every node left without a visible edge. The edges each run removes are gathered in
 * removedEdges and stay hidden afterwards. Each run can reorder out-edges, so the order left by
 * each run is recorded per node and restored at the end, before faces are traced over the whole
 * graph. Attach must run before GetEdges, which otherwise throws. OnPlanarized is a hook called
 * once Attach is done.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using System;
using System.Collections.Generic;

/// <summary>
/// Applies another planarization technique to each biconnected component separately
/// and collects the edges that technique removes.
/// </summary>
internal class Planarizer : IEdgeSource {
	private IEdgeSource innerPlanarizer = null;
	private PlanarizedEmbedding embedding;
	private Graph graph;
	private EdgeList removedEdges;
	private bool planarized;

	/// <summary>
	/// Constructs an instance of this class
	/// </summary>
	/// <param name="planarizer">the technique that determines the graph's planarization</param>
	public Planarizer(IEdgeSource planarizer) {
		innerPlanarizer = null;
		innerPlanarizer = planarizer;
		this.removedEdges = new EdgeList();
		this.planarized = false;
	}

	public virtual void Attach(PlanarizedEmbedding planarEmbedding) {
		EdgeList hiddenEdges = null;
		EdgeList[] components = null;
		NodeList isolatedNodes = new NodeList();
		this.embedding = planarEmbedding;
		this.graph = planarEmbedding.Graph();
		INodeMap edgeOrder = this.graph.CreateNodeMap();
		components = GraphConnectivity.BiconnectedComponents(planarEmbedding.Graph());
		// Every edge starts hidden; the returned list is used at the end to unhide them all again.
		hiddenEdges = HideAllEdges(this.graph);
		for (int i = 0; i < components.Length; i++) {
			IEdgeCursor edgeCursor = components[i].Edges();
			while (edgeCursor.Ok) {
				this.graph.Unhide(edgeCursor.Edge);
				edgeCursor.Next();
			}
			isolatedNodes.Clear();
			INodeCursor nodeCursor = this.graph.GetNodeCursor();
			while (nodeCursor.Ok) {
				Node node = nodeCursor.Node;
				// Degree counts only visible edges, so this hides every node outside the current
				// component; these nodes are unhidden after the run.
				if (node.Degree == 0) {
					isolatedNodes.Add(node);
					this.graph.Hide(nodeCursor.Node);
				}
				nodeCursor.Next();
			}
			this.innerPlanarizer.Attach(this.embedding);
			// Records the out-edge order while only this component is visible; for a node shared
			// between components, the new edges are appended to the lists from earlier components.
			this.CollectOutEdges(edgeOrder);
			IEdgeCursor removedCursor = this.innerPlanarizer.GetEdges().Edges();
			while (removedCursor.Ok) {
				this.removedEdges.Add(removedCursor.Edge);
				removedCursor.Next();
			}
			INodeCursor isolatedCursor = isolatedNodes.Nodes();
			while (isolatedCursor.Ok) {
				this.graph.Unhide(isolatedCursor.Node);
				isolatedCursor.Next();
			}
			// Hides every visible edge before the next component. Edges flagged in the embedding
			// are added to hiddenEdges so that they are unhidden at the end along with the
			// original edges.
			IEdgeCursor componentCursor = this.graph.GetEdgeCursor();
			while (componentCursor.Ok) {
				if (this.embedding.IsEdgeFlagged(componentCursor.Edge)) {
					hiddenEdges.Add(componentCursor.Edge);
				}
				this.graph.Hide(componentCursor.Edge);
				componentCursor.Next();
			}
		}
		IEdgeCursor hiddenCursor = hiddenEdges.Edges();
		while (hiddenCursor.Ok) {
			this.graph.Unhide(hiddenCursor.Edge);
			hiddenCursor.Next();
		}
		// Edges removed by any run are hidden again after the general unhide.
		IEdgeCursor removedEdgeCursor = this.removedEdges.Edges();
		while (removedEdgeCursor.Ok) {
			this.graph.Hide(removedEdgeCursor.Edge);
			removedEdgeCursor.Next();
		}
		// The order must be restored before tracing, because faces follow the cyclic out-edge
		// order around each node.
		this.RestoreEdgeOrder(edgeOrder);
		this.embedding.TraceFaces();
		this.graph.DisposeNodeMap(edgeOrder);
		this.planarized = true;
		this.OnPlanarized();
	}

	public virtual EdgeList GetEdges() {
		if (!this.planarized) {
			throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
		}
		return this.removedEdges;
	}

	protected virtual void CollectOutEdges(INodeMap edgeOrder) {
		INodeCursor nodeCursor = this.graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			EdgeList edgeList = (EdgeList)edgeOrder.Get(node);
			if (edgeList == null) {
				edgeList = new EdgeList();
				edgeOrder.Set(node, edgeList);
			}
			IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
			while (edgeCursor.Ok) {
				edgeList.Add(edgeCursor.Edge);
				edgeCursor.Next();
			}
			nodeCursor.Next();
		}
	}

	private void RestoreEdgeOrder(INodeMap edgeOrder) {
		INodeCursor nodeCursor = this.graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			EdgeList edgeList = (EdgeList)edgeOrder.Get(node);
			// Sorts the node's out-edges by their position in the recorded list.
			node.SortOutEdges(new Planarizer.EdgeOrderComparer(edgeList));
			nodeCursor.Next();
		}
	}

	private EdgeList HideAllEdges(Graph target) {
		EdgeList edgeList = new EdgeList();
		IEdgeCursor edgeCursor = target.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			edgeList.Add(edge);
			target.Hide(edge);
			edgeCursor.Next();
		}
		return edgeList;
	}

	public virtual void OnPlanarized() {
	}

	/// <summary>
	/// Helper class for sorting edges by their index in a given list.
	/// </summary>
	private sealed class EdgeOrderComparer : IComparer<object> {
		private readonly EdgeList order;

		public EdgeOrderComparer(EdgeList edgeOrder) {
			order = edgeOrder;
		}

		/// <summary>
		/// Positions come from a linear search, so each comparison costs time proportional to the
		/// length of the list.
		/// </summary>
		public int Compare(object edge1, object edge2) {
			Edge first = (Edge)edge1;
			Edge second = (Edge)edge2;
			return Comparers.CompareInts(order.IndexOf(first), order.IndexOf(second));
		}
	}
}
