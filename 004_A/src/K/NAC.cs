/*
 * Builds the pieces of a force-directed layout. Force sources take a node and return a force in a
 * shared output vector. A heat rule tracks how a node's force direction changes between rounds.
 * Stages run once over the graph: setting edge lengths, fitting nodes into an ellipse, and
 * confining fixed groups. NUN drives each round: it visits nodes in a reorderable order, hands
 * every source's force to the node, then updates the node's heat and applies NAk-style extra
 * movement.
 */
using System;
namespace K
{
	/// <summary>
	/// Ignores the node and overwrites the output with three independent draws from
	/// context.j().S(-1, 1), giving random jitter in a cube of side 2.
	/// </summary>
	internal sealed class NAC : K.NNA
	{
		public K.Ngb ss(K.Ngf node, K.NgC context, K.Ngk force)
		{
			force.sJ(context.j().S(- 1.0d, 1.0d), context.j().S(- 1.0d, 1.0d), context.j().S(- 1.0d, 1.0d));
			return force;
		}
	}
	/// <summary>
	/// Pulls a node toward each neighbour along its edges; exponent selects how the pull grows with
	/// the ratio of current distance to the edge's desired length.
	/// </summary>
	internal sealed class NAv : K.NNA
	{
		private int exponent = 1;
		public K.Ngb ss(K.Ngf info, K.NgC context, K.Ngk force)
		{
			K.AW node = info.h8();
			K.Ngb position = info.h0();
			// Clears the output first because sd is then called once per edge on the same vector.
			force.Ic();
			K.AN edges = node.jL();
			while (edges.U)
			{
				K.Nz edge = edges.H;
				K.AW other = edge.l(node);
				// Self-loops return the node itself and are skipped.
				if (other != node)
				{
					K.NAN graphInfo = context.d();
					K.Ngf otherInfo = graphInfo.AW(other);
					double length = graphInfo.AB(edge).am();
					K.Ngb otherPosition = otherInfo.h0();
					double dx = otherPosition.ex() - position.ex();
					double dy = otherPosition.ez() - position.ez();
					double dz = otherPosition.e1() - position.e1();
					double distance = xe.o(dx * dx + dy * dy + dz * dz, '\u0328', 880);
					// Coincident positions give no direction, and case 2 and the default divide by
					// distance, so they are skipped.
					if (distance >= 0.001d)
					{
						// A zero desired length would divide by zero; 0.001 makes the pull very
						// strong instead.
						if (length == 0.0d)
						{
							length = 0.001d;
						}
						// Example with exponent 2, desired length 100 and offset (200, 0, 0) with
						// distance 200: factor = 200 / 10000 = 0.02, so sd receives (4, 0, 0),
						// which is (200/100)². Exponent 1 gives factor 0.01 and (2, 0, 0).
						double factor;
						switch (exponent)
						{
							case 1:
								factor = 1.0d / length;
								break;
							case 2:
								factor = distance / (length * length);
								break;
							default:
								factor = NAH.b(distance / length, exponent) / distance;
								break;
						}
						force.sd(dx * factor, dy * factor, dz * factor);
					}
				}
				edges.u();
			}
			return force;
		}

		public int a()
		{
			return this.exponent;
		}

		public void a(int value)
		{
			this.exponent = value;
		}
	}

	/// <summary>
	/// Pushes a node away from every other node whose hx() is false. The offset points from the
	/// other node to this one, and both nodes' ia() radii shrink the gap used for the strength.
	/// </summary>
	internal sealed class NAY : K.NNA
	{
		private int exponent = 2;
		public K.Ngb ss(K.Ngf info, K.NgC context, K.Ngk force)
		{
			K.AW node = info.h8();
			K.Ngb position = info.h0();
			K.NAN graphInfo = context.d();
			double radius = info.ia();
			K.AU nodes = graphInfo.@do().wO();
			while (nodes.U)
			{
				K.AW other = nodes.I;
				if (other != node)
				{
					K.Ngf otherInfo = graphInfo.AW(other);
					// Nodes with hx() true exert no push on others.
					if (!otherInfo.hx())
					{
						K.Ngb otherPosition = otherInfo.h0();
						double dx = position.ex() - otherPosition.ex();
						double dy = position.ez() - otherPosition.ez();
						double dz = position.e1() - otherPosition.e1();
						double distance = xe.o(dx * dx + dy * dy + dz * dz, 'j', 50);
						// Identical positions give no direction and would divide by zero, so they
						// are skipped.
						if (distance != 0.0d)
						{
							double otherRadius = otherInfo.ia();
							// The gap is the centre distance minus both radii, passed through
							// Nv.Ub.H with a floor argument of 0.001.
							double gap = Nv.Ub.H(distance - (radius + otherRadius), 0.001d, 420, '\u0186');
							double scale = context.b();
							double factor;
							// Example with exponent 2, context.b() = 100, gap 50 and distance 80:
							// factor = 10000 / (2500 · 80) = 0.05, applied to the offset. Exponent
							// 1 gives 100 / (50 · 80) = 0.025.
							switch (exponent)
							{
								case 1:
									factor = scale / (gap * distance);
									break;
								case 2:
									factor = scale * scale / (gap * gap * distance);
									break;
								default:
									factor = NAH.b(scale / gap, exponent) / distance;
									break;
							}
							force.sd(dx * factor, dy * factor, dz * factor);
						}
					}
				}
				nodes.u();
			}
			return force;
		}

		public int a()
		{
			return this.exponent;
		}

		public void a(int value)
		{
			this.exponent = value;
		}
	}

	/// <summary>
	/// Delegates to the graph-level point returned by context.d().dj(), passing the node's position
	/// and the output vector, and returns that vector.
	/// </summary>
	internal sealed class NAb : K.NNA
	{
		public K.Ngb ss(K.Ngf node, K.NgC context, K.Ngk force)
		{
			K.Ngb anchor = context.d().dj();
			anchor.Ik(node.h0(), force);
			return force;
		}
	}

	/// <summary>
	/// Resolves raw node and edge objects to the graph's per-element wrappers. A node argument that
	/// is not a K.AW, or an edge that is not a K.Nz, throws InvalidCastException.
	/// </summary>
	internal sealed class NAf : K.NNJ
	{
		public override K.Ngv.OaZ Io(K.Ngv graph, object node)
		{
			return graph.AI((K.AW)node);
		}

		public override K.Ngv.OGT Iy(K.Ngv graph, object edge)
		{
			return graph.AI((K.Nz)edge);
		}
	}

	/// <summary>
	/// Moves a node along its h7() direction by an amount that grows with the root of h6() and
	/// shrinks as h9() approaches 1. The default factor is 100.
	/// </summary>
	internal sealed class NAk : K.NNo
	{
		private double factor;
		internal NAk(double factor) : base()
		{
			this.factor = factor;
		}

		internal NAk() : this(100.0d)
		{
		}

		public void sQ(K.Ngv.OaZ node, K.NgC context, K.Ngk force)
		{
			// No movement when h6() is zero, when h9() is exactly 1 (NUN also treats such nodes
			// apart), when the root is zero, or when the direction reports eu().
			if (node.h6() == 0.0d)
			{
				return;
			}
			if (node.h9() == 1.0d)
			{
				return;
			}
			double root = xe.o(node.h6(), '\u011E', 326);
			if (root == 0.0d)
			{
				return;
			}
			K.Ngb direction = node.h7();
			if (direction.eu())
			{
				return;
			}
			// The shared vector is loaded with the direction, passed through Iu(), scaled by Ax
			// and handed to node.b. Example: h9 = 0.5, root 2, factor 100 gives a scale of 0.5 · 2
			// · 100 = 100.
			force.sJ(direction.ex(), direction.ez(), direction.e1());
			force.Iu();
			force.Ax((1.0d - node.h9()) * root * this.factor);
			node.b((K.Ngb)force);
		}

		public double a()
		{
			return this.factor;
		}

		public void a(double value)
		{
			this.factor = value;
		}
	}

	/// <summary>
	/// Computes a node's next heat from how its force direction turned between rounds, keeping a
	/// lazily created Onn per node in states. The fields hold oscillationGain in T, alignedGain in
	/// W, oscillationLoss in s and alignedLoss in P.
	/// </summary>
	internal sealed class NAJ : K.NNt
	{
		internal double W;
		internal double T;
		internal double P;
		internal double s;
		private K.At states = new K.Ug();
		internal NAJ(double oscillationGain, double alignedGain, double oscillationLoss, double alignedLoss) : base()
		{
			this.s = oscillationLoss;
			this.W = alignedGain;
			this.T = oscillationGain;
			this.P = alignedLoss;
		}

		internal NAJ() : this(0.009000000000000001d, 0.039d, 0.01d, 0.04d)
		{
		}

		public double Ix(K.Ngf node, K.NgC context)
		{
			// Nodes with h9() of 1 always report heat 0.
			if (node.h9() == 1.0d)
			{
				return 0.0d;
			}
			double change = v(node);
			double heat = node.h6() + change;
			// New heat is the old h6() plus the change, combined with 1.0 through Nv.Ub.H and then
			// clamped to be non-negative.
			return System.Math.Max(0.0d, Nv.Ub.H(heat, 1.0d, 944, '\u0391'));
		}

		/// <summary>
		/// Records h7() as the newest direction and compares the latest cosine with the one before
		/// it. If the two cosines share a sign (or either is zero), W or P applies; if the signs
		/// differ, T or s applies. A positive current cosine picks the gain and a non-positive one
		/// the loss. Example with defaults: current 0.5 after 0.2 gives 0.039 · 0.5 = 0.0195;
		/// current -0.5 after 0.2 gives 0.01 · -0.5 = -0.005.
		/// </summary>
		internal double v(K.Ngf node)
		{
			K.NAJ.Onn state = this.dK(node);
			state.a(node.h7());
			double current = state.e();
			double previous = state.c();
			if (previous * current >= 0.0d)
			{
				if (current > 0.0d)
				{
					return this.W * current;
				}
				else
				{
					return this.P * current;
				}
			}
			else
			{
				if (current > 0.0d)
				{
					return this.T * current;
				}
				else
				{
					return this.s * current;
				}
			}
		}

		/// <summary>
		/// The first lookup for a node stores a fresh Onn, so later rounds see that node's history.
		/// A new state starts with zero vectors, so its first cosine is 0.
		/// </summary>
		internal K.NAJ.Onn dK(K.Ngf node)
		{
			K.NAJ.Onn state = (K.NAJ.Onn) this.states.sR(node);
			if (state == null)
			{
				state = new K.NAJ.Onn();
				this.states.J(node, state);
			}
			return state;
		}

		/// <summary>
		/// Holds two successive direction vectors and the cosine of the angle between them, plus
		/// the cosine from the update before. f() and c() both return that earlier cosine.
		/// </summary>
		internal sealed class Onn
		{
			private K.Ngk current;
			private K.Ngk previous;
			private double cosine;
			private double previousCosine;
			internal static byte[] Ld;
			public double f()
			{
				return this.previousCosine;
			}

			public K.Ngb b()
			{
				return this.previous;
			}

			public K.Ngb d()
			{
				return this.current;
			}

			/// <summary>
			/// Components are copied into owned vectors rather than storing the caller's reference,
			/// so the caller can keep reusing its vector. current must be shifted into previous
			/// before being overwritten, and Update must run last.
			/// </summary>
			public void a(K.Ngb direction)
			{
				this.previous.ey(this.current.ex());
				this.previous.e0(this.current.ez());
				this.previous.e2(this.current.e1());
				this.current.ey(direction.ex());
				this.current.e0(direction.ez());
				this.current.e2(direction.e1());
				this.Update();
			}

			private void Update()
			{
				this.previousCosine = this.cosine;
				double currentLength = this.current.Im();
				double previousLength = this.previous.Im();
				// A zero Im() on either vector makes the angle undefined, so cosine is set to 0
				// instead of dividing by zero.
				if (currentLength == 0.0d || previousLength == 0.0d)
				{
					this.cosine = 0.0d;
					return;
				}
				this.cosine = (this.current.ex() * this.previous.ex() + this.current.ez() * this.previous.ez() + this.current.e1() * this.previous.e1()) / (currentLength * previousLength);
			}

			public double e()
			{
				return this.cosine;
			}

			public double c()
			{
				return this.previousCosine;
			}

			public Onn() : base()
			{
				this.current = new K.NNW();
				this.previous = new K.NNW();
			}
		}
	}

	/// <summary>
	/// For each edge whose al() is still 0 or 50, assigns the owner's q() length, or a positive
	/// per-edge integer from the provider under NgJ.V. Example: a stored 80 gives length 80, while
	/// 0 or a negative value falls back to owner.q().
	/// </summary>
	internal sealed class NAe : K.NgP
	{
		private K.NgJ owner;
		internal NAe(K.NgJ owner) : base()
		{
			this.owner = owner;
		}

		public void Rs(K.NgC context, K.Ngv graph)
		{
			K.Nt lengths = graph.@do().NQ(K.NgJ.V);
			K.AN edges = graph.@do().wT();
			while (edges.U)
			{
				K.Nz edge = edges.H;
				K.Ngv.OGT edgeInfo = (K.Ngv.OGT)(object)graph.AB(edge);
				if (edgeInfo.al() == 0.0d || edgeInfo.al() == 50.0d)
				{
					double length = this.owner.q();
					if (lengths != null)
					{
						int preferred = lengths.n(edge);
						if (preferred > 0)
						{
							length = preferred;
						}
					}
					edgeInfo.a(length);
				}
				edges.u();
			}
		}
	}
	/// <summary>
	/// Shrinks the whole layout toward the ellipse centre so that every node's bounding-box corners
	/// fit inside the ellipse with radii radiusX and radiusY.
	/// </summary>
	internal sealed class NAo : K.NgP
	{
		private double centerX;
		private double centerY;
		private double radiusX;
		private double radiusY;
		public NAo(double centerX, double centerY, double radiusX, double radiusY) : base()
		{
			this.centerX = centerX;
			this.centerY = centerY;
			this.radiusX = radiusX;
			this.radiusY = radiusY;
		}

		public void Rs(K.NgC context, K.Ngv graphInfo)
		{
			K.Ao graph = graphInfo.@do();
			K.Ud hider = new K.Ud(graph);
			K.AA fixedNodes = new K.AA();
			K.AU nodes = graph.wO();
			while (nodes.U)
			{
				K.AW node = nodes.I;
				// Nodes whose h9() is 1 are gathered and handed to hider.so before D runs. hider.G
				// restores them afterwards, so it must follow D.
				if (graphInfo.AI(node).h9() == 1.0d)
				{
					fixedNodes.Add(node);
				}
				nodes.u();
			}
			hider.so(fixedNodes);
			this.D(context, graphInfo);
			hider.G();
		}

		/// <summary>
		/// Keeps the smallest factor found over all four corners of every node, starting from 1.
		/// Once the factor reaches 0 no node can change it further, so the scan stops.
		/// </summary>
		private void D(K.NgC context, K.Ngv graphInfo)
		{
			double scale = 1.0d;
			K.Ao graph = graphInfo.@do();
			K.AU nodes = graph.wO();
			while (nodes.U)
			{
				K.Ngf node = graphInfo.AW(nodes.I);
				double halfWidth = node.h5() * 0.5d;
				double x = node.h1();
				double halfHeight = node.h4() * 0.5d;
				double y = node.h2();
				scale = Nv.Ub.H(scale, j(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, halfWidth, halfHeight), 75, 'j');
				scale = Nv.Ub.H(scale, j(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, - halfWidth, halfHeight), 423, '\u0186');
				scale = Nv.Ub.H(scale, j(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, halfWidth, - halfHeight), 891, '\u035A');
				scale = Nv.Ub.H(scale, j(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, - halfWidth, - halfHeight), 3, '"');
				if (scale == 0.0d)
				{
					break;
				}
				nodes.u();
			}
			// Example: centre (0, 0), factor 0.5 and a node at (100, 50) move the node to (50,
			// 25). A factor of 1 means every corner already fits, so nothing moves.
			if (scale < 1.0d)
			{
				K.AU all = graph.wO();
				while (all.U)
				{
					K.Ngv.OaZ node = graphInfo.AI(all.I);
					double x = node.h1();
					double y = node.h2();
					double newX = this.centerX + (x - this.centerX) * scale;
					double newY = this.centerY + (y - this.centerY) * scale;
					node.g(newX);
					node.f(newY);
					all.u();
				}
			}
		}

		/// <summary>
		/// Works in coordinates scaled by the radii, so the ellipse becomes the unit circle. A
		/// corner inside it returns 1. Otherwise the code intersects a line through the node point
		/// and the corner with the circle, and returns how much of the node's distance from the
		/// centre remains after subtracting the gap between the corner and that hit point. Gaps at
		/// least that large, or no intersection, return 0.
		/// </summary>
		internal static double j(double centerX, double centerY, double radiusX, double radiusY, double nodeX, double nodeY, double offsetX, double offsetY)
		{
			double cornerX = nodeX + offsetX;
			double cornerY = nodeY + offsetY;
			double scaledX = (cornerX - centerX) / radiusX;
			double scaledY = (cornerY - centerY) / radiusY;
			double scaledDistance = scaledX * scaledX + scaledY * scaledY;
			if (scaledDistance <= 1.0d)
			{
				return 1.0d;
			}
			double nodeOffsetX = (nodeX - centerX) / radiusX;
			double nodeOffsetY = (nodeY - centerY) / radiusY;
			double nodeDistance = xe.o(nodeOffsetX * nodeOffsetX + nodeOffsetY * nodeOffsetY, '\u0276', 558);
			double deltaX = scaledX - nodeOffsetX;
			double deltaY = scaledY - nodeOffsetY;
			// Since delta is corner minus node point, base equals the node point and end equals
			// the corner.
			double baseX = scaledX - deltaX;
			double baseY = scaledY - deltaY;
			double endX = deltaX + baseX;
			double endY = deltaY + baseY;
			double radius = 1.0d;
			double baseLengthSquared = baseX * baseX + baseY * baseY;
			double cross = deltaX * endY - endX * deltaY;
			double discriminant = radius * radius * baseLengthSquared - cross * cross;
			if (!(discriminant >= 0.0d))
			{
				return 0.0d;
			}
			double root = xe.o(discriminant, '\u0168', 304);
			double hitX = (cross * baseY + baseX * root) / baseLengthSquared;
			double hitY = (-cross * baseX + baseY * root) / baseLengthSquared;
			double gapX = hitX - scaledX;
			// With radius 1, the -1.0 + radius term is zero, so gapY is just hitY - scaledY.
			double gapY = -1.0d + radius + hitY - scaledY;
			double gap = xe.o(gapX * gapX + gapY * gapY, '\u01B4', 492);
			if (gap < nodeDistance)
			{
				return (nodeDistance - gap) / nodeDistance;
			}
			return 0.0d;
		}

		internal static float h(float a, float b, char c, char d)
		{
			float result = 0.0f;
			int sum = 0;
			int counter;
			int[] keys = xC.LR;
			int[] table = oA.LL;
			int[] values = NxI.jZ;
			byte[] data = NUW.LW;
			counter = 0;
			int state = 5;
			while (true)
			{
				switch (state)
				{
					case 0:
						if (sum % 2 != 0)
						{
							byte offset = data[10];
							NAA.OnY.B[326] = (byte)((uint)NAA.OnY.B[326] + (uint)NAA.OnY.B[195] & 227u);
							state = offset - 211;
						}
						else
						{
							state = 7;
						}
						break;
					case 1:
						counter++;
						sum = c * c;
						sum = c + sum;
						state = 0;
						break;
					case 2:
						result = System.Math.Min(a, b);
						state = 1;
						break;
					case 3:
					case 9:
						result = 0.37031868f;
						state = values[49] - 23755;
						break;
					case 4:
						state = 5;
						break;
					case 5:
						state = ((((d ^ c) - 78) ^ counter) == 0) ? 2 : table[193] - 49188;
						break;
					case 6:
					case 10:
						counter = 0;
						state = 5;
						break;
					case 7:
						return result;
					case 11:
						state = values[49] - 23755;
						break;
					default:
						state = keys[122] - 26436;
						break;
				}
			}
		}
	}
	/// <summary>
	/// Installs fixed-group support on a layout. It sets an NUg, registers an NAz stage through
	/// layout.b, and passes an OnE wrapping that same stage to layout.l. The key f is the
	/// data-provider key that NAz and NUg read to decide which groups are fixed.
	/// </summary>
	internal sealed class NAt : K.NNb
	{
		public static readonly object f = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
		public override void AF(K.NgJ layout)
		{
			base.AF(layout);
			P(layout, typeof(NAA));
			layout.r(new K.NUg());
			K.NAz stage = new K.NAz(layout);
			layout.b((K.NgP)stage);
			layout.l(new K.NAt.OnE(stage));
		}

		private sealed class OnE : K.NgP
		{
			private readonly K.NAz stage;
			public OnE(K.NAz stage) : base()
			{
				this.stage = stage;
			}

			/// <summary>
			/// Runs the shared stage's cleanup, releasing whatever group map and force provider it
			/// still holds.
			/// </summary>
			public void Rs(K.NgC context, K.Ngv graph)
			{
				this.stage.r(graph);
			}
		}
	}

	internal sealed class NAz : K.NgP
	{
		private readonly K.NgJ owner;
		private K.AH groupMap;
		private K.NAz.Onv provider;
		internal NAz(K.NgJ owner) : base()
		{
			this.owner = owner;
		}

		/// <summary>
		/// When the graph has no provider under NAt.f, falls back to K.Us.mI(true) instead of null.
		/// </summary>
		private K.Nt GetFixedGroups(K.Ao graph)
		{
			K.Nt fixedGroups = graph.NQ(K.NAt.f);
			if (fixedGroups == null)
			{
				fixedGroups = K.Us.mI((object)true);
			}
			return fixedGroups;
		}

		/// <summary>
		/// Releases the group map back to the graph and removes the provider from the owner. Fields
		/// are nulled so a second call does nothing.
		/// </summary>
		internal void r(K.Ngv graph)
		{
			if (this.groupMap != null)
			{
				graph.@do().uK(this.groupMap);
				this.groupMap = null;
			}
			if (this.provider != null)
			{
				this.owner.b((K.NNA)this.provider);
				this.provider = null;
			}
		}

		internal static float h(float a, short b, int c)
		{
			float result = 0.0f;
			int counter;
			int[] keys = xC.LR;
			int[] values = NxI.jZ;
			byte[] data = NNH.Lg;
			byte[] bytes = NQb.X;
			char[] chars = zt.Oav.R;
			counter = 0;
			int state = values[272] - 19709;
			while (true)
			{
				switch (state)
				{
					case 0:
						result = 1.3303941f;
						state = 5;
						break;
					case 1:
						result = System.Math.Abs(a);
						state = 5;
						break;
					case 2:
					case 10:
						state = 8;
						break;
					case 3:
					case 7:
						state = chars[137] - 26977;
						break;
					case 5:
						{
							counter++;
							int low = 386;
							int high = 614;
							if (1228 > high - low * 2)
							{
								state = 9;
							}
							else
							{
								state = bytes[122];
							}
						}
						break;
					case 6:
					case 9:
						return result;
					case 8:
						state = ((((b ^ c) - 21) ^ counter) == 0) ? data[283] - data[138] : keys[154] - 8112;
						break;
					case 11:
						counter = 0;
						state = values[272] - 19709;
						break;
					default:
						state = keys[53] - 10004;
						break;
				}
			}
		}

		internal sealed class Onv : K.NAd
		{
			private K.Nt groups;
			internal Onv(K.Nt groups) : base()
			{
				this.groups = groups;
			}

			/// <summary>
			/// Returns the groups given at construction, whatever graph is passed.
			/// </summary>
			protected override K.Nt yI(K.Ao graph)
			{
				return this.groups;
			}
		}

		/// <summary>
		/// Keeps nodes inside a rectangle with a margin band along its edges. The setters recompute
		/// the matching centre coordinate, so the centre always follows left, top, width and
		/// height. The default margin is 50.
		/// </summary>
		internal sealed class OnF : K.NNA
		{
			private double width;
			private double height;
			private double left;
			private double top;
			private double centerX;
			private double centerY;
			public void S(double x, double y, double width, double height)
			{
				this.left = x;
				this.top = y;
				this.width = width;
				this.height = height;
				this.centerX = this.left + this.width / 2.0d;
				this.centerY = this.top + this.height / 2.0d;
			}

			public double e()
			{
				return this.margin;
			}

			public void d(double value)
			{
				this.margin = value;
			}

			public double b()
			{
				return this.height;
			}

			public void b(double value)
			{
				this.height = value;
				this.centerY = this.top + value / 2.0d;
			}

			public double c()
			{
				return this.width;
			}

			public void e(double value)
			{
				this.width = value;
				this.centerX = this.left + value / 2.0d;
			}

			public double a()
			{
				return this.left;
			}

			public void a(double value)
			{
				this.left = value;
				this.centerX = value + this.width / 2.0d;
			}

			public double d()
			{
				return this.top;
			}

			public void c(double value)
			{
				this.top = value;
				this.centerY = value + this.height / 2.0d;
			}

			private double margin = 50.0d;
			public OnF() : base()
			{
				this.centerX = this.left + this.width / 2.0d;
				this.centerY = this.top + this.height / 2.0d;
			}

			public OnF(double x, double y, double width, double height, double margin) : base()
			{
				this.centerX = this.left + this.width / 2.0d;
				this.centerY = this.top + this.height / 2.0d;
				this.S(x, y, width, height);
				this.margin = margin;
			}

			public K.Ngb ss(K.Ngf node, K.NgC context, K.Ngk force)
			{
				K.Ngb position = node.h0();
				// A rectangle with no positive width or height leaves the vector untouched.
				if (this.width <= 0.0d)
				{
					return force;
				}
				if (this.height <= 0.0d)
				{
					return force;
				}
				double innerWidth = this.width - 2.0d * this.margin;
				double innerHeight = this.height - 2.0d * this.margin;
				double dx = position.ex() - this.centerX;
				double dy = position.ez() - this.centerY;
				// Beyond half the width or height from the centre, the force is cleared.
				if (NUJ.H(dx, '\u001F', '8') > this.width / 2.0d || NUJ.H(dy, '\u02C9', '\u02EE') > this.height / 2.0d)
				{
					force.Ic();
					return force;
				}
				// Within the inner rectangle, shrunk by the margin on each side, the force is the
				// offset from the centre passed through Iu().
				if (NUJ.H(dx, '\u0082', '\u00A5') <= innerWidth / 2.0d && NUJ.H(dy, '\u0393', '\u03B4') <= innerHeight / 2.0d)
				{
					force.sJ(dx, dy, 0.0d);
					force.Iu();
					return force;
				}
				double pushX = 0.0d;
				double pushY = 0.0d;
				// In a side band the force depends on the distance left to that edge, divided by
				// margin. Example: width 400, margin 50, dx 180 gives inner half-width 150, pushX
				// = 200 - 180 = 20, and a force of (0.4, 0, 0) when dy is within the inner
				// half-height.
				if (dx > innerWidth / 2.0d)
				{
					pushX = this.width / 2.0d - dx;
					if (NUJ.H(dy, '\u01A8', '\u018F') <= innerHeight / 2.0d)
					{
						force.sJ(pushX / this.margin, 0.0d, 0.0d);
						return force;
					}
				}
				else if (dx < -innerWidth / 2.0d)
				{
					pushX = -this.width / 2.0d - dx;
					if (NUJ.H(dy, '\u01ED', '\u01CA') <= innerHeight / 2.0d)
					{
						force.sJ(pushX / this.margin, 0.0d, 0.0d);
						return force;
					}
				}
				if (dy > innerHeight / 2.0d)
				{
					pushY = this.height / 2.0d - dy;
					if (NUJ.H(dx, '\u0240', '\u0267') <= innerWidth / 2.0d)
					{
						force.sJ(0.0d, pushY / this.margin, 0.0d);
						return force;
					}
				}
				else if (dy < -innerHeight / 2.0d)
				{
					pushY = -this.height / 2.0d - dy;
					if (NUJ.H(dx, '\u015C', '\u017B') <= innerWidth / 2.0d)
					{
						force.sJ(0.0d, pushY / this.margin, 0.0d);
						return force;
					}
				}
				// Only corner bands reach here. Strength falls linearly from 1 to 0 as the
				// distance from the inner corner goes from 0 to margin; beyond margin the force is
				// cleared.
				double cornerX = this.margin - NUJ.H(pushX, '\u0347', '\u0360');
				double cornerY = this.margin - NUJ.H(pushY, '\u025B', '\u027C');
				double distance = xe.o(cornerX * cornerX + cornerY * cornerY, '\u03BA', 994);
				if (distance > this.margin)
				{
					force.Ic();
					return force;
				}
				double strength = 1.0d - distance / this.margin;
				force.sJ(pushX, pushY, 0.0d);
				force.Iu();
				force.Ax(strength);
				return force;
			}
		}
	}
	/// <summary>
	/// Before layout, runs the chained u stage. Then, for grouped graphs with a fixed-group
	/// provider, it confines each fixed group's contents to that group's area shrunk by its insets.
	/// </summary>
	internal sealed class NUg : K.UP
	{
		public override bool sL(K.Ao graph)
		{
			return true;
		}

		public override void sE(K.Ao graph)
		{
			if (this.u != null)
			{
				this.u.sE(graph);
			}
			K.Nt groupInsets = graph.NQ(K.Hv.j);
			K.Nt fixedGroups = graph.NQ(K.NAt.f);
			// Wo.KJ returning true means there is no grouping to handle, so the stage returns
			// early.
			bool grouped = !K.Wo.KJ(graph);
			if (!grouped)
			{
				return;
			}
			if (fixedGroups == null)
			{
				return;
			}
			K.AR defaultInsets = new K.AR(5.0d, 5.0d, 5.0d, 5.0d);
			K.Wo hierarchy = new K.Wo(graph);
			K.AH groupMap = graph.wl();
			K.UH visited = new K.UH();
			K.AA fixedGroupNodes = new K.AA();
			K.AU nodes = graph.wO();
			while (nodes.U)
			{
				K.AW node = nodes.I;
				// Fixed group nodes are collected once each, via the visited set. Every other node
				// is mapped to its nearest fixed ancestor, or to hierarchy.x when none exists.
				if (hierarchy.KK(node) && fixedGroups.j(node))
				{
					if (visited.Add(node))
					{
						fixedGroupNodes.Add(node);
					}
				}
				else
				{
					K.AW ancestor = hierarchy.G(node);
					while (ancestor != hierarchy.x && !fixedGroups.j(ancestor))
					{
						ancestor = hierarchy.G(ancestor);
					}
					groupMap.Q((object)node, (object)ancestor);
				}
				nodes.u();
			}
			K.IC grouping = new K.IC(graph, groupMap);
			K.AU groups = fixedGroupNodes.U();
			while (groups.U)
			{
				K.AW group = groups.I;
				grouping.P(group);
				K.AR insets = defaultInsets;
				if (groupInsets != null)
				{
					K.AR custom = K.AM.Db(groupInsets.Q(group));
					if (custom != null)
					{
						insets = custom;
					}
				}
				// The area is the group's bounds shrunk by its insets. Example: bounds (0, 0, 100,
				// 60) with the default insets of 5 give (5, 5, 90, 50).
				double x = graph.D(group) + insets.o;
				double y = graph.G(group) + insets.w;
				double width = graph.O(group) - insets.o - insets.K;
				double height = graph.b(group) - insets.w - insets.D;
				K.Ud hider = new K.Ud(graph);
				K.Nt members = graph.NQ(K.NUA.byf);
				// When a member provider exists, non-member nodes are hidden while kR.T arranges
				// the area and restored right after.
				if (members != null)
				{
					K.AU all = graph.wO();
					while (all.U)
					{
						K.AW candidate = all.I;
						if (!members.j(candidate))
						{
							hider.so(candidate);
						}
						all.u();
					}
				}
				kR.T(graph, x, y, width, height);
				if (members != null)
				{
					hider.G();
				}
				groups.u();
			}
			// The grouping is finished, the map is released and the hierarchy is disposed only
			// after all groups are done, since each group's step uses them.
			grouping.t();
			graph.uK(groupMap);
			hierarchy.n();
		}
	}

	/// <summary>
	/// Drives one round of the layout. It walks nodes in a stored order, accumulates each force
	/// source into the node, updates heat through bxs and applies extra movement through j.
	/// </summary>
	internal sealed class NUN : K.NNz
	{
		private K.AW[] order;
		private int orderStamp;
		private bool heatOrdering;
		private int stride;
		private K.Ngk extraForce = new K.NNW();
		private K.Ngk force = new K.NNW();
		private double heatTolerance = 0.25d;
		public override void pI()
		{
			this.order = null;
			this.orderStamp = -1;
		}

		public override void HF(K.NgC context)
		{
			K.Ngv graph = context.P();
			// The order is rebuilt when it has been reset by pI or when the graph's de() stamp
			// differs from the one recorded at creation.
			if (this.order == null || this.orderStamp != graph.de())
			{
				this.order = this.CreateOrder(graph);
			}
			int index;
			for (index = 0; index < this.order.Length; index++)
			{
				K.Ngv.OaZ node = graph.AI(this.order[index]);

				// For nodes whose h9() is 1, forces are skipped; only t() runs and the heat is
				// refreshed.
				if (node.h9() == 1.0d)
				{
					node.t();
					node.e(this.bxs.Ix(node, context));
					continue;
				}

				this.q(node, context);
				this.Reorder(index, (K.Ngf)node, context);
			}
		}

		private void Reorder(int index, K.Ngf node, K.NgC context)
		{
			double limit = context.d().dp();
			double heat = node.h6();
			// Without heat ordering, each visited node swaps with the index returned by
			// context.j().kp(index + 1).
			if (!this.heatOrdering)
			{
				this.Swap(index, context.j().kp(index + 1));
				return;
			}
			// A node hotter than limit · (2 - heatTolerance) is swapped stride + 1 places ahead,
			// wrapping around. Example: limit 1 and tolerance 0.25 give a threshold of 1.75.
			if (heat > limit * (2.0d - this.heatTolerance))
			{
				this.Swap(index, (index + this.stride + 1) % this.order.Length);
			}
			// When G(0, 2) returns 1 and there are more than two nodes, two positions from G(index
			// + 1, index + stride), wrapped by the length, are swapped.
			if (this.order.Length > 2 && context.j().G(0, 2) == 1)
			{
				this.Swap(context.j().G(index + 1, index + this.stride) % this.order.Length, context.j().G(index + 1, index + this.stride) % this.order.Length);
			}
		}

		protected void q(K.Ngv.OaZ node, K.NgC context)
		{
			node.t();
			int i;
			// All sources share one output vector, so it is cleared before each source, and each
			// result is handed to node.d before the next source overwrites it.
			for (i = 0; i < this.X.A; i++)
			{
				K.NNA source = (K.NNA)this.X.F(i);
				this.force.Ic();
				this.a(node);
				node.d(source.ss(node, context, this.force));
				this.a(source);
			}
			// Heat is updated only after all sources have contributed. The extra movement then
			// uses its own cleared vector.
			node.e(this.bxs.Ix(node, context));
			this.extraForce.Ic();
			this.j.sQ(node, context, this.extraForce);
		}

		private K.AW[] CreateOrder(K.Ngv graph)
		{
			this.orderStamp = graph.de();
			// Example: 10 nodes give a stride of 10 / 3 + 1 = 4.
			this.stride = graph.@do().U / 3 + 1;
			return graph.@do().ws();
		}

		protected void a(K.Ngv.OaZ node)
		{
		}

		protected void a(K.NNA source)
		{
		}

		private void Swap(int first, int second)
		{
			// Swapping a position with itself is skipped.
			if (first != second)
			{
				K.AW node = this.order[second];
				this.order[second] = this.order[first];
				this.order[first] = node;
			}
		}

		public double b()
		{
			return this.heatTolerance;
		}

		public void a(double value)
		{
			this.heatTolerance = value;
		}

		public bool a()
		{
			return this.heatOrdering;
		}

		public void a(bool value)
		{
			this.heatOrdering = value;
		}

		internal NUN() : this(false)
		{
		}

		internal NUN(bool heatOrdering) : base()
		{
			this.heatOrdering = heatOrdering;
		}
	}
}
