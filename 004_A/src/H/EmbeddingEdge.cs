/*
 * Edge of the embedding between two EmbeddingNode ends that carries, in an Rq, the original edges
 * it stands for. An edge built without an original edge has a null collection and counts as a
 * shortcut. An edge with originals counts as pending until MarkEmbedded is called. orientation
 * starts at 1 and Flip negates it. Source and Opposite replace a merged source with its
 * RealVertex, so once a virtual root is merged, the edge reports the real vertex at that end.
 */
namespace H
{
	using System;
	using zaldaNia.jalsaTro.Algorithms;
	internal class EmbeddingEdge
	{
		private Rq originalEdges;
		private EmbeddingNode source;
		private EmbeddingNode target;
		private bool embedded;
		private int orientation = 1;
		internal EmbeddingEdge(EmbeddingNode from, EmbeddingNode to, YC originalEdge)
		{
			originalEdges = null;
			originalEdges = new Rq();
			originalEdges.Add(originalEdge);
			source = from;
			target = to;
		}
		internal EmbeddingEdge(EmbeddingNode from, EmbeddingNode to)
		{
			originalEdges = null;
			source = from;
			target = to;
		}
		public override string ToString()
		{
			string text = RE.KKM.G<string, string, string>(source.Label(), "->", target.Label(), 119, 46);
			if (orientation < 0)
			{
				text = aB.m<string, string>("-", text, 929, 896);
			}
			if (IsShortcut())
			{
				text = aB.m<string, string>(text, "*", 919, 950);
			}
			if (!IsEmbedded())
			{
				text += " (ne)";
			}
			return text;
		}
		internal virtual Rq OriginalEdges()
		{
			return originalEdges;
		}
		internal virtual bool IsShortcut()
		{
			return originalEdges == null;
		}
		internal virtual bool IsPending()
		{
			return originalEdges != null && !embedded;
		}
		/// <summary>
		/// Only the source end is resolved through RealVertex. A node that matches neither end
		/// throws.
		/// </summary>
		internal virtual EmbeddingNode Opposite(EmbeddingNode node)
		{
			if (source.IsMerged())
			{
				source = source.RealVertex();
			}
			if (source == node)
			{
				return target;
			}
			if (target == node)
			{
				return source;
			}
			throw new Exception("The edge " + CKf.Q<object>(this, 209, '\u008F') + " is not connected to the node " + CKf.Q<object>(node, 553, 'ɷ') + "!");
		}
		internal virtual void SetSource(EmbeddingNode node)
		{
			source = node;
		}
		internal virtual EmbeddingNode Source()
		{
			if (source.IsMerged())
			{
				source = source.RealVertex();
			}
			return source;
		}
		internal virtual EmbeddingNode Target()
		{
			return target;
		}
		internal virtual void Flip()
		{
			orientation *= -1;
		}
		internal virtual int Orientation()
		{
			return orientation;
		}
		/// <summary>
		/// Requires an edge built with an original edge, because the two-argument constructor
		/// leaves originalEdges null.
		/// </summary>
		internal virtual void AddOriginalEdge(YC edge)
		{
			originalEdges.Add(edge);
		}
		/// <summary>
		/// A shortcut reports 0 here instead of reading the null collection.
		/// </summary>
		internal virtual int OriginalEdgeCount()
		{
			if (originalEdges == null)
			{
				return 0;
			}
			return originalEdges.Count;
		}
		internal virtual YC FirstOriginalEdge()
		{
			return (YC)originalEdges.f();
		}
		internal virtual void MarkEmbedded()
		{
			embedded = true;
		}
		internal virtual bool IsEmbedded()
		{
			return embedded;
		}
		/// <summary>
		/// Plain edges weigh 1. ShortcutEdge overrides this with a stored weight, and MergeRoot
		/// adds two such weights together for a new shortcut.
		/// </summary>
		internal virtual int Weight()
		{
			return 1;
		}
	}
}
