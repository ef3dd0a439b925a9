/*
 * Computes a per-node value from h6, adjusted by how the direction of the node's h7 vector changes
 * between calls. A pDw per node keeps the latest and previous vectors and the cosine between them.
 * Q picks one of four coefficients by whether the latest cosine is positive and whether it shares
 * the sign of the one before. FW passes h6 plus that term to HHM.d with 1.0, floors the result at
 * zero, and gives zero outright when h9 is 1. Each Q call shifts the node's stored history, so
 * calling it twice in one step shifts it twice.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace E;

internal sealed class HSZ : HSS {
	internal double E;

	internal double s;

	internal double m;

	internal double t;

	private SF states;

	internal HSZ() : this(0.009000000000000001, 0.039, 0.01, 0.04) {
	}

	/// <summary>
	/// Parameters map to fields out of name order: a to s, b to E, c to t, d to m; the defaults
	/// thus set s 0.009, E 0.039, t 0.01 and m 0.04.
	/// </summary>
	internal HSZ(double a, double b, double c, double d) {
		states = new oB();
		t = c;
		E = b;
		s = a;
		m = d;
	}

	public double FW(HBk a, HBX b) {
		if (a.h9() == 1.0) {
			return 0.0;
		}
		double num = Q(a);
		double value = a.h6() + num;
		double a2 = HHM.d(value, 1.0, 771, 882);
		return Math.Max(0.0, a2);
	}

	/// <summary>
	/// Reads the latest cosine e2 and the one before, c; a same-sign pair or a zero uses E for
	/// positive e2 and m otherwise, while a sign change uses s or t. Previous 0.5 and current 0.8
	/// give 0.039 · 0.8 = 0.0312 with defaults; previous −0.2 and current 0.6 give 0.009 · 0.6 =
	/// 0.0054.
	/// </summary>
	internal double Q(HBk a) {
		HSZ.pDw pDw = w(a);
		pDw.a(a.h7());
		double e2 = pDw.e();
		double c = pDw.c();
		if (c * e2 >= 0.0) {
			if (!(e2 > 0.0)) {
				return m * e2;
			}
			return this.E * e2;
		}
		if (!(e2 > 0.0)) {
			return t * e2;
		}
		return s * e2;
	}

	/// <summary>
	/// A null from states.gl creates a fresh pDw that is handed to states.U keyed by a.
	/// </summary>
	internal HSZ.pDw w(HBk a) {
		HSZ.pDw pDw = (HSZ.pDw)states.gl(a);
		if (pDw == null) {
			pDw = new HSZ.pDw();
			states.U(a, pDw);
		}
		return pDw;
	}

	/// <summary>
	/// Two-slot history: a(g) copies current into previous and g into current, then recomputes
	/// cosine after moving the old one into previousCosine; f() and c() both return that previous
	/// value.
	/// </summary>
	internal sealed class pDw {
		private HBF current;

		private HBF previous;

		private double cosine;

		private double previousCosine;

		[SpecialName]
		public double f() {
			return previousCosine;
		}

		[SpecialName]
		public HBT b() {
			return previous;
		}

		[SpecialName]
		public HBT d() {
			return current;
		}

		[SpecialName]
		public void a(HBT g) {
			previous.ey(current.ex());
			previous.e0(current.ez());
			previous.e2(current.e1());
			current.ey(g.ex());
			current.e0(g.ez());
			current.e2(g.e1());
			UpdateCosine();
		}

		private void UpdateCosine() {
			previousCosine = cosine;
			double num = current.FR();
			double num2 = previous.FR();
			if (num == 0.0 || num2 == 0.0) {
				cosine = 0.0;
				return;
			}
			// Dot product of current and previous over the product of their FR() values; a zero
			// FR() on either side gives 0 instead of a division by zero.
			cosine = (current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (num * num2);
		}

		[SpecialName]
		public double e() {
			return cosine;
		}

		[SpecialName]
		public double c() {
			return previousCosine;
		}

		public pDw() {
			current = new HHC();
			previous = new HHC();
		}

		/// <summary>
		/// Returns null, typeof(ST.YQ), g.GetElementType() or g.MakeArrayType(), chosen by a state
		/// loop over h, i and entries of shared static tables; one branch also writes vd.Be[309].
		/// </summary>
		internal static Type S<T0>(T0 g, short h, int i) where T0 : Type {
			IReflect reflect = null;
			int parity = 0;
			int[] bt = Gj.Iz.Bt;
			byte[] tl = Hoo.tl;
			int[] tY = Ta.tY;
			int[] tQ = HCy.tQ;
			int counter = 0;
			int state = 1;
			while (true) {
				switch (state) {
				case 0:
				case 3:
				case 4:
					return (Type)reflect;
				case 1:
					switch (h ^ i ^ counter) {
					case 0:
						state = tY[41] - 46622;
						break;
					case 1:
						state = 10;
						break;
					default:
						byte v = tl[287];
						int x = 199;
						vd.Be[309] = (char)((vd.Be[309] ^ h) & 158);
						state = v - x;
						break;
					}
					break;
				case 2:
					state = 1;
					break;
				case 6:
					state = tl[80] - 210;
					break;
				case 7:
					counter = 0;
					state = 1;
					break;
				case 8:
					reflect = typeof(ST.YQ);
					state = tl[80] - 210;
					break;
				case 9:
					counter++;
					parity = h * h;
					parity = h + parity;
					state = 12;
					break;
				case 10:
					reflect = g.GetElementType();
					state = tQ[433] - 64053;
					break;
				case 11:
					reflect = g.MakeArrayType();
					state = 9;
					break;
				case 12:
					state = parity % 2 != 0 ? 1 : 3;
					break;
				default:
					state = bt[101] - 13871;
					break;
				}
			}
		}
	}
}
