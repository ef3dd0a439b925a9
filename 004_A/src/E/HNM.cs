/*
 * Builds per-node edge orders for graph K from a node list and two edge sets. Hb finds, for each
 * listed node, the edges leading to the nodes in its HS and HH neighbour cells. Iq groups edges by
 * endpoint, and k merges these results into a sequence for each node, which node.GG receives
 * through the V comparator. g, d3 and d4 return results only once B is true and throw otherwise.
 * The other Iq overload and A only log intermediate data, and the nested comparators carry a node,
 * an int array or an edge list into sorting.
 */
using System ;
using System.Collections ;
using Y.D ;
using Y.Q ;

namespace E {
	
	internal partial class HNM : HNe {
		
		protected pRe V ;
		
		protected pRc bxm ;
		
		protected pRI C ;
		
		protected HNu Y ;
		
		protected zaldaNia.jalsaTro.Algorithms.Graph K ;
		
		/// <summary>
		/// Starts false; g, d3 and d4 throw until it becomes true.
		/// </summary>
		protected bool B ;
		
		protected HNT r ;
		
		protected SB y ;
		
		/// <summary>
		/// Edge that k picks at node bxo; k assigns it only while it is null, so it keeps its first
		/// value until cleared.
		/// </summary>
		protected HZ bxn ;
		
		protected SN bxo ;
		
		protected SN bxp ;
		
		protected SN bxq ;
		
		private bool P ;
		
		private int X = 50 ;
		
		public 
		HNM ()
		{
			bxn = null ;
			bxo = null ;
			bxp = null ;
			bxq = null ;
			B = false ;
			bxm = new pRc () ;
			C = new pRI () ;
			V = new pRe () ;
			r = new HNT () ;
			// pRK's y returns 1 for any item.
			y = new pRK () ;
		}
		
		public 
		virtual bool
		c
		()
		{
			return P ;
		}
		
		public 
		virtual void
		c (bool value)
		{
			P = value ;
		}
		
		public 
		virtual int
		d
		()
		{
			return X ;
		}
		
		public 
		virtual void
		a (int value)
		{
			X = value ;
		}
		
		public 
		virtual SW
		g
		()
		{
			if (B) {
				return Q ;
			}
			throw new Exception ("Invalid Execution Order: call 'createPlanarization' first!") ;
		}
		
		public 
		virtual SN
		d3
		()
		{
			if (B) {
				return bxp ;
			}
			throw new Exception ("Invalid Execution Order: call 'assignUpward' first!") ;
		}
		
		public 
		virtual SN
		d4
		()
		{
			if (B) {
				return bxq ;
			}
			throw new Exception ("Invalid Execution Order: call 'assignUpward' first!") ;
		}
		
		protected 
		virtual void
		Hb (Sa incomingEdges, Sa outgoingEdges, SS nodes)
		{
			// The first pass gives every node a null entry in both maps, so nodes with no matching
			// edge still read back as null.
			So cursor ;
			cursor = nodes.D () ;
			while (cursor.m) {
				SN node ;
				node = (SN)cursor.w ;
				incomingEdges.q ((object)node, (object)null) ;
				outgoingEdges.q ((object)node, (object)null) ;
				cursor.J () ;
			}
			So nodeCursor ;
			nodeCursor = nodes.D () ;
			while (nodeCursor.m) {
				SN node ;
				node = (SN)nodeCursor.w ;
				Hu position ;
				position = nodes.Hu (node) ;
				SH edgeCursor ;
				edgeCursor = node.pe () ;
				while (edgeCursor.m) {
					HZ edge ;
					edge = (HZ)edgeCursor.s ;
					// An edge goes to incomingEdges when node is not nodes.P and the edge's other
					// end is the node in the HS cell next to node's position. It is tested against
					// the HH cell only otherwise, so one edge never lands in both maps for the
					// same node.
					if ((object)node != (object)nodes.P && (object)edge.G (node) == (object)nodes.HS (position).i) {
						incomingEdges.q ((object)node, (object)edge) ;
					} else if ((object)node != (object)nodes.R && (object)edge.G (node) == (object)nodes.HH (position).i) {
						outgoingEdges.q ((object)node, (object)edge) ;
					}
					edgeCursor.J () ;
				}
				nodeCursor.J () ;
			}
		}
		
		protected 
		virtual void
		Iq (SW edges, Sa nodeEdges)
		{
			SH cursor ;
			cursor = edges.u () ;
			while (cursor.m) {
				HZ edge ;
				edge = (HZ)cursor.s ;
				SN source ;
				source = edge.j ;
				SN target ;
				target = edge.L ;
				// Each edge is appended to the lists of both endpoints, and a list is created on
				// first use; an edge whose j equals L is appended to that one list twice.
				if (nodeEdges.q ((object)source) != null) {
					((SW)nodeEdges.q ((object)source)).Add (edge) ;
				} else {
					SW sourceList ;
					sourceList = new SW () ;
					sourceList.Add (edge) ;
					nodeEdges.q ((object)source, (object)sourceList) ;
				}
				if (nodeEdges.q ((object)target) != null) {
					((SW)nodeEdges.q ((object)target)).Add (edge) ;
				} else {
					SW targetList ;
					targetList = new SW () ;
					targetList.Add (edge) ;
					nodeEdges.q ((object)target, (object)targetList) ;
				}
				cursor.J () ;
			}
		}
		
		protected 
		virtual void
		k (SW setOne, SW setTwo, Sa incomingEdges, Sa outgoingEdges, int[] order)
		{
			Sa firstMap ;
			firstMap = K.RY () ;
			Sa secondMap ;
			secondMap = K.RY () ;
			// firstMap and secondMap hold per-node lists from setOne and setTwo, and they are
			// released with K.oc once every node is done.
			Iq (setOne, firstMap) ;
			Iq (setTwo, secondMap) ;
			IF () ;
			// Both comparators get the same order array; the node each one sorts around is set
			// inside the loop, just before its list is sorted.
			bxm.a (order) ;
			C.a (order) ;
			So nodeCursor ;
			nodeCursor = K.Rt () ;
			while (nodeCursor.m) {
				SN node ;
				node = (SN)nodeCursor.w ;
				SW sorted ;
				sorted = new SW () ;
				SW firstEdges ;
				firstEdges = (SW)firstMap.q ((object)node) ;
				if (firstEdges != null) {
					bxm.a (node) ;
					firstEdges.Hq (bxm) ;
				}
				SW secondEdges ;
				secondEdges = (SW)secondMap.q ((object)node) ;
				if (secondEdges != null) {
					C.a (node) ;
					secondEdges.Hq (C) ;
				}
				// The sequence per node is: incoming entry, sorted setOne edges, outgoing entry,
				// sorted setTwo edges. For example, incoming a, setOne [b, c], outgoing d and no
				// setTwo edges give a, b, c, d. An edge whose j is not node is added as Y.HC(edge)
				// instead.
				HZ edge ;
				edge = (HZ)incomingEdges.q ((object)node) ;
				if (edge != null) {
					if ((object)edge.j != (object)node) {
						sorted.Add (Y.HC (edge)) ;
					} else {
						sorted.Add (edge) ;
					}
				}
				if (firstEdges != null) {
					SH firstCursor ;
					firstCursor = firstEdges.u () ;
					while (firstCursor.m) {
						edge = (HZ)firstCursor.s ;
						if ((object)edge.j != (object)node) {
							sorted.Add (Y.HC (edge)) ;
						} else {
							sorted.Add (edge) ;
						}
						// bxn is read from sorted.R right after an Add at node bxo, and only for
						// setOne, outgoing or setTwo edges, never for the incoming entry.
						if ((object)node == (object)bxo && bxn == null) {
							bxn = (HZ)sorted.R ;
						}
						firstCursor.J () ;
					}
				}
				edge = (HZ)outgoingEdges.q ((object)node) ;
				if (edge != null) {
					if ((object)edge.j != (object)node) {
						sorted.Add (Y.HC (edge)) ;
					} else {
						sorted.Add (edge) ;
					}
					if ((object)node == (object)bxo && bxn == null) {
						bxn = (HZ)sorted.R ;
					}
				}
				if (secondEdges != null) {
					SH secondCursor ;
					secondCursor = secondEdges.u () ;
					while (secondCursor.m) {
						edge = (HZ)secondCursor.s ;
						if ((object)edge.j != (object)node) {
							sorted.Add (Y.HC (edge)) ;
						} else {
							sorted.Add (edge) ;
						}
						if ((object)node == (object)bxo && bxn == null) {
							bxn = (HZ)sorted.R ;
						}
						secondCursor.J () ;
					}
				}
				// V ranks each edge by its position in sorted, and node.GG receives that
				// comparator.
				V.a (sorted) ;
				node.GG (V) ;
				nodeCursor.J () ;
			}
			K.oc (firstMap) ;
			K.oc (secondMap) ;
		}
		
		protected 
		virtual void
		IF ()
		{
			SW edges ;
			// The loop runs over a copy, so it is unaffected if Y.K changes the graph's edge
			// collection.
			edges = new SW (K.RC ()) ;
			SH cursor ;
			cursor = edges.u () ;
			while (cursor.m) {
				((HBH)Y).K (cursor.s) ;
				cursor.J () ;
			}
		}
		
		public 
		virtual void
		II ()
		{
		}
		
		protected 
		virtual void
		Iq (Sr setOne, Sr setTwo)
		{
			// Writes setOne, setTwo and then Q's edges at level 0 through Sq.E, one line per edge.
			Sq.E (0, "EDGE PARTITION RESULT") ;
			Sq.E (0, "SET ONE") ;
			int index ;
			index = 0 ;
			while (index < setOne.i) {
				Sq.E (0, WZ.M<object, object> (" edge: ", setOne.J (index), 837, 877)) ;
				index ++;
			}
			Sq.E (0, "SET TWO") ;
			int position ;
			position = 0 ;
			while (position < setTwo.i) {
				Sq.E (0, WZ.M<object, object> (" edge: ", setTwo.J (position), 975, 999)) ;
				position ++;
			}
			Sq.E (0, "HIDDEN EDGES") ;
			SH cursor ;
			cursor = Q.u () ;
			while (cursor.m) {
				Sq.E (0, WZ.M<object, object> (" edge: ", cursor.s, 215, 255)) ;
				cursor.J () ;
			}
		}
		
		protected 
		virtual void
		A (Sa firstIncident, Sa secondIncident, SB incomingEdges, SB outgoingEdges)
		{
			// For each node of K, logs its outgoing and incoming entries, then its edges in
			// firstIncident and secondIncident, skipping a map that has no list for the node.
			Sq.E (0, "INCIDENT EDGES") ;
			So nodeCursor ;
			nodeCursor = K.Rt () ;
			while (nodeCursor.m) {
				SN node ;
				node = (SN)nodeCursor.w ;
				object[] outgoingLine ;
				outgoingLine = new object[4] ;
				outgoingLine [0] = " Node: " ;
				outgoingLine [1] = node ;
				outgoingLine [2] = " ->: " ;
				outgoingLine [3] = (HZ)outgoingEdges.q ((object)node) ;
				Sq.E (0, Iv.i (outgoingLine, 925, 945)) ;
				object[] incomingLine ;
				incomingLine = new object[4] ;
				incomingLine [0] = " Node: " ;
				incomingLine [1] = node ;
				incomingLine [2] = " <-: " ;
				incomingLine [3] = (HZ)incomingEdges.q ((object)node) ;
				Sq.E (0, Iv.i (incomingLine, 123, 87)) ;
				SW edges ;
				edges = (SW)firstIncident.q ((object)node) ;
				if (edges != null) {
					SH firstCursor ;
					firstCursor = edges.u () ;
					while (firstCursor.m) {
						object[] line ;
						line = new object[4] ;
						line [0] = "  MIS1: Node: " ;
						line [1] = node ;
						line [2] = " Edge: " ;
						line [3] = firstCursor.s ;
						Sq.E (0, Iv.i (line, 902, 938)) ;
						firstCursor.J () ;
					}
				}
				edges = (SW)secondIncident.q ((object)node) ;
				if (edges != null) {
					SH secondCursor ;
					secondCursor = edges.u () ;
					while (secondCursor.m) {
						object[] line ;
						line = new object[4] ;
						line [0] = "  MIS2: Node: " ;
						line [1] = node ;
						line [2] = " Edge: " ;
						line [3] = secondCursor.s ;
						Sq.E (0, Iv.i (line, 10, 38)) ;
						secondCursor.J () ;
					}
				}
				nodeCursor.J () ;
			}
		}
		
		private sealed class pRK : GM {
			
			public 
			pRK ()
			{
			}
			
			public override 
			int
			y (object item)
			{
				return 1 ;
			}
		}
		
		public sealed partial class pRc : IComparer {
			
			/// <summary>
			/// k sets G through a(SN) before each sort, and sets c through a(int[]) once per call.
			/// </summary>
			internal SN G ;
			
			internal int[] c ;
			
			public 
			void
			a (int[] values)
			{
				c = values ;
			}
			
			public 
			void
			a (SN node)
			{
				G = node ;
			}
			
			public 
			pRc ()
			{
			}
		}
		
		public sealed partial class pRI : IComparer {
			
			/// <summary>
			/// k sets P through a(SN) before each sort, and sets J through a(int[]) once per call.
			/// </summary>
			internal SN P ;
			
			internal int[] J ;
			
			public 
			void
			a (SN node)
			{
				P = node ;
			}
			
			public 
			void
			a (int[] values)
			{
				J = values ;
			}
			
			public 
			pRI ()
			{
			}
		}
		
		public sealed partial class pRe : IComparer {
			
			/// <summary>
			/// Holds the edge list whose order Compare follows.
			/// </summary>
			public 
			void
			a (SW edges)
			{
				O = edges ;
			}
			
			public 
			int
			Compare (object first, object second)
			{
				HZ firstEdge ;
				firstEdge = (HZ)first ;
				HZ secondEdge ;
				secondEdge = (HZ)second ;
				// With O = [e2, e5], Compare(e5, e2) passes indexes 1 and 0 to HM.E.
				return HM.E (O.IndexOf (firstEdge), O.IndexOf (secondEdge)) ;
			}
			
			public 
			pRe ()
			{
			}
		}
	}
}
