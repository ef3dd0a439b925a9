using System;

namespace A
{
	/// <summary>
	/// Assigns the nodes of a graph to rows by their extent.
	/// <para>
	/// The nodes are sorted by the start of their enlarged extent. A node starts a new row whenever it
	/// begins behind the end of the current row; otherwise it is added to the current row, which is
	/// extended to the node`s end if necessary.
	/// </para>
	/// <para>
	/// The enlarged extent of a node is its size multiplied by <seealso cref="P:A.TNE.LZ"/> plus twice
	/// <seealso cref="P:A.TNE.KZ"/>, limited below by <seealso cref="P:A.TNE.RZ"/> and above by
	/// <seealso cref="P:A.TNE.TZ"/>. It stays centered on the node.
	/// </para>
	/// </summary>
	public class TNE : PNE, RNE
	{
		/// <summary>
		/// Specify a factor with which to multiply a node`s size in order to compute its enlarged extent.
		/// The enlarged extent, in addition to the offset of <seealso cref="P:A.TNE.KZ"/>,
		/// is used in order to arrange the rows.
		/// </summary>
		public virtual double LZ
		{
			get
			{
				return factor;
			}
			set
			{
				// Negative values are rejected here. KZ has no such check.
				if (value < 0.0d)
				{
					throw new System.ArgumentException();
				}
				this.factor = value;
			}
		}
		/// <summary>
		/// Sets the upper bound for the enlarged node extent (see <seealso cref="P:A.TNE.LZ"/>).
		/// </summary>
		public virtual double TZ
		{
			get
			{
				return upperBound;
			}
			set
			{
				if (value < 0.0d)
				{
					throw new System.ArgumentException();
				}
				this.upperBound = value;
			}
		}
		/// <summary>
		/// Sets the lower bound for the enlarged node extent (see <seealso cref="P:A.TNE.LZ"/>).
		/// </summary>
		public virtual double RZ
		{
			get
			{
				return lowerBound;
			}
			set
			{
				if (value < 0.0d)
				{
					throw new System.ArgumentException();
				}
				this.lowerBound = value;
			}
		}
		/// <summary>
		/// Specifies additional value added on both sides of a node.
		/// </summary>
		public virtual double KZ
		{
			get
			{
				return offset;
			}
			set
			{
				this.offset = value;
			}
		}
		private double lowerBound = 0.0d;
		private double offset = 0.0d;
		private double factor = 1.0d;
		private double upperBound = double.MaxValue;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public TNE ()
		{
		}

		public virtual int PZ(FZE S, IEE P, UBE L)
		{
			// An empty graph yields 0 rows. This guard also protects the access to nodes[0] below.
			if (S.CS)
			{
				return (0);
			}
			KSE[] nodes = S.VS();
			FZE graph = S;
			// Sorting by start lets one sweep build the rows, since each node only needs to be
			// compared with the current row's end.
			TLE.Z((System.Array)nodes, (System.Collections.IComparer)new TNE.LNE(this, graph));
			int row = 0;
			double rowEnd = this.VZ(S, nodes[0]);
			P.G(nodes[0], row);
			for (int i = 1; i < nodes.Length; i++)
			{
				KSE node = nodes[i];
				double start = this.FZ(S, node);
				double end = this.VZ(S, node);
				// The comparison is strict, so a node that starts exactly at the row end joins
				// that row.
				if (start > rowEnd)
				{
					row++;
					rowEnd = end;
				}
				else if (end > rowEnd)
				{
					rowEnd = end;
				}
				P.G(node, row);
			}
			L.BS(XNE.P(S, P));
			// Rows are numbered from 0, so the count is the last row index plus 1.
			return row + 1;
		}

		protected virtual double FZ(FZE S, KSE P)
		{
			FQE box = S.IC(P);
			// Example: V 10, factor 2, offset 3 gives 26 before clamping. The start is then K - 8,
			// so the extent stays centered on the box.
			double extent = System.Math.Max(lowerBound, System.Math.Min(upperBound, offset * 2 + box.V * factor));
			double start = box.K + 0.5 * (box.V - extent);
			return start;
		}

		protected virtual double VZ(FZE S, KSE P)
		{
			FQE box = S.IC(P);
			double extent = System.Math.Max(lowerBound, System.Math.Min(upperBound, offset * 2 + box.V * factor));
			double end = box.K + 0.5 * (box.V + extent);

			return end;
		}

		public virtual void AZ(FZE S, WVE P, GVE L)
		{
			new KAE(this).AZ(S, P, L);
		}

		private sealed class LNE : System.Collections.IComparer
		{
			public LNE(TNE owner, FZE graph)
			{
				this.owner = owner;
				this.graph = graph;
			}

			public int Compare(object a, object B)
			{
				return TLE.I(owner.FZ(graph, (KSE)a), owner.FZ(graph, (KSE)B));
			}

			private readonly FZE graph;
			private readonly TNE owner;
		}
	}
}
