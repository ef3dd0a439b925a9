/*
 * Copies five boolean edge flags between an edge and the edges that replace it, or back from those
 * edges onto one edge, keeping each edge's linked edge in the planarized embedding in step. The
 * embedding supplies each linked edge, and the flag maps are read and written in place.
 */
using zaldaNia.Algorithms;

internal class EdgeFlagCopier : IEdgeRouter
{
	/// <summary>
	/// Four of the five maps hold separate values for an edge and for its linked edge; sharedFlags
	/// gets one value for both.
	/// </summary>
	private IEdgeMap flags1;
	private IEdgeMap flags2;
	private IEdgeMap sharedFlags;
	private IEdgeMap flags3;
	private IEdgeMap flags4;
	private PlanarizedEmbedding embedding;

	public EdgeFlagCopier(PlanarizedEmbedding embedding, IEdgeMap flags1, IEdgeMap flags2, IEdgeMap sharedFlags, IEdgeMap flags3, IEdgeMap flags4)
	{
		this.flags1 = flags1;
		this.flags2 = flags2;
		this.sharedFlags = sharedFlags;
		this.flags3 = flags3;
		this.flags4 = flags4;
		this.embedding = embedding;
	}

	public virtual void RouteToEdges(Edge edge, Edge[] edges)
	{
		// Five values are read from the edge and four from its linked edge before any part is
		// written, so writes to the parts cannot change what is copied.
		bool value1 = this.flags1.GetBool(edge);
		bool value2 = this.flags2.GetBool(edge);
		bool sharedValue = this.sharedFlags.GetBool(edge);
		bool value3 = this.flags3.GetBool(edge);
		bool value4 = this.flags4.GetBool(edge);
		Edge mirror = this.embedding.GetLinkedEdge(edge);
		// With no linked edge, the four mirrored values fall back to false.
		bool mirrorValue1 = mirror != null && this.flags1.GetBool(mirror);
		bool mirrorValue2 = mirror != null && this.flags2.GetBool(mirror);
		bool mirrorValue3 = mirror != null && this.flags3.GetBool(mirror);
		bool mirrorValue4 = mirror != null && this.flags4.GetBool(mirror);
		Edge partMirror = null;
		for (int i = 0; i < edges.Length; i++)
		{
			Edge part = edges[i];
			partMirror = this.embedding.GetLinkedEdge(part);
			this.flags1.SetBool(part, value1);
			this.flags1.SetBool(partMirror, mirrorValue1);
			this.flags3.SetBool(part, value3);
			this.flags3.SetBool(partMirror, mirrorValue3);
			this.flags2.SetBool(part, value2);
			this.flags2.SetBool(partMirror, mirrorValue2);
			this.flags4.SetBool(part, value4);
			this.flags4.SetBool(partMirror, mirrorValue4);
			// The edge's own sharedFlags value goes on both the part and its linked edge.
			this.sharedFlags.SetBool(part, sharedValue);
			this.sharedFlags.SetBool(partMirror, sharedValue);
		}
	}

	public virtual void RouteFromEdges(Edge[] edges, Edge edge)
	{
		// Only edges[0] and its linked edge give the values, so edges must hold at least one edge;
		// the other entries are not read.
		bool value1 = this.flags1.GetBool(edges[0]);
		bool sharedValue = this.sharedFlags.GetBool(edges[0]);
		bool value3 = this.flags3.GetBool(edges[0]);
		bool value2 = this.flags2.GetBool(edges[0]);
		bool value4 = this.flags4.GetBool(edges[0]);
		Edge firstMirror = this.embedding.GetLinkedEdge(edges[0]);
		bool mirrorValue1 = this.flags1.GetBool(firstMirror);
		bool mirrorValue3 = this.flags3.GetBool(firstMirror);
		bool mirrorValue2 = this.flags2.GetBool(firstMirror);
		bool mirrorValue4 = this.flags4.GetBool(firstMirror);
		Edge mirror = this.embedding.GetLinkedEdge(edge);
		this.flags1.SetBool(edge, value1);
		this.flags1.SetBool(mirror, mirrorValue1);
		this.flags2.SetBool(edge, value2);
		this.flags2.SetBool(mirror, mirrorValue2);
		this.flags3.SetBool(edge, value3);
		this.flags3.SetBool(mirror, mirrorValue3);
		this.sharedFlags.SetBool(edge, sharedValue);
		this.sharedFlags.SetBool(mirror, sharedValue);
		this.flags4.SetBool(edge, value4);
		this.flags4.SetBool(mirror, mirrorValue4);
	}

	public virtual void ApplyBends(Edge edge, Face[] faces1, Face[] faces2)
	{
	}

	public virtual void ApplyPorts(Edge edge, Face[] faces1, Face[] faces2)
	{
	}
}
