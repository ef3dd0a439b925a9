using System;
using A;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Geometric;

namespace A
{
	/// <summary> Lays out each tree of a forest with a tree layout algorithm and
	/// arranges the resulting packages with a second layout algorithm.
	/// </summary>
	public class IYC:EZE
	{
		/// <summary>
		/// The data provider key under which the package-node filter is registered while the
		/// packages are arranged.
		/// </summary>
		public static readonly System.Object QR = "y.layout.tree.TreeComponentLayouter.DUMMY_NODE_DPKEY";
		/// <summary> Gets or sets the layout algorithm used to arrange the packaged trees.
		/// </summary>
		virtual public YCE AV
		{
			get
			{
				
				return componentLayouter;
			}
			
			set
			{
				
				componentLayouter = value;
			}
			
		}
		/// <summary> Gets or sets the layout algorithm used to lay out a single tree.
		/// </summary>
		virtual public YCE KFE
		{
			get
			{
				
				return treeLayouter;
			}
			
			set
			{
				
				treeLayouter = value;
			}
			
		}
		/// <summary> Gets or sets whether the original orientation of the trees is restored
		/// after the packages have been arranged.
		/// <p>
		/// The default value is
		/// <code>false</code>.
		/// </p>
		/// </summary>
		virtual public bool FFE
		{
			get
			{
				
				return preserveGeometry;
			}
			
			set
			{
				
				preserveGeometry = value;
			}
			
		}

		/// <summary> Constructs a new instance of this layouter that uses the given tree
		/// layout algorithm to layout each tree.
		/// </summary>
		/// <param name="treeLayouter">  
		/// The layout algorithm used to layout a single tree.
		///
		/// </param>
		public IYC(YCE treeLayouter):base()
		{
			this.treeLayouter = treeLayouter;
		}
		
		public virtual bool RF(FZE graph)
		{
			// Both algorithms must be set, because packaging and restoring use each of them.
			return componentLayouter != null && treeLayouter != null;
		}
		
		public virtual void  PF(FZE graph)
		{
			// separate the trees in the graph
			
			VSE[] trees = PCE.L(graph);
			
			// fast check - graph is only a tree
			if ((trees.Length == 1) && (trees[0].Count == graph.BS))
			{
				if (CEE.M(graph))
				{
					treeLayouter.PF(graph);
				}
				else
				{
					new JHE(treeLayouter).PF(graph);
				}
				
				return ;
			}
			
			if (CEE.Z(graph))
			{
				treeLayouter.PF(graph);
				return ;
			}
			
			YBE selfloops = graph.ZS();
			while (selfloops.O)
			{
				graph.UE(selfloops.PE);
				selfloops.G();
			}
			
			VSE[] recheckedTrees = PCE.L(graph);
			
			selfloops = graph.ZS();
			while (selfloops.O)
			{
				graph.UE(selfloops.PE);
				selfloops.G();
			}
			
			if ((recheckedTrees.Length == 1) && (recheckedTrees[0].Count == graph.BS))
			{
				if (CEE.M(graph))
				{
					treeLayouter.PF(graph);
				}
				else
				{
					new JHE(treeLayouter).PF(graph);
				}
				
				return ;
			}
			
			// new helper graph
			KDC helper = new KDC(graph);
			QVC nodeMap = new IAC();
			UBE[] treeEdges = PCE.P((zaldaNia.jalsaTro.Algorithms.Graph) graph, trees);
			DBE packages = new IES();
			helper.K();
			
			// build packages
			for (int i = 0; i < trees.Length; i++)
			{
				VSE component = trees[i];
				UBE subset = treeEdges[i];
				
				// component to be layouted has more than two nodes
				// otherwise, there is nothing to do
				component.GS();
				// Trees of one or two nodes are not packaged. They are left as they are for the
				// component layouter.
				if (component.Count > 2)
				{
					KDC.EE(graph, subset.DS());
					// compute hull and preserve original translation
					HY hull = graph.DC();
					treeLayouter.PF(graph);
					// These start at the extreme values so that the first node always replaces
					// them. Double.MinValue is the most negative double.
					double xmin = System.Double.MaxValue;
					double ymin = System.Double.MaxValue;
					double xmax = System.Double.MinValue;
					double ymax = System.Double.MinValue;
					{
						REE enumerator = component.OS();
						enumerator.G();
						while (enumerator.O)
						{
							FQE nodeLayout = graph.IC((KSE) enumerator.RE);
							xmin = System.Math.Min(xmin, nodeLayout.R);
							ymin = System.Math.Min(ymin, nodeLayout.K);
							xmax = System.Math.Max(xmax, nodeLayout.R + nodeLayout.F);
							ymax = System.Math.Max(ymax, nodeLayout.K + nodeLayout.V);
							enumerator.G();
						}
					}
					{
						YBE enumerator = subset.DS();
						while (enumerator.O)
						{
							NQE lines = graph.ZC((ABE) enumerator.PE);
							for (int i2 = 0; i2 < lines.T(); i2++)
							{
								RY p = lines.R(i2);
								xmin = System.Math.Min(xmin, p.S);
								ymin = System.Math.Min(ymin, p.P);
								xmax = System.Math.Max(xmax, p.S);
								ymax = System.Math.Max(ymax, p.P);
							}
							
							enumerator.G();
						}
					}
					
					KSE node = graph.IE();
					nodeMap.M(node);
					FQE layout = graph.IC(node);
					// The package node stands in for the whole tree, so it takes the size of the
					// tree's box, including edge bends.
					layout.Z(xmax - xmin, ymax - ymin);
					layout.I(hull.S, hull.P);
					
					// This edge links the tree's first node to its package node. Its final
					// geometry tells which way the tree must be mirrored when it is restored.
					ABE edge = graph.ZE(component.GS(), node);
					helper.J(component);
					helper.K();
					
					IYC.PackageData datas = new PackageData();
					datas.Edge = edge;
					datas.Node = node;
					datas.Bounds = new JY.DY(xmin, ymin, xmax - xmin, ymax - ymin);
					datas.Nodes = component;
					datas.Edges = treeEdges[i];
					packages.M(datas);
				}
			}
			helper.Q();
			
			// restore layout
			for (int i = 0; i < packages.Count; i++)
			{
				PackageData datas = (PackageData) packages.NS(i);
				REE enumerator = datas.Nodes.OS();
				enumerator.G();
				while (enumerator.O)
				{
					helper.J(enumerator.RE);
					enumerator.G();
				}
			}
			// The component layouter only sees the package nodes through this filter, which is
			// registered under QR.
			OBE filter = new PackageNodeFilter(nodeMap);
			RFE(graph, filter);
			helper.Q();
			
			int dirx = 0;
			int diry = 0;
			
			// restore layout of the trees 
			for (int i = 0; i < packages.Count; i++)
			{
				PackageData datas = (PackageData) packages.NS(i);
				// Read before any tree geometry is rewritten, so the package edge's target offset
				// can be handed to the tree edge replacing it at 359.
				RY edgeBendOffset2 = graph.ZC(datas.Edge).I;
				
				bool portAtSourceIsOriented = false;
				NQE lines = graph.ZC(datas.Edge);
				if (lines.T() > 0)
				{
					RY p = graph.YN(datas.Edge);
					RY p2 = lines.R(0);
					// True when the package edge leaves its source mostly horizontally. This picks
					// which coordinate of the inserted bend is taken from the source port.
					portAtSourceIsOriented = System.Math.Abs(p.S - p2.S) > System.Math.Abs(p.P - p2.P);
				}
				else
				{
					RY p = graph.YN(datas.Edge);
					RY p2 = graph.ON(datas.Edge);
					portAtSourceIsOriented = System.Math.Abs(p.S - p2.S) > System.Math.Abs(p.P - p2.P);
				}
				
				KSE node = datas.Node;
				FQE nodeLayout = graph.IC(node);
				double minx = datas.Bounds.LE;
				double miny = datas.Bounds.TE;
				double centerX = nodeLayout.R + (graph.ON(datas.Edge).S < graph.YN(datas.Edge).S ? nodeLayout.F : 0);
				double centerY = nodeLayout.K + (graph.ON(datas.Edge).P < graph.YN(datas.Edge).P ? nodeLayout.V : 0);
				
				REE enumerator = datas.Nodes.OS();
				
				// The tree is mirrored in x when the package edge's target point lies left of its
				// source point. The same test on y decides vertical mirroring.
				bool isDirectionSwiched = graph.ON(datas.Edge).S < graph.YN(datas.Edge).S;
				bool isStep2Required = graph.ON(datas.Edge).P < graph.YN(datas.Edge).P;
				// Each tree votes with its node count for whether its package ended up mirrored in
				// x or y. A negative total means most nodes were mirrored, and the FFE pass below
				// then flips the whole drawing back.
				dirx += (isDirectionSwiched?- datas.Nodes.Count:datas.Nodes.Count);
				diry += (isStep2Required?- datas.Nodes.Count:datas.Nodes.Count);
				
				enumerator.G();
				while (enumerator.O)
				{
					KSE packageNode = (KSE) enumerator.RE;
					FQE packageNodeLayout = graph.IC(packageNode);
					
					double packageCenterX = packageNodeLayout.R + packageNodeLayout.F / 2;
					double packageCenterY = packageNodeLayout.K + packageNodeLayout.V / 2;
					
					if (isDirectionSwiched)
					{
						// Offsets are measured from the tree's original bounding-box corner and
						// applied from the package node's matching corner (its far side when
						// mirrored). Example: minx 10, centerX 200,
						// node center 40 gives 230, or 170 when mirrored.
						packageCenterX = centerX - (packageCenterX - minx);
					}
					else
					{
						packageCenterX = centerX + (packageCenterX - minx);
					}
					if (isStep2Required)
					{
						packageCenterY = centerY - (packageCenterY - miny);
					}
					else
					{
						packageCenterY = centerY + (packageCenterY - miny);
					}
					packageNodeLayout.I(packageCenterX - packageNodeLayout.F / 2, packageCenterY - packageNodeLayout.V / 2);
					
					enumerator.G();
				}
				
				DBE pathBends = new IES(6);
				YBE barrenEnds = datas.Edges.DS();
				while (barrenEnds.O)
				{
					
					pathBends.Clear();
					{
						ABE edge = (ABE) barrenEnds.PE;
						NQE pathGeometry = graph.ZC(edge);
						pathBends.Clear();
						{
							for (int i2 = 0; i2 < pathGeometry.T(); i2++)
							{
								RY p = pathGeometry.R(i2);
								double pX = p.S;
								double pY = p.P;
								
								if (isDirectionSwiched)
								{
									pX = centerX - (pX - minx);
								}
								else
								{
									pX = centerX + (pX - minx);
								}
								if (isStep2Required)
								{
									pY = centerY - (pY - miny);
								}
								else
								{
									pY = centerY + (pY - miny);
								}
								
								pathBends.M(new RY(pX, pY));
							}
						}
						pathGeometry.V();
						
						for (int i2 = 0; i2 < pathBends.Count; i2++)
						{
							RY p = (RY) pathBends.NS(i2);
							pathGeometry.F(p.S, p.P);
						}
						// Edges leaving the component's first node take over the package edge's
						// end. The target offset is copied, and a bend is added so the first
						// segment leaves the source along the axis the package edge used.
						if (barrenEnds.PE.O == datas.Nodes.GS())
						{
							RY p = pathGeometry.Z;
							// Source ports are relative offsets, so mirroring the tree means
							// negating them along each mirrored axis.
							pathGeometry.Z = new RY((isDirectionSwiched?- p.S:p.S), (isStep2Required?- p.P:p.P));
							pathGeometry.I = edgeBendOffset2;
							
							RY srp = graph.YN(barrenEnds.PE);
							RY fp = (pathGeometry.T() > 0?pathGeometry.R(0):graph.ON(barrenEnds.PE));
							MBE path = graph.VN(barrenEnds.PE);
							if (portAtSourceIsOriented)
							{
								path.V(new RY(fp.S, srp.P));
							}
							else
							{
								path.V(new RY(srp.S, fp.P));
							}
							graph.QN(barrenEnds.PE, path);
						}
						else
						{
							RY p = pathGeometry.I;
							pathGeometry.I = new RY((isDirectionSwiched?- p.S:p.S), (isStep2Required?- p.P:p.P));
						}
						
						barrenEnds.G();
					}
				}
				
				graph.QE(datas.Node);
			}
			
			if (FFE)
			{
				// restore original placement
				if ((dirx < 0) || diry < 0)
				{
					REE nIt = graph.IS();
					while (nIt.O)
					{
						KSE node = nIt.RE;
						FQE layout = graph.IC(node);
						if (dirx < 0)
						{
							// Mirroring about x = 0 needs -x - width, so the box's right edge
							// becomes its new left edge. Example: x 10, width 30 gives -40.
							layout.I(- layout.R - layout.F, layout.K);
						}
						if (diry < 0)
						{
							layout.I(layout.R, - layout.K - layout.V);
						}
						YBE edges = node.JE();
						while (edges.O)
						{
							ABE edge = (ABE) edges.PE;
							NQE geometry = graph.ZC(edge);
							RY p = geometry.I;
							// Ports and bends are mirrored on the same axes as the nodes, so edges
							// stay attached.
							geometry.I = new RY((dirx < 0?- p.S:p.S), (diry < 0?- p.P:p.P));
							p = geometry.Z;
							geometry.Z = new RY((dirx < 0?- p.S:p.S), (diry < 0?- p.P:p.P));
							
							MBE path = graph.VN(edge);
							{
								for (QEE cell = path.LE; cell != null; cell = cell.T())
								{
									RY p2 = (RY) cell.K;
									cell.K = new RY((dirx < 0?- p2.S:p2.S), (diry < 0?- p2.P:p2.P));
								}
							}
							
							graph.QN(edge, path);
							edges.G();
						}
						nIt.G();
					}
				}
			}
			// The list is cleared so the PackageData entries do not hold graph elements after the
			// call.
			packages.Clear();
		}
		
		/// <summary> Calls the layout algorithm returned by <code>AV</code> on the graph
		/// while the given data provider is registered that marks the package nodes.
		/// </summary>
		protected virtual void  RFE(FZE subGraph, OBE nodeMap)
		{
			YCE tla = AV;
			// The key is removed again after layout, so the provider is only visible during this
			// call.
			subGraph.LC(QR, nodeMap);
			
			tla.PF(subGraph);
			
			subGraph.TC(QR);
		}
		internal sealed class PackageData
		{

			public KSE Node;
			public ABE Edge;
			public JY Bounds;
			public VSE Nodes;
			public UBE Edges;
		}
		internal sealed class PackageNodeFilter:OBE
		{
			internal PackageNodeFilter(QVC map)
			{
				nodes = map;
			}
			/// <summary>
			/// Only the boolean query is supported; the other accessors throw.
			/// </summary>
			public object Q(System.Object node)
			{
				throw new System.NotSupportedException("Objects not supported!");
			}
			public bool M(System.Object node)
			{
				return nodes.Contains(node);
			}
			public double D(System.Object node)
			{
				throw new System.NotSupportedException("doubles not supported!");
			}
			public int J(System.Object node)
			{
				throw new System.NotSupportedException("ints not supported!");
			}
			
			private QVC nodes;
		}
		private YCE componentLayouter;
        private YCE treeLayouter;

		/// <summary> Whether or not the original orientation of the trees is restored.
		/// <p>
		/// The default value is <code>false</code>
		/// </p>
		/// 
		/// </summary>
		private bool preserveGeometry;
	}
}
