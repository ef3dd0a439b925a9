using System;

namespace A
{
	/// <summary> Maps the nodes and edges of a graph to diff objects that hold
	/// their positions, sizes and states, and collects statistical information
	/// about all nodes like the center of gravity and the average node value.
	/// Registered visuals are notified whenever a node moves.
	/// </summary>
	internal class JIS : QIS
	{
		#region Constants

		/// <summary>
		/// Initial value of each node diff.
		/// </summary>
		public const double aot = 0.9;

		#endregion

		/// <summary>
		/// The number of updates performed.
		/// </summary>
		protected int peakTableIndex;

		/// <summary>
		/// Number of nodes in the original graph.
		/// </summary>  
		private int numberOfNodes;

		/// <summary>
		/// Number of nodes that are counted for the average value.
		/// </summary>
		private int numberOfCountedNodes;

		/// <summary>
		/// Number of edges in the original graph.
		/// </summary>  
		private int numberOfEdges;

		/// <summary>
		/// Cache for the center of gravity.
		/// </summary>
		private GZS centerCache;

		/// <summary>
		/// Sum of the node positions.
		/// </summary>
		private GZS positionSum;

		/// <summary>
		/// Sum of the squared node coordinates.
		/// </summary>
		private GZS squaredPositionSum;

		/// <summary>
		/// Sum of the node values.
		/// </summary>
		private double valueSum;

		/// <summary>
		/// Sum of the squared node values.
		/// </summary>
		private double squaredValueSum;

		/// <summary>
		/// Average node value.
		/// </summary>
		private double averageValue;

		/// <summary> 
		/// The graph this mapper belongs to.
		/// </summary>  
		private FZE owner;
		private IEE nodeDiffs;
		private XBE edgeDiffs;

		private DBE changedNodes;

		/// <summary>
		/// Creates diffs for all nodes and edges of the given graph.
		/// </summary>
		/// <param name="owningGraph">the graph this mapper belongs to</param>
		public JIS(FZE owningGraph)
		{
			// All three vectors are reused in place, so a caller holding one sees it change.
			centerCache = new QDS();
			positionSum = new QDS();
			squaredPositionSum = new QDS();
			changedNodes = new IES();
			owner = owningGraph;
			nodeDiffs = owningGraph.XS();
			edgeDiffs = owningGraph.BC();
			// The node count and the counted-node count are set before the diffs are built, so I()
			// here averages over all nodes.
			updateValues();
		}

		/// <summary>
		/// Registers a visual that is notified when a node moves.
		/// </summary>
		public virtual void P(XZS v)
		{
			changedNodes.M(v);
		}

		/// <summary>
		/// Unregisters a visual.
		/// </summary>
		public virtual void S(XZS v)
		{
			int index = changedNodes.IndexOf(v);
			if (index < 0)
				return;
			changedNodes.CS(index);
		}

		internal virtual void S(UIS du, double oldX, double oldY, double oldZ, double newX, double newY, double newZ)
		{
			// With no registered visuals, no event object is built.
			if (changedNodes.G)
				return;
			
			// notify all visuals
			EQS.BQS e = new EQS.BQS(this, du, oldX, oldY, oldZ, newX, newY, newZ);
			XZS[] array = new XZS[changedNodes.Count];
			((DES)changedNodes).GE(array);
			for (int i = 0; i < array.Length; ++i)
			{
				array[i].P(e);
			}
		}

		private void resetNodeMetrics(FZE aGraph)
		{
			REE nodes = aGraph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				// Node diffs are created before edge diffs (see updateValues), because each edge
				// diff looks up its end node diffs once, in its constructor.
				nodeDiffs.H(node, S(node));
				nodes.G();
			}
			// Each new diff starts with the value aot, so the sums are seeded as if every node had
			// it. For 10 nodes that gives 9 and 8.1, since 0.81 is aot squared.
			valueSum = numberOfNodes * aot;
			squaredValueSum = 0.81 * numberOfNodes;
			I();
		}

		/// <summary>
		/// Returns the number of nodes that are counted for the average value.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int F()
		{
			return numberOfCountedNodes;
		}

		/// <summary>
		/// Sets the number of nodes that are counted for the average value.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(int value)
		{
			numberOfCountedNodes = value;
			I();
		}

		private void resetEdgeMetrics(FZE aGraph)
		{
			YBE edges = aGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				edgeDiffs.H(edge, createEdgeDiff(edge));
				edges.G();
			}
		}

		/// <summary>
		/// Recomputes the statistics and creates diffs for new nodes and edges.
		/// </summary>
		protected internal virtual void K()
		{
			peakTableIndex++;
			// Nodes must come before edges here too, so new edges find the diffs of their end
			// nodes.
			initNodes();
			initEdges();
		}

		/// <summary>
		/// Creates diffs for edges that have none yet.
		/// </summary>
		private void initEdges()
		{
			numberOfEdges = owner.SS;
			YBE edges = owner.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				HIS diff = (HIS)edgeDiffs.Q(edge);
				if (diff == null)
				{
					diff = createEdgeDiff(edge);
					edgeDiffs.H(edge, diff);
				}
				edges.G();
			}
		}

		private JIS.MIS createEdgeDiff(ABE edge)
		{
			return new JIS.MIS(this, edge);
		}

		/// <summary>
		/// Recomputes the node statistics and creates diffs for nodes that have none yet.
		/// </summary>
		private void initNodes()
		{
			numberOfNodes = owner.BS;
			// All sums are rebuilt from scratch on each update, so changes made through the diffs
			// since the last update are recounted, not added twice.
			numberOfCountedNodes = 0;
			valueSum = 0;
			squaredValueSum = 0;
			positionSum.J();
			squaredPositionSum.J();
			REE nodes = owner.IS();
			while (nodes.O)
			{
				KSE o = nodes.RE;
				DIS tandem = (DIS)nodeDiffs.Q(o);
				bool isNew = false;
				if (tandem == null)
				{
					tandem = S(o);
					nodeDiffs.H(o, tandem);
					isNew = true;
				}
				// Only nodes with a weight below 1 are counted for the average. The value sum
				// still includes every node, so the average divides the sum over all nodes by the
				// counted ones.
				if (tandem.ZE() < 1)
				{
					numberOfCountedNodes++;
				}
				double evalue = tandem.VE();
				valueSum += evalue;
				squaredValueSum += evalue * evalue;
				OZS vector = tandem.PE();
				if (!isNew)
				{
					positionSum.H(vector);
					double dtemp = vector.Z();
					// Each coordinate's square is added separately, so the spreads can be computed
					// without a second pass.
					squaredPositionSum.BE(squaredPositionSum.Z() + dtemp * dtemp);
					dtemp = vector.Q();
					squaredPositionSum.EE(squaredPositionSum.Q() + dtemp * dtemp);
					dtemp = vector.M();
					squaredPositionSum.SE(squaredPositionSum.M() + dtemp * dtemp);
				}
				nodes.G();
			}
			I();
		}

		/// <summary>
		/// Creates the diff for the given node.
		/// </summary>
		protected virtual JIS.DIS S(KSE o)
		{
			return new JIS.DIS(this, o);
		}

		/// <summary>
		/// Returns the number of updates performed.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int RE()
		{
			return peakTableIndex;
		}

		#region statistics

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double LE()
		{
			return JJS.S(owner.XE, valueSum, squaredValueSum);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double SE()
		{
			return JJS.S(owner.XE, positionSum.Z(), squaredPositionSum.Z());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double CE()
		{
			return JJS.S(owner.XE, positionSum.Q(), squaredPositionSum.Q());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double NE()
		{
			return JJS.S(owner.XE, positionSum.M(), squaredPositionSum.M());
		}

		/// <summary> 
		/// Updates the average node value.
		/// </summary>
		internal void I()
		{
			// With no counted nodes the average is 0, so there is no division by zero.
			averageValue = (numberOfCountedNodes <= 0) ? 0 : valueSum / numberOfCountedNodes;
		}

		/// <summary> 
		/// Returns the center of gravity of all nodes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual OZS TE()
		{
			// The same cached vector is returned on every call, and the next call overwrites it.
			centerCache.BE(W());
			centerCache.EE(BE());
			centerCache.SE(EE());
			return centerCache;
		}

		/// <summary> 
		/// Returns the x coordinate of the center of gravity.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double W()
		{
			// An empty graph reports the origin as its center.
			if (numberOfNodes <= 0)
				return 0;
			return positionSum.Z() / numberOfNodes;
		}

		/// <summary> 
		/// Returns the y coordinate of the center of gravity.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double BE()
		{
			if (numberOfNodes <= 0)
				return 0;
			return positionSum.Q() / numberOfNodes;
		}

		/// <summary> 
		/// Returns the z coordinate of the center of gravity.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double EE()
		{
			if (numberOfNodes <= 0)
				return 0;
			return positionSum.M() / numberOfNodes;
		}

		#endregion

		/// <summary>
		/// Returns the diff of the specified node.
		/// </summary>
		public virtual UIS U(KSE node)
		{
			return (UIS)nodeDiffs.Q(node);
		}

		/// <summary>
		/// Returns the diff of the specified node.
		/// </summary>
		public virtual JIS.DIS P(KSE node)
		{
			return (JIS.DIS)nodeDiffs.Q(node);
		}

		internal void updateValues()
		{
			numberOfEdges = owner.SS;
			numberOfNodes = owner.BS;
			numberOfCountedNodes = numberOfNodes;
			resetNodeMetrics(owner);
			resetEdgeMetrics(owner);
		}

		/// <summary>
		/// Writes the positions of all node diffs back to the node layouts of the graph.
		/// </summary>
		public virtual void R()
		{
			REE nodes = owner.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				DIS diff = P(node);
				FQE layout = owner.JC(node);
				// Diffs hold the node center, while the layout takes the top-left corner. A center
				// at 100 with width 40 becomes 80.
				layout.I(diff.LE() - layout.F / 2, diff.TE() - layout.V / 2);
				nodes.G();
			}
		}

		internal virtual int T()
		{
			return numberOfEdges;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual FZE KE()
		{
			return owner;
		}

		/// <summary> 
		/// Returns the average node value.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double PE()
		{
			return averageValue;
		}

		/// <summary> 
		/// Returns the number of nodes.
		/// </summary>
		public virtual int G()
		{
			return numberOfNodes;
		}

		/// <summary>
		/// The factors of 2 cancel, so this is the y spread over the x spread. A zero x spread
		/// yields infinity or NaN under double arithmetic.
		/// </summary>
		public virtual double V()
		{
			double y = CE() * 2;
			double x = SE() * 2;
			return y / x;
		}

		/// <summary> 
		/// Returns the diff of the specified edge.
		/// </summary>
		public virtual HIS O(ABE edge)
		{
			return (HIS)edgeDiffs.Q(edge);
		}

		/// <summary>
		/// Returns the diff of the specified edge.
		/// </summary>
		public virtual JIS.MIS P(ABE edge)
		{
			return (JIS.MIS)edgeDiffs.Q(edge);
		}

		#region dispose

		/// <summary> 
		/// Releases the maps of the given graph.
		/// </summary>
		public virtual void L(FZE graph)
		{
			// Maps can only be released to the graph that created them. The fields are cleared
			// afterwards, so later calls on this mapper fail.
			if (graph != owner)
				throw new System.InvalidOperationException();
			graph.EC(nodeDiffs);
			nodeDiffs = null;
			graph.SC(edgeDiffs);
			edgeDiffs = null;
			owner = null;
		}

		#endregion

		public class MIS : HIS
		{
			private ABE edge;
			private JIS.DIS diff1, diff2;
			private GZS vecTemp;
			private readonly JIS tugan;
			private double bendp = 50;

			internal MIS(JIS tugan, ABE edge)
			{
				this.tugan = tugan;
				vecTemp = new QDS();
				this.edge = edge;
				// The end diffs are captured once. If a node's diff is later replaced, this edge
				// keeps the old one.
				diff1 = this.tugan.P(edge.O);
				diff2 = this.tugan.P(edge.G);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double F()
			{
				return bendp;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(double value)
			{
				bendp = value;
			}

			/// <summary>
			/// Returns the sizes of both end nodes plus the cost value.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public virtual double V()
			{
				// The end radii plus the cost value. Radii 10 and 15 with the default 50 give 75.
				return diff1.QE() + diff2.QE() + bendp;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual ABE S()
			{
				return edge;
			}

			public virtual KSE L()
			{
				return edge.O;
			}

			public virtual KSE K()
			{
				return edge.G;
			}

			internal virtual JIS.DIS P()
			{
				return diff1;
			}

			internal virtual JIS.DIS T()
			{
				return diff2;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual UIS I()
			{
				return diff1;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual UIS Z()
			{
				return diff2;
			}

			/// <summary>
			/// Returns the distance between the end nodes.
			/// </summary>
			public virtual double R()
			{
				OZS source = diff1.PE();
				source.F(diff2.PE(), vecTemp);
				// Returned as an absolute value, so it is never negative.
				return System.Math.Abs(vecTemp.K());
			}
		}

		/// <summary>
		/// Holds the position, size and state of a single node and keeps the
		/// statistics of the owning mapper up to date.
		/// </summary>
		public class DIS : UIS
		{
			/// <summary>
			/// Fixed (1) and marked (2) are bit flags that combine into 3. Removed and inserted are
			/// whole values set by assignment, which clears both flags.
			/// </summary>
			private const short StateNone = 0;
			private const short StateFixed = 1;
			private const short StateMarked = 2;
			private const short StateFixedAndMarked = 3;
			private const short StateRemoved = 4;
			private const short StateInserted = 5;

			private GZS position;
			private double width;
			private double height;
			private GZS displacement;
			private KSE node;
			private double weight;
			private double radius;
			private UIS counterpart;
			private short state;
			private double auxiliaryValue;
			private readonly JIS mapper;
			/// <summary>
			/// Starts at aot to match the seed values in resetNodeMetrics.
			/// </summary>
			private double nodeValue = aot;

			internal DIS(JIS mapper, KSE node)
			{
				this.mapper = mapper;
				position = new QDS();
				displacement = new QDS();
				this.node = node;
				// Placing the node here already adds its center to the mapper's position sums, and
				// initNodes later rebuilds them.
				P();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool W()
			{
				return counterpart != null;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool BE()
			{
				return state == StateMarked || state == StateFixedAndMarked;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void P(bool marked)
			{
				if (marked)
				{
					state |= StateMarked;
					return;
				}
				state &= ~StateMarked;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual UIS EE()
			{
				return counterpart;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(UIS value)
			{
				counterpart = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool SE()
			{
				return state == StateFixed || state == StateFixedAndMarked;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(bool isFixed)
			{
				if (isFixed)
				{
					state |= StateFixed;
					return;
				}
				state &= ~StateFixed;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool CE()
			{
				return state == StateRemoved;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool NE()
			{
				return state == StateInserted;
			}

			public virtual void K()
			{
				state = StateInserted;
			}

			public virtual void F()
			{
				state = StateRemoved;
			}

			/// <summary>
			/// Reads size and center of the node from the graph.
			/// </summary>
			public virtual void P()
			{
				FQE layout = mapper.owner.JC(node);
				R(layout.F, layout.V);
				// The layout gives the top-left corner, so half the size is added to get the
				// center. The z coordinate always starts at 0.
				S(layout.R + layout.F / 2, layout.K + layout.V / 2, 0);
			}

			public virtual void R(double width, double height)
			{
				this.width = width;
				this.height = height;
				updateRadius();
			}

			private void updateRadius()
			{
				// The mean of the half width and the half height. A 40 by 20 node gets a radius of
				// 15.
				radius = (width + height) / 4;
			}

			public virtual void R()
			{
				updateRadius();
			}

			private void updateSumX(double oldValue, double newValue)
			{
				mapper.positionSum.BE(mapper.positionSum.Z() - oldValue + newValue);
				// Only the difference of the squares is added, so the squared sum stays consistent
				// without a recount.
				mapper.squaredPositionSum.BE(mapper.squaredPositionSum.Z() + (newValue * newValue - oldValue * oldValue));
			}

			private void updateSumY(double oldValue, double newValue)
			{
				mapper.positionSum.EE(mapper.positionSum.Q() - oldValue + newValue);
				mapper.squaredPositionSum.EE(mapper.squaredPositionSum.Q() + (newValue * newValue - oldValue * oldValue));
			}

			private void updateSumZ(double oldValue, double newValue)
			{
				mapper.positionSum.SE(mapper.positionSum.M() - oldValue + newValue);
				mapper.squaredPositionSum.SE(mapper.squaredPositionSum.M() + (newValue * newValue - oldValue * oldValue));
			}

			/// <summary>
			/// Moves the node to the given position and notifies the mapper.
			/// </summary>
			public virtual void S(double x, double y, double z)
			{
				// The old coordinates are read before any change, so the event carries both the
				// old and the new position.
				double oldX = position.Z();
				double oldY = position.Q();
				double oldZ = position.M();
				updateSumX(position.Z(), x);
				position.BE(x);
				updateSumY(position.Q(), y);
				position.EE(y);
				updateSumZ(position.M(), z);
				position.SE(z);
				mapper.S(this, oldX, oldY, oldZ, x, y, z);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual OZS PE()
			{
				return position;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void L(OZS value)
			{
				S(value.Z(), value.Q(), value.M());
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void F(double x)
			{
				double oldX = position.Z();
				updateSumX(position.Z(), x);
				position.BE(x);
				mapper.S(this, oldX, position.Q(), position.M(), x, position.Q(), position.M());
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void K(double y)
			{
				double oldY = position.Q();
				updateSumY(position.Q(), y);
				position.EE(y);
				mapper.S(this, position.Z(), oldY, position.M(), position.Z(), y, position.M());
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void P(double z)
			{
				double oldZ = position.M();
				updateSumZ(position.M(), z);
				position.SE(z);
				mapper.S(this, position.Z(), position.Q(), oldZ, position.Z(), position.Q(), z);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double LE()
			{
				return position.Z();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double TE()
			{
				return position.Q();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double RE()
			{
				return position.M();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double KE()
			{
				return height;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double FE()
			{
				return width;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double VE()
			{
				return nodeValue;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void R(double value)
			{
				// The sums must be updated before the assignment, because the update needs the old
				// value.
				updateValueSum(nodeValue, value);
				nodeValue = value;
			}

			private void updateValueSum(double oldValue, double newValue)
			{
				mapper.valueSum += newValue - oldValue;
				mapper.squaredValueSum += newValue * newValue - oldValue * oldValue;
				mapper.I();
			}

			public virtual void L()
			{
				displacement.J();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual OZS AE()
			{
				return displacement;
			}

			public virtual void T(OZS delta)
			{
				displacement.H(delta);
			}

			/// <summary>
			/// Moves the node by the given offset.
			/// </summary>
			public virtual void P(OZS delta)
			{
				S(delta.Z() + position.Z(), delta.Q() + position.Q(), delta.M() + position.M());
			}

			public virtual void S(OZS value)
			{
				S(value.Z(), value.Q(), value.M());
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual KSE IE()
			{
				return node;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double ZE()
			{
				return weight;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void T(double value)
			{
				weight = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double QE()
			{
				return radius;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(double value)
			{
				radius = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double ME()
			{
				return auxiliaryValue;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void L(double value)
			{
				auxiliaryValue = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double DE()
			{
				// Left edge. The position is the center, so half the width is subtracted.
				return LE() - width / 2;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double JE()
			{
				return LE() + width / 2;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double HE()
			{
				return TE() - height / 2;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double UE()
			{
				return TE() + height / 2;
			}

			internal virtual GZS T()
			{
				return displacement;
			}
		}
	}
}
