/*
 * Keeps the faces of an embedded graph as closed walks of directed edges, with a lazily made
 * per-edge record of twin, duplicate flag and face. S(WUS) rebuilds the faces by walking from each
 * unvisited edge along a successor rule until the start comes back. The default rule takes the
 * cyclic successor of an edge's twin, so twins must be linked through L or D first. U checks the
 * faces against these rules and Euler's formula, and LE deletes the duplicates from the graph.
 */
namespace A
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	
	internal class EYS
	{
		[System.Runtime.CompilerServices.SpecialName]
		virtual public Graph Q()
		{
			return azc;
		}

		protected Graph azc; // Underlying graph
		// The faces
		public MBE P;
		/// <summary>
		/// Outer face. S(WUS) sets it back to null, so it must be set again with T after every
		/// rebuild of the faces.
		/// </summary>
		protected ZSC azd;
		
		// Face pointers
		private XBE edgeInfoMap;
		
		/// <summary>
		/// The default successor rule O, wrapped once and reused by each H() call.
		/// </summary>
		private readonly WUS faceSuccessor;

		public EYS(Graph graph)
		{
			faceSuccessor = new EYS.FaceSuccessor(this);
			azc = graph;
			edgeInfoMap = graph.BC();
			P = new MBE();
		}
		
		/// <summary> Duplicates an edge and links the copy to it as its twin.
		/// </summary>
		virtual public ABE D(ABE edge)
		{
			// The copy is flagged as duplicate, so LE later deletes it from the graph and GUS
			// getters through it read the original edge instead.
			ABE copy = azc.ZE(edge.G, edge.O);
			L(edge, copy);
			J(copy).L(true);
			return copy;
		}
		virtual public void L(ABE edge, ABE twin)
		{
			// Linking both ways lets U return the partner from either edge.
			J(edge).S(twin);
			J(twin).S(edge);
		}
		
		virtual public ABE U(ABE edge)
		{
			return J(edge).F();
		}
		
		virtual public QSC J()
		{
			return new MSC(P);
		}
		[System.Runtime.CompilerServices.SpecialName]
		virtual public ZSC W()
		{
			return azd;
		}
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void T(ZSC face)
		{
			azd = face;
		}
		
		virtual public int I()
		{
			return P.Count;
		}
		
		virtual public ZSC G(ABE edge)
		{
			return J(edge).I();
		}
		virtual public void S(ABE edge, ZSC face)
		{
			J(edge).S(face);
		}
		
		// Static traversing methods.
		virtual public void O()
		{
			KSC builder = new KSC(this);
			builder.T();
			builder.LE();
		}
		
		virtual public void H()
		{
			S(faceSuccessor);
		}
		
		virtual public void S(WUS successor)
		{
			// Every rebuild starts with an empty face list; a graph without edges keeps it empty.
			P = new MBE();
			if (azc.SS == 0)
				return ;
			// visited is indexed by edge.U, so edge indices must lie in 0..SS-1; one array serves
			// all walks, so each edge ends up in one face.
			bool[] visited = new bool[azc.SS];
			for (YBE edges = azc.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE; if (visited[edge.U])
					continue;
				this.S(edge, successor, visited);
			}
			
			// The old outer face belonged to the discarded list, so it is cleared.
			T(null);
		}
		
		/// <summary> Walks along the face adjecence to edge belonging to the face defined by first.
		/// </summary>
		virtual public ZSC S(ABE first, WUS successor, bool[] visited)
		{
			ZSC face = new ZSC();
			ABE start = first;
			for (bool goOn = true; goOn; )
			{
				goOn = false;
				
				face.S(first);
				J(first).S(face);
				visited[first.U] = true;
				
				ABE next = successor.P(first);
				// Reaching the start again closes the face; reaching any other visited edge is
				// reported as a non-planar graph, and the partial face is not added to P although
				// its edges already point to it.
				if (visited[next.U])
					if (next == start)
						break;
					else
						throw new System.Exception("Graph is not Planar !");
				first = next;
				goOn = true;
			}
			this.P.M(face);
			return face;
		}
		
		virtual public YSC G()
		{
			return new OSC();
		}
		virtual public void S(YSC iterator)
		{
			((OSC) iterator).R();
		}
		
		/// <summary> Returns the successor edge, lying within the same face.
		/// </summary>
		virtual public ABE Q(ABE edge)
		{
			// The order is cyclic: SE when present, otherwise the first edge AE of node O.
			ABE next = edge.SE;
			if (next != null)
				return next;
			return edge.O.AE;
		}
		
		virtual public ABE M(ABE edge)
		{
			// Reverse of Q: NE when present, otherwise node O's ZE.
			ABE previous = edge.NE;
			if (previous != null)
				return previous;
			return edge.O.ZE;
		}

		protected virtual ABE O(ABE edge)
		{
			// The next edge of a face is the successor of its twin. An edge with no linked twin
			// passes null to Q, which then throws NullReferenceException.
			return Q(U(edge));
		}

		[System.Runtime.CompilerServices.SpecialName]
		virtual public bool U()
		{
			HDC.T(this, 0, "Planarity Check....");
			Graph graph = Q();
			bool[] visited = new bool[graph.SS];
			for (int i = 0; i < graph.SS; i++)
				visited[i] = false;
			
			// Every edge lies in exactly one face.
			for (QSC faces = J(); faces.O; faces.G())
			{
				ZSC face = faces.FE();
				for (YBE edges = face.S(); edges.O; edges.G())
				{
					ABE edge = edges.PE;
					if (visited[edge.U])
					{
						HDC.T("Edge " + edge + " is in two faces !");
						return false;
					}
					visited[edge.U] = true;
				}
			}
			for (YBE edges = azc.ZS(); edges.O; edges.G())
			{
				if (!visited[edges.PE.U])
				{
					HDC.T("Edge " + edges.PE + " is in no face !");
					return false;
				}
			}
			
			// Every face is a cycle.
			for (QSC faces = J(); faces.O; faces.G())
			{
				ABE[] pair = new ABE[2];
				for (VSC pairs = faces.FE().P(); pairs.O; pairs.G())
				{
					pairs.KE(pair);
					if (pair[0].G != pair[1].O)
					{
						HDC.T("Face is not a cycle: " + faces.FE());
						return false;
					}
				}
			}
			
			// Every edge points to its own face.
			for (QSC faces = J(); faces.O; faces.G())
			{
				ZSC face = faces.FE();
				for (YBE edges = face.S(); edges.O; edges.G())
				{
					if (G(edges.PE) != face)
					{
						HDC.T("Edge " + edges.PE + " belongs to wrong face!");
						return false;
					}
				}
			}
			
			// Every edge is followed by the right one.
			for (QSC faces = J(); faces.O; faces.G())
			{
				ZSC face = faces.FE();
				for (YBE edges = face.S(); edges.O; edges.G())
				{
					ABE edge = edges.PE;
					// TE and LE move the cursor to the following face edge and back, leaving the
					// loop's own G() to advance.
					edges.TE();
					ABE next = edges.PE;
					edges.LE();
					ABE twin = U(edge);
					// The stored order must match the rule O: the twin's successor has to be the
					// next face edge.
					if (Q(twin) != next)
					{
						HDC.T("Edge " + edge + " in wrong order !");
						return false;
					}
				}
			}
			
			int nodeCount = graph.BS;
			int edgeCount = graph.SS;
			int faceCount = J().CE;
			int componentCount = PEE.S(graph).Length;
			int isolatedCount = 0;
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				if (nodes.RE.KE == 0)
					isolatedCount++;
			}
			// Each undirected edge is stored as two directed ones, hence edgeCount / 2; isolated
			// nodes are components with no traced face, so they are subtracted. Example: a
			// triangle with 6 directed edges gives (3 + 2 - 3 - 0 - 2) / 2 = 0.
			int genus = (edgeCount / 2 + 2 * componentCount - nodeCount - isolatedCount - faceCount) / 2;
			if (genus != 0)
			{
				HDC.T("genus ==  " + genus);
				return false;
			}
			return true;
		}

		virtual public void  LE()
		{
			for (YBE edges = azc.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				// Every edge flagged as duplicate, by D or through S(ABE, bool), is deleted; then
				// the per-edge map is passed to the graph's SC.
				if (W(edge))
					azc.ME(edge);
			}
			azc.SC(edgeInfoMap);
			
		}

		[System.Runtime.CompilerServices.SpecialName]
		virtual public bool Z()
		{
			// True only when an outer face is set and is still in P, so it is false right after a
			// rebuild.
			if (this.W() == null)
				return false;
			ZSC outerFace = this.W();
			bool found = false;
			for (QSC faces = this.J(); faces.O; faces.G())
			{
				ZSC face = faces.FE();
				if (outerFace == face)
				{
					found = true;
				}
			}
			return found;
		}
		protected virtual XUS J(ABE edge)
		{
			// Records are made on first access, so an unknown edge reads as having no twin, no
			// face and no duplicate flag.
			XUS info = (XUS) (edgeInfoMap.Q(edge));
			if (info == null)
			{
				info = TE();
				edgeInfoMap.H(edge, info);
			}
			return info;
		}
		protected virtual XUS TE()
		{
			return new XUS();
		}
		public override System.String ToString()
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			text.Append("Facelist:\n");
			for (QSC faces = J(); faces.O; faces.G())
			{
				ZSC face = faces.FE();
				text.Append("Face :");
				if (face == azd)
					text.Append("  --> Outer-Face <---");
				text.Append("\n");
				text.Append(face);
				text.Append("\n");
			}
			return text.ToString();
		}
		
		
		virtual public void H(ABE edge)
		{
			this.S(edge, true);
		}
		virtual public void S(ABE edge, bool value)
		{
			J(edge).L(value);
		}
		virtual public bool W(ABE edge)
		{
			return J(edge).V();
		}
		virtual public void D()
		{
			HDC.T("CIRCULAR OUTEDGE ORDER");
			for (REE nodes = azc.IS(); nodes.O; nodes.G())
			{
				HDC.T("Node: " + nodes.RE);
				for (YBE edges = nodes.RE.JE(); edges.O; edges.G())
					HDC.T("  edge: " + edges.PE);
			}
		}
		virtual public void M()
		{
			HDC.T("SHOWING FACES");
			QSC faces = J();
			while (faces.O)
			{
				HDC.T("Face: " + faces.FE());
				faces.G();
			}
		}

		/// <summary>
		/// Per-edge record: the linked twin, the duplicate flag, and the face the latest trace put
		/// the edge in.
		/// </summary>
		public class XUS
		{
			private ABE twin;
			private bool duplicate = false;
			private ZSC face;
			internal virtual void  S(ABE value)
			{
				twin = value;
			}
			internal virtual ABE F()
			{
				return twin;
			}
			internal virtual bool V()
			{
				return duplicate;
			}
			internal virtual void  L(bool value)
			{
				duplicate = value;
			}
			internal virtual ZSC I()
			{
				return face;
			}
			internal virtual void  S(ZSC value)
			{
				face = value;
			}
		}

		/// <summary>
		/// Adapter that hands the default rule O to S(WUS).
		/// </summary>
		private sealed class FaceSuccessor : WUS
		{
			private readonly EYS owner;
			public FaceSuccessor(EYS owner)
			{
				this.owner = owner;
			}
			public ABE P(ABE edge)
			{
				return owner.O(edge);
			}
		}
	}
}
