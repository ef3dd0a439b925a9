using System;
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
	/// <summary>
	/// This class maintains the different faces of a planar embedded graph.
	/// Each face is represented by the cyclic sequence of the edges on its border.
	/// Every edge has a mirrored edge that runs in the opposite direction.
	/// </summary>
	internal partial class LTZ
	{
		/// <summary>
		/// This embedding data structure corresponds to the embedding of the
		/// given graph.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;

		/// <summary>
		/// The outer face.
		/// </summary>
		protected LDi outerFace;

		/// <summary>
		/// Holds the data structure of each edge.
		/// </summary>
		private nT edgeMap;

		/// <summary>
		/// Walks the faces along the mirrored edges.
		/// </summary>
		private readonly Lkh standardSEL;

		/// <summary>
		/// A PlanarEmbeddingData structure.
		/// </summary>
		/// <param name="G">
		/// A graph.
		/// </param>
		public LTZ(zaldaNia.jalsaTro.Algorithms.Graph G) : base()
		{
			standardSEL = new FaceWalkProvider(this);
			graph = G;
			edgeMap = G.gx();
			m = new Lr();
		}

		/// <summary>
		/// </summary>
		/// <returns>returns the underlying Graph</returns>
		public virtual zaldaNia.jalsaTro.Algorithms.Graph Graph
		{
			get
			{
				return this.graph;
			}
		}


		/// <summary>
		/// </summary>
		/// <param name="edge">
		/// The mirrored edge is generated and embedded into the graph.
		/// </param>
		/// <returns> the mirrored edge of the given edge.</returns>
		public virtual LZ mirroredEdge(LZ edge)
		{
			// The new edge runs from the target back to the source. It is linked both ways and
			// marked border so that makeCompletelySubdivided hides it later.
			LZ mirroredEdge = graph.t(edge.w, edge.b);
			setMirroredEdge(edge, mirroredEdge);
			this.EdgeDataStructure(mirroredEdge).setBorder(true);
			return mirroredEdge;
		}

		/// <param name="a">
		/// </param>
		/// <param name="b">
		/// </param>
		public virtual void setMirroredEdge(LZ a, LZ b)
		{
			// The link is set on both sides, so getMirroredEdge(getMirroredEdge(e)) gives e again.
			EdgeDataStructure(a).setMirroredEdge(b);
			EdgeDataStructure(b).setMirroredEdge(a);
		}

		/// <summary>
		/// </summary>
		/// <param name="edge">
		/// </param>
		/// <returns> the mirrored edge of the given edge.</returns>
		public virtual LZ getMirroredEdge(LZ edge)
		{
			return EdgeDataStructure(edge).mirroredEdge();
		}

		/// <returns> a cursor over all faces.</returns>
		public virtual LDk faceCursor()
		{
			return new Lkc(m);
		}

		/// <returns> the Outerface.</returns>
		public virtual LDi OuterFace
		{
			get
			{
				return outerFace;
			}

			set
			{
				this.outerFace = value;
			}
		}


		/// <summary>
		/// </summary>
		/// <returns> the number of faces.</returns>
		public virtual int FaceCount
		{
			get
			{
				return m.A;
			}
		}


		/// <param name="edge">
		/// </param>
		/// <returns> the face the given edge belongs to.</returns>
		public virtual LDi getFace(LZ edge)
		{
			return EdgeDataStructure(edge).getFace();
		}

		/// <param name="edge">
		/// </param>
		/// <param name="face">
		/// </param>
		public virtual void setFace(LZ edge, LDi face)
		{
			EdgeDataStructure(edge).setFace(face);
		}


		/// <summary>
		/// </summary>
		public virtual void completelySubdivideOuterFace()
		{
			// The subdivider is built on this embedding, and its two steps run in this order.
			LkZ subdivider = new LkZ(this);
			subdivider.N();
			subdivider.Gq();
		}

		/// <summary>
		/// This method creates the faces of the graph.
		/// </summary>
		public virtual void createFacesCopy()
		{
			createFacesCopy(standardSEL);
		}

		/// <summary>
		/// </summary>
		/// <param name="cEPortCreator_Provider">
		/// </param>
		public virtual void createFacesCopy(Lkh cEPortCreator_Provider)
		{
			// Every call starts from a new, empty face list. With no edges the method returns
			// early and leaves zero faces.
			m = new Lr();
			if (graph.P == 0)
			{
				return;
			}
			// edge embedded flag
			bool[] edgeEmbedded = new bool[graph.P];

			LZ edge;
			nL edgeCursor = graph.gD();
			while (edgeCursor.u)
			{
				edge = edgeCursor.X;
				if (!edgeEmbedded[edge.R])
				{
					this.createFace(edge, cEPortCreator_Provider, edgeEmbedded);
				}
				edgeCursor.s();
			}
			// The old outer face is not in the rebuilt list, so it is cleared. Callers must pick
			// the outer face again, and Replanar reports false until they do.
			this.OuterFace = null;
		}

		/// <param name="input">
		/// </param>
		/// <param name="cEPortCreator_Provider">
		/// </param>
		/// <param name="edgeEmbedded">
		/// </param>
		/// <returns> a newly created face, defined by the given input edge, which
		/// belongs to the face.</returns>
		public virtual LDi createFace(LZ input, Lkh cEPortCreator_Provider, bool[] edgeEmbedded)
		{
			// Walks one face. Each edge is added, bound to the face and flagged before its
			// successor is looked up. The walk closes only when it comes back to the start edge.
			// Meeting any other flagged edge first means that edge would lie in two faces, so the
			// method throws instead of looping or sharing edges.
			LDi slice = new LDi();
			LZ startEdge = input;
			LZ edge = input;
			bool first = true;

			while (first)
			{
				slice.qm(edge);
				EdgeDataStructure(edge).setFace(slice);
				edgeEmbedded[edge.R] = true;
				// continue with the next edge of the face
				LZ nextEdge = cEPortCreator_Provider.fq(edge);
				// The start edge was flagged on the first pass, so a proper cycle always ends
				// here. A single edge whose successor is itself gives a face with one edge.
				if (edgeEmbedded[nextEdge.R])
				{
					if (nextEdge != startEdge)
					{
						throw new System.Exception("Graph is not Planar !");
					}
					first = false;
				}
				edge = nextEdge;
			}
			// add the face to the face list
			m.Add(slice);
			return slice;
		}

		/// <returns> a newly created planar face cursor.</returns>
		public virtual LDD newPlanarFaceCursor()
		{
			return new LiT();
		}

		/// <param name="planarfacecursor">
		/// </param>
		public virtual void disposePlanarFaceCursor(LDD planarfacecursor)
		{
			LiT face;
			face = (LiT)planarfacecursor;
			face.p();
		}

		/// <param name="edge">
		/// </param>
		/// <returns> the cyclic successor of the edge in the out edge order of its source.</returns>
		public virtual LZ successor(LZ edge)
		{
			// Out-edge order is cyclic. Past the last out edge of the source, this wraps to the
			// source's first out edge.
			LZ succ = edge.K;
			if (succ != null)
			{
				return succ;
			}
			return edge.b.v;
		}

		/// <param name="edge">
		/// </param>
		/// <returns> the cyclic predecessor of the edge in the out edge order of its source.</returns>
		public virtual LZ predecessor(LZ edge)
		{
			// Before the first out edge, this wraps to the source's last out edge.
			LZ pred = edge.r;
			if (pred != null)
			{
				return pred;
			}
			return edge.b.y;
		}

		/// <summary>
		/// Returns the edge that follows the given edge inside of its face.
		/// </summary>
		/// <param name="edge">
		/// </param>
		/// <returns> the next edge, inside of the face.</returns>
		protected virtual LZ nextEdgeInsideOfFace(LZ edge)
		{
			// Crosses to the reverse twin, which starts at this edge's target, and takes the next
			// edge around that node. Every edge therefore needs a mirrored edge set before faces
			// are built.
			return successor(getMirroredEdge(edge));
		}

		/// <returns> whether the embedding is planar or not</returns>
		public virtual bool Planar
		{
			get
			{
				nr.V(this, 0, "Planarity Check....");
				zaldaNia.jalsaTro.Algorithms.Graph graph = Graph;
				// Each check below returns false at the first violation and prints only that
				// message.
				bool[] edgeFlag = new bool[graph.P];
				int i;
				for (i = 0; i < graph.P; i++)
				{
					edgeFlag[i] = false;
				}
				// mark every edge in a face.
				LDk faceStepper = this.faceCursor();
				while (faceStepper.u)
				{
					LDi face = faceStepper.hd();
					nL walk = face.p();
					while (walk.u)
					{
						LZ edge = walk.X;
						if (edgeFlag[edge.R])
						{
							nr.nP(jQ.K<object, object, object>("Edge ", edge, " is in two faces !", 'ł', 'ă'));
							return false;
						}
						edgeFlag[edge.R] = true;
						walk.s();
					}
					faceStepper.s();
				}
				// every edge has to be in a face.
				nL edgeStepper = this.graph.gD();
				while (edgeStepper.u)
				{
					if (!edgeFlag[edgeStepper.X.R])
					{
						nr.nP(jQ.K<object, object, object>("Edge ", edgeStepper.X, " is in no face !", 'ɥ', 'Ȥ'));
						return false;
					}
					edgeStepper.s();
				}
				// every face has to be a cycle.
				faceStepper = this.faceCursor();
				while (faceStepper.u)
				{
					LZ[] pair = new LZ[2];
					LiL pairStepper = faceStepper.hd().o();
					while (pairStepper.u)
					{
						pairStepper.sL(pair);
						// In a face cycle each edge must end where the next one starts.
						if (pair[0].w != pair[1].b)
						{
							nr.nP(SW.P<object, object>("Face is not a cycle: ", faceStepper.hd(), 959, 972));
							return false;
						}
						pairStepper.s();
					}
					faceStepper.s();
				}
				// every edge has to know its face.
				faceStepper = this.faceCursor();
				while (faceStepper.u)
				{
					LDi face = faceStepper.hd();
					nL walk = face.p();
					while (walk.u)
					{
						if (getFace(walk.X) != face)
						{
							nr.nP(jQ.K<object, object, object>("Edge ", walk.X, " belongs to wrong face!", 'Ɋ', 'ȋ'));
							return false;
						}
						walk.s();
					}
					faceStepper.s();
				}
				// now check the order in which the edges belong to a face
				faceStepper = this.faceCursor();
				while (faceStepper.u)
				{
					LDi face = faceStepper.hd();
					nL walk = face.p();
					while (walk.u)
					{
						LZ edge = walk.X;
						walk.nO();
						LZ nextEdge = walk.X;
						walk.ny();
						LZ mirrored = getMirroredEdge(edge);
						if (successor(mirrored) != nextEdge)
						{
							nr.nP(jQ.K<object, object, object>("Edge ", edge, " in wrong order !", '˹', 'ʸ'));
							return false;
						}
						walk.s();
					}
					faceStepper.s();
				}
				// Euler's formula, with edges counted in both directions, so the number of
				// undirected edges is edgeCount / 2. For example, a triangle has 3 nodes, 6
				// directed edges, 1 component, no isolated nodes and 2 faces: (3 + 2 - 3 - 0 - 2)
				// / 2 = 0. Isolated nodes are subtracted because they own no face edge. Integer
				// division truncates an odd numerator toward zero.
				int nodeCount = graph.y;
				int edgeCount = graph.P;
				int faceCount = this.faceCursor().R;
				int componentCount = vk.V(graph).Length;
				int isolatedNodes = 0;
				ng nc = graph.gp();
				while (((LU)nc).u)
				{
					if (nc.u.u == 0)
					{
						isolatedNodes++;
					}
					nc.s();
				}
				// Euler polyhedral equation
				int g = (edgeCount / 2 + 2 * componentCount - nodeCount - isolatedNodes - faceCount) / 2;
				if (g != 0)
				{
					nr.nP(string.Concat("genus ==  ", g));
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Hides all edges that are marked as border.
		/// </summary>
		public virtual void makeCompletelySubdivided()
		{
			// Border edges are the helper twins added by mirroredEdge and the outer-face
			// subdivision. Hiding them leaves the edges that were there before.
			LZ edge;
			nL ec = graph.gD();
			while (ec.u)
			{
				edge = ec.X;
				if (isBorder(edge))
				{
					graph.e(edge);
				}
				ec.s();
			}
			graph.RY(edgeMap);
		}

		/// <summary>
		/// </summary>
		/// <returns> is true when the outer face is one of the faces.</returns>
		public virtual bool Replanar
		{
			get
			{
				// Also false when the outer face was set but belongs to an earlier face list.
				if (OuterFace == null)
				{
					return false;
				}
				LDi outer = OuterFace;
				bool e = false;
				LDk i = this.faceCursor();
				while (i.u)
				{
					LDi face = i.hd();
					if (outer == face)
					{
						e = true;
					}
					i.s();
				}
				return e;
			}
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			LDM.D<System.Text.StringBuilder, string>(sb, "Facelist:\n", '`', 120);
			LDk fc = faceCursor();
			while (fc.u)
			{
				LDi face = fc.hd();
				sb.Append("Face :");
				// Reference comparison: only the face object stored as outer face is tagged.
				if (face == outerFace)
				{
					LDM.D<System.Text.StringBuilder, string>(sb, "  --> Outer-Face <---", 'φ', 990);
				}
				LDM.D<System.Text.StringBuilder, string>(sb, "\n", 'ʆ', 670);
				rA.K<object, System.Text.StringBuilder>(sb, face, 277, 293);
				LDM.D<System.Text.StringBuilder, string>(sb, "\n", 'ŷ', 367);
				fc.s();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Sets the given edge to border.
		/// </summary>
		/// <param name="edge">
		/// </param>
		public virtual void setBorder(LZ edge)
		{
			setBorder(edge, true);
		}

		/// <param name="edge">
		/// </param>
		/// <param name="onOuterFace">
		/// </param>
		public virtual void setBorder(LZ edge, bool onOuterFace)
		{
			EdgeDataStructure(edge).setBorder(onOuterFace);
		}

		/// <param name="edge">
		/// </param>
		/// <returns> whether the given edge is marked as border or not.</returns>
		public virtual bool isBorder(LZ edge)
		{
			return EdgeDataStructure(edge).getBorder();
		}

		/// <summary>
		/// Debug output of the out edge order.
		/// </summary>
		public virtual void showEdgeOrder()
		{
			nr.nP("CIRCULAR OUTEDGE ORDER");
			ng nc = graph.gp();
			while (((LU)nc).u)
			{
				nr.nP(SW.P<object, object>("Node: ", nc.u, 812, 863));
				nL ec;
				for (ec = nc.u.ss(); ec.u; ec.s())
				{
					nr.nP(SW.P<object, object>("  edge: ", ec.X, 988, 943));
				}
				nc.s();
			}
		}

		/// <summary>
		/// Debug output of the faces.
		/// </summary>
		public virtual void showFaceList()
		{
			nr.nP("SHOWING FACES");
			LDk fc = faceCursor();
			while (fc.u)
			{
				nr.nP(SW.P<object, object>("Face: ", fc.hd(), 265, 378));
				fc.s();
			}
		}

		/// <summary>
		/// Returns the EdgeDataStructure of an edge.
		/// </summary>
		/// <param name="edge">
		/// </param>
		/// <returns> the edge data structure of the given edge.</returns>
		protected virtual EdgeData EdgeDataStructure(LZ edge)
		{
			// Edge data is made on first access. Asking about an edge never seen before gives no
			// face, no mirror and no border rather than failing.
			EdgeData current = (EdgeData)edgeMap.n(edge);
			if (current == null)
			{
				current = generateEdgeDataStructure();
				edgeMap.n(edge, current);
			}
			return current;
		}

		/// <returns> a newly created edge data structure.</returns>
		protected virtual EdgeData generateEdgeDataStructure()
		{
			return new EdgeData();
		}

		internal static bool Probe<T0>(T0 value, short key, char salt) where T0 : class
		{
			bool result = false;
			char[] charTable = LkT.Tce.OJ;
			byte[] table = EdgeData.ProbeTable;
			byte[] byteTable = Fi.UD.OY;
			int round = 0;
			int state = 2;
			while (true)
			{
				switch (state)
				{
					case 0:
						result = System.IO.File.Exists((string)(object)value);
						state = 6;
						break;
					case 1:
					case 11:
						round = 0;
						state = 2;
						break;
					case 2:
						switch (((key ^ salt) - 45) ^ round)
						{
							case 0:
								state = 9;
								break;
							case 1:
								state = 0;
								break;
							default:
								state = charTable[390] - 11438;
								break;
						}
						break;
					case 3:
						return result;
					case 4:
					case 5:
					case 7:
						state = 2;
						break;
					case 6:
						round++;
						state = (salt * salt + salt) % 2 == 0 ? 3 : byteTable[53] - 145;
						break;
					case 8:
					case 9:
						result = string.IsNullOrEmpty((string)(object)value);
						state = 6;
						break;
					case 12:
						result = true;
						state = table[148] - 245;
						break;
					default:
						state = 1;
						break;
				}
			}
		}

		public class EdgeData
		{
			/// <summary>
			/// The mirrored edge.
			/// </summary>
			private LZ mirrored;
			/// <summary>
			/// The border flag.
			/// </summary>
			private bool border;
			/// <summary>
			/// The face the edge belongs to.
			/// </summary>
			private LDi face;

			internal static byte[] ProbeTable;

			internal virtual void setMirroredEdge(LZ edge)
			{
				mirrored = edge;
			}
			internal virtual LZ mirroredEdge()
			{
				return mirrored;
			}
			internal virtual bool getBorder()
			{
				return border;
			}
			internal virtual void setBorder(bool onOuterFace)
			{
				border = onOuterFace;
			}
			internal virtual LDi getFace()
			{
				return face;
			}
			internal virtual void setFace(LDi face)
			{
				this.face = face;
			}

			public EdgeData()
			{
			}
		}

		private sealed class FaceWalkProvider : Lkh
		{
			private readonly LTZ embedding;

			public FaceWalkProvider(LTZ embedding)
			{
				this.embedding = embedding;
			}

			public LZ fq(LZ edge)
			{
				return embedding.nextEdgeInsideOfFace(edge);
			}
		}
	}
}
