/*
 * Configures and runs a layout pass over D. Le builds edge marks and edge costs, registers a YiA
 * listener on D's planar information, configures a YcY assigner and a Yxq layouter with those
 * maps, and runs the layouter. It then passes the layouter's result and a chosen start edge to D.Q
 * and stores the layouter's b1() count. D (through b0, which also sets F), the Yii augmentor and
 * the edge maps must be set before Le. Edge costs depend on the augmentor's directions and on the
 * cli, C and clf maps, and the string helpers compare text with a fixed character sequence or
 * replace a matching edge label.
 */
using System.Runtime.CompilerServices;

namespace T
{
	internal sealed partial class Yit : lR
	{
		protected vt F;
		protected Yps D;
		protected Yl clf;
		protected bool clg;
		private Yii clh;
		private fY cli;
		private fY P;
		private fY C;
		private fA h;
		private Yxv clj;
		private int clk;
		internal fY R;
		protected YxG cll;

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Yxv value)
		{
			clj = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b0(Yps value)
		{
			D = value;
			// F is derived from value.p() and is assigned nowhere else, so D and F change
			// together.
			F = (vt)(object)value.p();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Yii value)
		{
			clh = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(fY value)
		{
			cli = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(fA value)
		{
			h = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int b1()
		{
			return clk;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Yl value)
		{
			clf = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(fY value)
		{
			P = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(fY value)
		{
			C = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			clg = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public YxG a()
		{
			return cll;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(YxG value)
		{
			cll = value;
		}

		public Yit()
		{
			// clj defaults to Yxv.cgx and is passed to D.Q in Le; cll defaults to a new YxN and is
			// passed to the layouter.
			clj = Yxv.cgx;
			R = null;
			cll = new YxN();
		}

		public void Le()
		{
			// Two working maps made from F; they are released at the end of Le, together with
			// nodeData and result.
			fY edgeMarks = F.xO();
			fY edgeCosts = F.xO();
			YGi info = (YGi)(object)D.o();
			// The listener stays registered while the layouter runs, up to the info.a(listener)
			// call after D.JR().
			YGs listener = new YiA(info, cli, P, edgeMarks, edgeCosts);
			info.b(listener);
			w(edgeMarks);
			O(edgeCosts);
			YcY assigner = new YcY();
			assigner.a(D);
			assigner.a(clh);
			fA nodeData = F.xV();
			assigner.a(nodeData);
			Yxq layouter = new Yxq();
			layouter.b0(D);
			layouter.a((Yl)edgeCosts);
			layouter.a(nodeData);
			layouter.b(edgeMarks);
			layouter.a(clg);
			((Zv)layouter).a(cll);
			fY result = F.xO();
			layouter.a(result);
			layouter.Le();
			// The start edge defaults to F.p. The first edge that k accepts and whose label passes
			// tN.s with "^" replaces it, and a null label never qualifies.
			YZ startEdge = ((zaldaNia.jalsaTro.Algorithms.Graph)F).p;
			fp edges = F.xx();
			while (edges.X)
			{
				YZ edge = edges.k;
				string label = D.Ny(edge);
				if (k(edge) && label != null && tN.s<string, string>(label, "^", 753, 658))
				{
					startEdge = edge;
					break;
				}
				edges.v();
			}
			D.Q(result, startEdge, clj);
			D.JF();
			// clk holds layouter.b1() for the b1 getter.
			clk = layouter.b1();
			D.JR();
			info.a(listener);
			((zaldaNia.jalsaTro.Algorithms.Graph)F).WK(result);
			((zaldaNia.jalsaTro.Algorithms.Graph)F).WK(edgeCosts);
			((zaldaNia.jalsaTro.Algorithms.Graph)F).WK(edgeMarks);
			((zaldaNia.jalsaTro.Algorithms.Graph)F).WX(nodeData);
		}

		/// <summary>
		/// True for an edge that is not marked in P and whose augmentor direction is not 0.
		/// </summary>
		private bool k(YZ edge)
		{
			return !P.A(edge) && clh.a(edge) != 0;
		}

		private bool Y(YZ edge)
		{
			return clh.a(edge) == 1;
		}

		private bool G(YZ edge)
		{
			return clh.a(edge) == 2;
		}

		private bool i(YZ edge)
		{
			return clh.a(edge) == 1 || clh.a(edge) == 2;
		}

		/// <summary>
		/// B and E also count an edge as marked when its D.Ng counterpart is marked.
		/// </summary>
		private bool B(YZ edge)
		{
			YZ other = D.Ng(edge);
			return cli.A(edge) || cli.A(other);
		}

		private bool E(YZ edge)
		{
			YZ other = D.Ng(edge);
			return C.A(edge) || C.A(other);
		}

		/// <summary>
		/// The first matching rule wins: 700 when B holds, 500 for direction 1 or 2, 5 when clf
		/// marks the edge or its D.Ng counterpart, and 1 otherwise. For example, an edge in cli
		/// with direction 1 costs 700, not 500.
		/// </summary>
		private void O(fY costs)
		{
			fp edges = F.xx();
			while (edges.X)
			{
				YZ edge = edges.k;
				if (B(edge))
				{
					costs.I(edge, 700);
				}
				else if (i(edge))
				{
					costs.I(edge, 500);
				}
				else if (clf.A(edge) || clf.A(D.Ng(edge)))
				{
					costs.I(edge, 5);
				}
				else
				{
					costs.I(edge, 1);
				}
				edges.v();
			}
		}

		/// <summary>
		/// The label is replaced and D.Nv is called only when tN.s accepts the label with the
		/// pattern.
		/// </summary>
		protected void w(YZ edge, string label, string pattern, string replacement)
		{
			if (tN.s<string, string>(label, pattern, 679, 708))
			{
				D.JS(edge, replacement);
				D.Nv(edge);
			}
		}

		/// <summary>
		/// True only when all four strings pass Q in the same mode; evaluation stops at the first
		/// string that fails.
		/// </summary>
		private bool X(int mode, string first, string second, string third, string fourth)
		{
			if (Q(mode, first))
			{
				if (Q(mode, second))
				{
					if (Q(mode, third))
					{
						return Q(mode, fourth);
					}
					return false;
				}
				return false;
			}
			return false;
		}

		private bool Q(int mode, string text)
		{
			// Null text, or a result from xO.xY.T below 2, yields false.
			if (text != null)
			{
				if (xO.xY.T<string>(text, 920, '\u0386') >= 2)
				{
					char first = Uw.a<string>(text, 0, '\u0154', 258);
					char second = Uw.a<string>(text, 1, '\u00D8', 142);
					string sequence = "^>_<^>_<";
					int firstIndex = YGf.F<string>(sequence, first, 122, 94);
					int secondIndex = xB.f<string>(sequence, second, firstIndex, 605, 536);
					// In mode 1 the two indices from YGf.F and xB.f must differ by exactly 1, and
					// in any other mode by exactly 3. Example: indices 2 and 3 pass in mode 1 but
					// fail in mode 0.
					if (mode == 1)
					{
						return secondIndex - firstIndex == 1;
					}
					return secondIndex - firstIndex == 3;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns a string in which runs of a repeated character are collapsed to one character.
		/// </summary>
		/// <remarks>
		/// The characters '&gt;' and '&lt;' are never collapsed. A leading space is dropped.
		/// </remarks>
		/// <param name="text">The original string.</param>
		/// <returns>The string with collapsed character runs.</returns>
		private string l(string text)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			char previous = ' ';
			int index = 0;
			while (index < xO.xY.T<string>(text, 240, '\u00EE'))
			{
				char value = Uw.a<string>(text, index, '\u00B3', 229);
				// Example: "aa>>bb" becomes "a>>b", because only characters other than '>' and '<'
				// are skipped when they equal the previous one.
				if (value == '>' || value == '<' || value != previous)
				{
					stringBuilder.Append(value);
				}
				previous = value;
				index++;
			}
			return stringBuilder.ToString();
		}
	}
}
