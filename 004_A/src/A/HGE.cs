/*
 * Runs a wrapped layouter on only one region of a large graph. BCE finds the edge router in the
 * chain of wrapped layouters, and SCE decides whether the restriction applies. PF then gathers the
 * nodes touched by the router's selection and grows their bounding box. It hands the edges outside
 * the box to a hider, along with outside nodes that no kept edge touches, and frames the box with
 * four temporary border nodes before running the core layouter. The border nodes are deleted after
 * the layout, and the hider is called last.
 */
using System;
namespace A
{
	public class HGE:JG
	{
		virtual public int TNE
		{
			get
			{
				return threshold;
			}
			
			set
			{
				threshold = value;
			}
			
		}
		/// <summary>
		/// Default limit for the sum of graph.XE and graph.ES; below it PF runs the core layouter
		/// on the whole graph.
		/// </summary>
		private int threshold = 200;
		
		public HGE(YCE coreLayouter)
		{
			AV = coreLayouter;
		}
		
		public override bool RF(FZE graph)
		{
			return AV.RF(graph);
		}
		
		public override void PF(FZE graph)
		{
			MYE router = BCE();
			if (router == null)
				throw new InvalidOperationException("No OrthogonalEdgeRouter in coreLayouter");
			if (!SCE(graph, router))
			{
				AV.PF(graph);
				return ;
			}
			
			VSE affectedNodes = new VSE();
			// In one mode the affected nodes are each selected node plus every neighbour; in the
			// other they are both end nodes of each selected edge. With any other mode, or with a
			// null selection, the set stays empty.
			if (router.MF == POE.L)
			{
				OBE selection = graph.RE(router.DF);
				if (selection != null)
				{
					REE nodes = graph.IS();
					while (nodes.O)
					{
						KSE node = nodes.RE;
						if (selection.M(node))
						{
							affectedNodes.M(node);
							REE neighbors = node.HE();
							while (neighbors.O)
							{
								affectedNodes.M(neighbors.RE);
								neighbors.G();
							}
						}
						
						nodes.G();
					}
				}
			}
			else if (router.MF == POE.P)
			{
				OBE selection = graph.RE(router.FT);
				if (selection != null)
				{
					YBE edges = graph.ZS();
					while (edges.O)
					{
						ABE edge = edges.PE;
						if (selection.M(edge))
						{
							affectedNodes.M(edge.O);
							affectedNodes.M(edge.G);
						}
						
						edges.G();
					}
				}
			}
			
			JY bounds = EJE.PE(graph, affectedNodes.OS());
			// The margin is at least 50 and is added on every side. For example, router.ISE 4
			// gives max(20, 50) = 50, while ISE 20 gives 100.
			double margin = System.Math.Max(5 * router.ISE, 50);
			bounds.V(bounds.O - margin, bounds.G - margin, bounds.W + 2 * margin, bounds.BE + 2 * margin);
			KDC hider = new KDC(graph);
			QVC keptNodes = new IAC();
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				// Edges failing EJE.WE against the grown box go to the hider. A kept edge pins
				// both its end nodes, so they survive the node pass below even if their boxes lie
				// outside.
				if (!EJE.WE(graph, edge, bounds))
				{
					hider.J(edge);
				}
				else
				{
					keptNodes.M(edge.O);
					keptNodes.M(edge.G);
				}
				edgeCursor.G();
			}
			
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				FQE box = graph.JC(node);
				if (!bounds.H(box.R, box.K, box.F, box.V) && !keptNodes.Contains(node))
				{
					hider.J(node);
				}
				nodeCursor.G();
			}
			
			// Four bars, each 10 thick and 20 longer than its side, so the corners close. For
			// example, the left bar is 10 by BE+20 and is placed at (O-10, G-10).
			KSE leftBorder = graph.IE();
			graph.TN(leftBorder, 10, 20 + bounds.BE);
			graph.RN(leftBorder, bounds.O - 10, bounds.G - 10);
			KSE rightBorder = graph.IE();
			graph.TN(rightBorder, 10, 20 + bounds.BE);
			graph.RN(rightBorder, bounds.O + bounds.W, bounds.G - 10);
			KSE topBorder = graph.IE();
			graph.TN(topBorder, 20 + bounds.W, 10);
			graph.RN(topBorder, bounds.O - 10, bounds.G - 10);
			KSE bottomBorder = graph.IE();
			graph.TN(bottomBorder, 20 + bounds.W, 10);
			graph.RN(bottomBorder, bounds.O - 10, bounds.G + bounds.BE);
			AV.PF(graph);
			graph.QE(leftBorder);
			graph.QE(rightBorder);
			graph.QE(topBorder);
			graph.QE(bottomBorder);
			
			// Runs only after the core layout and after the four border nodes are deleted.
			hider.Q();
		}
		
		internal virtual MYE BCE()
		{
			YCE layouter = AV;
			// Descends through EZE wrappers via their AV until one is an MYE. Returns null if the
			// chain ends first, which PF turns into an exception.
			while (layouter is EZE)
			{
				if (layouter is MYE)
					return (MYE) layouter;
				layouter = ((EZE) layouter).AV;
			}
			
			return null;
		}
		
		internal virtual bool SCE(FZE graph, MYE router)
		{
			// Router mode POE.S, or a graph below TNE, means no restriction.
			if (router.MF == POE.S)
				return false;
			if (graph.XE + graph.ES < TNE)
				return false;
			return true;
		}
	}
}
