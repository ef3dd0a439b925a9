/*
 * Builds a hierarchy of nested layered subgraphs and orders the nodes of every layer together
 * across all levels of nesting. S(key, graph, …) copies each subgraph under its key and builds its
 * layering. S(key) then links a group node in a parent to the child subgraph stored under that
 * node's key, and records how the child's boundary nodes map to the parent's edges. S() runs
 * alternating downward and upward sweeps from the root and returns each node key's position in its
 * own layer. All subgraphs must be registered before S(key) is called, and S(key) must run before
 * S(), because the sweeps read Connections and Assignment.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using IComparer = System.Collections.IComparer;
using Tuple = zaldaNia.jalsaTro.Algorithms.Util.Tuple;

namespace zaldaNia.jalsaTro.Layout.Grouping
{
	internal class KLS 
	{
		/// <summary>
		/// Maps each subgraph key to its RLS. A node whose key is also stored here is treated as a
		/// group node that holds that nested subgraph.
		/// </summary>
		private IVC subgraphs;
		
		/// <summary>
		/// Set by the first S(key) call only. Every later connection pass and sweep starts from
		/// this subgraph.
		/// </summary>
		private RLS root;

		private readonly FNE settings;

		/// <summary>
		/// A single shared instance. SweepDown and L reset its three fields before each sort, and
		/// each sort finishes before the recursive calls reset them again.
		/// </summary>
		private TwinComparer comparer;

		public KLS(FNE settings)
		{
			subgraphs = new VAC();
			comparer = new TwinComparer();
			this.settings = settings;
		}
		
		/// <summary>
		/// Copies graph into a new graph and stores key and edge maps on the copy under ADE.S and
		/// ADE.P, so lookups by original key work later. The original node and edge keys are used
		/// as the join between the copy and the original. Node keys must be distinct, or nodeCopies
		/// cannot resolve every key to its own copy.
		/// </summary>
		public virtual void S(object key, FZE graph, IEE nodeValues, int levelCount, VSE levelAbove, VSE levelBelow, OBE nodeKeys, OBE edgeKeys, OBE edgeData, OBE edgeInfo, OBE additionalData1, OBE additionalData2)
		{
			VZE copy = new VZE();
			IEE nodeKeyMap = copy.XS();
			XBE edgeKeyMap = copy.BC();
			IVC nodeCopies = new VAC();
			IVC edgeCopies = new VAC();
			IEE edgeDataMap = null;
			if (edgeData != null)
			{
				edgeDataMap = copy.XS();
				// The optional edge maps are attached only when a source map is given, so later
				// readers of VHE.S or VHE.P may find nothing registered.
				copy.LC(VHE.S, edgeDataMap);
			}
			IEE edgeInfoMap = null;
			if (edgeInfo != null)
			{
				edgeInfoMap = copy.XS();
				copy.LC(VHE.P, edgeInfoMap);
			}
			copy.LC(ADE.S, nodeKeyMap);
			copy.LC(ADE.P, edgeKeyMap);
			
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE original = nodes.RE;
				KSE node = copy.IE();
				object nodeKey;
				// The original node key is stored on the copy and also indexes the copy in
				// nodeCopies. Edges and the boundary arrays are resolved through this index rather
				// than through the original nodes.
				nodeKeyMap.H(node, nodeKey = nodeKeys.Q(original));
				nodeCopies.D(nodeKey, node);
				copy.BP(node, graph.IC(original));
				nodes.G();
			}
			
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE original = edges.PE;
				// An edge is rebuilt between the copies found by its endpoints' keys. Its
				// orientation is kept: start comes from O and end from G.
				KSE start = (KSE) nodeCopies.M(nodeKeys.Q(original.O)); // start node copy
				KSE end = (KSE) nodeCopies.M(nodeKeys.Q(original.G)); // end node copy
				
				ABE newEdge = copy.ZE(start, end); // new edge
				copy.BP(newEdge, graph.ZC(original));
				
				object edgeKey;
				edgeKeyMap.H(newEdge, edgeKey = edgeKeys.Q(original));
				edgeCopies.D(edgeKey, newEdge); // map for packing
				
				if (edgeData != null)
				{
					object value = edgeData.Q(original);
					// Null values are skipped, so a missing entry in the copy means the original
					// edge had no value.
					if (value != null)
						edgeDataMap.H(newEdge, value);
				}
				if (edgeInfo != null)
				{
					object value = edgeInfo.Q(original);
					if (value != null)
						edgeInfoMap.H(newEdge, value);
				}
				edges.G();
			}
			
			// The boundary levels are turned into arrays of copies, keeping the list order of
			// levelAbove and levelBelow.
			KSE[] nodesAbove = new KSE[levelAbove.Count];
			int k = 0;
			for (QEE cell = levelAbove.LE; cell != null; cell = cell.T())
			{
				nodesAbove[k] = (KSE) nodeCopies.M(nodeKeys.Q(cell.K));
				k++;
			}
			
			KSE[] nodesBelow = new KSE[levelBelow.Count];
			k = 0;
			for (QEE cell = levelBelow.LE; cell != null; cell = cell.T())
			{
				nodesBelow[k] = (KSE) nodeCopies.M(nodeKeys.Q(cell.K));
				k++;
			}
			
			// The per-node values are re-keyed from the originals to their copies, because the
			// layering in RLS works on the copy.
			IEE values = copy.XS();
			REE allNodes = graph.IS();
			while (allNodes.O)
			{
				KSE original = allNodes.RE;
				object nodeKey = nodeKeys.Q(original);
				values.H(nodeCopies.M(nodeKey), nodeValues.Q(original));
				allNodes.G();
			}
			
			// RLS builds its layering in its constructor, so the copy and values must already be
			// complete at this point.
			RLS rls = new RLS(settings, key, copy, values, levelCount, nodesAbove, nodesBelow, nodeCopies, edgeCopies);
			subgraphs.D(key, rls);
		}
		
		/// <summary>
		/// For the subgraph under key, links every directly nested subgraph through
		/// AssignPackingEdges. That call recurses further down. Connections are then recomputed
		/// from root, not from the subgraph under key.
		/// </summary>
		public virtual void S(object key)
		{
			RLS rlsS = (RLS) subgraphs.M(key);
			if (root == null)
				root = rlsS;
			OBE nodeKeys = rlsS.Graph.RE(ADE.S);
			REE nodes = rlsS.Graph.IS();
			while (nodes.O)
			{
				KSE oldNode = nodes.RE;
				object node = nodeKeys.Q( oldNode );
				RLS rls = (RLS) subgraphs.M(node);
				if (rls != null)
					AssignPackingEdges(rlsS, rls);
				nodes.G();
			}
			
			CollectConnections(root);
		}
		
		/// <summary>
		/// For each boundary node of child, looks for one edge at parent's group node for child:
		/// incoming edges for nodes above, outgoing edges for nodes below. It records the pairing
		/// in child.Assignment. The match is made on the shape and tags of nested Tuple keys. Then
		/// it recurses into child's own nested subgraphs and fills child.Connections.
		/// </summary>
		private void AssignPackingEdges(RLS parent, RLS child)
		{
			OBE childNodeKeys = child.Graph.RE(ADE.S);
			// The group node is the parent's copy whose original key equals the child's key.
			KSE groupNode = (KSE) parent.NodeCopies.M(child.Key);
			OBE parentNodeKeys = parent.Graph.RE(ADE.S);
			OBE parentEdgeKeys = parent.Graph.RE(ADE.P);
			
			// nodes to be placed directly above: search the incoming edges of the group node
			for (int i = 0; i < child.NodesAbove.Length; i++)
			{
				KSE upper = child.NodesAbove[i];
				object upperKey = childNodeKeys.Q(upper);
				ABE toBePlaced = null;
				// This cast is outside the try block, so every boundary node key must be a Tuple.
				// Inside the loops, keys of other shapes are skipped by catching the cast and null
				// exceptions.
				Tuple tuple = (Tuple) upperKey;
				// The first element of the boundary node's key picks which edge-key shapes can
				// match. Keys with any other tag get no assignment.
				if (JPE.QE.Equals(tuple.o1))
				{
					object target = ((Tuple) tuple.o2).o1;
					// The loop walks the group node's incoming edge list through CE. The break
					// below keeps the first matching edge in list order.
					for (ABE edge = groupNode.IE; edge != null; edge = edge.CE)
					{
						object edgeKey = parentEdgeKeys.Q(edge);
						if (!(edgeKey is Tuple))
							continue;
						try
						{
							Tuple edgeTuple = (Tuple) edgeKey;
							if (BLS.FE.Equals(edgeTuple.o1))
							{
								object inner = ((Tuple) ((Tuple) edgeTuple.o2).o1).o2;
								if (inner is Tuple && ((Tuple) inner).o1 is Tuple)
								{
									Tuple pair = (Tuple) ((Tuple) inner).o1;
									if (pair.o1 is Tuple && JPE.IE.Equals(((Tuple) pair.o1).o1) && target.Equals(pair.o2))
									{
										toBePlaced = edge;
										break;
									}
								}
							}
						}
						catch (System.InvalidCastException) {}
						catch (System.NullReferenceException) {}
					}
				}
				else if (JPE.AS.Equals(tuple.o1))
				{
					// Under this tag, an edge can match in two ways. Either the node at the edge's
					// O end has a matching key, or the edge's own key carries the target directly
					// or inside a VE or AE tagged tuple.
					object target = ((Tuple) tuple.o2).o1;
					for (ABE edge = groupNode.IE; edge != null; edge = edge.CE)
					{
						object edgeKey = parentEdgeKeys.Q(edge);
						if (!(edgeKey is Tuple))
							continue;
						try
						{
							Tuple edgeTuple = (Tuple) edgeKey;
							if (VPE.PE.Equals(edgeTuple.o1))
							{
								Tuple opposite = (Tuple) parentNodeKeys.Q(edge.O);
								if (SVS.W.Equals(opposite.o1) && target.Equals(((Tuple) ((Tuple) opposite.o2).o2).o1))
								{
									toBePlaced = edge;
									break;
								}
								if (VPE.NE.Equals(opposite.o1))
								{
									object inner = ((Tuple) ((Tuple) ((Tuple) opposite.o2).o1).o2).o1;
									if (inner is Tuple && ((Tuple) inner).o2 is Tuple && target.Equals(((Tuple) ((Tuple) inner).o2).o1))
									{
										toBePlaced = edge;
										break;
									}
									if (target.Equals(inner))
									{
										toBePlaced = edge;
										break;
									}
								}
							}
							else
							{
								object inner = ((Tuple) edgeTuple.o2).o1;
								if (target.Equals(inner))
								{
									toBePlaced = edge;
									break;
								}
								if (inner is Tuple)
								{
									object kind = ((Tuple) inner).o1;
									if ((JPE.VE.Equals(kind) || JPE.AE.Equals(kind)) && target.Equals(((Tuple) ((Tuple) inner).o2).o1))
									{
										toBePlaced = edge;
										break;
									}
								}
							}
						}
						catch (System.InvalidCastException) {}
						catch (System.NullReferenceException) {}
					}
				}
				
				// Boundary nodes with no match stay unassigned. TwinComparer sorts them before
				// assigned ones.
				if (toBePlaced != null)
					child.Assignment.H(upper, toBePlaced);
			}
			
			// nodes to be placed directly below: search the outgoing edges of the group node
			for (int j = 0; j < child.NodesBelow.Length; j++)
			{
				KSE lower = child.NodesBelow[j];
				object lowerKey = childNodeKeys.Q(lower);
				ABE toBePlaced = null;
				Tuple tuple = (Tuple) lowerKey;
				if (JPE.ME.Equals(tuple.o1))
				{
					object target = ((Tuple) tuple.o2).o1;
					// Mirrors the search above but walks the outgoing list through SE and checks
					// the node at the edge's G end.
					for (ABE edge = groupNode.AE; edge != null; edge = edge.SE)
					{
						object edgeKey = parentEdgeKeys.Q(edge);
						if (!(edgeKey is Tuple))
							continue;
						try
						{
							Tuple edgeTuple = (Tuple) edgeKey;
							if (BLS.KE.Equals(edgeTuple.o1))
							{
								object inner = ((Tuple) ((Tuple) edgeTuple.o2).o2).o2;
								if (inner is Tuple && ((Tuple) inner).o1 is Tuple)
								{
									Tuple pair = (Tuple) ((Tuple) inner).o1;
									if (pair.o1 is Tuple && JPE.ZE.Equals(((Tuple) pair.o1).o1) && target.Equals(pair.o2))
									{
										toBePlaced = edge;
										break;
									}
								}
							}
						}
						catch (System.InvalidCastException) {}
						catch (System.NullReferenceException) {}
					}
				}
				else if (JPE.FS.Equals(tuple.o1))
				{
					object target = ((Tuple) tuple.o2).o1;
					for (ABE edge = groupNode.AE; edge != null; edge = edge.SE)
					{
						object edgeKey = parentEdgeKeys.Q(edge);
						if (!(edgeKey is Tuple))
							continue;
						try
						{
							Tuple edgeTuple = (Tuple) edgeKey;
							if (VPE.PE.Equals(edgeTuple.o1))
							{
								Tuple opposite = (Tuple) parentNodeKeys.Q(edge.G);
								if (SVS.G.Equals(opposite.o1) && target.Equals(((Tuple) ((Tuple) opposite.o2).o2).o1))
								{
									toBePlaced = edge;
									break;
								}
								if (VPE.NE.Equals(opposite.o1))
								{
									object inner = ((Tuple) ((Tuple) ((Tuple) opposite.o2).o1).o2).o1;
									if (inner is Tuple && ((Tuple) inner).o2 is Tuple && target.Equals(((Tuple) ((Tuple) inner).o2).o1))
									{
										toBePlaced = edge;
										break;
									}
									if (target.Equals(inner))
									{
										toBePlaced = edge;
										break;
									}
								}
							}
							else
							{
								object inner = ((Tuple) edgeTuple.o2).o1;
								if (target.Equals(inner))
								{
									toBePlaced = edge;
									break;
								}
								if (inner is Tuple)
								{
									object kind = ((Tuple) inner).o1;
									if ((JPE.VE.Equals(kind) || JPE.AE.Equals(kind)) && target.Equals(((Tuple) ((Tuple) inner).o2).o1))
									{
										toBePlaced = edge;
										break;
									}
								}
							}
						}
						catch (System.InvalidCastException) {}
						catch (System.NullReferenceException) {}
					}
				}
				
				if (toBePlaced != null)
					child.Assignment.H(lower, toBePlaced);
			}
			
			// Recursion goes depth-first, so nested subgraphs are linked before Connections is
			// filled for this child.
			REE nodes = child.Graph.IS();
			while (nodes.O)
			{
				KSE nestedNode = nodes.RE;
				object nestedKey = childNodeKeys.Q(nestedNode);
				RLS nested = (RLS) subgraphs.M(nestedKey);
				if (nested != null)
					AssignPackingEdges(child, nested);
				nodes.G();
			}
			
			CollectConnections(child);
		}
		
		/// <summary>
		/// Builds, for each layer of the subgraph, the list of nested subgraphs whose group nodes
		/// lie in that layer. Layers with none keep a null entry, and the sweeps test for that
		/// null.
		/// </summary>
		private void CollectConnections(RLS rls)
		{
			OBE nodeKeys = rls.Graph.RE(ADE.S);
			
			rls.Connections = new MBE[rls.Layering.BE.Length];
			
			for (int i = 0; i < rls.Layering.BE.Length; i++)
			{
				// search for all subgraphs connected to this level
				VSE level = rls.Layering.BE[i];
				for (QEE upper = level.LE; upper != null; upper = upper.T())
				{
					KSE node = (KSE) upper.K;
					object o = nodeKeys.Q( node);
					RLS nei = (RLS) subgraphs.M(o);
					if (nei == null)
						continue;
					
					// The list is created lazily on the first group node found in layer i.
					if (rls.Connections[i] == null)
						rls.Connections[i] = new MBE();
					rls.Connections[i].M(nei);
				}
			}
		}
		
		/// <summary>
		/// Alternates a downward and an upward sweep from root for at most 20 rounds. It stops
		/// early once a downward sweep returns 0, or once an upward sweep returns 0 or less.
		/// </summary>
		public virtual IVC S()
		{
			RLS times = root;
			int oldOne = System.Int32.MaxValue;
			int limit = 20;
			while (true)
			{
				// With limit starting at 20, the post-decrement lets exactly 20 rounds pass before
				// the check stops the loop.
				if (limit-- <= 0 || oldOne <= 0) break;
				oldOne = SweepDown(null, times);
				if (oldOne == 0)
					break;
				oldOne = L(null, times);
			}
			IVC coOrds = new VAC();
			CollectPositions(times, coOrds);
			return coOrds;
		}
		
		/// <summary>
		/// Writes each node key's index from its own subgraph's es array, then descends into nested
		/// subgraphs. Positions of nested nodes are relative to their own layering, not to the
		/// parent's.
		/// </summary>
		private void CollectPositions(RLS rls, IVC positions)
		{
			OBE mp = rls.Graph.RE(ADE.S);
			REE gg = rls.Graph.IS();
			while (gg.O)
			{
				object o2 = mp.Q( gg.RE);
				// U is used as the index of the node in the es position array.
				positions.D(o2, rls.Layering.es[gg.RE.U]);
				RLS rllOther = (RLS) subgraphs.M(o2);
				if (rllOther != null)
					CollectPositions(rllOther, positions);
				gg.G();
			}
		}
		
		/// <summary>
		/// Orders the layers of rls from top to bottom and sweeps each nested subgraph right after
		/// the layer holding its group node. It returns the sum of GZ over rls and every subgraph
		/// it reaches.
		/// </summary>
		private int SweepDown(RLS parent, RLS rls)
		{
			UNE graphLLS = parent != null?parent.Layering:null;
			UNE graphRLS = rls.Layering;
			rls.Graph.RE(ADE.S);
			
			int counter = 0;
			
			if (graphLLS != null) // is there an upper level ?
			{
				// Packing means the first layer must follow the order of the parent edges assigned
				// to the nodes above.
				bool packing = rls.NodesAbove != null && rls.NodesAbove.Length > 0;
				if (packing)
				{
					// sort the first layer by the assignment made in the level above
					comparer.Comparer = graphLLS.MS;
					comparer.Positions = graphRLS.es;
					comparer.Assignment = rls.Assignment;
					// The sort uses the parent layering's MS comparer on the assigned edges. Ties
					// among unassigned nodes fall back to their current es positions.
					graphRLS.BE[0].XE((IComparer) comparer);
					// assign the new positions to the nodes of the first layer
					int xposCounter = 0;
					
					// After sorting, es is rewritten with consecutive indices. For example, three
					// nodes get 0, 1 and 2 in their sorted order.
					for (QEE func = graphRLS.BE[0].LE; func != null; func = func.T())
					{
						graphRLS.es[((KSE) func.K).U] = xposCounter;
						xposCounter++;
					}
				}
				
				for (int lvlsd = 0; lvlsd < graphRLS.BE.Length; lvlsd++)
				{
					// Layer 0 is skipped, so it keeps the order set above or its existing order.
					if (lvlsd > 0)
						graphRLS.XZ(lvlsd);
					if (rls.Connections[lvlsd] != null)
					{
						QEE func2 = rls.Connections[lvlsd].LE;
						while (func2 != null)
						{
							counter += SweepDown(rls, (RLS) func2.K);
							func2 = func2.T();
						}
					}
				}
				
				if (graphRLS.ZZ)
				{
					// With packing and one layer, 1 - 1 = 0, so nothing runs, because layer 0 is
					// already fixed. With packing and four layers, EQ(1, 3) runs.
					if (graphRLS.BE.Length - (packing?1:0) > 0)
					{
						// start below the level in which the packed nodes were already placed
						graphRLS.EQ(packing?1:0, graphRLS.BE.Length - 1);
					}
				}
				
				if (rls.NodesBelow != null && rls.NodesBelow.Length > 0)
				{
					int cnt = 1;
					for (QEE e = graphRLS.BE[graphRLS.BE.Length - 1].LE; e != null; e = e.T()) // search on the lowest level
					{
						KSE kk = (KSE) e.K;
						
						ABE k = (ABE) rls.Assignment.Q( kk);
						if (k != null)
						{
							// The parent's ME gets ranks from 1 upward for the edges assigned to
							// this child's lowest layer, in that layer's current order.
							graphLLS.ME[k.U] = cnt++;
						}
					}
				}
				counter += graphRLS.GZ();
			}
			else
			{
				// The root has no parent, so there is no packing. The loop runs over LevelCount
				// rather than the layering's array length.
				for (int j = 0; j < rls.LevelCount; j++)
				{
					if (j > 0)
						graphRLS.XZ(j);
					if (rls.Connections[j] != null)
					{
						for (QEE func = rls.Connections[j].LE; func != null; func = func.T())
						{
							counter += SweepDown(rls, (RLS) func.K);
						}
					}
				}
				counter += graphRLS.GZ();
			}
			return counter;
		}
		
		/// <summary>
		/// The upward mirror of SweepDown. It runs from the last layer to the first, packs the last
		/// layer against the parent's QS comparer, and writes ranks into the parent's FS.
		/// </summary>
		public virtual int L(RLS parent, RLS rls)
		{
			UNE graphLLS = parent != null?parent.Layering:null;
			UNE graphRLS = rls.Layering;
			rls.Graph.RE(ADE.S);
			
			int counter = 0;
			
			if (graphLLS != null) // is there an upper level ?
			{
				bool packing = rls.NodesBelow != null && rls.NodesBelow.Length > 0;
				if (packing)
				{
					// sort the last layer by the assignment made in the level above
					comparer.Comparer = graphLLS.QS;
					comparer.Positions = graphRLS.es;
					comparer.Assignment = rls.Assignment;
					// Only the last layer is packed here, using the assignment of the nodes below.
					graphRLS.BE[graphRLS.BE.Length - 1].XE((IComparer) comparer);
					// assign the new positions to the nodes of the last layer
					int xposCounter = 0;
					
					for (QEE func = graphRLS.BE[graphRLS.BE.Length - 1].LE; func != null; func = func.T())
					{
						graphRLS.es[((KSE) func.K).U] = xposCounter;
						xposCounter++;
					}
				}
				
				for (int j = graphRLS.BE.Length - 1; j >= 0; j--)
				{
					if (j < graphRLS.BE.Length - 1)
						graphRLS.BQ(j);
					if (rls.Connections[j] != null)
					{
						for (QEE func = rls.Connections[j].LE; func != null; func = func.T())
						{
							counter += L(rls, (RLS) func.K);
						}
					}
				}
				
				if (graphRLS.ZZ)
				{
					if (graphRLS.BE.Length - (packing?1:0) > 0)
					{
						// With packing and four layers, EQ(2, 0) runs, which skips the already
						// placed last layer. Without packing, EQ(3, 0) runs.
						graphRLS.EQ(graphRLS.BE.Length - (packing?2:1), 0);
					}
				}
				
				if (rls.NodesAbove != null && rls.NodesAbove.Length > 0)
				{
					int cnt = 1;
					for (QEE e = graphRLS.BE[0].LE; e != null; e = e.T()) // search on the first level
					{
						KSE kk = (KSE) e.K;
						
						ABE k = (ABE) rls.Assignment.Q( kk);
						if (k != null)
						{
							// Ranks start at 1 and follow this child's first layer order. The
							// index is the assigned parent edge's U.
							graphLLS.FS[k.U] = cnt++;
						}
					}
				}
				
				counter += graphRLS.GZ();
			}
			else
			{
				for (int j = rls.LevelCount - 1; j >= 0; j--)
				{
					if (j < rls.LevelCount - 1)
						graphRLS.BQ(j);
					if (rls.Connections[j] != null)
					{
						for (QEE func = rls.Connections[j].LE; func != null; func = func.T())
						{
							counter += L(rls, (RLS) func.K);
						}
					}
				}
				counter += graphRLS.GZ();
			}
			return counter;
		}
		
		/// <summary>
		/// Orders layer nodes by their assigned parent edges. The Comparer, Assignment and
		/// Positions fields must be set before each sort.
		/// </summary>
		internal sealed class TwinComparer : IComparer, TLE.GPE
		{

            internal IComparer Comparer;
            internal OBE Assignment;
            internal int[] Positions;
            
			public int Compare(System.Object o1, System.Object o2)
			{
				KSE n1 = (KSE) o1;
				ABE cp1 = (ABE) Assignment.Q( n1);
				KSE n2 = (KSE) o2;
				ABE cp2 = (ABE) Assignment.Q( n2);
				// A node without an assigned edge sorts before one with an edge. When two nodes
				// both have edges, Comparer decides. When neither has one, their current Positions
				// decide.
				if (cp1 == null)
				{
					if (cp2 != null)
						return - 1;
				}
				else if (cp2 == null)
					return 1;
				else
				{
					// both nodes have an assigned edge
					return Comparer.Compare(cp1, cp2);
				}
				// neither node has an assigned edge: keep the current positions
				return TLE.I(Positions[n1.U], Positions[n2.U]);
			}
        }

        internal sealed class RLS
        {
            internal object Key;
            internal FZE Graph;
            internal UNE Layering;
            internal OBE NodeValues;
            internal IEE Assignment;
            internal int LevelCount;
            internal KSE[] NodesAbove;
            internal KSE[] NodesBelow;
            internal IVC NodeCopies;
            internal IVC EdgeCopies;
            internal MBE[] Connections;
            
			/// <summary>
			/// Builds the layering at once from graph, nodeValues and levelCount with the given
			/// settings. Connections stays null until CollectConnections runs, and the sweeps need
			/// it filled.
			/// </summary>
			public RLS(FNE settings, object key, FZE graph, IEE nodeValues, int levelCount, KSE[] nodesAbove, KSE[] nodesBelow, IVC nodeCopies, IVC edgeCopies)
			{
				Layering = new UNE();
				Layering.JZ(settings);
				Graph = graph;
				NodeValues = nodeValues;
				LevelCount = levelCount;
				Key = key;
				EdgeCopies = edgeCopies; // maps the original edge keys to the edges of the copy
				NodeCopies = nodeCopies; // maps the original node keys to the nodes of the copy
				NodesAbove = nodesAbove; // nodes to be placed directly above
				NodesBelow = nodesBelow; // nodes to be placed directly below
				// Assignment is an empty map created on this subgraph's own graph.
				// AssignPackingEdges fills it later with boundary node to parent edge pairs.
				Assignment = graph.XS();
				Layering.UZ(graph, nodeValues, levelCount);
				Layering.OZ(false);
				Layering.HZ();
			}
		}
	}
}
