using System;
using System.Collections;

namespace A
{
	/// <summary> This class computes the dual graph for a given graph.
	/// 
	/// </summary>
	internal class KSC:EYS, EUS
	{
		private zaldaNia.jalsaTro.Algorithms.Graph primalGraph;
		private XBE dualToPrimalEdge;
		private XBE primalToDualEdge;
		private IVC faceToDualNode;
		private IEE dualNodeToFace;
		private bool dualGraphComputed = false;
		private EYS primal;

		/// <summary> Creates an instance of DualGraph.</summary>
		/// <param name="graph">the original graph
		/// </param>
		public KSC(EYS graph):this(graph, null)
		{
		}
		
		/// <summary> Creates an instance of DualGraph.</summary>
		/// <param name="graph">the original graph
		/// </param>
		/// <param name="edges">edges of the original graph, or null
		/// </param>
		public KSC(EYS graph, UBE edges):base(new zaldaNia.jalsaTro.Algorithms.Graph())
		{
			primal = graph;
			primalGraph = primal.Q();
			
			if (edges != null)
			{
				// The same edges go through OE before the mappers are created and through YE
				// after. Keep both loops around the mapper setup.
				for (YBE edgeCursor = edges.DS(); edgeCursor.O; edgeCursor.G())
				{
					primalGraph.OE(edgeCursor.PE);
				}
			}
			
			// Set up dual graph node mappers.
			faceToDualNode = new VAC();
			dualToPrimalEdge = base.Q().BC();
			dualNodeToFace = base.Q().XS();

			if (edges != null)
			{
				for (YBE edgeCursor = edges.DS(); edgeCursor.O; edgeCursor.G())
				{
					primalGraph.YE(edgeCursor.PE);
				}
			}
			// create dual graph
			this.P();
		}
		
		public virtual void  L()
		{
			// The call is passed on only when the primal is an AGS. Otherwise it does nothing.
			if (primal is AGS)
				((AGS) primal).P(this);
		}
		
		public virtual void  S()
		{
			if (primal is AGS)
				((AGS) primal).S(this);
		}

		/// <summary> Returns the face of the primal graph that corresponds
		/// to a node of the dual graph.
		/// </summary>
		/// <param name="dualNode">node of the dual graph
		/// </param>
		/// <returns> the corresponding face of the primal graph
		/// </returns>
		public virtual ZSC S(KSE dualNode)
		{
			if (!dualGraphComputed)
				throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
			
			return (ZSC) dualNodeToFace.Q(dualNode);
		}
		
		/// <summary> Returns the node of the dual graph that corresponds
		/// to a face of the primal graph.
		/// 
		/// </summary>
		/// <param name="face">face of the primal graph
		/// </param>
		/// <returns> the counterpart in the dual graph
		/// </returns>
		public virtual KSE S(ZSC face)
		{
			if (!dualGraphComputed)
				throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
			
			return (KSE) faceToDualNode.M(face);
		}
		
		/// <summary> Returns the edge of the primal graph that corresponds
		/// to an edge of the dual graph.
		/// 
		/// </summary>
		/// <param name="dualEdge">edge of the dual graph
		/// 
		/// </param>
		/// <returns> the corresponding edge of the primal graph
		/// </returns>
		public virtual ABE S(ABE dualEdge)
		{
			if (dualGraphComputed)
				return (ABE) dualToPrimalEdge.Q(dualEdge);
			else
				throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
		}
		
		/// <summary> Returns the edge of the dual graph that corresponds
		/// to an edge of the primal graph.
		/// 
		/// </summary>
		/// <param name="primalEdge">edge of the primal graph
		/// 
		/// </param>
		/// <returns> the corresponding edge of the dual graph
		/// </returns>
		public virtual ABE P(ABE primalEdge)
		{
			if (!dualGraphComputed)
				throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
			
			return (ABE) primalToDualEdge.Q(primalEdge);
		}

		/// <summary> dualize/calculate the dual graph
		/// 
		/// </summary>
		/// <throws>  some general Exception </throws>
		public virtual void  P()
		{
			zaldaNia.jalsaTro.Algorithms.Graph dualGraph = Q();
			dualGraph.NS();
			faceToDualNode.U();
			primalToDualEdge = TJC.R();

			for (QSC fitr = primal.J(); fitr.O; fitr.G())
			{
				ZSC face = fitr.FE();
				KSE newDualNode = dualGraph.IE();
				MapFace(face, newDualNode);
			}
			
			// This second pass needs every face mapped by the first pass, because the dual node of
			// the reverse edge's face is looked up here.
			for (QSC fitr = primal.J(); fitr.O; fitr.G())
			{
				ZSC dualNode = fitr.FE();
				KSE pf = (KSE) faceToDualNode.M(dualNode);
				
				YBE epi = dualNode.S();
				for (epi.EE(); epi.O; epi.W())
				{
					ABE pe = epi.PE;
					ABE rev_pe = primal.U(pe);
					ABE dualEdge = (ABE) primalToDualEdge.Q(rev_pe);
					KSE pf2 = (KSE) faceToDualNode.M(primal.G(rev_pe));
					ABE newEdge = dualGraph.ZE(pf, pf2);
					// The first edge of a reverse pair to be visited finds no dual edge for its
					// twin. Only the second visit links the two new dual edges.
					if (dualEdge != null)
					{
						L(dualEdge, newEdge);
						if (dualEdge.O != newEdge.G && dualEdge.G != newEdge.O)
							throw new System.Exception(" ***** Error setting reverse edge *****");
					}
					MapEdge(pe, newEdge);
				}
			}
			// The dual is accepted only if SS matches on both graphs and every primal face got a
			// dual node. Otherwise this throws, dualGraphComputed stays false, and all four
			// lookups keep throwing.
			if (dualGraph.SS == primalGraph.SS && primal.P.Count == faceToDualNode.V())
				dualGraphComputed = true;
			else
				throw new System.Exception("Error computing dual graph!");
		}

		/// <summary> Reorders the edges at each node of the primal graph according to
		/// the positions of their counterparts along the faces of the dual graph.
		/// 
		/// </summary>
		public virtual void  T()
		{
			// edge in primal graph-> orientation position
			XBE primalToOrientationMap = TJC.P(new int[primalGraph.ES]);
			
			H();
			
			for (QSC fitr = J(); fitr.O; fitr.G())
			{
				ZSC dualNode = fitr.FE();
				YBE epi = dualNode.S();
				// Positions restart at 0 on every dual node. A face with three dual edges gives 0,
				// 1 and 2 to the reverses of their primal edges.
				int aPos = 0;
				while (epi.O)
				{
					ABE cedge = (ABE) dualToPrimalEdge.Q(epi.PE);
					// The position is stored under the reverse of the primal edge, not under the
					// primal edge itself.
					primalToOrientationMap.G(primal.U(cedge), aPos ++);
					epi.G();
				}
			}
			
			for (REE nodeIter = primalGraph.IS(); nodeIter.O; nodeIter.G())
			{
				nodeIter.RE.BS(new OrientationComparer(primalToOrientationMap));
			}
		}

		/// <summary> Replaces the dual edges of an edge and its twin by new dual edges,
		/// one pair for each of the given edges. Note, that computeDualGraph has to be called.
		/// 
		/// </summary>
		/// <param name="edge">the primal edge whose dual edges are replaced
		/// </param>
		/// <param name="edges">the primal edges that receive new dual edges</param>
		public virtual void  BE(ABE edge, ABE[] edges)
		{
			ABE u = P(edge);

			// An edge without a dual edge leaves the dual untouched.
			if (u == null)
				return ;
			
			ABE pre = primal.U(edge);
			ZSC f1 = primal.G(edge);
			KSE df1 = S(f1);
			ZSC f2 = primal.G(pre);
			KSE df2 = S(f2);
			ABE pre_gl = P(pre);

			// prev_gl moves to each new dual edge in turn, and e_gl to each new twin.
			ABE prev_gl = u;
			ABE e_gl = pre_gl;
			for (int i = 0; i < edges.Length; i++)
			{
				ABE e = edges[i];
				ABE et = primal.U(e);
				ABE newGlEdge = azc.ZE(df1, prev_gl, df2, null, EEE.P, EEE.P);
				ABE newGlTwin = azc.ZE(df2, e_gl, df1, null, EEE.S, EEE.S);
				L(newGlEdge, newGlTwin);

				// assign edges to gl edges
				MapEdge(e, newGlEdge);
				MapEdge(et, newGlTwin);

				prev_gl = newGlEdge;
				e_gl = newGlTwin;
			}

			// The mappings are cleared before the old dual edges go to ME. A repeated call then
			// finds no dual edge and returns early.
			primalToDualEdge.H(edge, null);
			primalToDualEdge.H(pre, null);
			azc.ME(u);
			azc.ME(pre_gl);

			// R is a hook that is empty here. It runs after every update of the dual.
			R();
		}
		
		public virtual void  EE(ABE[] edges, ABE edge)
		{
			ABE prev = primal.U(edge);
			ZSC f = primal.G(edge);
			KSE df = S(f);
			ZSC f2 = primal.G(prev);
			KSE df2 = S(f2);
			ABE newGlEdge = azc.ZE(df, df2);
			ABE newGlTwin = azc.ZE(df2, df);
			L(newGlEdge, newGlTwin);

			// assign edges to gl edges
			MapEdge(edge, newGlEdge);
			MapEdge(prev, newGlTwin);

			for (int i = 0; i < edges.Length; i++)
			{
				ABE e = edges[i];
				ABE et = primal.U(e);
				ABE curr_gl = P(e);
				ABE pcurr_gl = P(et);

				// The dual edges were read above before their mappings were cleared.
				primalToDualEdge.H(e, null);
				primalToDualEdge.H(et, null);

				azc.ME(curr_gl);
				azc.ME(pcurr_gl);
			}
			R();
		}

		/// <summary> Replaces the dual nodes of the old faces by new dual nodes for the
		/// new faces and creates the dual edges of the given edge and its twin.
		/// Note, that computeDualGraph has to be called.
		/// 
		/// </summary>
		/// <param name="edge">the primal edge that separates the new faces
		/// </param>
		/// <param name="oldFaces">the faces whose dual nodes are removed</param>
		/// <param name="newFaces">the faces that receive new dual nodes</param>
		public virtual void  SE(ABE edge, ZSC[] oldFaces, ZSC[] newFaces)
		{
			ABE pre = primal.U(edge);
			
			// Collect the old dual nodes before any new face is mapped. They go to QE only after
			// their edges have been moved.
			KSE[] dualnodes = new KSE[oldFaces.Length];
			for (int i2 = 0; i2 < oldFaces.Length; i2++)
			{
				dualnodes[i2] = (KSE) (faceToDualNode.M(oldFaces[i2]));
			}

			// create a dual node for each new face
			KSE[] centernodes = new KSE[newFaces.Length];
			
			for (int bi = 0; bi < centernodes.Length; bi++)
			{
				centernodes[bi] = azc.IE();
				MapFace(newFaces[bi], centernodes[bi]);
			}

			ABE uPrime = null;
			ABE uPrimeTwin = null;
			for (int i = 0; i < newFaces.Length; i++)
			{
				KSE currCenter = centernodes[i];
				YBE epi = newFaces[i].S();
			
				while (epi.O)
				{
					ABE e = epi.PE;
				
					// Both edge and its reverse must lie on the boundaries of the new faces.
					// Otherwise uPrime or uPrimeTwin stays null when the two are linked below.
					if (e == edge)
					{
						uPrime = azc.ZE(currCenter, S(primal.G(pre)));
					}
					else if (e == pre)
					{
						uPrimeTwin = azc.ZE(currCenter, S(primal.G(edge)));
					}
					else
					{
						ABE et = primal.U(epi.PE);

						// Every other boundary edge and its reverse must already have dual edges.
						ABE de = P(e);
						ABE det = P(et);

						// The dual edge takes the new center as source and its twin takes it as
						// target, so the pair keeps opposite directions.
						azc.HE(de, currCenter, de.G);
						azc.HE(det, det.O, currCenter);
					}
				
					epi.G();
				}
			}
			
			this.L(uPrime, uPrimeTwin);
			MapEdge(edge, uPrime);
			MapEdge(pre, uPrimeTwin);

			for (int i = 0; i < dualnodes.Length; i++)
			{
				azc.QE(dualnodes[i]);
			}
			R();
		}

		/// <summary> Replaces the dual nodes of the old faces by new dual nodes for the
		/// new faces. Note, that computeDualGraph has to be called.
		/// 
		/// </summary>
		/// <param name="edge">an edge of the primal graph</param>
		/// <param name="oldFaces">the faces whose dual nodes are removed</param>
		/// <param name="newFaces">the faces that receive new dual nodes</param>
		public virtual void  CE(ABE edge, ZSC[] oldFaces, ZSC[] newFaces)
		{
			
			KSE[] dualnodes = new KSE[oldFaces.Length];

			for (int i2 = 0; i2 < oldFaces.Length; i2++)
			{
				dualnodes[i2] = (KSE) (faceToDualNode.M(oldFaces[i2]));
			}
			
			// create a dual node for each new face
			KSE[] centernodes = new KSE[newFaces.Length];

			for (int bi = 0; bi < centernodes.Length; bi++)
			{
				centernodes[bi] = azc.IE();
				MapFace(newFaces[bi], centernodes[bi]);
			}
			
			// move the dual edges of each new face to its dual node
			for (int i = 0; i < centernodes.Length; i++)
			{
				KSE currCenter = centernodes[i];
				YBE epi2 = newFaces[i].S();

				while (epi2.O)
				{
					ABE e = epi2.PE;
					ABE et = primal.U(epi2.PE);

					ABE de = P(e);
					ABE det = P(et);

					azc.HE(de, currCenter, de.G);
					azc.HE(det, det.O, currCenter);

					epi2.G();
				}
			}

			for (int ii = 0; ii < dualnodes.Length; ii++)
			{
				azc.QE(dualnodes[ii]);
			}
			
			this.R();
		}
		
		public override void  LE()
		{
			base.LE();
			zaldaNia.jalsaTro.Algorithms.Graph g = Q();
			// These two mappers came from the dual graph and are handed back to it. faceToDualNode
			// was created separately and is only cleared.
			g.SC(dualToPrimalEdge);
			g.EC(dualNodeToFace);
			faceToDualNode.U();
		}
		
		private  void  MapFace(ZSC face, KSE dualNode)
		{
			// Keep both directions in step by always setting them together.
			faceToDualNode.D(face, dualNode);
			dualNodeToFace.H(dualNode, face);
		}
		
		private  void  MapEdge(ABE primalEdge, ABE dualEdge)
		{
			dualToPrimalEdge.H(dualEdge, primalEdge);
			primalToDualEdge.H(primalEdge, dualEdge);
		}
		
		protected virtual void  R()
		{
		}
		
		private sealed class OrientationComparer:System.Collections.IComparer
		{
			private readonly XBE positions;
			
			public OrientationComparer(XBE positions)
			{
				this.positions = positions;
			}
			
			public int Compare(System.Object e1, System.Object e2)
			{
				ABE e = (ABE) e1;
				ABE e2l = (ABE) e2;
				
				int p1 = positions.J(e);
				int p2 = positions.J(e2l);
				
				// Larger positions sort first. Positions 0, 1 and 2 order the edges as 2, 1, 0.
				if (p1 == p2)
					return 0;
				if (p1 < p2)
					return 1;
				return - 1;
			}
		}
	}
}
