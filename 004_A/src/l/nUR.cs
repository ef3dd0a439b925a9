/*
 * Lays out a node's children as a first child followed by pairs of children, then places a bus
 * segment under them. Oj positions the first child against origin and cursor, then takes the
 * remaining children two at a time: the right child is placed at cursor, and the left child at a
 * level built from the previous right child and the current one. Every child's port is reset with
 * gB(0) and h(), and its P() value widens minX and maxX. Those limits and the first port's offset
 * define the bus passed to Bm. ConfigureParentEdge then sets the parent-side port flags from
 * direction b and the constraint side.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	public class nUR : neM
	{
		/// <summary>
		/// Run over the assembled shape near the end of Oj; starts as neM.Amg.E and can be replaced
		/// through E.
		/// </summary>
		private neM.Amg busPlacer;

		public nUR() : this(neM.AEX.I)
		{
		}

		public nUR(neM.AEX a) : base(a)
		{
			this.busPlacer = neM.Amg.E;
		}

		protected override VC gR(DH a)
		{
			return VC.v;
		}

		protected override neC Oj(DH a, VC b)
		{
			neC neC = Y(a);
			// When a.H is 0, only the parent-edge setup runs.
			if (a.H == 0)
			{
				ConfigureParentEdge(a, (sbyte)b, neC);
				return neC;
			}
			// origin stays at 0 and anchor copies origin.U for every Bn call; cursor takes in a
			// segment after each left child, so each pair is measured from the ones before it.
			nM origin = new nM(0.0);
			nM cursor = new nM(0.0);
			nM anchor = new nM(origin.U);
			neC.G(origin, cix);
			neC.PP();
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			// The first child is handled apart from the pairs, and its port's r().b_ becomes the
			// height of the final bus.
			Dp firstEdge = a.b;
			neC firstChild = L(firstEdge.A);
			firstChild.W();
			firstChild.W(origin, cix / 2.0);
			firstChild.u(cursor, cix / 2.0);
			neO.AEj firstPort = m(firstEdge, firstChild);
			firstPort.gB(0);
			firstPort.h();
			minX = nUj.N(minX, firstChild.P(), 'Ǫ', 'Ə');
			maxX = nfM.l(maxX, firstChild.P(), 'Ϫ', 988);
			double offset = firstPort.r().b_;
			firstChild.W();
			firstChild.Be(cursor);
			firstChild.Bn(anchor);
			neC previousRight = firstChild;
			Dp edge = a.b;
			// edge jumps two steps each pass. With children e1..e5: pass one takes (e2, e3), pass
			// two takes (e4, e5), and pass three finds no left edge and stops. With four children:
			// (e2, e3), then (e4, null), after which edge becomes null.
			while (edge != null)
			{
				Dp leftEdge = edge.Q;
				if (leftEdge == null)
				{
					break;
				}
				Dp rightEdge = leftEdge.Q;
				neC leftChild = L(leftEdge.A);
				neC rightChild = null;
				if (rightEdge != null)
				{
					rightChild = L(rightEdge.A);
				}
				// previousRight is null only after a pass with no right child; edge is then null
				// too, so the loop ends before reading it.
				nM level;
				if (rightChild != null)
				{
					rightChild.W(origin, cix / 2.0);
					level = new nM(nfM.l(previousRight.I(), rightChild.I(), '˛', 749));
				}
				else
				{
					level = new nM(previousRight.I());
				}
				leftChild.W(level, cix / 2.0);
				// The left child is shifted by whichever distance nUj.N picks, less cix/2: either
				// the distance from cursor to its gz(3), or the distance to a segment at level
				// ending at its P().
				double toContour = cursor.C(leftChild.gz(3));
				double toLevel = cursor.C(new nM(origin.U, level.U, leftChild.P()));
				leftChild.BB(nUj.N(toContour, toLevel, 'ɵ', 'Ȑ') - cix / 2.0);
				cursor.N(origin.U, level.U, leftChild.P());
				// Both children of a pair go to firstChild.wf, not to neC; neC receives firstChild
				// only at the end.
				if (rightChild != null)
				{
					rightChild.u(cursor, cix / 2.0);
					neO.AEj rightPort = m(rightEdge, rightChild);
					rightPort.gB(0);
					rightPort.h();
					minX = nUj.N(minX, rightChild.P(), 'Ţ', 'ć');
					maxX = nfM.l(maxX, rightChild.P(), 'ǃ', 501);
					rightChild.W();
					rightChild.Be(cursor);
					rightChild.Bn(anchor);
					firstChild.wf(rightChild);
				}
				neO.AEj leftPort = m(leftEdge, leftChild);
				leftPort.gB(0);
				leftPort.h();
				minX = nUj.N(minX, leftChild.P(), 'ů', 'Ċ');
				maxX = nfM.l(maxX, leftChild.P(), 'ȟ', 553);
				leftChild.W();
				leftChild.Bn(anchor);
				leftChild.Be(cursor);
				firstChild.wf(leftChild);
				edge = rightEdge;
				previousRight = rightChild;
			}
			// The bus spans from minX to maxX, further widened by neC.d() and neC.q(), at the
			// first child's port offset.
			this.busPlacer.P(neC, cjc, cix / 2.0);
			minX = nUj.N(minX, neC.d(), 'Ζ', 'ϳ');
			maxX = Math.Max(maxX, neC.q());
			nM bus = new nM(minX, maxX, offset);
			neC.Bm(bus);
			neC.wf(firstChild);
			ConfigureParentEdge(a, (sbyte)b, neC);
			return neC;
		}

		/// <summary>
		/// Direction b (0 to 3) picks the closing call (gB, gV, W or gy), and constraint side 2, 4
		/// or 8 adds G, k or o calls. Nodes with no a.a return after q and W only, and any other b
		/// value only calls W twice.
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
				ports.N(0, true);
				ports.gV(1);
				break;
			case 2:
				switch (side)
				{
				case 2:
					ports.G(0, true);
					ports.k(0, true);
					ports.N(0, true);
					ports.k(1, true);
					break;
				case 4:
					ports.k(0, true);
					ports.N(0, true);
					ports.k(1, true);
					break;
				case 8:
					ports.o(0, true);
					ports.N(0, true);
					ports.o(1, true);
					break;
				default:
					ports.N(0, true);
					ports.o(1, true);
					break;
				}
				ports.W(1);
				break;
			case 3:
				switch (side)
				{
				// Side 1 adds nothing, while any side other than 1, 2 or 4 gets o(0, true).
				case 1:
					break;
				case 2:
					ports.G(0, true);
					ports.o(0, true);
					break;
				case 4:
					ports.k(0, true);
					break;
				default:
					ports.o(0, true);
					break;
				}
				ports.N(0, true);
				ports.gy(1);
				break;
			}
			c.W();
		}

		public virtual neM.Amg E
		{
			get
			{
				return this.busPlacer;
			}
			set
			{
				this.busPlacer = value;
			}
		}
	}
}
