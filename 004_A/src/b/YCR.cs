/*
 * Describes one segment: the node, index and orientation it was created with, the member nodes
 * added through b(RL), the start and end segments of the other set that YCU records on it, a
 * position, two extra integers, and its node in YCU's dependency graph.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace b
{
	/// <summary>
	/// Represents a segment.
	/// </summary>
	internal sealed partial class YCR
	{
		private int position;
		private YCR startSegment;
		private YCR endSegment;
		private int firstValue;
		private int secondValue;
		/// <summary>
		/// YCU uses this as a matrix row or column and as a flag-array index, so it must lie within
		/// the sizes YCU takes from its set's f().
		/// </summary>
		private int index;
		private RL node;
		private short orientation;
		private RL dependencyNode;

		public YCR(RL node, int index, short orientation)
		{
			this.node = node;
			this.index = index;
			this.orientation = orientation;
			cai = new Yf();
		}
		
		public void b(RL member)
		{
			cai.Add(member);
		}
		
		public RL l()
		{
			return dependencyNode;
		}

		public void a(RL value)
		{
			dependencyNode = value;
		}

		public RL f()
		{
			return node;
		}
		
		public int A()
		{
			return index;
		}
		
		public short g()
		{
			return orientation;
		}
		
		/// <summary>
		/// True only for orientation 1, while n() is true only for 0, so any other value fails
		/// both.
		/// </summary>
		public bool b()
		{
			return orientation == 1;
		}
		
		public bool n()
		{
			return orientation == 0;
		}
		
		/// <summary>
		/// YCU.p sets these to the segments of the other set that hold this segment's members;
		/// YCU.H, YCU.B and YCY's sweep events read them.
		/// </summary>
		public void B(YCR start, YCR end)
		{
			startSegment = start;
			endSegment = end;
		}
		
		public YCR i()
		{
			return startSegment;
		}
		
		public YCR d()
		{
			return endSegment;
		}
		
		public RL e()
		{
			return (RL) cai.H;
		}
		
		public RL j()
		{
			return (RL) cai.t;
		}
		
		public Yf m()
		{
			return cai;
		}
		
		/// <summary>
		/// YCY sorts and pairs neighbouring segments by this position, and YCU.Y measures edge
		/// lengths with it.
		/// </summary>
		public int k()
		{
			return position;
		}
		
		public void c(int value)
		{
			position = value;
		}
		
		/// <summary>
		/// Joins the members with "-" and puts no separator before the first one.
		/// </summary>
		override public string ToString()
		{
			StringBuilder builder = new StringBuilder();
			string separator = string.Empty;
			Rk members = cai.y();
			while (members.H)
			{
				builder.Append(separator);
				builder.Append(members.M());
				separator = "-";
			}
			return builder.ToString();
		}
		
		public int a()
		{
			return firstValue;
		}
		
		public void a(int value)
		{
			firstValue = value;
		}
		
		public int h()
		{
			return secondValue;
		}
		
		public void b(int value)
		{
			secondValue = value;
		}
	}
}
