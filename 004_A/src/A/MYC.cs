/*
 * Lays out a tree either with a classic layouter (OFC) or with a generic one (a DUC subclass),
 * depending on the settings and the graph. TK first rejects graphs that LK refuses, then asks
 * RequiresGenericLayout which path to take. The generic path registers three per-node data
 * providers under DUC keys: placers chosen by the child placement policy and the shape of each
 * node's children, child comparators, and port assignments. It then runs GenericLayouter and
 * disposes and deregisters those providers. The labeling setters keep the label translator (QK)
 * and the BF flag in step through ConfigureLabeling.
 */
using System;
using A;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Geometric;

namespace A
{
	
	/// <summary> A tree layouter that uses a fast classic algorithm for the default
	/// settings and a generic tree layout algorithm otherwise.
	/// </summary>
	public class MYC:NO
	{
		virtual public System.Collections.IComparer GBE
		{
			get
			{
				return comparator;
			}
			set
			{
				comparator = value;
			}
			
		}
		virtual public FUC IFE
		{
			get
			{
				return (FUC) layoutStyle;
			}
			set
			{
				layoutStyle = (int) value;
			}
			
		}
		virtual public VUC AQ
		{
			get
			{
				return (VUC) orientation;
			}
			set
			{
				orientation = (int) value;
			}
			
		}
		virtual public double RI
		{
			get
			{
				return minimalNodeDistance;
			}
			set
			{
				minimalNodeDistance = value;
			}
			
		}
		virtual public double GR
		{
			get
			{
				return minimalLayerDistance;
			}
			set
			{
				minimalLayerDistance = value;
			}
			
		}
		virtual public bool RPE
		{
			get
			{
				return integratedNodeLabeling;
			}
			set
			{
				integratedNodeLabeling = value;
				// Both labeling setters reconfigure the translator, so the last setter call
				// decides its state from the current values of both flags.
				ConfigureLabeling();
			}
			
		}
		virtual public bool DM
		{
			get
			{
				return integratedEdgeLabeling;
			}
			set
			{
				integratedEdgeLabeling = value;
				ConfigureLabeling();
			}
			
		}
		
		virtual public bool VFE
		{
			get
			{
				return globalLayering;
			}
			set
			{
				globalLayering = value;
			}
			
		}
		virtual public AUC AFE
		{
			get
			{
				return (AUC) childPlacementPolicy;
			}
			set
			{
				// Only values 0 to 5 are stored; any other value throws ArgumentException and
				// leaves the previous policy in place.
				switch ((sbyte) value)
				{
					
					case 0: 
					case 1: 
					case 2: 
					case 3: 
					case 4: 
					case 5: 
						
						childPlacementPolicy = (sbyte) value;
						break;
					
					default: 
						throw new System.ArgumentException("Invalid policy: " + (sbyte) value);
					
				}
			}
			
		}
		virtual public bool VKE
		{
			get
			{
				return directed;
			}
			set
			{
				directed = value;
				// EF is always kept as the negation of directed; the constructor sets it the same
				// way.
				EF = !value;
			}
			
		}
		virtual public double ZFE
		{
			get
			{
				return busAlignment;
			}
			set
			{
				busAlignment = value;
			}
			
		}
		virtual public double PJ
		{
			get
			{
				return verticalAlignment;
			}
			set
			{
				verticalAlignment = value;
			}
			
		}
		virtual public NHC.SHC QFE
		{
			get
			{
				return placerStyle;
			}
			set
			{
				placerStyle = value;
			}
			
		}
		/// <summary>
		/// RequiresGenericLayout compares against these exact values, so any other vertical
		/// alignment forces the generic path; bus alignment matters there only when orientation is
		/// 1.
		/// </summary>
		internal const double DefaultBusAlignment = 0.3;
		internal const double DefaultVerticalAlignment = 0.5;
		private System.Collections.IComparer comparator;
		private int layoutStyle;
		
		private int orientation;
		
		private bool integratedNodeLabeling;
		private bool integratedEdgeLabeling;
		private NHC.SHC placerStyle;
		/// <summary>
		/// Default policy 5 is the only policy that can still use the classic path, and only when
		/// global layering is on.
		/// </summary>
		private sbyte childPlacementPolicy = 5;
		
		private bool directed = true;
		
		private bool globalLayering = true;
		
		private double minimalNodeDistance = 20;
		private double minimalLayerDistance = 40.0;
		private double busAlignment = DefaultBusAlignment;
		private double verticalAlignment = DefaultVerticalAlignment;

		/// <summary> Creates new instance.</summary>
		public MYC():base()
		{
			comparator = new HYC();
			placerStyle = NHC.SHC.S;
			EF = !directed;
			EZE cd = UK;
			if (cd is WIC)
			{
				((WIC) cd).PTE = false;
			}
			AJE deb = new AJE();
			deb.YF = false;
			YK = deb;
		}
		
		/// <summary> Indicates whether this layouter can layout the given graph.</summary>
		public override bool LK(FZE graph)
		{
			// The directed flag is passed on, so what counts as a valid tree depends on VKE.
			return DUC.S(graph, VKE);
		}
		
		private sbyte GetRootAlignment()
		{
			// Orientation 0 maps to root alignment 3, every other orientation to 1; the result is
			// cast to CUC for the simple placer.
			if (AQ == 0)
			{
				return 3;
			}
			
			return 1;
		}
		
		/// <summary> Performs a layout on given graph</summary>
		/// <param name="graph">  The graph to work on.
		/// </param>
		public override void  TK(FZE graph)
		{
			if (!LK(graph))
			{
				throw new InvalidGraphStructureException("Graph is not a tree");
			}
			// The generic path returns early; only the classic path is followed by the IHE pass.
			if (RequiresGenericLayout(graph))
			{
				LayoutGeneric(graph);
				return ;
			}
			LayoutClassic(graph);
			new IHE().PF(graph);
		}
		
		private bool RequiresGenericLayout(FZE graph)
		{
			// Any placer style other than S always takes the generic path. With style S, the
			// classic path remains only for policy 5 with global layering, no integrated labeling,
			// a rooted tree, the default vertical alignment, the default bus alignment when
			// orientation is 1, and a false result from CJE.I.
			if (placerStyle == NHC.SHC.S)
			{
				if (integratedNodeLabeling || integratedEdgeLabeling || IsUnrootedTree(graph) || verticalAlignment != DefaultVerticalAlignment)
				{
					return true;
				}
				if (orientation == 1 && busAlignment != DefaultBusAlignment)
				{
					return true;
				}
				if (childPlacementPolicy == 3 || childPlacementPolicy == 1 || childPlacementPolicy == 2 || childPlacementPolicy == 0)
				{
					return true;
				}
				if (childPlacementPolicy == 5 && !globalLayering)
				{
					return true;
				}
				if (childPlacementPolicy == 4)
				{
					return true;
				}
				return CJE.I(graph);
			}
			
			return true;
		}
		
		private bool IsUnrootedTree(FZE graph)
		{
			// Undirected mode never counts as unrooted; in directed mode the answer is the
			// negation of OIC.SE, and only when OIC.EE holds.
			if (VKE)
			{
				if (OIC.EE(graph))
				{
					return !OIC.SE(graph);
				}
			}
			return false;
		}
		
		private void  LayoutClassic(FZE graph)
		{
			// set the configuration
			OFC c = new OFC();
			c.S(GBE);
			c.P((int) AQ);
			c.P(GR);
			c.S(RI);
			c.S((int) IFE);
			
			c.TK(graph);
		}
		
		private void  LayoutGeneric(FZE graph)
		{
			// node placer for each node
			IEE placerMap = graph.XS();
			// These three registrations are undone at the end of LayoutGeneric, after the layouter
			// has read them.
			graph.LC(DUC.KR, placerMap);
			
			// comparator for the children of each node
			IEE comparatorMap = graph.XS();
			graph.LC(DUC.VR, comparatorMap);
			
			// port assignment for each node
			IEE portAssignmentMap = graph.XS();
			graph.LC(DUC.FR, portAssignmentMap);
			
			CYC layeredPlacer = new CYC(placerStyle, placerStyle);
			layeredPlacer.GS = minimalLayerDistance;
			layeredPlacer.YE = minimalNodeDistance;
			layeredPlacer.RS = (RUC) orientation;
			layeredPlacer.WS = busAlignment;
			layeredPlacer.YS = verticalAlignment;
			layeredPlacer.XS = integratedEdgeLabeling || integratedNodeLabeling;
			
			IHC simplePlacer = new IHC();
			simplePlacer.LS = EUC.T;
			simplePlacer.TS = SUC.T;
			simplePlacer.GE = minimalLayerDistance;
			simplePlacer.WE = minimalNodeDistance;
			simplePlacer.RS = (CUC) GetRootAlignment();
			
			// The two side placers differ only in LS (EUC.S versus EUC.P); both use the layer
			// distance for WE as well as GE.
			IHC sidePlacerS = new IHC(0, (SUC) 2, (CUC) 1, 20, 80);
			sidePlacerS.LS = EUC.S;
			sidePlacerS.TS = SUC.V;
			sidePlacerS.RS = CUC.P;
			sidePlacerS.GE = minimalLayerDistance;
			sidePlacerS.WE = minimalLayerDistance;
			
			IHC sidePlacerP = new IHC(0, (SUC) 2, (CUC) 1, 20, 80);
			sidePlacerP.LS = EUC.P;
			sidePlacerP.TS = SUC.V;
			sidePlacerP.RS = CUC.P;
			sidePlacerP.GE = minimalLayerDistance;
			sidePlacerP.WE = minimalLayerDistance;
			
			TYC splitPlacer = new TYC();
			splitPlacer.BC = false;
			// Example: a layer distance of 40 gives a WE of 20.
			splitPlacer.WE = minimalLayerDistance * .5;
			splitPlacer.GE = minimalLayerDistance;
			
			CYC compactPlacer = new CYC(placerStyle, placerStyle);
			compactPlacer.GS = minimalLayerDistance;
			compactPlacer.YE = minimalNodeDistance;
			compactPlacer.RS = (RUC) orientation;
			compactPlacer.WS = busAlignment;
			compactPlacer.YS = verticalAlignment;
			compactPlacer.XS = integratedEdgeLabeling || integratedNodeLabeling;
			// Apart from US, this is configured like layeredPlacer; it is used only for policy 4.
			compactPlacer.US = true;
			
			// For layout styles other than 1 and 2 this stays null, and null is stored for every
			// node below.
			TTE portAssignment = null;
			int style = (int) IFE;
			switch (style)
			{
				case 1:
					portAssignment = new PortAssignment(PortAssignment.InEdgeTop, PortAssignment.OutEdgesCenter);
					break;
				case 2:
					portAssignment = new PortAssignment(PortAssignment.InEdgeTop, PortAssignment.OutEdgesDistributed);
					break;
			}
			
			WFC defaultPlacer;
			if (VFE)
			{
				defaultPlacer = layeredPlacer;
			}
			else
			{
				defaultPlacer = simplePlacer;
			}
			
			UBE changedEdges = PCE.M((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			IVC childCountCache = new VAC();
			sbyte policy = (sbyte) AFE;
			
			for (REE nIt = graph.IS(); nIt.O; nIt.G())
			{
				KSE node = nIt.RE;
				// CountLeafChildren returns -1 when any child has children of its own, so only
				// nodes with at least two children, all of them leaves, under policies 0 to 3 get
				// the special leaf placers below.
				if (policy < 0 || policy > 3 || CountLeafChildren(node) <= 1)
				{
					if (policy == 4)
					{
						placerMap.H(node, compactPlacer);
					}
					else
					{
						placerMap.H(node, defaultPlacer);
					}
					// Only nodes with the default or compact placer keep the comparator; nodes
					// with leaf placers get null.
					comparatorMap.H(node, comparator);
				}
				else
				{
					switch (policy)
					{
						case 1:
							placerMap.H(node, sidePlacerS);
							break;
						
						case 2:
							placerMap.H(node, sidePlacerP);
							break;
						
						case 3:
							// Example: two leaf children get sidePlacerP, three or more get
							// splitPlacer.
							if (CountLeafChildren(node) <= 2)
							{
								placerMap.H(node, sidePlacerP);
							}
							else
							{
								placerMap.H(node, splitPlacer);
							}
							break;
						
						// Reached by policy 0, the only value in the 0 to 3 range without its own
						// case.
						default:
							if (CountLeafChildren(node) <= 2 || !IsWideNode(node, childCountCache))
							{
								placerMap.H(node, sidePlacerP);
							}
							else
							{
								placerMap.H(node, splitPlacer);
							}
							break;
					}
					comparatorMap.H(node, null);
				}
				portAssignmentMap.H(node, portAssignment);
			}
			
			// This second pass overrides ports by the parent's placer. A labeled in-edge keeps the
			// port from the first pass, and with the distributed style the parent's out-ports are
			// reassigned too.
			if (style == 2 || style == 1)
			{
				TTE leftPorts = new PortAssignment(PortAssignment.InEdgeLeft, PortAssignment.OutEdgesCenter);
				TTE rightPorts = new PortAssignment(PortAssignment.InEdgeRight, PortAssignment.OutEdgesCenter);
				TTE alternatingPorts = new PortAssignment(PortAssignment.InEdgeAlternating, PortAssignment.OutEdgesCenter);
				TTE reversedOutPorts = new PortAssignment(PortAssignment.InEdgeTop, PortAssignment.OutEdgesReversed);
				TTE alternatingOutPorts = new PortAssignment(PortAssignment.InEdgeTop, PortAssignment.OutEdgesAlternating);
				bool distributed = 2 == style;
				
				for (REE nIt = graph.IS(); nIt.O; nIt.G())
				{
					KSE node = nIt.RE;
					if (node.FE > 0)
					{
						ABE inEdge = node.IE;
						KSE parent = inEdge.O;
						bool labeled = HasEdgeLabels(inEdge, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
						object parentPlacer = placerMap.Q(parent);
						if (parentPlacer == sidePlacerP)
						{
							if (!labeled)
							{
								portAssignmentMap.H(node, leftPorts);
							}
							if (distributed)
							{
								portAssignmentMap.H(parent, reversedOutPorts);
							}
						}
						else if (parentPlacer == sidePlacerS)
						{
							if (!labeled)
							{
								portAssignmentMap.H(node, rightPorts);
							}
						}
						else if (parentPlacer == splitPlacer)
						{
							if (!labeled)
							{
								portAssignmentMap.H(node, alternatingPorts);
							}
							if (distributed)
							{
								portAssignmentMap.H(parent, alternatingOutPorts);
							}
						}
					}
				}
			}
			
			for (YBE it = changedEdges.DS(); it.O; it.G())
			{
				graph.UE(it.PE);
			}
			
			// The generic layouter copies this instance's labeling flags, the directed flag and
			// UK.
			GenericLayouter layouter = new GenericLayouter(this);
			layouter.DM = integratedEdgeLabeling;
			layouter.RPE = integratedNodeLabeling;
			layouter.VKE = VKE;
			layouter.UK = UK;
			layouter.GK = false;
			layouter.TK(graph);
			
			// Providers are disposed first and then deregistered from the same three keys they
			// were registered under.
			graph.EC(placerMap);
			graph.EC(comparatorMap);
			graph.EC(portAssignmentMap);
			graph.TC(DUC.KR);
			graph.TC(DUC.VR);
			graph.TC(DUC.FR);
		}
		
		private bool HasEdgeLabels(ABE edge, zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			OBE labelMap = graph.RE(JDE.S);
			
			// True only when edge labeling is on, a provider is registered under JDE.S, and it
			// returns a non-empty array for the edge.
			if (DM && labelMap != null)
			{
				ZDE[] labels = (ZDE[]) labelMap.Q(edge);
				if (labels != null)
				{
					return labels.Length > 0;
				}
			}
			return false;
		}
		
		/// <summary> Determines whether the given node has more outgoing edges than half the
		/// largest number of children of its siblings.
		/// </summary>
		private bool IsWideNode(KSE node, IVC childCountCache)
		{
			// FE is the in-degree here: a node with no in-edge is always wide, and one with
			// several is never wide.
			if (node.FE > 1)
			{
				return false;
			}
			if (node.FE == 0)
			{
				return true;
			}
			
			KSE parent = node.IE.O;
			int cnt = 0;
			if (childCountCache.Q(parent))
			{
				cnt = MAC.P((System.IConvertible) childCountCache.M(parent));
			}
			else
			{
				for (REE it = parent.YE(); it.O; it.G())
				{
					KSE sibling = it.RE;
					// Siblings with a non-leaf child score -1 and never raise cnt, so cnt is the
					// largest out-degree among siblings whose children are all leaves.
					if (CountLeafChildren(sibling) > cnt)
					{
						cnt = sibling.VE;
					}
				}
				childCountCache.D(node, cnt);
			}
			
			// Integer division: sibling counts 4 and 2 give cnt 4, so a node with 3 children is
			// wide because 3 > 2; with cnt 5 the threshold is also 2.
			return node.VE > cnt / 2;
		}
		
		/// <summary>
		/// Returns the child count when every child is a leaf, -1 as soon as a child has
		/// successors, and 0 for a leaf.
		/// </summary>
		private int CountLeafChildren(KSE node)
		{
			int childNum = 0;
			// count number of children
			for (REE it = node.YE(); it.O; it.G())
			{
				childNum++;
				// if the child has some successors we return immediately
				KSE c = it.RE;
				if (c.VE > 0)
				{
					return - 1;
				}
			}
			return childNum;
		}
		
		private void  ConfigureLabeling()
		{
			if (integratedEdgeLabeling || integratedNodeLabeling)
			{
				// A new HDE replaces QK each time either flag is set. The type check throws if the
				// QK getter does not return an HDE; with both flags off, QK is left unchanged.
				QK = new HDE();
				EZE translator = QK;
				if (!(translator is HDE))
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				((HDE) translator).ZW = integratedEdgeLabeling;
				((HDE) translator).KW = integratedEdgeLabeling;
				((HDE) translator).IW = integratedNodeLabeling;
				BF = true;
			}
			else
			{
				BF = false;
			}
		}
		
		private class GenericLayouter:DUC
		{
			internal GenericLayouter(MYC owner)
			{
				this.owner = owner;
			}
			/// <summary>
			/// When edge labeling is on, the node's edge labels are added to the computed shape
			/// through NVC with a spacing of 2.
			/// </summary>
			protected internal override DUC.MUC DKE(KSE node)
			{
				DUC.MUC ly = base.DKE(node);
				if (owner.integratedEdgeLabeling)
				{
					NVC labeling = new NVC(node, JE);
					labeling.S(ly, (sbyte) 0, spacing, FKE());
				}
				return ly;
			}
			
			protected override DUC.MUC IKE(KSE node)
			{
				// base.DM is switched off only around the base call and then set back to true.
				// This branch runs only when edge labeling is on, and DM was set from that same
				// flag.
				if (owner.integratedEdgeLabeling)
				{
					base.DM = false;
					DUC.MUC ly = base.IKE(node);
					base.DM = true;
					return ly;
				}
				return base.IKE(node);
			}
			private readonly MYC owner;
			private double spacing = 2;
		}
		
		private class PortAssignment:TTE
		{
			internal const sbyte InEdgeTop = 0;
			internal const sbyte InEdgeRight = 1;
			internal const sbyte InEdgeLeft = 2;
			internal const sbyte InEdgeAlternating = 3;
			internal const sbyte OutEdgesCenter = 0;
			internal const sbyte OutEdgesDistributed = 1;
			internal const sbyte OutEdgesReversed = 2;
			internal const sbyte OutEdgesAlternating = 3;
			internal PortAssignment(sbyte inEdgeMode, sbyte outEdgeMode)
			{
				this.inEdgeMode = inEdgeMode;
				this.outEdgeMode = outEdgeMode;
			}
			public virtual void Q(FZE graph, KSE node)
			{
				// The placer is read from the provider registered under DUC.KR; placers that are
				// not NHC fall back to style S for the box.
				OBE placers = graph.RE(DUC.KR);
				WFC ht = (WFC) placers.Q(node);
				NHC.SHC eType = NHC.SHC.S;
				if (ht is NHC)
				{
					eType = ((NHC) ht).HE;
				}
				SVC box = new SVC(eType.G(), graph.IC(node));
				// In-edge and out-edge ports are assigned independently, so the root only gets
				// out-ports and a leaf only gets its in-port.
				if (node.FE > 0)
				{
					AssignInEdgePort(node, graph, box);
				}
				if (node.VE > 0)
				{
					AssignOutEdgePorts(node, graph, box);
				}
			}
			protected virtual void  AssignInEdgePort(KSE node, FZE graph, SVC box)
			{
				ABE inEdge = node.IE;
				sbyte mode = inEdgeMode;
				if (mode == InEdgeAlternating)
				{
					// The first child of the parent goes right, the second left, the third right,
					// and so on.
					bool right = true;
					for (YBE it = inEdge.O.JE(); it.O; it.G())
					{
						if (it.PE.G == node)
						{
							break;
						}
						right = !right;
					}
					mode = right ? InEdgeRight : InEdgeLeft;
				}
				
				switch (mode)
				{
					
					case InEdgeRight: 
						graph.UN(inEdge, new RY(box.I() * 0.5, 0.0));
						return ;
						
					case InEdgeLeft: 
						graph.UN(inEdge, new RY(- box.I() * 0.5, 0.0));
						return ;
					
					default:
						// Every mode other than right and left, including InEdgeTop, attaches to
						// (0, -V/2) of the box.
						graph.UN(inEdge, new RY(0.0, - box.V() * 0.5));
						return ;
				}
			}
			protected virtual void  AssignOutEdgePorts(KSE node, FZE graph, SVC box)
			{
				switch (outEdgeMode)
				{
					
					case OutEdgesCenter: 
					{
						// all outgoing edges from the center of the border
						RY pos = new RY(0.0, box.V() * 0.5);
						for (YBE it = node.JE(); it.O; it.G())
						{
							graph.HN(it.PE, pos);
						}
						return ;
					}
					
					case OutEdgesAlternating: 
					{
						// ports alternate between both ends of the border
						int outDegree = node.VE;
						double width = box.I();
						double lower = - width * 0.5;
						double upper = width * 0.5;
						// Example: box width 80 and out-degree 3 give a step of 20; edges 0, 1 and
						// 2 get x = -20, 20 and 0.
						double step = width / (outDegree + 1);
						double y = box.V() * 0.5;
						
						int i = 0;
						for (YBE it = node.JE(); it.O; it.G())
						{
							if (i % 2 == 0)
							{
								int ad = i / 2 + 1;
								graph.HN(it.PE, new RY(lower + ad * step, y));
							}
							else
							{
								int ad = (i + 1) / 2;
								graph.HN(it.PE, new RY(upper - ad * step, y));
							}
							i++;
						}
						return ;
					}
					
					// Handles OutEdgesDistributed and OutEdgesReversed. Example: width 80 and
					// three edges give x = -20, 0, 20, or 20, 0, -20 when reversed.
					default: 
					{
						// equidistant ports along the border
						int outDegree = node.VE;
						double width = box.I();
						double start = - width * 0.5;
						double step = width / (outDegree + 1);
						if (outEdgeMode == OutEdgesReversed)
						{
							start *= -1;
							step *= -1;
						}
						double y = box.V() * 0.5;
						
						int a = 1;
						for (YBE it = node.JE(); it.O; it.G())
						{
							graph.HN(it.PE, new RY(start + a * step, y));
							a++;
						}
						return ;
					}
				}
			}
			private readonly sbyte inEdgeMode;
			private readonly sbyte outEdgeMode;
		}
	}
}
