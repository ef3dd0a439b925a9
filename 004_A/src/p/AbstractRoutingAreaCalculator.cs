namespace p
{
	/// <summary> Base class to compute routing areas.</summary>
	internal abstract class AbstractRoutingAreaCalculator
	{
		/// <summary>
		/// List of edge's routing areas.
		/// </summary>
		protected nQ routingBounds;
		protected LAP router;
		
		protected AbstractRoutingAreaCalculator(LAP router)
		{
			this.routingBounds = new nx();
			this.router = router;
		}
		
		/// <summary>
		/// Adds a routing bound to this instance's RoutingBound cache.
		/// </summary>
		internal virtual void  AddRoutingBound(RoutingBound bound)
		{
			// Every getter reads point0 without a null check, so a bound without at least one
			// point is rejected here rather than failing later.
			if (!bound.IsComplete())
			{
				throw new System.ArgumentException(SW.P<object, object>("RoutingBound is not complete ", bound, 674, 721));
			}
			// Bounds are kept in insertion order, so an edge's index is the order in which its
			// bound was added.
			this.routingBounds.Add(bound);
		}
		
		/// <summary>
		/// Returns the RoutingBound for an edge.
		/// </summary>
		internal virtual RoutingBound GetRoutingBound(int edgeIndex)
		{
			return (RoutingBound) this.routingBounds.x(edgeIndex);
		}

		/// <summary>
		/// Returns the RoutingBound for an edge, optionally enlarged by a buffer.
		/// </summary>
		private RoutingBound GetRoutingBound(int edgeIndex, bool withBuffer)
		{
			RoutingBound returnedBound = GetRoutingBound(edgeIndex);
			if (withBuffer)
			{
				// Expand copies the points with a gap of 20 that replaces the stored gap rather
				// than adding to it. The stored bound stays unchanged. For a single point at x =
				// 100, the buffered left is 80 and the buffered right is 120.
				returnedBound = returnedBound.Expand(20);
			}
			return returnedBound;
		}

		/// <summary>
		/// Returns the number of edges.
		/// </summary>
		internal virtual int GetEdgeCount()
		{
			return this.routingBounds.A;
		}
		
		/// <summary>
		/// Returns the segment from the top of an edge's bound to the current position.
		/// </summary>
		/// <param name="edgeIndex">the edge index</param>
		public virtual Lk GetUpperSegment(int edgeIndex)
		{
			return ToUpperSegment(GetRoutingBound(edgeIndex));
		}

		/// <summary>
		/// Converts a RoutingBound to the segment from its top to the current position.
		/// </summary>
		/// <param name="bound">the bound</param>
		/// <returns>the segment</returns>
		private Lk ToUpperSegment(RoutingBound bound)
		{
			// The segment runs at the current x from the bound's top to the current y. It is taken
			// before any move, so it reflects the position at the time of the call.
			return new Lk(bound.GetTop(), CurrentY, CurrentX);
		}

		/// <summary>
		/// Returns the segment from the current position to the bottom of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the edge index</param>
		public virtual Lk GetLowerSegment(int edgeIndex)
		{
			return ToLowerSegment(GetRoutingBound(edgeIndex));
		}

		/// <summary>
		/// Converts a RoutingBound to the segment from the current position to its bottom.
		/// </summary>
		/// <param name="bound">the bound</param>
		/// <returns>the segment</returns>
		private Lk ToLowerSegment(RoutingBound bound)
		{
			// The segment runs at the current x from the current y to the bound's bottom.
			return new Lk(CurrentY, bound.GetBottom(), CurrentX);
		}

		/// <summary>
		/// Moves the current position to the right side of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the index of the edge</param>
		internal virtual void MoveToRight(int edgeIndex)
		{
			// Without the buffer, the stored bound's own gap is used. Bounds built only through
			// AddPoint have a gap of 0.
			MoveToRight(GetRoutingBound(edgeIndex, false));
		}
		
		/// <summary>
		/// Moves the current position to the right side of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the index of the edge</param>
		/// <param name="withBuffer">whether to include the edge buffer</param>
		internal virtual void MoveToRight(int edgeIndex, bool withBuffer)
		{
			MoveToRight(GetRoutingBound(edgeIndex, withBuffer));
		}

		/// <summary>
		/// Moves the current position to the right side of a bound.
		/// </summary>
		/// <param name="bound">the bound</param>
		internal virtual void MoveToRight(RoutingBound bound)
		{
			MoveToX(bound.GetRight());
		}

		/// <summary>
		/// Moves the current position to the left side of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the index of the edge</param>
		internal virtual void  MoveToLeft(int edgeIndex)
		{
			MoveToLeft(GetRoutingBound(edgeIndex, false));
		}
		
		/// <summary>
		/// Moves the current position to the left side of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the index of the edge</param>
		/// <param name="withBuffer">whether to include the edge buffer</param>
		internal virtual void MoveToLeft(int edgeIndex, bool withBuffer)
		{
			MoveToLeft(GetRoutingBound(edgeIndex, withBuffer));
		}

		/// <summary>
		/// Moves the current position to the left side of a bound.
		/// </summary>
		/// <param name="bound">the bound</param>
		internal virtual void MoveToLeft(RoutingBound bound)
		{
			MoveToX(bound.GetLeft());
		}

		/// <summary>
		/// Moves the current position to the top side of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the index of the edge</param>
		internal virtual void MoveToTop(int edgeIndex)
		{
			this.MoveToTop(GetRoutingBound(edgeIndex, false));
		}

		/// <summary>
		/// Moves the current position to the top side of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the index of the edge</param>
		/// <param name="withBuffer">whether to include the edge buffer</param>
		internal virtual void MoveToTop(int edgeIndex, bool withBuffer)
		{
			this.MoveToTop(GetRoutingBound(edgeIndex, withBuffer));
		}

		/// <summary>
		/// Moves the current position to the top side of a bound.
		/// </summary>
		/// <param name="bound">the bound</param>
		internal virtual void  MoveToTop(RoutingBound bound)
		{
			MoveToY(bound.GetTop());
		}

		/// <summary>
		/// Moves the current position to the bottom side of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the index of the edge</param>
		internal virtual void MoveToBottom(int edgeIndex)
		{
			MoveToBottom(GetRoutingBound(edgeIndex, false));
		}

		/// <summary>
		/// Moves the current position to the bottom side of an edge's bound.
		/// </summary>
		/// <param name="edgeIndex">the index of the edge</param>
		/// <param name="withBuffer">whether to include the edge buffer</param>
		internal virtual void MoveToBottom(int edgeIndex, bool withBuffer)
		{
			MoveToBottom(GetRoutingBound(edgeIndex, withBuffer));
		}
		
		/// <summary>
		/// Moves the current position to the bottom side of a bound.
		/// </summary>
		/// <param name="bound">the bound</param>
		internal virtual void MoveToBottom(RoutingBound bound)
		{
			MoveToY(bound.GetBottom());
		}

		/// <summary>
		/// Only y changes and x is kept, so every move produces an axis-parallel step and the route
		/// stays orthogonal.
		/// </summary>
		private void MoveToY(double newY)
		{
			this.router.R(CurrentX, newY);
		}

		/// <summary>
		/// Only x changes and y is kept, for the same orthogonality reason.
		/// </summary>
		private void MoveToX(double newX)
		{
			this.router.R(newX, CurrentY);
		}

		/// <summary>
		/// Returns the x position of the router.
		/// </summary>
		protected virtual double CurrentX
		{
			get
            {
				return this.router.p();
			}
			
		}
		
		/// <summary>
		/// Returns the y position of the router.
		/// </summary>
		protected virtual double CurrentY
		{
			get
            {
				return this.router.T();
			}
			
		}

		/// <summary>
		/// Rectangle spanned by up to two points, enlarged by a gap.
		/// </summary>
		internal sealed class RoutingBound
		{
			internal RoutingBound()
			{
			}
			
			/// <summary>
			/// The copy shares the same Ly references as the source and takes only the new gap.
			/// </summary>
			internal RoutingBound(RoutingBound source, double gap)
			{
				this.gap = gap;
				this.point0 = source.point0;
				this.point1 = source.point1;
			}
			
			internal RoutingBound(Ly point0)
			{
				this.point0 = point0;
			}

			internal void AddPoint(Ly point)
			{
				// The first point always fills point0. A point equal to point0 is ignored, a
				// second distinct point fills point1, and any further distinct point throws.
				if (point0 == null)
				{
					point0 = point;
				}
				else if (!vE.oU.r<object, object>(point0, point, 'Ŋ', 271))
				{
					if (point1 == null)
					{
						point1 = point;
					}
					else
					{
						throw new System.InvalidOperationException("RoutingBound still has two points assigned");
					}
				}
			}

			internal RoutingBound Expand(double gap)
			{
				return new RoutingBound(this, gap);
			}

			internal bool IsComplete()
			{
				return point0 != null;
			}

			internal double GetGap()
			{
				return this.gap;
			}

			internal double GetWidth()
			{
				return GetRight() - GetLeft();
			}

			internal double GetRight()
			{
				if (point1 == null)
				{
					// With one point the bound is a square of side 2 * gap centred on it. With a
					// gap of 0 it collapses to the point, so the width and height are 0.
					return point0.u + this.gap;
				}
				// With two points each side combines both points' coordinates shifted by the same
				// gap, so the rectangle spans both points plus the gap on every side.
				return vE.oU.n(point0.u + this.gap, point1.u + this.gap, '̸', 894);
			}

			internal double GetLeft()
			{
				if (point1 == null)
				{
					return point0.u - this.gap;
				}
				return vE.oU.n(point0.u - this.gap, point1.u - this.gap, 'Ā', 325);
			}

			internal double GetHeight()
			{
				return GetBottom() - GetTop();
			}

			internal double GetBottom()
			{
				if (point1 == null)
				{
					return point0.E + this.gap;
				}
				return vE.oU.n(point0.E + this.gap, point1.E + this.gap, '̍', 843);
			}

			internal double GetTop()
			{
				if (point1 == null)
				{
					return point0.E - this.gap;
				}
				return vE.oU.n(point0.E - this.gap, point1.E - this.gap, 'j', 47);
			}

			/// <summary>
			/// Returns the second boundary point.
			/// </summary>
			internal Ly GetSecondPoint()
			{
				return point1;
			}

			/// <summary>
			/// Returns the first boundary point.
			/// </summary>
			internal Ly GetFirstPoint()
			{
				return point0;
			}

			public override bool Equals(System.Object obj)
			{
				if (this == obj)
				{
					return true;
				}
				if (obj == null)
				{
					return false;
				}
				// Instances of different runtime types are never equal.
				if (UT.Ij.K<object>(this, '̰', 844) != LAi.u<object>(obj, 101, 92))
				{
					return false;
				}
				RoutingBound b = (RoutingBound) obj;
				// Equality and the hash use only the points, never the gap, so an expanded bound
				// equals the bound it was copied from.
				if (point0 == null)
				{
					if (b.point0 != null)
					{
						return false;
					}
				}
				else if (!vE.oU.r<object, object>(point0, b.point0, 'æ', 163))
				{
					return false;
				}
				if (point1 == null)
				{
					if (b.point1 != null)
					{
						return false;
					}
				}
				else if (!vE.oU.r<object, object>(point1, b.point1, 'Ɍ', 521))
				{
					return false;
				}
				return true;
			}
			
			public override int GetHashCode()
			{
				// A missing point contributes 0. point0 is weighted by 29, so swapping the two
				// points changes the hash.
				int result = ((this.point0 != null) ? yU.R<object>(this.point0, 592, 'ɰ') : 0);
				result = 29 * result + ((this.point1 != null) ? yU.R<object>(this.point1, 379, 'ś') : 0);
				return result;
			}
			
			public override System.String ToString()
			{
				return LDM.P(new object[]
					{
						"RoutingBound{point0=", point0, ", point1=", point1,
						" | width=", GetWidth(),
						", height=", GetHeight(), "}"
					}, '˾', 742);
			}

			internal static bool MatchesAffix<T0, T1>(T0 text, T1 affix, int key, char selector)
				where T0 : class
				where T1 : class
			{
				bool result = false;
				int counter = 0;
				int[] ints = Uc.OR;
				byte[] bytes = LTZ.TFL.Os;
				byte[] moreBytes = Lik.TsI.B;
				int state = 0;
				while (true)
				{
					switch (state)
					{
						case 1:
							return result;
						case 3:
							state = 8;
							break;
						case 4:
						case 11:
							result = ((string)(object)text).StartsWith((string)(object)affix);
							state = 10;
							break;
						case 5:
							result = false;
							state = bytes[135] - bytes[155];
							break;
						case 6:
						case 10:
							counter++;
							state = moreBytes[193] - 50;
							break;
						case 7:
							result = ((string)(object)text).EndsWith((string)(object)affix);
							state = 10;
							break;
						case 8:
							switch ((key ^ selector) - 80 ^ counter)
							{
								case 0:
									state = 11;
									break;
								case 1:
									state = 7;
									break;
								default:
									state = 5;
									break;
							}
							break;
						default:
							counter = 0;
							state = ints[528] - 56744;
							break;
					}
				}
			}
			
			/// <summary>
			/// First boundary point.
			/// </summary>
			private Ly point0;
			
			/// <summary>
			/// Second boundary point.
			/// </summary>
			private Ly point1;
			
			/// <summary>
			/// Bound to existing edges gap.
			/// </summary>
			private double gap=0.0;
		}

		/// <summary>
		/// A routing area calculator that holds the target point of an edge's port.
		/// </summary>
		internal sealed class TargetPointCalculator : AbstractRoutingAreaCalculator
		{
			private Ly targetPoint;
			private yP edgeItem;
			private bool appended;

			/// <summary>
			/// The edge item is obtained before the target point is computed, and
			/// AppendTargetPoints later appends it to the router's route.
			/// </summary>
			internal TargetPointCalculator(LAU.TWI port, aq graph, LZ edge, LAP router) : base(router)
			{
				this.edgeItem = graph.ny(edge);
				this.edgeItem.rh();
				this.targetPoint = LAU.p(port, graph.aX(edge));
				RoutingBound targetRoutingBound = new RoutingBound();
				// The bound is built from a new Ly holding the target's coordinates, so it does
				// not share the targetPoint instance. With a single point and a gap of 0, it marks
				// only that point. It is edge index 0.
				targetRoutingBound.AddPoint(new Ly(targetPoint.u, targetPoint.E));
				this.AddRoutingBound(targetRoutingBound);
			}

			internal Ly GetTargetPoint()
			{
				return targetPoint;
			}

			/// <summary>
			/// This may run only once per instance. A second call throws, whether it comes directly
			/// or through Finish.
			/// </summary>
			internal void AppendTargetPoints()
			{
				if (appended)
				{
					throw new System.InvalidOperationException("TargetPoints already have beend appended");
				}
				// Jo is called on the router before the edge item is appended.
				router.Jo();
				router.JT().i(edgeItem);
				appended = true;
			}

			public void MoveToTargetPoint()
			{
				router.R(targetPoint.u, targetPoint.E);
			}

			/// <summary>
			/// The order matters: the router moves to the target point first, then the target
			/// points are appended, then Jc and Jo run. Because AppendTargetPoints throws on reuse,
			/// Finish can succeed only once and never after a direct AppendTargetPoints call.
			/// </summary>
			public void Finish()
			{
				MoveToTargetPoint();
				AppendTargetPoints();
				router.Jc();
				router.Jo();
			}
		}

		/// <summary> A routing area calculator with one bound for each of two routers,
		/// spanned by their reported positions.
		/// </summary>
		internal sealed class LowEffortRoutingBoundsCalculator : AbstractRoutingAreaCalculator
		{
			/// <summary>
			/// With no router and no bounds, any Move method or the CurrentX or CurrentY properties
			/// would dereference null, and GetRoutingBound has nothing to index.
			/// </summary>
			internal LowEffortRoutingBoundsCalculator() : base(null )
			{
			}
			
			/// <summary>
			/// Only target becomes the router that moves. source supplies coordinates only.
			/// </summary>
			internal LowEffortRoutingBoundsCalculator(LAP source, LAP target) : base(target)
			{
				RoutingBound sourceRoutingBound = new RoutingBound();
				// The source's bound is edge index 0 and is spanned by the two reported positions.
				// If both positions are equal, the second is ignored and the bound is a single
				// point.
				sourceRoutingBound.AddPoint(new Ly(source.JJ(), source.Jy()));
				sourceRoutingBound.AddPoint(new Ly(source.JR(), source.o()));
				this.AddRoutingBound(sourceRoutingBound);
				
				RoutingBound targetRoutingBound = new RoutingBound();
				// The target's bound is edge index 1 and is built the same way.
				targetRoutingBound.AddPoint(new Ly(target.JJ(), target.Jy()));
				targetRoutingBound.AddPoint(new Ly(target.JR(), target.o()));
				this.AddRoutingBound(targetRoutingBound);
			}

			internal static double ToDoubleValue(int value, short first, short second)
			{
				double result = 0;
				int counter = 0;
				byte[] table = Fi.UD.OY;
				int state = 4;
				while (true)
				{
					switch (state)
					{
						case 0:
						case 3:
						case 8:
						case 10:
							return result;
						case 2:
						case 6:
							result = System.Convert.ToDouble(value);
							state = 8;
							break;
						case 5:
							state = 9;
							break;
						case 7:
							result = 0.418165871132353;
							state = table[152] - 246;
							break;
						case 9:
							switch ((second ^ first) - 90 ^ counter)
							{
								case 0:
									state = table[59] * 2;
									break;
								default:
									state = 7;
									break;
							}
							break;
						default:
							counter = 0;
							state = 9;
							break;
					}
				}
			}

			internal static byte ParseByte<T0>(T0 text, int fromBase, short first, char second) where T0 : class
			{
				byte result = 0;
				int counter = 0;
				char[] chars = Qv.AO;
				byte[] bytes = Lik.TsI.B;
				int state = 7;
				while (true)
				{
					switch (state)
					{
						case 0:
							switch ((second ^ first) - 93 ^ counter)
							{
								case 0:
									state = chars[106] - 40524;
									break;
								default:
									state = 11;
									break;
							}
							break;
						case 2:
						case 3:
							state = chars[273] - 3420;
							break;
						case 4:
						case 10:
							result = System.Convert.ToByte((string)(object)text, fromBase);
							state = 9;
							break;
						case 5:
							return result;
						case 6:
							state = 0;
							break;
						case 8:
							state = 9;
							break;
						case 9:
							counter++;
							state = bytes[59] - 134;
							break;
						case 11:
							result = 10;
							state = 9;
							break;
						default:
							counter = 0;
							state = 0;
							break;
					}
				}
			}
		}
    }
}
