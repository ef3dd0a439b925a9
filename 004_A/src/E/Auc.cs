/*
 * Extends an AuY path N toward the sides of SpB bounds kept in an ordered list. Each index-based
 * mover fetches bound n(index), optionally copies it with a margin of 20, and calls N.t with one
 * new coordinate while keeping the other from g() or f(). Spn builds one bound from the A/c and
 * h/y points of each of two paths. SpV builds a single-point bound from an edge's target and can
 * append that edge's target points to N once.
 */
using System;

namespace E
{
	internal abstract class Auc
	{
		internal sealed class Spn : Auc
		{
			/// <summary>
			/// Starts with no path and no bounds.
			/// </summary>
			internal Spn() : base(null)
			{
			}

			/// <summary>
			/// N is set to second. If a path's two points are equal, iY drops the duplicate and
			/// that bound holds a single point.
			/// </summary>
			internal Spn(AuY first, AuY second) : base(second)
			{
				SpB bound = new SpB();
				bound.iY(new Ah(first.A(), first.c()));
				bound.iY(new Ah(first.h(), first.y()));
				ix(bound);
				bound = new SpB();
				bound.iY(new Ah(second.A(), second.c()));
				bound.iY(new Ah(second.h(), second.y()));
				ix(bound);
			}
		}

		internal sealed class SpV : Auc
		{
			private Ah targetPoint;

			private Fx targetPoints;

			private bool appended;

			internal SpV(AuA.SpG mode, hY graph, Az edge, AuY path) : base(path)
			{
				// The target points are fetched before any bound exists; the only bound is the
				// single point that AuA.l derives from mode and graph.cE(edge).
				targetPoints = graph.Mq(edge);
				targetPoints.bJ();
				targetPoint = AuA.l(mode, graph.cE(edge));
				SpB bound = new SpB();
				bound.iY(new Ah(targetPoint.W, targetPoint.O));
				ix(bound);
			}

			internal Ah y()
			{
				return targetPoint;
			}

			/// <summary>
			/// A second call throws, so the target points are never appended twice; N.D runs before
			/// they are added.
			/// </summary>
			internal void U()
			{
				if (appended)
				{
					throw new InvalidOperationException("TargetPoints already have beend appended");
				}
				N.D();
				N.o().r(targetPoints);
				appended = true;
			}

			public void D()
			{
				N.t(targetPoint.W, targetPoint.O);
			}

			/// <summary>
			/// Moves to the target point, appends the target points, then calls N.s and N.D.
			/// Because U throws on repeat, P works once and not after an earlier U.
			/// </summary>
			public void P()
			{
				D();
				U();
				N.s();
				N.D();
			}
		}

		internal sealed class SpB
		{
			private Ah first;

			private Ah second;

			private double margin;

			internal SpB()
			{
			}

			/// <summary>
			/// The points are shared with source and the margin replaces, not adds, so enlarging an
			/// enlarged bound by 20 still gives 20.
			/// </summary>
			internal SpB(Auc.SpB source, double margin)
			{
				this.margin = margin;
				first = source.first;
				second = source.second;
			}

			internal SpB(Ah point)
			{
				first = point;
			}

			/// <summary>
			/// Fills first, then second. A point equal to first is ignored; any further point
			/// throws, even one equal to second.
			/// </summary>
			internal void iY(Ah point)
			{
				if (first != null)
				{
					if (Object.Equals(first, point))
					{
						return;
					}
					if (second != null)
					{
						throw new InvalidOperationException("RoutingBound still has two points assigned");
					}
					second = point;
					return;
				}
				else
				{
					first = point;
				}
			}

			internal Auc.SpB iY(double margin)
			{
				return new Auc.SpB(this, margin);
			}

			internal bool o()
			{
				return first != null;
			}

			internal double l()
			{
				return margin;
			}

			/// <summary>
			/// A single-point bound has width (W+m)-(W-m) = 2m: 40 with margin 20, and 0 with no
			/// margin.
			/// </summary>
			internal double G()
			{
				return X() - t();
			}

			internal double X()
			{
				if (second != null)
				{
					return AYj.o(first.W + margin, second.W + margin, 888, 822);
				}
				return first.W + margin;
			}

			internal double t()
			{
				if (second != null)
				{
					return Ajd.U(first.W - margin, second.W - margin, 'ȣ', 'ɥ');
				}
				return first.W - margin;
			}

			internal double D()
			{
				return y() - K();
			}

			internal double y()
			{
				if (second != null)
				{
					return AYj.o(first.O + margin, second.O + margin, 409, 471);
				}
				return first.O + margin;
			}

			internal double K()
			{
				if (second != null)
				{
					return Ajd.U(first.O - margin, second.O - margin, 'ſ', 'Ĺ');
				}
				return first.O - margin;
			}

			internal Ah oN()
			{
				return second;
			}

			internal Ah oo()
			{
				return first;
			}

			public override bool Equals(object other)
			{
				if (this == other)
				{
					return true;
				}
				if (other == null)
				{
					return false;
				}
				// Returns false unless zA.n on this and Ajv.U on other yield the same reference;
				// only then is the cast done. The margin is never compared.
				if ((object)zA.n<object>(this, 'Δ', 1011) != (object)Ajv.U<object>(other, 93, 'j'))
				{
					return false;
				}
				SpB bound = (SpB)other;
				if (first != null ? !Object.Equals(first, bound.first) : bound.first != null)
				{
					return false;
				}
				if (second != null ? !Object.Equals(second, bound.second) : bound.second != null)
				{
					return false;
				}
				return true;
			}

			public override int GetHashCode()
			{
				// Built from the points only, as 29*h(first)+h(second), matching Equals, which
				// ignores the margin.
				int hash = (first != null) ? Fh.wk.W<object>(first, 888, '̀') : 0;
				return 29 * hash + ((second != null) ? Fh.wk.W<object>(second, 171, '\u0093') : 0);
			}

			public override string ToString()
			{
				object[] parts = {
					"RoutingBound{point0=",
					first,
					", point1=",
					second,
					" | width=",
					G(),
					", height=",
					D(),
					"}"
				};
				return AnA.g(parts, 669, 747);
			}
		}

		/// <summary>
		/// Bounds in insertion order, read by n(index) and counted by l().
		/// </summary>
		protected jI clc;

		protected AuY N;

		protected Auc(AuY path)
		{
			clc = new jQ();
			N = path;
		}

		/// <summary>
		/// Rejecting bounds without a first point keeps X, t, y and K from reading a null first.
		/// </summary>
		internal virtual void ix(Auc.SpB bound)
		{
			if (!bound.o())
			{
				throw new ArgumentException("RoutingBound is not complete " + bound);
			}
			clc.Add(bound);
		}

		internal virtual Auc.SpB n(int index)
		{
			return (Auc.SpB)clc.S(index);
		}

		/// <summary>
		/// Enlarging returns a copy with margin 20, so the stored bound keeps its own margin.
		/// </summary>
		private Auc.SpB GetBound(int index, bool enlarged)
		{
			Auc.SpB bound = n(index);
			if (enlarged)
			{
				bound = bound.iY(20.0);
			}
			return bound;
		}

		internal virtual int l()
		{
			return clc.m;
		}

		/// <summary>
		/// Uses the bound's low y side K; ix(int) uses its high side y. Both take the current f()
		/// and g().
		/// </summary>
		public virtual An iO(int index)
		{
			return CreateAtLow(n(index));
		}

		private An CreateAtLow(Auc.SpB bound)
		{
			return new An(bound.K(), f(), g());
		}

		public virtual An ix(int index)
		{
			return CreateAtHigh(n(index));
		}

		private An CreateAtHigh(Auc.SpB bound)
		{
			return new An(f(), bound.y(), g());
		}

		/// <summary>
		/// ii goes to side X, iO to t, iT to K and iN to y. The bool overloads also choose whether
		/// the margin-20 copy is used.
		/// </summary>
		internal virtual void ii(int index)
		{
			ii(GetBound(index, false));
		}

		internal virtual void m(int index, bool enlarged)
		{
			ii(GetBound(index, enlarged));
		}

		internal virtual void ii(Auc.SpB bound)
		{
			MoveToX(bound.X());
		}

		internal virtual void iT(int index)
		{
			iO(GetBound(index, false));
		}

		internal virtual void I(int index, bool enlarged)
		{
			iO(GetBound(index, enlarged));
		}

		internal virtual void iO(Auc.SpB bound)
		{
			MoveToX(bound.t());
		}

		internal virtual void iN(int index)
		{
			iT(GetBound(index, false));
		}

		internal virtual void Q(int index, bool enlarged)
		{
			iT(GetBound(index, enlarged));
		}

		internal virtual void iT(Auc.SpB bound)
		{
			MoveToY(bound.K());
		}

		internal virtual void W(int index)
		{
			iN(GetBound(index, false));
		}

		internal virtual void F(int index, bool enlarged)
		{
			iN(GetBound(index, enlarged));
		}

		internal virtual void iN(Auc.SpB bound)
		{
			MoveToY(bound.y());
		}

		/// <summary>
		/// Keeps the current g() value and changes only the second coordinate; MoveToX keeps f()
		/// instead.
		/// </summary>
		private void MoveToY(double y)
		{
			N.t(g(), y);
		}

		private void MoveToX(double x)
		{
			N.t(x, f());
		}

		/// <summary>
		/// Both read N's current values, B and U, and are virtual so a subclass may supply other
		/// ones.
		/// </summary>
		protected virtual double g()
		{
			return N.B();
		}

		protected virtual double f()
		{
			return N.U();
		}
	}
}
