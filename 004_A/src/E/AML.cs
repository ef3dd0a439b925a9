/*
 * Holds one event: a coordinate, a span from rangeStart to rangeEnd, a kind code, an id, a free
 * data slot and two AI collections that fC fills. Identity rests on the id alone.
 */
namespace E
{
	internal sealed partial class AML
	{
		private double coordinate;

		private double rangeStart;

		private double rangeEnd;

		private sbyte kind;

		private long id;

		private object data;

		public AML(double coordinate, double rangeStart, double rangeEnd, sbyte kind, long id)
		{
			this.coordinate = coordinate;
			this.rangeStart = rangeStart;
			this.rangeEnd = rangeEnd;
			this.kind = kind;
			this.id = id;
			N = new AI();
			G = new AI();
		}

		public override bool Equals(object other)
		{
			// Only the id is compared, so two events with different coordinates but the same id
			// are equal.
			return other is AML && ((AML)other).id == id;
		}

		public override int GetHashCode()
		{
			// XOR-folds the high 32 bits into the low ones, e.g. id 2^32+1 gives (2^32+1)^1 =
			// 2^32, which casts to 0.
			return (int)(id ^ (id >> 32));
		}

		public void fC(bool first, AML item)
		{
			// true adds to N, false to G; both exist from construction.
			if (first)
			{
				N.Add(item);
				return;
			}
			G.Add(item);
		}

		public void fC(bool first, nv item)
		{
			if (first)
			{
				N.Add(item);
				return;
			}
			G.Add(item);
		}

		public object c()
		{
			return data;
		}

		public void a(object value)
		{
			data = value;
		}

		public double d()
		{
			return coordinate;
		}

		public double b()
		{
			return rangeStart;
		}

		public double f()
		{
			return rangeEnd;
		}

		public sbyte a()
		{
			return kind;
		}

		public long e()
		{
			return id;
		}

		public override string ToString()
		{
			object[] parts = new object[8];
			// Kind 8 prints OPEN; every other kind value prints CLOSE.
			parts[0] = kind == 8 ? "OPEN;" : "CLOSE;";
			parts[1] = coordinate;
			parts[2] = ";[";
			parts[3] = rangeStart;
			parts[4] = "..";
			parts[5] = rangeEnd;
			parts[6] = "];#";
			parts[7] = id;
			return AnA.g(parts, 925, 1003);
		}
	}
}
