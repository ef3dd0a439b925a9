/*
 * Records a relation between two segment groups: a type that a(int) can change, a direction, a
 * debug value, and one flag per group, set through a(bool) and b(bool).
 */
namespace T
{
	internal sealed class YNO
	{
		private YNE pref;

		private YNE other;

		private int type;

		private Yxv dir;

		private int debugInfo;

		private bool startFaceOfPref;

		private bool startFaceOfOther;

		public YNO(YNE o1, YNE o2, int t, Yxv dir, int debug)
		{
			pref = o1;
			other = o2;
			type = t;
			this.dir = dir;
			debugInfo = debug;
		}

		public int e()
		{
			return type;
		}

		public void a(int t)
		{
			type = t;
		}

		public int c()
		{
			return debugInfo;
		}

		public Yxv d()
		{
			return dir;
		}

		public YNE g()
		{
			return pref;
		}

		public YNE b()
		{
			return other;
		}

		public bool f()
		{
			return startFaceOfPref;
		}

		public void a(bool value)
		{
			startFaceOfPref = value;
		}

		public bool a()
		{
			return startFaceOfOther;
		}

		public void b(bool value)
		{
			startFaceOfOther = value;
		}

		public override string ToString()
		{
			// Only type 1 prints KONKAVE; every other value prints KONVEX.
			string type_ = ((type != 1) ? "KONVEX" : "KONKAVE");
			return OJ.m(new object[] { "type=", type_, " dir=", dir }, 703, 647);
		}
	}
}
