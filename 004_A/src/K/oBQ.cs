/*
 * Enlarges nodes by per-side margins rounded up to multiples of a minimum distance, then shrinks
 * them back and re-anchors their edges. The constructor creates a node map of margin records and
 * registers it on the graph under key j, where oBx reads it. W adds a record and enlarges one
 * node. d must run once afterwards: it records each edge's end points and the axis of its end
 * segments, lets every record restore its node, then disposes all maps. After d, W returns null
 * and d does nothing.
 */
using System.Runtime.CompilerServices;

namespace K
{
	/// <summary>
	/// Enlarges nodes by margins that are rounded to the minimum distance and
	/// registers them under <see cref="j"/>. Afterwards the original node sizes
	/// are restored and the edge end points are moved accordingly.
	/// </summary>
	internal sealed class oBQ
	{
		private kJ graph;
		private int minDistance;
		private YB marginMap;
		/// <summary>
		/// Edge maps filled by d before any node is restored: the axis of the segment at each end,
		/// and the end points as they lie on the enlarged nodes.
		/// </summary>
		private Yw startDirections;
		private Yw endDirections;
		private Yw startPoints;
		private Yw endPoints;

		public oBQ(kJ graph, int minDist) 
		{
			this.graph = graph;
			this.minDistance = minDist;
			this.startDirections = graph.wu();
			this.endDirections = graph.wu();
			this.startPoints = graph.wu();
			this.endPoints = graph.wu();
			this.marginMap = graph.wx();
			// Registering under j lets other code look up a node's margin record through the
			// graph.
			graph.u(j, this.marginMap);
		}

		/// <summary>
		/// Registers margins for a node and enlarges the node by them.
		/// </summary>
		/// <returns>The registered margins or <c>null</c> if nothing can be registered.</returns>
		public apj W(YM a, double b, double c, double e, double f) 
		{
			// A null map means d has already run and the maps are disposed.
			if (this.marginMap == null)
			{
				return null;
			}
			// The record takes b, c, e, f as top, bottom, left and right, and saves the node's
			// current size as the size to restore, so it must be built before the resize below.
			oBQ.apj margins = new oBQ.apj(this, a, b, c, e, f);
			this.marginMap.s(a, margins);
			// g adds the rounded left and right offsets to the width, and top and bottom to the
			// height.
			this.graph.l(a, margins.g());
			return margins;
		}

		/// <summary>
		/// Disposes the data maps created by this instance.
		/// </summary>
		private void P() 
		{
			this.graph.ch(this.startDirections);
			this.graph.ch(this.endDirections);
			this.graph.ch(this.startPoints);
			this.graph.ch(this.endPoints);
			// The registration under j is removed before the map is disposed, and marginMap is
			// nulled so W and d become no-ops.
			this.graph.cn(j);
			this.graph.cR(this.marginMap);
			this.marginMap = null;
		}

		/// <summary>
		/// Classifies an edge end from its first two cursor points. Equal x gives w when y
		/// increases and U otherwise, including identical points. Otherwise it gives p when x
		/// increases and A when it decreases. For b false, s is called on the cursor before
		/// reading, and d stores that result as the end direction.
		/// </summary>
		private ofR W(YE a, bool b) 
		{
			oM cursor = this.graph.Ue(a);
			if (!b)
			{
				cursor.s();
			}
			of first = (of) cursor.o();
			of second = (of) cursor.o();
			if (first.F == second.F)
			{
				if (first.a_ < second.a_)
				{
					return ofR.w;
				}
				return ofR.U;
			}
			if (first.F < second.F)
			{
				return ofR.p;
			}
			return ofR.A;
		}

		public void d() 
		{
			if (this.marginMap == null)
			{
				return;
			}
			// Every edge is recorded before any record's P runs, since P rewrites edge end points
			// from these stored values.
			Yf edges = this.graph.wF();
			while (edges.D)
			{
				YE edge = edges.p;
				this.startDirections.s(edge, W(edge, true));
				this.endDirections.s(edge, W(edge, false));
				this.startPoints.s(edge, this.graph.Ug(edge));
				this.endPoints.s(edge, this.graph.Ux(edge));
				edges.h();
			}

			Yg nodes = this.graph.wo();
			while (nodes.D)
			{
				YM node = nodes.x;
				// Only nodes passed to W have a record; other nodes were never enlarged and are
				// left alone.
				oBQ.apj margins = (oBQ.apj) this.marginMap.s(node);
				if (margins != null)
				{
					margins.P();
				}
				nodes.h();
			}

			// Disposal comes last because each record's P reads the four edge maps.
			P();
		}

		/// <summary>
		/// Margin record of one node: four rounded offsets and the node's size before enlargement.
		/// </summary>
		public sealed class apj
		{
			private YM node;
			private int[] offsets;
			private oz originalSize;
			private readonly oBQ owner;

			public apj(oBQ e, YM f, double i, double l, double o, double p) 
			{
				this.owner = e;
				this.node = f;
				this.offsets = new int[4];
				int top = Cw.aaj.t(0, YR.th(ong.F(i, 350, 267)), 906, 920);
				int bottom = Cw.aaj.t(0, YR.th(ong.F(l, 714, 671)), 364, 382);
				int left = Cw.aaj.t(0, YR.th(ong.F(o, 341, 256)), 586, 600);
				int right = Cw.aaj.t(0, YR.th(ong.F(p, 574, 619)), 434, 416);
				// Rounds top up to the next multiple of minDistance. minDistance must be nonzero,
				// because the integer remainder throws on zero.
				int topPadding;
				if (top % this.owner.minDistance == 0)
				{
					topPadding = 0;
				}
				else
				{
					topPadding = this.owner.minDistance - top % this.owner.minDistance;
				}

				int bottomPadding;
				if (bottom % this.owner.minDistance == 0)
				{
					bottomPadding = 0;
				}
				else
				{
					bottomPadding = this.owner.minDistance - bottom % this.owner.minDistance;
				}

				// If top plus bottom spans an odd number of minDistance units, one more unit goes
				// to the side with the smaller padding, or to top on a tie. Example with
				// minDistance 10, top 13 and bottom 5: paddings 7 and 5 give 20 + 10, which is
				// three units. Since 7 > 5, bottom gets another 10, giving 20 and 20.
				if ((top + topPadding + bottom + bottomPadding) / this.owner.minDistance % 2 == 1)
				{
					if (topPadding <= bottomPadding)
					{
						topPadding += this.owner.minDistance;
					}
					else
					{
						bottomPadding += this.owner.minDistance;
					}
				}

				int leftPadding;
				if (left % this.owner.minDistance == 0)
				{
					leftPadding = 0;
				}
				else
				{
					leftPadding = this.owner.minDistance - left % this.owner.minDistance;
				}

				int rightPadding;
				if (right % this.owner.minDistance == 0)
				{
					rightPadding = 0;
				}
				else
				{
					rightPadding = this.owner.minDistance - right % this.owner.minDistance;
				}

				// Same parity rule horizontally, with left winning a tie.
				if ((left + leftPadding + right + rightPadding) / this.owner.minDistance % 2 == 1)
				{
					if (leftPadding <= rightPadding)
					{
						leftPadding += this.owner.minDistance;
					}
					else
					{
						rightPadding += this.owner.minDistance;
					}
				}

				// offsets holds top, bottom, left and right in that order; a, h, c and b read them
				// back.
				this.offsets[0] = top + topPadding;
				this.offsets[1] = bottom + bottomPadding;
				this.offsets[2] = left + leftPadding;
				this.offsets[3] = right + rightPadding;
				// Read before W enlarges the node, so this is the size P restores.
				this.originalSize = this.owner.graph.Uf(f);
			}

			[SpecialName]
			public int a() 
			{
				return this.offsets[0];
			}

			[SpecialName]
			public int h() 
			{
				return this.offsets[1];
			}

			[SpecialName]
			public int c() 
			{
				return this.offsets[2];
			}

			[SpecialName]
			public int b() 
			{
				return this.offsets[3];
			}

			[SpecialName]
			public oz g() 
			{
				// Sizes come from the node's own graph, which W resizes right after this call.
				kJ layoutGraph = (kJ) this.node.R;
				double width = layoutGraph.Un(this.node);
				double height = layoutGraph.UU(this.node);
				// Indices 0 and 1 grow the height and 2 and 3 grow the width. For example, 40×30
				// with offsets 20, 20, 10, 10 gives 60×70.
				for (int index = 0; index < this.offsets.Length; ++index)
				{
					if (index == 0 || index == 1)
					{
						height += offsets[index];
					}
					else
					{
						width += offsets[index];
					}
				}

				return new oz(width, height);
			}

			public void P() 
			{
				// With no positive offset, the node and its edges are left untouched.
				if (!k())
				{
					return;
				}
				of position = this.owner.graph.d(this.node);
				// The node shrinks back to originalSize, and its position moves by the left and
				// top offsets.
				of newPosition = new of(position.F + c(), position.a_ + a());
				this.owner.graph.l(this.node, this.originalSize);
				this.owner.graph.n(this.node, newPosition);

				// Each recorded end point is pulled in along its segment's axis: U moves y by
				// +top, w by −bottom, A moves x by +left, and p by −right. Edges from WU use the
				// start records and R; edges from WW use the end records and d.
				Yf firstEdges = this.node.WU();
				while (firstEdges.D)
				{
					YE edge = firstEdges.p;
					of point = (of) this.owner.startPoints.s(edge);
					ofR direction = (ofR) this.owner.startDirections.s(edge);
					if (direction.Or(ofR.U))
					{
						this.owner.graph.R(edge, new of(point.F, point.a_ + a()));
					}
					else if (direction.Or(ofR.w))
					{
						this.owner.graph.R(edge, new of(point.F, point.a_ - h()));
					}
					else if (direction.Or(ofR.A))
					{
						this.owner.graph.R(edge, new of(point.F + c(), point.a_));
					}
					else if (direction.Or(ofR.p))
					{
						this.owner.graph.R(edge, new of(point.F - b(), point.a_));
					}

					firstEdges.h();
				}

				Yf secondEdges = this.node.WW();
				while (secondEdges.D)
				{
					YE edge = secondEdges.p;
					of point = (of) this.owner.endPoints.s(edge);
					ofR direction = (ofR) this.owner.endDirections.s(edge);
					if (direction.Or(ofR.U))
					{
						this.owner.graph.d(edge, new of(point.F, point.a_ + a()));
					}
					else if (direction.Or(ofR.w))
					{
						this.owner.graph.d(edge, new of(point.F, point.a_ - h()));
					}
					else if (direction.Or(ofR.A))
					{
						this.owner.graph.d(edge, new of(point.F + c(), point.a_));
					}
					else if (direction.Or(ofR.p))
					{
						this.owner.graph.d(edge, new of(point.F - b(), point.a_));
					}

					secondEdges.h();
				}
			}

			[SpecialName]
			public oz d() 
			{
				return this.originalSize;
			}

			public bool k() 
			{
				for (int index = 0; index < this.offsets.Length; ++index)
				{
					if (this.offsets[index] > 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Graph key for the margin map: the constructor registers under it, P removes it, and oBx
		/// reads margins through it.
		/// </summary>
		public static readonly string j = "MIN_DIST_DP_KEY";
	}
}
