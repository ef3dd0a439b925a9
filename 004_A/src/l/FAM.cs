/*
 * Keeps each label's bounds in step with the position the layouter reports for that label. TUO
 * snaps the bounds so that their center sits on the layout point. TUh moves the bounds toward that
 * point by a limited step and returns the largest step. Both take labels and bounds from a Kl's C
 * and R, or from the graph itself otherwise, and both skip labels that have no layout.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{

	internal abstract class FAM
	{
		protected Fcs cfv;
		protected uM u;

		protected FAM(Fcs layouter, uM graph)
		{
			if (graph == null)
			{
				throw new System.ArgumentException("LayoutGraph must not be null");
			}
			if (layouter == null)
			{
				throw new System.ArgumentException("Layouter must not be null");
			}
			cfv = layouter;
			u = graph;
		}

		public sealed class TUO:FAM
		{
			public TUO(Fcs layouter, uM graph):base(layouter, graph)
			{
			}

			public void N()
			{
				up labels;
				Ae boundsProvider;
				if (!(u is Kl))
				{
					labels = u.xe();
					boundsProvider = u;
				}
				else
				{
					Ai labelSource = ((Kl) u).C;
					boundsProvider = ((Kl) u).R;
					labels = labelSource.xe();
				}
				while (labels.J)
				{
					object label = labels.M();
					FYJ nodeLayout = cfv.a(label);
					if (nodeLayout == null)
					{
						continue;
					}
					YK bounds = boundsProvider.xS(label);
					double height = bounds.l;
					double width = bounds.Q;
					// The corner is the layout point minus half the size: a point (100, 50) with
					// width 40 and height 20 puts the corner at (80, 40).
					bounds.n(nodeLayout.h1() - width / 2, nodeLayout.h2() - height / 2);
				}
			}
		}

		public sealed class TUh:FAM
		{
			public TUh(Fcs layouter, uM graph):base(layouter, graph)
			{
			}

			public double J(double maxDistance, double factor)
			{
				up labels;
				Ae boundsProvider;
				if (!(u is Kl))
				{
					labels = u.xe();
					boundsProvider = u;
				}
				else
				{
					Ai labelSource = ((Kl) u).C;
					boundsProvider = ((Kl) u).R;
					labels = labelSource.xe();
				}
				double maxMoved = 0;
				while (labels.J)
				{
					object label = labels.M();
					FYJ nodeLayout = cfv.a(label);
					if (nodeLayout == null)
					{
						continue;
					}
					YK bounds = boundsProvider.xS(label);
					double centerX = bounds.J + bounds.Q / 2;
					double centerY = bounds.E + bounds.l / 2;
					double nodeX = nodeLayout.h1();
					double nodeY = nodeLayout.h2();
					double dx = nodeX - centerX;
					double dy = nodeY - centerY;
					double distance = Feg.J(dx * dx + dy * dy, '\u0358', 827);
					// Labels closer than 1.5 stay put. The negated test also skips a NaN distance
					// and keeps the divisions below away from zero.
					if (!(distance > 1.5))
					{
						continue;
					}
					double move = Fec.O(maxDistance, distance * factor, '\u00FF', 231);
					maxMoved = Fxi.K(maxMoved, move, 226, '\u00EE');
					// The new center lies move units from the old one along the unit direction
					// toward the layout point. Half the size is then subtracted to get the corner.
					double newX = centerX + move * dx / distance - bounds.Q / 2;
					double newY = centerY + move * dy / distance - bounds.l / 2;
					bounds.n(newX, newY);
				}
				return maxMoved;
			}
		}
	}
}
