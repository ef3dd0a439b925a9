/*
 * Models one segment as a chain of drawing nodes held in can, plus the single constraint-graph
 * node standing for the whole chain. It also carries the segment's index in the owner's segment
 * table, its type (0 or 1), the left and right neighbours whose positions bound it in a sweep, a
 * sweep position, and lower and upper margins.
 */
using System.Text;

namespace B
{
	internal sealed partial class DGK
	{
		private wG node;
		private wG linkedNode;
		private int index;
		private short type;
		private DGK left;
		private DGK right;
		private int position;
		private int lowerMargin;
		private int upperMargin;

		public DGK(wG n, int r, short rT)
		{
			node = n;
			index = r;
			type = rT;
			can = new Dx();
		}

		public void AddNode(wG n)
		{
			can.Add(n);
		}

		public wG LinkedNode
		{
			get { return linkedNode; }
			set { linkedNode = value; }
		}

		public wG Node
		{
			get { return node; }
		}

		public int Index()
		{
			return index;
		}

		public short Type
		{
			get { return type; }
		}

		public bool IsTypeOne
		{
			get { return type == 1; }
		}

		public bool IsTypeZero
		{
			get { return type == 0; }
		}

		public void SetNeighbours(DGK n, DGK v)
		{
			left = n;
			right = v;
		}

		public DGK Left
		{
			get { return left; }
		}

		public DGK Right
		{
			get { return right; }
		}

		public wG FirstNode
		{
			get { return (wG)can.u; }
		}

		public wG LastNode
		{
			get { return (wG)can.t; }
		}

		public Dx Nodes
		{
			get { return can; }
		}

		public int Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Joins the chained nodes in the order they were added, separated by dashes; nodes a, b
		/// and c give "a-b-c".
		/// </summary>
		public override string ToString()
		{
			StringBuilder retval = new StringBuilder();
			string prepend = string.Empty;
			wq it = can.B();
			while(it.M)
			{
				retval.Append(prepend);
				retval.Append(it.m());
				prepend = "-";
			}
			return retval.ToString();
		}

		/// <summary>
		/// Margins are gathered while the chain is built and are added to every minimum distance
		/// set between segments.
		/// </summary>
		public int LowerMargin
		{
			get { return lowerMargin; }
			set { lowerMargin = value; }
		}

		public int UpperMargin
		{
			get { return upperMargin; }
			set { upperMargin = value; }
		}
	}
}
