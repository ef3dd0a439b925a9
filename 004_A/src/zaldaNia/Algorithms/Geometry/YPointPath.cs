using System.Collections.Generic;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// An immutable polyline: a sequence of <see cref="YPoint"/>s and the line segments between
	/// consecutive points.
	/// </summary>
	public class YPointPath
	{
		/// <summary>The path without points.</summary>
		public static readonly YPointPath EmptyPath = new YPointPath();

		private readonly YPoint[] points;

		/// <summary>Creates a path without points.</summary>
		public YPointPath()
		{
			this.points = new YPoint[0];
		}

		/// <summary>Creates a path through the given points, in their order. The list is copied.</summary>
		public YPointPath(IList<object> points)
		{
			this.points = new YPoint[points.Count];
			for (int i = 0; i < this.points.Length; i++)
			{
				this.points[i] = (YPoint)points[i];
			}
		}

		/// <summary>Creates a path through the given points, in their order. The array is copied.</summary>
		public YPointPath(YPoint[] points)
		{
			this.points = (YPoint[])points.Clone();
		}

		/// <summary>The path without points; the same as <see cref="EmptyPath"/>.</summary>
		public static YPointPath Empty
		{
			get { return YPointPath.EmptyPath; }
		}

		/// <summary>The number of points of this path.</summary>
		public virtual int Length()
		{
			return this.points.Length;
		}

		/// <summary>The length of the polyline: the sum of the lengths of its segments.</summary>
		public virtual double CalculateLength()
		{
			double length = 0d;
			for (int i = 1; i < this.points.Length; i++)
			{
				length += YPoint.Distance(this.points[i - 1], this.points[i]);
			}
			return length;
		}

		/// <summary>The number of line segments of this path: one less than the number of points, at least 0.</summary>
		public virtual int LineSegmentCount
		{
			get { return this.points.Length > 1 ? this.points.Length - 1 : 0; }
		}

		/// <summary>The first point, or <c>null</c> for an empty path.</summary>
		public virtual YPoint First
		{
			get { return this.points.Length > 0 ? this.points[0] : null; }
		}

		/// <summary>The last point, or <c>null</c> for an empty path.</summary>
		public virtual YPoint Last
		{
			get { return this.points.Length > 0 ? this.points[this.points.Length - 1] : null; }
		}

		/// <summary>The segment from point <paramref name="index"/> to point <paramref name="index"/>+1.</summary>
		public virtual LineSegment GetLineSegment(int index)
		{
			return new LineSegment(this.points[index], this.points[index + 1]);
		}

		/// <summary>A cursor over the points of this path.</summary>
		public virtual IPointCursor Points()
		{
			return new PointCursor(this.points);
		}

		/// <summary>A cursor over the points of this path; the same as <see cref="Points"/>.</summary>
		public virtual ICursor Cursor()
		{
			return new PointCursor(this.points);
		}

		/// <summary>A cursor over the line segments of this path.</summary>
		public virtual ILineSegmentCursor LineSegments()
		{
			return new SegmentCursor(this);
		}

		/// <summary>A cursor over the line segments of this path; the same as <see cref="LineSegments"/>.</summary>
		public virtual ILineSegmentCursor GetLineSegments()
		{
			return new SegmentCursor(this);
		}

		/// <summary>The points of this path in a new array.</summary>
		public virtual YPoint[] ToArray()
		{
			return (YPoint[])this.points.Clone();
		}

		/// <summary>The points of this path in a new list.</summary>
		public virtual YList ToList()
		{
			YList list = new YList();
			foreach (YPoint point in this.points)
			{
				list.Add(point);
			}
			return list;
		}

		/// <summary>A new path through the same points in reverse order.</summary>
		public virtual YPointPath CreateReverse()
		{
			YPoint[] reversed = new YPoint[this.points.Length];
			for (int i = 0; i < reversed.Length; i++)
			{
				reversed[i] = this.points[this.points.Length - 1 - i];
			}
			return new YPointPath(reversed);
		}

		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("Path: ");
			foreach (YPoint point in this.points)
			{
				builder.Append("[").Append(point.ToString()).Append("]");
			}
			return builder.ToString();
		}

		private sealed class PointCursor : IPointCursor
		{
			private readonly YPoint[] points;

			private int index;

			internal PointCursor(YPoint[] points)
			{
				this.points = points;
			}

			public bool Ok
			{
				get { return this.index >= 0 && this.index < this.points.Length; }
			}

			public int Size
			{
				get { return this.points.Length; }
			}

			public object Current
			{
				get { return this.points[this.index]; }
			}

			public YPoint Point
			{
				get { return this.points[this.index]; }
			}

			public void Next()
			{
				this.index++;
			}

			public void Prev()
			{
				this.index--;
			}

			public void ToFirst()
			{
				this.index = 0;
			}

			public void ToLast()
			{
				this.index = this.points.Length - 1;
			}
		}

		private sealed class SegmentCursor : ILineSegmentCursor
		{
			private readonly YPointPath path;

			private int index;

			internal SegmentCursor(YPointPath path)
			{
				this.path = path;
			}

			public bool Ok
			{
				get { return this.index >= 0 && this.index < this.path.LineSegmentCount; }
			}

			public int Size
			{
				get { return this.path.LineSegmentCount; }
			}

			public object Current
			{
				get { return this.path.GetLineSegment(this.index); }
			}

			public LineSegment LineSegment
			{
				get { return this.path.GetLineSegment(this.index); }
			}

			public void Next()
			{
				this.index++;
			}

			public void Prev()
			{
				this.index--;
			}

			public void ToFirst()
			{
				this.index = 0;
			}

			public void ToLast()
			{
				this.index = this.path.LineSegmentCount - 1;
			}
		}
	}
}
