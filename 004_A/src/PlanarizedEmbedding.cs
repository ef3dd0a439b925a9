/*
 * Keeps a planar embedding in which edges can be split at dummy crossing nodes and later joined
 * again, with the face cycles rebuilt after each change. Edges come in pairs with a mirror edge
 * (CreateMirrorEdge, GetLinkedEdge), and each edge records its face and whether it is original.
 * When an original edge is split, it is listed in splitEdges, segmentsMap gives the shared segment
 * list for the edge and for each segment, and originalEdgeMap points each segment back to the
 * original; RecoverEdge keeps these in step. Registered IEdgeRouter listeners hear of every face
 * split, face merge, edge split and edge merge after the faces are rebuilt, and RestoreLayout
 * turns segment bends back into bends of the original edges.
 */
using System;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

internal class PlanarizedEmbedding:PlanarEmbedding
{
	/// <summary>
	/// For a split original edge and for each of its segments, the one shared EdgeList of segments
	/// ordered from the original's source to its target.
	/// </summary>
	private zaldaNia.Algorithms.IEdgeMap segmentsMap; 
	/// <summary>
	/// Maps each segment to the original edge it belongs to. Edges never split have no entry, and
	/// GetOriginalEdge then returns the edge itself.
	/// </summary>
	private zaldaNia.Algorithms.IEdgeMap originalEdgeMap; 
	/// <summary>
	/// Original edges that are currently split. RestoreLayout, VerifyPaths and DumpRecoveryInfo
	/// walk this list.
	/// </summary>
	private zaldaNia.Algorithms.EdgeList splitEdges; 
	/// <summary>
	/// Maps a split original edge to its cell in splitEdges, so the cell can be removed directly. A
	/// null entry means the edge is not split.
	/// </summary>
	private zaldaNia.Algorithms.IEdgeMap splitEdgeCells; 
	private zaldaNia.Algorithms.INodeMap nodeInfoMap; 
	/// <summary>
	/// IEdgeRouter objects notified of splits and merges, called in the order they were added.
	/// </summary>
	private ObjectArrayList listeners; 
	private OrthogonalEdgeCosts costModel; 
	/// <summary>
	/// Node states stored in NodeStateInfo: 0 unmarked, 1 marked, 2 crossing. The state methods
	/// below compare against the same literal values.
	/// </summary>
	private const int StateUnmarked=0; 
	private const int StateMarked=1; 
	private const int StateCrossing=2; 
	/// <summary>
	/// Every edge that exists at construction is flagged as original. HideOrRemove therefore hides
	/// these edges instead of deleting them, and Reinsert can unhide them. Data created later for
	/// new edges starts unflagged, because the bool field defaults to false.
	/// </summary>
	public PlanarizedEmbedding(zaldaNia.Algorithms.Graph graph):base(graph)
	{
		nodeInfoMap=graph.CreateNodeMap(); 
		segmentsMap=graph.CreateEdgeMap(); 
		originalEdgeMap=graph.CreateEdgeMap(); 
		// This is a hashed map, not a graph-bound map like the others, and RestoreLayout replaces
		// it with a fresh one.
		splitEdgeCells=Maps.CreateHashedEdgeMap(); 
		listeners=new ObjectArrayList(); 
		splitEdges=new EdgeList(); 
		for (IEdgeCursor cursor=graph.GetEdgeCursor(); cursor.Ok; cursor.Next())
		{
			this.GetEdgeInfo(cursor.Edge).SetOriginal(true); 
		}
	}
	[SpecialName]
	public virtual OrthogonalEdgeCosts CostModel()
	{
		return costModel; 
	}
	/// <summary>The path builders read the cost model under this name.</summary>
	public virtual OrthogonalEdgeCosts GetEdgeCosts() => CostModel();
	/// <summary>
	/// Setting a model also registers it as a listener, so it hears every split and merge. Passing
	/// null only clears the field; a model set earlier stays in the listener list.
	/// </summary>
	[SpecialName]
	public virtual void SetCostModel(OrthogonalEdgeCosts costs )
	{
		costModel=costs; 
		if (costs != null)
		{
			this.AddListener(costs); 
		}
	}
	/// <summary>
	/// Returns the model's crossing cost after LangSupport.TruncateToInt. With no model set, every
	/// edge costs 1.
	/// </summary>
	public virtual int SourceCost(Edge edge )
	{
		if (costModel != null)
		{
			return LangSupport.TruncateToInt(costModel.CrossingCost(edge)); 
		}
		return 1; 
	}
	/// <summary>
	/// Returns the model's bend cost after LangSupport.TruncateToInt. With no model set, every edge
	/// costs 1.
	/// </summary>
	public virtual int TargetCost(Edge edge )
	{
		if (costModel != null)
		{
			return LangSupport.TruncateToInt(costModel.BendCost(edge)); 
		}
		return 1; 
	}
	/// <summary>
	/// After the base removal, this tears down the bookkeeping: the three graph-bound maps go back
	/// to the graph, the model is dropped, splitEdges is emptied and splitEdgeCells becomes null.
	/// Methods that read these afterwards, such as GetSegments or the node state methods, no longer
	/// have their data.
	/// </summary>
	public override void RemoveFlaggedEdges()
	{
		base.RemoveFlaggedEdges(); 
		this.InputGraph.DisposeEdgeMap(this.segmentsMap); 
		this.InputGraph.DisposeEdgeMap(this.originalEdgeMap); 
		this.InputGraph.DisposeNodeMap(this.nodeInfoMap); 
		if (costModel != null)
		{
			costModel=null; 
		}
		splitEdges.Clear(); 
		splitEdgeCells=null; 
	}
	/// <summary>
	/// States live in a NodeStateInfo created on first access by GetNodeInfo. A node never touched
	/// therefore reads as 0, the unmarked state.
	/// </summary>
	public virtual void SetNodeState(Node node, int state )
	{
		this.GetNodeInfo(node).SetState(state); 
	}
	public virtual int GetNodeState(Node node )
	{
		return this.GetNodeInfo(node).GetState(); 
	}
	public virtual bool IsMarked(Node node )
	{
		// A node holds exactly one state, so Mark on a crossing node ends its crossing state, and
		// IsMarked is false for crossings.
		return this.GetNodeState(node) == 1; 
	}
	public virtual void Mark(Node node )
	{
		this.SetNodeState(node, 1); 
	}
	public virtual void MarkCrossing(Node node )
	{
		this.SetNodeState(node, 2); 
	}
	public virtual bool IsCrossing(Node node )
	{
		return this.GetNodeState(node) == 2; 
	}
	public virtual bool IsUnmarked(Node node )
	{
		return this.GetNodeState(node) == 0; 
	}
	public virtual void Unmark(Node node )
	{
		this.SetNodeState(node, 0); 
	}
	/// <summary>
	/// Counts only state 1; crossing nodes are not counted. Each call walks every node and creates
	/// state records for nodes seen for the first time.
	/// </summary>
	public virtual int CountMarkedNodes()
	{
		int count = 0; 
		for (INodeCursor cursor=this.InputGraph.GetNodeCursor(); cursor.Ok; cursor.Next())
		{
			if (this.IsMarked(cursor.Node))
			{
				count++; 
			}
		}
		return count; 
	}
	/// <summary>
	/// Passes no border edges, so SplitFaceWithEdges finds both of them by walking the face.
	/// </summary>
	public virtual Face [] SplitFace(Face face, Edge edge )
	{
		return this.SplitFaceWithEdges(face, edge, null, null); 
	}
	/// <summary>
	/// Cuts face along edge, whose endpoints lie on its boundary, into two faces. sourceBorder and
	/// targetBorder are the face edges after which each new side is spliced. Example: face cycle
	/// e1,e2,e3,e4, where e1 enters edge.Source and e3 enters edge.Target. The first face becomes
	/// e2,e3,firstSide and the second becomes e4,e1,secondSide. The old face leaves Faces, each
	/// edge's face is updated, and listeners get the old face and both new ones.
	/// </summary>
	public virtual Face [] SplitFaceWithEdges(Face face, Edge edge, Edge sourceBorder, Edge targetBorder )
	{
		// A border edge given by the caller must already lie on face; otherwise the rebuilt cycles
		// would mix faces, so this throws.
		if (sourceBorder != null && ((System.Object)this.GetFace(sourceBorder) != (System.Object)face))
		{
			throw new System.Exception("Fatal Error in edge to face assignment!"); 
		}
		if (targetBorder != null && ((System.Object)this.GetFace(targetBorder) != (System.Object)face))
		{
			throw new System.Exception("Fatal Error in edge to face assignment!"); 
		}
		// A crossing node that gets a new edge attached is demoted to the marked state.
		if (this.IsCrossing(edge.Source))
		{
			this.Mark(edge.Source); 
		}
		if (this.IsCrossing(edge.Target))
		{
			this.Mark(edge.Target); 
		}
		this.Faces.Remove(face); 
		// One cursor serves both searches. When both borders are searched, the target search
		// resumes where the source search stopped, so it finds the first edge entering edge.Target
		// after sourceBorder.
		IEdgeCursor cursor=face.GetEdgeCursor(); 
		if (sourceBorder == null)
		{
			while (cursor.Ok)
			{
				if ((System.Object)cursor.Edge.Target == (System.Object)edge.Source)
				{
					break; 
				}
				cursor.CyclicNext(); 
			}
			sourceBorder = cursor.Edge; 
		}
		if (targetBorder == null)
		{
			while (cursor.Ok)
			{
				if ((System.Object)cursor.Edge.Target == (System.Object)edge.Target)
				{
					break; 
				}
				cursor.CyclicNext(); 
			}
			targetBorder = cursor.Edge; 
		}
		Edge mirror = this.CreateMirrorEdge(edge); 
		Face[] result =new Face[2]; 
		Face firstFace = new Face(); 
		Face secondFace = new Face(); 
		Edge firstSide; 
		Edge secondSide; 
		// The first face runs from after sourceBorder to targetBorder and ends at
		// targetBorder.Target, so its closing side must run back to sourceBorder.Target. If
		// sourceBorder enters edge.Target, then edge itself closes it; otherwise the mirror does.
		if ((System.Object)sourceBorder.Target == (System.Object)edge.Target)
		{
			firstSide = edge; 
			secondSide = mirror; 
		}
		else
		{
			firstSide = mirror; 
			secondSide = edge; 
		}
		this.GetEdgeInfo(firstSide).SetFace(firstFace); 
		this.GetEdgeInfo(secondSide).SetFace(secondFace); 
		// The cursor rewinds to sourceBorder and steps past it. The edges up to targetBorder then
		// go to the first face, and the edges after targetBorder up to sourceBorder go to the
		// second.
		cursor.ToFirst(); 
		while (cursor.Ok)
		{
			if ((System.Object)cursor.Edge == (System.Object)sourceBorder)
			{
				break; 
			}
			cursor.CyclicNext(); 
		}
		cursor.CyclicNext(); 
		while (cursor.Ok)
		{
			if ((System.Object)cursor.Edge == (System.Object)targetBorder)
			{
				break; 
			}
			this.GetEdgeInfo(cursor.Edge).SetFace(firstFace); 
			firstFace.AddEdge(cursor.Edge); 
			cursor.CyclicNext(); 
		}
		this.GetEdgeInfo(targetBorder).SetFace(firstFace); 
		firstFace.AddEdge(targetBorder); 
		firstFace.AddEdge(firstSide); 
		this.Faces.Add(firstFace); 
		result[0]=firstFace; 
		cursor.CyclicNext(); 
		while (cursor.Ok)
		{
			if ((System.Object)cursor.Edge == (System.Object)sourceBorder)
			{
				break; 
			}
			this.GetEdgeInfo(cursor.Edge).SetFace(secondFace); 
			secondFace.AddEdge(cursor.Edge); 
			cursor.CyclicNext(); 
		}
		this.GetEdgeInfo(sourceBorder).SetFace(secondFace); 
		secondFace.AddEdge(sourceBorder); 
		secondFace.AddEdge(secondSide); 
		this.Faces.Add(secondFace); 
		result[1]=secondFace; 
		// When the outer face is split, the new face with more edges becomes the outer face. On a
		// tie, the second face wins, as LargerFace shows.
		if ((System.Object)this.OuterFace() == (System.Object)face)
		{
			this.OuterFace(PlanarizedEmbedding.LargerFace(firstFace, secondFace)); 
		}
		// Each new side is placed in the graph after the linked edge of the border that precedes
		// it in its face; that linked edge leaves the same node.
		this.InputGraph.ChangeEdge(firstSide, this.GetLinkedEdge(targetBorder), null, GraphElementInsertion.After, GraphElementInsertion.Before); 
		this.InputGraph.ChangeEdge(secondSide, this.GetLinkedEdge(sourceBorder), null, GraphElementInsertion.After, GraphElementInsertion.Before); 
		Face[] oldFaces=new Face[1]; 
		oldFaces[0]=face; 
		Face[] newFaces=new Face[2]; 
		newFaces[0]=firstFace; 
		newFaces[1]=secondFace; 
		// An original edge that is now inserted whole is taken out of the split records, so
		// GetSegments reports it as one segment.
		if (this.GetEdgeInfo(edge).IsOriginal())
		{
			ListCell cell=(ListCell)this.splitEdgeCells.Get(edge); 
			if (cell != null)
			{
				this.splitEdges.RemoveCell(cell); 
				this.splitEdgeCells.Set(edge, null); 
			}
		}
		this.NotifyFacesSplit(edge, oldFaces, newFaces); 
		return result; 
	}
	/// <summary>
	/// Compares face sizes by edge count. Equal sizes return second.
	/// </summary>
	private static Face LargerFace(Face first, Face second )
	{
		if (first.GetEdgeCursor().Size <= second.GetEdgeCursor().Size)
		{
			return second; 
		}
		return first; 
	}
	/// <summary>
	/// Inserts edge as a bridge into the face of previous. The mirror always gets a new face
	/// holding only itself. With previous given, previous is replaced in its face by the pair edge,
	/// previous, and listeners get that face as old and mirrorFace plus the face as new. With no
	/// previous, edge gets its own one-edge face and listeners get no old faces.
	/// </summary>
	public virtual void AddBridge(Edge previous, Edge edge )
	{
		// With no previous and other edges at the source, a neighbour is picked among the other
		// out-edges: the first one, unless some out-edge lies on a one-edge face, in which case
		// the last such edge is taken. The method then recurses with that edge.
		if (previous == null && (edge.Source.Degree > 2))
		{
			Edge candidate = null; 
			for (IEdgeCursor cursor=edge.Source.GetOutEdgeCursor(null); cursor.Ok; cursor.Next())
			{
				Edge outEdge=cursor.Edge; 
				if ((System.Object)edge != (System.Object)outEdge)
				{
					if (candidate == null)
					{
						candidate=outEdge; 
					}
					if (this.GetFace(outEdge).GetEdgeCursor().Size == 1)
					{
						candidate=outEdge; 
					}
				}
			}
			this.AddBridge(candidate, edge); 
			return ; 
		}
		Face mirrorFace = new Face(); 
		Edge mirror = this.CreateMirrorEdge(edge); 
		mirrorFace.AddEdge(mirror); 
		this.Faces.Add(mirrorFace); 
		this.GetEdgeInfo(mirror).SetFace(mirrorFace); 
		if (previous != null)
		{
			Face face = this.GetFace(previous); 
			face.ReplaceEdge(previous, edge, previous); 
			this.GetEdgeInfo(edge).SetFace(face); 
			Face[] oldFaces =new Face[1]; 
			oldFaces[0]=face; 
			Face[] newFaces=new Face[2]; 
			newFaces[0]=mirrorFace; 
			newFaces[1]=face; 
			this.NotifyFacesSplit(edge, oldFaces, newFaces); 
		}
		else
		{
			Face ownFace = new Face(); 
			this.Faces.Add(ownFace); 
			this.GetEdgeInfo(edge).SetFace(ownFace); 
			ownFace.AddEdge(edge); 
			Face[] noFaces=new Face[0]; 
			Face[] bridgeFaces=new Face[2]; 
			bridgeFaces[0]=mirrorFace; 
			bridgeFaces[1]=ownFace; 
			this.NotifyFacesSplit(edge, noFaces, bridgeFaces); 
		}
	}
	/// <summary>
	/// Builds one new face that absorbs the faces around both endpoints. The cycle runs as follows:
	/// mirror; the source-side face cycle starting after sourcePrevious and ending with it (or
	/// starting at source.FirstOutEdge); edge; then the target-side cycle handled the same way.
	/// Every absorbed face leaves Faces, and the new face becomes outer if it absorbed the outer
	/// face.
	/// </summary>
	public virtual Face CreateBridgeFace(Edge edge, Edge sourcePrevious, Edge targetPrevious )
	{
		Face face = new Face(); 
		Face sourceFace = null; 
		Face targetFace = null; 
		IEdgeCursor sourceCursor=null; 
		IEdgeCursor targetCursor=null; 
		Node source=edge.Source; 
		Node target=edge.Target; 
		Edge mirror=this.CreateMirrorEdge(edge); 
		if (sourcePrevious == null)
		{
			// At degree 2 no other face around the source is absorbed, so the new face so far
			// holds only mirror and edge.
			if (source.Degree == 2)
			{
				face.AddEdge(mirror); 
				this.GetEdgeInfo(mirror).SetFace(face); 
				face.AddEdge(edge); 
				this.GetEdgeInfo(edge).SetFace(face); 
			}
			else
			{
				face.AddEdge(mirror); 
				this.GetEdgeInfo(mirror).SetFace(face); 
				Edge firstOut = source.FirstOutEdge; 
				// If the first out-edge is edge itself, no neighbouring face can be found, so this
				// throws.
				if ((System.Object)firstOut == (System.Object)edge)
				{
					throw new System.Exception("Bridge Face failed !"); 
				}
				sourceFace=this.GetFace(firstOut); 
				this.Faces.Remove(sourceFace); 
				sourceCursor=sourceFace.GetEdgeCursor(); 
				while (sourceCursor.Ok)
				{
					if ((System.Object)sourceCursor.Edge == (System.Object)firstOut)
					{
						break; 
					}
					sourceCursor.CyclicNext(); 
				}
				Edge start = sourceCursor.Edge; 
				face.AddEdge(start); 
				this.GetEdgeInfo(start).SetFace(face); 
				sourceCursor.CyclicNext(); 
				while (sourceCursor.Ok)
				{
					if ((System.Object)sourceCursor.Edge == (System.Object)start)
					{
						break; 
					}
					face.AddEdge(sourceCursor.Edge); 
					this.GetEdgeInfo(sourceCursor.Edge).SetFace(face); 
					sourceCursor.CyclicNext(); 
				}
				face.AddEdge(edge); 
				this.GetEdgeInfo(edge).SetFace(face); 
				if ((System.Object)this.OuterFace() == (System.Object)sourceFace)
				{
					this.OuterFace(face); 
				}
			}
		}
		else
		{
			face.AddEdge(mirror); 
			this.GetEdgeInfo(mirror).SetFace(face); 
			sourceFace=this.GetFace(sourcePrevious); 
			this.Faces.Remove(sourceFace); 
			sourceCursor=sourceFace.GetEdgeCursor(); 
			while (sourceCursor.Ok)
			{
				if ((System.Object)sourceCursor.Edge == (System.Object)sourcePrevious)
				{
					break; 
				}
				sourceCursor.CyclicNext(); 
			}
			sourceCursor.CyclicNext(); 
			while (sourceCursor.Ok)
			{
				if ((System.Object)sourceCursor.Edge == (System.Object)sourcePrevious)
				{
					break; 
				}
				Edge current = sourceCursor.Edge; 
				face.AddEdge(current); 
				this.GetEdgeInfo(current).SetFace(face); 
				sourceCursor.CyclicNext(); 
			}
			face.AddEdge(sourcePrevious); 
			this.GetEdgeInfo(sourcePrevious).SetFace(face); 
			face.AddEdge(edge); 
			this.GetEdgeInfo(edge).SetFace(face); 
			if ((System.Object)this.OuterFace() == (System.Object)sourceFace)
			{
				this.OuterFace(face); 
			}
		}
		if (targetPrevious == null)
		{
			// At degree 2 nothing on the target side is absorbed. The check against mirror mirrors
			// the source-side check.
			if (target.Degree != 2)
			{
				Edge firstOut;
				firstOut=target.FirstOutEdge; 
				if ((System.Object)firstOut == (System.Object)mirror)
				{
					throw new System.Exception("Error in bridge Face !"); 
				}
				targetFace=this.GetFace(firstOut); 
				this.Faces.Remove(targetFace); 
				targetCursor=targetFace.GetEdgeCursor(); 
				while (targetCursor.Ok)
				{
					if ((System.Object)targetCursor.Edge == (System.Object)firstOut)
					{
						break; 
					}
					targetCursor.CyclicNext(); 
				}
				Edge start = targetCursor.Edge; 
				face.AddEdge(start); 
				this.GetEdgeInfo(start).SetFace(face); 
				targetCursor.CyclicNext(); 
				while (targetCursor.Ok)
				{
					if ((System.Object)targetCursor.Edge == (System.Object)start)
					{
						break; 
					}
					face.AddEdge(targetCursor.Edge); 
					this.GetEdgeInfo(targetCursor.Edge).SetFace(face); 
					targetCursor.CyclicNext(); 
				}
				if ((System.Object)this.OuterFace() == (System.Object)targetFace)
				{
					this.OuterFace(face); 
				}
			}
		}
		else
		{
			targetFace=this.GetFace(targetPrevious); 
			this.Faces.Remove(targetFace); 
			targetCursor=targetFace.GetEdgeCursor(); 
			while (targetCursor.Ok)
			{
				if ((System.Object)targetCursor.Edge == (System.Object)targetPrevious)
				{
					break; 
				}
				targetCursor.CyclicNext(); 
			}
			targetCursor.CyclicNext(); 
			while (targetCursor.Ok)
			{
				if ((System.Object)targetCursor.Edge == (System.Object)targetPrevious)
				{
					break; 
				}
				Edge current = targetCursor.Edge; 
				face.AddEdge(current); 
				this.GetEdgeInfo(current).SetFace(face); 
				targetCursor.CyclicNext(); 
			}
			face.AddEdge(targetPrevious); 
			this.GetEdgeInfo(targetPrevious).SetFace(face); 
		}
		this.Faces.Add(face); 
		if ((System.Object)this.OuterFace() == (System.Object)targetFace)
		{
			this.OuterFace(face); 
		}
		// When a previous edge was given, the new edges are placed after the linked edge of that
		// previous edge, as in SplitFaceWithEdges.
		if (sourcePrevious != null)
		{
			this.InputGraph.ChangeEdge(edge, this.GetLinkedEdge(sourcePrevious), null, GraphElementInsertion.After, GraphElementInsertion.Before); 
		}
		if (targetPrevious != null)
		{
			this.InputGraph.ChangeEdge(this.GetLinkedEdge(edge), this.GetLinkedEdge(targetPrevious), null, GraphElementInsertion.After, GraphElementInsertion.Before); 
		}
		Face[] newFaces =new Face[1]; 
		newFaces[0]=face; 
		// Only faces actually absorbed are reported as old, so listeners get zero, one or two old
		// faces.
		ObjectArrayList removedFaces = new ObjectArrayList(2); 
		if (sourceFace != null)
		{
			removedFaces.Add(sourceFace); 
		}
		if (targetFace != null)
		{
			removedFaces.Add(targetFace); 
		}
		Face[] oldFaces=new Face[removedFaces.Count]; 
		removedFaces.ToArray(oldFaces); 
		if (this.GetEdgeInfo(edge).IsOriginal())
		{
			ListCell cell=(ListCell)this.splitEdgeCells.Get(edge); 
			if (cell != null)
			{
				this.splitEdges.RemoveCell(cell); 
				this.splitEdgeCells.Set(edge, null); 
			}
		}
		this.NotifyFacesSplit(edge, oldFaces, newFaces); 
		return face; 
	}
	/// <summary>
	/// Both ends fall back to FirstOutEdge of their endpoints, or to nothing at degree 2.
	/// </summary>
	public virtual Face CreateFaceForEdge(Edge edge )
	{
		return this.CreateBridgeFace(edge, null, null); 
	}
	/// <summary>
	/// Removes edge and its mirror and rebuilds the faces on either side. If the two sides lie on
	/// different faces, they merge into one: for face a,edge,b and mirrorFace c,mirror,d, the
	/// merged cycle is a,d,c,b, because the mirror face is read from just after mirror. If both
	/// sides lie on one face, it splits into the parts between them. Listeners get ApplyPorts with
	/// the old and new faces.
	/// </summary>
	public virtual void MergeFacesAcrossEdge(Edge edge )
	{
		Edge mirror = this.GetLinkedEdge(edge); 
		Face[] oldFaces; 
		Face[] newFaces;
		if ((System.Object)this.GetFace(edge) != (System.Object)this.GetFace(mirror))
		{
			Face face = this.GetFace(edge); 
			Face mirrorFace = this.GetFace(mirror); 
			Face merged = new Face(); 
			oldFaces=new Face[2]; 
			newFaces=new Face[1]; 
			oldFaces[0]=face; 
			oldFaces[1]=mirrorFace; 
			newFaces[0]=merged; 
			IEdgeCursor cursor=face.GetEdgeCursor(); 
			IEdgeCursor mirrorCursor=mirrorFace.GetEdgeCursor(); 
			Faces.Remove(face); 
			Faces.Remove(mirrorFace); 
			// The outer loop uses Next, not CyclicNext, so it reads face once from its first edge
			// and keeps that order in merged.
			while (cursor.Ok)
			{
				Edge current = cursor.Edge; 
				if ((System.Object)current == (System.Object)edge)
				{
					for (; (System.Object)mirrorCursor.Edge != (System.Object)mirror; mirrorCursor.CyclicNext())
					{
					}

					mirrorCursor.CyclicNext(); 
					while ((System.Object)mirrorCursor.Edge != (System.Object)mirror)
					{
						merged.AddEdge(mirrorCursor.Edge); 
						this.GetEdgeInfo(mirrorCursor.Edge).SetFace(merged); 
						mirrorCursor.CyclicNext(); 
					}
				}
				else
				{
					merged.AddEdge(current); 
					this.GetEdgeInfo(current).SetFace(merged); 
				}
				cursor.Next(); 
			}
			this.HideOrRemove(edge); 
			this.HideOrRemove(mirror); 
			this.Faces.Add(merged); 
			if ((System.Object)face == (System.Object)this.OuterFace() || (System.Object)mirrorFace == (System.Object)this.OuterFace())
			{
				this.OuterFace(merged); 
			}
		}
		else
		{
			// Same face: a cycle edge,p,q,mirror,r gives firstPart p,q and secondPart r.
			Face face = this.GetFace(edge); 
			Face firstPart = new Face(); 
			Face secondPart = new Face(); 
			oldFaces=new Face[1]; 
			newFaces=new Face[2]; 
			newFaces[0]=firstPart; 
			newFaces[1]=secondPart; 
			oldFaces[0]=face; 
			this.Faces.Remove(face); 
			IEdgeCursor cursor=face.GetEdgeCursor(); 
			while ((System.Object)cursor.Edge != (System.Object)edge)
			{
				cursor.CyclicNext(); 
			}
			cursor.CyclicNext(); 
			while ((System.Object)cursor.Edge != (System.Object)mirror)
			{
				firstPart.AddEdge(cursor.Edge); 
				this.GetEdgeInfo(cursor.Edge).SetFace(firstPart); 
				cursor.CyclicNext(); 
			}
			cursor.CyclicNext(); 
			while ((System.Object)cursor.Edge != (System.Object)edge)
			{
				secondPart.AddEdge(cursor.Edge); 
				this.GetEdgeInfo(cursor.Edge).SetFace(secondPart); 
				cursor.CyclicNext(); 
			}
			// An empty part is dropped. When both parts are empty, the face held only this pair,
			// and if it was the outer face, the outer face falls back to the first face left.
			if (firstPart.GetEdgeCursor().Size > 0)
			{
				if ((System.Object)face == (System.Object)this.OuterFace())
				{
					this.OuterFace(firstPart); 
				}
				this.Faces.Add(firstPart); 
			}
			// If both parts are non-empty and face was outer, secondPart ends up as the outer
			// face, because it is assigned last.
			if (secondPart.GetEdgeCursor().Size > 0)
			{
				if ((System.Object)face == (System.Object)this.OuterFace())
				{
					this.OuterFace(secondPart); 
				}
				this.Faces.Add(secondPart); 
			}
			if (firstPart.GetEdgeCursor().Size == 0 && secondPart.GetEdgeCursor().Size == 0 && (System.Object)face == (System.Object)this.OuterFace())
			{
				this.OuterFace(this.GetFaceCursor().GetBend()); 
			}
			this.HideOrRemove(edge); 
			this.HideOrRemove(mirror); 
		}
		this.NotifyFacesMerge(edge, oldFaces, newFaces); 
	}
	/// <summary>
	/// Creates the mirror and inserts the pair into face, passing first the one that enters node.
	/// Both directions lie on the same face, as for an edge hanging into it.
	/// </summary>
	public virtual void AssignEdgeToFace(Edge edge, Node node, Face face )
	{
		Edge mirror = this.CreateMirrorEdge(edge); 
		if (edge.Target.Equals(node))
		{
			face.InsertPairBeforeSource(edge, mirror); 
		}
		else
		{
			face.InsertPairBeforeSource(mirror, edge); 
		}
		this.GetEdgeInfo(edge).SetFace(face); 
		this.GetEdgeInfo(mirror).SetFace(face); 
	}
	/// <summary>
	/// Replaces edge and its mirror by two-segment paths through a new crossing node and returns
	/// that node. The forward segments stay on edge's face and are unflagged; the backward segments
	/// go to the mirror's face and are flagged, which is how RemoveCrossing tells the reverse
	/// direction. Each new edge is created beside edge or mirror at the endpoint it shares with it.
	/// The originals are then hidden or removed.
	/// </summary>
	public virtual Node InsertDummyNode(Edge edge )
	{
		Edge mirror = this.GetLinkedEdge(edge); 
		Node source=edge.Source; 
		Node target=edge.Target; 
		Node dummy=this.InputGraph.CreateNode(); 
		this.MarkCrossing(dummy); 
		Edge forwardFirst = this.InputGraph.CreateEdge(source, edge, dummy, null, GraphElementInsertion.Before, GraphElementInsertion.After); 
		this.GetEdgeInfo(forwardFirst).SetFlagged(false); 
		Edge forwardSecond = this.InputGraph.CreateEdge(dummy, null, target, edge, GraphElementInsertion.After, GraphElementInsertion.Before); 
		this.GetEdgeInfo(forwardSecond).SetFlagged(false); 
		Edge backwardFirst = this.InputGraph.CreateEdge(target, mirror, dummy, null, GraphElementInsertion.Before, GraphElementInsertion.After); 
		this.GetEdgeInfo(backwardFirst).SetFlagged(true); 
		Edge backwardSecond = this.InputGraph.CreateEdge(dummy, null, source, mirror, GraphElementInsertion.After, GraphElementInsertion.Before); 
		this.GetEdgeInfo(backwardSecond).SetFlagged(true); 
		EdgeList segments = new EdgeList(); 
		segments.Add(forwardFirst); 
		segments.Add(forwardSecond); 
		// The forward segments are recorded before the faces change, so segmentsMap and
		// originalEdgeMap already cover the new edges when listeners hear of the split.
		this.RecoverEdge(edge, segments, ToggleSetting.Disabled); 
		Face face = this.GetFace(edge); 
		Face mirrorFace = this.GetFace(mirror); 
		this.GetEdgeInfo(forwardFirst).SetFace(face); 
		this.GetEdgeInfo(forwardSecond).SetFace(face); 
		this.GetEdgeInfo(backwardFirst).SetFace(mirrorFace); 
		this.GetEdgeInfo(backwardSecond).SetFace(mirrorFace); 
		face.ReplaceEdge(edge, forwardFirst, forwardSecond); 
		mirrorFace.ReplaceEdge(mirror, backwardFirst, backwardSecond); 
		// Segments are linked across the dummy: source→dummy with dummy→source, and dummy→target
		// with target→dummy.
		this.LinkEdges(forwardFirst, backwardSecond); 
		this.LinkEdges(forwardSecond, backwardFirst); 
		this.NotifyEdgeSplit(edge, segments.ToEdgeArray()); 
		this.HideOrRemove(edge); 
		this.HideOrRemove(mirror); 
		return dummy; 
	}
	/// <summary>
	/// Splits edge and its mirror into count+1 segments each, through count new crossing nodes.
	/// count must be at least 1, since dummies[0] is read. Example with count 2: forward is
	/// source→d0, d0→d1, d1→target, and AddFirst builds backward as target→d1, d1→d0, d0→source.
	/// Returns forward; the faces of edge and mirror take the new lists in place of the old edges.
	/// </summary>
	public virtual EdgeList SplitEdgeIntoSegments(Edge edge, int count )
	{
		Edge mirror = this.GetLinkedEdge(edge); 
		Node source=edge.Source; 
		Node target=edge.Target; 
		Face face = this.GetFace(edge); 
		Face mirrorFace = this.GetFace(mirror); 
		Node [] dummies =new Node[count]; 
		Node [] path=new Node[count + 2]; 
		bool flagged = this.IsEdgeFlagged(edge); 
		path[0]=source; 
		path[count + 1]=target; 
		for (int i = 0; i < count; i++)
		{
			dummies[i]=this.InputGraph.CreateNode(); 
			path[i + 1]=dummies[i]; 
			this.MarkCrossing(dummies[i]); 
		}
		EdgeList forward = new EdgeList(); 
		EdgeList backward = new EdgeList(); 
		Edge first = this.InputGraph.CreateEdge(source, edge, dummies[0], null, GraphElementInsertion.Before, GraphElementInsertion.After); 
		forward.AddLast(first); 
		Edge firstBack = this.InputGraph.CreateEdge(dummies[0], null, source, mirror, GraphElementInsertion.After, GraphElementInsertion.Before); 
		backward.AddFirst(firstBack); 
		this.LinkEdges(first, firstBack); 
		// Middle segments join two dummy nodes, which have no other edges, so they are created
		// without reference edges.
		for (int j = 1; j < count; j++)
		{
			Edge segment = this.InputGraph.CreateEdge(path[j], path[j + 1]); 
			Edge segmentBack = this.InputGraph.CreateEdge(path[j + 1], path[j]); 
			forward.AddLast(segment); 
			backward.AddFirst(segmentBack); 
			this.LinkEdges(segment, segmentBack); 
		}
		Edge last = this.InputGraph.CreateEdge(dummies[count - 1], null, target, edge, GraphElementInsertion.After, GraphElementInsertion.Before); 
		forward.AddLast(last); 
		Edge lastBack = this.InputGraph.CreateEdge(target, mirror, dummies[count - 1], null, GraphElementInsertion.Before, GraphElementInsertion.After); 
		backward.AddFirst(lastBack); 
		this.LinkEdges(last, lastBack); 
		// A flagged edge is itself a reverse direction, so its path is recorded under mirror with
		// the backward list. Listeners still get the forward list either way.
		if (flagged)
		{
			this.RecoverEdge(mirror, backward, ToggleSetting.Disabled); 
		}
		else
		{
			this.RecoverEdge(edge, forward, ToggleSetting.Disabled); 
		}
		this.NotifyEdgeSplit(edge, forward.ToEdgeArray()); 
		this.HideOrRemove(edge); 
		this.HideOrRemove(mirror); 
		for (IEdgeCursor cursor=forward.Edges(); cursor.Ok; cursor.Next())
		{
			Edge segment = cursor.Edge; 
			this.GetEdgeInfo(segment).SetFace(face); 
			this.GetEdgeInfo(segment).SetFlagged(flagged); 
		}
		for (IEdgeCursor backCursor=backward.Edges(); backCursor.Ok; backCursor.Next())
		{
			Edge segment = backCursor.Edge; 
			this.GetEdgeInfo(segment).SetFace(mirrorFace); 
			// The forward segments take edge's flag and the backward segments the opposite, so the
			// reverse side stays flagged.
			this.GetEdgeInfo(segment).SetFlagged((flagged)?false:true); 
		}
		face.ReplaceEdgeWithList(edge, forward); 
		mirrorFace.ReplaceEdgeWithList(mirror, backward); 
		return forward; 
	}
	/// <summary>
	/// Joins the two paths through a crossing node, which needs in- and out-degree 2, back into one
	/// edge and its mirror, and returns the joined edge. If the in segment starts at the original's
	/// source and the out segment ends at its target, the original is unhidden; otherwise a new
	/// edge spans the two segments. The node and its four segments go away, the path replaces the
	/// two segments by the joined edge, and listeners get RouteFromEdges.
	/// </summary>
	public virtual Edge RemoveCrossing(Node node )
	{
		Edge firstOut; 
		Edge firstIn; 
		Edge secondIn; 
		Edge secondOut; 
		Edge inSegment; 
		Edge outSegment; 
		Edge reverseInSegment; 
		Edge reverseOutSegment; 
		Edge mergedEdge; 
		Edge reverseEdge; 
		EdgeList segments = new EdgeList(); 
		Edge originalEdge;
		if (!((node.InDegree == 2)?node.OutDegree == 2:false))
		{
			throw new System.Exception("Node is not a crossing"); 
		}
		IEdgeCursor inCursor=node.GetInEdgeCursor(null); 
		firstIn=inCursor.Edge; 
		inCursor.Next(); 
		secondIn=inCursor.Edge; 
		IEdgeCursor outCursor=node.GetOutEdgeCursor(null); 
		firstOut=outCursor.Edge; 
		outCursor.Next(); 
		secondOut=outCursor.Edge; 
		// Only firstIn's flag is tested. The unflagged in-edge is the forward segment.
		if (this.IsEdgeFlagged(firstIn))
		{
			inSegment=secondIn; 
			reverseInSegment=firstIn; 
		}
		else
		{
			inSegment=firstIn; 
			reverseInSegment=secondIn; 
		}
		// The out-edge linked to inSegment leads back toward its source, so the other out-edge
		// continues the path.
		if ((System.Object)firstOut == (System.Object)this.GetLinkedEdge(inSegment))
		{
			outSegment=secondOut; 
			reverseOutSegment=firstOut; 
		}
		else
		{
			outSegment=firstOut; 
			reverseOutSegment=secondOut; 
		}
		originalEdge=(Edge)originalEdgeMap.Get(inSegment); 
		if ((((System.Object)inSegment.Source == (System.Object)originalEdge.Source)?(System.Object)outSegment.Target == (System.Object)originalEdge.Target:false))
		{
			this.Reinsert(originalEdge); 
			mergedEdge=originalEdge; 
		}
		else
		{
			mergedEdge=this.InputGraph.CreateEdge(inSegment.Source, outSegment.Target); 
		}
		reverseEdge = this.CreateMirrorEdge(mergedEdge); 
		// The mirror must run from reverseInSegment's source to reverseOutSegment's target;
		// otherwise the two reverse segments did not form the matching path, and this throws.
		if ((!((System.Object)reverseInSegment.Source == (System.Object)reverseEdge.Source)||!((System.Object)reverseOutSegment.Target == (System.Object)reverseEdge.Target)))
		{
			throw new System.Exception("Reverse Edge Restauration failed!"); 
		}
		Face face = this.GetFace(inSegment); 
		// In each face, the two consecutive segments are replaced by the single joined edge.
		face.ReplaceFollowingEdge(inSegment, outSegment, mergedEdge); 
		this.GetEdgeInfo(mergedEdge).SetFace(face); 
		Face reverseFace = this.GetFace(reverseInSegment); 
		reverseFace.ReplaceFollowingEdge(reverseInSegment, reverseOutSegment, reverseEdge); 
		this.GetEdgeInfo(reverseEdge).SetFace(reverseFace); 
		this.RemoveNodeWithEdges(node); 
		segments.AddFirst(outSegment); 
		segments.AddFirst(inSegment); 
		this.RecoverEdge(mergedEdge, segments, ToggleSetting.Enabled); 
		this.NotifyEdgeMerge(segments.ToEdgeArray(), mergedEdge); 
		return mergedEdge; 
	}
	public virtual void AddListener(IEdgeRouter listener )
	{
		listeners.Add(listener); 
	}
	public virtual void RemoveListener(IEdgeRouter listener )
	{
		int index = this.listeners.IndexOf(listener); 
		if (index >= 0)
		{
			listeners.RemoveAt(index); 
		}
	}
	/// <summary>
	/// Each listener is called in registration order. The loop reads Count on every pass, so a
	/// listener added during the call is also reached.
	/// </summary>
	protected internal virtual void NotifyEdgeSplit(Edge edge, Edge [] segments )
	{
		for (int i = 0; i < listeners.Count; i++)
		{
			((IEdgeRouter)this.listeners[i]).RouteToEdges(edge, segments); 
		}
	}
	protected virtual void NotifyEdgeMerge(Edge [] segments, Edge edge )
	{
		for (int i = 0; i < listeners.Count; i++)
		{
			((IEdgeRouter)this.listeners[i]).RouteFromEdges(segments, edge); 
		}
	}
	protected virtual void NotifyFacesSplit(Edge edge, Face [] oldFaces, Face [] newFaces )
	{
		for (int i = 0; i < listeners.Count; i++)
		{
			((IEdgeRouter)this.listeners[i]).ApplyBends(edge, oldFaces, newFaces); 
		}
	}
	protected virtual void NotifyFacesMerge(Edge edge, Face [] oldFaces, Face [] newFaces )
	{
		for (int i = 0; i < listeners.Count; i++)
		{
			((IEdgeRouter)this.listeners[i]).ApplyPorts(edge, oldFaces, newFaces); 
		}
	}
	/// <summary>
	/// An edge with no split record yields a one-element cursor over itself. This covers segments
	/// too, since only originals have cells.
	/// </summary>
	public virtual IEdgeCursor GetSegments(Edge edge )
	{
		if ((ListCell)this.splitEdgeCells.Get(edge) == null)
		{
			EdgeList single = new EdgeList(); 
			single.Add(edge); 
			return single.Edges(); 
		}
		return ((EdgeList)this.segmentsMap.Get(edge)).Edges(); 
	}
	public virtual Edge GetOriginalEdge(Edge edge )
	{
		Edge original = (Edge)this.originalEdgeMap.Get(edge); 
		if (original == null)
		{
			return edge; 
		}
		return original; 
	}
	/// <summary>
	/// Disabled mode records a split. For an original edge, it is listed once in splitEdges, and
	/// the segment list is stored for the edge and each segment, each mapped back to it. For an
	/// edge that is already a segment, its cell in the path is replaced in place by the new
	/// segments: [s1,s2,s3] with s2 split into a,b becomes [s1,a,b,s3]. Enabled mode records a
	/// merge: consecutive segments starting at the first one are replaced by edge, so [s1,a,b,s3]
	/// with a,b merged into m becomes [s1,m,s3]. Any other mode throws.
	/// </summary>
	public virtual void RecoverEdge(Edge edge, EdgeList segments, ToggleSetting mode )
	{
		if (mode == ToggleSetting.Disabled)
		{
			if (((PlanarizedEdgeData)this.GetEdgeData(edge)).IsOriginal())
			{
				if (this.splitEdgeCells.Get(edge) == null)
				{
					this.splitEdgeCells.Set(edge, splitEdges.AddLast(edge)); 
				}
				this.segmentsMap.Set(edge, segments); 
				for (IEdgeCursor cursor=segments.Edges(); cursor.Ok; cursor.Next())
				{
					Edge segment = cursor.Edge; 
					this.originalEdgeMap.Set(segment, edge); 
					this.segmentsMap.Set(segment, segments); 
				}
				return ; 
			}
			EdgeList path = (EdgeList)this.segmentsMap.Get(edge); 
			ListCell cell = path.FindCell(edge); 
			Edge original = (Edge)this.originalEdgeMap.Get(cell.Info);
			ListCell insertCell = cell; 
			// insertCell advances after each insertion, so the new segments keep their order after
			// the cell they replace.
			for (IEdgeCursor segmentCursor=segments.Edges(); segmentCursor.Ok; segmentCursor.Next())
			{
				Edge segment = segmentCursor.Edge; 
				this.originalEdgeMap.Set(segment, original); 
				path.InsertAfter(segment, insertCell); 
				insertCell = path.SuccCell(insertCell); 
			}
			path.RemoveCell(cell); 
			// The path is stored again for every edge in it, so the new segments also map to this
			// shared list.
			for (IEdgeCursor pathCursor=path.Edges(); pathCursor.Ok; pathCursor.Next())
			{
				this.segmentsMap.Set(pathCursor.Edge, path); 
			}
		}
		else
		{
			if (mode == ToggleSetting.Enabled)
			{
				IEdgeCursor segmentCursor = segments.Edges(); 
				this.segmentsMap.Set(edge, this.segmentsMap.Get(segmentCursor.Edge)); 
				this.originalEdgeMap.Set(edge, this.originalEdgeMap.Get(segmentCursor.Edge)); 
				EdgeList path = (EdgeList)this.segmentsMap.Get(edge); 
				ListCell cell = path.FindCell(segmentCursor.Edge); 
				path.InsertBefore(edge, cell); 
				// Each given segment must be the next cell in the path. Any gap or wrong order
				// throws.
				while (segmentCursor.Ok)
				{
					if ((System.Object)segmentCursor.Edge != path.GetInfo(cell))
					{
						throw new System.Exception("WRONG SEGMENTS IN EDGE RECOVERY"); 
					}
					ListCell nextCell = path.SuccCell(cell); 
					path.RemoveCell(cell); 
					cell=nextCell; 
					segmentCursor.Next(); 
				}
				// A path left with only edge means edge spans the whole original, so the split
				// record is dropped and edge is flagged original.
				if (path.Count == 1)
				{
					splitEdges.RemoveCell((ListCell)this.splitEdgeCells.Get(edge)); 
					splitEdgeCells.Set(edge, null); 
					this.MarkAsOriginal(edge); 
				}
				return ; 
			}
			throw new System.Exception("UNSPECIFIED EDGE RECOVERY"); 
		}
	}
	/// <summary>
	/// Requires InputGraph to be a LayoutGraph. For each split edge, the original is unhidden and
	/// given the concatenated bend points of its segments, with the center of each crossing node
	/// between them: segments s1 with bends p1 and s2 with bends p2 through crossing c give p1,
	/// center of c, p2. The source port comes from the first segment and the target port from the
	/// last. Then all split records are cleared, and every marked or crossing node is removed with
	/// its edges.
	/// </summary>
	public virtual void RestoreLayout()
	{
		LayoutGraph layoutGraph = (LayoutGraph)this.InputGraph; 
		YList points = new YList(); 
		for (IEdgeCursor splitCursor=splitEdges.Edges(); splitCursor.Ok; splitCursor.Next())
		{
			points.Clear(); 
			Edge edge = splitCursor.Edge; 
			this.Reinsert(edge); 
			IEdgeCursor segmentCursor=((EdgeList)this.segmentsMap.Get(edge)).Edges(); 
			if (segmentCursor != null && segmentCursor.Ok)
			{
				for (; segmentCursor.Ok; segmentCursor.Next())
				{
					YList segmentPoints=layoutGraph.GetPointList(segmentCursor.Edge); 
					points.Splice(segmentPoints); 
					if (IsCrossing(segmentCursor.Edge.Target))
					{
						points.Add(layoutGraph.GetCenter(segmentCursor.Edge.Target)); 
					}
				}
				layoutGraph.SetPoints(edge, points); 
				segmentCursor.ToFirst(); 
				layoutGraph.SetSourcePointRel(edge, layoutGraph.GetSourcePointRel(segmentCursor.Edge)); 
				segmentCursor.ToLast(); 
				layoutGraph.SetTargetPointRel(edge, layoutGraph.GetTargetPointRel(segmentCursor.Edge)); 
			}
			this.segmentsMap.Set(splitCursor.Edge, null); 
		}
		splitEdges.Clear(); 
		this.splitEdgeCells=Maps.CreateHashedEdgeMap(); 
		for (INodeCursor nodeCursor=this.InputGraph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
		{
			if (this.IsMarked(nodeCursor.Node) || this.IsCrossing(nodeCursor.Node))
			{
				this.RemoveNodeWithEdges(nodeCursor.Node); 
			}
		}
	}
	/// <summary>
	/// Takes edges out of the embedding. An unsplit edge has its two faces merged across it. A
	/// split edge loses its split record first, then its faces are merged across each segment, and
	/// its inner nodes are collected.
	/// </summary>
	public virtual void RestoreEdges(EdgeList edges )
	{
		for (IEdgeCursor cursor=edges.Edges(); cursor.Ok; cursor.Next())
		{
			Edge edge = cursor.Edge; 
			ListCell cell = (ListCell)this.splitEdgeCells.Get(edge); 
			if (cell == null)
			{
				this.MergeFacesAcrossEdge(edge); 
			}
			else
			{
				NodeList crossings = new NodeList(); 
				EdgeList segments = (EdgeList)this.segmentsMap.Get(edge); 
				splitEdges.RemoveCell(cell); 
				splitEdgeCells.Set(edge, null); 
				for (IEdgeCursor segmentCursor=segments.Edges(); segmentCursor.Ok; segmentCursor.Next())
				{
					Edge segment = segmentCursor.Edge; 
					this.MergeFacesAcrossEdge(segment); 
					if ((System.Object)segment.Target != (System.Object)edge.Target)
					{
						crossings.Add(segmentCursor.Edge.Target); 
					}
				}
				// Each collected node still carries the two segment pairs of the other edge
				// crossing there, so RemoveCrossing finds in- and out-degree 2 and joins that edge
				// back together.
				for (INodeCursor nodeCursor=crossings.Nodes(); nodeCursor.Ok; nodeCursor.Next())
				{
					this.RemoveCrossing(nodeCursor.Node); 
				}
			}
		}
	}
	public virtual void MarkAsOriginal(Edge edge )
	{
		this.GetEdgeInfo(edge).SetOriginal(true); 
	}
	/// <summary>
	/// Creates the state record on first access, through the overridable NewNodeInfo.
	/// </summary>
	protected virtual NodeStateInfo GetNodeInfo(Node node )
	{
		NodeStateInfo info = (NodeStateInfo)this.nodeInfoMap.Get(node); 
		if (info == null)
		{
			info=this.NewNodeInfo(); 
			this.nodeInfoMap.Set(node, info); 
		}
		return info; 
	}
	protected virtual NodeStateInfo NewNodeInfo()
	{
		return new NodeStateInfo(); 
	}
	protected virtual PlanarizedEdgeData GetEdgeInfo(Edge edge )
	{
		return (PlanarizedEdgeData)this.GetEdgeData(edge); 
	}
	protected virtual PlanarizedEdgeData NewEdgeInfo()
	{
		return new PlanarizedEdgeData(); 
	}
	/// <summary>
	/// The base stores PlanarizedEdgeData for every edge, which makes the casts in GetEdgeInfo and
	/// RecoverEdge hold.
	/// </summary>
	protected override EdgeData CreateEdgeData()
	{
		return this.NewEdgeInfo(); 
	}
	/// <summary>
	/// Original edges are hidden, so Reinsert or RemoveCrossing can bring them back. All other
	/// edges are deleted from the graph.
	/// </summary>
	private void HideOrRemove(Edge edge )
	{
		if (this.GetEdgeInfo(edge).IsOriginal())
		{
			this.InputGraph.Hide(edge); 
		}
		else
		{
			this.InputGraph.RemoveEdge(edge); 
		}
	}
	/// <summary>
	/// Only original edges were hidden by HideOrRemove, so any other edge makes this throw.
	/// </summary>
	private void Reinsert(Edge edge )
	{
		if (!this.GetEdgeInfo(edge).IsOriginal())
		{
			throw new System.Exception("Tried to reinsert non-original edge !"); 
		}
		this.InputGraph.Unhide(edge); 
	}
	/// <summary>
	/// Clears every edge at node through HideOrRemove, then removes the node itself.
	/// </summary>
	private void RemoveNodeWithEdges(Node node )
	{
		for (IEdgeCursor cursor=node.GetEdgeCursor(); cursor.Ok; cursor.Next())
		{
			this.HideOrRemove(cursor.Edge); 
		}
		this.InputGraph.RemoveNode(node); 
	}
	/// <summary>
	/// Checks the split records and throws at the first fault. Each path must start at its
	/// original's source, end at its target, map every segment back to that original, and chain
	/// each segment's source to the previous target. Then every edge in the graph must be flagged,
	/// original, or part of some path.
	/// </summary>
	public virtual void VerifyPaths()
	{
		bool [] covered = new bool[this.InputGraph.EdgeCount]; 
		for (IEdgeCursor cursor=splitEdges.Edges(); cursor.Ok; cursor.Next())
		{
			Edge edge = cursor.Edge; 
			EdgeList segments = (EdgeList)this.segmentsMap.Get(edge); 
			if ((System.Object)segments.FirstEdge().Source != (System.Object)edge.Source)
			{
				throw new System.Exception("Path has wrong source !!"); 
			}
			if ((System.Object)segments.LastEdge().Target != (System.Object)edge.Target)
			{
				throw new System.Exception("Path has wrong target !!"); 
			}
			Edge previous = null; 
			for (IEdgeCursor segmentCursor=segments.Edges(); segmentCursor.Ok; segmentCursor.Next())
			{
				Edge segment = segmentCursor.Edge; 
				if (this.originalEdgeMap.Get(segment) != (System.Object)edge)
				{
					throw new System.Exception("Wrong backlink in segmentsToEdge : " + edge); 
				}
				if (((System.Object)previous != null)?(System.Object)previous.Target != (System.Object)segment.Source:false)
				{
					throw new System.Exception("Recovery info is no path :" + edge); 
				}
				previous=segment; 
				covered[segment.Index]=true; 
			}
		}
		for (IEdgeCursor edgeCursor=this.InputGraph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
		{
			Edge edge = edgeCursor.Edge; 
			if (!(this.IsEdgeFlagged(edge) || this.GetEdgeInfo(edge).IsOriginal() || covered[edge.Index]))
			{
				throw new System.Exception("Edge " + edge + " is contained in no path"); 
			}
		}
	}
	/// <summary>
	/// Writes at log level 0. Verbose prints each segment with its original edge; otherwise one
	/// line per split edge with its segment list.
	/// </summary>
	public virtual void DumpRecoveryInfo(bool verbose )
	{
		Logger.WriteLineAtLevel(0, "Edge recovery info:"); 
		if (verbose)
		{
			for (IEdgeCursor cursor=splitEdges.Edges(); cursor.Ok; cursor.Next())
			{
				Edge edge = cursor.Edge; 
				for (IEdgeCursor segmentCursor=((EdgeList)this.segmentsMap.Get(edge)).Edges(); segmentCursor.Ok; segmentCursor.Next())
				{
					Logger.WriteLineAtLevel(0, "    segment: " + segmentCursor.Edge + " org. Edge: " + (Edge)this.originalEdgeMap.Get(segmentCursor.Edge)); 
				}
			}
		}
		else
		{
			for (IEdgeCursor cursor=splitEdges.Edges(); cursor.Ok; cursor.Next())
			{
				Edge edge = cursor.Edge; 
				EdgeList segments = (EdgeList)this.segmentsMap.Get(edge); 
				Logger.WriteLineAtLevel(0, "edge: " + edge + " segments: " + segments); 
			}
		}
	}
	
	/// <summary>
	/// One int state per node, 0 (unmarked) until set.
	/// </summary>
	public class NodeStateInfo
	{
		private int state; 
		internal virtual int GetState()
		{
			return this.state; 
		}
		internal virtual void SetState(int value )
		{
			this.state=value; 
		}
	}
	
	/// <summary>
	/// Per-edge data adding the original flag, false until SetOriginal or MarkAsOriginal sets it.
	/// </summary>
	public class PlanarizedEdgeData:EdgeData
	{
		private bool original; 
		internal virtual bool IsOriginal()
		{
			return this.original; 
		}
		internal virtual void SetOriginal(bool value )
		{
			this.original=value; 
		}
	}
	 
}
