/*
 * Keeps a static byte array and defines an immutable record that stores a graph, a node and six
 * double values, each read back through a single-letter accessor.
 */
namespace i{

internal static class LOT
{
	internal static byte[] Ny;

	internal sealed class YSm
	{
		private readonly LBI graph;
		private readonly LNO node;
		private readonly double first;
		private readonly double second;
		private readonly double third;
		private readonly double fourth;
		private readonly double fifth;
		private readonly double sixth;

		public YSm(LNL graph, LNO node, double first, double second, double third, double fourth, double fifth, double sixth)
		{
			this.graph=graph;
			this.node=node;
			this.first=first;
			this.second=second;
			this.third=third;
			this.fourth=fourth;
			this.fifth=fifth;
			this.sixth=sixth;
		}

		public LBI e()
		{
			return graph;
		}

		public LNO a()
		{
			return node;
		}

		/// <summary>
		/// The accessors do not follow field order: h, c and b return first, second and third,
		/// while g, f and d return fourth, fifth and sixth.
		/// </summary>
		public double g()
		{
			return fourth;
		}

		public double f()
		{
			return fifth;
		}

		public double d()
		{
			return sixth;
		}

		public double h()
		{
			return first;
		}

		public double c()
		{
			return second;
		}

		public double b()
		{
			return third;
		}
	}
}
}
