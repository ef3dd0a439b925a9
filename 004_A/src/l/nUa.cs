using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	public class nUa : neM
	{
		public nUa() : base(neM.AEX.I)
		{
		}

		public nUa(neM.AEX a) : base(a)
		{
		}

		protected override VC gR(DH a)
		{
			// Throws InvalidOperationException if called.
			throw new System.InvalidOperationException("Should not reach");
		}

		public override void pV(DH a, pp b)
		{
			// With a.H = 5, indices 0 and 1 get x(2) and indices 2 to 4 get x(0).
			int c = a.H / 2;
			// ciy is set only for the loop and cleared in finally, so an exception from x or b.g
			// leaves no stale value.
			ciy = (pn)a.d;
			try
			{
				int d = 0;
				for (Dp e = a.b; e != null; e = e.Q)
				{
					DH f = e.A;
					sbyte g = 2;
					if (d >= c)
					{
						g = 0;
					}
					sbyte h = x((VC)g);
					b.g(f, h);
					d++;
				}
			}
			finally
			{
				ciy = null;
			}
		}

		protected override neC Oj(DH a, VC b)
		{
			neC c = Y(a);
			// When a.H is 0, only the parent-edge setup runs.
			if (a.H == 0)
			{
				ConfigureParentEdge(a, (sbyte)b, c);
				return c;
			}
			// Reference lines: top at I(), bottom at I() + 2·cix, the node's q() and d() as right
			// and left limits, and P() ± cix/2 as the centre lines for the last two quarters.
			nM top = new nM(c.I());
			nM bottom = new nM(c.I() + cix + cix);
			nM rightLimit = new nM(c.q());
			nM leftLimit = new nM(c.d());
			nM centerLeft = new nM(c.P() - cix / 2.0);
			nM centerRight = new nM(c.P() + cix / 2.0);
			sj constraint = m(a);
			// When the constraint has e or g set, rightLimit is adjusted by cix, and U adjusts
			// leftLimit by -cix. This happens before any child reads them.
			if (constraint.e || constraint.g)
			{
				rightLimit.J(cix);
			}
			if (constraint.U)
			{
				leftLimit.J(-cix);
			}
			// Every child's port is joined through gw to this one bus port at (P(), I() + cix).
			neO.AEi bus = new neO.AEi(new ni(c.P(), c.I() + cix));
			// With a.H = 7: firstHalf is 3 and secondHalf is 4, so the quarter sizes are 1 and 2.
			// Index 0 goes to the first quarter, 1 and 2 to the second, 3 and 4 to the third, and
			// 5 and 6 to the fourth. With a.H = 1, only the fourth quarter is filled.
			int firstHalf = a.H / 2;
			int secondHalf = a.H - firstHalf;
			int firstQuarterSize = firstHalf / 2;
			int thirdQuarterSize = secondHalf / 2;
			De firstQuarter = new De();
			De secondQuarter = new De();
			De thirdQuarter = new De();
			De fourthQuarter = new De();
			int index = 0;
			for (Di cursor = a.WM(); cursor.r; cursor.e())
			{
				Dp edge = cursor.T;
				if (index < firstHalf)
				{
					if (index < firstQuarterSize)
					{
						firstQuarter.Add(edge);
					}
					else
					{
						secondQuarter.Add(edge);
					}
				}
				else if (index < firstHalf + thirdQuarterSize)
				{
					thirdQuarter.Add(edge);
				}
				else
				{
					fourthQuarter.Add(edge);
				}
				index++;
			}
			// Quarters are placed in the order second, first, fourth, third; each loop keeps its
			// last child for the gap check.
			neC lastOfSecond = null;
			for (Di cursor = secondQuarter.u(); cursor.r; cursor.e())
			{
				Dp edge = cursor.T;
				neC child = L(edge.A);
				neO.AEj port = m(edge, child);
				port.gw(bus);
				child.BG(top);
				nM point = port.gw(1);
				child.Bt(point);
				// Second-quarter children go against rightLimit through u and Be, and
				// first-quarter children go against leftLimit through F and Bh.
				child.u(rightLimit, cix);
				child.Be(rightLimit);
				port.W(1);
				port.gy(0);
				port.h();
				lastOfSecond = child;
				child.W();
				c.wf(child);
			}
			neC lastOfFirst = null;
			for (Di cursor = firstQuarter.u(); cursor.r; cursor.e())
			{
				Dp edge = cursor.T;
				neC child = L(edge.A);
				neO.AEj port = m(edge, child);
				port.gw(bus);
				child.BG(top);
				nM point = port.gw(1);
				child.Bt(point);
				child.F(leftLimit, cix);
				child.Bh(leftLimit);
				port.W(1);
				port.gy(0);
				port.h();
				lastOfFirst = child;
				child.W();
				c.wf(child);
			}
			// A segment at top.U + cix from the first group's q() to the second group's d() is
			// added only when both groups are non-empty, hold different children and from < to.
			if (lastOfSecond != null && lastOfFirst != null && !ReferenceEquals(lastOfFirst, lastOfSecond))
			{
				double from = lastOfFirst.q();
				double to = lastOfSecond.d();
				if (from < to)
				{
					nM gap = new nM(from, to, top.U + cix);
					c.Bl(gap);
				}
			}
			neC lastOfFourth = null;
			for (Di cursor = fourthQuarter.u(); cursor.r; cursor.e())
			{
				Dp edge = cursor.T;
				neC child = L(edge.A);
				neO.AEj port = m(edge, child);
				port.gw(bus);
				child.BP(bottom);
				// Bottom groups take their point from gX(1) instead of gw(1) and end with gB(1)
				// instead of W(1). The fourth quarter uses centerLeft and the third uses
				// centerRight.
				nM point = port.gX(1);
				child.Bt(point);
				child.u(centerLeft, cix);
				child.Be(centerLeft);
				port.gB(1);
				port.gy(0);
				port.h();
				lastOfFourth = child;
				child.W();
				c.wf(child);
			}
			neC lastOfThird = null;
			for (Di cursor = thirdQuarter.u(); cursor.r; cursor.e())
			{
				Dp edge = cursor.T;
				neC child = L(edge.A);
				neO.AEj port = m(edge, child);
				port.gw(bus);
				child.BP(bottom);
				nM point = port.gX(1);
				child.Bt(point);
				child.F(centerRight, cix);
				child.Bh(centerRight);
				port.gB(1);
				port.gy(0);
				port.h();
				lastOfThird = child;
				child.W();
				c.wf(child);
			}
			// Same gap rule for the third and fourth quarters, and also at top.U + cix.
			if (lastOfFourth != null && lastOfThird != null && !ReferenceEquals(lastOfThird, lastOfFourth))
			{
				double from = lastOfThird.q();
				double to = lastOfFourth.d();
				if (from < to)
				{
					nM gap = new nM(from, to, top.U + cix);
					c.Bl(gap);
				}
			}
			ConfigureParentEdge(a, (sbyte)b, c);
			return c;
		}

		/// <summary>
		/// Same switch as in nUR, except that the N calls for directions 1, 2 and 3 use index 1,
		/// and direction 3 has neither a default nor a side 1 case.
		/// </summary>
		private void ConfigureParentEdge(DH a, sbyte b, neC c)
		{
			neO.AEf ports = q(a, c);
			c.W();
			if (a.a == null)
			{
				return;
			}
			sj constraint = m(a);
			sbyte side = (sbyte)constraint.P;
			switch (b)
			{
			case 0:
				switch (side)
				{
				case 2:
					ports.G(0, true);
					ports.k(0, true);
					break;
				case 4:
					ports.k(0, true);
					break;
				case 8:
					ports.o(0, true);
					break;
				}
				ports.gB(1);
				break;
			case 1:
				switch (side)
				{
				case 2:
					ports.G(0, true);
					ports.k(0, true);
					break;
				case 4:
					ports.k(0, true);
					break;
				case 8:
					ports.o(0, true);
					break;
				}
				ports.N(1, true);
				ports.gV(1);
				break;
			case 2:
				switch (side)
				{
				case 2:
					ports.G(0, true);
					ports.k(0, true);
					ports.N(1, true);
					ports.k(1, true);
					break;
				case 4:
					ports.k(0, true);
					ports.N(1, true);
					ports.k(1, true);
					break;
				case 8:
					ports.o(0, true);
					ports.N(1, true);
					ports.o(1, true);
					break;
				default:
					ports.N(1, true);
					ports.o(1, true);
					break;
				}
				ports.W(1);
				break;
			case 3:
				switch (side)
				{
				case 2:
					ports.G(0, true);
					ports.k(0, true);
					break;
				case 4:
					ports.k(0, true);
					break;
				case 8:
					ports.o(0, true);
					break;
				}
				ports.N(1, true);
				ports.gy(1);
				break;
			}
			c.W();
		}

		public override IComparer OV()
		{
			return null;
		}
	}
}
