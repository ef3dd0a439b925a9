/*
 * Runs K on the vertical, then the horizontal network. m stores each distance and throws once a
 * distance exceeds 100000, after storing it.
 */
using System;

namespace E
{
	internal sealed partial class Ahu:Ahn
	{
		public void bH(AhY layout, Anp verticalNetwork, Anp horizontalNetwork)
		{
			Yt.C(this, 3, "SSP Compaction");
			Yt.C(this, 3, "Vertical: ");
			K(verticalNetwork);
			Yt.C(this, 3, "Horizontal: ");
			K(horizontalNetwork);
		}

		public void m(Anp network, Yv distances, YG node, double distance)
		{
			distances.x(node, distance);
			if (distance > 100000.0)
			{
				throw new Exception("Compaction did not terminate ...");
			}
		}
	}
}
