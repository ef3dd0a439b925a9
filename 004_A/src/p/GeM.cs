/*
 * Keeps Gei segments in X and reads them back through the GA cursor from get, walking while e is
 * true and advancing with V.
 */
using System.Text;

namespace p
{
	internal sealed partial class GeM
	{
		public GeM()
		{
			this.X = new Gd();
		}

		public GeM(Gei first) : this()
		{
			this.add(first);
		}

		public void add(Gei segment)
		{
			this.X.Add(segment);
		}

		public GA get()
		{
			return this.X.S();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Gei first()
		{
			GA gA = this.get();
			Gei result = (Gei)gA.s;
			return result;
		}

		/// <summary>
		/// Calls b.B with dir once for every pair, m1 outer and m2 inner, so 2 and 3 segments make
		/// 6 calls; m2's cursor is fetched again for each outer segment.
		/// </summary>
		public static void merge(Geb b, GeM m1, GeM m2, int dir)
		{
			GA gA = m1.get();
			while (gA.e)
			{
				Gei s = (Gei)gA.s;
				GA gA2 = m2.get();
				while (gA2.e)
				{
					Gei s2 = (Gei)gA2.s;
					b.B(s, s2, dir);
					gA2.V();
				}
				gA.V();
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			GA gA = this.get();
			while (gA.e)
			{
				Gei segment = (Gei)gA.s;
				sb.Append(GVi.N<string, string>(segment.ToString(), "  ", 'ʘ', 721));
				gA.V();
			}
			return sb.ToString();
		}
	}
}
