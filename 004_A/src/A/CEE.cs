/*
 * Answers yes/no questions about a Graph, mostly by passing it to predicates in ISE, LCS, PEE, JX
 * and PCE. P is the negation of S. M, D and J scan the graph themselves and return false as soon
 * as they find a failing edge or node.
 */
namespace A
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	public sealed class CEE
	{
		private CEE()
		{
		}
		
		public static bool S(Graph S)
		{
			return ISE.S(S, new int[S.BS]);
		}
		
		public static bool P(Graph S)
		{
			return !CEE.S(S);
		}
		
		public static bool L(Graph S)
		{
			return new LCS().S(S);
		}
		
		public static bool T(Graph S)
		{
			return PEE.T(S);
		}
		
		public static bool R(Graph S)
		{
			return PEE.H(S);
		}
		
		public static bool K(Graph S)
		{
			return PEE.I(S);
		}
		
		public static bool F(Graph S)
		{
			return JX.L(S);
		}
		
		public static bool V(Graph S, int P)
		{
			return PCE.R(S, P);
		}
		
		public static bool I(Graph S)
		{
			return PCE.K(S);
		}
		
		public static bool Z(Graph S)
		{
			return PCE.F(S);
		}
		
		public static bool Q(Graph S)
		{
			return PCE.V(S);
		}
		
		/// <summary>
		/// Walks every edge with the cursor and returns false at the first edge whose BE flag is
		/// set. A graph with no edges returns true.
		/// </summary>
		public static bool M(Graph S)
		{
			YBE edgeCursor = S.ZS();
			while (edgeCursor.O)
			{
				if (edgeCursor.PE.BE)
				{
					return false;
				}
				edgeCursor.G();
			}
			return true;
		}
		
		/// <summary>
		/// Returns false when some node's YE cursor yields the same neighbor twice. Each node
		/// writes node.U + 1 into the neighbor slots of the array, so marks never need clearing
		/// between nodes. The + 1 keeps the zero default from matching the node with U 0.
		/// </summary>
		public static bool D(Graph S)
		{
			var array = new int[S.XE];
			for (var nodeCursor = S.IS(); nodeCursor.O; nodeCursor.G())
			{
                var node = nodeCursor.RE;
				var mark = node.U + 1;
				for (var neighborCursor = node.YE(); neighborCursor.O; neighborCursor.G())
				{
                    var neighbor = neighborCursor.RE;
                    if (array[neighbor.U] == mark)
                    {
						return false;
					}
					array[neighbor.U] = mark;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Same duplicate check as D, but over each node's HE cursor.
		/// </summary>
		public static bool J(Graph S)
		{
			var array = new int[S.XE];
			for (var nodeCursor = S.IS(); nodeCursor.O; nodeCursor.G())
			{
                var node = nodeCursor.RE;
                var mark = node.U + 1;
				for (var neighborCursor = node.HE(); neighborCursor.O; neighborCursor.G())
				{
					if (array[neighborCursor.RE.U] == mark)
					{
						return false;
					}
					array[neighborCursor.RE.U] = mark;
				}
			}
			return true;
		}
	}
}
