using System;


namespace H
{
	internal sealed partial class CYn
	{
		private Ys graph;
		private int gridSpacing;

		private YG nodeInsets;
		private YY sourceSides;
		private YY targetSides;
		private YY sourcePoints;
		private YY targetPoints;

        public CYn(Ys graph, int gridSpacing)
        {
            this.graph = graph;
            this.gridSpacing = gridSpacing;
            sourceSides = graph.AO();
            targetSides = graph.AO();
            sourcePoints = graph.AO();
            targetPoints = graph.AO();
            // The same map is then registered under key brc; CUM.dy looks it up with that key and
            // casts its entries to CYn.KJJ.
            nodeInsets = graph.AH();
            ((zaldaNia.jalsaTro.Algorithms.Graph) graph).L(brc, nodeInsets);
        }

        /// <summary>
        /// Returns null and stores nothing when nodeInsets is null. The KJJ is built before graph.E
        /// is called, so its constructor reads the node's bounds before that call.
        /// </summary>
        public KJJ r(Ya node, double top, double bottom, double left, double right)
        {
            if (nodeInsets == null)
            {
                return null;
            }
            KJJ insets = new KJJ(this, node, top, bottom, left, right);
            nodeInsets.I(node, insets);
            graph.E(node, insets.g());
            return insets;
        }

		/// <summary>
		/// Hands every map made in the constructor back to the graph. S() calls this last, after
		/// all KJJ.C calls that read the edge maps.
		/// </summary>
		private void DisposeMaps()
		{
			graph.vI(sourceSides);
			graph.vI(targetSides);
			graph.vI(sourcePoints);
			graph.vI(targetPoints);
			graph.vq(brc);
			graph.vy(nodeInsets);
		}

		/// <summary>
		/// Picks the side from the first two points of the edge's list. If V differs, a growing V
		/// gives boe and a shrinking V gives w. If V is equal, a growing h gives x and anything
		/// else gives U. For example, first (0,0) and second (10,0) gives boe. For the target end,
		/// points.w() runs before the two points are read.
		/// </summary>
		private zn GetPortSide(YC edge, bool atSource)
		{
			Cf points = graph.f(edge);
			if (!atSource)
			{
				points.w();
			}
			CG first = (CG) points.h();
			CG second = (CG) points.h();
			if (first.V != second.V)
			{
				if (first.V < second.V)
				{
					return zn.boe;
				}
				return zn.w;
			}
			if (first.h < second.h)
			{
				return zn.x;
			}
			return zn.U;
		}

		/// <summary>
		/// Works in two passes. Every edge's sides and end points are recorded first. Then C is
		/// called for each node that has a KJJ, and C reads those records, so the edge loop has to
		/// come first.
		/// </summary>
		public void S()
		{
			if (nodeInsets == null)
			{
				return;
			}
			YU edges = graph.AP();
			while (edges.g)
			{
				YC edge = edges.v;
				sourceSides.I(edge, GetPortSide(edge, true));
				targetSides.I(edge, GetPortSide(edge, false));
				sourcePoints.I(edge, graph.o(edge));
				targetPoints.I(edge, graph.z(edge));
				edges.e();
			}
			YK nodes = graph.z();
			while (nodes.g)
			{
				Ya node = nodes.u;
				KJJ insets = (KJJ) nodeInsets.D(node);
				if (insets != null)
				{
					insets.C();
				}
				nodes.e();
			}
			DisposeMaps();
		}

		public static readonly string brc = "MIN_DIST_DP_KEY";

		public sealed partial class KJJ
		{
		    private Ya node;
			private int[] insets;
			private Cl bounds;
		    private readonly CYn owner;

            /// <summary>
            /// Each inset is rounded up to a multiple of the grid spacing. If top plus bottom, or
            /// left plus right, then comes to an odd number of spacings, one more spacing is added
            /// to the side with the smaller padding. Example with spacing 10: top 13 gets 7 and
            /// bottom 5 gets 5, giving 30, which is three spacings. Bottom has the smaller padding,
            /// so it gets 10 more, ending at top 20 and bottom 20.
            /// </summary>
            public KJJ(CYn owner, Ya node, double top, double bottom, double left, double right)
			{
				this.owner = owner;
				this.node = node;
				insets = new int[4];
				int topInset = xU.At.r(0, (int) UP.X(top, 'ǋ', 471), 577, 550);
				int bottomInset = xU.At.r(0, (int) UP.X(bottom, '͓', 847), 882, 789);
				int leftInset = xU.At.r(0, (int) UP.X(left, 'ė', 267), 788, 883);
				int rightInset = xU.At.r(0, (int) UP.X(right, 'Ď', 274), 900, 995);
				// A gridSpacing of zero makes the modulo operations below throw
				// DivideByZeroException.
				int spacing = owner.gridSpacing;

				int topPadding = topInset % spacing == 0 ? 0 : spacing - topInset % spacing;
				int bottomPadding = bottomInset % spacing == 0 ? 0 : spacing - bottomInset % spacing;
				if ((topInset + topPadding + bottomInset + bottomPadding) / spacing % 2 == 1)
				{
					// When both paddings are equal, the extra spacing goes to top, and in the same
					// way to left below.
					if (topPadding <= bottomPadding)
					{
						topPadding += spacing;
					}
					else
					{
						bottomPadding += spacing;
					}
				}

				int leftPadding = leftInset % spacing == 0 ? 0 : spacing - leftInset % spacing;
				int rightPadding = rightInset % spacing == 0 ? 0 : spacing - rightInset % spacing;
				if ((leftInset + leftPadding + rightInset + rightPadding) / spacing % 2 == 1)
				{
					if (leftPadding <= rightPadding)
					{
						leftPadding += spacing;
					}
					else
					{
						rightPadding += spacing;
					}
				}

				// Array order is top, bottom, left, right; a(), h(), c() and b() return them in
				// that order.
				insets[0] = topInset + topPadding;
				insets[1] = bottomInset + bottomPadding;
				insets[2] = leftInset + leftPadding;
				insets[3] = rightInset + rightPadding;
				bounds = owner.graph.G(node);
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			public int a()
			{return insets[0];}

			[global::System.Runtime.CompilerServices.SpecialName]
			public int h()
			{return insets[1];}

			[global::System.Runtime.CompilerServices.SpecialName]
			public int c()
			{return insets[2];}

			[global::System.Runtime.CompilerServices.SpecialName]
			public int b()
			{return insets[3];}

			/// <summary>
			/// Does nothing when every inset is zero or less. Otherwise it shifts the node location
			/// by (left, top) and puts back the bounds read in the constructor. Then it sets each
			/// edge end to its recorded point, moved by the inset for its recorded side.
			/// </summary>
			public void C()
			{
				if (!S())
				{
					return;
				}
				CG location = owner.graph.d(node);
				CG moved = new CG(location.V + c(), location.h + a());
				owner.graph.E(node, bounds);
				owner.graph.p(node, moved);

				YU outEdges = node.G();
				while (outEdges.g)
				{
					YC edge = outEdges.v;
					CG point = (CG) owner.sourcePoints.D(edge);
					zn side = (zn) owner.sourceSides.D(edge);
					// For side U the top inset is added to h, and for x the bottom inset is
					// subtracted. For w the left inset is added to V, and for boe the right inset
					// is subtracted. A side matching none of these leaves the end unchanged.
					// Example: a recorded source point (5, -20) on side U with top 20 becomes (5,
					// 0).
					if (side.R(zn.U))
					{
						owner.graph.d(edge, new CG(point.V, point.h + a()));
					}
					else if (side.R(zn.x))
					{
						owner.graph.d(edge, new CG(point.V, point.h - h()));
					}
					else if (side.R(zn.w))
					{
						owner.graph.d(edge, new CG(point.V + c(), point.h));
					}
					else if (side.R(zn.boe))
					{
						owner.graph.d(edge, new CG(point.V - b(), point.h));
					}
					outEdges.e();
				}

				// Incoming edges get the same shifts, applied to their target end using
				// targetPoints and targetSides.
				YU inEdges = node.o();
				while (inEdges.g)
				{
					YC edge = inEdges.v;
					CG point = (CG) owner.targetPoints.D(edge);
					zn side = (zn) owner.targetSides.D(edge);
					if (side.R(zn.U))
					{
						owner.graph.T(edge, new CG(point.V, point.h + a()));
					}
					else if (side.R(zn.x))
					{
						owner.graph.T(edge, new CG(point.V, point.h - h()));
					}
					else if (side.R(zn.w))
					{
						owner.graph.T(edge, new CG(point.V + c(), point.h));
					}
					else if (side.R(zn.boe))
					{
						owner.graph.T(edge, new CG(point.V - b(), point.h));
					}
					inEdges.e();
				}
			}

            [global::System.Runtime.CompilerServices.SpecialName]
            public Cl d()
            {return bounds;}

            /// <summary>
            /// Returns true as soon as any inset is positive, and false when all four are zero or
            /// negative.
            /// </summary>
            public bool S()
            {
                for (int index = 0; index < insets.Length; index++)
                {
                    if (insets[index] > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
		}
	}
}
namespace H
{
	/// <summary>
	/// Answers every size and offset query with 0, and d3 and d4 with 1. Membership comes from the
	/// subgraph given to dy, which must run before gn or gJ.
	/// </summary>
	internal sealed class CYz : CYs
	{
		private zE graph;

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool dx()
	    {
	        return true;
	    }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void dy(zE subgraph)
	    {
	        Yf.a(this, "Point Node Model !");
	        graph = subgraph;
	    }

		public bool gn(Ya node)
		{
			return graph.uy(node);
		}

		public int gA(Ya node)
		{
			return 0;
		}

		public int gc(Ya node)
		{
			return 0;
		}

		public bool gJ(Ya node)
		{
			return graph.uy(node);
		}

        [global::System.Runtime.CompilerServices.SpecialName]
        public double d3()
        {
            return 1d;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public int d4()
        {
            return 1;
        }

        public bool sl()
	    {
	        return true;
	    }

		public int gQ(Ya node)
		{
			return 0;
		}

		public int gy(Ya node)
		{
			return 0;
		}

        public void su()
        {
        }
	}
}
namespace H
{
	internal sealed class CUM : CYs
	{
        private zE graph;

        private YG includedNodes;

        private YG sizeMap;

        private YG offsetMap;

		/// <summary>
		/// Set by dy and returned by d3.
		/// </summary>
		private int subdivisions;
		private int prescribedSize;

		public CUM(int size)
		{
			prescribedSize = size;
		}

	    /// <summary>
	    /// Makes two passes over all nodes of the base graph. The first narrows spacing down from
	    /// prescribedSize so each included node's ports fit. The second uses the final spacing and
	    /// subdivisions to fill offsetMap and sizeMap for included nodes.
	    /// </summary>
	    [global::System.Runtime.CompilerServices.SpecialName]
		public void dy(zE subgraph)
		{
			Yf.a(this, "Prescribed size model !");
			graph = subgraph;
			Ys baseGraph = (Ys) (object) subgraph.p();
			includedNodes = baseGraph.AH();
			sizeMap = baseGraph.AH();
			offsetMap = baseGraph.AH();
			double spacing = prescribedSize;
			YM marginMap = baseGraph.PF(sM.q);
			// Reads the KJJ objects CYn registered under brc. When insetMap is null, or a node has
			// no entry, its insets count as 0.
			YM insetMap = baseGraph.PF(CYn.brc);

			for (YK nodes = baseGraph.z(); nodes.g; nodes.e())
			{
				Ya node = nodes.u;
				if (!subgraph.uy(node))
				{
					// Every base-graph node gets a true or false entry, so gn can answer for nodes
					// outside the subgraph too. Only included nodes go on to the code below.
					includedNodes.n(node, false);
					continue;
				}
				includedNodes.n(node, true);
				int[][] ports = subgraph.uD(node);
				int[] sideCounts = new int[4];
				// For each side, equal first and last entries give the count directly. Otherwise
				// the larger of the two, adjusted by the middle entry, is passed through xU.At.r.
				for (int side = 0; side < 4; side++)
				{
					int first = ports[side][0];
					int last = ports[side][2];
					if (first == last)
					{
						sideCounts[side] = first;
					}
					else
					{
						int larger = first < last ? last : first;
						sideCounts[side] = xU.At.r(0, larger - (1 - ports[side][1]), 358, 257);
					}
				}

				int margin = 0;
				if (marginMap != null)
				{
					margin = marginMap.W(node);
				}

				int top = 0;
				int bottom = 0;
				int left = 0;
				int right = 0;
				if (insetMap != null)
				{
					CYn.KJJ insets = (CYn.KJJ) insetMap.D(node);
					if (insets != null)
					{
						top = insets.a();
						bottom = insets.h();
						left = insets.c();
						right = insets.b();
					}
				}

				// Sides 1 and 3 limit the vertical spacing, and sides 0 and 2 the horizontal one.
				int verticalCount = sideCounts[1] > sideCounts[3] ? sideCounts[1] : sideCounts[3];
				int horizontalCount = sideCounts[0] > sideCounts[2] ? sideCounts[0] : sideCounts[2];
				double halfWidth = (baseGraph.T(node) - left - right) / 2d;
				double halfHeight = (baseGraph.i(node) - top - bottom) / 2d;
				if (margin > zG.B(halfWidth, halfHeight, 39, 116))
				{
					margin = (int) zU.y(zG.B(halfWidth, halfHeight, 29, 78), 'ñ', '·');
				}
				halfWidth -= margin;
				halfHeight -= margin;
				// Starting at int.MaxValue means a direction with no ports never lowers spacing.
				// Example: prescribedSize 10, height 100, top plus bottom 20, margin 0 and 8 ports
				// give halfHeight 40 and verticalSpacing 5, so spacing drops to 5.
				double horizontalSpacing = int.MaxValue;
				double verticalSpacing = int.MaxValue;
				if (verticalCount > 0)
				{
					verticalSpacing = halfHeight / verticalCount;
				}
				if (verticalSpacing < spacing)
				{
					spacing = verticalSpacing;
				}
				if (horizontalCount > 0)
				{
					horizontalSpacing = halfWidth / horizontalCount;
				}
				if (horizontalSpacing < spacing)
				{
					spacing = horizontalSpacing;
				}
			}

			// A spacing of zero would make the divisions by spacing below divide by zero, so it is
			// set to 1.
			if (spacing == 0d)
			{
				spacing = 1d;
			}
			if (spacing > 1d)
			{
				spacing = zU.y(spacing, 'Z', '\u001C');
			}
			else
			{
				spacing = 1d / UP.X(1d / spacing, 'ǫ', 503);
			}
			// Subdivisions is a whole number, and spacing is then recomputed so that it divides
			// prescribedSize exactly. With prescribedSize 10, a value of 3 reaching this line
			// gives 4 subdivisions and a spacing of 2.5.
			subdivisions = (int) System.Math.Ceiling(prescribedSize / spacing);
			spacing = (double) prescribedSize / subdivisions;

			for (YK nodes = baseGraph.z(); nodes.g; nodes.e())
			{
				Ya node = nodes.u;
				if (!subgraph.uy(node))
				{
					continue;
				}
				int nodeMargin = 0;
				if (marginMap != null)
				{
					nodeMargin = marginMap.W(node);
				}

				int top = 0;
				int bottom = 0;
				int left = 0;
				int right = 0;
				if (insetMap != null)
				{
					CYn.KJJ insets = (CYn.KJJ) insetMap.D(node);
					if (insets != null)
					{
						top = insets.a();
						bottom = insets.h();
						left = insets.c();
						right = insets.b();
					}
				}

				// Here the half sizes cover the whole node; insets only enter the margin cap
				// below.
				double halfWidth = baseGraph.T(node) / 2d;
				double halfHeight = baseGraph.i(node) / 2d;
				// Both cell counts are doubled, so cellsX * subdivisions is even and halving it on
				// the offset lines loses nothing to integer division.
				int cellsX = (int) UP.X(halfWidth / prescribedSize, 'µ', 169) * 2;
				int cellsY = (int) UP.X(halfHeight / prescribedSize, '¶', 170) * 2;
				if (nodeMargin > zG.B((2d * halfWidth - left - right) / 2d, (2d * halfHeight - top - bottom) / 2d, 767, 684))
				{
					nodeMargin = (int) zU.y(zG.B((2d * halfWidth - left - right) / 2d, (2d * halfHeight - top - bottom) / 2d, 216, 139), 'ʰ', '˶');
				}
				int offsetX = (int) (cellsX * subdivisions / 2 - zU.y((halfWidth - nodeMargin) / spacing, 'í', '«'));
				int offsetY = (int) (cellsY * subdivisions / 2 - zU.y((halfHeight - nodeMargin) / spacing, 'Ɠ', 'Ǖ'));
				offsetMap.I(node, new sR(offsetX, offsetY));
				sizeMap.I(node, new sR(cellsX, cellsY));
			}
		}

		/// <summary>
		/// Only nodes included in dy have offset and size entries.
		/// </summary>
		public int gQ(Ya node)
		{
			sR offset = (sR) offsetMap.D(node);
			return offset.t;
		}

		public int gy(Ya node)
		{
			sR offset = (sR) offsetMap.D(node);
			return offset.Q;
		}

		public bool gn(Ya node)
		{
			return includedNodes.Pk(node);
		}

		public int gA(Ya node)
		{
			sR size = (sR) sizeMap.D(node);
			return size.t;
		}

		public int gc(Ya node)
		{
			sR size = (sR) sizeMap.D(node);
			return size.Q;
		}

		public bool gJ(Ya node)
		{
			return gn(node);
		}

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool dx()
        {
            return false;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public double d3()
        {
            return subdivisions;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public int d4()
        {
            return 1;
        }

        public bool sl()
	    {
	        return true;
	    }

		/// <summary>
		/// Passes the three maps made in dy to vy on the subgraph's base graph.
		/// </summary>
		public void su()
		{
			graph.p().vy(includedNodes);
			graph.p().vy(sizeMap);
			graph.p().vy(offsetMap);
		}
	}
}
