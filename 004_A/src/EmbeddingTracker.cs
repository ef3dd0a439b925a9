/*
 * Keeps a side per edge (0 none, 1 left, 2 right) for a planarized embedding, plus a first
 * incoming and a first outgoing edge per node. Its IEdgeRouter methods keep both in step when
 * edges are split, merged or bent: pieces inherit the side and each linked twin gets the flipped
 * side. When given an embedding, the tracker adds itself as that embedding's listener. Node
 * records are created lazily on the first read or write. NormalizeSides recomputes first edges
 * from the sides, and HasSingleSourceAndSink counts nodes whose out-edges lie on one side only.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class EmbeddingTracker : IEdgeRouter
{
	/// <summary>
	/// One node's first incoming and first outgoing edge; both start as null.
	/// </summary>
	public class NodeRecord
	{
		private Edge incoming;

		private Edge outgoing;

		internal virtual void SetIncoming(Edge edge)
		{
			incoming = edge;
		}

		internal virtual void SetOutgoing(Edge edge)
		{
			outgoing = edge;
		}

		internal virtual Edge GetIncoming()
		{
			return incoming;
		}

		internal virtual Edge GetOutgoing()
		{
			return outgoing;
		}
	}

	/// <summary>
	/// Exposes GetSide through IDataProvider.GetInt, so an edge's side can be read as 0, 1 or 2.
	/// </summary>
	private sealed class EdgeSideProvider : DataProviderAdapter
	{
		private readonly EmbeddingTracker tracker;

		public EdgeSideProvider(EmbeddingTracker owner)
		{
			tracker = owner;
		}

		public override int GetInt(object dataHolder)
		{
			return tracker.GetSide((Edge)dataHolder);
		}
	}

	public const int SideNone = 0;

	public const int SideLeft = 1;

	public const int SideRight = 2;

	/// <summary>
	/// Both maps are created on HostGraph and are disposed only by ReleaseMaps.
	/// </summary>
	protected INodeMap NodeRecords;

	protected IEdgeMap EdgeSides;

	protected PlanarizedEmbedding OwnerEmbedding;

	protected Graph HostGraph;

	public EmbeddingTracker(Graph graph)
	{
		OwnerEmbedding = null;
		HostGraph = null;
		HostGraph = graph;
		NodeRecords = graph.CreateNodeMap();
		EdgeSides = graph.CreateEdgeMap();
	}

	public EmbeddingTracker(PlanarizedEmbedding embedding)
		: this(embedding.Graph())
	{
		SetOwnerEmbedding(embedding);
	}

	/// <summary>
	/// Also adds this tracker as the embedding's listener. The split and merge handlers read
	/// OwnerEmbedding, so it must be set before they run. A second call registers with the new
	/// embedding without removing the earlier registration.
	/// </summary>
	[SpecialName]
	public virtual void SetOwnerEmbedding(PlanarizedEmbedding embedding)
	{
		OwnerEmbedding = embedding;
		embedding.AddListener(this);
	}

	internal virtual PlanarizedEmbedding GetOwnerEmbedding()
	{
		return OwnerEmbedding;
	}

	public virtual void ReleaseMaps()
	{
		HostGraph.DisposeNodeMap(NodeRecords);
		HostGraph.DisposeEdgeMap(EdgeSides);
	}

	public virtual void SetFirstIncoming(Node node, Edge edge)
	{
		GetOrCreateRecord(node).SetIncoming(edge);
	}

	public virtual void SetFirstOutgoing(Node node, Edge edge)
	{
		GetOrCreateRecord(node).SetOutgoing(edge);
	}

	/// <summary>
	/// Reading also creates an empty record, so a node never set returns null.
	/// </summary>
	public virtual Edge GetFirstIncoming(Node node)
	{
		return GetOrCreateRecord(node).GetIncoming();
	}

	public virtual Edge GetFirstOutgoing(Node node)
	{
		return GetOrCreateRecord(node).GetOutgoing();
	}

	public virtual int GetSide(Edge edge)
	{
		return EdgeSides.GetInt(edge);
	}

	public virtual void SetSide(Edge edge, int side)
	{
		EdgeSides.SetInt(edge, side);
	}

	/// <summary>
	/// Handles an edge replaced by a chain of edges; replacements must hold at least one edge.
	/// Every replacement takes the edge's side and every replacement's twin takes the opposite
	/// side. A first-edge slot at the source that held the edge moves to the first replacement. A
	/// slot at the target that held the twin moves to the twin of the last replacement, since that
	/// twin leaves the target.
	/// </summary>
	public virtual void RouteToEdges(Edge edge, Edge[] replacements)
	{
		Node source = edge.Source;
		Node target = edge.Target;
		int side = EdgeSides.GetInt(edge);
		int oppositeSide = FlipSide(side);
		for (int i = 0; i < replacements.Length; i++)
		{
			EdgeSides.SetInt(replacements[i], side);
			EdgeSides.SetInt(OwnerEmbedding.GetLinkedEdge(replacements[i]), oppositeSide);
		}
		Edge mirror = OwnerEmbedding.GetLinkedEdge(edge);
		Edge first = replacements[0];
		Edge lastMirror = OwnerEmbedding.GetLinkedEdge(replacements[replacements.Length - 1]);
		if (edge == GetFirstIncoming(source))
		{
			SetFirstIncoming(source, first);
		}
		if (edge == GetFirstOutgoing(source))
		{
			SetFirstOutgoing(source, first);
		}
		// Without a linked twin, the target's first edges stay as they are.
		if (mirror != null)
		{
			if (mirror == GetFirstIncoming(target))
			{
				SetFirstIncoming(target, lastMirror);
			}
			if (mirror == GetFirstOutgoing(target))
			{
				SetFirstOutgoing(target, lastMirror);
			}
		}
	}

	/// <summary>
	/// Reverse of RouteToEdges: at the first part's source, the merged edge takes over any
	/// first-edge slot held by the first part.
	/// </summary>
	public virtual void RouteFromEdges(Edge[] parts, Edge edge)
	{
		Edge mirror = OwnerEmbedding.GetLinkedEdge(edge);
		Edge firstPart = parts[0];
		Edge secondMirror = OwnerEmbedding.GetLinkedEdge(parts[parts.Length - 1]);
		if (GetFirstOutgoing(firstPart.Source) == firstPart)
		{
			SetFirstOutgoing(firstPart.Source, edge);
		}
		if (GetFirstIncoming(firstPart.Source) == firstPart)
		{
			SetFirstIncoming(firstPart.Source, edge);
		}
		// The twin of the last part leaves the far end, so that node's first edge becomes the
		// twin of the merged edge.
		if (GetFirstOutgoing(secondMirror.Source) == secondMirror)
		{
			SetFirstOutgoing(secondMirror.Source, mirror);
		}
		if (GetFirstIncoming(secondMirror.Source) == secondMirror)
		{
			SetFirstIncoming(secondMirror.Source, mirror);
		}
		// The merged edge takes the first part's side and its twin the flipped side; sides of the
		// other parts are not read.
		EdgeSides.SetInt(edge, EdgeSides.GetInt(firstPart));
		EdgeSides.SetInt(mirror, FlipSide(EdgeSides.GetInt(edge)));
	}

	/// <summary>
	/// Gives the twin of a bent edge the opposite of the edge's side; the face arrays are not read.
	/// </summary>
	public virtual void ApplyBends(Edge edge, Face[] oldFaces, Face[] newFaces)
	{
		int side = EdgeSides.GetInt(edge);
		EdgeSides.SetInt(OwnerEmbedding.GetLinkedEdge(edge), FlipSide(side));
	}

	public virtual void ApplyPorts(Edge edge, Face[] oldFaces, Face[] newFaces)
	{
	}

	[SpecialName]
	public virtual IDataProvider GetSideProvider()
	{
		return new EdgeSideProvider(this);
	}

	/// <summary>
	/// A node is right-only when its out-edges include side 2 but no side 1, and left-only the
	/// other way round; nodes with no sided edge or with both sides count as neither. For example,
	/// nodes with sides {2,2}, {1,0}, {1,2} and {0} give one of each, so the result is true. Any
	/// other pair of counts returns false.
	/// </summary>
	public virtual bool HasSingleSourceAndSink()
	{
		int rightOnlyNodes = 0;
		int leftOnlyNodes = 0;
		for (INodeCursor nodeCursor = HostGraph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
		{
			int side;
			int leftCount = 0;
			int rightCount = 0;
			for (IEdgeCursor outEdgeCursor = nodeCursor.Node.GetOutEdgeCursor(null); outEdgeCursor.Ok; outEdgeCursor.Next())
			{
				side = GetSide(outEdgeCursor.Edge);
				if (side == 1)
				{
					leftCount++;
				}
				else if (side == 2)
				{
					rightCount++;
				}
			}
			if (leftCount == 0 && rightCount > 0)
			{
				rightOnlyNodes++;
			}
			else if (leftCount > 0 && rightCount == 0)
			{
				leftOnlyNodes++;
			}
		}
		if (rightOnlyNodes == 1 && leftOnlyNodes == 1)
		{
			return true;
		}
		return false;
	}

	public virtual void NormalizeSides(Node source, Node sink)
	{
		// For every node except source and sink, walks its out-edges cyclically to the first edge
		// that has a side. From there it goes on to the first edge of the opposite side, and then
		// back to the first edge of the starting side. Each of these two transition edges is
		// stored as first incoming when its side is 2 and as first outgoing otherwise. A node with
		// one block of each side thus gets both slots set.
		for (INodeCursor nodeCursor = OwnerEmbedding.Graph().GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
		{
			if (source.Equals(nodeCursor.Node) || sink.Equals(nodeCursor.Node))
			{
				continue;
			}
			IEdgeCursor edgeCursor = nodeCursor.Node.GetOutEdgeCursor(null);
			for (; edgeCursor.Ok; edgeCursor.CyclicNext())
			{
				if (EdgeSides.GetInt(edgeCursor.Edge) != 0)
				{
					break;
				}
			}
			int side = EdgeSides.GetInt(edgeCursor.Edge);
			// Side 2 maps to 1 and every other value to 2, which matches FlipSide only for sides 1
			// and 2.
			int oppositeSide = (side == 2) ? 1 : 2;
			while (edgeCursor.Ok && EdgeSides.GetInt(edgeCursor.Edge) != oppositeSide)
			{
				edgeCursor.CyclicNext();
			}
			if (EdgeSides.GetInt(edgeCursor.Edge) == 2)
			{
				SetFirstIncoming(nodeCursor.Node, edgeCursor.Edge);
			}
			else
			{
				SetFirstOutgoing(nodeCursor.Node, edgeCursor.Edge);
			}
			while (edgeCursor.Ok && EdgeSides.GetInt(edgeCursor.Edge) != side)
			{
				edgeCursor.CyclicNext();
			}
			if (EdgeSides.GetInt(edgeCursor.Edge) == 2)
			{
				SetFirstIncoming(nodeCursor.Node, edgeCursor.Edge);
			}
			else
			{
				SetFirstOutgoing(nodeCursor.Node, edgeCursor.Edge);
			}
		}
	}

	/// <summary>
	/// Debug text with one line per node, giving its first incoming and first outgoing edge; a
	/// missing edge prints as nothing.
	/// </summary>
	public virtual string DumpFirstEdges()
	{
		StringBuilder stringBuilder = new StringBuilder("\n");
		for (INodeCursor nodeCursor = OwnerEmbedding.Graph().GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
		{
			Node node = nodeCursor.Node;
			string[] parts = new string[7] { "Node: ", null, null, null, null, null, null };
			parts[1] = ((node == null) ? null : node.ToString());
			parts[2] = " First Incoming: ";
			parts[3] = GetFirstIncoming(node)?.ToString();
			parts[4] = " First Outgoing: ";
			parts[5] = GetFirstOutgoing(node)?.ToString();
			parts[6] = "\n";
			stringBuilder.Append(string.Concat(parts));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Maps 0 to 0, swaps 1 and 2, and returns -1 for any other value.
	/// </summary>
	internal static int FlipSide(int side)
	{
		switch (side)
		{
		case 0:
			return 0;
		case 1:
			return 2;
		case 2:
			return 1;
		default:
			return -1;
		}
	}

	/// <summary>
	/// New records come from CreateRecord, so a subclass can supply its own record type.
	/// </summary>
	protected virtual NodeRecord GetOrCreateRecord(Node node)
	{
		NodeRecord record = (NodeRecord)NodeRecords.Get(node);
		if (record == null)
		{
			record = CreateRecord();
			NodeRecords.Set(node, record);
		}
		return record;
	}

	protected virtual NodeRecord CreateRecord()
	{
		return new NodeRecord();
	}
}
