/*
 * Turns each bend of chosen edges into a small dummy node joined by new segment edges, runs a core
 * layouter on that graph, then turns the dummy positions back into bends of the original edge. PF
 * sets the order: WO builds the dummies and two maps, the core layouter runs, and XO reads the
 * dummy positions back and calls QE on them, so WO and XO must run as a pair. While the core runs,
 * port, group and selection data providers can be replaced by wrappers that answer for a segment
 * with its original edge's value. RZE wraps a graph and a data provider controller in a CQE and
 * hands that to TK.
 */
using System;

namespace A
{  
	public class TZE : EZE
	{
		private YCE coreLayouter;

		private double nodeSize;

		private OBE sourcePortData;

		private OBE targetPortData;

		private OBE sourceGroupData;

		private OBE targetGroupData;

		private OBE selectionData;

		/// <summary>
		/// Maps each segment edge made in WO to the original edge it came from; read by the
		/// wrappers while the core layouter runs.
		/// </summary>
		private IVC segmentToEdge;

		/// <summary>
		/// Maps each converted original edge to the VSE of its dummy nodes, in bend order.
		/// </summary>
		private IVC edgeToChain;

		private bool forwardSelection;

		private bool forwardPorts;

		private bool forwardGroups;

		internal object J;

		/// <summary>
		/// The size is used for both dimensions of every dummy node; a negative size throws.
		/// </summary>
		public TZE(double size) 
		{
			if(size<0)
			{
				throw new System.ArgumentException("Size must be non-negative");
			}
			nodeSize = size;
			forwardSelection = true;
			forwardPorts = true;
			forwardGroups = true;
			J = ADE.T;
		}

		public TZE() : this(1) {}   
		
		public static readonly System.Object JC = "y.layout.BendConverter#SCOPE_DPKEY";


		public virtual bool RF(FZE graph)
		{
			// With no core layouter any graph is accepted.
			return coreLayouter == null || coreLayouter.RF(graph);
		}

		public virtual void PF(FZE graph)
		{
			// Without a core layouter nothing is converted, so the graph and its data providers
			// stay as they were.
			if(coreLayouter != null)
			{
				WO(graph);
				coreLayouter.PF(graph);
				XO(graph);
			}
		}

		protected virtual void WO(FZE graph)
		{
			edgeToChain = new VAC();
			segmentToEdge = new VAC();

			// With no provider under JC every edge is converted; otherwise only edges for which M
			// returns true.
			OBE key = graph.RE(JC);

			YBE iter = graph.ZS();			
			while(iter.O)
			{
				ABE pa = iter.PE;				
				if(key == null || key.M(pa))
				{
					NQE path = graph.ZC(pa);
					// Edges with no bends get no dummy nodes and no entry in either map.
					if(path.T() > 0)
					{
						VSE part = new VSE();
						edgeToChain.D(pa,part);
						KSE lastPart = pa.O;
						for (int i = 0; i < path.T(); i++) 
						{
							RY bend = path.R(i);
							KSE newPart = graph.IE();
							FQE newNodeInfo	= graph.IC(newPart);
							part.M(newPart);
							newNodeInfo.Z(nodeSize, nodeSize);						
							// Example: nodeSize 1 and a bend at (10, 20) give (9.5, 19.5); XO
							// later adds half of the node's F and V back to recover the bend.
							newNodeInfo.I(bend.S-nodeSize*0.5, bend.P-nodeSize*0.5);
							ABE laEd  = graph.ZE(lastPart,newPart);
							segmentToEdge.D(laEd, pa);
							lastPart = newPart;
						}
						
						// A last segment into the original edge's G node closes the chain, so n
						// bends give n+1 segments, each mapped back to pa.
						ABE lastEdge = graph.ZE(lastPart,pa.G);
						segmentToEdge.D(lastEdge, pa);

						NQE part_n0 = graph.ZC(lastEdge);
						part_n0.Z = path.Z;
						ABE firstEdge = part.GS().IE;

						NQE part_n2 = graph.ZC(firstEdge);
						part_n2.I = path.I;
						// CG is an empty hook that subclasses can override to act on the new dummy
						// nodes.
						CG(graph, pa, part);
					
						graph.YE(pa);
					}
				}
				iter.G();
			}

			sourcePortData = graph.RE(VHE.S);
			// A provider is wrapped only when it is registered and its forward flag is on; the
			// original is kept in a field for the wrappers and for XO.
			if(sourcePortData != null && EG)
			{
				graph.LC(VHE.S, new SourcePortWrapper(this));
			}

			targetPortData = graph.RE(VHE.P);
			if(targetPortData != null && EG)
			{
				graph.LC(VHE.P, new TargetPortWrapper(this));
			}

			sourceGroupData = graph.RE(VHE.L);
			if(sourceGroupData != null && BG)
			{
				graph.LC(VHE.L, new SourceGroupWrapper(this));
			}

			targetGroupData = graph.RE(VHE.T);
			if(targetGroupData != null && BG)
			{
				graph.LC(VHE.T, new TargetGroupWrapper(this));
			}

			selectionData = graph.RE(FT);
			if(selectionData != null && SG)
			{
				graph.LC(FT, new SelectionWrapper(this));
			}
		}

		protected virtual void XO(FZE graph)
		{
			// For each converted edge the bends are rebuilt in order: points of the first segment,
			// then for each dummy its center followed by the points of its AE segment.
			HG entries = edgeToChain.W().HE();
			while (entries.I) 
			{
				AAC node = ((AAC)entries.Z());
				ABE pa = ((ABE)node.F);
				graph.OE(pa);
				NQE part_n0 = graph.ZC(node.F);
				VSE part = ((VSE)node.V);
				MBE bends = new MBE();
				KSE start = part.GS();
				KSE end = part.WS();
				ABE edge = start.IE;
				
				// End points are read from the first and last segments before the loop calls QE on
				// the dummy nodes.
				RY targetPoint = graph.ZC(end.AE).Z;
				RY sourcePoint = graph.ZC(start.IE).I;
				bends.BS(graph.VN(edge));
				REE each_n0 = part.OS();
				while (each_n0.O) 
				{
					KSE node_n0 = each_n0.RE;
					FQE node_info = graph.IC(node_n0);
					bends.M(new RY(node_info.R + 0.5 * node_info.F, node_info.K + 0.5 * node_info.V)); 
					ABE edge_n0 = node_n0.AE;
					bends.BS(graph.VN(edge_n0));					
 					graph.QE(node_n0);
					each_n0.G();
				}

				part_n0.Z = targetPoint;
				part_n0.I = sourcePoint;
				graph.QN(pa, bends);
			}

			object selectionKey = FT;
			// Each key is cleared and its saved provider re-registered, so a wrapper installed in
			// WO is replaced by the original after the run.
			graph.TC(selectionKey);
			if(selectionData != null) 
				graph.LC(selectionKey, selectionData);
			selectionData = null;

			graph.TC(VHE.S);
			if(sourcePortData != null) 
				graph.LC(VHE.S, sourcePortData);
			sourcePortData = null;

			graph.TC(VHE.P);
			if(targetPortData != null) 
				graph.LC(VHE.P, targetPortData);
			targetPortData = null;

			graph.TC(VHE.L);
			if(sourceGroupData != null) 
				graph.LC(VHE.L, sourceGroupData);
			sourceGroupData = null;

			graph.TC(VHE.T);
			if(targetGroupData != null) 
				graph.LC(VHE.T, targetGroupData);
			targetGroupData = null;

			segmentToEdge = null;
			edgeToChain = null;
		}

		private bool SourceIsNotDummy(ABE edge, IVC map)
		{
			// A source node counts as a dummy when its FE is 1 and its IE edge is a mapped
			// segment.
			return edge.O.FE != 1 || map.M(edge.O.IE) == null;
		}

		private bool TargetIsNotDummy(ABE edge, IVC map)
		{
			return edge.G.FE != 1 || map.M(edge.G.AE) == null;
		}

		/// <summary>
		///  Gets or sets the core layouter that is run on the graph with the bends converted to nodes.
		/// </summary>
		public virtual YCE AV
		{
			get{return coreLayouter;}
			set{ coreLayouter = value;}
		}

		/// <summary>
		///  Gets or sets whether the group data of the original edges is passed on to their segments.
		/// </summary>
		public virtual bool BG
		{
			get{return forwardGroups;}
			set{ forwardGroups = value;}
		}

		/// <summary>
		///  Gets or sets whether the port data of the original edges is passed on to their segments.
		/// </summary>
		public virtual bool EG
		{
			get{return forwardPorts;}
			set{ forwardPorts = value;}
		}

		/// <summary>
		///  Gets or sets whether the data registered under <see cref="FT"/> is passed on to the segments.
		/// </summary>		
		public virtual bool SG
		{
			get{return forwardSelection;}
			set{ forwardSelection = value;}
		}

		protected virtual void CG(FZE graph, ABE edge, VSE dummyNodes)
		{ }

		/// <summary>
		///  Gets or sets the data provider key whose edge values are passed on to the segments.
		/// </summary>
		public virtual System.Object FT
		{
			get{return J;}
			// A null key is rejected with an ArgumentException.
			set{ if(value == null) throw new ArgumentException("null"); J = value;}
		}

		private sealed class SourcePortWrapper:PO
		{

			private readonly TZE owner;
			public SourcePortWrapper(TZE owner)
			{
				this.owner = owner;
			}
			public override System.Object Q(System.Object ob)
			{				
				// A mapped segment gets the original edge's source port only if its source is not
				// a dummy, so only the first segment of a chain carries it and the others return
				// null; unmapped edges are looked up directly.
				System.Object o = owner.segmentToEdge.M(ob);
				if(o != null)
				{
					ABE pa = ((ABE)ob);
					if(owner.SourceIsNotDummy(pa,owner.segmentToEdge))					
						return owner.sourcePortData.Q(o);
					return null;
				}
					
				return owner.sourcePortData.Q(ob);
			}
		}

		private sealed class TargetPortWrapper:PO
		{

			private readonly TZE owner;
			public TargetPortWrapper(TZE owner)
			{
				this.owner = owner;
			}
			public override System.Object Q(System.Object ob)
			{				
				// Same rule as for source ports but tested at the target end, so only the last
				// segment of a chain gets the original's target port.
				System.Object o = owner.segmentToEdge.M(ob);
				if(o != null)
				{
					ABE pa = ((ABE)ob);
					if(owner.TargetIsNotDummy(pa,owner.segmentToEdge))					
						return owner.targetPortData.Q(o);
					return null;
				}
											
				return owner.targetPortData.Q(ob);
			}
		}
		private sealed class SourceGroupWrapper:PO
		{

			private readonly TZE owner;
			public SourceGroupWrapper(TZE owner)
			{
				this.owner = owner;
			}
			public override System.Object Q(System.Object ob)
			{				
				// Group data follows the same source end rule as source ports.
				System.Object o = owner.segmentToEdge.M(ob);
				if(o != null)
				{
					ABE pa = ((ABE)ob);
					if(owner.SourceIsNotDummy(pa,owner.segmentToEdge))					
						return owner.sourceGroupData.Q(o);
					return null;
				}

				return owner.sourceGroupData.Q(ob);
			}
		}

		private sealed class TargetGroupWrapper:PO
		{

			private readonly TZE owner;
			public TargetGroupWrapper(TZE owner)
			{
				this.owner = owner;
			}
			public override System.Object Q(System.Object ob)
			{				
				System.Object o = owner.segmentToEdge.M(ob);
				if(o != null)
				{
					ABE pa = ((ABE)ob);
					if(owner.TargetIsNotDummy(pa,owner.segmentToEdge))					
						return owner.targetGroupData.Q(o);
					return null;
				}

				return owner.targetGroupData.Q(ob);
			}
		}
		private sealed class SelectionWrapper:PO
		{

			private readonly TZE owner;
			public SelectionWrapper(TZE owner)
			{
				this.owner = owner;
			}
			public override bool M(System.Object ob)
			{
				// Every segment of a chain reports the selection value of its original edge, with
				// no end test.
				System.Object o = owner.segmentToEdge.M(ob);
				if(o!=null)
					return owner.selectionData.M(o);

				return owner.selectionData.M(ob);
			}
		}
	}


	/// <summary>
	///  Base class for layouters that hand the work on to a core layouter.
	/// </summary>
	public class RZE:JG
	{
		public RZE() {}
		public RZE(YCE core) {AV=core;}

		public virtual KZE TF(FZE graph)
		{			
			// The graph itself serves as the data provider controller.
			return TF(graph, graph);
		}

		public virtual KZE TF(OX graph,KZE pdController)
		{
			CQE info = new CQE(graph, pdController);
			TK(info);

			// PP of the CQE is returned after TK has run on it.
			return info.PP;
		}
		
		public override void PF(FZE graph)
		{
			PF(graph, graph);
		}

		public virtual void PF(OX graph,KZE pdController)
		{
			// Unlike TF, PF does nothing without a core layouter.
			if(AV!=null) 
			{
				CQE info = new CQE(graph, pdController);
				TK(info);
				// LP is called on the CQE after TK, which TF does not do.
				info.LP();
			}
		}

		public override bool RF(FZE graph)
		{
			return AV == null || AV.RF(graph);
		}
	}
}
