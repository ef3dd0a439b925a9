/*
 * Lays out a rooted tree top-down. Children are sorted first, then subtree contours are built
 * bottom-up to find each child's horizontal shift relative to its parent. x coordinates are
 * assigned from the root down by adding those shifts, and y coordinates come from depth layers.
 * Ports and extra bends follow from the portAssignment and edgeRoutingStyle settings. gv throws
 * unless gp accepts the graph; it borrows a node map from SP for the contours and returns it
 * through SF at the end.
 */
using System.Collections;

using zaldaNia.jalsaTro.Algorithms;
using AB;
using AIj;
using AIA;
using AIc;
using AcV;
using AcP;
using Zk;
using Zw;
using AXh;
using AXV;
using AXM;

namespace E
{
	internal sealed partial class Auj: vL
	{
		private xx tree=null;
		private hY graph=null;
		private System.Collections.IComparer comparer=new Auh();
		private Yv contourMap=null;
		/// <summary>
		/// 0 leaves edges unchanged; 1 adds two bends to every outgoing edge of a node that has
		/// more than one outgoing edge.
		/// </summary>
		private int edgeRoutingStyle=0;
		/// <summary>
		/// 0 leaves ports unchanged. 1 puts the source port at the bottom centre and the target
		/// port at the top centre. 2 spreads a node's outgoing ports evenly along its bottom.
		/// </summary>
		private int portAssignment=0;
		/// <summary>
		/// Target clearance between facing edges of neighbouring subtrees.
		/// </summary>
		private double minNodeDistance=20;
		/// <summary>
		/// Vertical gap between one layer's bottom and the next layer's top.
		/// </summary>
		private double layerDistance=40;

		public System.Collections.IComparer f()
		{
			return comparer;
		}
		public void a(System.Collections.IComparer g)
		{
			comparer=g;
		}
		public int e()
		{
			return portAssignment;
		}
		public void a(int g)
		{
			portAssignment=g;
		}
		public int c()
		{
			return edgeRoutingStyle;
		}
		public void b(int g)
		{
			edgeRoutingStyle=g;
		}
		public double d()
		{
			return minNodeDistance;
		}
		public void a(double g)
		{
			minNodeDistance=g;
		}
		public double b()
		{
			return layerDistance;
		}
		public void b(double g)
		{
			layerDistance=g;
		}

		public override bool gp(hY g)
		{
			return QR.U((zaldaNia.jalsaTro.Algorithms.Graph)g);
		}
		public override void gv(hY g)
		{
			if(!gp(g))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			YW reversedEdges=QR.o(g);
			graph=g;
			tree=new xx(g);
			Fz.c(g);
			contourMap=g.SP();

			// The order matters: contours need the sorted child order, and x placement reads the
			// shifts those contours store.
			if(!((zaldaNia.jalsaTro.Algorithms.Graph)g).U)
			{
				SortChildren();
				YG root=tree.b();
				ComputeContours(root);
				AssignXCoordinates(tree);
				AssignLayerCoordinates(tree);
			}
			// Edges collected by QR.o before layout are handed to g.o one by one afterwards.
			while(!reversedEdges.O)
			{
				Az edge=reversedEdges.t();
				Fz.j(g.Ma(edge));
				g.o(edge);
			}
			g.SF(contourMap);
		}
		private void SortChildren()
		{
			// A null comparer keeps the existing child order.
			if(comparer!=null)
			{
				Yu nodes=graph.SK();
				while(nodes.r)
				{
					nodes.y.y(comparer);
					nodes.v();
				}
			}
		}
		private void AssignLayerCoordinates(xx g)
		{
			AI[] layers=CollectLayers(g);
			double[] layerHeights=new double[layers.Length];
			int q=0;
			while(q<layers.Length)
			{
				AI layer=layers[q];
				double maxHeight=0;

				Av nodes=layer.g();
				while(nodes.r)
				{
					YG node=(YG)nodes.P;
					maxHeight=AYj.o(maxHeight, graph.m(node), 872, 806);
					nodes.v();
				}
				layerHeights[q]=maxHeight;
				q++;
			}

			// With heights 30 and 50 and distance 40, layer 0 spans 0 to 30 with its centre at 15,
			// and layer 1 spans 70 to 120 with its centre at 95.
			double layerBottom=-layerDistance;
			for(int z=0;z<layers.Length;z++)
			{
				layerBottom+=layerDistance+layerHeights[z];
				Av nodes=layers[z].g();
				while(nodes.r)
				{
					YG node=(YG)nodes.P;
					graph.l(node, graph.c(node), layerBottom-layerHeights[z]/2);
					nodes.v();
				}
			}

			if(portAssignment==1)
			{
				Yo edges=graph.SS();
				while(edges.r)
				{
					Az edge=edges.l;
					FE sourceBox=graph.Mv(edge.m);
					graph.W(edge, new Ah(0, sourceBox.c/2));
					FE targetBox=graph.Mv(edge.N);
					graph.A(edge, new Ah(0, -targetBox.c/2));
					edges.v();
				}
			}
			else if(portAssignment==2)
			{
				Yu nodes=graph.SK();
				while(nodes.r)
				{
					YG node=nodes.y;
					if(node.E>0)
					{
						// For width 60 and 3 edges, step is 20, giving ports at -20, 0 and 20.
						double step=graph.A(node)/node.E;
						double portX=-graph.A(node)/2+step/2;
						Az edge=node.U;
						while(edge!=null)
						{
							graph.W(edge, new Ah(portX, graph.m(node)/2));
							graph.A(edge, new Ah(0, -graph.m(edge.N)/2));
							portX+=step;
							edge=edge.J;
						}
					}
					nodes.v();
				}
			}

			if(edgeRoutingStyle==1)
			{
				layerBottom=layerHeights[0];
				for(int al=0;al<layers.Length-1;al++)
				{
					// Bends sit layerDistance/2.5 above the next layer's top, which is 16 for the
					// default of 40.
					double nextLayerTop=layerBottom+layerDistance;
					Av nodes=layers[al].g();
					while(nodes.r)
					{
						YG node=(YG)nodes.P;
						if(node.E>1)
						{
							Yo edges=node.OO();
							while(edges.r)
							{
								AI points=graph.D(edges.l);
								points.Add(new Ah(graph.cE(edges.l).W, nextLayerTop-layerDistance/2.5));
								points.Add(new Ah(graph.cO(edges.l).W, nextLayerTop-layerDistance/2.5));
								graph.Y(edges.l, points);
								edges.v();
							}
						}
						nodes.v();
					}
					layerBottom=nextLayerTop+layerHeights[al+1];
				}
			}
		}
		private AI[] CollectLayers(xx g)
		{
			// One list per depth. A preorder walk keeps siblings in sorted order within each
			// layer.
			AI[] layers=new AI[g.c()];
			for(int i=0;i<layers.Length;i++)
			{
				layers[i]=new AI();
			}
			g.b();
			AddToLayers(g.b(), 0, layers);
			return layers;
		}
		private void AddToLayers(YG node, int depth, AI[] layers)
		{
			layers[depth].m(node);
			for(Yu children=node.ON();children.r;children.v())
			{
				AddToLayers(children.y, depth+1, layers);
			}
		}
		private void AssignXCoordinates(xx g)
		{
			YG root=g.b();
			// The root is placed at x 0 and keeps its current y.
			graph.l(root, 0, graph.j(root));
			PlaceChildren(root);
		}
		private void PlaceChildren(YG parent)
		{
			for(Yu children=parent.ON();children.r;children.v())
			{
				YG child=children.y;
				SpC contour=(SpC)contourMap.E(child);

				// Shift is relative to the parent, so positions accumulate from the root down.
				graph.l(child, graph.c(parent)+contour.Shift, graph.j(child));
				PlaceChildren(child);
			}
		}
		/// <summary>
		/// A contour is a pair of lists, left (A) and right (clt), with one segment per depth. A
		/// leaf gets one segment of half its width on each side.
		/// </summary>
		private void ComputeContours(YG node)
		{
			if(tree.B(node))
			{
				contourMap.v(node, new SpC(this, node));
				return;
			}
			Yu children=node.ON();
			YG child=children.y;
			children.v();
			ComputeContours(child);
			SpC childContour=(SpC)contourMap.E(child);
			// The node reuses the first child's lists rather than copying them, so changes to
			// result also change that child's contour.
			SpC result=new SpC(this, childContour.A, childContour.clt, 0);
			// With a single child there is no shift; the child's Shift stays 0, which places it
			// straight under the parent.
			if(!children.r)
			{
				result.A.h(new Segment(graph.A(node)/2, 0));
				result.clt.h(new Segment(graph.A(node)/2, 0));
				contourMap.v(node, result);
				return;
			}
			while(children.r)
			{
				child=children.y;
				children.v();
				ComputeContours(child);
				childContour=(SpC)contourMap.E(child);
				Av right=result.clt.g();
				Av left=childContour.A.g();

				double minGap=int.MaxValue;
				double leftSum=0;
				double rightSum=0;
				while(right.r && left.r)
				{
					Segment rightSegment=(Segment)right.P;
					right.v();
					Segment leftSegment=(Segment)left.P;
					left.v();
					rightSum+=rightSegment.Offset;
					leftSum+=leftSegment.Offset;
					// Offsets summed along a contour give positions relative to the first child.
					// Example: hw 20 against hw 30 at offset 0 gives a gap of -50, so Shift is
					// 20+50=70, which leaves 20 between the two edges.
					minGap=Ajd.U(minGap, leftSum-rightSum-rightSegment.HalfWidth-leftSegment.HalfWidth, '\u025A', '\u021C');
				}
				childContour.Shift=minNodeDistance-minGap;
				leftSum+=childContour.Shift;
				Segment first=(Segment)childContour.clt.N;
				first.Offset=childContour.Shift;

				// Whichever contour runs deeper has its remaining segments appended to the other
				// side. The first appended offset is corrected so that summed positions stay
				// consistent.
				if(right.r)
				{
					double correction=rightSum-SumOffsets(childContour.clt);
					while(right.r)
					{
						Segment segment=(Segment)right.P;
						right.v();
						childContour.clt.m(new Segment(segment.HalfWidth, segment.Offset+correction));
						correction=0;
					}
				}
				else if(left.r)
				{
					double correction=leftSum-SumOffsets(result.A);
					while(left.r)
					{
						Segment segment=(Segment)left.P;
						left.v();
						result.A.m(new Segment(segment.HalfWidth, segment.Offset+correction));
						correction=0;
					}
				}
				// The latest child's right side becomes the combined right boundary.
				result.clt=childContour.clt;
			}
			contourMap.v(node, result);
			// Centres the parent between the first and last child; children at 0 and 70 become -35
			// and 35.
			double centering=-childContour.Shift/2;
			children=node.ON();
			while(children.r)
			{
				child=children.y;
				children.v();
				childContour=(SpC)contourMap.E(child);

				childContour.Shift+=centering;
				Segment segment=(Segment)childContour.clt.N;
				segment.Offset+=centering;

				segment=(Segment)childContour.A.N;
				segment.Offset+=centering;
			}
			// The node's own segment goes on top of both lists, so the next offsets are relative
			// to the node.
			result.A.h(new Segment(graph.A(node)/2, 0));
			result.clt.h(new Segment(graph.A(node)/2, 0));
		}
		/// <summary>
		/// Gives the position of the contour's deepest segment relative to its start.
		/// </summary>
		private double SumOffsets(AI contour)
		{
			double sum=0;
			Av segments=contour.g();
			while(segments.r)
			{
				Segment segment=(Segment)segments.P;
				sum+=segment.Offset;
				segments.v();
			}
			return sum;
		}


		internal sealed class Segment
		{
			internal double HalfWidth;
			/// <summary>
			/// Horizontal offset from the segment one level above.
			/// </summary>
			internal double Offset;
			internal Segment(double halfWidth, double offset)
			{
				HalfWidth=halfWidth;
				Offset=offset;
			}
			public override string ToString()
			{
				return "{offset:" + Offset + " hw:" + HalfWidth + "}";
			}
		}

		internal sealed partial class SpC
		{
			/// <summary>
			/// Child x minus parent x once the contour is finished.
			/// </summary>
			internal double Shift;
			private readonly Auj owner;
			internal SpC(Auj layouter):this(layouter, new AI(), new AI(), 0)
			{
			}
			internal SpC(Auj layouter, YG node):this(layouter)
			{
				Segment segment=new Segment(owner.graph.A(node)/2, 0);
				A.h(segment);
				segment=new Segment(owner.graph.A(node)/2, 0);
				clt.h(segment);
			}
			internal SpC(Auj layouter, AI left, AI right, double shift)
			{
				owner=layouter;
				A=left;
				clt=right;
				Shift=shift;
			}
			public override string ToString()
			{
				return "offset=" + Shift;
			}
		}
	}
	public partial class Auh: System.Collections.IComparer, Sq
	{
	}
}
