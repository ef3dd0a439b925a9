/*
 * Holds BQS, a read-only record that pairs a layout data object and one node's UIS with two
 * triples of doubles, x/y/z and dx/dy/dz, all fixed at construction and exposed only through
 * getters.
 */
namespace A
{
	internal static class EQS
	{
		

		internal class BQS
		{
			private readonly QIS data;

			private readonly UIS nodeInfo;

			private readonly double x;

			private readonly double y;

			private readonly double z;

			private readonly double dx;

			private readonly double dy;

			private readonly double dz;

			public BQS(JIS data, UIS nodeInfo, double x, double y, double z, double dx, double dy, double dz)
			{
				this.data = data;
				this.nodeInfo = nodeInfo;
				this.x = x;
				this.y = y;
				this.z = z;
				this.dx = dx;
				this.dy = dy;
				this.dz = dz;
			}

			public virtual QIS R()
			{
				return this.data;
			}

			public virtual UIS S()
			{
				return this.nodeInfo;
			}

			/// <summary>
			/// F, K and T return the d-triple, while V, L and P return x, y and z.
			/// </summary>
			public virtual double F()
			{
				return this.dx;
			}

			public virtual double K()
			{
				return this.dy;
			}

			public virtual double T()
			{
				return this.dz;
			}

			public virtual double V()
			{
				return this.x;
			}

			public virtual double L()
			{
				return this.y;
			}

			public virtual double P()
			{
				return this.z;
			}
		}


	}
}
