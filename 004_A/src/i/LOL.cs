/*
 * Pulls a node toward each neighbor along its edges, scaled by the edge length that the layout
 * reports through am().
 */
using zaldaNia.jalsaTro.Algorithms;
namespace i
{
	internal sealed class LOL : LNU
	{
		private int exponent = 1;
		public int a()
		{
			return exponent;
		}
		public void a(int value)
		{
			exponent = value;
		}
		public LNB kk(LNO node, LNg context, LNM force)
		{
			NF current = node.h8();
			LNB position = node.h0();
			force.QT();
			NL edges = current.z();
			while (edges.D)
			{
				Lz edge = edges.Y;
				NF other = edge.C(current);
				// Self-loops and near-coincident endpoints add nothing. Each skip still calls Ph
				// so the edge cursor moves on.
				if ((object)other == (object)current)
				{
					edges.Ph();
					continue;
				}
				LBI layout = context.d();
				LNO otherLayout = layout.Ya(other);
				double length = layout.uh(edge).am();
				LNB otherPosition = otherLayout.h0();
				double dx = otherPosition.ex() - position.ex();
				double dy = otherPosition.ez() - position.ez();
				double dz = otherPosition.e1() - position.e1();
				double distance = eT.i(dx * dx + dy * dy + dz * dz, '̷', 874);
				if (distance < 0.001)
				{
					edges.Ph();
					continue;
				}
				// A zero length becomes 0.001 so the strengths below stay finite.
				if (length == 0.0)
				{
					length = 0.001;
				}
				double strength;
				// Strength multiplies the offset, so the pull has size distance / length for
				// exponent 1 and distance² / length² for exponent 2. Length 10 at distance 20
				// gives 2 and 4.
				switch (exponent)
				{
					case 1:
						{
							strength = 1.0 / length;
							break;
						}
					case 2:
						{
							strength = distance / (length * length);
							break;
						}
					default:
						{
							strength = LBT.r(distance / length, exponent) / distance;
							break;
						}
				}
				force.kF(dx * strength, dy * strength, dz * strength);
				edges.Ph();
			}
			return force;
		}
	}
}
