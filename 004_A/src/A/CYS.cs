namespace A
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	/// <summary>
	/// Builds a graph with one node per face and one edge per face edge, joining it to the face
	/// across its twin, and keeps maps both ways.
	/// </summary>
	internal class CYS
	{
		protected GUS azh;
		// interpreted graph
		protected Graph azi;
		// directed drawn graph
		protected Graph azj;
		protected GYS azk;
		// from the directed drawn graph to the interpreted graph
		private XBE drawnToInterpreted;
		// from the interpreted graph to the directed drawn graph
		private XBE interpretedToDrawn;
		// from a face to its node on the directed drawn graph
		private IVC faceToNode;
		// from a node on the directed drawn graph to its face
		private IEE nodeToFace;

		public CYS(GUS data)
		{
			azh = data;
			azi = azh.T();
			azk = azh.R();
			azj = new Graph();
			drawnToInterpreted = azj.BC();
			interpretedToDrawn = TJC.R();
			faceToNode = new VAC();
			nodeToFace = azj.XS();
		}
		/// <summary>
		/// Releases maps and clears the built graph; the object cannot be used for lookups
		/// afterwards.
		/// </summary>
		virtual public void  Z()
		{
			azj.SC(drawnToInterpreted);
			azi.SC(interpretedToDrawn);
			faceToNode.U();
			azj.EC(nodeToFace);
			azj.NS();
		}
		// From directed drawn element to the interpreted one
		virtual public ABE K(ABE edge)
		{
			return (ABE) drawnToInterpreted.Q(edge);
		}
		// From interpreted element to the directed drawn one
		virtual public ABE F(ABE edge)
		{
			return (ABE) interpretedToDrawn.Q(edge);
		}
		// g2e
		virtual public KSE S(ZSC face)
		{
			return (KSE) faceToNode.M(face);
		}
		// e2g
		virtual public ZSC S(KSE node)
		{
			return (ZSC) nodeToFace.Q(node);
		}
		
		protected virtual void  S(ABE interpreted, ABE drawn)
		{
			drawnToInterpreted.H(drawn, interpreted);
			interpretedToDrawn.H(interpreted, drawn);
		}
		protected virtual void  S(ZSC face, KSE node)
		{
			faceToNode.D(face, node);
			nodeToFace.H(node, face);
		}
		
		public virtual void  L()
		{
			azj.NS();
			faceToNode.U();
			
			// Faces must be walked before they are listed, or K() would return stale or no faces.
			azh.M(); // Traverse the face of the given embedding
			
			// Create a node for every face.
			QSC faces = azh.K();
			while (faces.O)
			{
				ZSC face = faces.FE();
				
				KSE node = azj.IE();
				S(face, node);
				faces.G();
			}
			
			// Connect the nodes of adjacent faces.
			QSC adjacentFaces = azh.K();
			while (adjacentFaces.O)
			{
				ZSC face = adjacentFaces.FE();
				KSE faceNode = S(face);
				
				for (YBE edges = face.S(); edges.O; edges.G())
				{
					ABE edge = edges.PE; // Gets one of the edge of the given embedding
					ABE twin = azh.Q(edge); // Gets the opposite directed edge
					// Each edge needs a twin with a face, so each pair of adjacent faces gets two
					// opposite edges, one from each side.
					KSE otherNode = S(azh.Z(twin)); // Gets the node of the opposite face
					ABE drawnEdge = azj.ZE(faceNode, otherNode); // Connects the two nodes with an edge
					S(edge, drawnEdge);
				}
				adjacentFaces.G();
			}
		}
	}
}
