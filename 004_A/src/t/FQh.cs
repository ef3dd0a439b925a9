/*
 * Stores a combinatorial embedding of a graph as an explicit list of faces, with per-edge data
 * (counterpart edge, a path-direction flag and owning face) kept in EdgeInfo objects attached
 * through the graph's info provider. invalidate and init(Fsw) rebuild the face list by starting a
 * walk at each edge not yet reached and stepping with getSourcePrev, which combines an edge's
 * counterpart with getTargetNext. Counterparts must therefore be linked with junction or dup
 * before faces are built. IsPlanar then checks that the faces partition the edges consistently and
 * that the genus is zero, while removeDuplicatedEdges deletes the edges that dup flagged.
 */
using System;
using System.Text;

namespace t
{
  
  /// <summary>
  /// Combinatorial embedding with explicit storage of the faces.
  /// </summary>
	internal partial class FQh
	{
		
		/// <summary>
		/// Constructs the embedding for <c>graph</c>
		/// </summary>
		public FQh(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			this.graph = graph;
			// Every EdgeInfo lives in this info provider; get_Info creates entries on demand.
			infoManager = graph.@as();
			S = new Fw();
      // The comparer is fixed here and reused by invalidate, so rebuilding follows getSourcePrev,
      // including any subclass override of it.
      FVertexFaceComparer = new SourcePrevOrder(this);
		}

		

		/// <summary>
		/// The underlying graph.
		/// </summary>
		public virtual zaldaNia.jalsaTro.Algorithms.Graph Graph 
		{
			get
			{
				return graph;
			}
			
		}
		public virtual FZ dup(FZ E)
		{
			// Passes E.X and E.o in the same order, links the new edge and E as mutual
			// counterparts, and flags the new edge so removeDuplicatedEdges deletes it later.
			FZ eNew = graph.Y(E.X, E.o);
			junction(E, eNew);
			get_Info(eNew).setDirOfPath(true);
			return eNew;
		}
		public virtual void junction(FZ E1, FZ E2)
		{
			// Both sides are set so getCounterPart works from either edge; an edge left without a
			// counterpart would make getSourcePrev fail on it.
			get_Info(E1).setCounterPart(E2);
			get_Info(E2).setCounterPart(E1);
		}
		public virtual FZ getCounterPart(FZ E)
		{
			return get_Info(E).getCounterPart();
		}
		
		/// <summary>
		/// Iterates over the faces.
		/// </summary>
		public virtual FYC faceIterator()
		{
			return new Fsu(S);
		}

		/// <summary>
		/// The outerface.
		/// </summary>
		public virtual FYi OuterFace 
		{
			get
			{
				return outerface;
			}
			
			set
			{
				outerface = value;
			}
			
		}
		public virtual int FaceCount()
		{
			return S.I;
		}
		public virtual FYi getFaceOfEdge(FZ E)
		{
			return get_Info(E).getFace();
		}
		public virtual void setFaceOfEdge(FZ E, FYi f)
		{
			get_Info(E).setFace(f);
		}

		public virtual void init()
		{
			Fsh newfaces = new Fsh(this);
			// Delegates face building to an Fsh bound to this embedding, calling rA before Ac.
			newfaces.rA();
			newfaces.Ac();
		}

		/// <summary>
		/// Rebuilds the faces from the current representation.
		/// </summary>
		public virtual void invalidate()
		{
			init(FVertexFaceComparer);
		}

		public virtual void init(Fsw FVertexFaceComparer)
		{
			// Faces are discarded first; with no edges the list stays empty and the method returns
			// before OuterFace is cleared.
			S = new Fw();
			if (graph.D == 0)
				return;
			// Indexed by E.i, so every edge index must lie below graph.D.
			bool[] Evisited = new bool[graph.D];
			rF Es = graph.aD();
			while (Es.V) 
			{
				FZ E = Es.J;
				// Each edge belongs to exactly one face, so an edge already reached by an earlier
				// walk starts no new one.
				if (!Evisited[E.i])
					initFace(E, FVertexFaceComparer, Evisited);
				Es.l();
			}
			// The previous outer face is not in the rebuilt list, so it is cleared and has to be
			// set again.
			OuterFace = null;
		}

		/// <summary>
		/// Walks one face from start, appending each edge, recording the face in its EdgeInfo and
		/// marking it visited, until the comparer leads to a visited edge. Example: if Ol maps a to
		/// b, b to c and c to a, the walk adds a, b, c and stops when next is a, the start.
		/// Reaching any other visited edge would put one edge in two faces, so it throws.
		/// </summary>
		public virtual FYi initFace(FZ start, Fsw FVertexFaceComparer, bool[] Evisited)
		{
          
			FYi newface = new FYi();
            
			FZ current = start;
			bool forward = true;
          
			while (forward)
			{ 
				newface.eO(current);
				get_Info(current).setFace(newface);
				Evisited[current.i] = true;
				// Ol must not return null, because next.i is read right away.
				FZ next = FVertexFaceComparer.Ol(current);
                
				if (Evisited[next.i]) 
				{
					if (next != start)
						throw new Exception("Graph is not Planar !");
					forward = false;
				}
				current = next;
			}
			S.Add(newface);
			return newface;
		}

		/// <summary>
		/// Whether the faces form a consistent planar embedding of the graph.
		/// </summary>
		public virtual bool IsPlanar
		{
			get
			{
				rw.b(this, 0, "Planarity Check....");
          
				zaldaNia.jalsaTro.Algorithms.Graph g = Graph;
				// Records which edges were seen in some face; the next pass uses it to find edges
				// in no face.
				bool[] Evisited = new bool[g.D];
				for (int i = 0; i < g.D; i++)
					Evisited[i] = false;

				FYC faceIter = faceIterator();
				while (faceIter.V) 
				{
					rF edgeIter = faceIter.hd().j();
					while (edgeIter.V) 
					{
						FZ E = edgeIter.J;
						if (Evisited[E.i])
						{
							rw.b("Edge " + E + " is in two faces !");
							return false;
						}
						Evisited[E.i] = true;
						edgeIter.l();
					}
					faceIter.l();
				}

				rF Es = graph.aD();
				while (Es.V) 
				{
					if (!Evisited[Es.J.i])
					{
						rw.b("Edge " + Es.J + " is in no face !");
						return false;
					}
					Es.l();
				}

				faceIter = faceIterator();
				while (faceIter.V) 
				{
					FZ[] z = new FZ[2];
					Fsd pairIter = faceIter.hd().q();
					while (pairIter.V) 
					{
						pairIter.Mf(z);
						// Consecutive edges of a face must meet: the X of one must equal the o of
						// the next.
						if (z[0].X != z[1].o) 
						{
							rw.b("Face is not a cycle: " + faceIter.hd());
							return false;
						} 
						pairIter.l();
					}
					faceIter.l();
				}

				faceIter = faceIterator();
				while (faceIter.V) 
				{
					FYi face = faceIter.hd();
					rF edgeIter = face.j();
					while (edgeIter.V) 
					{
						// The face stored in EdgeInfo must be the face whose list holds the edge,
						// or getFaceOfEdge would report a stale face.
						if (getFaceOfEdge(edgeIter.J) != face)
						{
							rw.b("Edge " + edgeIter.J + " belongs to wrong face!");
							return false;
						}
						edgeIter.l();
					}
					faceIter.l();
				}

				faceIter = faceIterator();
				while (faceIter.V) 
				{
					rF edgeIter = faceIter.hd().j();
					while (edgeIter.V) 
					{
						FZ E = edgeIter.J;
						edgeIter.tB();
						FZ next = edgeIter.J;
						edgeIter.tU();
						// The edge after E in its face must be the one reached from E through the
						// same rule that initFace used to build the face: getSourcePrev(E) ==
						// next.
						if (getTargetNext(getCounterPart(E)) != next)
						{
							rw.b("Edge " + E + " in wrong order !");
							return false;
						}
						edgeIter.l();
					}
					faceIter.l();
				}
          
				int n, m, c, f, isolated;
				n = g.y;
				m = g.D;
				f = faceIterator().i;
				c = aF.q(g).Length;
				isolated = 0;
				rl Ns = g.aL();
				while (Ns.V)
				{
					if (Ns.D.r == 0)
						isolated++;
					Ns.l();
				}
          
				// Euler's formula solved for the genus: m/2 counts each counterpart pair once, and
				// nodes counted as isolated are subtracted because no face walk starts at them.
				// Example: n=3, m=6, c=1, isolated=0, f=2 gives (3+2-3-0-2)/2 = 0.
				int genus = (m / 2 + 2 * c - n - isolated - f) / 2;
				if (genus != 0)
				{
					rw.b("genus ==  " + genus);
					return false;
				}
          
				return true;
			}
		}
       

		public virtual void removeDuplicatedEdges()
		{
			rF Es = graph.aD();
			while (Es.V) 
			{
				FZ E = Es.J;
				// Only edges flagged by dup or setDirOfPath are removed; other edges keep the
				// default false.
				if (getDirOfPath(E))
					graph.sD(E);
				Es.l();
			}
        
			graph.sp(infoManager);
		}

		public virtual FYM createFaceEdgeIterator()
		{
			return new Fsa();
		}
		/// <summary>
		/// The cast means only iterators from createFaceEdgeIterator may be passed; any other type
		/// throws InvalidCastException.
		/// </summary>
		public virtual void disposeFaceEdgeIterator(FYM eit)
		{
			((Fsa)eit).q();
		}
		/// <summary>
		/// Gets the successor of e, wrapping around to the first edge of its target.
		/// </summary>
		public virtual FZ getTargetNext(FZ e)
		{
			FZ xNew = e.F;
			if (xNew != null) 
				return xNew;
			
			return e.o.J;
		}
		/// <summary>
		/// Crossing to E's counterpart and taking the next edge in its cyclic order gives the edge
		/// after E in the same face; initFace builds faces with this step and IsPlanar checks them
		/// against it.
		/// </summary>
		protected virtual FZ getSourcePrev(FZ E)
		{
			return getTargetNext(getCounterPart(E));
		}

		/// <summary>
		/// Tells if the outerface is one of the faces
		/// </summary>
		public virtual bool IsOuterface
		{
			get
			{
				if (OuterFace == null) 
					return false;

				FYi outer = OuterFace;
				bool found = false;
				FYC faceIter = faceIterator();
				while (faceIter.V)
				{
					// Reference comparison; the loop does not stop at a match, so every face is
					// visited.
					if (outer == faceIter.hd())
						found = true;
					faceIter.l();
				}

				return found;
			}
			
		}
		public override string ToString()
		{
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			buffer.Append("Facelist:\n");
			FYC faceIter = faceIterator();
			while (faceIter.V) 
			{
				FYi face = faceIter.hd();
				buffer.Append("Face :");
				// Reads the field directly, so the marker tracks whatever OuterFace was last set
				// to.
				if (face == outerface)
				{
					buffer.Append("  --> Outer-Face <---");
				}
				buffer.Append("\n");
				buffer.Append(face);
				buffer.Append("\n");
				faceIter.l();
			}

			return buffer.ToString();
		}
		public virtual void setDirOfPath(FZ Edge)
		{
			setDirOfPath(Edge, true);
		}
		public virtual void setDirOfPath(FZ Edge, bool O)
		{
			get_Info(Edge).setDirOfPath(O);
		}

		public virtual bool getDirOfPath(FZ Edge)
		{
			return get_Info(Edge).getDirOfPath();
		}

		/// <summary>
		/// Logs the circular edge lists of the nodes
		/// </summary>
		public virtual void dumpCircularOutEdgeList() 
		{
			// Prints each node followed by the edges from its jC() in their stored order.
			rw.b("CIRCULAR OUTEDGE ORDER");
			rl knoten;
			rF kanten;

			knoten = graph.aL();
			while (knoten.V) 
			{
				rw.b("Node: " + knoten.D);
				kanten = knoten.D.jC();
				while (kanten.V) 
				{
					rw.b("  edge: " + kanten.J);
					kanten.l();
				}
				knoten.l();
			}
		}

		public virtual void dumpFaces()
		{
			rw.b("SHOWING FACES");
			FYC faceIter = faceIterator();
			
			while(faceIter.V)
			{
				rw.b("Face: " + faceIter.hd());
				faceIter.l();
			}
		}

		protected virtual EdgeInfo get_Info(FZ E)
		{
			// Created lazily, so an edge never set reads a null counterpart, a null face and a
			// false flag. The cast requires anything stored under an edge to be an EdgeInfo.
			EdgeInfo edgeInfo = (EdgeInfo) infoManager.t(E);
			if (edgeInfo == null) 
			{
				edgeInfo = createEdgeInfo();
				infoManager.t(E, edgeInfo);
			}
			return edgeInfo;
		}
		/// <summary>
		/// Subclasses can return a derived EdgeInfo to carry more per-edge data.
		/// </summary>
		protected virtual EdgeInfo createEdgeInfo()
		{
			return new EdgeInfo();
		}
		/// <summary>
		/// Per-edge record: the counterpart edge, the flag that marks edges for
		/// removeDuplicatedEdges, and the face containing the edge.
		/// </summary>
		public class EdgeInfo
		{
			internal virtual void setCounterPart(FZ Edge)
			{
				CP_ = Edge;
			}

			internal virtual FZ getCounterPart()
			{
				return CP_;
			}

			internal virtual bool getDirOfPath()
			{
				return DOP_;
			}

			internal virtual void setDirOfPath(bool dir)
			{
				DOP_ = dir;
			}

			internal virtual FYi getFace()
			{
				return IF_;
			}

			internal virtual void setFace(FYi f)
			{
				IF_ = f;
			}

			private FZ CP_;
			private bool DOP_;
			private FYi IF_;
		}
		
		/// <summary>
		/// The Graph which get represented by this class.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;

		
		/// <summary>
		/// The outerface of the graph.
		/// </summary>
		protected FYi outerface;

		
		/// <summary>
		/// The InfoProvider used to store the special information
		/// </summary>
		private rQ infoManager;

      private readonly Fsw FVertexFaceComparer;

      /// <summary>
      /// Adapts getSourcePrev to the Fsw interface so init can walk faces through Ol.
      /// </summary>
      private sealed class SourcePrevOrder : Fsw
      {
        private readonly FQh embedding;

        public SourcePrevOrder(FQh owner)
        {
          embedding = owner;
        }

        public FZ Ol(FZ edge)
        {
          return embedding.getSourcePrev(edge);
        }
      }
    }
  }
