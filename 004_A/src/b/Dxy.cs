/*
 * Record of a span start..end at coord, tagged by kind and identified by id. sp files linked Dxy
 * or VN items into G when first is true and into s otherwise, and data carries an extra payload.
 */
namespace B
{
	internal sealed partial class Dxy {
		public Dxy(double coord, double start, double end, sbyte kind, long id) {
			this.coord = coord;
			this.start = start;
			this.end = end;
			this.kind = kind;
			this.id = id;
			G = new Dx();
			s = new Dx();
		}

		/// <summary>
		/// Identity rests on id alone, so two records with different coordinates but the same id
		/// are equal.
		/// </summary>
		public override bool Equals(object other) {
			return other is Dxy && ((Dxy)other).id == id;
		}

		/// <summary>
		/// Folds the high 32 bits onto the low ones; the ulong cast avoids sign extension. For
		/// example, id 0x100000002 gives 3.
		/// </summary>
		public override int GetHashCode() {
			return (int)(id ^ (long)((ulong)id >> 32));
		}

		public void sp(bool first, Dxy other) {
			if(first) {
				G.Add(other);
				return;
			}
			s.Add(other);
		}

		public void sp(bool first, VN half) {
			if(first) {
				G.Add(half);
				return;
			}
			s.Add(half);
		}

		public object c() {
			return data;
		}

		public void a(object value) {
			data = value;
		}

		public double d() {
			return coord;
		}

		public double b() {
			return start;
		}

		public double f() {
			return end;
		}

		public sbyte a() {
			return kind;
		}

		public long e() {
			return id;
		}

		public override string ToString() {
			// Kind 8 prints as OPEN and any other value as CLOSE.
			return (kind == 8 ? "OPEN;" : "CLOSE;") + coord +
				";[" + start + ".." + end +
				"];#" + id;
		}

		private double coord;
		private double start;
		private double end;
		private sbyte kind;
		private long id;
		private object data;
	}
}
