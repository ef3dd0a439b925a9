/// <summary>
/// Carries per-edge data from an edge to the edges that replace it, or from several edges to the
/// one edge that replaces them, in a planarized embedding where an edge may have a linked mirror
/// edge. The two boolean flag maps and the integer value map are copied outright. The marked map is
/// only ever set to true and is never cleared. The bend and port hooks of the router interface
/// leave every map unchanged.
/// </summary>
internal class EdgeFlagPropagator : IEdgeRouter
{
	private zaldaNia.Algorithms.IEdgeMap firstFlags;

	private zaldaNia.Algorithms.IEdgeMap markedEdges;

	private zaldaNia.Algorithms.IEdgeMap secondFlags;

	private zaldaNia.Algorithms.IEdgeMap edgeValues;

	private PlanarizedEmbedding embedding;

	public EdgeFlagPropagator(PlanarizedEmbedding embedding, zaldaNia.Algorithms.IEdgeMap firstFlags, zaldaNia.Algorithms.IEdgeMap secondFlags, zaldaNia.Algorithms.IEdgeMap markedEdges, zaldaNia.Algorithms.IEdgeMap edgeValues)
	{
		this.firstFlags = firstFlags;
		this.secondFlags = secondFlags;
		this.markedEdges = markedEdges;
		this.edgeValues = edgeValues;
		this.embedding = embedding;
	}

	public virtual void RouteToEdges(zaldaNia.Algorithms.Edge original, zaldaNia.Algorithms.Edge[] replacements)
	{
		bool firstFlag = firstFlags.GetBool(original);
		bool secondFlag = secondFlags.GetBool(original);
		bool marked = markedEdges.GetBool(original);
		int value = edgeValues.GetInt(original);
		// The original's flags and its mirror's flags are read once and then written to every
		// replacement and to every replacement's mirror. When the original has no mirror, the
		// mirror flags fall back to false.
		zaldaNia.Algorithms.Edge mirror = embedding.GetLinkedEdge(original);
		bool mirrorFirstFlag = mirror != null && firstFlags.GetBool(mirror);
		bool mirrorSecondFlag = mirror != null && secondFlags.GetBool(mirror);
		bool mirrorMarked = mirror != null && markedEdges.GetBool(embedding.GetLinkedEdge(original));
		zaldaNia.Algorithms.Edge replacementMirror = null;
		for (int i = 0; i < replacements.Length; i++)
		{
			zaldaNia.Algorithms.Edge replacement = replacements[i];
			replacementMirror = embedding.GetLinkedEdge(replacement);
			firstFlags.SetBool(replacement, firstFlag);
			firstFlags.SetBool(replacementMirror, mirrorFirstFlag);
			secondFlags.SetBool(replacement, secondFlag);
			secondFlags.SetBool(replacementMirror, mirrorSecondFlag);
			// Both the replacement and its mirror get the original's value, not a value read from
			// the mirror.
			edgeValues.SetInt(replacement, value);
			edgeValues.SetInt(replacementMirror, value);
		}
		// After the loop, replacementMirror holds the mirror of the last replacement, so a marked
		// mirror is carried only there. A marked original marks only replacements[0]. For example,
		// with replacements r0, r1, r2 the marks land on r0 and on the mirror of r2.
		if (mirrorMarked)
		{
			markedEdges.SetBool(replacementMirror, value: true);
		}
		if (marked)
		{
			markedEdges.SetBool(replacements[0], value: true);
		}
	}

	public virtual void RouteFromEdges(zaldaNia.Algorithms.Edge[] originals, zaldaNia.Algorithms.Edge replacement)
	{
		// Marks are OR-combined across all originals: one marked original is enough to mark the
		// replacement, and one marked mirror is enough to mark the replacement's mirror.
		bool anyMarked = false;
		bool anyMirrorMarked = false;
		for (int i = 0; i < originals.Length; i++)
		{
			zaldaNia.Algorithms.Edge original = originals[i];
			zaldaNia.Algorithms.Edge originalMirror = embedding.GetLinkedEdge(original);
			if (markedEdges.GetBool(original))
			{
				anyMarked = true;
			}
			if (markedEdges.GetBool(originalMirror))
			{
				anyMirrorMarked = true;
			}
		}
		if (anyMarked)
		{
			markedEdges.SetBool(replacement, value: true);
		}
		if (anyMirrorMarked)
		{
			markedEdges.SetBool(embedding.GetLinkedEdge(replacement), value: true);
		}
		// Flags and value come from originals[0] and its mirror alone; the same entries of the
		// other originals are not read.
		bool firstFlag = firstFlags.GetBool(originals[0]);
		bool secondFlag = secondFlags.GetBool(originals[0]);
		int value = edgeValues.GetInt(originals[0]);
		zaldaNia.Algorithms.Edge firstMirror = embedding.GetLinkedEdge(originals[0]);
		bool mirrorFirstFlag = firstFlags.GetBool(firstMirror);
		bool mirrorSecondFlag = secondFlags.GetBool(firstMirror);
		zaldaNia.Algorithms.Edge replacementMirror = embedding.GetLinkedEdge(replacement);
		firstFlags.SetBool(replacement, firstFlag);
		firstFlags.SetBool(replacementMirror, mirrorFirstFlag);
		secondFlags.SetBool(replacement, secondFlag);
		secondFlags.SetBool(replacementMirror, mirrorSecondFlag);
		edgeValues.SetInt(replacement, value);
		edgeValues.SetInt(replacementMirror, value);
	}

	/// <summary>
	/// Leaves all maps unchanged.
	/// </summary>
	public virtual void ApplyBends(zaldaNia.Algorithms.Edge edge, Face[] leftFaces, Face[] rightFaces)
	{
	}

	public virtual void ApplyPorts(zaldaNia.Algorithms.Edge edge, Face[] leftFaces, Face[] rightFaces)
	{
	}
}
