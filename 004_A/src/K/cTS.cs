/*
 * Sums a repulsion from every other node onto result, along the offset from that node to this one.
 * Nodes flagged by hx() and nodes at zero distance are skipped. gap is cHV.F of the surface
 * distance, which is the centre distance minus both radii, and 0.001.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	internal sealed class cTS : cNi
	{
		public int a()
		{
			return mode;
		}
		public void a(int value)
		{
			mode = value;
		}
		public cNf vv(cNl layout, cND context, cNA result)
		{
			Mi node = layout.h8();
			cNf position = layout.h0();
			cME model = context.d();
			double radius = layout.ia();
			Mr nodes = model.@do().Rs();
			while (nodes.o)
			{
				Mi other = nodes.A;
				if ((object) other == (object) node)
				{
					nodes.s();
					continue;
				}
				cNl otherLayout = model.Wg(other);
				if (otherLayout.hx())
				{
					nodes.s();
					continue;
				}
				cNf otherPosition = otherLayout.h0();
				double dx = position.ex() - otherPosition.ex();
				double dy = position.ez() - otherPosition.ez();
				double dz = position.e1() - otherPosition.e1();
				double distance = cHV.g(dx * dx + dy * dy + dz * dz, '\u0081', 212);
				if (distance == 0d)
				{
					nodes.s();
					continue;
				}
				double otherRadius = otherLayout.ia();
				double gap = cHV.F(distance - (radius + otherRadius), 0.001, 'ċ', 350);
				double preferred = context.b();
				double factor;
				// Example for the default mode 2: preferred 10, gap 5 and distance 8 give 100 /
				// (25 * 8) = 0.5.
				switch (mode)
				{
					case 1:
						factor = preferred / (gap * distance);
						break;
					case 2:
						factor = preferred * preferred / (gap * gap * distance);
						break;
					default:
						factor = cTb.X(preferred / gap, mode) / distance;
						break;
				}
				result.vs(dx * factor, dy * factor, dz * factor);
				nodes.s();
			}
			return result;
		}
		/// <summary>
		/// Modes 1 and 2 have closed forms; any other value goes through cTb.X with mode as its
		/// second argument.
		/// </summary>
		private int mode = 2;
		public cTS() : base()
		{
		}
	}
}
