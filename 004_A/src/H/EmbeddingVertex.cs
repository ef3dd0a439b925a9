/*
 * Real vertex of the embedding, tied to a Ya value. It holds what the test queries about it: an
 * index, a parent edge, child and back edges, a least ancestor and a low point. Its RootList
 * collects virtual roots, and IsExternallyActive, IsPertinent and IsInactive combine these numbers
 * with the low point of the first or last root's child for a given value. MergeRoot builds a
 * shortcut between the outer neighbours through CVC.H and splices one root's adjacency into this
 * vertex's adjacency. MergePendingRoots appends the adjacency of every root queued by
 * AddPendingRoot.
 */
namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class EmbeddingVertex : EmbeddingNode
	{
		private Ya node;
		private RootList roots;
		private Rq pendingRoots;
		private EmbeddingEdge parentEdge;
		private Rq childEdges;
		private Rq backEdges;
		private Rq attachedEdges;
		/// <summary>
		/// The constructor and SetIndex both reset index, leastAncestor and lowPoint to the given
		/// index, so these defaults do not survive construction.
		/// </summary>
		private int index = -1;
		private int leastAncestor = int.MaxValue;
		private int lowPoint = int.MaxValue;
		internal EmbeddingVertex(Ya graphNode, int dfsIndex, EmbeddingEdge treeEdge)
		{
			node = null;
			roots = new RootList();
			childEdges = new Rq();
			backEdges = new Rq();
			attachedEdges = null;
			node = graphNode;
			index = dfsIndex;
			lowPoint = dfsIndex;
			leastAncestor = dfsIndex;
			parentEdge = treeEdge;
		}
		public override string ToString()
		{
			if (adjacency != null)
			{
				return IG.b(Index(), 742, 'ˌ') + ": " + CKf.Q<object>(adjacency, 795, 'ͅ');
			}
			return System.Convert.ToString(Index());
		}
		internal override string Label()
		{
			return IG.b(Index(), 1016, 'ϒ');
		}
		internal override EmbeddingVertex RealVertex()
		{
			return this;
		}
		internal RootLink AppendRoot(VirtualRoot root)
		{
			return roots.Append(root);
		}
		internal RootLink PrependRoot(VirtualRoot root)
		{
			return roots.Prepend(root);
		}
		internal RootList Roots()
		{
			return roots;
		}
		internal Rq ChildEdges()
		{
			return childEdges;
		}
		/// <summary>
		/// Takes the root's edge on rootSide and this vertex's edge on vertexSide, finds the nodes
		/// at their far ends, and finds which side each edge occupies there, defaulting to the
		/// opposite side when a neighbour has one edge at both ends. CVC.H then receives those
		/// neighbours, sides and the summed weight; two plain edges give a weight of 2.
		/// </summary>
		internal EmbeddingEdge MergeRoot(VirtualRoot root, int rootSide, int vertexSide)
		{
			EmbeddingEdge rootEdge = root.EdgeAt(rootSide);
			if (rootEdge == null)
			{
				GraphAlgorithmBase.WriteLine<string, System.IO.TextWriter>(zo.O(247, 228), "Error!", 333, 'ħ');
			}
			EmbeddingNode rootNeighbor = rootEdge.Opposite(root);
			int rootNeighborSide = rootNeighbor.SideOf(rootEdge, rootSide ^ 1);
			EmbeddingEdge vertexEdge = EdgeAt(vertexSide);
			EmbeddingNode vertexNeighbor = vertexEdge.Opposite(this);
			// Any pending edge at an end of the vertex-side neighbour is lifted off before SideOf
			// runs, so the side is read from the remaining edges. After the shortcut is made, the
			// pending edge is restored at the end given by vertexNeighborSide.
			EmbeddingEdge pending = vertexNeighbor.TakePendingEdge();
			int vertexNeighborSide = vertexNeighbor.SideOf(vertexEdge, vertexSide ^ 1);
			EmbeddingEdge shortcut = CVC.H(rootNeighbor, vertexNeighbor, rootNeighborSide, vertexNeighborSide, rootEdge.Weight() + vertexEdge.Weight());
			if (pending != null)
			{
				if (vertexNeighborSide == 0)
				{
					vertexNeighbor.PrependEdge(pending);
				}
				else if (vertexNeighborSide == 1)
				{
					vertexNeighbor.AppendEdge(pending);
				}
			}
			// MarkMerged also unlinks the root from its RootList. From now on, edges whose source
			// is this root resolve to this vertex.
			root.MarkMerged();
			// Flipping when the sides match brings the two edges joined by the shortcut next to
			// each other at the junction. For example, with both sides 0, the flip moves the
			// root's front edge to its back, and PrependAll then places it directly before this
			// vertex's old first edge.
			if (rootSide == vertexSide)
			{
				root.Flip();
			}
			if (vertexSide == 0)
			{
				adjacency.PrependAll(root.Adjacency());
			}
			else
			{
				adjacency.AppendAll(root.Adjacency());
			}
			return shortcut;
		}
		internal void AddPendingRoot(VirtualRoot root)
		{
			if (pendingRoots == null)
			{
				pendingRoots = new Rq();
			}
			pendingRoots.Add(root);
		}
		/// <summary>
		/// Each queued root's adjacency is appended in the order the iterator from k yields, and
		/// each root is marked merged.
		/// </summary>
		internal void MergePendingRoots()
		{
			if (pendingRoots != null)
			{
				CU iterator = pendingRoots.k();
				while (iterator.t)
				{
					VirtualRoot root = (VirtualRoot)iterator.v();
					adjacency.AppendAll(root.Adjacency());
					root.MarkMerged();
				}
			}
		}
		internal Rq PendingRoots()
		{
			return pendingRoots;
		}
		internal override int Index()
		{
			return index;
		}
		internal void SetIndex(int dfsIndex, EmbeddingEdge treeEdge)
		{
			index = dfsIndex;
			leastAncestor = dfsIndex;
			lowPoint = dfsIndex;
			parentEdge = treeEdge;
		}
		internal Ya GraphNode()
		{
			return node;
		}
		internal EmbeddingEdge ParentEdge()
		{
			return parentEdge;
		}
		internal int ParentIndex()
		{
			if (parentEdge == null)
			{
				return -1;
			}
			return parentEdge.Opposite(this).Index();
		}
		/// <summary>
		/// lowPoint is then lowered to leastAncestor when that is smaller, which keeps lowPoint no
		/// greater than leastAncestor.
		/// </summary>
		internal void UpdateLeastAncestor(int value)
		{
			leastAncestor = xj.AS.u(leastAncestor, value, 571, 602);
			lowPoint = System.Math.Min(leastAncestor, lowPoint);
		}
		internal void UpdateLowPoint(int value)
		{
			lowPoint = xj.AS.u(lowPoint, value, 570, 603);
		}
		internal int LowPoint()
		{
			return lowPoint;
		}
		internal void AddChildEdge(EmbeddingEdge edge)
		{
			childEdges.U(edge);
		}
		internal Rq BackEdges()
		{
			return backEdges;
		}
		internal EmbeddingEdge LastChildEdge()
		{
			return (EmbeddingEdge)childEdges.h();
		}
		internal void AddBackEdge(EmbeddingEdge edge)
		{
			backEdges.U(edge);
		}
		/// <summary>
		/// Returns -1 when there are no back edges, so the equality test in IsPertinent fails for
		/// any non-negative value.
		/// </summary>
		internal int LastBackEdgeSourceIndex()
		{
			if (backEdges.Empty)
			{
				return -1;
			}
			return ((EmbeddingEdge)backEdges.h()).Source().Index();
		}
		/// <summary>
		/// Returns 2147483647, which is int.MaxValue, when there are no back edges, so the result
		/// never counts as smaller than any index.
		/// </summary>
		internal int FirstBackEdgeSourceIndex()
		{
			if (backEdges.Empty)
			{
				return 2147483647;
			}
			return ((EmbeddingEdge)backEdges.f()).Source().Index();
		}
		internal EmbeddingEdge TakeBackEdge()
		{
			if (backEdges.Empty)
			{
				return null;
			}
			EmbeddingEdge edge = (EmbeddingEdge)backEdges.M();
			return edge;
		}
		internal EmbeddingEdge LastBackEdge()
		{
			if (backEdges.Empty)
			{
				return null;
			}
			return (EmbeddingEdge)backEdges.h();
		}
		/// <summary>
		/// True when leastAncestor is below value, or when the first root's child has a low point
		/// below value. An empty RootList returns the sentinel's null root from First, and the null
		/// check relies on that.
		/// </summary>
		internal bool IsExternallyActive(int value)
		{
			if (leastAncestor < value)
			{
				return true;
			}
			if (roots.First() == null)
			{
				return false;
			}
			return roots.First().HasLowPointBelow(value);
		}
		internal bool IsFirstRoot(VirtualRoot root)
		{
			return roots.First() == root;
		}
		/// <summary>
		/// Only the last root is checked, and its child's low point must equal value exactly.
		/// </summary>
		internal bool HasPertinentRoot(int value)
		{
			return roots.Last() != null && roots.Last().HasLowPointAt(value);
		}
		internal bool IsPertinent(int value)
		{
			return HasPertinentRoot(value) || LastBackEdgeSourceIndex() == value;
		}
		internal bool IsInactive(int value)
		{
			return !this.IsPertinent(value) && !IsExternallyActive(value);
		}
		/// <summary>
		/// The list is created on first use. Until then, or until SetAttachedEdges replaces it,
		/// AttachedEdges returns null.
		/// </summary>
		internal void AddAttachedEdge(YC edge)
		{
			if (attachedEdges == null)
			{
				attachedEdges = new Rq();
			}
			attachedEdges.Add(edge);
		}
		internal Rq AttachedEdges()
		{
			return attachedEdges;
		}
		internal void SetAttachedEdges(Rq edges)
		{
			attachedEdges = edges;
		}
	}
}
