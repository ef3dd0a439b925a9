using System;
using System.Text;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Orthogonal.General
{
	/// <summary>
	/// Matrix holding the requirements between two sets of segments.
	/// </summary>
	internal sealed class DG
	{
		/// <summary>
		/// The requirement entries, indexed by the segment indices.
		/// </summary>
		private int[][] m_matrix;


		/// <summary>
		/// Constructor for creating a quadratic matrix.
		/// </summary>
		public DG(int n)
		{
		  m_matrix = (int[][]) SupportClass.CreateJaggedArray(typeof(int),n,n);
		}

		/// <summary>
		/// Constructor for creating a matrix between two sets of segments.
		/// </summary>
		public DG(int n, int s)
		{
		    m_matrix = (int[][]) SupportClass.CreateJaggedArray(typeof(int),n,s);
		}

		/// <summary>
		/// Method for assigning a new entry in the requirements matrix for a given index.
		/// </summary>
		public void Set(int i, int j, int r)
		{
				m_matrix[i][j] = r;
		}

		/// <summary>
		/// Method for access to the entry between i and j.
		/// </summary>
		public int Get(int i, int j)
		{
			return m_matrix[i][j];
		}

		/// <summary>
		/// Convenience method for access to the entry between two segments.
		/// </summary>
		public int Get(Segment i, Segment j)
		{
			return Get(i.GetIndex(),j.GetIndex());
		}
	}

	/// <summary>
	/// Class defining a dependency edge in the colSpan graph.
	/// </summary>
	sealed class DEdge
	{
			/// <summary>
			/// Start of edge.
			/// </summary>
			protected internal Segment Start;
			/// <summary>
			/// End of edge.
			/// </summary>
			protected internal Segment End;
			/// <summary>
			/// Edge weight.
			/// </summary>
			protected double Weight;

			/// <summary>
			/// Convenience constructor for edge objects. Sets up all the necessary variables to create an edge object.
			/// </summary>
			public DEdge(
				Segment s,
				Segment e,
				double w)
			{
				Start = s;
				End = e;
				Weight = w;
			}

			/// <summary>
			/// Convenience method to access <see cref="DEdge.Start"/>.
			/// </summary>
			public  Segment Source
			{
				get
				{
					return Start;
				}
			}

			/// <summary>
			/// Convenience method to access <see cref="DEdge.End"/>.
			/// </summary>
			public  Segment Target
			{
				get
				{
					return End;
				}
			}

			/// <summary>
			/// Convenience method for access to colSpan value.
			/// </summary>
			public  double ColumnSpan
			{
				get
				{
					return Weight;
				}
			}
	}

	/// <summary>
	/// Class for creating a dependency graph.
	/// </summary>
	sealed class DependencyBuilder
	{
		/// <summary>
		/// The orthogonal representation whose faces are examined.
		/// </summary>
		private OrthogonalRepresentation m_representation;

		/// <summary>
		/// Delagation member representing the horizontal graph.
		/// </summary>
		private Orientation m_horizontal;

		/// <summary>
		/// Delegation member representing the vertical graph.
		/// </summary>
		private Orientation m_vertical;

		/// <summary>
		/// Member containing the dependency graph.
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph m_graph;

		/// <summary>
		/// Mapping of the dependency graph's nodes to their segments.
		/// </summary>
		private INodeMap m_nodeMapping;

		/// <summary>
		/// Constructor accepting two sequences of segments.
		/// </summary>
		/// <param name="horizontal">The horizontal segments.</param>
		/// <param name="vertical">The vertical segments.</param>
		public DependencyBuilder(Orientation horizontal, Orientation vertical)
		{
			m_horizontal = horizontal;
			m_vertical = vertical;

			// Opposites are set once here from the first and last node of each segment; Connect
			// and Possibilities read them.
			Init();
		}

		/// <summary>
		/// Sets the orthogonal representation.
		/// </summary>
		public OrthogonalRepresentation Representation
		{
			set
			{
				m_representation = value;
			}
		}

		public YList Dependencies
		{
			get
			{
				YList result = new YList();
				IEdgeCursor cursor = m_graph.GetEdgeCursor();

				while (cursor.Ok)
				{
					Edge edge = cursor.Edge;
					Segment[] pair = {GetSegment(edge.Source), GetSegment(edge.Target)};
					result.Add(pair);
					cursor.Next();
				}
				return result;
			}
		}

		public void Build()
		{
			m_graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			m_nodeMapping = m_graph.CreateNodeMap();
			// The nodes for the segments have to exist before GenerateGraph creates edges between
			// them.
			InitializeGraph(m_horizontal);
			InitializeGraph(m_vertical);

			DebugLogger.Debug(this, 3, "-->> All Pair longest path");
			// Sink is run on both orientations before the graph is built, because GenerateGraph
			// relies on IfPredecessor queries.
			m_horizontal.Sink();
			m_vertical.Sink();

			DebugLogger.Debug(this, 3, "-->> Init Dependency Graph");
			GenerateGraph();

			DebugLogger.Debug(this, 5, DependencyString);
		}

		private Segment GetSegment(Node node)
		{
			return (Segment) m_nodeMapping.Get(node);
		}

		/// <summary>
		/// Checks whether the order of <paramref name="v_i"/> and <paramref name="v_j"/> is already determined by one of the orientations.
		/// </summary>
		/// <param name="v_i">A segment.</param>
		/// <param name="v_j">A segment.</param>
		private bool Connect(Segment v_i, Segment v_j)
		{
		  // The pair counts as already ordered when one orientation has v_i before v_j's lower
		  // opposite, or v_j's upper opposite before v_i.
		  if(m_horizontal.IfPredecessor(v_i,v_j.LowerOpposite)||m_horizontal.IfPredecessor(v_j.UpperOpposite,v_i))
			return true;

		  // In the vertical orientation the roles are swapped, with v_j before v_i's lower
		  // opposite, or v_i's upper opposite before v_j.
		  if(m_vertical.IfPredecessor(v_j,v_i.LowerOpposite)||m_vertical.IfPredecessor(v_i.UpperOpposite,v_j))
			return true;

		  return false;
		}

		/// <summary>
		/// Collects the splits that could separate the two segments.
		/// </summary>
		/// <param name="v_i">A segment.</param>
		/// <param name="v_j">A segment.</param>
		/// <returns>The list of possible splits.</returns>
		public IIndexedList Possibilities(Segment v_i, Segment v_j)
		{
			IIndexedList result = new IndexedList(4);

			// Each of the four candidate splits is offered only when the reverse order is not
			// already fixed, so the list holds between 0 and 4 entries.
			if(!m_horizontal.IfPredecessor(v_j.LowerOpposite, v_i))
				result.Add(new Split(v_i, v_j.LowerOpposite, m_horizontal));

			if(!m_horizontal.IfPredecessor(v_i, v_j.UpperOpposite))
				result.Add(new Split(v_j.UpperOpposite, v_i, m_horizontal));

			if(!m_vertical.IfPredecessor(v_i.LowerOpposite, v_j))
				result.Add(new Split(v_j, v_i.LowerOpposite, m_vertical));

			if(!m_vertical.IfPredecessor(v_j, v_i.UpperOpposite))
				result.Add(new Split(v_i.UpperOpposite, v_j, m_vertical));

			return result;
		}

		/// <summary>
		/// Applies the split between the two segments if there is exactly one possibility.
		/// </summary>
		private bool CalcEdge(Segment v_i, Segment v_j)
		{
		  IIndexedList possibilities = Possibilities(v_i, v_j);

		  // A split is applied only when exactly one option remains; with two or more the choice
		  // is left open, and with none the conflict is only reported.
		  switch(possibilities.Count)
		  {
			case 1:
			  ((Split) possibilities.Get(0)).SplitAt();
			  return true;

			case 0:
			  Console.Error.WriteLine("ERROR: No Possibilities to separate Segments: "+ v_i + " " + v_j);
			  break;
		  }

		  return false;
		}


		/// <summary>
		/// Calculates the colSpan graph.
		/// </summary>
		private void GenerateGraph()
		{
			// Rows are horizontal segments and columns vertical segments; an entry of 1 means both
			// segments lie on a common face and may need separating.
			DG cm = new DG(m_horizontal.Size(),m_vertical.Size());
			DebugLogger.Debug(this, 3, "Init Dependency Matrix");

			YList sgr = new YList();
			YList sgc = new YList();
			bool[] gcr = new bool[m_vertical.Size()];
			bool[] grr = new bool[m_horizontal.Size()];

			for(IFaceCursor faces = m_representation.Faces(); faces.Ok; faces.Next())
			{
				Face face = faces.GetFace();

				//Initialize Segment Vectors
				sgr.Clear();
				sgc.Clear();

				// The marker arrays are reset for each face, so every segment is listed at most
				// once per face.
				for(int i=0;i<gcr.Length;i++)
					gcr[i] = false;

				for(int i=0;i<grr.Length;i++)
					grr[i] = false;

				//Mark the segments of the face's nodes
				for(IEdgeCursor edges = face.Edges(); edges.Ok; edges.Next())
				{
					Node node = edges.Edge.Source;

					Segment element = m_vertical.GetSegment(node);
					if(!gcr[element.GetIndex()])
					{
						sgc.Add(element);
						gcr[element.GetIndex()] = true;
					}

					element = m_horizontal.GetSegment(node);
					if(!grr[element.GetIndex()])
					{
						sgr.Add(element);
						grr[element.GetIndex()] = true;
					}
				}

				for(IIterator rows = sgr.Iterator(); rows.HasNext; )
				{
					Segment segRow = (Segment) rows.Next();

					for(IIterator columns = sgc.Iterator(); columns.HasNext; )
					{
						Segment segColumn = (Segment) columns.Next();
						cm.Set(segRow.GetIndex(), segColumn.GetIndex(), 1);
					}
				}
			}

			// The two segments that meet at a node share that node and need no separation, so
			// their entry is cleared even when a face set it.
			for(INodeCursor nodes = m_representation.GetGraph().GetNodeCursor(); nodes.Ok; nodes.Next())
			{
				Node n = nodes.Node;
				cm.Set(m_horizontal.GetSegment(n).GetIndex(), m_vertical.GetSegment(n).GetIndex(), 0);
			}

			// Edges are removed from the last one back, so the cursor never stands on an edge that
			// was already removed; the graph is then rebuilt from the matrix.
			IEdgeCursor cursor = m_graph.GetEdgeCursor();
			((ICursor) cursor).ToLast();
			while(cursor.Ok)
			{
				m_graph.RemoveEdge(cursor.Edge);
				cursor.Prev();
			}

			//calculate needed edges from colspan graph
			for(IIterator rows = m_horizontal.Iterator(); rows.HasNext; )
			{
				Segment segRow = (Segment) rows.Next();

				for(IIterator columns = m_vertical.Iterator(); columns.HasNext; )
				{
					Segment segColumn = (Segment) columns.Next();
					if(cm.Get(segRow.GetIndex(), segColumn.GetIndex()) == 1)
					{
						m_graph.CreateEdge(segRow.Node, segColumn.Node);
					}
				}
			}

			// Pairs whose order already follows from the orientations are dropped before any split
			// is tried.
			for(IEdgeCursor edges = m_graph.GetEdgeCursor(); edges.Ok; edges.Next())
			{
				Edge edge = edges.Edge;
				if(Connect(GetSegment(edge.Source), GetSegment(edge.Target)))
				{
					m_graph.RemoveEdge(edge);
				}
			}

			//check for simple extension
			DebugLogger.Debug(this, 3, "Check for simple Extensions");

			// Every applied split adds a constraint, which can leave other pairs with only one
			// option, so the loop repeats until a full pass applies nothing.
			bool changed = true;
			while(changed)
			{
				changed = false;
				for(IEdgeCursor edges = m_graph.GetEdgeCursor(); edges.Ok; edges.Next())
				{
					Edge edge = edges.Edge;
					if(CalcEdge(GetSegment(edge.Source), GetSegment(edge.Target)))
					{
						changed = true;
						m_graph.RemoveEdge(edge);
					}
				}
			}
		}

		/// <summary>
		/// Gets a printable list of the dependencies.
		/// </summary>
		public string DependencyString
		{
			get
			{
				StringBuilder result = new StringBuilder();
				result.Append("Dependencies: ");
				ICursor cursor = Dependencies.Cursor();

				while(cursor.Ok)
				{
					Segment[] pair = (Segment[]) cursor.Current;
					result.Append(pair[0] + " -> " + pair[1] + "\n");
					cursor.Next();
				}
				return result.ToString();
			}
		}

		private void Init()
		{
			InitHV(m_horizontal,m_vertical);
			InitHV(m_vertical,m_horizontal);
		}

		/// <summary>
		/// Sets the opposite segments of each segment in <paramref name="v"/> to the segments of <paramref name="o"/> at its first and last node.
		/// </summary>
		/// <param name="v">An orientation object.</param>
		/// <param name="o">The opposite orientation.</param>
		private void InitHV(Orientation v, Orientation o)
		{
			for(IIterator iterator = v.Iterator(); iterator.HasNext;)
			{
				Segment seg = (Segment) iterator.Next();
				ICursor cursor = seg.Nodes.Cursor();
				// The first node of the segment's list gives the lower opposite and the last node
				// the upper one; a segment with a single node gets the same segment for both.
				Node lower = (Node) cursor.Current;
				cursor.ToLast();
				Node upper = (Node) cursor.Current;
				seg.SetOpposites(o.GetSegment(lower), o.GetSegment(upper));
			}
		}

		private void InitializeGraph(Orientation v)
		{
			//Put all nodes, belonging to a segment
			//irrespective or level into a graph
			for(IIterator iterator = v.Iterator(); iterator.HasNext;)
			{
				Segment segment = (Segment) iterator.Next();
				Node node = m_graph.CreateNode();
				segment.Node = node;
				m_nodeMapping.Set(node, segment);
			}
		}

		/// <summary>
		/// Sums up the lengths of the rightward and downward edges of a representation.
		/// </summary>
		public static int TotalEdgeLength(OrthogonalRepresentation representation, Orientation horizontal, Orientation vertical)
		{
			int result = 0;

			for(IEdgeCursor cursor = representation.GetGraph().GetEdgeCursor(); cursor.Ok; cursor.Next())
			{
				Edge edge = cursor.Edge;
				if(representation.GetDirection(edge).IsSameAs(Direction.Right))
				{
					Segment source = horizontal.GetSegment(edge.Source);
					Segment target = horizontal.GetSegment(edge.Target);
					// Only rightward and downward edges are counted, so each edge adds once and
					// target minus source stays non-negative.
					result = result + target.Position - source.Position;
				}
				if(representation.GetDirection(edge).IsSameAs(Direction.Down))
				{
					Segment source = vertical.GetSegment(edge.Source);
					Segment target = vertical.GetSegment(edge.Target);
					result = result + target.Position - source.Position;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Class that defines a segment in the dependency graph.
	/// </summary>
	internal sealed partial class Segment
	{
			private Node m_origin;
			private Node m_node;
			private int m_index;
			private short m_type;
			private Segment m_lowerOpposite;
			private Segment m_upperOpposite;
			private int m_position;
			private int m_start;
			private int m_end;

			public Segment(Node origin, int index, short type)
			{
				m_origin = origin;
				m_index = index;
				m_type = type;
				m_nodes = new YList();
			}

			public void AddNode(Node node)
			{
				m_nodes.Add(node);
			}

			/// <summary>
			/// The node representing this segment in the dependency graph.
			/// </summary>
			public Node Node
			{
				get
				{
					return m_node;
				}
				set
				{
					m_node = value;
				}
			}

			public Node Origin
			{
				get
				{
					return m_origin;
				}
			}

			public int GetIndex()
			{
				return m_index;
			}

			public short Type
			{
				get
				{
					return m_type;
				}
			}

			public bool IsVertical
			{
				get
				{
					return m_type == 1;
				}
			}

			public bool IsHorizontal
			{
				get
				{
					return m_type == 0;
				}
			}

			public void SetOpposites(Segment lower, Segment upper)
			{
				m_lowerOpposite = lower;
				m_upperOpposite = upper;
			}

			public Segment LowerOpposite
			{
				get
				{
					return m_lowerOpposite;
				}
			}

			public Segment UpperOpposite
			{
				get
				{
					return m_upperOpposite;
				}
			}

			public Node FirstNode
			{
				get
				{
					return (Node) m_nodes.First;
				}
			}

			public Node LastNode
			{
				get
				{
					return (Node) m_nodes.Last;
				}
			}

			public YList Nodes
			{
				get
				{
					return m_nodes;
				}
			}

			public int Position
			{
				get
				{
					return m_position;
				}
				set
				{
					m_position = value;
				}
			}

			public override string ToString()
			{
				StringBuilder result = new StringBuilder();
				string sep = "";

				for(IIterator iterator = m_nodes.Iterator(); iterator.HasNext;)
				{
					result.Append(sep);
					result.Append(iterator.Next());
					sep = "-";
				}
				return result.ToString();
			}

			public int Start
			{
				get
				{
					return m_start;
				}
				set
				{
					m_start = value;
				}
			}

			public int End
			{
				get
				{
					return m_end;
				}
				set
				{
					m_end = value;
				}
			}
	}

	/// <summary>
	/// This class is needed to split a segment without ambiguities.
	/// </summary>
	sealed class Split
	{
		/// <summary>
		/// The first of the two segments that shall be separated.
		/// </summary>
		private Segment x;
		/// <summary>
		/// The second of the two segments that shall be separated.
		/// </summary>
		private Segment y;
		/// <summary>
		/// The orientation that receives the split.
		/// </summary>
		private Orientation orientation;

			/// <summary>
			/// Convenience constructor for creating a split object.
			/// </summary>
			/// <param name="first">The first segment.</param>
			/// <param name="second">The second segment.</param>
			/// <param name="owner">The orientation receiving the split.</param>
			public Split(Segment first, Segment second, Orientation owner)
			{
				x = first;
				y = second;
				orientation = owner;
			}

			/// <summary>
			/// Convenience method for splitting a segment.
			/// </summary>
			public void SplitAt()
			{
				orientation.AddConstraint(x, y);
			}

			public  bool IsVertical
			{
				get
				{
					return x.IsVertical;
				}

			}

			public  Segment Start
			{
				get
				{
					return x;
				}

			}

			public  Segment End
			{
				get
				{
					return y;
				}
			}

			/// <summary>
			/// Convenience method to string function.
			/// </summary>
			/// <returns> the split as string (without brackets)'.</returns>
			public override string ToString()
			{
					return x + " -> " + y;
				}
	}

	/// <summary>
	/// Class to represent a simple list of segments.
	/// </summary>
	internal sealed partial class DList
	{

			/// <summary>
			/// Public standard constructor.
			/// </summary>
			public DList()
			{
				list = new YList();
			}

			/// <summary>
			/// Public convenience constructor.
			/// </summary>
			/// <param name="s">A segment.</param>
			public DList(Segment s):this()
			{
				Add(s);
			}

			/// <summary>
			/// Method to add a segment to the list.
			/// </summary>
			public void Add(Segment s)
			{
				list.Add(s);
			}

			public ICursor Cursor()
			{
				return list.Cursor();
			}

			public Segment First
			{
				get
				{
					ICursor c = Cursor();
					Segment s = (Segment) c.Current;
					return s;
				}
			}

			/// <summary>
			/// Adds a constraint between every segment of <paramref name="first"/> and every segment of <paramref name="second"/>.
			/// </summary>
			public static void AddConstraints(Orientation orientation, DList first, DList second, int distance)
			{
				for(ICursor outer = first.Cursor(); outer.Ok; outer.Next())
				{
					Segment a = (Segment) outer.Current;
					for(ICursor inner = second.Cursor(); inner.Ok; inner.Next())
					{
						Segment b = (Segment) inner.Current;
						orientation.AddConstraint(a, b, distance);
					}
				}
			}

			/// <summary>
			/// Convenience method for printout.
			/// </summary>
			/// <returns> string representation of the list.</returns>
			public override string ToString()
			{
					StringBuilder result = new StringBuilder();
					ICursor i = Cursor();

					while(i.Ok)
					{
						Segment p = (Segment) i.Current;
						result.Append(p + "  ");
						i.Next();
					}

					return result.ToString();
			}
	}

	/// <summary>
	/// Class to represent a potential split edge.
	/// </summary>
	sealed class SplitEdge
	{
			/// <summary>
			/// Left segments.
			/// </summary>
			private DList m_left;
			/// <summary>
			/// Right segments.
			/// </summary>
			private DList m_right;
			/// <summary>
			/// Type of split.
			/// </summary>
			private int m_type;
			/// <summary>
			/// Direction of the split.
			/// </summary>
			private Direction m_direction;
			/// <summary>
			/// Count of blocks.
			/// </summary>
			private int m_count;
			private bool m_processed;
			private bool m_blocked;

			/// <summary>
			/// Convenience constructor.
			/// </summary>
			/// <param name="left">The left segments.</param>
			/// <param name="right">The right segments.</param>
			/// <param name="type">The type of the split.</param>
			/// <param name="direction">The direction of the split.</param>
			/// <param name="count">The count of blocking.</param>
			public SplitEdge(DList left, DList right, int type, Direction direction, int count)
			{
				m_left = left;
				m_right = right;
				m_type = type;
				m_direction = direction;
				m_count = count;
			}

			public int Type
			{
				get
				{
					return m_type;
				}
				set
				{
					m_type = value;
				}
			}

			public int Count
			{
				get
				{
					return m_count;
				}
			}

			public Direction Direction
			{
				get
				{
					return m_direction;
				}
			}

			public DList Left
			{
				get
				{
					return m_left;
				}
			}

			public DList Right
			{
				get
				{
					return m_right;
				}
			}

			public bool Processed
			{
				get
				{
					return m_processed;
				}
				set
				{
					m_processed = value;
				}
			}

			public bool Blocked
			{
				get
				{
					return m_blocked;
				}
				set
				{
					m_blocked = value;
				}
			}

		  /// <summary>
			/// Debug method.
			/// </summary>
			/// <returns>String representation (without any brackets) of the split edge.</returns>
			public override string ToString()
			{
				string type;
				switch(m_type)
				{
					case 1:
						type = "KONKAVE";
					break;

					default:
						type = "KONVEX";
					break;
				}

				string s1 = "type="+type+" dir="+this.m_direction;
				return s1;
			}
	}

	/// <summary>
	/// Class to wrap categorial constants.
	/// </summary>
	internal static class PortCandidateTieConstants
	{
		/// <summary>
		/// Constant key for accessing a node's faces.
		/// </summary>
		public static readonly string NODE_FACES = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
	}

	sealed class SplitContext
	{
		internal OrthogonalRepresentation representation;
		internal zaldaNia.jalsaTro.Algorithms.Graph graph;

		public SplitContext()
		{
		}
	}

	/// <summary>
	/// This class hides self-loops and reinserts them into the orthogonal representation afterwards.
	/// </summary>
	sealed partial class ClassEquivalenceSplitLayouter
	{
		/// <summary>
		/// Convenience constants for directions.
		/// </summary>
		private static readonly int UP = Direction.Up.ToInt();
		private static readonly int RIGHT = Direction.Right.ToInt();
		private static readonly int DOWN = Direction.Down.ToInt();
		private static readonly int LEFT = Direction.Left.ToInt();

		/// <summary>
		/// Convenience symbol grid for creating splits.
		/// </summary>
		private static readonly string[] s;

		/// <summary>
		/// The planar information of the representation.
		/// </summary>
		private PlanarInformation m_planarInformation;

		/// <summary>
		/// The orthogonal representation.
		/// </summary>
		private OrthogonalRepresentation m_representation;

		/// <summary>
		/// The graph of the planar information.
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph m_graph;

		/// <summary>
		/// Table for initializing the splits array.
		/// </summary>
		static ClassEquivalenceSplitLayouter(){
		// Each string lists the four directions clockwise, beginning with its index direction; it
		// is used as the shape of a self-loop placed on that side.
		s = new string[4];
		s[UP] = "^>_<";

		s[RIGHT] = ">_<^";

		s[DOWN] = "_<^>";

		s[LEFT] = "<^>_";
		}

		public ClassEquivalenceSplitLayouter()
		{
			m_selfLoops = new EdgeList();
		}

		/// <summary>
		/// Stores and hides the self-loops of the graph.
		/// </summary>
		public void HideSelfLoops(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			for(IEdgeCursor ec = g.GetEdgeCursor();ec.Ok; ec.Next())
			{
				if(ec.Edge.IsSelfLoop)
				{
					m_selfLoops.AddLast(ec.Edge);
					g.HideEdge(ec.Edge);
				}
			}
		}

		/// <summary>
		/// Setter method for the orthogonal representation.
		/// </summary>
		public OrthogonalRepresentation Representation
		{
			set
			{
				m_representation = value;
				m_planarInformation = (PlanarInformation) m_representation.GetPlanarInformation();
				m_graph = m_planarInformation.GetGraph();
			}
		}

		/// <summary>
		/// Method to calculate the split direction for a given node.
		/// </summary>
		/// <param name="n">A node.</param>
		/// <returns>The direction with the least occupied sides.</returns>
		private Direction FindSplit(Node n)
		{
			int[][] sideSums = m_representation.GetSideSums(n);
			int[] numPorts = m_representation.GetSideCapacities(n);

			// For each pair of neighbouring sides, the entries from column 0 of one side and
			// column 2 of the next are summed; the side with the smallest sum wins.
			int hSum = sideSums[UP][0] + sideSums[RIGHT][2];
			int hCap = numPorts[UP] + numPorts[RIGHT];
			int vSum = sideSums[RIGHT][0] + sideSums[DOWN][2];
			int vCap = numPorts[RIGHT] + numPorts[DOWN];
			int xSum = sideSums[DOWN][0] + sideSums[LEFT][2];
			int xCap = numPorts[DOWN] + numPorts[LEFT];
			int pSum = sideSums[LEFT][0] + sideSums[UP][2];
			int pCap = numPorts[LEFT] + numPorts[UP];
			int min = hSum;
			int mincap = hCap;
			int mintype = UP;

			// On a tie the smaller capacity decides; when capacity also ties, the earlier side in
			// the order UP, RIGHT, DOWN, LEFT is kept.
			if(vSum<min)
			{
				min = vSum;
				mincap = vCap;
				mintype = RIGHT;
			}
			else if(vSum==min && vCap<mincap)
			{
				min = vSum;
				mincap = vCap;
				mintype = RIGHT;
			}
			if(xSum<min)
			{
				min = xSum;
				mincap = xCap;
				mintype = DOWN;
			}
			else if(xSum==min && xCap<mincap)
			{
				min = xSum;
				mincap = xCap;
				mintype = DOWN;
			}
			if(pSum<min)
			{
				min = pSum;
				mincap = pCap;
				mintype = LEFT;
			}
			else if(pSum==min && pCap<mincap)
			{
				min = pSum;
				mincap = pCap;
				mintype = LEFT;
			}
			return Direction.ValueOf(mintype);
		}

		/// <summary>
		/// Reinserts the self-loops of a node into the representation.
		/// </summary>
		/// <param name="n">The node owning the self-loops.</param>
		/// <param name="m">The direction into which the self-loops are placed.</param>
		/// <param name="list">The self-loops of the node.</param>
		private void DetermineSplit(Node n, Direction m, EdgeList list)
		{
			if(list == null || list.Count == 0)
			{
				return;
			}

			Edge first = null;
			// The insertion point is found from the first edge with a positive angle, since only
			// such an edge leaves room for a loop.
			for(IEdgeCursor cursor = n.Edges(); cursor.Ok; cursor.Next())
			{
				if(m_representation.GetAngle(cursor.Edge) > 0)
				{
					first = cursor.Edge;
					break;
				}
			}

			Edge previous = null;
			Edge reverse = null;
			if(first != null)
			{
				Direction firstDirection = m_representation.GetDirection(first);
				IEdgeCursor around = n.GetEdgeCursor(first);
				// Walk clockwise from that edge until an edge's direction falls behind the target
				// side; the loop goes just before that edge.
				for(int i = 0; i < around.Size; i++)
				{
					Edge current = around.Edge;
					if(IsBehind(firstDirection, m_representation.GetDirection(current), m))
					{
						break;
					}
					previous = current;
					around.CyclicNext();
				}
				// If the loop breaks on its first step, previous is still null here.
				around = n.GetEdgeCursor(previous);
				around.CyclicNext();
				reverse = around.Edge;
			}

			Edge edge = list.PopEdge();
			m_graph.ReInsertEdge(edge);
			Edge edgeReverse;
			if(first != null)
			{
				m_planarInformation.InsertEdgeAt(reverse, edge);
				edgeReverse = m_representation.GetReverse(edge);
				m_representation.SetShape(edge, s[m.ToInt()]);
				m_representation.NormalizeShape(edge);
				m_representation.SetAngle(edge, AngleBetween(previous, edge));
				m_representation.SetAngle(edgeReverse, 1);
				m_representation.SetAngle(reverse, AngleBetween(edgeReverse, reverse));
				((PlanarEmbedding) m_planarInformation).Refresh();
			}
			else
			{
				edgeReverse = m_planarInformation.InsertEdge(edge);
				m_representation.SetShape(edge, s[m.ToInt()]);
				m_representation.NormalizeShape(edge);
				// 3 plus 1 adds up to the full turn of 4 around a node that carries nothing but
				// this loop.
				m_representation.SetAngle(edge, 3);
				m_representation.SetAngle(edgeReverse, 1);
				m_planarInformation.Recalculate();
				m_planarInformation.SetOuterFace(m_planarInformation.Faces().GetFace());
			}

			// Each further loop is nested against the reverse of the one before, with angle 0
			// between them, so the loops of one node stack on the same side.
			reverse = edgeReverse;
			for(IEdgeCursor cursor = list.Edges(); cursor.Ok; cursor.Next())
			{
				Edge current = cursor.Edge;
				m_graph.ReInsertEdge(current);
				m_planarInformation.InsertEdgeAt(reverse, current);
				Edge currentReverse = m_representation.GetReverse(current);
				m_representation.SetShape(current, s[m.ToInt()]);
				m_representation.NormalizeShape(current);
				m_representation.SetAngle(current, 0);
				m_representation.SetAngle(currentReverse, 1);
				m_representation.SetAngle(reverse, 0);
				((PlanarEmbedding) m_planarInformation).Refresh();
				reverse = currentReverse;
			}
		}

		/// <summary>
		/// Checks whether <paramref name="first"/> comes after <paramref name="second"/> in clockwise order starting at <paramref name="start"/>.
		/// </summary>
		private bool IsBehind(Direction start, Direction first, Direction second)
		{
			// The order is written twice, so that searching from any start index still finds every
			// direction clockwise from it.
			string order = "^>_<^>_<";
			int startIndex = order.IndexOf(start.ToString());
			int firstIndex = order.IndexOf(first.ToString(), startIndex);
			int secondIndex = order.IndexOf(second.ToString(), startIndex);
			return firstIndex > secondIndex;
		}

		/// <summary>
		/// Computes the clockwise distance between the first directions of two edges.
		/// </summary>
		private int AngleBetween(Edge first, Edge second)
		{
			string order = "^>_<^>_<";
			char firstDirection = m_representation.GetShape(first)[0];
			char secondDirection = m_representation.GetShape(second)[0];
			int firstIndex = order.IndexOf(firstDirection);
			// The second search starts at the first index, so the distance lies between 0 and 3;
			// for example, from '>' at 1 to '<' at 3 gives 2.
			int secondIndex = order.IndexOf(secondDirection, firstIndex);
			return secondIndex - firstIndex;
		}

		/// <summary>
		/// Method for re-inserting the hidden self-loops.
		/// </summary>
		public void ReinsertSelfLoops()
		{
			// Self-loops are grouped by the index of their source node, so each node is handled
			// once with all of its loops.
			EdgeList[] equi = new EdgeList[m_graph.NodeCount];

			for(IEdgeCursor iterator = m_selfLoops.Edges();iterator.Ok;iterator.Next())
			{
				Edge edge = iterator.Edge;
				int index = edge.Source.Index;
				if(equi[index] == null)
				{
					equi[index] = new EdgeList();
				}
				equi[index].Add(edge);
			}

			for(INodeCursor nodes = m_graph.GetNodeCursor(); nodes.Ok; nodes.Next())
			{
				Node node = nodes.Node;
				if(equi[node.Index] != null)
				{
					DetermineSplit(node, FindSplit(node), equi[node.Index]);
				}
			}
		}
  }

	/// <summary>
	/// Class that hides marked nodes and reinserts them into the orthogonal representation afterwards.
	/// </summary>
	sealed partial class SimpleBendReducer
	{
		/// <summary>
		/// The orthogonal representation.
		/// </summary>
		private OrthogonalRepresentation m_representation;

		/// <summary>
		/// Hides the marked nodes.
		/// </summary>
		private GraphHider m_hider;

		/// <summary>
		/// The grid spacing, not positive if unset.
		/// </summary>
		private double m_gridSpacing = -1d;

		public SimpleBendReducer()
		{
		}

		public double GridSpacing
		{
			set
			{
				m_gridSpacing = value;
			}
		}

		public OrthogonalRepresentation Representation
		{
			set
			{
				m_representation = value;
			}
		}

		/// <summary>
		/// Stores one edge of every marked node and hides the node.
		/// </summary>
		public void HideMarkedNodes(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			IDataProvider marked = graph.GetDataProvider(LayoutKeys.MarkedNodesDpKey);
			m_edges = new EdgeList();
			m_hider = new GraphHider(graph);

			for(INodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
			{
				Node node = nodes.Node;
				if(marked != null && marked.GetBool(node))
				{
					// A node with no incoming edge keeps its first outgoing edge instead, reversed,
					// because reinsertion treats the stored edge's target as the hidden node.
					if(node.InDegree <= 0)
					{
						Edge outEdge = node.FirstOutEdge;
						graph.ReverseEdge(outEdge);
						m_edges.Add(outEdge);
					}
					else
					{
						m_edges.Add(node.FirstInEdge);
					}
					m_hider.Hide(node);
				}
			}
		}

		/// <summary>
		/// Reinserts the hidden nodes with their stored edges into the representation.
		/// </summary>
		public void ReinsertMarkedNodes()
		{
			LayoutGraph graph = (LayoutGraph) m_representation.GetGraph();
			PlanarInformation planar = (PlanarInformation) m_representation.GetPlanarInformation();
			double distance = 0d;

			for(IEdgeCursor cursor = m_edges.Edges(); cursor.Ok; cursor.Next())
			{
				Edge edge = cursor.Edge;
				Node node = edge.Target;
				Node neighbour = edge.Source;
				graph.ReInsertNode(node);

				for(IEdgeCursor edges = neighbour.Edges(); edges.Ok; edges.Next())
				{
					Edge current = edges.Edge;
					Direction direction = m_representation.GetDirection(current);
					int angle = m_representation.GetAngle(current);
					// Only an edge with free angle after it can take the reinserted edge, and the
					// first such edge is used.
					if(angle <= 0)
					{
						continue;
					}

					Edge next = planar.GetReverse(planar.GetNextEdge(current));
					graph.ReInsertEdge(edge);
					planar.PlaceEdge(edge, next, (Edge) null);
					graph.ChangeEdge(edge, current, (Edge) null, GraphConstants.After, GraphConstants.After);
					Edge reverse = planar.GetReverse(edge);
					planar.CreateReverse(edge);
					planar.Recalculate(reverse);

					if(direction.IsSameAs(Direction.Up))
					{
						m_representation.SetShape(edge, "<^");
						m_representation.SetAngle(current, 1);
						// The angle of the chosen edge is split, 1 before the new edge and the
						// rest after it, so the total angle around the neighbour does not change.
						m_representation.SetAngle(edge, angle - 1);
						// An angle of 4 is a full turn, because the reinserted node has only this
						// one edge.
						m_representation.SetAngle(reverse, 4);
						// Half the node's width or height is the space it needs beside the
						// connecting edge; for example, a width of 30 on a spacing of 10 gives a
						// minimum length of 2 below.
						distance = graph.GetWidth(node) * 0.5;
					}
					else if(direction.IsSameAs(Direction.Down))
					{
						m_representation.SetShape(edge, ">_");
						m_representation.SetAngle(current, 1);
						m_representation.SetAngle(edge, angle - 1);
						m_representation.SetAngle(reverse, 4);
						distance = graph.GetWidth(node) * 0.5;
					}
					else if(direction.IsSameAs(Direction.Right))
					{
						m_representation.SetShape(edge, "^>");
						m_representation.SetAngle(current, 1);
						m_representation.SetAngle(edge, angle - 1);
						m_representation.SetAngle(reverse, 4);
						distance = graph.GetHeight(node) * 0.5;
					}
					else if(direction.IsSameAs(Direction.Left))
					{
						m_representation.SetShape(edge, "_<");
						m_representation.SetAngle(current, 1);
						m_representation.SetAngle(edge, angle - 1);
						m_representation.SetAngle(reverse, 4);
						distance = graph.GetHeight(node) * 0.5;
					}
					else
					{
						throw new InvalidOperationException("Unknown direction!");
					}
					m_representation.NormalizeShape(edge);
					break;
				}

				// Minimum lengths are set only when a positive grid spacing was given, since the
				// length is measured in grid units.
				if(m_gridSpacing > 0d)
				{
					m_representation.RemoveBends(edge);
					Edge connection = node.GetEdgeTo(neighbour);
					int length = SupportClass.ToInt32(Math.Ceiling(distance / m_gridSpacing));
					m_representation.SetMinimumLength(connection, length);
					m_representation.SetMinimumLength(planar.GetReverse(connection), length);
				}
			}
		}
	}

	/// <summary>
	/// Class to represent a priority queue, used for quickly finding segments that can be shortened.
	/// </summary>
	sealed class PriorityQueue
	{
		/// <summary>
		/// Container for the element queue.
		/// </summary>
		private Path[] m_elementQueue;

		/// <summary>
		/// The count of the queue elements.
		/// </summary>
		private int m_elementCount;

		/// <summary>
		/// The Queue.
		/// </summary>
		/// <param name="max">The maximum count of the queue elements.</param>
		public PriorityQueue (int max)
		{
			// One extra slot for the sentinel at index 0 and one for the copy made in MoveDown, so
			// at most max paths fit.
			m_elementQueue = new Path [max + 2];
			m_elementCount = 0;
		}

		/// <summary>
		/// Method for inserting a path with the given priority.
		/// </summary>
		/// <param name="pc">The priority.</param>
		/// <param name="p">The path.</param>
		public void Insert (int pc, Path p)
		{
			// The count grows before the position is used, because positions start at 1.
			this.m_elementCount++;
			p.Priority = pc;
			p.IndexInQueue = this.m_elementCount;
			MoveUp (this.m_elementCount, p);
		}

		/// <summary>
		/// Method for removing all paths from the queue.
		/// </summary>
		public void Clear ()
		{
			for (int i = 1; i <= this.m_elementCount; i++)
			{
				m_elementQueue [i] = null;
			}
			this.m_elementCount = 0;
		}

		/// <summary>
		/// Method for removing a path from the queue.
		/// </summary>
		/// <param name="p">The path to be removed.</param>
		public void Delete (Path p)
		{
			// The last element fills the hole left by p, then moves up or down depending on how
			// its priority compares with p's.
			Path last = m_elementQueue [this.m_elementCount];
			m_elementQueue [this.m_elementCount] = null;
			this.m_elementCount--;

			if(p != last)
			{
				// If last has a priority no larger than p's, it can only need to rise, because the
				// entries below p's slot were no smaller than p; otherwise it may need to sink.
				if(last.Priority <= p.Priority)
				{
					MoveUp (p.IndexInQueue, last);
				}
				else
				{
					MoveDown (p.IndexInQueue, last);
				}
			}
		}

		/// <summary>
		/// Method for moving a path towards the head of the queue.
		/// </summary>
		/// <param name="l">The position to start at.</param>
		/// <param name="p">The path to be inserted.</param>
		public void MoveUp (int l, Path p)
		{
			// Slot 0 holds p as a sentinel, so the upward loop stops at the root without a bounds
			// check: at l == 1, j becomes 0 and compares p with itself.
			m_elementQueue [0] = p;
			// Heap positions start at 1, so the parent of position l is l/2; for example, the
			// parent of position 5 is position 2.
			int j = l >> 1;
			Path lelement;
			lelement = m_elementQueue [j];
			while (true)
			{
				if(lelement.Priority <= p.Priority)
				{
					break;
				}
				m_elementQueue [l] = lelement;
				lelement.IndexInQueue = l;
				l = j;
				j >>= 1;
				lelement = m_elementQueue [j];
			}
			m_elementQueue [l] = p;
			p.IndexInQueue = l;
		}

		/// <summary>
		/// Method for moving a path towards the tail of the queue.
		/// </summary>
		/// <param name="l">The position to start at.</param>
		/// <param name="p">The path to be inserted.</param>
		public void MoveDown(int l, Path p)
		{
			int j = l << 1;
			// The last element is copied one slot past the end, so the sibling read at j + 1 stays
			// inside the array; this is why the array is sized max + 2.
			m_elementQueue [this.m_elementCount + 1] = m_elementQueue [this.m_elementCount];
			while (j <= this.m_elementCount)
			{
				Path lelement = m_elementQueue [j];
				// The smaller of the two children is chosen, so the parent never exceeds either
				// child.
				if (j < this.m_elementCount && m_elementQueue [j + 1].Priority < lelement.Priority)
				{
					j = j + 1;
					lelement = m_elementQueue [j];
				}
				// Equal priorities stop the descent, keeping the number of moves small.
				if (p.Priority <= lelement.Priority)
				{
					break;
				}
				m_elementQueue [l] = lelement;
				lelement.IndexInQueue = l;
				l = j;
				j <<= 1;
			}
			m_elementQueue [l] = p;
			p.IndexInQueue = l;
		}

		/// <summary>
		/// Method for updating a path's priority.
		/// </summary>
		/// <param name="p">The path.</param>
		/// <param name="pc">The priority.</param>
		public void Decrease (Path p, int pc)
		{
			// Only lowering the value is supported, since only MoveUp is applied; a larger value
			// would leave the heap out of order.
			p.Priority = pc;
			MoveUp (p.IndexInQueue, p);
		}

		/// <summary>
		/// Method for retrieving the head of the queue.
		/// </summary>
		/// <returns>The head of the queue (the path with the highest priority ie. lowest priority value).</returns>
		public Path First ()
		{
			// Lowest priority value first; on an empty queue this returns whatever slot 1 holds,
			// either null or a stale path after Delete.
			return m_elementQueue [1];
		}

		/// <summary>
		/// Method for checking whether the queue is empty.
		/// </summary>
		/// <returns>Whether the queue is empty.</returns>
		public bool isEmpty
		{
			get
			{
				return this.m_elementCount == 0;
			}

		}

		/// <summary>
		/// Method for retrieving the number of queue elements.
		/// </summary>
		/// <returns>The number of queue elements.</returns>
		public int Size()
		{
			return this.m_elementCount;
		}
	}
}
