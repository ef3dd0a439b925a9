/*
 * Builds and keeps two-way maps around the graph taken from oldGraph: dual node to node, node to
 * dual node, and face to edge copy with its inverse. The four lookups a and X throw until
 * dualGraphComputed is true. P gives each element a value from its position in its face and
 * reorders every node's neighbours by those values. Lg and LH add new nodes, remap them, then
 * clear the entries of the nodes they replace. Jm runs the base first and then hands the two
 * node-keyed maps back to k().
 */
using System;

namespace T
{
	using System.Collections;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal sealed partial class YNf : YYf, YGs
	{
		private Graph graph;
		/// <summary>
		/// Keyed by dual node with the node as value; MapNodes writes it, and a(YZ) and P read it.
		/// </summary>
		private fY dualGraphNodeMap;
		/// <summary>
		/// Maps node to dual node; X reads it, and Lg and LH set entries to null for nodes they
		/// drop.
		/// </summary>
		private fY graphNodeMap;
		/// <summary>
		/// Face to edge copy; MapDualEdge writes it together with dualNodeMap so the two stay
		/// inverse.
		/// </summary>
		private vA dualEdgeMap;
		private fA dualNodeMap;

		/// <summary>
		/// While false, every lookup below throws instead of reading a map.
		/// </summary>
		private bool dualGraphComputed;
		private YYf oldGraph;

		public YNf(YYf oldGraph) : this(oldGraph, null)
		{
		}

		/// <summary>
		/// The optional sequence is walked twice, with mp on each edge before the maps exist and Z
		/// after, and F() runs last, once the maps are in place.
		/// </summary>
		public YNf(YYf oldGraph, fB edgeSequenceHandler) : base(new Graph())
		{
			this.oldGraph = oldGraph;
			this.graph = this.oldGraph.k();
			if (edgeSequenceHandler != null)
			{
				fp cursor = edgeSequenceHandler.X();
				while (cursor.X)
				{
					graph.mp(cursor.k);
					cursor.v();
				}
			}
			this.dualEdgeMap = new vU();
			this.dualGraphNodeMap = k().xO();
			this.graphNodeMap = vJ.j();
			this.dualNodeMap = k().xV();
			if (edgeSequenceHandler != null)
			{
				fp cursor = edgeSequenceHandler.X();
				while (cursor.X)
				{
					graph.Z(cursor.k);
					cursor.v();
				}
			}
			F();
		}

		public void t()
		{
			if (oldGraph is YGi) 
			{
				((YGi) oldGraph).b(this);
			}
		}

		public void Y()
		{
			if (oldGraph is YGi) 
			{
				((YGi) oldGraph).a((YGs) this);
			}
		}

		public Yxt a(fU edge) 
		{
			if (!dualGraphComputed) 
			{
				throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (Yxt) dualNodeMap.S(edge);
		}

		public fU a(Yxt face) 
		{
			if (!dualGraphComputed) 
			{
				throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (fU) dualEdgeMap.mq(face);
		}

		public YZ a(YZ node) 
		{
			if (!dualGraphComputed) 
			{
				throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (YZ) dualGraphNodeMap.S(node);
		}

		public YZ X(YZ node) 
		{
			if (!dualGraphComputed) 
			{
				throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (YZ) graphNodeMap.S(node);
		}

		public void P() 
		{
			// Holds one int slot for each of graph.f elements, filled per face position in the
			// loop below.
			fY indegrees = vJ.E(new int[graph.f]);
			
			B();

			Yxc cursor = this.Q();
			while (cursor.X) 
			{
				Yxt face = cursor.hd();
				fU faceAsEdge = face.X();
				int idx = 0;

				while (faceAsEdge.X) 
				{
					YZ node = (YZ) dualGraphNodeMap.S(faceAsEdge.k);
					// idx restarts at 0 for each face, so the third edge of a face stores 2 at
					// oldGraph.F of its dual node.
					indegrees.I(oldGraph.F(node), idx++);
					faceAsEdge.v();
				}

				cursor.v();
			}

			fN nodes = graph.xG();
			while (nodes.X) 
			{
				// Reorders each node's neighbours with DegreeComparer, using the values set above:
				// each value is the position within its face, restarting at 0 for every face.
				nodes.T.j(new DegreeComparer(indegrees));
				nodes.v();
			}
		}
		
		public void Lg(YZ v, YZ[] nodes)
		{
			YZ u = X(v);
			// A node with no dual entry is left unchanged.
			if (u == null) return;

			YZ origV = oldGraph.F(v);
			Yxt fv = oldGraph.Q(v);
			fU fvAsEdge = a(fv);
			Yxt fOrigV = oldGraph.Q(origV);
			fU fOrigVAsEdge = a(fOrigV);
			YZ origU = X(origV);

			YZ current = u;
			YZ currentOrig = origU;
			// Each pass builds its node pair from the previous pair, so the new nodes form a chain
			// starting at u and origU; three entries in nodes give three pairs.
			for (int i = 0; i < nodes.Length;  i++) 
			{
				YZ next = nodes[i];
				YZ original = oldGraph.F(next);

				YZ node = bzf.X(fvAsEdge, current, fOrigVAsEdge, (YZ) null, fE.c, fE.c);
				YZ origNode = bzf.X(fOrigVAsEdge, currentOrig, fvAsEdge, (YZ) null, fE.t, fE.t);
				Q(node, origNode);
				MapNodes(next, node);
				MapNodes(original, origNode);
				current = node;
				currentOrig = origNode;
			}

			// Both entries are cleared before u and origU go to bzf.c, so X no longer returns
			// them.
			graphNodeMap.U(v, null);
			graphNodeMap.U(origV, null);
			bzf.c(u);
			bzf.c(origU);

			w();
		}
		
		public void LH(YZ[] nodes, YZ faceNode) 
		{
			YZ origFaceNode = oldGraph.F(faceNode);
			Yxt face = oldGraph.Q(faceNode);
			fU faceAsEdge = a(face);
			Yxt origFace = oldGraph.Q(origFaceNode);
			fU origFaceAsEdge = a(origFace);

			YZ paths = bzf.c(faceAsEdge, origFaceAsEdge);
			YZ backPaths = bzf.c(origFaceAsEdge, faceAsEdge);

			Q(paths, backPaths);
			MapNodes(faceNode, paths);
			MapNodes(origFaceNode, backPaths);

			for (int i = 0; i < nodes.Length; i++) 
			{
				YZ node = nodes[i];
				YZ origNode = oldGraph.F(node);
				// Dual nodes are read before their entries are set to null below, since X would
				// then return null.
				YZ dualNode = X(node);
				YZ dualOrigNode = X(origNode);
				graphNodeMap.U(node, null);
				graphNodeMap.U(origNode, null);
				bzf.c(dualNode);
				bzf.c(dualOrigNode);
			}

			w();	    
		}

		public override void Jm() 
		{
			base.Jm();

			Graph g = k();
			g.WK(this.dualGraphNodeMap);
			g.WX(this.dualNodeMap);

			// Clears the face map only after the base and both node maps are handled.
			this.dualEdgeMap.mC();
		}

		private void MapDualEdge(Yxt face, fU edgeCopy) 
		{
			dualEdgeMap.R(face, edgeCopy);
			dualNodeMap.U(edgeCopy, face);
		}

		private void MapNodes(YZ node, YZ dualNode) 
		{
			dualGraphNodeMap.U(dualNode, node);
			graphNodeMap.U(node, dualNode);
		}

		protected void w()
		{
		}

		private sealed class DegreeComparer : IComparer
		{
			private readonly fY degrees;

			public DegreeComparer(fY degrees)
			{
				this.degrees = degrees;
			}

			public int Compare(object x, object y)
			{
				// The larger value sorts first: values 2 and 0 give -1, so the node holding 2
				// comes before the node holding 0; equal values give 0 and keep no order.
				int degreeX = degrees.T((YZ) x);
				int degreeY = degrees.T((YZ) y);
				if (degreeX == degreeY)
				{
					return 0;
				}
				return degreeX < degreeY ? 1 : -1;
			}
		}
	}
}
