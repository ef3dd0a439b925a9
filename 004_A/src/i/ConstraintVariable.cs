/*
 * Holds one constraint variable: the node that stands for it, its index and type, the chain of
 * layering nodes it covers, an interval given by start and end variables, a position, and the
 * spaces added around its minimum distances.
 */
namespace i
{
	internal sealed partial class ConstraintVariable
	{
		private NF m_node;
		private NF m_associatedNode;
		/// <summary>
		/// Assigned in creation order, so it can address a row and column of the distance matrix.
		/// </summary>
		private int m_index;
		private short m_type;
		private ConstraintVariable m_start;
		private ConstraintVariable m_end;
		private int m_position;
		/// <summary>
		/// Widens every minimum distance placed on this variable: RequireMinDist adds the source's
		/// trailing space and the target's leading space.
		/// </summary>
		private int m_leadingSpace;
		private int m_trailingSpace;

		public ConstraintVariable(NF node, int q, short r)
		{
			m_node = node;
			m_index = q;
			m_type = r;
			F = new LF();
		}

		public void AddNode(NF node)
		{
			F.Add(node);
		}

		public NF AssociatedNode
		{
			get { return m_associatedNode; }
			set { m_associatedNode = value; }
		}

		public NF Node
		{
			get { return m_node; }
		}

		public int Index()
		{
			return m_index;
		}

		public short Type
		{
			get { return m_type; }
		}

		public bool IsTypeOne
		{
			get { return m_type == 1; }
		}

		public bool IsTypeZero
		{
			get { return m_type == 0; }
		}

		/// <summary>
		/// The sweep uses the positions of start and end as the times of this variable's events.
		/// </summary>
		public void SetInterval(ConstraintVariable start, ConstraintVariable end)
		{
			m_start = start;
			m_end = end;
		}

		public ConstraintVariable Start
		{
			get { return m_start; }
		}

		public ConstraintVariable End
		{
			get { return m_end; }
		}

		public NF FirstNode
		{
			get { return (NF)F.m; }
		}

		public LF Nodes
		{
			get { return F; }
		}

		public int Position
		{
			get { return m_position; }
			set { m_position = value; }
		}

		public override string ToString()
		{
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			// The separator stays empty for the first node, so nodes a, b, c give "a-b-c".
			string s = string.Empty;
			BB it = F.V();
			while (it.l)
			{
				str.Append(s);
				str.Append(it.u());
				s = "-";
			}
			return str.ToString();
		}

		public int LeadingSpace
		{
			get { return m_leadingSpace; }
			set { m_leadingSpace = value; }
		}

		public int TrailingSpace
		{
			get { return m_trailingSpace; }
			set { m_trailingSpace = value; }
		}
	}
}
