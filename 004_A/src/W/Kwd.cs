/*
 * Holds a list of edges with a priority and a nullable weight that starts at 10.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed partial class Kwd
	{
		private int priority;

		private int? weight;

		public Kwd()
		{
			weight = 10;
			r = new se();
		}

		public int? b()
		{
			return weight;
		}

		public void a(int? value)
		{
			weight = value;
		}

		public int a()
		{
			return priority;
		}

		public void a(int value)
		{
			priority = value;
		}

		public void a(Kz edge)
		{
			r.Add(edge);
		}

		public sK L()
		{
			return r.d();
		}

		public int t()
		{
			// Edge count less two, so -2 when no edge was added.
			return r.W - 2;
		}

		public override string ToString()
		{
			string text = string.Empty;
			sK cursor = L();
			while (cursor.W)
			{
				text += cursor.D + " ";
				cursor.V();
			}
			// Two edges e1 and e2 with priority 3 and weight 10 give "e1 e2 =3[10]"; a null weight
			// leaves the brackets empty.
			text = text + "=" + priority + "[" + weight + "]";
			return text;
		}
	}
}
