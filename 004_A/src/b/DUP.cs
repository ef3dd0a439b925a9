/*
 * Groups edges with an integer capacity k, read by b() and set by a(int). V caches the edges as an
 * array and is rebuilt from K each time b(Dz) adds one.
 */
using System.Runtime.CompilerServices;
namespace B
{
	internal sealed partial class DUP
	{
		public Dz[] V;

		public int k;

		public int C;

		public int L;

		public DUP(int capacity)
		{
			this.K = new wL();
			this.k = capacity;
		}

		public DUP(Dz edge, int capacity)
		{
			this.K = new wL();
			this.k = capacity;
			this.K.Add(edge);
			this.V = (Dz[])this.K.C(new Dz[1]);
		}

		[SpecialName]
		public int b()
		{
			return this.k;
		}

		[SpecialName]
		public void a(int value)
		{
			this.k = value;
		}

		public void b(Dz edge)
		{
			this.K.Add(edge);
			this.V = (Dz[])this.K.C(new Dz[this.K.C]);
		}

		[SpecialName]
		public wD d()
		{
			return this.K.h();
		}

		[SpecialName]
		public Dz[] a()
		{
			return this.V;
		}

		[SpecialName]
		public int c()
		{
			return this.C;
		}

		[SpecialName]
		public void b(int value)
		{
			this.C = value;
		}

		/// <summary>
		/// Returns the other edge of a pair: V[1] when edge is V[0], else V[0].
		/// </summary>
		public Dz a(Dz edge)
		{
			if (this.V[0] == edge)
			{
				return this.V[1];
			}
			return this.V[0];
		}
	}
}
