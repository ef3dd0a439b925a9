/*
 * For each group-tree component separately, finds the edges that would make that component's edge
 * set connected or biconnected, or checks whether every component is connected. It contracts edges
 * through a ComponentContraction, hides all component sets, and then unhides one set at a time.
 * The whole-graph GraphConnectivity calls therefore see only that component's edges, and the set
 * is hidden again before the next one. RestoreEdges removes the representative edges at the end,
 * while the augmentation edges stay in the graph and are returned.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class ConnectivityEdgeFinder {
	private Graph graph;

	private GroupTree groupTree;

	private ComponentContraction contraction;

	private zaldaNia.Algorithms.EdgeList addedEdges;

	/// <summary>
	/// Set by ComputeConnected or ComputeBiconnected just before Compute; ConnectingVisitor throws
	/// for any other value.
	/// </summary>
	private int mode;

	private const int ConnectedMode = 0;

	private const int BiconnectedMode = 1;

	public ConnectivityEdgeFinder(Graph graph, GroupTree groupTree) {
		this.graph = graph;
		this.groupTree = groupTree;
		this.contraction = new ComponentContraction(this.graph, this.groupTree);
		this.addedEdges = new zaldaNia.Algorithms.EdgeList();
	}

	public virtual void Release() {
		this.contraction.Release();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual zaldaNia.Algorithms.EdgeList AddedEdges() {
		return this.addedEdges;
	}

	/// <summary>
	/// The finder is released before returning, but the added-edge list is its own object and stays
	/// usable.
	/// </summary>
	public static zaldaNia.Algorithms.EdgeList MakeConnectedEdges(Graph graph, GroupTree groupTree) {
		ConnectivityEdgeFinder finder = new ConnectivityEdgeFinder(graph, groupTree);
		finder.ComputeConnected();
		finder.Release();
		return finder.AddedEdges();
	}

	public static zaldaNia.Algorithms.EdgeList MakeBiconnectedEdges(Graph graph, GroupTree groupTree) {
		ConnectivityEdgeFinder finder = new ConnectivityEdgeFinder(graph, groupTree);
		finder.ComputeBiconnected();
		finder.Release();
		return finder.AddedEdges();
	}

	public static bool IsGraphConnected(Graph graph, GroupTree groupTree) {
		ConnectivityEdgeFinder finder = new ConnectivityEdgeFinder(graph, groupTree);
		bool result = finder.CheckConnected();
		finder.Release();
		return result;
	}

	private void ComputeBiconnected() {
		this.mode = BiconnectedMode;
		this.Compute();
	}

	private void ComputeConnected() {
		this.mode = ConnectedMode;
		this.Compute();
	}

	/// <summary>
	/// Representatives must exist before ContractEdges, which throws otherwise. RestoreEdges runs
	/// last so that no representative outlives the call. The augmentation edges are not in the
	/// contraction's created list, so RestoreEdges leaves them in place.
	/// </summary>
	private void Compute() {
		this.addedEdges.Clear();
		this.contraction.CreateRepresentativeEdges();
		this.contraction.ContractEdges();
		this.VisitComponents();
		this.contraction.RestoreEdges();
	}

	private void VisitComponents() {
		this.contraction.HideAllComponents();
		TreeWalker.VisitDepthFirstOfContainer(new ConnectivityEdgeFinder.ConnectingVisitor(this), this.contraction);
		this.contraction.UnhideAllComponents();
	}

	/// <summary>
	/// Follows the same contract, hide, visit, unhide and restore order as Compute, but only reads
	/// connectivity and adds no edges.
	/// </summary>
	private bool CheckConnected() {
		this.contraction.CreateRepresentativeEdges();
		this.contraction.ContractEdges();
		this.contraction.HideAllComponents();
		ConnectivityEdgeFinder.ConnectivityVisitor visitor = new ConnectivityEdgeFinder.ConnectivityVisitor(this);
		TreeWalker.VisitDepthFirstOfContainer(visitor, this.contraction);
		this.contraction.UnhideAllComponents();
		this.contraction.RestoreEdges();
		return visitor.connected;
	}

	private class ConnectingVisitor : IVisitor {
		internal GroupEdgeSet component;

		internal zaldaNia.Algorithms.EdgeList connectionEdges;

		private readonly ConnectivityEdgeFinder owner;

		public virtual void Visit(IIterator item) {
			this.component = (GroupEdgeSet)item;
			if (this.component.IsAtEnd()) {
				return;
			}
			this.component.UnhideAll(this.owner.graph);
			if (this.owner.mode == ConnectedMode) {
				this.connectionEdges = GraphConnectivity.MakeConnected(this.owner.graph);
			} else if (this.owner.mode == BiconnectedMode) {
				this.connectionEdges = GraphConnectivity.MakeBiconnected(this.owner.graph);
			} else {
				throw new System.Exception("Bad connection mode!");
			}
			IEdgeCursor edgeCursor = this.connectionEdges.Edges();
			while (edgeCursor.Ok) {
				this.owner.addedEdges.Add(edgeCursor.Edge);
				// Adding each new edge to the component's own set lets the HideAll below hide it
				// together with the rest. Components visited later therefore do not see it.
				this.component.AddEdge(edgeCursor.Edge);
				edgeCursor.Next();
			}
			this.component.HideAll(this.owner.graph);
		}

		internal ConnectingVisitor(ConnectivityEdgeFinder owner) {
			this.owner = owner;
		}
	}

	private class ConnectivityVisitor : IVisitor {
		internal GroupEdgeSet component;

		/// <summary>
		/// Starts true and can only be cleared, and every component is still visited after one
		/// fails.
		/// </summary>
		internal bool connected = true;

		private readonly ConnectivityEdgeFinder owner;

		public virtual void Visit(IIterator item) {
			this.component = (GroupEdgeSet)item;
			if (this.component.IsAtEnd()) {
				return;
			}
			this.component.UnhideAll(this.owner.graph);
			if (!GraphConnectivity.IsConnected(this.owner.graph)) {
				this.connected = false;
			}
			this.component.HideAll(this.owner.graph);
		}

		internal ConnectivityVisitor(ConnectivityEdgeFinder owner) {
			this.owner = owner;
		}
	}
}
