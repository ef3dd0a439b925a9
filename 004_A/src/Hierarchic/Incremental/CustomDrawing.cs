/*
 * Keeps a list of edges and hands out evenly spaced x and y lane coordinates for them, starting
 * from a configurable origin plus offset. Two private cursors hold the next lane; init resets
 * them, and every setter calls init, so changing any setting restarts the numbering. NextXCoord
 * and NextYCoord return the current cursor and then advance it. The End* properties compute where
 * the last of edgeCount lanes lands, with or without an end margin. Subclasses supply port
 * geometry through the three abstract position methods, which getPortOffsetAt combines.
 */
namespace Hierarchic.Incremental
{
	/// <summary>
	/// Base class for drawings that place ports along two axes.
	/// </summary>
	internal abstract class CustomDrawing : Drawing
	{
		protected double drawingOffset;
		protected double startY;
		protected double yOffset;
		protected double yEndMargin;
		protected double xEndMargin;
		/// <summary>
		/// Running cursors returned by NextYCoord and NextXCoord; init sets them back to the first
		/// lane.
		/// </summary>
		private double yTarget;
		private double xTarget;

		public abstract YPoint getPortAt(double forPos, double alongPos);
		public abstract double getXPositionAt( double forPos, double alongPos );
		public abstract double getYPositionAt(double forPos, double alongPos);

		/// <summary>
		/// Spacing between consecutive x lanes; MinimumEdgeDistance also copies its value into
		/// xEndMargin.
		/// </summary>
		protected double minimumEdgeDistance = 10;
		protected double xOffset = 20;
		protected double laneOffset = 10;

		public CustomDrawing()
		{
			// Field initializers have already run, so with every offset still zero except xOffset
			// the cursors start at y 0 and x 20.
			init();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double EndYCoord
		{
			get
			{
				int numberOfEdges = edgeCount();
				if (numberOfEdges < 1)
					return startY;
				// Y of the last lane. Example: startY 0, yOffset 5, laneOffset 10 and 3 edges give
				// 5 + 2 * 10 = 25, the third value NextYCoord returns after init. With no edges
				// the result is startY alone, without yOffset.
				return startY + yOffset + (numberOfEdges - 1) * laneOffset;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double EndXCoord
		{
			get
			{
				int numberOfEdges = edgeCount();
				if (numberOfEdges < 1)
					return drawingOffset;
				// X counterpart: drawingOffset + xOffset + (n - 1) * minimumEdgeDistance, which
				// matches the n-th value NextXCoord returns after init.
				return drawingOffset + xOffset + (numberOfEdges - 1) * minimumEdgeDistance;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double EndYCoordOffset
		{
			get
			{
				int numberOfEdges = edgeCount();
				if (numberOfEdges < 1)
					return startY;
				// EndYCoord plus yEndMargin; after LaneOffset(v) with no later YEndMargin call,
				// this lies exactly one lane past the last lane.
				return startY + yOffset + (numberOfEdges - 1) * laneOffset + yEndMargin;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double EndXCoordOffset
		{
			get
			{
				int numberOfEdges = edgeCount();
				if (numberOfEdges < 1)
					return drawingOffset;
				return drawingOffset + xOffset + (numberOfEdges - 1) * minimumEdgeDistance + xEndMargin;
			}
		}

		public virtual void init()
		{
			yTarget = startY + yOffset;
			xTarget = drawingOffset + xOffset;
		}

		/// <summary>
		/// Returns the current y lane and then advances by laneOffset, so successive calls yield
		/// startY + yOffset, then that value plus laneOffset, and so on until init runs again.
		/// </summary>
		public virtual double NextYCoord()
		{
			double returnValue = yTarget;
			yTarget += laneOffset;
			return returnValue;
		}
		
		public virtual double NextXCoord()
		{
			double returnValue = xTarget;
			xTarget += minimumEdgeDistance;
			return returnValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void YOffset(double val){yOffset = val; init();}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void XOffset(double val){xOffset = val; init();}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void StartYCoord(double val){startY = val; init();}
		
		/// <summary>
		/// Sets both the lane spacing and yEndMargin; calling YEndMargin afterwards gives the
		/// margin its own value.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void LaneOffset(double val){laneOffset = yEndMargin = val; init();}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void YEndMargin(double val){yEndMargin = val; init();}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void StartXCoord(double val){drawingOffset = val; init();}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void MinimumEdgeDistance(double val){ minimumEdgeDistance = xEndMargin = val; init();}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void XEndMargin(double val){xEndMargin = val; init();}

		public virtual void addEdge(Edge edge)
		{
			Edges.AddLast(edge);
		}
		
		public virtual int edgeCount()
		{
			// Reads edgeList directly, so counting never creates the list; only Edges creates it
			// on first access.
			if (edgeList == null)
			{
				return 0;
			}
			return edgeList.Count;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual EdgeList Edges
		{
			get
			{
				if (edgeList == null)
				{
					edgeList = new EdgeList();
				}
				return edgeList;
			}
		}
		
		public virtual YPoint getPortOffsetAt(double forPos, double alongPos)
		{
			// Offset from the node center; OrthogonalDrawing.getPortAt adds the center to these
			// same values to make absolute coordinates.
			return new YPoint(getXPositionAt(forPos, alongPos), getYPositionAt(forPos, alongPos));
		}

		public virtual void addEdgeFirst(Edge edge)
		{
			// Inserts at the front, so this edge comes before all edges added earlier.
			Edges.AddFirst(edge);
		}
	}
}
