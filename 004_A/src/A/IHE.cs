/*
 * Straightens edge paths in a graph by dropping bend points for which MU.T accepts the point and
 * its two neighbours; strictOrder also requires the point to lie between those neighbours. PF
 * builds each edge's source, bends and target into one path. It tests each consecutive triple on
 * raw coordinates and again on coordinates scaled by 10^precision and passed through MAC.I. An
 * edge is written back through QN only when something was removed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
namespace A
{
	public class IHE : JG
	{
		private bool strictOrder = false;
		private double precision = 2.0;

		public IHE()
		{
		}

		public override bool RF(FZE graph)
		{
			return (true);
		}

		public virtual double MX
		{
			get
			{
				return (precision);
			}
			set
			{
				precision = value;
			}
		}

		public virtual bool DX
		{
			get
			{
				return (strictOrder);
			}
			set
			{
				strictOrder = value;
			}
		}

		public override void PF(FZE graph)
		{
			TK(graph);
			YBE iterator = graph.ZS();
			while (iterator.O)
			{
				ABE edge = iterator.PE;
				NQE collection = graph.JC(edge);
				// Edges without bends are skipped; with at least one bend, source, bends and
				// target give the three or more cells the triple walk needs.
				if (collection.T() >= 1)
				{
					MBE path = new MBE();
					path.M(graph.YN(edge));
					int counter = 0;
					while (counter < collection.T())
					{
						path.M(collection.R(counter));
						++counter;
					}
					path.M(graph.ON(edge));
					int pathSize = path.Count;
					QEE previousCell = path.LE;
					RY previousPoint = (RY)(previousCell.K);
					QEE currentCell = previousCell.T();
					RY currentPoint = (RY)currentCell.K;
					QEE nextCell = currentCell.T();
					while (nextCell != null)
					{
						RY nextPoint = (RY)nextCell.K;
						QEE followingCell = nextCell.T();
						// When the middle is removed, previousCell stays put, so the next test
						// uses the last kept point; the two endpoints are never candidates.
						if (IsRemovable(previousPoint, currentPoint, nextPoint)
							|| IsRemovable(Round(previousPoint), Round(currentPoint), Round(nextPoint)))
						{
							path.ME(currentCell);
						}
						else
						{
							previousCell = currentCell;
							previousPoint = currentPoint;
						}
						currentCell = nextCell;
						currentPoint = nextPoint;
						nextCell = followingCell;
					}

					// The path is rewritten only if a cell was removed.
					if (pathSize != path.Count)
					{
						path.BE();
						path.NE();
						graph.QN(edge, path);
					}
				}
				iterator.G();
			}
		}

		private bool IsRemovable(RY first, RY middle, RY last)
		{
			if (MU.T(first, middle, last))
			{
				if (!strictOrder)
				{
					return (true);
				}
				return (IsBetween(first, middle, last));
			}
			return (false);
		}

		private bool IsBetween(RY first, RY middle, RY last)
		{
			// True when S and P each move monotonically across the three points, e.g. S values 1,
			// 2, 3 pass but 1, 3, 2 fail.
			return ((first.S > middle.S == middle.S > last.S) && (first.P > middle.P == middle.P > last.P));
		}

		private RY Round(RY point)
		{
			// With the default precision of 2.0, the factor is 100.
			double factor = System.Math.Pow(10, precision);
			double x = MAC.I(point.T * factor) / factor;
			double y = MAC.I(point.R * factor) / factor;

			return (new RY(x, y));
		}
	}
}
