/*
 * Moves node rectangles toward centers held in per-node info from the layouter. When the graph is
 * a wC, nodes come from its E set and rectangles from its b; otherwise both come from the graph
 * itself. NiO puts each center on its target in one pass. Niu moves each center part of the way
 * along the direction to its target and returns the largest step it took.
 */
using System;



namespace S
{
	internal abstract class DKT
	{
		protected DeI F;
		protected KX A;

		/// <summary>
		/// Both references are required, and a null one throws ArgumentException before any field
		/// is set.
		/// </summary>
		protected DKT(DeI layouter, KX graph)
		{
			if (graph == null)
			{
				throw new System.ArgumentException("LayoutGraph must not be null");
			}
			if (layouter == null)
			{
				throw new System.ArgumentException("Layouter must not be null");
			}
			F = layouter;
			A = graph;
		}

		public sealed class NiO:DKT
		{
			public NiO(DeI layouter, KX graph):base(layouter, graph)
			{
			}
			public void E()
			{
				uL layout;
				ez nodes;
				if (!(A is wC))
				{
					nodes = A.Ow();
					layout = A;
				}
				else
				{
					Rz nodeSet = ((wC) A).E;
					layout = ((wC) A).b;
					nodes = nodeSet.Ow();
				}
				for (;nodes.L;)
				{
					object node = nodes.e();
					DDj info = F.a(node);
					if (info == null)
					{
						continue;
					}
					RR rect = layout.Oh(node);
					double height = rect.N;
					double width = rect.h;
					// rect.k takes the top-left corner, so half the size is subtracted: a 10 by 4
					// rectangle with target (20, 30) goes to (15, 28).
					rect.k(info.h1() - width / 2, info.h2() - height / 2);
				}
			}
		}

		public sealed class Niu:DKT
		{
			public Niu(DeI layouter, KX graph):base(layouter, graph)
			{
			}
			public double E(double maxDistance, double factor)
			{
				DDj info;
				ez nodes;
				if (!(A is wC))
				{
					nodes = A.Ow();
				}
				else
				{
					Rz nodeSet = ((wC) A).E;
					nodes = nodeSet.Ow();
				}
				double maxMove = 0.0D;
				for (;nodes.L;)
				{
					uL layout;
					if (!(A is wC))
					{
						layout = A;
					}
					else
					{
						layout = ((wC) A).b;
					}
					object node = nodes.e();
					info = F.a(node);
					if (info == null)
					{
						continue;
					}
					RR rect = layout.Oh(node);
					double centerX = rect.A + rect.h / 2.0D;
					double centerY = rect.L + rect.N / 2.0D;
					double targetX = info.h1();
					double targetY = info.h2();
					double dx = targetX - centerX;
					double dy = targetY - centerY;
					double distance = aL.S(dx * dx + dy * dy, 552, 588);
					// Nodes whose computed distance is 1.5 or less are left where they are.
					if (distance > 1.5D)
					{
						double step = DXH.S(maxDistance, distance * factor, 'ŷ', 370);
						maxMove = PR.x(maxMove, step, 827, 861);
						double newX = centerX + step * dx / distance - rect.h / 2.0D;
						double newY = centerY + step * dy / distance - rect.N / 2.0D;
						rect.k(newX, newY);
					}
				}
				return maxMove;
			}
		}

	}

}
