/*
 * Collects nodes in H in the order they are added, together with a weight and a bound that starts
 * at 10. ToString lists the nodes separated by spaces, followed by the weight after = and the
 * bound in brackets.
 */
namespace T
{
	/// <summary>
	/// An ordered list of nodes with a weight and an optional bound.
	/// </summary>
	internal sealed partial class PathSegment
	{
		private int weight;
		private System.Nullable<int> bound;

		public PathSegment()
		{
			bound = new System.Nullable<int>(10);
			H = new fB();
		}

		public System.Nullable<int> Bound
		{
			get
			{
				return bound;
			}
			set
			{
				bound = value;
			}
		}

		public int Weight
		{
			get
			{
				return weight;
			}
			set
			{
				weight = value;
			}
		}

		public void Add(YZ node)
		{
			H.Add(node);
		}

		public fp Nodes()
		{
			return H.X();
		}

		public int InnerCount()
		{
			// Subtracts 2 from ((Yi)H).X, so the result is negative whenever that value is below
			// 2.
			return ((Yi)H).X - 2;
		}

		public override string ToString()
		{
			string text = string.Empty;
			for (fp cursor = Nodes(); cursor.X; cursor.v())
			{
				text = YfE.g<object, object, object>(text, cursor.k, " ", 718, 747);
			}
			object[] parts = new object[6];
			parts[0] = text;
			parts[1] = "=";
			parts[2] = weight;
			parts[3] = "[";
			parts[4] = bound;
			parts[5] = "]";
			text = OJ.m(parts, 280, 288);
			return text;
		}
	}
}
