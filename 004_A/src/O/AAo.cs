/*
 * Sets up cost rules around included group nodes and registers a provider for them with the
 * handler set given at construction. For each included group, TQ builds an inner rule and an outer
 * muC rule. It then adds each group's outer rule to the inner list of its nearest included
 * ancestor, or to a root list. Each node that is not an included group, or whose item reports go()
 * false, is mapped to its scope's list. Edges between groups get a value from the groups'
 * positions or sizes, and the node map is wrapped in a mur and added to handlers. k reverses that
 * registration, so it must follow TQ.
 */
using System;
using System.IO;
namespace O
{
	internal sealed class AAo : ox
	{
  
		private readonly hA handlers;
		/// <summary>
		/// Filled by TQ and kept after it returns, because the registered mur reads it; k disposes
		/// it.
		/// </summary>
		private Ds nodeCosts;
		/// <summary>
		/// Non-null only from a TQ that found at least one included group until the next k.
		/// </summary>
		private AAo.mur costProvider;
    
		internal AAo(hA handlers)
		{
			this.handlers = handlers;
		}
    
		/// <summary>
		/// Returns Rc.m(true) when the graph has no oF.t data, so callers never get null.
		/// </summary>
		private Dx GetIncluded(yW graph)
		{
			Dx included = graph.DV(oF.t);
			if (included == null)
			{
				return Rc.m(true);
			}
			return included;
		}
    
		public void TQ(oc context, oQ layout)
		{
			yW graph = layout.it();
			if (yk.Y(graph))
			{
				return;
			}
			Dx insetMap = graph.DV(yF.y);
			nodeCosts = graph.pk();
			yk hierarchy = new yk(graph);
			// innerCosts holds one list per included group and outerCosts one muC rule per group;
			// both are disposed at the end of TQ. rootCosts collects the outer rules of groups
			// with no included ancestor.
			Ds innerCosts = graph.pk();
			Ds outerCosts = graph.pk();
			yx rootCosts = new yx();
			yh defaultInsets = new yh(5.0, 5.0, 5.0, 5.0);
			Dx included = GetIncluded(graph);
			int count = 0;
			Do nodes = graph.po();
			while (nodes.S)
			{
				ag node = nodes.C;
				if (hierarchy.o(node) && included.z(node))
				{
					count++;
					yh insets = defaultInsets;
					if (insetMap != null)
					{
						yh customInsets = AR.C(insetMap.p(node));
						if (customInsets != null)
						{
							insets = customInsets;
						}
					}
					// Insets work as in AAM.Dl: 5 per side, or a yh from the yF.y data through
					// AR.C.
					double x = graph.j(node) + insets.v;
					double y = graph.g(node) + insets.H;
					double width = graph.A(node) - insets.v - insets.E;
					double height = graph.L(node) - insets.H - insets.u;
					// radius is a tenth of Ru.K of the inner width and height; it rounds the inner
					// shape and sets how far the outer rule reaches past the group.
					double radius = Ru.K(width, height, 22, 87) / 10.0;
					oG inner = new oG(new AAx(x, y, width, height, radius), oG.J, 0.0, 1.0);
					inner.b(10.0);
					yx innerList = new yx(1);
					innerList.Add(inner);
					innerCosts.u(node, innerList);
					// The outer box is the full group bounds grown by radius on every side: a
					// group at (0, 0) sized 100×60 with radius 4 gives a box at (-4, -4) sized
					// 108×68.
					oG outer = new oG(new AAo.muC(graph.j(node) - radius, graph.g(node) - radius, graph.A(node) + 2.0 * radius, graph.L(node) + 2.0 * radius, radius), oG.E, 0.0, 1.0);
					outer.a(oG.B);
					outer.b(10.0);
					outerCosts.u(node, outer);
					layout.MI(node).d(1.0);
					layout.MI(node).b(true);
				}
				nodes.R();
			}

			// With no included group nothing is linked or registered, but the two rule maps are
			// still disposed below and nodeCosts stays allocated until k.
			if (count > 0)
			{
				Do groupCursor = graph.po();
				while (groupCursor.S)
				{
					ag group = groupCursor.C;
					if (hierarchy.o(group) && included.z(group))
					{
						ag parent = hierarchy.q(group);
						// Skips excluded ancestors so a nested group's outer rule goes to the nearest
						// included group above it, or to the list applied to nodes that sit at the
						// root when there is none.
						while (parent != hierarchy.S && !included.z(parent))
						{
							parent = hierarchy.q(parent);
						}
						if (parent != hierarchy.S)
						{
							((yx)innerCosts.p(parent)).Add(outerCosts.p(group));
						}
						else
						{
							rootCosts.Add(outerCosts.p(group));
						}
					}
					groupCursor.R();
				}

				// Runs after the linking loop, so each list already holds the outer rules of the
				// child groups. Included groups whose item reports go() true are skipped; every
				// other node gets the list of its nearest included ancestor, or rootCosts.
				Do nodeCursor = graph.po();
				while (nodeCursor.S)
				{
					ag current = nodeCursor.C;
					if (!layout.MI(current).go() || !included.z(current))
					{
						ag parent = hierarchy.q(current);
						while (parent != hierarchy.S && !included.z(parent))
						{
							parent = hierarchy.q(parent);
						}
						if (parent == hierarchy.S)
						{
							nodeCosts.u(current, rootCosts);
						}
						else
						{
							nodeCosts.u(current, innerCosts.p(parent));
						}
					}
					nodeCursor.R();
				}

				DF edges = graph.pp();
				while (edges.S)
				{
					DA edge = edges.g;
					// Edges for which hierarchy.A is true are left alone. Only the direct parents
					// of edge.M and edge.d are checked, so an end inside an excluded group, or
					// both ends in one group, sets no value.
					if (!hierarchy.A(edge))
					{
						ag firstGroup = hierarchy.q(edge.M);
						ag secondGroup = hierarchy.q(edge.d);
						bool firstIncluded = firstGroup != hierarchy.S && included.z(firstGroup);
						bool secondIncluded = secondGroup != hierarchy.S && included.z(secondGroup);
						if (firstIncluded && secondIncluded && secondGroup != firstGroup)
						{
							// The squared distance between the two groups' f and s coordinates
							// goes to Ru.c, and the result goes to layout.MI(edge).a.
							double firstX = graph.f(firstGroup);
							double firstY = graph.s(firstGroup);
							double secondX = graph.f(secondGroup);
							double secondY = graph.s(secondGroup);
							double distance = Ru.c((secondX - firstX) * (secondX - firstX) + (secondY - firstY) * (secondY - firstY), 83, 18);
							layout.MI(edge).a(distance);
						}
						else if (secondIncluded && firstGroup == hierarchy.S)
						{
							// When one end sits at the root, the value is 0.3 times Ru.c of the
							// group's squared half-diagonal; for a 60×80 group that input is 30² +
							// 40² = 2500.
							double halfWidth = graph.A(secondGroup) / 2.0;
							double halfHeight = graph.L(secondGroup) / 2.0;
							double diagonal = Ru.c(halfWidth * halfWidth + halfHeight * halfHeight, 943, 1006);
							layout.MI(edge).a(diagonal * 0.3);
						}
						else if (firstIncluded && secondGroup == hierarchy.S)
						{
							double halfWidth = graph.A(firstGroup) / 2.0;
							double halfHeight = graph.L(firstGroup) / 2.0;
							double diagonal = Ru.c(halfWidth * halfWidth + halfHeight * halfHeight, 954, 1019);
							layout.MI(edge).a(diagonal * 0.3);
						}
					}
					edges.R();
				}

				// mur keeps nodeCosts itself, so the map must live until k removes the provider.
				costProvider = new AAo.mur(nodeCosts);
				handlers.a(costProvider);
			}
			// Only the per-group maps are disposed here; nodeCosts and the lists it refers to stay
			// with the registered provider.
			graph.Gw(innerCosts);
			graph.Gw(outerCosts);
			hierarchy.e();
		}

		/// <summary>
		/// Disposes nodeCosts through the layout's graph and removes the provider from handlers.
		/// Each field is nulled, so a second call does nothing.
		/// </summary>
		internal void k(oQ layout)
		{
			if (nodeCosts != null)
			{
				layout.it().Gw(nodeCosts);
				nodeCosts = null;
			}
			if (costProvider != null)
			{
				handlers.b(costProvider);
				costProvider = null;
			}
		}
    
		/// <summary>
		/// State 2 zeroes counter, and state 4 takes its next state from shared tables, so the path
		/// depends on data outside this method. Once state 5 is reached, the method returns
		/// Math.Abs(a), which throws OverflowException for long.MinValue. The return is certain
		/// because state 1 compares 1944 with 648 - 3 × 293 = -231, which always holds. State 3
		/// sets result to 10 before its table-driven jump.
		/// </summary>
		internal static long A(long a, int b, int c)
		{
			long result = default(long);
			int factor = default(int);
			int counter = 0;
			int limit;
			int state = 2;
			int[] numbers = NQ.N;
			char[] chars = GA.oI.um;
			byte[] bytes = AAF.O;
			for (; ; )
			{
				switch (state)
				{
					case 5:
						result = Math.Abs(a);
						state = 1;
						continue;
					case 1:
						counter++;
						factor = 293;
						limit = 648;
						if (1944 > limit - factor * 3)
						{
							state = 8;
							continue;
						}
						state = 0;
						continue;
					case 2:
						counter = 0;
						state = 4;
						continue;
					case 4:
						switch ((c ^ b) - 121 ^ counter)
						{
							case 0:
								state = chars[134] - 25049;
								break;
							default:
								state = numbers[134] - 13744;
								break;
						}
						continue;
					case 3:
						result = 10L;
						state = bytes[161] - 79;
						continue;
					case 9:
						state = 4;
						continue;
					case 8:
						return result;
					case 10:
						limit = 648;
						if (1944 > limit - factor * 3)
						{
							state = 8;
							continue;
						}
						state = 0;
						continue;
					case 11:
						counter = 0;
						state = 4;
						continue;
					case 6:
					case 7:
						state = 2;
						continue;
					case 0:
						state = 4;
						continue;
					default:
						state = 2;
						continue;
				}
			}
		}

        internal sealed class mur:AAy
        {
            /// <summary>
            /// Ju ignores its graph argument and always returns the map given at construction.
            /// </summary>
            private Dx map;
            internal mur(Dx map)
            {
                this.map = map;
            }

            protected override Dx Ju(yW a)
            {
                return map;
            }
        }

		/// <summary>
		/// Box with a corner radius, 50 unless set; every setter keeps centerX and centerY at the
		/// middle of the box, which W measures from.
		/// </summary>
		internal sealed class muC : oy
		{
			private double width;
			private double height;
            private double x;
            private double y;
            private double centerX;
            private double centerY;

			public void Y(double newX, double newY, double newWidth, double newHeight)
			{
				x = newX;
				y = newY;
				width = newWidth;
				height = newHeight;
				centerX = x + width / 2.0;
				centerY = y + height / 2.0;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double e()
			{
				return radius;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public void d(double value)
			{
				radius = value;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double b()
			{
				return height;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public void b(double value)
			{
				height = value;
				centerY = y + value / 2.0;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double c()
			{
				return width;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public void e(double value)
			{
				width = value;
				centerX = x + value / 2.0;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return x;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public void a(double value)
			{
				x = value;
				centerX = value + width / 2.0;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double d()
			{
				return y;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public void c(double value)
			{
				y = value;
				centerY = value + height / 2.0;
			}

			private double radius = 50.0;
      
			public muC()
			{
				centerX = x + width / 2.0;
				centerY = y + height / 2.0;
			}
      
			public muC(double newX, double newY, double newWidth, double newHeight, double newRadius)
			{
				centerX = x + width / 2.0;
				centerY = y + height / 2.0;
				Y(newX, newY, newWidth, newHeight);
				radius = newRadius;
			}
      
			/// <summary>
			/// Sorts the item's gp() point into outside, inner rectangle, edge band or corner. The
			/// inner rectangle is the box shrunk by radius on each side and yields Ty(dx, dy, 0)
			/// with MK. A band yields one offset divided by radius. A corner yields both raw
			/// offsets plus JM(1 - distance / radius).
			/// </summary>
			public AxA W(hM item, oc context, AxD result)
			{
				AxA location = item.gp();
				// A box with no area returns result exactly as passed in, without the MG reset.
				if (width <= 0.0 || height <= 0.0)
				{
					return result;
				}
				// With width 100, height 60 and radius 10, the inner rectangle is 80×40, so its
				// half extents are 40 and 20.
				double innerWidth = width - 2.0 * radius;
				double innerHeight = height - 2.0 * radius;
				double dx = location.gh() - centerX;
				double dy = location.gi() - centerY;
				// Items whose offset from the centre falls outside the box are reset and
				// get no cost.
				if (WA.G(dx, 81, 92) > width / 2.0 || WA.G(dy, 442, 439) > height / 2.0)
				{
					result.MG();
					return result;
				}
				if (WA.G(dx, 233, 228) <= innerWidth / 2.0 && WA.G(dy, 543, 530) <= innerHeight / 2.0)
				{
					result.Ty(dx, dy, 0.0);
					result.MK();
					return result;
				}
				double offsetX = 0.0;
				double offsetY = 0.0;
				// Past the inner half-width, offsetX is the gap to the box side: with half-width
				// 50 and radius 10, a dx of 45 gives 5 and a dx of -45 gives -5. When the dy check
				// also holds, the result is Ty(0.5, 0, 0) or Ty(-0.5, 0, 0).
				if (dx > innerWidth / 2.0)
				{
					offsetX = width / 2.0 - dx;
					if (WA.G(dy, 747, 742) <= innerHeight / 2.0)
					{
						result.Ty(offsetX / radius, 0.0, 0.0);
						return result;
					}
				}
				else if (dx < -innerWidth / 2.0)
				{
					offsetX = -width / 2.0 - dx;
					if (WA.G(dy, 742, 747) <= innerHeight / 2.0)
					{
						result.Ty(offsetX / radius, 0.0, 0.0);
						return result;
					}
				}
				if (dy > innerHeight / 2.0)
				{
					offsetY = height / 2.0 - dy;
					if (WA.G(dx, 88, 85) <= innerWidth / 2.0)
					{
						result.Ty(0.0, offsetY / radius, 0.0);
						return result;
					}
				}
				else if (dy < -innerHeight / 2.0)
				{
					offsetY = -height / 2.0 - dy;
					if (WA.G(dx, 77, 64) <= innerWidth / 2.0)
					{
						result.Ty(0.0, offsetY / radius, 0.0);
						return result;
					}
				}
				// In a corner, radius minus WA.G of each offset gives cornerX and cornerY. A
				// distance beyond radius resets result; otherwise the factor is 1 - distance /
				// radius, e.g. 0.6 for distance 4 and radius 10.
				double cornerX = radius - WA.G(offsetX, 246, 251);
				double cornerY = radius - WA.G(offsetY, 539, 534);
				double distance = Ru.c(cornerX * cornerX + cornerY * cornerY, 33, 96);
				if (distance > radius)
				{
					result.MG();
					return result;
				}
				double factor = 1.0 - distance / radius;
				result.Ty(offsetX, offsetY, 0.0);
				result.MK();
				result.JM(factor);
				return result;
			}

			/// <summary>
			/// Starts in the default branch, which zeroes counter and moves to state 2. When (first
			/// ^ second) - 70 equals counter, text is written to writer as a line; otherwise the
			/// write is passed over. Both paths then copy kG.mj[316] into Ao.uK[69] and set product
			/// to second² + second; later states come from AAQ.up, and state 3 ends the method when
			/// product is even.
			/// </summary>
			internal static void L<T0, T1>(T1 writer, T0 text, short first, short second) where T0 : class where T1 : TextWriter
			{
				int counter = 0;
				int product = 0;
				int state = 1;
				byte[] table = AAQ.up;
				for (; ; )
				{
					switch (state)
					{
						case 0:
						case 6:
							return;
						case 2:
							switch ((first ^ second) - 70 ^ counter)
							{
								case 0:
									state = 8;
									break;
								default:
									state = 7;
									break;
							}
							continue;
						case 3:
							if (product % 2 != 0)
							{
								state = table[560] - table[183];
							}
							else
							{
								state = 6;
							}
							continue;
						case 4:
							product = second + product;
							state = table[176] - 61;
							continue;
						case 5:
						case 8:
						case 9:
							if (state == 8)
							{
								writer.WriteLine((string)(object)text);
							}
							counter++;
							Ao.uK[69] = kG.mj[316];
							product = second * second;
							product = second + product;
							state = table[176] - 61;
							continue;
						case 7:
							state = 5;
							continue;
						default:
							counter = 0;
							state = 2;
							continue;
					}
				}
			}
		}
	}
}
