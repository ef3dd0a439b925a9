/*
 * CKW views a node's layout box through an orientation. Size and location are both mapped by
 * KNr.ID, and a negative mapped extent is folded back so x and y name the low corner and width and
 * height are never negative. CKf adds labels to an Ij.QJ. V places the labels of the edge in
 * node.O on one of four sides of the box the info describes. L adds node labels whose boxes are
 * stored relative to the layout center.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace H
{
	internal sealed class CKW
	{
		private CKV.KNM orientation;

		private Yl layout;

		private double width;

		private double height;

		private double x;

		private double y;

		internal CKW(CKV.KNM orientation, Yl layout)
		{
			this.orientation = orientation;
			this.layout = layout;
			CKV.KNr size = CKV.KNr.f(layout.P, layout.S);
			CKV.KNr transformedSize = size.ID(orientation);
			this.width = transformedSize.V(0);
			this.height = transformedSize.V(1);
			CKV.KNr location = CKV.KNr.f(layout.j, layout.M);
			CKV.KNr transformedLocation = location.ID(orientation);
			this.x = transformedLocation.V(0);
			this.y = transformedLocation.V(1);
			// A mirroring orientation can make the mapped extent negative. For example, x 10 with
			// width -30 becomes x -20 with width 30, covering the same span.
			if (this.width < 0.0)
			{
				this.x += this.width;
				this.width = -this.width;
			}
			if (this.height < 0.0)
			{
				this.y += this.height;
				this.height = -this.height;
			}
		}

		internal CKV.KNM M()
		{
			return this.orientation;
		}

		internal Yl G()
		{
			return this.layout;
		}

		/// <summary>
		/// Maps four fixed KNr values to border coordinates: L and btr give the low and high y, R
		/// and P the low and high x. Any other value throws.
		/// </summary>
		public double p(CKV.KNr direction)
		{
			if (direction == CKV.KNr.L)
			{
				return this.a();
			}
			if (direction == CKV.KNr.R)
			{
				return this.c();
			}
			if (direction == CKV.KNr.btr)
			{
				return this.a() + this.g();
			}
			if (direction == CKV.KNr.P)
			{
				return this.c() + this.k();
			}
			throw new ArgumentException("Invalid direction " + direction);
		}

		public double g()
		{
			return this.height;
		}

		public double k()
		{
			return this.width;
		}

		public double c()
		{
			return this.x;
		}

		public double a()
		{
			return this.y;
		}

		public double i()
		{
			return this.x;
		}

		public double f()
		{
			return this.y;
		}

		public double j()
		{
			return this.x + this.width;
		}

		public double d()
		{
			return this.y + this.height;
		}

		public double e()
		{
			return this.x + this.width / 2.0;
		}
	}

	internal sealed class CKf
	{
		private Ya node;

		private Ys graph;

		internal CKf(Ya node, Ys graph)
		{
			this.node = node;
			this.graph = graph;
		}

		/// <summary>
		/// Returns early without an edge in node.O, without a Kx.a label map, or without labels,
		/// and also for a single label whose H is 0.
		/// </summary>
		internal void V(Ij.QJ info, sbyte side, double distance)
		{
			YC edge = this.node.O;
			if (edge == null)
			{
				return;
			}
			YM labelMap = this.graph.PF(Kx.a);
			if (labelMap == null)
			{
				return;
			}
			Ko[] labels = (Ko[])labelMap.D(edge);
			if (labels == null)
			{
				return;
			}
			if (labels.Length == 0)
			{
				return;
			}
			if (labels.Length == 1 && labels[0].H == 0.0)
			{
				return;
			}
			// A negative side is derived from the edge's Uj constraint, falling back to Uj.d(Uo.M)
			// when none is set: e value 2 maps to side 2, 4 to 1, 8 to 3, and anything else to 0.
			if (side < 0)
			{
				Uj constraint = Uj.S(this.graph, edge);
				if (constraint == null)
				{
					constraint = Uj.d(Uo.M);
				}
				switch ((sbyte)constraint.e)
				{
				case 2:
					side = 2;
					break;
				case 4:
					side = 1;
					break;
				case 8:
					side = 3;
					break;
				default:
					side = 0;
					break;
				}
			}
			// Each label sits distance away from the info value for its side (k, o, v or t), and
			// KB.L picks which side of x or y it goes. info.K then gets a point on the label edge
			// farther from that value.
			double x = info.g;
			double y = info.p;
			Yl layout = this.graph.Pm(this.node);
			for (int i = 0; i < labels.Length; i++)
			{
				Ko label = labels[i];
				Ct bounds = label.B;
				double width = ((Cl)bounds).A;
				double height = bounds.R;
				Ka.Cl location;
				switch (side)
				{
				case 0:
					if (label.V == KB.L)
					{
						location = new Ka.Cl(x + distance, info.k - height - distance);
					}
					else
					{
						location = new Ka.Cl(x - width - distance, info.k - height - distance);
					}
					info.K(x, info.k - height - distance);
					break;
				case 1:
					if (label.V == KB.L)
					{
						location = new Ka.Cl(info.o + distance, y + distance);
					}
					else
					{
						location = new Ka.Cl(info.o + distance, y - height - distance);
					}
					info.K(info.o + width + distance, y);
					break;
				case 2:
					if (label.V == KB.L)
					{
						location = new Ka.Cl(x - width - distance, info.v + distance);
					}
					else
					{
						location = new Ka.Cl(x + distance, info.v + distance);
					}
					info.K(x, info.v + height + distance);
					break;
				case 3:
					if (label.V == KB.L)
					{
						location = new Ka.Cl(info.t - width - distance, y - height - distance);
					}
					else
					{
						location = new Ka.Cl(info.t - width - distance, y + distance);
					}
					info.K(info.t - width - distance, y);
					break;
				default:
					throw new InvalidOperationException("Should not reach");
				}
				// Label bounds are stored relative to the node layout's j and M, while the four CP
				// spans given to info.N(0..3) use absolute coordinates of the label's sides.
				label.B = new Ct(location.R - layout.j, location.N - layout.M, width, height);
				Ka.Cl corner = new Ka.Cl(location.R + width, location.N + height);
				CP top = new CP(location.R, corner.R, location.N);
				CP right = new CP(location.N, corner.N, corner.R);
				CP bottom = new CP(location.R, corner.R, corner.N);
				CP left = new CP(location.N, corner.N, location.R);
				info.N(0).f(top);
				info.N(1).y(right);
				info.N(2).y(bottom);
				info.N(3).f(left);
			}
		}

		/// <summary>
		/// Does nothing without a Kx.U map or an entry for the node. Each stored label box is
		/// offset from the node center to get its absolute position.
		/// </summary>
		internal void L(Ij.QJ info)
		{
			Yl layout = this.graph.Pm(this.node);
			YM labelMap = this.graph.PF(Kx.U);
			if (labelMap != null)
			{
				Ko[] labels = (Ko[])labelMap.D(this.node);
				if (labels == null)
				{
					return;
				}
				double centerX = layout.j + layout.P / 2.0;
				double centerY = layout.M + layout.S / 2.0;
				for (int i = 0; i < labels.Length; i++)
				{
					Ko label = labels[i];
					Ct bounds = label.B;
					info.S(bounds.O + centerX, bounds.K + centerY, bounds.T, ((Cl)bounds).r);
				}
			}
		}

		internal static string Q<T0>(T0 value, int key, char mask)
		{
			char[] table = dM.J;
			string result = null;
			int counter = 0;
			int left = 0;
			int right = 0;
			int state = 6;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 7:
					return result;
				case 1:
					state = 9;
					break;
				case 2:
					result = null;
					state = 8;
					break;
				case 3:
				case 9:
					state = (((key ^ mask) - 94 ^ counter) == 0) ? 10 : 2;
					break;
				case 4:
					state = (985 < left / 3 - right) ? 9 : table[135] - 55064;
					break;
				case 6:
					counter = 0;
					state = 9;
					break;
				case 8:
					counter++;
					left = 2955;
					right = 614;
					state = (985 < left / 3 - right) ? 9 : table[135] - 55064;
					break;
				case 10:
					result = ((object)value).ToString();
					state = 8;
					break;
				default:
					state = 6;
					break;
				}
			}
		}
	}
}
