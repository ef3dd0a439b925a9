namespace zaldaNia.Layout.Orthogonal
{
	internal sealed partial class HaP
	{
		/// <summary>
		/// Holds the predecessor edges; a and the chain walks in HaW assume at most two.
		/// </summary>
		public HZ[] O;
		public int bwu;
		public int l;
		public int G;

		public HaP (int value) {
			bwt = new SW();
			bwu = value;
		}

		public HaP (HZ edge, int value) {
			bwt = new SW();
			bwu = value;
			bwt.Add (edge);
			O = (HZ[])bwt.M(new HZ[1]);
		}

		public int b () {
			return bwu;
		}

		public void a (int value) {
			bwu = value;
		}

		/** 
		* @param edge new predecessor edge
		*/
		public void b (HZ edge) {
			bwt.Add (edge);
			O = (HZ[])(bwt.M(new HZ[bwt.i]));
		}

		public SH d () {
			return bwt.u();
		}

		public HZ[] a() {
			return O;
		}

		public int c () {
			return l;
		}

		public void b (int value) {
			l = value;
		}

		/** 
		* @param edge one of the stored edges
		* @return the other stored edge
		*/
		public HZ a(HZ edge) {
			// When edge is neither stored edge, this returns O[0]. With a single stored edge,
			// passing that edge reads O[1], which is out of range.
			return ((O[0] != edge) ? O[0] : O[1]);
		}
	}
} // end of namespace zaldaNia.Layout.Orthogonal
