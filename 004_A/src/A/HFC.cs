/*
 * Keeps a list of routing bounds for one port and moves that port onto their sides. Each bound in
 * cco is an MFC of one or two points. The index methods pick a bound, or a copy widened by ccj on
 * every side, and set only the port's x to the bound's largest or smallest x, or only its y to the
 * largest or smallest y, keeping the other coordinate. K and L build QU values from the port's
 * current coordinates and a bound's smallest or largest y. DFC seeds one bound at an edge end's
 * anchor, and JFC seeds one bound for an in port and one for an out port.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;


namespace A
{
	/// <summary>
	/// this is an internal Class.
	/// It holds the routing bounds of a port and moves the port along them.
	/// </summary>
	internal abstract class HFC
	{
		internal const double ccj = 20.0;
		internal const int cck = 0;
		internal const int ccl = 1;
		internal const int ccm = 2;
		internal const int ccn = 3;
		protected DBE cco;
		protected FYC ccp;

		protected HFC(FYC outPort):base()
		{
			this.cco = new IES();
			this.ccp = outPort;
		}
		
		internal virtual void  L(MFC bound)
		{
			// Only bounds with at least a first point are accepted; anything else throws
			// ArgumentException.
			if (!bound.T())
			{
				throw new System.ArgumentException("RoutingBound is not complete " + bound);
			}
			cco.M(bound);
		}
		
		internal virtual MFC S(int index)
		{
			return (MFC) cco.NS(index);
		}
		
		private MFC GetBound(int index, bool withOffset)
		{
			MFC mfc = this.S(index);
			if (withOffset)
			{
				// The copy keeps the same points and carries an offset of ccj, so every side moves
				// out by 20.
				mfc = mfc.S(ccj);
			}
			return mfc;
		}
		
		internal virtual int R()
		{
			return cco.Count;
		}
		
		public virtual QU K(int index)
		{
			return this.CreateSegmentFromMinY(this.S(index));
		}
		
		/// <summary>
		/// Built from the bound's smallest y, the port's current y and the port's current x.
		/// </summary>
		private QU CreateSegmentFromMinY(MFC bound)
		{
			return new QU(bound.Z(), K(), F());
		}
		
		public virtual QU L(int index)
		{
			return this.CreateSegmentToMaxY(this.S(index));
		}
		
		private QU CreateSegmentToMaxY(MFC bound)
		{
			return new QU(K(), bound.I(), F());
		}
		
		internal virtual void  F(int index)
		{
			this.F(this.GetBound(index, false));
		}
		
		internal virtual void  R(int index, bool withOffset)
		{
			this.F(this.GetBound(index, withOffset));
		}
		
		internal virtual void  F(MFC bound)
		{
			this.SetX(bound.F());
		}
		
		internal virtual void  R(int index)
		{
			this.K(this.GetBound(index, false));
		}
		
		internal virtual void  T(int index, bool withOffset)
		{
			this.K(this.GetBound(index, withOffset));
		}
		
		internal virtual void  K(MFC bound)
		{
			this.SetX(bound.S());
		}
		
		internal virtual void  T(int index)
		{
			this.R(this.GetBound(index, false));
		}
		
		internal virtual void  L(int index, bool withOffset)
		{
			this.R(this.GetBound(index, withOffset));
		}
		
		internal virtual void  R(MFC bound)
		{
			this.SetY(bound.Z());
		}
		
		internal virtual void  P(int index)
		{
			this.T(this.GetBound(index, false));
		}
		
		internal virtual void  P(int index, bool withOffset)
		{
			this.T(this.GetBound(index, withOffset));
		}
		
		internal virtual void  T(MFC bound)
		{
			this.SetY(bound.I());
		}
		
		private void  SetY(double y)
		{
			// Keeps the port's current x and replaces only y; SetX below does the opposite.
			ccp.T(this.F(), y);
		}
		
		private void  SetX(double x)
		{
			ccp.T(x, this.K());
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual protected double F()
		{
			return ccp.I();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual protected double K()
		{
			return ccp.Z();
		}

		/// <summary>
		/// this is an internal Class.
		/// It holds information for two TargetPoints and the offset of the target node.
		/// </summary>
		internal class MFC
		{
			private RY first;
			private RY second;
			/// <summary>
			/// Added to the largest coordinates and subtracted from the smallest ones, so width and
			/// height grow by twice this value.
			/// </summary>
			private double offset;
			
			internal MFC() : base()
			{
			}
			
			internal MFC(MFC source, double offset) : base()
			{
				this.offset = offset;
				this.first = source.first;
				this.second = source.second;
			}
			
			internal MFC(RY first, RY second) : base()
			{
				this.first = first;
				this.second = second;
			}
			
			internal MFC(RY first) : base()
			{
				this.first = first;
			}
			
			internal virtual void  S(RY point)
			{
				// The first point fills the first slot, a repeat of it is ignored, and the next
				// distinct point fills the second slot; once both are set, any point other than
				// the first throws, even one equal to the second.
				if (this.first == null)
				{
					this.first = point;
					return ;
				}
				else if (this.first.Equals(point))
				{
					return ;
				}
				else if (this.second != null)
				{
					throw new System.InvalidOperationException("RoutingBound still has two points assigned");
				}
				this.second = point;
			}
			
			internal virtual MFC S(double offset)
			{
				return new MFC(this, offset);
			}
			
			internal virtual bool T()
			{
				return this.first != null;
			}
			
			internal virtual double R()
			{
				return this.offset;
			}
			
			internal virtual double K()
			{
				return this.F() - this.S();
			}
			
			internal virtual double F()
			{
				if (this.second == null)
				{
					return this.first.T + this.offset;
				}
				// Example: points at x 10 and 30 with offset 20 give F 50, S -10 and width K 60.
				return System.Math.Max(this.first.T + this.offset, this.second.T + this.offset);
			}
			
			internal virtual double S()
			{
				if (this.second == null)
				{
					return this.first.T - this.offset;
				}
				return System.Math.Min(this.first.T - this.offset, this.second.T - this.offset);
			}
			
			internal virtual double V()
			{
				return this.I() - this.Z();
			}
			
			internal virtual double I()
			{
				if (this.second == null)
				{
					return this.first.R + this.offset;
				}
				return System.Math.Max(this.first.R + this.offset, this.second.R + this.offset);
			}
			
			internal virtual double Z()
			{
				if (this.second == null)
				{
					return this.first.R - this.offset;
				}
				return System.Math.Min(this.first.R - this.offset, this.second.R - this.offset);
			}
			
			internal virtual RY L()
			{
				return this.second;
			}
			
			internal virtual RY P()
			{
				return this.first;
			}
			
			public override System.Boolean Equals(System.Object o)
			{
				if ((System.Object) this == o)
					return true;
				if (o == null || GetType() != o.GetType())
					return false;
				
				MFC other = (MFC) o;
				
				// The offset takes no part in equality or the hash code, so a widened copy equals
				// its source.
				if (this.first != null?!this.first.Equals(other.first):other.first != null)
					return false;
				if (this.second != null?!this.second.Equals(other.second):other.second != null)
					return false;
				
				return true;
			}
			
			public override int GetHashCode()
			{
				int result;
				result = (this.first != null?this.first.GetHashCode():0);
				// Combines both point hashes, using 0 for a missing point.
				result = 29 * result + (this.second != null?this.second.GetHashCode():0);
				return result;
			}
			
			public override System.String ToString()
			{
				return "RoutingBound{point0=" + this.first + ", point1=" + this.second + " | width=" + this.K() + ", height=" + this.V() + "}";
			}
		}

		/// <summary>
		/// this is an internal Class.
		/// It holds the data for one edge end in the layout problem.
		/// </summary>
		internal class DFC : HFC
		{
			private RY anchor;
			private NQE path;
			private bool targetsAppended;
			
			internal DFC(NHC.SHC settings, FZE graph, ABE edge, FYC port) : base(port)
			{
				this.path = graph.ZC(edge);
				this.path.V();
				// The bound starts with a copy of the anchor, taken from the settings and the
				// edge's YN point, as its one point.
				this.anchor = NHC.SC(settings, graph.YN(edge));
				MFC mfc = new MFC();
				mfc.S(new RY(this.anchor.T, this.anchor.R));
				this.L(mfc);
			}
			
			internal virtual RY S()
			{
				return this.anchor;
			}
			
			internal virtual void  P()
			{
				// The flag allows one append per DFC; because T calls P, T can also run only once.
				if (this.targetsAppended)
				{
					throw new System.InvalidOperationException("TargetPoints already have beend appended");
				}
				// Calls KE on the port before appending the path from ZC to the port's RE list.
				this.ccp.KE();
				this.ccp.RE().BE(this.path);
				this.targetsAppended = true;
			}

			public virtual void  L()
			{
				this.ccp.T(this.anchor.T, this.anchor.R);
			}

			public virtual void  T()
			{
				this.L();
				this.P();
				this.ccp.W();
				this.ccp.KE();
			}
		}

		/// <summary>
		/// this is an internal Class.
		/// It holds the routing bounds of an in port and an out port.
		/// </summary>
		internal class JFC : HFC
		{
			internal JFC() : base(null)
			{
			}
			
			///
			/// Initializes a newly created <code>JFC
			/// </code> object.
			///
			/// <param name="inPort">InPort</param>
			/// <param name="outPort">OutPort</param>
			///
			internal JFC(FYC inPort, FYC outPort) : base(outPort)
			{
				MFC mfc = new MFC();
				// Bound 0 holds the in port's two points (H, U) and (J, Q); bound 1 below holds
				// the out port's, and only the out port is moved.
				mfc.S(new RY(inPort.H(), inPort.U()));
				mfc.S(new RY(inPort.J(), inPort.Q()));
				this.L(mfc);
				mfc = new MFC();
				mfc.S(new RY(outPort.H(), outPort.U()));
				mfc.S(new RY(outPort.J(), outPort.Q()));
				this.L(mfc);
			}
		}
	}
}
