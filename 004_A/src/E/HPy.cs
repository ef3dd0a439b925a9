namespace E
{
	/// 
	/// Places child nodes around their parent on a circular arc.
	/// 
	public partial class HPy : ye, HPv, System.ICloneable
	{
		private double radius;
		private double horizontalMargin;
		private double radiusIncrement;
		private double yawIncrement;
		private double yawExtent;
		private double yawRotation;
		private sbyte placement;
		private sbyte sortOrder = 1;
		private sbyte rotation = 1;
		
		///
		/// Creates a placer with a radius and a margin of 40.
		/// 
		public HPy() : this(
			HPF.HalfCircle,
			HPZ.FirstToLast,
			HlB.Forward,
			40,
			40)
		{
		}

		///
		/// <param name="placementStrategy">type of angular placement of nodes around a circle</param>
		/// <param name="currentRadius">specifies how far away from the parent the children are placed</param>
		/// <param name="margin">specifies the distance between children</param>
		/// 
		public HPy(HPF placementStrategy, double currentRadius, double margin) : this(
			placementStrategy,
			HPZ.FirstToLast,
			HlB.Forward,
			currentRadius,
			margin)
		{
		}

		///
		/// <param name="placementStrategy">type of angular placement of nodes around a circle</param>
		/// <param name="nodeSortOrder">how to sort nodes around a circle</param>
		/// <param name="currentRadius">specifies how far away from the parent the children are placed</param>
		/// <param name="margin">specifies the distance between children</param>
		/// 
		public HPy(HPF placementStrategy, HPZ nodeSortOrder, double currentRadius, double margin) : this(placementStrategy, nodeSortOrder, HlB.Forward, currentRadius, margin)
		{
		}

		///
		/// <param name="placementStrategy">type of angular placement of nodes around a circle</param>
		/// <param name="nodeSortOrder">how to sort nodes around a circle</param>
		/// <param name="rotationStrategy">how to rotate nodes when placing them on circles</param>
		/// <param name="currentRadius">specifies how far away from the parent the children are placed</param>
		/// <param name="margin">specifies the distance between children</param>
		/// 
		public HPy(HPF placementStrategy, HPZ nodeSortOrder, HlB rotationStrategy, double currentRadius, double margin) : this(placementStrategy, nodeSortOrder, rotationStrategy, currentRadius, margin, 0, 0, 0, 0)
		{
		}

		///
		/// <param name="placementStrategy">type of angular placement of nodes around a circle</param>
		/// <param name="nodeSortOrder">how to sort nodes around a circle</param>
		/// <param name="rotationStrategy">how to rotate nodes when placing them on circles</param>
		/// <param name="currentRadius">specifies how far away from the parent the children are placed</param>
		/// <param name="margin">specifies the distance between children</param>
		/// <param name="newRadiusIncrement">the increment between the radii of consecutive circles</param>
		/// <param name="newYawIncrement">the yaw increment</param>
		/// <param name="newYawExtent">the yaw extent</param>
		/// <param name="newYawRotation">the yaw rotation</param>
		/// 
		public HPy(HPF placementStrategy, HPZ nodeSortOrder, HlB rotationStrategy, double currentRadius, double margin, double newRadiusIncrement, double newYawIncrement, double newYawExtent, double newYawRotation)
		{
			placement = (sbyte)placementStrategy;
			sortOrder = (sbyte)nodeSortOrder;
			rotation = (sbyte)rotationStrategy;
			radius = currentRadius;
			horizontalMargin = margin;
			radiusIncrement = newRadiusIncrement;
			yawIncrement = newYawIncrement;
			yawExtent = newYawExtent;
			yawRotation = newYawRotation;
		}

		private bool SortsByWidth()
		{
			// Placements 0 and 2 order children by width, while all others order them by height.
			return placement == 0 || placement == 2;
		}

		private double SelectOffset(double first, double second, double third)
		{
			// Rotation 1 always uses the first offset, whatever the placement.
			if(rotation == 1)
			{
				return - first;
			}
			switch(placement)
			{
				case 0:
				return - third;

				case 2:
				return - second;
			}
			return - first;
		}

		private double SelectAlternateOffset(double first, double second, double third)
		{
			if(rotation == 1)
			{
				return - first;
			}
			switch(placement)
			{
				case 1:
				return - second;

				case 3:
				return - third;
			}

			return - first;
		}

		/// Clears the path of the given edge.
		protected virtual void w(oX layout, yM.mQ bounds, HZ edge)
		{
			aP path = bah.gX(edge);

			path.Ha();
		}

		/// Assigns the path of the edge to a child node.
		protected virtual void PlaceChildEdge(oX layout, yM.mQ bounds, HZ edge, double first, double second)
		{
			if(rotation != 1)
			{
				S(layout, bounds, edge);
			}

			AssignBends(bounds, edge, first, second);
		}

		/// Assigns the path of the edge without offsets.
		protected virtual void S(oX layout, yM.mQ bounds, HZ edge)
		{
			AssignBends(bounds, edge, 0, 0);
		}

		private void AssignBends(yM.mQ bounds, HZ edge, double first, double second)
		{
			// Rotation 3 leaves the existing edge path untouched; IW then reports -2 for it.
			if(rotation == 3)
			{
				return;
			}
			aP path = bah.gX(edge);
			path.Ha();
			if(rotation == 1)
			{
				Ha sourcePoint = bah.wg(edge);
				// Placements 0 and 2 bend along the y axis, and the other placements bend along
				// the x axis.
				if(placement == 2 || placement == 0)
				{
					path.gg(sourcePoint.O, second);
					path.gg(bounds.f_, first);
				}
				else
				{
					path.gg(second, sourcePoint.l);
					path.gg(first, bounds.l);
				}
			}
			else
			{
				if(rotation == 2)
				{
					Ha sourcePoint = bah.wg(edge);
					if(placement == 2 || placement == 0)
					{
						path.gg(bounds.f_, sourcePoint.l);
					}
					else
					{
						path.gg(sourcePoint.O, bounds.l);
					}
				}
			}
			// The path is stored in the bounds only after the bends have been added.
			bounds.L(path);
		}

		/// Gets or sets the placement strategy used by this placer.
		public virtual HPF P
		{
			get
			{
				return (HPF)placement;
			}
			set
			{
				placement = (sbyte)value;
			}
		}

		/// 
		/// Gets or sets how nodes are sorted around circles.
		/// 
		public virtual HPZ m
		{
			get
			{
				return (HPZ)sortOrder;
			}
			set
			{
				sortOrder = (sbyte)value;
			}
		}

		///
		protected override sbyte IW(SN node)
		{
			if(rotation == 3)
			{
				// This value differs from every placement code, so the placement is ignored while
				// rotation is 3.
				return -2;
			}
			return placement;
		}

		/// Gets or sets the rotation strategy used by this placer.
		public virtual HlB J
		{
			get
			{
				return (HlB)rotation;
			}
			set
			{
				rotation = (sbyte)value;
			}
		}

		/// Gets or sets the radius.
		public virtual double CurrentRadius
		{
			get
			{
				return radius;
			}
			set
			{
				radius = value;
			}
		}

		/// Gets or sets the increment between the radii of consecutive circles.
		public virtual double R
		{
			get
			{
				return radiusIncrement;
			}
			set
			{
				radiusIncrement = value;
			}
		}

		/// Gets or sets the yaw increment.
		public virtual double j
		{
			get
			{
				return yawIncrement;
			}
			set
			{
				yawIncrement = value;
			}
		}

		/// Gets or sets the yaw extent.
		public virtual double u
		{
			get
			{
				return yawExtent;
			}
			set
			{
				yawExtent = value;
			}
		}

		/// Gets or sets the yaw rotation.
		public virtual double h
		{
			get
			{
				return yawRotation;
			}
			set
			{
				yawRotation = value;
			}
		}

		/// Gets or sets the distance between children.
		public virtual double X
		{
			get
			{
				return horizontalMargin;
			}
			set
			{
				horizontalMargin = value;
			}
		}

		public virtual System.Collections.IComparer Eg()
		{
			if(SortsByWidth())
			{
				return WidthComparer;
			}
			return HeightComparer;
		}

		///
		public virtual System.Collections.IComparer Ib()
		{
			return Eg();
		}

		/// <summary>
		/// The flag passed is byHeight, so HeightComparer compares heights and WidthComparer
		/// compares widths.
		/// </summary>
		private static readonly System.Collections.IComparer HeightComparer = new pcT(true);
		private static readonly System.Collections.IComparer WidthComparer = new pcT(false);

		///
		/// Comparator for ordering edges by the size of their target nodes.
		/// 
		internal sealed class pcT : System.Collections.IComparer
		{
			private readonly bool byHeight;
			[System.Runtime.CompilerServices.SpecialName]
			public void a(int factor)
			{
				direction = factor;
			}
			/// <summary>
			/// The direction multiplies the result, so -1 reverses the order of the comparer.
			/// </summary>
			private int direction = 1;
			internal pcT(bool byHeight)
			{
				this.byHeight = byHeight;
			}
			public int Compare(object first, object second)
			{
				HZ firstEdge = (HZ)(first), secondEdge = (HZ)(second);
				Sk graph = (Sk)(firstEdge.h);
				int result;
				if(byHeight)
				{
					result = HM.l(graph.D(firstEdge.L), graph.D(secondEdge.L));
				}
				else
				{
					result = HM.l(
						graph.w(firstEdge.L), 
						graph.w(secondEdge.L));
				}

				// For equal sizes the result is 0, so the order then rests on the sort that uses
				// this comparer.
				return direction * result;
			}
		}
	}
}
