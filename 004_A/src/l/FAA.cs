using l;

namespace l
{
	/// <summary>
	/// Node force model that mimics the behavior of electrical charges. The repulsive force between two nodes
	/// is inversely proportional to the distance between their borders to the power of the configured exponent.
	/// </summary>
	internal sealed class FAA : FYh
	{
		private int exponent = 2;

		/// <summary>
		/// Getter method for the exponent of the force.
		/// </summary>
		public int a()
		{
			return exponent;
		}

		/// <summary>
		/// Setter method for the exponent of the force.
		/// </summary>
		public void a(int value)
		{
			exponent = value;
		}

		public FYW YY(FYJ info, FYY context, FYt force)
		{
			uA node = info.h8();
			FYW position = info.h0();
			Fcn nodeInfos = context.d();
			double radius = info.ia();
			uY nodes = nodeInfos.@do().OF();
			while (nodes.l)
			{
				uA other = nodes.t;
				if (other == node)
				{
					nodes.D();
					continue;
				}
				FYJ otherInfo = nodeInfos.DL(other);
				if (otherInfo.hx())
				{
					nodes.D();
					continue;
				}
				FYW otherPosition = otherInfo.h0();
				double dx = position.ex() - otherPosition.ex();
				double dy = position.ez() - otherPosition.ez();
				double dz = position.e1() - otherPosition.e1();
				// Coincident nodes give no direction to push along, so they contribute no force
				// instead of dividing by zero.
				double distance = Feg.J(dx * dx + dy * dy + dz * dz, 'Ǣ', 385);
				if (distance == 0)
				{
					nodes.D();
					continue;
				}
				double otherRadius = otherInfo.ia();
				// The border gap is clamped to at least 0.001 so overlapping or touching nodes get
				// a large but finite force.
				double gap = Fxi.K(distance - (radius + otherRadius), 0.001, 119, '{');
				double constant = context.b();
				double factor;
				// Exponents 1 and 2 are spelled out; the general power path gives the same result,
				// e.g. for 2 it is (c/gap)^2/distance.
				switch (exponent)
				{
					case 1:
						factor = constant / (gap * distance);
						break;
					case 2:
						factor = constant * constant / (gap * gap * distance);
						break;
					default:
						factor = Fcl.H(constant / gap, exponent) / distance;
						break;
				}
				// Dividing by distance in the factor normalises dx, dy, dz, so the force points
				// from the other node to this one with magnitude (c/gap)^exponent.
				force.Yh(dx * factor, dy * factor, dz * factor);
				nodes.D();
			}
			return force;
		}
	}
}
