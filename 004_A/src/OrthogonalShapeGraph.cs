using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

/// <summary> Stores the orthogonal shape of the edges (directions, angles and bend
/// sequences) of a graph on top of its planar embedding.
/// </summary>
internal class OrthogonalShapeGraph
{
	/// <summary> Returns the underlying graph.</summary>
	public virtual Graph GetGraph()
	{
		return embedding.Graph();
	}
	/// <summary> Returns the underlying embedding.</summary>
	public virtual PlanarEmbedding GetBaseGraph()
	{
		return embedding;
	}
	/// <summary> Returns the edge linked to a given edge in the embedding.</summary>
	public virtual Edge GetDualEdge(Edge edge)
	{
		return embedding.GetLinkedEdge(edge);
	}

	/// <summary> Links two edges in the embedding.</summary>
	public virtual void LinkDualEdge(Edge edge0, Edge edge1)
	{
		embedding.LinkEdges(edge0, edge1);
	}
	/// <summary> Returns all faces of the underlying embedding.</summary>
	public virtual IBendCursor GetFaceCursor()
	{
		return embedding.GetFaceCursor();
	}
	/// <summary> Returns the outer face of the underlying embedding.</summary>
	public virtual Face GetOuterFace()
	{
		return embedding.OuterFace();
	}
	/// <summary> Sets the outer face of the underlying embedding to a given one.</summary>
	public virtual void SetOuterFace(Face outerFace)
	{
		embedding.OuterFace(outerFace);
	}
	/// <summary> Returns the number of faces in the underlying embedding.</summary>
	public virtual int GetFaceCount()
	{
		return embedding.CountFaces();
	}
	/// <summary> Returns the face of a given edge.</summary>
	public virtual Face GetFaceOf(Edge edge)
	{
		return embedding.GetFace(edge);
	}
	public virtual void Reset()
	{
		embedding.Triangulate();
	}
	/// <summary> Derives the angle of each outgoing edge of a node from the directions of consecutive edges.</summary>
	public virtual void AssignAngles(Node v)
	{
		// A node with a single edge has a full turn of 4 at that edge, and nodes of degree 0 or 1
		// end here.
		if (v.OutDegree == 1)
		{
			SetEdgeAngle(v.FirstOutEdge, 4);
		}
		if (v.OutDegree <= 1)
		{
			return ;
		}
		IEdgeCursor adjEdgeCursor = v.GetOutEdgeCursor(null);
		Edge aL = adjEdgeCursor.Edge;
		adjEdgeCursor.Next();
		Edge aM = adjEdgeCursor.Edge;
		// The walk starts at the second edge and goes cyclically around the node until it returns
		// to it, so the first edge also gets an angle measured from the last edge.
		do 
		{
			Edge ce = adjEdgeCursor.Edge;
			int cO = GetEdgeDirection(aL);
			// The angle at ce is the direction change from the previous edge around the node,
			// normalised by FromCode. For example, with codes 0 then 1 it is FromCode(1).
			int dE = OrthogonalDirection.FromCode(GetEdgeDirection(ce) - cO).GetCode();
			SetEdgeAngle(ce, dE);
			aL = ce;
			adjEdgeCursor.CyclicNext();
		}
		while (adjEdgeCursor.Edge != aM);
	}
	/// <summary> Recomputes the faces of the underlying embedding.</summary>
	public virtual void Rebuild()
	{
		embedding.TraceFaces();
	}
	/// <summary> Returns a new face index map of the underlying embedding.</summary>
	public virtual IBendDataProvider GetIndexMap()
	{
		return embedding.CreateTraversalState();
	}
	/// <summary> Releases a face index map of the underlying embedding.</summary>
	public virtual void SetIndexMap(IBendDataProvider indexMap)
	{
		embedding.ReleaseTraversalState(indexMap);
	}
	/// <summary> Returns whether the underlying embedding is valid.</summary>
	public virtual bool IsPlanar()
	{
		return embedding.IsValid();
	}
	/// <summary> Marks a given edge in the underlying embedding.</summary>
	public virtual void RemoveEdge(Edge edge)
	{
		embedding.MarkEdge(edge);
	}
	/// <summary> Returns whether a given edge is inserted or not.</summary>
	public virtual bool IsInserted(Edge edge)
	{
		return embedding.IsEdgeFlagged(edge);
	}
	// Sets the state of a given node.
	protected virtual void SetNodeState(Node v, int l)
	{
		if (embedding2 == null)
		{
			GetNodeData(v).SetValue(l);
		}
		else
		{
			embedding2.SetNodeState(v, l);
		}
	}
	// Returns the state of a given node.
	protected virtual int GetNodeState(Node v)
	{
		if (embedding2 == null)
		{
			return GetNodeData(v).GetValue();
		}
		else
		{
			return embedding2.GetNodeState(v);
		}
	}
	/// <summary> Takes over the node states of the underlying embedding.</summary>
	public virtual void ClassifyNodes()
	{
		if (!(embedding is PlanarizedEmbedding))
		{
			return ;
		}
		PlanarizedEmbedding pc = (PlanarizedEmbedding) embedding;
		INodeCursor nc = GetGraph().GetNodeCursor();
		while (nc.Ok)
		{
			Node v = nc.Node;
			if (pc.IsUnmarked(v))
			{
				MarkConvex(v);
			}
			if (pc.IsMarked(v))
			{
				MarkFlat(v);
			}
			if (pc.IsCrossing(v))
			{
				MarkBend(v);
			}
			nc.Next();
		}
	}
	public virtual bool IsFlat(Node v)
	{
		return GetNodeState(v) == 1;
	}
	public virtual void MarkFlat(Node v)
	{
		SetNodeState(v, 1);
	}
	public virtual bool IsConvex(Node v)
	{
		return GetNodeState(v) == 0;
	}
	public virtual void MarkConvex(Node v)
	{
		SetNodeState(v, 0);
	}
	/// <summary> Returns the number of flat nodes.</summary>
	public virtual int CountFlatNodes()
	{
		int r = 0;
		INodeCursor nc = GetGraph().GetNodeCursor();
		while (nc.Ok)
		{
			if (IsFlat(nc.Node))
			{
				r++;
			}
			nc.Next();
		}
		return r;
	}
	/// <summary> Marks a given node as a bend.</summary>
	public virtual void MarkBend(Node v)
	{
		SetNodeState(v, 2);
	}
	/// <summary> Returns whether a given node is a bend.</summary>
	public virtual bool IsBend(Node v)
	{
		return GetNodeState(v) == 2;
	}
	/// <summary> Either bend or flat node.</summary>
    public virtual bool IsFlatOrBend(Node v)
    {
        return IsBend(v) || IsFlat(v);
    }

    /// <summary> Sets the angle of a given edge.</summary>
    public virtual void SetEdgeAngle(Edge e, int angles)
    {
        GetEdgeData(e).SetAngle(angles);
    }

    /// <summary> Sets the angle of a given edge from a floating point value.</summary>
    public virtual void SetEdgeLength(Edge e, double d)
    {
        // Adds epsilon before flooring so that a value such as 1.9999 becomes 2 and not 1.
        // Negative inputs round down.
        GetEdgeData(e).SetAngle(LangSupport.TruncateToInt(System.Math.Floor(d + epsilon)));
    }

    /// <summary> Returns the angle of a given edge.</summary>
    public virtual int GetEdgeAngle(Edge e)
    {
        return GetEdgeData(e).GetAngle();
    }
    /// <summary> The (string) shape label.</summary>
    public virtual string GetEdgeShape(Edge e)
    {
        return GetEdgeData(e).GetShape();
    }
    /// <summary> Sets the shape label. </summary>
    public virtual void SetEdgeShape(Edge e, string c)
    {
        GetEdgeData(e).SetShape(c);
    }
    /// <summary> Like SetEdgeShape but for simple shapes. </summary>
    public virtual void SetEdgeShapeChar(Edge e, char c)
    {
        GetEdgeData(e).SetShape(new System.String(new char[]{c}));
    }
    /// <summary> Overwrites the shape with the given shape. </summary>
    public virtual void SetEdgeShapeSymbol(Edge e, OrthogonalDirection s)
    {
        GetEdgeData(e).SetShape(s.ToString());
    }
    /// <summary> Sets the shape of the linked edge to the reversed shape of a given edge.</summary>
    public virtual void ReverseEdgeShape(Edge e)
    {
        Edge rev = GetDualEdge(e);
        String s = GetEdgeShape(e);
        // A null shape passes null on to the linked edge, since ReverseShape cannot take null.
        if (s == null)
        {
            SetEdgeShape(rev, null);
            return ;
        }
        SetEdgeShape(rev, ReverseShape(s));
    }
    // Reverses the given shape.
    public static System.String ReverseShape(System.String s)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // The symbols are read from the end and each is reversed, because the linked edge follows
        // the same path backwards.
        for (int i = s.Length - 1; i >= 0; i--)
        {
            OrthogonalDirection dir = OrthogonalDirection.FromSymbol(s[i]);
            dir = dir.Opposite();
            sb.Append(dir.ToString());
        }
        return sb.ToString();
    }
    /// <summary> Assigns the shapes of all edges face by face, starting at a given edge
    /// with a given direction.
    /// </summary>
    public virtual void AssignShapes(IEdgeMap shapes, Edge v, OrthogonalDirection s)
    {
        // Both arrays are indexed by the face index set below, so the face count must not change
        // while the method runs.
        bool[] visited = new bool[GetFaceCount()];
        Edge[] queue = new Edge[GetFaceCount()];
        IBendDataProvider fc = GetIndexMap();
        int count = 0;
        {
            IBendCursor fcCount = GetFaceCursor();
            Face facei;
            while (fcCount.Ok)
            {
                facei = fcCount.GetBend();
                fc.SetBendIndex(facei, count);
                queue[count] = null;
                visited[count] = false;
                count++;
                fcCount.Next();
            }
        }
        IBendCursor faces = GetFaceCursor();
        Edge u = GetDualEdge(v);
        Face baseFace = GetFaceOf(u);
        // The start edge v is given direction s. Its face is entered through its linked edge u.
        SetEdgeShape(GetDualEdge(u), s.ToString());
        queue[fc.GetInt(baseFace)] = u;
        int entered = 0;
        Face face = baseFace;
        // Each pass of the outer loop finishes exactly one face, so the loop ends once every face
        // has been entered; a face that is never queued from a neighbour keeps the search below
        // cycling.
        while (entered < GetFaceCount())
        {
            // Advances the face cursor cyclically until it reaches a face that already has an
            // entry edge queued and is not yet finished; the cursor restarts at the first face
            // when it runs off the end.
            while ((queue[fc.GetInt(face)] == null) || visited[fc.GetInt(face)])
            {
                faces.Next();
                if (!faces.Ok)
                {
                    faces = GetFaceCursor();
                }
                face = faces.GetBend();
            }
            Edge eToUpdate = queue[fc.GetInt(face)];
            // The direction of the face's entry edge is taken from its linked edge, which was
            // shaped earlier, and flipped, because a linked edge runs the opposite way.
            OrthogonalDirection sPrev = OrthogonalDirection.FromSymbol(
                GetEdgeShape(GetDualEdge(eToUpdate))[0]);
            sPrev = sPrev.Opposite();
            IEdgeCursor faceEdges = face.GetEdgeCursor();
            while (faceEdges.Edge != eToUpdate)
            {
                faceEdges.Next();
            }
            u = eToUpdate;
            while (true)
            {
                faceEdges.CyclicNext();
                eToUpdate = faceEdges.Edge;

                // The new direction is the reverse of the previous one, turned clockwise by the
                // angle of the edge. For example, a previous direction of code 0 with angle 1
                // becomes the opposite code 2 turned once clockwise.
                OrthogonalDirection sCurr = sPrev;
                sCurr = sCurr.Opposite();
                sCurr = sCurr.RotateClockwiseBy(GetEdgeAngle(eToUpdate));

                // The stored shape uses '<' and '>' as left and right turns; every other character
                // keeps the current direction and still adds one segment.
                string sOrig = (string)shapes.Get(eToUpdate);
                string s1 = null;
                // An empty turn string gives a simple one-symbol shape. A null entry in the map
                // throws here instead.
                if (sOrig.Length <= 0)
                {
                    s1 = sCurr.ToString();
                }
                else
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(sCurr.ToString());
                    for (int i = 0; i < sOrig.Length; i++)
                    {
                        if (sOrig[i] == '<')
                        {
                            sCurr = sCurr.RotateCounterclockwise();
                        }
                        if (sOrig[i] == '>')
                        {
                            sCurr = sCurr.RotateClockwise();
                        }
                        sb.Append(sCurr.ToString());
                    }
                    s1 = sb.ToString();
                }

                SetEdgeShape(eToUpdate, s1);
                // Queues the linked edge as the entry edge of the neighbouring face; a later
                // assignment overwrites an earlier one for the same face.
                queue[fc.GetInt(GetFaceOf(GetDualEdge(eToUpdate)))] = GetDualEdge(
                    eToUpdate);
                // The last symbol of the shape just written becomes the reference direction for
                // the next edge around the face.
                sPrev = OrthogonalDirection.FromSymbol(s1[s1.Length - 1]);
                // The walk around the face stops after it returns to the entry edge and reshapes
                // it, so the entry edge is written again from its predecessor.
                if (eToUpdate == u)
                {
                    break;
                }
            }
            visited[fc.GetInt(face)] = true;
            entered++;
        }
        // Hands the index map back to the embedding, so fc must not be used after this.
        SetIndexMap(fc);
    }
    /// <summary> Returns for each of the 4 directions the number of outgoing edges
    /// of a given node whose shape starts in that direction.
    /// </summary>
    public virtual int[] CountEdgeDirections(Node v)
    {
        int[] r = new int[4];
        IEdgeCursor ic = v.GetOutEdgeCursor(null);
        while (ic.Ok)
        {
            Edge e = ic.Edge;
            OrthogonalDirection s = OrthogonalDirection.FromSymbol(GetEdgeShape(e)[0]);
            r[s.GetCode()]++;
            ic.Next();
        }
        return r;
    }

    /// <summary> Returns for each of the 4 directions of a given node three counters,
    /// weighted by the bundle sizes of the given router.
    /// </summary>
    public virtual int[][] CountWeightedDirections(Node v, OrthogonalParallelEdgeRouter m)
    {
        int[][] r = new int[][]
        {
                new int[3],
                new int[3],
                new int[3],
                new int[3]
        };
        IEdgeCursor ic = v.GetOutEdgeCursor(null);
        while (ic.Ok)
        {
            Edge e = ic.Edge;
            // The bundle size is read from the linked edge when this edge is flagged in the
            // embedding.
            Edge e1 = embedding.IsEdgeFlagged(e) ? embedding.GetLinkedEdge(e) : e;
            int k = m == null ? 0 : m.GetBundleSize(e1);
            OrthogonalDirection s = OrthogonalDirection.FromSymbol(GetEdgeShape(e)[0]);
            // The target is neither convex nor flat, so it is a bend or has some other state. The
            // counter is chosen by the angle on the linked edge: slot 0 for 1 and slot 2 for 3.
            // Other angles count nowhere.
            if (!IsConvex(e.Target) && !IsFlat(e.Target))
            {
                if (GetEdgeAngle(GetDualEdge(e)) == 1)
                {
                    r[s.GetCode()][0] = r[s.GetCode()][0] + 1 + k;
                }
                else if (GetEdgeAngle(GetDualEdge(e)) == 3)
                {
                    r[s.GetCode()][2] = r[s.GetCode()][2] + 1 + k;
                }
            }
            else
            {
                r[s.GetCode()][1] = r[s.GetCode()][1] + 1;
                if (k > 0)
                {
                    // The bundle is split evenly between both side slots and rounded up, so a
                    // bundle of 3 adds 2 to each side slot.
                    int y = LangSupport.TruncateToInt(System.Math.Ceiling(k * 0.5));
                    r[s.GetCode()][0] = r[s.GetCode()][0] + y;
                    r[s.GetCode()][2] = r[s.GetCode()][2] + y;
                }
            }
            ic.Next();
        }
        return r;
    }

    /// <summary> Calls CountWeightedDirections without a router.
    /// </summary>
    public virtual int[][] CountNodeDirections(Node v)
    {
        return CountWeightedDirections(v, null);
    }

    /// <summary> Returns the direction of a given edge according to its shape.</summary>
    public virtual int GetEdgeDirection(Edge e)
    {
        return OrthogonalDirection.FromSymbol(GetEdgeShape(e)[0]).GetCode();
    }

    /// <summary> Returns the direction of a given edge according to its shape.</summary>
    public virtual OrthogonalDirection GetEdgeDirectionSymbol(Edge e)
    {
        return OrthogonalDirection.FromSymbol(GetEdgeShape(e)[0]);
    }

    /// <summary> Returns the tag of a given edge.</summary>
    public virtual int GetEdgeTag(Edge v)
    {
        return GetEdgeData(v).GetTag();
    }

    /// <summary> Returns whether the tag of a given edge is set.</summary>
    public virtual bool HasEdgeTag(Edge v)
    {
        return !(GetEdgeData(v).GetTag() == System.Int32.MinValue);
    }

    /// <summary> Sets the tag of a given edge.</summary>
    public virtual void SetEdgeTag(Edge v, int x)
    {
        GetEdgeData(v).SetTag(x);
    }

    /// <summary> A geometric (floating point) value.</summary>
    public virtual double GetEdgeWeight(Edge e)
    {
        return GetEdgeData(e).GetWeight();
    }

    /// <summary> A geometric (floating point) value.</summary>
    public virtual void SetEdgeWeight(Edge e, double f)
    {
        GetEdgeData(e).SetWeight(f);
    }

    /// <summary> Sets the source index of a given edge.</summary>
    public virtual void SetSourceIndex(Edge e, int i)
    {
        GetEdgeData(e).sourceIndex = i;
    }

    /// <summary> Sets the rank of a given edge to a given integer.</summary>
    public virtual void SetRank(Edge v, int i)
    {
        GetEdgeData(v).rank = i;
    }
    /// <summary> Gets the rank of a given edge.</summary>
    public virtual int GetRank(Edge v)
    {
        return GetEdgeData(v).rank;
    }
    /// <summary> Sets the depth of a given edge to a given integer.</summary>
    public virtual void SetDepth(Edge v, int i)
    {
        GetEdgeData(v).depth = i;
    }
    /// <summary> Returns the depth of a given edge.</summary>
    public virtual int GetDepth(Edge v)
    {
        return GetEdgeData(v).depth;
    }
    /// <summary> Sets the target index of a given edge.</summary>   
    public virtual void SetTargetIndex(Edge e, int i)
    {
        GetEdgeData(e).targetIndex = i;
    }
    /// <summary> Returns the source index of a given edge.</summary>
    public virtual int GetSourceIndex(Edge e)
    {
        return GetEdgeData(e).sourceIndex;
    }
    /// <summary> Returns the target index of a given edge.</summary>  
    public virtual int GetTargetIndex(Edge e)
    {
        return GetEdgeData(e).targetIndex;
    }
    /// <summary> Adds a given connection to the underlying list.</summary>   
    public virtual void AddShape(PortConnection protocol)
    {
        shapeList.Add(protocol);
    }
    /// <summary> Returns a cursor over all connections saved in the underlying list.</summary>
    public virtual ICursor GetShapeCursor()
    {
        return shapeList.Cursor();
    }

    /// <summary> Splits a given edge with a simple shape into segments and assigns
    /// shapes and angles to them.
    /// </summary>
    public virtual EdgeList ExpandEdge(Edge e, int length)
    {
        PlanarizedEmbedding pc = (PlanarizedEmbedding) this.GetBaseGraph();
        // Only one-symbol shapes can be split into straight segments. This check throws on a null
        // shape.
        if (this.GetEdgeShape(e).Length != 1)
        {
            throw new System.Exception("Shape not simple: " + this.GetEdgeShape(e));
        }

        OrthogonalDirection sOrig = this.GetEdgeDirectionSymbol(e);
        OrthogonalDirection sOrig1 = sOrig.Opposite();

        int orig = this.GetEdgeAngle(e);
        int orig1 = this.GetEdgeAngle(this.GetDualEdge(e));

        EdgeList chain = pc.SplitEdgeIntoSegments(e, length);
        IEdgeCursor ec = chain.Edges();
        while (ec.Ok)
        {
            Edge ei = ec.Edge;
            this.SetEdgeShapeSymbol(ei, sOrig);
            this.SetEdgeShapeSymbol(this.GetDualEdge(ei), sOrig1);

            // Inner split nodes get a straight angle of 2 on both sides, while the original end
            // nodes keep their old angles.
            if (ei.Target != e.Target)
                this.SetEdgeAngle(this.GetDualEdge(ei), 2);
            else
                this.SetEdgeAngle(this.GetDualEdge(ei), orig1);
            if (ei.Source != e.Source)
                this.SetEdgeAngle(ei, 2);
            else
                this.SetEdgeAngle(ei, orig);


            if (ei.Target != e.Target)
                this.MarkConvex(ei.Target);

            ec.Next();
        }

        return chain;
    }

    /// <summary> Splits a given edge into one segment per shape symbol and marks the new nodes as bends.</summary>
    public virtual void SplitShapeEdge(Edge e)
	{
        // Flagged, inserted edges are refused and are never split.
        if (this.embedding.IsEdgeFlagged(e))
		{
            throw new System.ArgumentException("Edge: " + e + " is inserted !");
		}
		
		System.String @string = this.GetEdgeShape(e);
		
        // A simple shape needs no split. A shape of length n makes n-1 new nodes and n edges.
        if (@string.Length == 1)
            return ;

        Edge rev = this.GetDualEdge(e);
        String stringRev = this.GetEdgeShape(rev);

        PlanarizedEmbedding pc = (PlanarizedEmbedding) this.GetBaseGraph();
        // Segment idx takes symbol idx of the forward shape and, read from the end, symbol
        // length-1-idx of the reverse shape, so both shapes must have the same length.
        EdgeList chain = pc.SplitEdgeIntoSegments(e, @string.Length - 1);

        int idx = 0;
        IEdgeCursor ec = chain.Edges();
        while (ec.Ok)
        {
            Edge e1 = ec.Edge;
            Edge e1Rev = this.GetDualEdge(e1);

            Node curV = e1.Target;
            if (idx == 0)
            {
                this.SetEdgeAngle(e1, this.GetEdgeAngle(e));
            }
            else
            {
                // The angle at an inner segment start is the turn between the symbol before it and
                // its own symbol.
                int prevShape = OrthogonalDirection.FromSymbol(@string[idx - 1]).GetCode();
                int shape = OrthogonalDirection.FromSymbol(@string[idx]).GetCode();
                this.SetEdgeAngle(e1, OrthogonalDirection.FromCode(prevShape - shape).GetCode());
            }

            if (idx == @string.Length - 1)
            {
                this.SetEdgeAngle(e1Rev, this.GetEdgeAngle(rev));
            }
            else
            {
                int prevShape = OrthogonalDirection.FromSymbol(
                    stringRev[(stringRev.Length - idx) - 2]).GetCode();
                int shape = OrthogonalDirection.FromSymbol(
                    stringRev[(stringRev.Length - idx) - 1]).GetCode();
                this.SetEdgeAngle(e1Rev, OrthogonalDirection.FromCode(prevShape - shape).GetCode());

                // Every node that the split adds is marked as a bend, both here and in the
                // embedding.
                this.MarkBend(curV);

                pc.MarkCrossing(curV);
            }

            // '+' symbols leave the segment shape as it was set by the split.
            if (@string[idx] != '+')
            {
                this.SetEdgeShapeChar(e1, @string[idx]);
            }
            if (stringRev[stringRev.Length - idx - 1] != '+')
            {
                this.SetEdgeShapeChar(e1Rev, stringRev[stringRev.Length - idx - 1]);
            }

            idx++;
            ec.Next();
        }
    }
	
	/// <summary> Checks for 180 degree bends and removes them</summary>
	public virtual void  RemoveFlatBends(BendHandler joiner)
	{
		Graph g = GetGraph();
		PlanarizedEmbedding pc=(PlanarizedEmbedding) GetBaseGraph();
		
		INodeCursor nc = g.GetNodeCursor();
		while(nc.Ok)
		{
			Node u = nc.Node;
			if(this.IsBend(u))
			{
				IEdgeCursor adjEecursor = u.GetOutEdgeCursor(null);
				
				Edge oo = adjEecursor.Edge;
				adjEecursor.Next(); 
				Edge oi = adjEecursor.Edge;
				// Only bends whose two edges point in opposite directions, a straight 180 degree
				// pass-through, are merged.
				if(this.GetEdgeDirectionSymbol(oo).Opposite().IsSameDirection(this.GetEdgeDirectionSymbol(oi)))
				{
					Edge io = pc.GetLinkedEdge(oo);
					Edge ii = pc.GetLinkedEdge(oi);
					
					System.String newShape=this.GetEdgeShape(io);
					// The merged shape is the first edge's shape followed by the second edge's
					// shape without its first symbol, so the shared direction is counted once.
					newShape+=LangSupport.SubstringFrom(this.GetEdgeShape(oi), 1);
					
					double angleO = this.GetEdgeAngle(io);
					double angleI = this.GetEdgeAngle(ii);
					// The outer-face flags must be read before RemoveCrossing changes the faces.
					bool ioOuter  = pc.GetFace(oo) == pc.OuterFace();
					bool iiOuter  = pc.GetFace(io) == pc.OuterFace();
					Edge io2 =pc.RemoveCrossing(u); 
					Edge ii2 = pc.GetLinkedEdge(io2);
					
					if(joiner != null)
					{
						joiner.TransferLabelsOnSplit(u,io2,ii2,oo,oi);
					}
					
					// RemoveCrossing may return the merged edge in either orientation. The
					// branches tell the two apart, and any other result throws.
					if(io2.Source==io.Source && io2.Target==oi.Target)
					{
						this.SetEdgeShape(io2, newShape);
						this.ReverseEdgeShape(io2);
						this.SetEdgeLength(io2, angleO);
						this.SetEdgeLength(ii2, angleI);
						if(iiOuter)
							pc.OuterFace(pc.GetFace(io2));
						if(ioOuter)
							pc.OuterFace(pc.GetFace(ii2));
						
						if(g is LayoutGraph)
						{
							LayoutGraph lg= (LayoutGraph) g;
							YPoint sp= lg.GetSourcePointAbs(io);
							YPoint tp = lg.GetTargetPointAbs(oi);
							
							lg.SetSourcePointAbs(io2, sp);
							lg.SetTargetPointAbs(io2, tp);
							// The merged edge is given straight end-to-end geometry with no inner
							// points.
							lg.SetPoints(io2, YPointPath.EmptyPath);
							
							lg.SetSourcePointAbs(ii2, tp);
							lg.SetTargetPointAbs(ii2, sp);
							lg.SetPoints(ii2, YPointPath.EmptyPath);
						}
					}
					else if(io2.Source==ii.Source && io2.Target==oo.Target)
					{
						this.SetEdgeShape(ii2, newShape);
						this.ReverseEdgeShape(ii2);
						this.SetEdgeLength(io2, angleI);
						this.SetEdgeLength(ii2, angleO);
						if(ioOuter)
							pc.OuterFace(pc.GetFace(io2));
						if(iiOuter)
							pc.OuterFace(pc.GetFace(ii2));
						
						if(g is LayoutGraph)
						{
							LayoutGraph lg= (LayoutGraph) g;
							YPoint sp= lg.GetSourcePointAbs(ii);
							YPoint tp = lg.GetTargetPointAbs(oo);
							
							lg.SetSourcePointAbs(io2, sp);
							lg.SetTargetPointAbs(io2, tp);
							lg.SetPoints(io2, YPointPath.EmptyPath);
							
							lg.SetSourcePointAbs(ii2, tp);
							lg.SetTargetPointAbs(ii2, sp);
							lg.SetPoints(ii2, YPointPath.EmptyPath);
						}
					}
					else
					{
						throw new System.Exception("Error in remove 180 degree bends");
					}
				}
			}
			nc.Next();
		}
		// Triangulate is called once after all merges, not after each one.
		pc.Triangulate();
	}

    /// <summary> Removes all bend nodes and restores the merged edges with their layout.</summary>
    public virtual void RemoveBends()
    {
        // The graph must be a LayoutGraph and the embedding a PlanarizedEmbedding, or these casts
        // throw.
        LayoutGraph g = (LayoutGraph) this.GetGraph();
        PlanarizedEmbedding pc = (PlanarizedEmbedding) this.GetBaseGraph();

        INodeCursor nc = g.GetNodeCursor();
        while (nc.Ok)
        {
            Node u = nc.Node;

            if (this.IsBend(u))
            {
                IEdgeCursor adjEecursor = u.GetOutEdgeCursor(null);

                Edge oo = adjEecursor.Edge;
                adjEecursor.Next();
                Edge oi = adjEecursor.Edge;

                Edge io = pc.GetLinkedEdge(oo);
                Edge ii = pc.GetLinkedEdge(oi);

                YPoint io_sp = g.GetSourcePointAbs(io);
                YPoint ii_tp = g.GetTargetPointAbs(oi);

                YPoint p = g.GetCenter(u);

                // The bend's center is added between the two edges' point lists, so the bend
                // becomes a control point of the merged edge.
                YList list = g.GetPointList(io);
                list.Add(p);
                list.Splice(g.GetPointList(oi));

                Edge io2 = pc.RemoveCrossing(u);
                Edge ii2 = pc.GetLinkedEdge(io2);

                if (io2.Source == io.Source && io2.Target == oi.Target)
                {
                    g.SetSourcePointAbs(io2, io_sp);
                    g.SetTargetPointAbs(io2, ii_tp);
                    g.SetPoints(io2, list);
                    LayoutGraphUtilities.AssignReverseLayout(g, ii2, io2);
                }
                else if (io2.Source == ii.Source && io2.Target == oo.Target)
                {
                    g.SetSourcePointAbs(ii2, io_sp);
                    g.SetTargetPointAbs(ii2, ii_tp);
                    g.SetPoints(ii2, list);
                    LayoutGraphUtilities.AssignReverseLayout(g, io2, ii2);
                }
                else
                {
                    throw new System.Exception("Error in remove bend");
                }
            }

            nc.Next();
        }

        pc.Triangulate();
    }

    /// <summary> Checks the embedded shapes for their consistency: non-empty shapes,
    /// angle bounds, angle sums, angles matching the shapes, the outer face and the
    /// sides used at each node.
    /// </summary>
    public virtual void CheckShapes()
    {
        IEdgeCursor ec = this.GetGraph().GetEdgeCursor();
        while (ec.Ok)
        {
            Edge e = ec.Edge;
            if (this.GetEdgeShape(e) == null)
            {
                throw new System.Exception("Null shape !");
            }
            if (this.GetEdgeShape(e).Length == 0)
            {
                throw new System.Exception("Empty shape !");
            }

            if (this.GetEdgeAngle(e) < 0 || this.GetEdgeAngle(e) > 4)
            {
                throw new System.Exception("Angle out of bounds !");
            }
            ec.Next();
        }

        ec = this.GetGraph().GetEdgeCursor();
        while (ec.Ok)
        {
            Edge e1 = ec.Edge;
            String s1 = this.GetEdgeShape(e1);
            if (!ReverseShape(s1).Equals(this.GetEdgeShape(this.GetDualEdge(e1))))
            {
                throw new System.Exception("Shapes are not compatible for " + e1 + " !");
            }
            ec.Next();
        }

        INodeCursor nc = this.GetGraph().GetNodeCursor();
        while (nc.Ok)
        {
            Node v = nc.Node;
            int sum = 0;
            // Isolated nodes count as a full turn of 4. Every other node's outgoing angles must
            // add up to 4.
            if (v.OutDegree == 0)
                sum = 4;
            IEdgeCursor fec = v.GetOutEdgeCursor(null);
            while (fec.Ok)
            {
                sum += this.GetEdgeAngle(fec.Edge);
                fec.Next();
            }
            if (sum != 4)
            {
                throw new System.Exception("Node [" + v + "] has anglesum != 4 (" + sum + ") !");
            }
            nc.Next();
        }

        nc = this.GetGraph().GetNodeCursor();
        while (nc.Ok)
        {
            IEdgeCursor fec = nc.Node.GetOutEdgeCursor(null);
            while (fec.Ok)
            {
                Edge e = fec.Edge;
                Edge e1 = this.embedding.GetNextEdgeAroundNode(e);

                int sh = this.GetEdgeDirection(e);
                int sh1 = this.GetEdgeDirection(e1);

                int m = this.GetEdgeAngle(e1);

                // The mod result is made positive because % in C# keeps the sign of the dividend.
                int mod = (sh1 - sh) % 4;
                if (mod < 0)
                {
                    mod += 4;
                }
                if (mod != m % 4)
                {
                    throw new System.Exception("Angle <-> shape inconsistency ( " + e +
                        "[" + this.GetEdgeShape(e) + "],  " + e1 + "[" +
                        this.GetEdgeShape(e1) + "], angle field " + m + ", shape: " +
                        mod + " ) !");
                }

                fec.Next();
            }
            nc.Next();
        }

        if (this.GetOuterFace() == null)
        {
            throw new System.Exception("No outer face defined !");
        }
        Face outerFace = this.GetOuterFace();
        bool outerFaceExist = false;
        {
            IBendCursor fMapAxisAsFcDownToCheckConsistency = this.GetFaceCursor();
            Face f;
            while (fMapAxisAsFcDownToCheckConsistency.Ok)
            {
                f = fMapAxisAsFcDownToCheckConsistency.GetBend();
                if (outerFace == f)
                {
                    outerFaceExist = true;
                }
                fMapAxisAsFcDownToCheckConsistency.Next();
            }
        }

        if (!outerFaceExist)
        {
            throw new System.Exception("Non existing face set to outer face : " +
                outerFace);
        }

        nc = this.GetGraph().GetNodeCursor();
        while (nc.Ok)
        {
            Node v = nc.Node;

            // Only nodes of degree 3 or more are checked for side use. Lower degrees cannot
            // overfill a side.
            if (v.OutDegree >= 3)
            {
                IEdgeCursor fec = v.GetOutEdgeCursor(null);

                Edge first = fec.Edge;
                Edge prev = null;
                fec.CyclicNext();
                Edge curr = fec.Edge;

                int prevSh = this.GetEdgeDirection(curr);

                IObjectSet sides = null;

                while (curr != prev)
                {
                    // Stops when the walk returns to the first edge and no direction change has
                    // set prev; otherwise the loop ends once it comes back to prev.
                    if (curr == first && prev == null)
                        break;
                    bool tr = false;
                    int currSh = this.GetEdgeDirection(curr);
                    if (currSh != prevSh)
                    {
                        // The direction changes: start with the sides that are free for this direction.
                        sides = GetFreeSides(currSh);

                        if (prev == null)
                            prev = curr;
                        tr = true;
                    }
                    else
                    {
                        if (sides != null)
                        {
                            tr = true;
                        }
                    }
                    if (tr)
                    {
                        String cur = this.GetEdgeShape(curr);
                        String angle;
                        // A simple edge that ends at a bend takes its turn symbol from the edge
                        // that continues past the bend, away from v.
                        if (cur.Length == 1 && this.GetEdgeDirectionSymbol(curr).ToString().Equals(cur) &&
                            this.IsBend(curr.Target))
                        {
                            IEdgeCursor tec = curr.Target.GetOutEdgeCursor(null);
                            Edge tse = null;
                            bool found = false;
                            while (tec.Ok)
                            {
                                tse = tec.Edge;
                                if (tse.Target != v)
                                {
                                    found = true;
                                    break;
                                }
                                tec.Next();
                            }
                            if (found)
                            {
                                cur = LangSupport.SubstringBetween(this.GetEdgeShape(tse), 0, 1);
                            }
                        }
                        if (cur.Length == 1)
                            angle = cur;
                        else
                        {
                            angle = LangSupport.SubstringBetween(cur, 1, 2);
                        }
                        // Each accepted turn removes the sides that it blocks for later edges in
                        // the same direction. A turn that is no longer free throws.
                        if (sides.Contains(angle))
                        {
                            if (currSh == 0)
                            {
                                if (">".Equals(angle))
                                {
                                    sides.Remove("<");
                                    sides.Remove("^");
                                }
                                else if ("^".Equals(angle))
                                {
                                    sides.Remove("<");
                                }
                            }
                            else if (currSh == 1)
                            {
                                if ("_".Equals(angle))
                                {
                                    sides.Remove(">");
                                    sides.Remove("^");
                                }
                                else if (">".Equals(angle))
                                {
                                    sides.Remove("^");
                                }
                            }
                            else if (currSh == 2)
                            {
                                if ("<".Equals(angle))
                                {
                                    sides.Remove(">");
                                    sides.Remove("_");
                                }
                                else if ("_".Equals(angle))
                                {
                                    sides.Remove(">");
                                }
                            }
                            else if (currSh == 3)
                            {
                                if ("^".Equals(angle))
                                {
                                    sides.Remove("_");
                                    sides.Remove("<");
                                }
                                else if ("<".Equals(angle))
                                {
                                    sides.Remove("_");
                                }
                            }
                        }
                        else
                        {
                            throw new System.InvalidOperationException(
                                "Inconsistent shape: can not draw this shape(node: " + (v) + ") - (edge: " + (curr) + ")");
                        }
                    }
                    fec.CyclicNext();
                    curr = fec.Edge;
                    prevSh = currSh;
                }
            }

            nc.Next();
        }
    }
	
	// Returns the sides that are still free for a given direction.
	private static IObjectSet GetFreeSides(int side)
	{
		HashSet mySides = new HashSet();
		if (side == 0)
		{
			mySides.TryAdd("^");
			mySides.TryAdd("<");
			mySides.TryAdd(">");
		}
		else if (side == 1)
		{
			mySides.TryAdd("^");
			mySides.TryAdd(">");
			mySides.TryAdd("_");
		}
		else if (side == 2)
		{
			mySides.TryAdd("_");
			mySides.TryAdd("<");
			mySides.TryAdd(">");
		}
		else if (side == 3)
		{
			mySides.TryAdd("^");
			mySides.TryAdd("_");
			mySides.TryAdd("<");
		}
		else
		{
			throw new System.InvalidOperationException("Unknown side");
		}
		return mySides;
	}
	
	/// <summary> Checks whether all embedded shapes are set and simple.</summary>
	public virtual void  CheckSimpleShapes()
	{
		IEdgeCursor ec = GetGraph().GetEdgeCursor();
		while (ec.Ok)
		{
			Edge e = ec.Edge;
			if (GetEdgeShape(e) == null)
			{
				throw new System.Exception("Null shape !");
			}
			if (GetEdgeShape(e).Length != 1)
			{
				throw new System.Exception("non-simple shape !");
			}
			ec.Next();
		}
	}
	
	/// <summary> Checks whether the angle sums of all faces are consistent.</summary>
	public virtual void  CheckAngleSums()
	{
		this.CheckSimpleShapes();
		
		IBendCursor fc = this.GetFaceCursor();
		while (fc.Ok)
		{
			Face actFace = fc.GetBend();
			int sum = 0;
			int kuzu = 0;
			IEdgeCursor ec = actFace.GetEdgeCursor();
			while (ec.Ok)
			{
				sum += this.GetEdgeAngle(ec.Edge);
				kuzu++;
				ec.Next();
			}
			// Inner faces need a sum of 2k-4 and the outer face 2k+4, where k is the number of
			// edges. For example, a square inner face with 4 edges needs 4.
			if (this.GetOuterFace() != actFace && sum != 2 * kuzu - 4)
			{
				throw new System.Exception("Inner Face ( " + actFace + " ) has wrong angle sum (" + sum + " != " + (2 * kuzu - 4) + " ) !");
			}
			if (this.GetOuterFace() == actFace && sum != 2 * kuzu + 4)
			{
				throw new System.Exception("Outer Face ( " + actFace + " ) has wrong angle sum (" + sum + " != " + (2 * kuzu + 4) + " ) !");
			}
			fc.Next();
		}
	}
	
	/// <summary> Checks whether the underlying embedding is still valid.</summary>
	public virtual void  RequirePlanar()
	{
		if (!this.IsPlanar())
		{
			throw new System.Exception("Graph is not planar !");
		}
	}
	
	/// <summary> Returns whether the angle at the linked edge of a given edge is one (true) or three (false).</summary>
	protected virtual bool IsSideConvex(Edge e)
	{
		// The angle checked is at the next edge around the far node, not at e itself. Only 1 or 3
		// is allowed, and any other value throws.
		Edge oppEdge = this.embedding.GetNextEdgeAroundNode(this.embedding.GetLinkedEdge(e));
		int angle = this.GetEdgeAngle(oppEdge);
		if (angle == 1)
			return true;
		else if (angle == 3)
		{
			return false;
		}
		else
		{
			throw new System.Exception("Undefined Angle: " + angle);
		}
	}
	
	/// <summary> Some edges may have the property that they can be unfixed without leaving an inconsistent shape</summary>
	protected virtual bool IsRemovableEdge(Edge e)
	{
		Edge prev = this.embedding.GetPrevEdgeAroundNode(e);
		if (!this.IsConvex(e.Source))
			return false;
		if (!(this.IsBend(e.Target) && this.IsBend(prev.Target)))
			return false;
		if (this.GetEdgeAngle(e) == 0 && this.IsSideConvex(prev) && !this.IsSideConvex(e))
			return true;
		else
			return false;
	}
	
	/// <summary> Calculates all edges that have to be fixed, except the Kandinsky edges</summary>
	public virtual bool[] FindNonKandinskyEdges()
	{
		// The array is indexed by Edge.Index, so the indices must be dense, from 0 to E-1.
		bool[] r = new bool[this.GetGraph().E];
		INodeCursor nc = this.GetGraph().GetNodeCursor();
		while (nc.Ok)
		{
			Node u = nc.Node;
			if (this.IsConvex(u))
			{
				IEdgeCursor adjEecursor = u.GetOutEdgeCursor(null);
				while (adjEecursor.Ok)
				{
					Edge e = adjEecursor.Edge;
					if (this.IsBend(e.Target))
					{
						Edge prev = this.embedding.GetNextEdgeAroundNode(e);
						Edge next = this.embedding.GetPrevEdgeAroundNode(e);
						if (this.GetEdgeAngle(prev) == 0)
						{
							if (!this.IsBend(prev.Target))
							{
								r[e.Index] = true;
							}
							else if (this.IsSideConvex(prev) && this.IsSideConvex(e))
							{
								r[e.Index] = true;
							}
						}
						if (this.GetEdgeAngle(e) == 0)
						{
							if (!this.IsBend(next.Target))
							{
								r[e.Index] = true;
							}
							else if (!this.IsSideConvex(next) && !this.IsSideConvex(e))
							{
								r[e.Index] = true;
							}
						}
					}
					adjEecursor.Next();
				}
			}
			nc.Next();
		}
		{
			IBendCursor fMapAxisAsFcUpToDetermineAngles = this.embedding.GetFaceCursor();
			while (fMapAxisAsFcUpToDetermineAngles.Ok)
			{
				Face f = fMapAxisAsFcUpToDetermineAngles.GetBend();
				Edge helpEdge = null;
				
				// Find a non-fixed edge
				IEdgeCursor fec = f.GetEdgeCursor();
				while (fec.Ok)
				{
					helpEdge = fec.Edge;
					if (this.IsConvex(helpEdge.Source))
					{
						if (!this.IsRemovableEdge(helpEdge))
						{
							break;
						}
					}
					else if (!this.IsConvex(helpEdge.Target))
					{
						break;
					}
					fec.Next();
				}
				// If no non-removable edge was found, helpEdge is the last edge, and the walk
				// starts at the first edge.
				if (fec.Ok)
				{
					fec.CyclicNext();
				}
				else
				{
					fec.ToFirst();
				}
				while (fec.Edge != helpEdge)
				{
					Edge currEdge = fec.Edge;
					Edge outEdge = this.embedding.GetPrevEdgeAroundNode(currEdge);
					if (this.IsRemovableEdge(currEdge))
					{
						Edge pseudoCompBasedOnShape = this.embedding.GetLinkedEdge(this.embedding.GetNextEdgeAroundNode(this.embedding.GetLinkedEdge(outEdge)));
						if (r[pseudoCompBasedOnShape.Index])
						{
							r[currEdge.Index] = true;
						}
						else
						{
							r[outEdge.Index] = true;
						}
					}
					fec.CyclicNext();
				}
				fMapAxisAsFcUpToDetermineAngles.Next();
			}
		}
		return r;
	}

    /// <summary> Checks whether the Kandinsky edges are assigned properly</summary>
    public virtual void CheckKandinskyBends()
    {
        bool[] fix = this.FindNonKandinskyEdges();

        ObjectArrayList[] group = new ObjectArrayList[4];
        {
            int i;
            for (i = 0; i < 4; i++)
            {
                group[i] = new ObjectArrayList();
            }
        }

        INodeCursor nc = this.GetGraph().GetNodeCursor();
        while (nc.Ok)
        {
            Node v = nc.Node;

            for (int m = 0; m < 4; m++)
            {
                group[m].Clear();
            }

            IEdgeCursor ec = v.GetOutEdgeCursor(null);
            Edge first = null;
            while (ec.Ok)
            {
                if (this.GetEdgeAngle(ec.Edge) > 0)
                {
                    first = ec.Edge;
                    break;
                }
                ec.Next();
            }

            if (first == null)
            {
                nc.Next();
                continue;
            }
            Edge e = first;
            do
            {
                e = this.embedding.GetNextEdgeAroundNode(e);
                group[this.GetEdgeDirectionSymbol(e).GetIndex()].Add(e);
            } while (e != first);

            for (int m = 0; m < 4; m++)
            {
                int count = 0;
                for (int i = 0; i < group[m].Count; i++)
                {
                    Edge ei = ((Edge)group[m][i]);
                    if (!fix[ei.Index])
                    {
                        if (count > 0)
                        {
                            throw new System.Exception("More than one non Kandinsky edge !");
                        }
                        count++;
                    }
                }
            }

            nc.Next();
        }

        INodeCursor nc1 = this.GetGraph().GetNodeCursor();
        while (nc1.Ok)
        {
            Node v = nc1.Node;
            if (this.IsBend(v))
            {
                int i = 0;
                IEdgeCursor inEc = v.GetInEdgeCursor(null);
                while (inEc.Ok)
                {
                    Edge inE = inEc.Edge;
                    if (fix[inE.Index])
                    {
                        i++;
                    }
                    inEc.Next();
                }
                // A bend may be the target of at most one fixed edge.
                if (i > 1)
                {
                    throw new System.Exception("Bend: " + v +
                        " is assigned to two zero-degree angles !");
                }
            }

            nc1.Next();
        }
    }

    /// <summary> Frees the memory.</summary>
    public virtual void Dispose()
    {
        // The node map exists only when there is no PlanarizedEmbedding, because node states
        // otherwise live in the embedding.
        this.GetGraph().DisposeEdgeMap(this.edgeDataMap);
        if (this.embedding2 == null)
        {
            this.GetGraph().DisposeNodeMap(this.nodeDataMap);
        }

        // Flagged edges are removed only from an embedding that this instance created.
        if (this.ownsEmbedding)
        {
            this.embedding.RemoveFlaggedEdges();
        }
    }

    /// <summary> The total bend count (each edge e splits into GetEdgeShape(e).Length-1
    /// edges).
    /// </summary>
    public virtual int CountBends()
    {
        int r = 0;
        IEdgeCursor ec = this.GetGraph().GetEdgeCursor();
        while (ec.Ok)
        {
            Edge cEdge = ec.Edge;
            r += this.GetEdgeShape(cEdge).Length - 1;
            ec.Next();
        }
        // Each edge and its linked edge each count the bends, so the total is halved.
        return r / 2;
    }

    /// <summary> Returns a string containing the shapes of all edges.
    /// </summary>
    public virtual String DumpShapes()
    {
        System.Text.StringBuilder buf = new System.Text.StringBuilder();
        INodeCursor nc = this.GetGraph().GetNodeCursor();
        while (nc.Ok)
        {
            IEdgeCursor fec = nc.Node.GetOutEdgeCursor(null);
            while (fec.Ok)
            {
                Edge cEdge = fec.Edge;
                buf.Append(cEdge + ": " + this.GetEdgeShape(cEdge) + "\n");
                fec.Next();
            }
            nc.Next();
        }
        return buf.ToString();
    }

    /// <summary> Returns a string containing the angles of all edges.
    /// </summary>
    public virtual String DumpAngles()
    {
        System.Text.StringBuilder buf = new System.Text.StringBuilder();
        IEdgeCursor fec = this.GetGraph().GetEdgeCursor();
        while (fec.Ok)
        {
            Edge cEdge = fec.Edge;
            buf.Append(cEdge + ": " + this.GetEdgeAngle(cEdge) + "\n");
            fec.Next();
        }
        return buf.ToString();
    }

    /// <summary> Returns the data of a given node, creating it if needed.</summary>
    protected virtual NodeData GetNodeData(Node v)
    {
        NodeData d = (NodeData) this.nodeDataMap.Get(v);
        if (d == null)
        {
            d = this.CreateNodeData();
            this.nodeDataMap.Set(v, d);
        }
        return d;
    }

    /// <summary> Creates new node data.
    /// </summary>
    protected virtual NodeData CreateNodeData()
    {
        return new NodeData();
    }

    /// <summary> Returns the data of a given edge, creating it if needed.</summary>
    protected virtual EdgeData GetEdgeData(Edge e)
    {
        EdgeData r = (EdgeData) this.edgeDataMap.Get(e);
        if (r == null)
        {
            r = this.CreateEdgeData();
            this.edgeDataMap.Set(e, r);
        }
        return r;
    }

    /// <summary> Creates new edge data.</summary>
    protected virtual EdgeData CreateEdgeData()
    {
        return new EdgeData(this);
    }

    /// <summary>The error margin for double rounding.</summary>
    private static double epsilon = 0.001;

    /// <summary> Maps data to edges.
    /// </summary>
    public class EdgeData:PlanarizedEmbedding.PlanarizedEdgeData
	{
		/// <summary> The angle of the edge.</summary>
		public virtual int GetAngle()
		{
			return angle;
		}
		
		/// <summary> Sets the angle of the edge.</summary>
		public virtual void  SetAngle(int angles)
		{
			angle = angles;
		}
		
		/// <summary> A getter for the shape label.</summary>
		public virtual System.String GetShape()
		{
			return shape;
		}
		
		/// <summary> A setter for the shape label.</summary>
		public virtual void SetShape(System.String shape)
		{
			this.shape = shape;
		}
		
		/// <summary> A getter for the tag.</summary>	
		public virtual int GetTag()
		{
			return tag;
		}
		
		/// <summary> A setter for the tag.</summary>
		public virtual void  SetTag(int degree45)
		{
			tag = degree45;
		}
		
		/// <summary> A getter for the weight.</summary>
		public virtual double GetWeight()
		{
			return weight;
		}
		
		/// <summary> A setter for the weight.</summary>
		public virtual void  SetWeight(double x)
		{
			weight = x;
		}

        /// <summary>
        /// Int32.MinValue marks an unset tag, as HasEdgeTag checks.
        /// </summary>
        private int tag = System.Int32.MinValue;
        private double weight = 1.0;
		internal int sourceIndex;
		
		internal int targetIndex;
		
		internal int rank;
		
		internal int depth;
		
		private int angle;
		
		/// <summary> The shape label.</summary>
		private System.String shape;

        private readonly OrthogonalShapeGraph owner;
		internal EdgeData(OrthogonalShapeGraph enclosing_instance)
		{
            owner = enclosing_instance;
		}
	}

    /// <summary> Maps data to nodes.
    /// </summary>
    public class NodeData
	{
        private int value;

        internal virtual int GetValue()
		{
			return value;
		}
		
		internal virtual void  SetValue(int alignment)
		{
			this.value = alignment;
		}

		public NodeData()
		{
		}
	}
	
	public OrthogonalShapeGraph(Graph g) : this(new PlanarEmbedding(g))
	{
        ownsEmbedding = true;
	}

    public OrthogonalShapeGraph(PlanarEmbedding graphPlanarizer)
	{
        embedding = graphPlanarizer;
		
		if (embedding is PlanarizedEmbedding)
		{
			embedding2 = (PlanarizedEmbedding) embedding;
		}
		else
		{
			embedding2 = null;
			// Without a PlanarizedEmbedding, node states are kept in this map, and otherwise they are
			// delegated.
			nodeDataMap = this.GetGraph().CreateNodeMap();
		}
		shapeList = new YList();		
		edgeDataMap = this.GetGraph().CreateEdgeMap();
	}
	
	public OrthogonalShapeGraph(PlanarizedEmbedding pcPlanarizer) : this((PlanarEmbedding) pcPlanarizer)
	{
	}

    private PlanarEmbedding embedding;
    private PlanarizedEmbedding embedding2;
    private IEdgeMap edgeDataMap;
    private INodeMap nodeDataMap;
    private YList shapeList;
    private const int ConvexState = 0;
    private const int FlatState = 1;
    private const int BendState = 2;

    /// <summary>
    /// Whether the embedding was created by this instance.
    /// </summary>
    private bool ownsEmbedding;
}
