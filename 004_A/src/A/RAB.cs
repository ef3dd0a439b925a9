/*
 * Holds a fixed record of a layout data object, a node and six doubles, all set once in the
 * constructor and exposed through getters.
 */
namespace A
{
	internal static class RAB
	{
		internal class UAB
		{
			private readonly QDB data;
			private readonly BFB node;
			private readonly double value1;
			private readonly double value2;
			private readonly double value3;
			private readonly double value4;
			private readonly double value5;
			private readonly double value6;
			public UAB(GFB data, BFB node, double value1, double value2, double value3, double value4, double value5, double value6)
			{
				this.data = data;
				this.node = node;
				this.value1 = value1;
				this.value2 = value2;
				this.value3 = value3;
				this.value4 = value4;
				this.value5 = value5;
				this.value6 = value6;
			}
			public virtual QDB U()
			{
				return this.data;
			}
			public virtual BFB G()
			{
				return this.node;
			}
			public virtual double L()
			{
				return this.value4;
			}
			public virtual double R()
			{
				return this.value5;
			}
			public virtual double P()
			{
				return this.value6;
			}
			public virtual double H()
			{
				return this.value1;
			}
			public virtual double I()
			{
				return this.value2;
			}
			public virtual double M()
			{
				return this.value3;
			}
		}
	}
}
