/*
 * Runs the wrapped layouter if there is one. It then pulls any edge end point that lies outside
 * its node's box back onto the box border, and writes each edge's path back to the graph.
 */
namespace A
{
	public class UGE:JG
	{
		public UGE()
		{
		}
		
		public override bool RF(FZE graph)
		{
			YCE coreLayouter = AV;
			// With no core layouter, every graph is accepted.
			return (coreLayouter == null) || coreLayouter.RF(graph);
		}
		
		public override void PF(FZE graph)
		{
			YCE coreLayouter = AV;
			if (coreLayouter != null)
			{
				coreLayouter.PF(graph);
			}
			
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				YBE edges = node.ME();
				while (edges.O)
				{
					ABE edge = edges.PE;
					MBE path = graph.IN(edge);
					// A self-loop matches both checks, so both of its ends are clamped.
					if (edge.O == node)
					{
						QEE first = path.TC(0);
						RY point = (RY) first.K;
						FQE box = graph.IC(node);
						if (!(point.R >= box.K && point.R <= box.K + box.V && point.T >= box.R && point.T <= box.R + box.F))
						{
							ClampToBox(box, first);
						}
					}
					
					if (edge.G == node)
					{
						QEE last = path.TC(path.Count - 1);
						RY point = (RY) last.K;
						FQE box = graph.IC(node);
						if (!(point.R >= box.K && point.R <= box.K + box.V && point.T >= box.R && point.T <= box.R + box.F))
						{
							ClampToBox(box, last);
						}
					}
					
					// The path is written back even when no point changed.
					graph.ZN(edge, path);
					edges.G();
				}
				
				nodes.G();
			}
		}
		
		/// <summary>
		/// Clamps each coordinate into the box range in turn, with each check seeing the point as
		/// updated by the one before. For example, with box.K 0 and box.V 10, an R of -3 becomes 0
		/// and an R of 14 becomes 10.
		/// </summary>
		private void ClampToBox(FQE box, QEE cell)
		{
			RY point = (RY) cell.K;
			if (point.R < box.K)
			{
				point = new RY(point.S, box.K);
				cell.K = point;
			}
			
			if (point.T < box.R)
			{
				point = new RY(box.R, point.P);
				cell.K = point;
			}
			
			if (point.R > box.K + box.V)
			{
				point = new RY(point.S, box.K + box.V);
				cell.K = point;
			}
			
			if (point.T > box.R + box.F)
			{
				point = new RY(box.R + box.F, point.P);
				cell.K = point;
			}
		}
	}
}
