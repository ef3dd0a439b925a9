/*
 * Picks a uniform spanning tree within each group-tree component and returns the edges left
 * outside all trees. Through a ComponentContraction it unhides one component's edge set at a time
 * and collects the SpanningTrees.Uniform results into treeEdges. It then swaps representative tree
 * edges for their originals, subtracts the trees from the full edge list and removes the
 * representatives.
 */
using zaldaNia.Algorithms;

internal class SpanningEdgeSelector {
	private zaldaNia.Algorithms.Graph graph;

	private GroupTree groupTree;

	private ComponentContraction contraction;

	private zaldaNia.Algorithms.EdgeList treeEdges;

	private zaldaNia.Algorithms.EdgeList remainingEdges;

	public SpanningEdgeSelector(zaldaNia.Algorithms.Graph graph, GroupTree groupTree) {
		this.graph = graph;
		this.groupTree = groupTree;
		this.contraction = new ComponentContraction(this.graph, this.groupTree);
		this.treeEdges = new zaldaNia.Algorithms.EdgeList();
		this.remainingEdges = new zaldaNia.Algorithms.EdgeList();
	}

	public virtual void Release() {
		this.contraction.Release();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual zaldaNia.Algorithms.EdgeList RemainingEdges() {
		return this.remainingEdges;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual zaldaNia.Algorithms.EdgeList TreeEdges() {
		return this.treeEdges;
	}

	public static zaldaNia.Algorithms.EdgeList SelectRemainingEdges(zaldaNia.Algorithms.Graph graph, GroupTree groupTree) {
		SpanningEdgeSelector selector = new SpanningEdgeSelector(graph, groupTree);
		selector.Compute();
		selector.Release();
		return selector.RemainingEdges();
	}

	public virtual void Compute() {
		this.treeEdges.Clear();
		this.remainingEdges.Clear();
		// This list is filled before any representatives exist, so it holds only original edges.
		this.remainingEdges.AddAll(this.graph.GetEdgeCursor());
		this.contraction.CreateRepresentativeEdges();
		this.contraction.ContractEdges();
		this.CollectSpanningTrees();
		IEdgeCursor edgeCursor = this.treeEdges.Edges();
		// The walk runs backward from the last collected edge, so originals appended at the end
		// lie behind the cursor and are not revisited.
		edgeCursor.ToLast();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			Edge edge2 = this.contraction.GetOriginalEdge(edge);
			if (edge2 != null) {
				this.treeEdges.AddLast(edge2);
				this.treeEdges.Remove(edge);
			}
			edgeCursor.Prev();
		}
		// What remains is every original edge that is not part of any component's tree.
		this.remainingEdges.RemoveAll(this.treeEdges);
		this.contraction.RestoreEdges();
	}

	private void CollectSpanningTrees() {
		this.contraction.HideAllComponents();
		TreeWalker.VisitDepthFirstOfContainer(new SpanningEdgeSelector.UniformTreeVisitor(this), this.contraction);
		this.contraction.UnhideAllComponents();
	}

	private class UniformTreeVisitor : IVisitor {
		internal GroupEdgeSet component;

		internal zaldaNia.Algorithms.EdgeList spanningEdges;

		private readonly SpanningEdgeSelector owner;

		public virtual void Visit(IIterator item) {
			this.component = (GroupEdgeSet)item;
			if (this.component.IsAtEnd()) {
				return;
			}
			// Because only this component's set is unhidden, the tree is built from its edges
			// alone.
			this.component.UnhideAll(this.owner.graph);
			this.spanningEdges = SpanningTrees.Uniform(this.owner.graph);
			this.owner.treeEdges.AddAll(this.spanningEdges.Edges());
			this.component.HideAll(this.owner.graph);
		}

		internal UniformTreeVisitor(SpanningEdgeSelector owner) {
			this.owner = owner;
		}
	}
}
