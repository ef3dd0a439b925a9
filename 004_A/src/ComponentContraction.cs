/*
 * Groups a graph's edges by the group-tree component that contains them, so that each component's
 * edges can be hidden and unhidden as a unit. CreateRepresentativeEdges must run before
 * ContractEdges. It hides every edge whose endpoints have different parents and adds in its place
 * an edge between the two ancestors returned for that pair, remembering the original.
 * ContractEdges then files every edge it visits into the edge set of its endpoints' shared parent.
 * Callers walk those sets through GetIterator. RestoreEdges deletes the representatives and
 * unhides the originals, and Release frees both maps.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class ComponentContraction : IValueSource, IIteratorSource {
	protected zaldaNia.Algorithms.Graph graph;

	protected GroupTree componentMap;

	protected TreeDataMap componentFamily;

	/// <summary>
	/// Holds the representative edges added by CreateRepresentativeEdges; RestoreEdges replaces
	/// this list with a new one rather than clearing it.
	/// </summary>
	private zaldaNia.Algorithms.EdgeList createdEdges;

	/// <summary>
	/// Maps each representative edge to the original edge it replaced; GetOriginalEdge and
	/// RestoreEdges read it.
	/// </summary>
	private IEdgeMap originalEdges;

	public ComponentContraction(zaldaNia.Algorithms.Graph graph, GroupTree componentMap) {
		this.graph = graph;
		this.componentMap = componentMap;
		this.componentFamily = this.componentMap.CreateDataMap();
		this.createdEdges = new zaldaNia.Algorithms.EdgeList();
		this.originalEdges = this.graph.CreateEdgeMap();
		this.Register();
	}

	/// <summary>
	/// Hands this object to Populate as the value source, and GetValue returns a new empty
	/// GroupEdgeSet on every call. Calling it again therefore replaces any sets filled earlier.
	/// </summary>
	public virtual void Register() {
		this.componentFamily.Populate(this);
	}

	public virtual void Release() {
		this.componentMap.ClearDataMap(this.componentFamily);
		this.graph.DisposeEdgeMap(this.originalEdges);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual object GetValue() {
		return new GroupEdgeSet();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual IIterator GetIterator() {
		return this.componentFamily.GetIterator();
	}

	public virtual void ContractEdges() {
		// Refills the map with empty sets first, so running the contraction again does not file
		// edges twice.
		this.Register();
		IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			GroupTreeNode sourceItem = this.componentMap.GetItem(edgeCursor.Edge.Source);
			GroupTreeNode targetItem = this.componentMap.GetItem(edgeCursor.Edge.Target);
			// An edge whose endpoints still have different parents means representatives were not
			// created first, so contraction stops here.
			if (sourceItem.GetParentItem() != targetItem.GetParentItem()) {
				throw new System.Exception("Replace edges by their representatives!");
			}
			((GroupEdgeSet)this.componentFamily.GetValue((ComponentItem)sourceItem.GetParentItem())).AddEdge(edge);
			edgeCursor.Next();
		}
	}

	public virtual void HideComponent(GroupTreeNode node) {
		((GroupEdgeSet)this.componentFamily.GetValue(node)).HideAll(this.graph);
	}

	public virtual void UnhideComponent(GroupTreeNode node) {
		((GroupEdgeSet)this.componentFamily.GetValue(node)).UnhideAll(this.graph);
	}

	public virtual void HideAllComponents() {
		TreeWalker.VisitDepthFirstOfContainer(new ComponentContraction.HideComponentVisitor(this), this.componentFamily);
	}

	public virtual void UnhideAllComponents() {
		TreeWalker.VisitDepthFirstOfContainer(new ComponentContraction.UnhideComponentVisitor(this), this.componentFamily);
	}

	public virtual void CreateRepresentativeEdges() {
		GroupTreeNode sourceItem = null;
		GroupTreeNode targetItem = null;
		GroupTreeNode sourceAncestor = null;
		GroupTreeNode targetAncestor = null;
		IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			sourceItem = this.componentMap.GetItem(edge.Source);
			targetItem = this.componentMap.GetItem(edge.Target);
			// Only edges whose endpoints sit under different parents are replaced. The first and
			// second entries of the returned path are used as the source-side and target-side
			// ancestors, and the new edge joins their nodes.
			if (!TreeUtil.IsSameParent(sourceItem, targetItem)) {
				IIterator[] array = TreeUtil.GetPathToCommonAncestor(sourceItem, targetItem);
				sourceAncestor = (GroupTreeNode)array[0];
				targetAncestor = (GroupTreeNode)array[1];
				Edge edge2 = this.graph.CreateEdge(sourceAncestor.GetNode(), targetAncestor.GetNode());
				this.createdEdges.Add(edge2);
				// The link from representative to original is what lets the original be unhidden
				// and looked up later.
				this.originalEdges.Set(edge2, edge);
				this.graph.Hide(edge);
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Unhides each original before deleting its representative, then starts a fresh list of
	/// created edges.
	/// </summary>
	public virtual void RestoreEdges() {
		IEdgeCursor edgeCursor = this.createdEdges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			this.graph.Unhide((Edge)this.originalEdges.Get(edge));
			this.graph.RemoveEdge(edge);
			edgeCursor.Next();
		}
		this.createdEdges = new zaldaNia.Algorithms.EdgeList();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual zaldaNia.Algorithms.EdgeList CreatedEdges() {
		return this.createdEdges;
	}

	public virtual zaldaNia.Algorithms.Edge GetOriginalEdge(zaldaNia.Algorithms.Edge edge) {
		return (zaldaNia.Algorithms.Edge)this.originalEdges.Get(edge);
	}

	public class HideComponentVisitor : IVisitor {
		private readonly ComponentContraction owner;

		public virtual void Visit(IIterator item) {
			// Items that report IsAtEnd carry no edge set to hide and are skipped; the unhide
			// visitor below does the same.
			if (item.IsAtEnd()) {
				return;
			}
			((GroupEdgeSet)item).HideAll(this.owner.graph);
		}

		internal HideComponentVisitor(ComponentContraction owner) {
			this.owner = owner;
		}
	}

	public class UnhideComponentVisitor : IVisitor {
		private readonly ComponentContraction owner;

		public virtual void Visit(IIterator item) {
			if (item.IsAtEnd()) {
				return;
			}
			((GroupEdgeSet)item).UnhideAll(this.owner.graph);
		}

		internal UnhideComponentVisitor(ComponentContraction owner) {
			this.owner = owner;
		}
	}
}
