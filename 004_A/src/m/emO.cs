/*
 * Moves the point held in v to the edges of routing bounds. Each RAA bound has one or two ex
 * points and a margin. emO collects these bounds in cck; LS accepts only bounds that have a first
 * point, and the index-based methods read them back by position. Each setter computes one extent
 * of a bound and passes it to v.H while keeping v's other coordinate. RAv builds one bound around
 * a node's point and can append the node's target points once. RAU builds two bounds, one from
 * dest and one from src.
 */
using System;


namespace m
{
	internal abstract class emO
	{
		protected WU cck;

		protected emp v;

		internal sealed class RAA
		{
			private ex firstPoint;
			private ex secondPoint;
			private double margin;


			internal RAA( )
			{
			}

			internal RAA( emO.RAA bound, double margin )
			{
				this.margin = margin;
				firstPoint = bound.firstPoint;
				secondPoint = bound.secondPoint;
			}
			internal RAA( ex point )
			{
				firstPoint = point;
			}

			/// <summary>
			/// Fills firstPoint, then secondPoint. A point for which vH.l holds against firstPoint
			/// is dropped. A third new point throws InvalidOperationException.
			/// </summary>
			internal void Mh(ex point)
			{
				if ( firstPoint == null )
				{
					firstPoint = point;
				}
				else if ( vH.l<object, object>( firstPoint, point, 999, 'Ν' ) )
				{
					// drop point -> it is already added
				}
				else if ( secondPoint == null )
				{
					secondPoint = point;
				}
				else
				{
					throw new InvalidOperationException("RoutingBound still has two points assigned");
				}
			}

			/// <summary>
			/// Returns a new bound that shares both point references and uses the given margin;
			/// this bound is not changed.
			/// </summary>
			internal RAA Mh( double margin )
			{
				return new RAA( this, margin );
			}
			internal bool U( )
			{
				return firstPoint != null;
			}

			internal double q( )
			{
				return margin;
			}

			/// <summary>
			/// Width is the top extent minus the bottom extent. For a single point with f = 5 and
			/// margin 20, G is 25, p is -15 and w is 40. s does the same with a_.
			/// </summary>
			internal double w( )
			{
				return G( ) - p( );
			}

			internal double G( )
			{
				if ( secondPoint == null )
				{
					return firstPoint.f + margin;
				}
				else
				{
					return eWG.L(firstPoint.f + margin, secondPoint.f + margin, 776, 869);
				}
			}

			internal double p( )
			{
				if ( secondPoint == null )
				{
					return firstPoint.f - margin;
				}
				else
				{
					return eTi.m(firstPoint.f - margin, secondPoint.f - margin, 'ũ', 'ŕ');
				}
			}

			internal double s( )
			{
				return this.RH( ) - this.Rv( );
			}

			internal double RH( )
			{
				if ( secondPoint == null )
				{
					return firstPoint.a_ + margin;
				}
				else
				{
					return eWG.L(firstPoint.a_ + margin, secondPoint.a_ + margin, 906, 999);
				}
			}

			internal double Rv( )
			{
				if ( secondPoint == null )
				{
					return firstPoint.a_ - margin;
				}
				else
				{
					return eTi.m(firstPoint.a_ - margin, secondPoint.a_ - margin, 'þ', 'Â');
				}
			}

			internal ex RU( )
			{
				return secondPoint;
			}

			internal ex Rq( )
			{
				return firstPoint;
			}

			/// <summary>
			/// Compares only the two points, with null matching null, after eeD.f and zO.M return
			/// the same object. The margin takes no part in equality, and GetHashCode likewise
			/// ignores it.
			/// </summary>
			public override bool Equals( object o )
			{
				if ( ( object ) this == o )
				{
					return true;
				}
				else
				{
					if ( o == null )
					{
						return false;
					}

					if ( ( object ) eeD.f<object>( this, 931, 929 ) == ( object ) zO.M<object>( o, 932, 941 ) )
					{
						RAA routingBound = ( ( RAA ) o );

						if ( this.firstPoint != null ? !vH.l<object, object>( this.firstPoint, routingBound.firstPoint, 793, 'ͣ' ) : routingBound.firstPoint != null )
						{
							return false;
						}

						if ( this.secondPoint != null ? !vH.l<object, object>( this.secondPoint, routingBound.secondPoint, 447, 'ǅ' ) : routingBound.secondPoint != null )
						{
							return false;
						}
						else
						{
							return true;
						}
					}
					else
					{
						return false;
					}
				}
			}

			public override int GetHashCode( )
			{
				int result = ( firstPoint != null ? eev.RcW.q<object>( firstPoint, 'Ϸ', 964 ) : 0 );
				result = 29 * result + ( secondPoint != null ? eev.RcW.q<object>( secondPoint, 'ϋ', 1016 ) : 0 );

				return result;
			}

			public override string ToString( )
			{			
				return "RoutingBound{point0=" + firstPoint + ", point1=" + secondPoint + " | width=" + w( ) + ", height=" + s( ) + "}";			
			}
		}

		internal sealed class RAv : emO
		{
			private ex point;
			private Ds targetPoints;
			private bool targetPointsAppended;

			/// <summary>
			/// The bound gets its own ex built from point's f and a_. gL is called on targetPoints
			/// before it is stored.
			/// </summary>
			internal RAv( emm.RAY er, TK g, Wv node, emp proxy ) : base( proxy )
			{
				targetPoints = g.PK( node );
				targetPoints.gL( );
				point = emm.m(er, g.wG(node));

				RAA ra = new RAA( );
				ra.Mh( new ex( point.f, point.a_ ) );				

				LS( ra );			
			}

			internal ex o( )
			{
				return point;
			}

			/// <summary>
			/// Can run only once per instance; a second call throws. v.HC runs before the target
			/// points are passed to v.Hu().q.
			/// </summary>
			internal void p( )
			{
				if ( targetPointsAppended )
				{
					throw new InvalidOperationException("TargetPoints already have beend appended");
				}
	
				v.HC( );
				v.Hu( ).q( targetPoints );
				targetPointsAppended = true;
			}

			public void q( )
			{
				v.H( point.f, point.a_ );
			}

			public void s( )
			{
				q( );

				p( );
				v.HB( );
				v.HC( );
			}
		}

		internal sealed class RAU : emO
		{
			internal RAU( ) : base( null )
			{
			}

			/// <summary>
			/// The bound from dest's four values is stored first at index 0, and the bound from src
			/// at index 1; v is src.
			/// </summary>
			internal RAU( emp dest, emp src ) : base( src )
			{
				RAA rightRoutingBound = new RAA( );
				rightRoutingBound.Mh( new ex( dest.HH( ), dest.Hq( ) ) );
				rightRoutingBound.Mh( new ex( dest.Hg( ), dest.w( ) ) );
				LS( rightRoutingBound );

				RAA leftRoutingBound = new RAA( );
				leftRoutingBound.Mh( new ex( src.HH( ), src.Hq( ) ) );
				leftRoutingBound.Mh( new ex( src.Hg( ), src.w( ) ) );
				LS( leftRoutingBound );
			}
		}

		protected emO( emp to )
		{
			cck = new Wz( );
			v = to;
		}

		internal virtual void LS(emO.RAA path)
		{
			if (!path.U())
			{
				throw new System.ArgumentException("RoutingBound is not complete " + path);
			}

			cck.Add(path);
		}

		internal virtual emO.RAA r(int i)
		{
			return (emO.RAA)cck.I(i);
		}

		/// <summary>
		/// With extend set, it returns a copy with margin 20 in place of the stored margin, so
		/// stored bounds are never widened.
		/// </summary>
		private emO.RAA T(int i, bool extend)
		{
			emO.RAA ra = this.r(i);

			if (extend)
			{
				ra = ra.Mh(20d);
			}

			return ra;
		}

		internal virtual int q()
		{
			return cck.u;
		}

		public virtual eH Lz(int i)
		{
			return this.m(this.r(i));
		}

		public virtual eH LS(int i)
		{
			return this.A(this.r(i));
		}

		private eH m(emO.RAA routingBound)
		{
			return new eH(routingBound.Rv( ), this.f( ), this.g( ));
		}

		private eH A(emO.RAA routingBound)
		{
			return new eH(this.f( ), routingBound.RH( ), this.g( ));
		}

		/// <summary>
		/// MO goes through G and MP through p, both to JH. Mg goes through Rv and p goes through
		/// RH, both to Z. The extend overloads pick the same paths.
		/// </summary>
		internal virtual void MO(int i)
		{
			this.MO(this.T(i, false));
		}

		internal virtual void MO(emO.RAA i)
		{
			this.JH(i.G( ));
		}

		internal virtual void MP(int i)
		{
			this.Lz(this.T(i, false));
		}

		internal virtual void Lz(emO.RAA i)
		{
			this.JH(i.p( ));
		}

		internal virtual void Mg(int i)
		{
			this.MP(this.T(i, false));
		}

		internal virtual void MP(emO.RAA i)
		{
			this.Z(i.Rv( ));
		}

		internal virtual void p(int i)
		{
			this.Mg(this.T(i, false));
		}

		internal virtual void Mg(emO.RAA i)
		{
			this.Z(i.RH( ));
		}

		internal virtual void p(int i, bool extend)
		{
			this.MO(this.T(i, extend));
		}

		internal virtual void Y(int i, bool extend)
		{
			this.Lz(this.T(i, extend));
		}

		internal virtual void A(int i, bool extend)
		{
			this.MP(this.T(i, extend));
		}

		internal virtual void C(int i, bool extend)
		{
			this.Mg(this.T(i, extend));
		}

		virtual protected double g( )
		{
			return v.o( );
		}

		virtual protected double f( )
		{
			return v.r( );
		}

		/// <summary>
		/// Z replaces the second argument of v.H and keeps v.o() as the first. JH replaces the
		/// first argument and keeps v.r() as the second.
		/// </summary>
		private void Z( double coord )
		{
			v.H( this.g( ), coord );
		}

		private void JH( double coord )
		{
			v.H( coord, this.f( ) );
		}
	}
}
