/*
 * Wraps another VH and, after that layout runs, sizes the group node to the union of its members'
 * boxes plus insets, and records it in the result. core skips one level of nested neU, so chains
 * collapse to the innermost plain VH.
 */
using System;
using System.Xml;
namespace l
{
	sealed partial class neU : VH
	{
		private VH inner;
		private Dg insets;
		private DH groupNode;
		private DC nodeLayouts;
		private DC parentMap;
		private VH core;
		[System.Runtime.CompilerServices.SpecialName]
		public VH a()
		{
			return core;
		}
		public neU(VH b, DH c, DO d, DC e, DC f, Dg g)
		{
			inner = b;
			groupNode = c;
			nodeLayouts = e;
			j = d;
			parentMap = f;
			if (b is neU)
			{
				core = ((neU)b).a();
			}
			else
			{
				core = b;
			}
			if (g != null)
			{
				insets = g;
			}
			else
			{
				// No insets given means a margin of zero on every side.
				insets = new Dg(0d, 0d, 0d, 0d);
			}
		}
		public void pV(DH b, pp c)
		{
			inner.pV(b, c);
		}
		public VM.Adg H(DD b, DD c, pn d, DH e, VC f)
		{
			VM.Adg adg = inner.H(b, c, d, e, f);
			ny ny = GetBounds(d, e, adg);
			adg.A(ny.c_, ny.w, ((nK)ny).d, ((nK)ny).A);
			// Stores the group node's parent here before sizing it.
			parentMap.U(groupNode, e);
			d.o(groupNode, ((nK)ny).m, ((nK)ny).q);
			d.R(groupNode, ny.Q - adg.i_, ny.R - adg.j_);
			return adg;
		}
		private ny GetBounds(pn b, DH c, VM.Adg d)
		{
			ny ny = null;
			DM dM = j.P();
			while (dM.r)
			{
				DH current = dM.c;
				if (current != groupNode)
				{
					ni location;
					if (current.d != null)
					{
						location = GetLocation(current, c, b, d);
					}
					else
					{
						// A member whose d is null is placed at its parent's location plus its own
						// offset from b.J.
						DH parent = (DH)parentMap.l(current);
						ni parentLocation = GetLocation(parent, c, b, d);
						ni offset = b.J(current);
						location = ni.H(parentLocation, offset);
					}
					ny = Union(ny, new ny(location, b.E(current)));
				}
				dM.e();
			}
			// l and j widen the box on the left and right, and F and G deepen it at the top and
			// bottom.
			ny = new ny(ny.c_ - insets.l, ny.w - insets.F, ((nK)ny).d + insets.l + insets.j, ((nK)ny).A + insets.F + insets.G);
			return ny;
		}
		private ni GetLocation(DH b, DH c, pn d, VM.Adg e)
		{
			if (b == c)
			{
				return new ni(e.i_, e.j_);
			}
			double num = 0d;
			double num2 = 0d;
			DH current = b.a.d;
			// Walks up the chain through .a.d, adding each layout's Q and R. The last step instead
			// adds i_ minus Q and j_ minus R.
			while (current != c)
			{
				DH next = current.a.d;
				VM.Adg adg = GetLayout(current);
				if (next != c)
				{
					num += adg.Q;
					num2 += adg.R;
				}
				else
				{
					num += adg.i_ - adg.Q;
					num2 += adg.j_ - adg.R;
				}
				current = next;
			}
			pj pj = d.nU(b);
			return new ni(pj.E + num, pj.w + num2);
		}
		private VM.Adg GetLayout(DH b)
		{
			return (VM.Adg)nodeLayouts.l(b);
		}
		private ny Union(ny b, ny c)
		{
			if (b == null)
			{
				return c;
			}
			if (c == null)
			{
				return b;
			}
			// Bounding union: boxes from 0 to 10 and from 5 to 20 give a start of 0 and a width of
			// 20.
			double num = Math.Min(b.c_, c.c_);
			double num2 = Math.Max(b.c_ + ((nK)b).d, c.c_ + ((nK)c).d);
			double num3 = Math.Min(b.w, c.w);
			double num4 = Math.Max(b.w + ((nK)b).A, c.w + ((nK)c).A);
			return new ny(num, num3, num2 - num, num4 - num3);
		}
		public Ve ng(VM b, pn c, DH d)
		{
			return inner.ng(b, c, d);
		}
		internal static void J<T0, T1>(T0 document, T1 source, char key, char check) where T0 : XmlDocument where T1 : class
		{
			// The resolver is cleared before loading, so external references in the XML are not
			// fetched.
			if ((key ^ check) - 108 == 0)
			{
				document.XmlResolver = null;
				document.Load((string)(object)source);
			}
		}
	}
}
