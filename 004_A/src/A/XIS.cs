using System;
using A;

namespace A
{
	internal class XIS : GNS
	{
		private YIS opt;
		private OIS optApprox;
		private GIS gravityApprox;
		private WIS simple;
		/// <summary>
		/// Distance scale of the current computation, taken from the context.
		/// </summary>
		private double biasedOrder;
		private HQS opts;

		private int m_gravityFactor = 2;
		private double m_maxOverlapChildren = 0.5;
		private double m_minOverlapSiblings = 0.8;

		public XIS()
			: this(new HQS())
		{
		}

		public XIS(HQS optParam)
		{
			optApprox = new OIS(this);
			gravityApprox = new GIS(this);
			simple = new WIS(this);
			opts = optParam;
		}

		public virtual OZS NE(UIS du, VAS morphMold, GZS returnMe)
		{
			this.decideAlgorithm(morphMold);
			// The scale is stored before the strategy runs, because the force computation reads
			// it.
			biasedOrder = morphMold.BE();
			opt.S(du, morphMold, returnMe);
			return returnMe;
		}


		private void decideAlgorithm(VAS er)
		{
			// The tests run in this order, so the first threshold should not exceed the second.
			// Otherwise the second approximation is never chosen.
			if (er.Q() < m_maxOverlapChildren)
				opt = optApprox;
			else if (er.Q() < m_minOverlapSiblings)
				opt = gravityApprox;
			else
				opt = simple;
		}

		#region Interface

		#region accessors

		/// <summary> 
		/// Returns the factor that is passed to the force computation.
		/// </summary>  
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int S()
		{
			return m_gravityFactor;
		}

		/// <summary> 
		/// Sets the factor that is passed to the force computation.
		/// </summary>  
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(int value)
		{
			m_gravityFactor = value;
		}

		/// <summary> 
		/// Returns the context value below which the second approximation is used;
		/// at or above it the fallback is used.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double L()
		{
			return m_minOverlapSiblings;
		}

		/// <summary> 
		/// Sets the context value below which the second approximation is used;
		/// at or above it the fallback is used.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(double value)
		{
			m_minOverlapSiblings = value;
		}

		/// <summary> 
		/// Returns the context value below which the first approximation is used.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double P()
		{
			return m_maxOverlapChildren;
		}

		/// <summary> 
		/// Sets the context value below which the first approximation is used.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(double value)
		{
			m_maxOverlapChildren = value;
		}
		#endregion

		#region engine Interface

		/// <summary>
		/// Base strategy that computes the repulsive displacement of a node.
		/// </summary>
		private abstract class YIS
		{
			protected QIS aps;
			private readonly XIS apt;
			protected abstract void R(UIS s, VAS p, GZS l);
			internal YIS(XIS heir)
			{
				apt = heir;
			}

			internal virtual void S(UIS du, VAS morphMold, GZS resultDisp)
			{
				aps = morphMold.D();
				R(du, morphMold, resultDisp);
			}

			internal virtual void S(UIS du, GZS resultPoint, EZS node, OZS snag)
			{
				VSE others = new VSE(node.V().OS());
				// The node itself is removed so it does not push against itself.
				others.Remove(du.IE());
				S(du, resultPoint, (DBE)others, snag);
			}

			internal virtual void P(UIS du, GZS resultPoint, TZS hnivetz4, EZS node, OZS snag)
			{
				DBE quad = hnivetz4.P(node);
				for (int i = 0; i < quad.Count; ++i)
				{
					CZS netzChild = (CZS)quad.NS(i);
					S(du, resultPoint, (DBE)netzChild.V(), snag);
				}
			}

			internal virtual void S(UIS du, GZS resultPoint, DBE others, OZS forcePoint)
			{
				for (int i = 0; i < others.Count; ++i)
				{
					KSE other = (KSE)others.NS(i);
					UIS d2 = S(other);
					S(du, resultPoint, forcePoint, d2);
				}
			}

			internal virtual void S(UIS du, GZS resultPoint, OZS forcePoint, UIS v)
			{
				if (v.SE())
					return ;
				OZS pos = v.PE();
				double dx = forcePoint.Z() - pos.Z();
				double dy = forcePoint.Q() - pos.Q();
				double dz = forcePoint.M() - pos.M();
				S(dx, dy, dz, v.QE(), 1, du, resultPoint);
			}
			
			/// <summary>
			/// Moves returnMe away from a particular point with a particular force.
			/// </summary>
			internal virtual void S(double dx, double dy, double dz, double hackSrcSize, int highForce, UIS DU_iterated, GZS returnMe)
			{
				double dDist = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
				// Coincident points give no direction, so no force is added.
				if (dDist == 0)
					return ;
				double targetSize = DU_iterated.QE();
				// The gap between the boundaries, clamped to 0.001 so that overlapping nodes get a
				// large but finite force instead of a division by zero or a reversed sign.
				double dhack = dDist - (targetSize + hackSrcSize);
				dhack = System.Math.Max(dhack, 0.001);
				// Dividing by dDist turns (dx, dy, dz) into a unit direction, so the magnitude
				// comes only from the numerator.
				double dfactor = highForce * JJS.S(apt.biasedOrder / dhack, apt.m_gravityFactor) / dDist;
				returnMe.U(dx * dfactor, dy * dfactor, dz * dfactor);
			}

			/// <summary>
			/// Returns the diff of a node.</summary>
			/// <param name="node">node</param>
			/// <returns>the node's diff</returns>
			internal virtual UIS S(KSE node)
			{
				return aps.U(node);
			}

			internal virtual void S(UIS s, GZS p, TZS hnivetz4, EZS n, OZS snag)
			{
				DBE others = hnivetz4.S(n);
				for (int i = 0; i < others.Count; ++i)
				{
					CZS netzChild = (CZS)others.NS(i);
					S(s, p, (DBE)netzChild.V(), snag);
				}
			}

			internal virtual void L(UIS du, GZS resultPoint, TZS hnivetz4, EZS node, OZS snag)
			{
				DBE quad = hnivetz4.S(node);
				for (int i = 0; i < quad.Count; ++i)
				{
					CZS netzChild = (CZS)quad.NS(i);
					// A cell whose z spread exceeds its width is handled node by node. Otherwise
					// it is treated as a single point mass at its center of gravity.
					if (netzChild.P() > netzChild.H())
						S(du, resultPoint, (DBE)netzChild.V(), snag);
					else
						S(du, resultPoint, netzChild, snag);
				}
			}
			
			private void S(UIS dv, GZS p, CZS hct, OZS s)
			{
				// Empty cells push nothing.
				if (hct.O() == 0)
					return ;
				double dx = s.Z() - hct.T();
				double dy = s.Q() - hct.BE();
				double dz = s.M() - hct.S();
				// An aggregated cell has a fixed size of 15 and a force equal to its node count.
				S(dx, dy, dz, 15, hct.O(), dv, p);
			}

			internal virtual void T(UIS du, GZS resultPoint, TZS hnivetz4, EZS node, OZS snag)
			{
				EZS[][] grandchildren = hnivetz4.L();
				for (int i = 0; i < grandchildren.Length; ++i)
				{
					EZS[] uncles = grandchildren[i];
					for (int uInd = 0; uInd < uncles.Length; ++uInd)
					{
						CZS uncle = (CZS)uncles[uInd];
						// The node's own cell was already handled node by node, so it is skipped
						// to avoid counting it twice.
						if (uncle == node)
							continue;
						S(du, resultPoint, uncle, snag);
					}
				}
			}
		}

		/// <summary>
		/// Considers the nodes of the own cell individually and all other cells as aggregates.
		/// </summary>  
		private class OIS : XIS.YIS
		{
			private readonly XIS owner;
			internal OIS(XIS owner)
				: base(owner)
			{
				this.owner = owner;
			}

			protected override void R(UIS s, VAS p, GZS l)
			{
				OZS pos = s.PE();
				TZS qt = EMS.S(p.D());
				EZS node = qt.L(pos.Z(), pos.Q());
				S(s, l, node, pos);
				T(s, l, qt, node, pos);
			}
		}

		/// Considers the nodes of the own and of neighbouring cells individually; the remaining
		/// cells are considered individually or as aggregates depending on their spread.
		private class GIS : XIS.YIS
		{
			private readonly XIS owner;
			internal GIS(XIS owner)
				: base(owner)
			{
				this.owner = owner;
			}

			protected override void R(UIS s, VAS p, GZS l)
			{
				OZS pos = s.PE();
				TZS qt = EMS.S(p.D());
				EZS node = qt.L(pos.Z(), pos.Q());
				S(s, l, node, pos);
				this.P(s, l, qt, node, pos);
				L(s, l, qt, node, pos);
			}
		}

		/// <summary>
		/// Delegates to the fallback implementation.
		/// </summary>
		private class WIS : XIS.YIS
		{
			private readonly XIS owner;
			internal WIS(XIS owner)
				: base(owner)
			{
				this.owner = owner;
			}

			protected override void R(UIS s, VAS p, GZS l)
			{
				owner.opts.NE(s, p, l);
			}
		}
		#endregion
		#endregion
	}
}
