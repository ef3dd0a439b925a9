/*
 * P lays out each component of graph R with a uB layouter, stores a size per root in the node map
 * cjg, and after cjh.s() passes every node after the first of each O list to cjh.wj.
 */
namespace K
{
	internal sealed partial class ofY
	{
		internal ofY(kJ a)
		{
			R = a;
		}

		internal void P()
		{
			cjg = R.wx();
			cjh = new Eg(R);
			O = RA.P(R);
			N = RA.P(R, O);
			uB layouter = new uB();
			layouter.a = 360;
			cjh.P();
			for (int index = 0; index < N.Length; index++)
			{
				Yi component = N[index];
				n(component.k());
				layouter.bC(R);
				YM root = O[index].v();
				oz box = R.Uf(root);
				Yz size = R.pZ();
				R.U(root, size.G, size.X);
				size.R(YR.th(box.n), YR.th(box.U));
				cjg.s(root, size);
				while (!R.F)
				{
					R.pS(R.Y);
				}
			}
			cjh.s();
			for (int index = 0; index < O.Length; index++)
			{
				Yg cursor = O[index].k();
				if (cursor.D)
				{
					cursor.h();
					while (cursor.D)
					{
						cjh.wj(cursor.x);
						cursor.h();
					}
				}
			}
		}

		/// <summary>
		/// Maps each visited node to (x·b − y·c, x·c + y·b), which is a rotation when b and c are
		/// the cosine and sine of one angle; b = 0 and c = 1 turn (2, 3) into (−3, 2). C() rewinds
		/// the cursor first.
		/// </summary>
		internal void n(Yg a, double b, double c)
		{
			a.C();
			while (a.D)
			{
				YM node = a.x;
				double x = R.n(node);
				double y = R.P(node);
				R.n(a.x, x * b - c * y, x * c + b * y);
				a.h();
			}
		}

		internal kJ R;

		internal YB cjg;

		internal Eg cjh;
	}
}
