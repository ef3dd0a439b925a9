/*
 * Embedding node paired with a parent vertex and a child vertex. It shares the parent's Index and
 * resolves to the parent through RealVertex. Flip reverses its adjacency and flips the orientation
 * of the child's parent edge. MarkMerged records the merge and removes the root from its RootList
 * through the stored RootLink. The low-point tests read the child's LowPoint.
 */
namespace H
{
	using System;
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class VirtualRoot : EmbeddingNode
	{
		private EmbeddingVertex vertex;
		private EmbeddingVertex child;
		private RootLink link;
		private bool merged;
		internal VirtualRoot(EmbeddingVertex parent, EmbeddingVertex childVertex)
		{
			vertex = parent;
			child = childVertex;
		}
		public override string ToString()
		{
			if (adjacency != null)
			{
				return zY.t(new object[]
				{
					Index(),
					"^",
					child.Index(),
					": ",
					CKf.Q<object>(adjacency, 921, 'χ')
				}, 776, 854);
			}
			return string.Concat(Index().ToString(), "^", child.Index().ToString());
		}
		internal override string Label()
		{
			return UK.a<object, object, object>(Index(), "^", child.Index(), '͍', 844);
		}
		internal override EmbeddingVertex RealVertex()
		{
			return vertex;
		}
		internal EmbeddingVertex Child()
		{
			return child;
		}
		/// <summary>
		/// Reversing only swaps the adjacency's sentinels. A null child skips the edge flip.
		/// </summary>
		internal void Flip()
		{
			adjacency.Reverse();
			if (child != null)
			{
				child.ParentEdge().Flip();
			}
		}
		/// <summary>
		/// link is cleared after unlinking, so a second call does not unlink again. The root leaves
		/// its list only if SetLink was called beforehand.
		/// </summary>
		internal void MarkMerged()
		{
			merged = true;
			if (link != null)
			{
				link.Unlink();
			}
			link = null;
		}
		/// <summary>
		/// Only the flag is reset; the root is not put back into any RootList.
		/// </summary>
		internal void ClearMerged()
		{
			merged = false;
		}
		internal void SetLink(RootLink value)
		{
			link = value;
		}
		internal override int Index()
		{
			return vertex.Index();
		}
		internal bool HasLowPointBelow(int value)
		{
			return child.LowPoint() < value;
		}
		internal bool HasLowPointAt(int value)
		{
			return child.LowPoint() == value;
		}
		internal override bool IsMerged()
		{
			return merged;
		}
	}
}
