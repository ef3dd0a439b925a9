/*
 * Holds one record: a coordinate, a lower and an upper bound, a kind byte and a numeric id, plus a
 * settable data object and two lists, E and bnr, filled through IS. Identity rests on the id
 * alone. Equals and GetHashCode ignore every other field, so two records with the same id count as
 * equal in hashed collections.
 */
namespace O {
    internal sealed partial class AWQ {
		private readonly double coordinate;
		private readonly double lower;
		private readonly double upper;
		private readonly sbyte kind;
		private readonly long id;
		private object data;

		public AWQ(double coordinate, double lower, double upper, sbyte kind, long id) {
			this.coordinate = coordinate;
			this.lower = lower;
			this.upper = upper;
			this.kind = kind;
			this.id = id;
			// Both lists are created here, so IS never finds them null.
			this.E = new Al();
			this.bnr = new Al();
		}

		public override bool Equals(object other) {
			return other is AWQ && ((AWQ)other).id == id;
		}

		public override int GetHashCode() {
			// Folds the 64-bit id into 32 bits by XORing its high half into its low half; the
			// unsigned shift avoids sign fill for negative ids. Example: id 0x100000002 gives 1 ^
			// 2 = 3.
			return (int)(id ^ (long)((ulong)id >> 32));
		}

		/// <summary>
		/// true adds to E and false to bnr; the RI overload follows the same rule.
		/// </summary>
		public void IS(bool first, AWQ item) {
			if (first) {
				E.Add(item);
			} else {
				bnr.Add(item);
			}
		}

		public void IS(bool first, RI item) {
			if (first) {
				E.Add(item);
			} else {
				bnr.Add(item);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public object c() {
			return data;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(object value) {
			data = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double d() {
			return coordinate;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double b() {
			return lower;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double f() {
			return upper;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public sbyte a() {
			return kind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long e() {
			return id;
		}

		public override string ToString() {
			// Only kind 8 prints as OPEN; every other value prints as CLOSE.
			return ((kind != 8) ? "CLOSE;" : "OPEN;") + coordinate + ";[" + lower + ".." + upper + "];#" + id;
		}
	}
}
