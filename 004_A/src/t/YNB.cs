/*
 * Pairs two segments with the set that holds them. h passes them, in stored order, to that set's
 * M, and d and ToString read from the first segment.
 */
namespace T
{
	internal sealed class YNB
	{
		private YNt vertex1;

		private YNt vertex2;

		private YNi nodeSegment;

		public YNB(YNt vert1, YNt vert2, YNi nodeSegments)
		{
			vertex1 = vert1;
			vertex2 = vert2;
			nodeSegment = nodeSegments;
		}

		public void h()
		{
			nodeSegment.M(vertex1, vertex2);
		}

		public bool d()
		{
			return vertex1.b();
		}

		public YNt b()
		{
			return vertex1;
		}

		public YNt c()
		{
			return vertex2;
		}

		public override string ToString()
		{
			return YfE.g<object, object, object>(vertex1, " -> ", vertex2, 783, 810);
		}
	}
}
