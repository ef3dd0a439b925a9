/*
 * Derives placement values for a node's edges from a direction and a per-edge map entry, and
 * copies a node's label boxes into a layout result.
 */
using System;
namespace l
{
	sealed class neT
	{
		private DH node;
		private pn graph;
		internal neT(DH b, pn d)
		{
			node = b;
			graph = d;
		}
		private MX GetPlacement(Dp b, sbyte d)
		{
			Ds ds = (Ds)(object)graph.nO(VM.U);
			bool flag = ds.l(b) != null;
			switch (d)
			{
			case 0:
				// A set entry in the VM.U map for the edge flips the choice between the two MX
				// values of each direction. Direction 2 returns the same values as 0.
				return flag ? MX.j : MX.P;
			case 3:
				return flag ? MX.s : MX.acn;
			case 2:
				if (!flag)
				{
					return MX.j;
				}
				return MX.P;
			case 1:
				return flag ? MX.acn : MX.s;
			default:
				throw new InvalidOperationException("Unknown node placer direction " + d);
			}
		}
		internal void u(VM.Adg b)
		{
			pj pj = graph.nU(node);
			DD dD = graph.nO(Oz.P);
			if (dD != null)
			{
				OK[] array = (OK[])dD.l(node);
				if (array != null)
				{
					// Label boxes are stored relative to the node centre, so each is shifted by
					// that centre.
					double num = pj.E + pj.d / 2d;
					double num2 = pj.w + pj.A / 2d;
					for (int num3 = 0; num3 < array.Length; num3++)
					{
						OK oK = array[num3];
						ny box = oK.S.u;
						b.A(box.Q + num, box.R + num2, ((nK)box).m, ((nK)box).q);
					}
				}
			}
		}
		internal static Type a<T0>(T0 type, short key, short check) where T0 : Type
		{
			// Returns the element type only when key XOR check minus 98 is zero, and eV otherwise.
			if ((key ^ check) - 98 == 0)
			{
				return type.GetElementType();
			}
			return typeof(eV);
		}
		private sealed class LabelEntry : IComparable
		{
			internal OK label;
			internal int index;
			internal LabelEntry(OK b, int d)
			{
				label = b;
				index = d;
			}
			/// <summary>
			/// Ranks labels whose q.R is set first, then those with q.o set, then the rest. It
			/// throws if b is not a LabelEntry.
			/// </summary>
			public int CompareTo(object b)
			{
				LabelEntry other = (LabelEntry)b;
				Mf mf = label.q;
				Mf mf2 = other.label.q;
				int num;
				if (mf.R)
				{
					num = -1;
				}
				else
				{
					num = mf.o ? 0 : 1;
				}
				int num2;
				if (mf2.R)
				{
					num2 = -1;
				}
				else
				{
					num2 = mf2.o ? 0 : 1;
				}
				return num - num2;
			}
		}
	}
}
