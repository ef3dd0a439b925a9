/*
 * Wraps a per-node edge-ordering step, left to subclasses, with temporary helper nodes.
 * OptimizeAfterSequencing first adds one helper node for each route edge whose O is a layered node
 * with a long-edge path. It then builds two comparers and visits every layered node whose path SE
 * is zero. Finally it hands each recorded edge back to the graph and deletes the helpers.
 * HelperNodes is the only state carried between these steps, so InsertHelperNodes must run before
 * CreateComparers and RemoveHelperNodes. Where ZTS yields comparers of the expected kinds, they
 * are wrapped in EdgeComparer, which settles ties using the AdditionalDirections and
 * LayerAssignment settings.
 */
namespace A
{
	public abstract class PortConstraintOptimizerBase : ATE
	{
		/// <summary>
		/// Stored as an int and defaulting to 4. The value is copied into each EdgeComparer when
		/// comparers are built, so a change takes effect from the next OptimizeAfterSequencing
		/// call.
		/// </summary>
		public virtual QME LayerAssignment
		{
			get
			{
				return (QME) layerAssignment;
			}
			
			set
			{
				this.layerAssignment = (int) value;
			}
			
		}
		/// <summary>
		/// Stored as an sbyte and defaulting to 0. Like LayerAssignment, it is read only when
		/// CreateComparers builds the EdgeComparer instances.
		/// </summary>
		public virtual VME AdditionalDirections
		{
			get
			{
				return (VME) additionalDirections;
			}
			
			set
			{
				this.additionalDirections = (sbyte) value;
			}
			
		}
		private sbyte additionalDirections;
		private int layerAssignment = 4;
		protected PortConstraintOptimizerBase()
		{
			this.additionalDirections = 0;
			this.layerAssignment = 4;
		}
		
		public virtual void  OptimizeAfterSequencing(FZE graph, WVE layers, GVE layoutData, YVE itemFactory)
		{
			// Helpers must exist before the comparers are built, because CreateComparers marks
			// each helper's entry in the array it passes to ZTS.
			HelperNodes desc = InsertHelperNodes(graph, layers, layoutData, itemFactory);
			
			System.Collections.IComparer[] comparers = this.CreateComparers(desc, graph, layers, layoutData);
			
			OptimizeAfterSequencing(comparers[0], comparers[1], graph, layers, layoutData, itemFactory);
			// Runs only after every node has been handled. There is no finally block, so if a
			// per-node step throws, the helpers are not removed.
			RemoveHelperNodes(desc, graph, layoutData, itemFactory);
		}
		
		protected virtual void  OptimizeAfterSequencing(System.Collections.IComparer comparer1, System.Collections.IComparer comparer2, FZE graph, WVE layers, GVE layoutData, YVE itemFactory)
		{
			for (int i = 0; i < layers.V(); ++i)
			{
				XVE nodeSublist = layers.R(i);
				for (QEE node = nodeSublist.Q.LE; node != null; node = node.T())
				{
					KSE currentNode = (KSE) node.K;
					// Nodes whose T(...).SE is nonzero are skipped and never reach the abstract
					// per-node step.
					if (layoutData.T(currentNode).SE != 0)
					{
						continue;
					}
					
					OptimizeAfterSequencing(currentNode, comparer1, comparer2, graph, layoutData, itemFactory);
				}
			}
		}
		
		protected virtual HelperNodes InsertHelperNodes(FZE graph, WVE layers, GVE layoutData, YVE itemFactory)
		{
			HelperNodes desc = new HelperNodes();
			for (int i = 0; i < layers.V(); ++i)
			{
				XVE nodeSublist = layers.R(i);
				for (QEE node = nodeSublist.Q.LE; node != null; node = node.T())
				{
					KSE currentNode = (KSE) node.K;
					HVE longEdgePath = layoutData.T(currentNode);
					// Only nodes whose path has a positive W() get helpers, and exactly one helper
					// is created for each route edge whose O is this node.
					if (longEdgePath.W() <= 0)
					{
						continue;
					}
					for (QEE route = longEdgePath.G; route != null; route = route.T())
					{
						ABE edge = (ABE) route.K;
						if (!edge.O.Equals((System.Object) currentNode))
						{
							continue;
						}
						
						KSE helperNode = graph.IE();
						desc.Add(helperNode, edge);
						
						// The SE flag of the edge's layout data picks the argument order. When it
						// is set, the helper comes first in both RS and TS calls with flags false,
						// true. Otherwise the layered node and edge.G come first, the helper
						// second, and the flags are true, false.
						if (layoutData.L(edge).SE)
						{
							itemFactory.RS(helperNode, currentNode, edge, false, true);
							itemFactory.TS(helperNode, edge.G, edge, false, true);
						}
						else
						{
							itemFactory.TS(currentNode, helperNode, edge, true, false);
							itemFactory.RS(edge.G, helperNode, edge, true, false);
						}
					}
				}
			}
			return desc;
		}
		
		protected virtual void  RemoveHelperNodes(HelperNodes desc, FZE graph, GVE layoutData, YVE itemFactory)
		{
			// First pass: each recorded edge goes through OE. Its end values are then set through
			// MS from the helper's attached edges, HN and UN are fed from JN or DN of those edges,
			// and YE is called on it.
			for (REE descriptors = desc.Nodes.OS(); descriptors.O; descriptors.G())
			{
				KSE node = descriptors.RE;
				ABE firstLongEdge = desc.GetEdge(node);
				graph.OE(firstLongEdge);
				
				UVE edgeData = layoutData.L(firstLongEdge);
				
				// A positive VE selects the helper's AE and ZE edges, their O values and JN.
				// Otherwise its IE and QE edges are used, with their J values and DN.
				if (node.VE > 0)
				{
					ABE firstOut = node.AE;
					ABE lastOut = node.ZE;
					UVE firstPos = layoutData.L(firstOut);
					UVE lastPos = layoutData.L(lastOut);
					
					// When the first edge's G differs from the long edge's O, the last edge
					// supplies the J side and HN, and the first edge supplies the O side and UN.
					// Otherwise these roles are swapped. MS is called only when the stored value
					// would change.
					if ((object) firstOut.G != (object) firstLongEdge.O)
					{
						if ((object) lastPos.O != (object) edgeData.J)
						{
							itemFactory.MS(firstLongEdge, true, lastPos.O);
						}
						if ((object) firstPos.O != (object) edgeData.O)
						{
							itemFactory.MS(firstLongEdge, false, firstPos.O);
						}
						graph.HN(firstLongEdge, graph.JN(lastOut));
						graph.UN(firstLongEdge, graph.JN(firstOut));
					}
					else
					{
						if ((object) firstPos.O != (object) edgeData.J)
						{
							itemFactory.MS(firstLongEdge, true, firstPos.O);
						}
						if ((object) lastPos.O != (object) edgeData.O)
						{
							itemFactory.MS(firstLongEdge, false, lastPos.O);
						}
						graph.HN(firstLongEdge, graph.JN(firstOut));
						graph.UN(firstLongEdge, graph.JN(lastOut));
					}
				}
				else
				{
					ABE firstIn = node.IE;
					ABE lastIn = node.QE;
					UVE firstPos = layoutData.L(firstIn);
					UVE lastPos = layoutData.L(lastIn);
					
					// Same role selection as the VE branch, tested on the O of the first IE edge
					// instead.
					if ((object) firstIn.O != (object) firstLongEdge.O)
					{
						if ((object) lastPos.J != (object) edgeData.J)
						{
							itemFactory.MS(firstLongEdge, true, lastPos.J);
						}
						if ((object) firstPos.J != (object) edgeData.O)
						{
							itemFactory.MS(firstLongEdge, false, firstPos.J);
						}
						graph.HN(firstLongEdge, graph.DN(lastIn));
						graph.UN(firstLongEdge, graph.DN(firstIn));
					}
					else
					{
						if ((object) firstPos.J != (object) edgeData.J)
						{
							itemFactory.MS(firstLongEdge, true, firstPos.J);
						}
						if ((object) lastPos.J != (object) edgeData.O)
						{
							itemFactory.MS(firstLongEdge, false, lastPos.J);
						}
						graph.HN(firstLongEdge, graph.DN(firstIn));
						graph.UN(firstLongEdge, graph.DN(lastIn));
					}
				}
				graph.YE(firstLongEdge);
			}
			
			// Helpers are passed to QE in a separate pass, only after every recorded edge has gone
			// from OE through YE.
			for (REE nodes = desc.Nodes.OS(); nodes.O; nodes.G())
			{
				graph.QE(nodes.RE);
			}
		}
		
		private System.Collections.IComparer[] CreateComparers(HelperNodes desc, FZE graph, WVE layers, GVE layoutData)
		{
			// Both arrays are sized from graph.XE after the helpers were added, and entries are
			// addressed by a node's U value.
			int[] layered = new int[graph.XE];
			int[] min = new int[graph.XE];
			
			ZTS invertedLayering = ZTS.S(graph, layers, layoutData, layered, min, new sbyte[graph.ES], new int[graph.ES], new sbyte[graph.ES], new int[graph.ES],(sbyte) (1), (sbyte) 0);
			
			for (REE nodes = desc.Nodes.OS(); nodes.O; nodes.G())
			{
				KSE endNode = nodes.RE;
				int id = endNode.U;
				// Helpers get -1 in the layered array after ZTS.S has already received that array.
				layered[id] = - 1;
			}
			
			System.Collections.IComparer newIn = invertedLayering.S(true);
			// Only comparers of the OLS and XLS kinds are wrapped; any other comparer is returned
			// exactly as ZTS produced it.
			if ((object) newIn is ZTS.OLS)
			{
				ZTS.OLS sa = (ZTS.OLS) (object) newIn;
				// The wrapper keeps the ZTS comparer's own order and only settles its ties, using
				// the EHE.I data provider.
				sa.S(new EdgeComparer(graph.RE(EHE.I), sa.S(), additionalDirections, layerAssignment));
			}
			
			System.Collections.IComparer newOut = invertedLayering.S(false);
			if ((object) newOut is ZTS.XLS)
			{
				ZTS.XLS sa = (ZTS.XLS) (object) newOut;
				sa.S(new EdgeComparer(graph.RE(EHE.V), sa.S(), additionalDirections, layerAssignment));
			}
			
			// Index 0 holds the comparer from S(false) and index 1 the one from S(true);
			// OptimizeAfterSequencing passes them on in this order.
			System.Collections.IComparer[] resu = new System.Collections.IComparer[] {newOut, newIn};
			
			return resu;
		}
		
		public abstract void  OptimizeAfterLayering(FZE graph, WVE layers, GVE layoutData, YVE itemFactory);
		
		/// <summary> 
		/// Sorts the edges of the given node.
		/// </summary>
		protected abstract void  OptimizeAfterSequencing(KSE node, System.Collections.IComparer inEdgeOrder, System.Collections.IComparer outEdgeOrder, FZE graph, GVE layoutData, YVE itemFactory);
		/// <summary> 
		/// Records the inserted helper nodes together with the edge each of them stands for.
		/// </summary>
		public class HelperNodes
		{
			public virtual VSE Nodes
			{
				get
				{
					return nodes;
				}
				
			}
			private readonly VSE nodes;
			private readonly IEE edgeMap;
			
			public HelperNodes()
			{
				nodes = new VSE();
				edgeMap = TJC.L();
			}
			
			/// <summary>
			/// Nodes keeps insertion order for the removal passes, while edgeMap serves GetEdge
			/// lookups; Add writes to both.
			/// </summary>
			public virtual void  Add(KSE node, ABE edge)
			{
				this.nodes.M(node);
				this.edgeMap.H(node, edge);
			}
			
			public virtual ABE GetEdge(KSE node)
			{
				return (ABE) edgeMap.Q(node);
			}
		}
		
		/// <summary> 
		/// Orders edges as given by the wrapped comparer; edges it considers equal
		/// are ordered by the average layer value of their associated items.
		/// </summary>
		internal class EdgeComparer : System.Collections.IComparer, TLE.GPE
		{
			
			internal EdgeComparer(OBE dataProvider, System.Collections.IComparer comparer, sbyte directions, int layerAssignment)
			{
				this.dataProvider = dataProvider;
				this.comparer = comparer;
				this.layerAssignment = layerAssignment;
				this.directions = directions;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				// A missing wrapped comparer or a tie falls through to the layer-value tie-break;
				// any other result is returned unchanged.
				if (comparer == null || comparer.Compare(o1, o2) == 0)
				{
					if (dataProvider == null)
					{
						return 0;
					}
					DES edges1 = PAC.S(dataProvider.Q(o1));
					DES edges2 = PAC.S(dataProvider.Q(o2));
					
					// Items without an associated collection sort before those with one, and two
					// such items compare as equal.
					if (edges1 == null)
					{
						return edges2 == null ? 0 : - 1;
					}
					if (edges2 == null)
						return 1;
					
					double layerId1 = 0;
					for (HG neti = edges1.HE(); neti.I; )
					{
						EHE neti_cur = (EHE) neti.Z();
						// Each item's value comes from EHE.SE, called with the stored directions
						// and layerAssignment cast back to their enum types.
						layerId1 += neti_cur.SE((VME) directions, (QME) layerAssignment);
					}
					
					// A collection that is not null but empty divides 0 by 0 here and gives NaN.
					layerId1 /= edges1.Count;
					
					double layerId2 = 0;
					for (HG neti = edges2.HE(); neti.I; )
					{
						EHE neti_cur = (EHE) neti.Z();
						layerId2 += neti_cur.SE((VME) directions, (QME) layerAssignment);
					}
					
					layerId2 /= edges2.Count;
					
					// The difference of the two averages is scaled by 100 before MAC.S turns it
					// into the result; for example, averages of 2.5 and 2.0 give 50.
					return MAC.S(100 * (layerId1 - layerId2));
				}
				else
					return comparer.Compare(o1, o2);
			}
			
			private readonly OBE dataProvider;
			private readonly System.Collections.IComparer comparer;
			private readonly sbyte directions;
			private readonly int layerAssignment;
		}
	}
}
