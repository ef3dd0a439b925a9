/*
 * Common base for real vertices and virtual roots. Each owns an EdgeLinkList adjacency whose two
 * ends are where edges attach and leave. Most methods look only at the first or last edge and use
 * side 0 for the front and 1 for the back, matching EdgeLink's side numbering. SideOf,
 * AttachBeside and RemoveEdge find a given edge at one end and act there, while RemoveShortcut
 * detaches a shortcut at both of its endpoints. IsMerged is false unless a subclass overrides it.
 */
namespace H
{
	using System;
	using zaldaNia.jalsaTro.Algorithms;
	internal abstract class EmbeddingNode
	{
		internal EdgeLinkList adjacency;
		internal abstract string Label();
		internal abstract int Index();
		internal abstract EmbeddingVertex RealVertex();
		internal EmbeddingNode()
		{
			adjacency = new EdgeLinkList();
		}
		internal virtual string AdjacencyText()
		{
			return CKf.Q<object>(adjacency, 300, 'Ų');
		}
		internal virtual EdgeLinkList Adjacency()
		{
			return adjacency;
		}
		internal virtual EmbeddingEdge OppositeEnd(EmbeddingEdge edge)
		{
			return adjacency.Opposite(edge);
		}
		internal virtual EmbeddingEdge FirstEdge()
		{
			return adjacency.First();
		}
		internal virtual EmbeddingEdge LastEdge()
		{
			return adjacency.Last();
		}
		internal virtual EmbeddingEdge EdgeAt(int side)
		{
			if (side != 0)
			{
				return adjacency.Last();
			}
			return adjacency.First();
		}
		/// <summary>
		/// When the list is empty, or the same edge sits at both ends, the side cannot be read from
		/// the list, so defaultSide is returned. An edge at neither end throws.
		/// </summary>
		internal virtual int SideOf(EmbeddingEdge edge, int defaultSide)
		{
			if (!adjacency.HasDistinctEnds())
			{
				return defaultSide;
			}
			if (adjacency.First() == edge)
			{
				return 0;
			}
			if (adjacency.Last() == edge)
			{
				return 1;
			}
			throw new Exception("Edge " + CKf.Q<object>(edge, 629, 'ȫ') + " not adjacent to the node" + CKf.Q<object>(this, 1022, 'Π') + "!");
		}
		/// <summary>
		/// The front is checked first, so when both ends are pending the front edge is the one
		/// removed. Returns null when neither end is pending. The list must not be empty, since
		/// First would then yield the tail sentinel's null edge.
		/// </summary>
		internal virtual EmbeddingEdge TakePendingEdge()
		{
			if (adjacency.First().IsPending())
			{
				return adjacency.FirstLink().Unlink().GetEdge();
			}
			if (adjacency.Last().IsPending())
			{
				return adjacency.LastLink().Unlink().GetEdge();
			}
			return null;
		}
		internal virtual bool HasDistinctEnds()
		{
			return adjacency.HasDistinctEnds();
		}
		internal virtual EdgeLink AppendEdge(EmbeddingEdge edge)
		{
			return adjacency.Append(edge);
		}
		internal virtual EdgeLink PrependEdge(EmbeddingEdge edge)
		{
			return adjacency.Prepend(edge);
		}
		/// <summary>
		/// Side 0 or 1 chooses the end to inspect, and the edge there must be a shortcut or the
		/// method throws. The other endpoint is found first, then the shortcut is unlinked from
		/// whichever end of that node's adjacency holds it. If neither end holds it, that node is
		/// left unchanged.
		/// </summary>
		internal virtual void RemoveShortcut(int side)
		{
			EmbeddingNode other = null;
			EmbeddingEdge shortcut = null;
			if (side == 0 && adjacency.First().IsShortcut())
			{
				other = adjacency.First().Opposite(this);
				shortcut = adjacency.FirstLink().Unlink().GetEdge();
			}
			else if (side == 1 && adjacency.Last().IsShortcut())
			{
				other = adjacency.Last().Opposite(this);
				shortcut = adjacency.LastLink().Unlink().GetEdge();
			}
			else
			{
				throw new Exception("Couldn't find any Shortcut-Edge!");
			}
			if (other.FirstEdge() == shortcut)
			{
				other.Adjacency().FirstLink().Unlink();
			}
			else if (other.LastEdge() == shortcut)
			{
				other.Adjacency().LastLink().Unlink();
			}
		}
		/// <summary>
		/// neighbor must sit at an end. At the front, the edge is prepended unless one edge
		/// occupies both ends; in that case side 1 appends and any other side prepends. At the
		/// back, the edge is always appended. For example, with adjacency [e], AttachBeside(x, e,
		/// 1) gives [e, x].
		/// </summary>
		internal virtual void AttachBeside(EmbeddingEdge edge, EmbeddingEdge neighbor, int side)
		{
			if (adjacency.First() == neighbor)
			{
				if (HasDistinctEnds())
				{
					PrependEdge(edge);
					return;
				}
				if (side != 0)
				{
					AppendEdge(edge);
					return;
				}
				PrependEdge(edge);
				return;
			}
			if (adjacency.Last() == neighbor)
			{
				AppendEdge(edge);
				return;
			}
			throw new Exception("Edge was not found!");
		}
		/// <summary>
		/// The two ends are tried first for a constant-time unlink; otherwise the method falls back
		/// to a linear scan through Remove.
		/// </summary>
		internal virtual void RemoveEdge(EmbeddingEdge edge)
		{
			if (adjacency.First() == edge)
			{
				adjacency.FirstLink().Unlink();
				return;
			}
			if (adjacency.Last() == edge)
			{
				adjacency.LastLink().Unlink();
				return;
			}
			adjacency.Remove(edge);
		}
		internal virtual bool IsMerged()
		{
			return false;
		}
	}
}
