namespace A
{
	/// <summary>
	/// Provides the segment as fundamental building block for the compaction algorithm.
	/// Characterizes a segment by it's type, raw position and corresponding constraint list.
	/// A segment directly points to both end nodes in the constraint list.
	/// </summary>
	internal class WOS
	{

		public const short bck = 0;
		public const short bcl = 1;
		private KSE node;
		private KSE dependencyNode;
		private int index;
		// there are two types of segments: from end to start or from start to end
		// during computation actual position is established dependent on this order
		private short type;
		/// <summary>
		/// Segments of the other direction at this segment's two ends, set through S(WOS, WOS).
		/// </summary>
		private WOS firstEnd, secondEnd;
		private MBE nodes;
		private int position;
		private int extra;
		//aspect ratio factor
		private int aspectRatio;

		/// <summary>
		/// Creates a segment of a direction with its node, index and type.
		/// </summary>
		public WOS(KSE node, int index, short type)
		{
			this.node = node;
			this.index = index;
			this.type = type;
			nodes = new MBE();
		}
		/// <summary>
		/// Save the raw corresponding dependency node to the segment
		/// </summary>
		/// <param name="depNode"> node of segment </param>
		public virtual void P(KSE depNode)
		{
			nodes.M(depNode);
		}

		/// <summary>
		/// Raw corresponding dependency node
		/// </summary>
		/// <returns> kgs graph node </returns>
		virtual public KSE M()
		{
			return dependencyNode;
		}
		/// <summary>
		/// Sets the corresponding dependency graph node
		/// </summary>
		/// <param name="n"> dependency node </param>
		virtual public void S(KSE n)
		{
			dependencyNode = n;
		}
		/// <summary>
		/// Returns the node of the segment
		/// </summary>
		/// <returns> node of the segment </returns>
		virtual public KSE K()
		{
			return node;
		}

		/// <summary>
		/// Returns raw index
		/// </summary>
		/// <returns> raw index </returns>
		public virtual int L()
		{
			return index;
		}

		/// <summary>
		/// Returns the type of the segment
		/// </summary>
		/// <returns> segment type </returns>
		virtual public short F()
		{
			return type;
		}

		/// <summary>
		/// Returns type == START
		/// </summary>
		/// <returns> true if type=START </returns>
		virtual public bool P()
		{
			return type == 1;
		}

		/// <summary>
		/// Returns type == END
		/// </summary>
		/// <returns> true if type=END </returns>
		virtual public bool D()
		{
			return type == 0;
		}

		/// <summary>
		/// Sets the raw segments at the two ends of the segment.
		/// </summary>
		/// <param name="u1"> one end </param>
		/// <param name="u2"> the other end </param>
		public virtual void S(WOS u1, WOS u2)
		{
			firstEnd = u1;
			secondEnd = u2;
		}

		/// <summary>
		/// Returns the first end
		/// </summary>
		/// <returns> first end </returns>
		virtual public WOS I()
		{
			return firstEnd;
		}

		/// <summary>
		/// Returns the second end
		/// </summary>
		/// <returns> second end </returns>
		virtual public WOS T()
		{
			return secondEnd;
		}

		/// <summary>
		/// Returns the source node
		/// </summary>
		/// <returns> source node </returns>
		virtual public KSE R()
		{
			return (KSE) nodes.W;
		}
		/// <summary>
		/// Returns the target node
		/// </summary>
		/// <returns> target node </returns>
		virtual public KSE Z()
		{
			return (KSE) nodes.CE;
		}
		/// <summary>
		/// Returns the dependency graph nodes.
		/// </summary>
		/// <returns> dependency graph nodes </returns>
		virtual public MBE J()
		{
			return nodes;
		}
		virtual public int Q()
		{
			return position;
		}
		virtual public void L(int value)
		{
			position = value;
		}
		public override string ToString()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();

			string splitter = string.Empty;
			HG bbeIt = nodes.HE();
			while (bbeIt.I)
			{
				result.Append(splitter);
				result.Append(bbeIt.Z());
				splitter = "-";
			}
			return result.ToString();
		}
		virtual public int S()
		{
			return extra;
		}
		virtual public void S(int value)
		{
			extra = value;
		}
		virtual public int V()
		{
			return aspectRatio;
		}
		virtual public void P(int value)
		{
			aspectRatio = value;
		}
	}
}
