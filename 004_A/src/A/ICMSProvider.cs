using System;
using System.Collections;
using System.Text;

namespace A
{
	/// <summary>
	/// Base class for placers that work in a rotated coordinate system.
	/// Directions and positions are mapped between the current and the
	/// original orientation with a rotation matrix.
	/// </summary>
	public abstract class CMS : EWS
	{
		protected QGA S;
		protected readonly TMS G;
		protected LAA Q;
		protected LAA K;
		protected ELA W;
		internal double chl = 20;

		protected abstract PES IA(BZA node, JFS direction);

		protected abstract JFS TA(BZA node);

		protected CMS(TMS matrix)
		{
			G = matrix;
		}

		public virtual PMS CA(MFS modifier, QGA graph, BZA node)
		{
			return null;
		}

		/// <summary>
		/// Returns the position of the edge's point rotated back by the matrix.
		/// </summary>
		protected virtual JE JA(KLA edge)
		{
			return ZS(G, S.MT(edge));
		}

		internal virtual NVS.OVS PA(KLA edge, PES shape)
		{
			return new NVS.OVS(G, S, edge, shape);
		}

		internal virtual NVS.RVS BA(BZA node, PES shape)
		{
			return new NVS.RVS(GA(node), shape);
		}

		protected virtual PES GA(BZA node)
		{
			return new PES(G, (MFS.WFS) K.G(node));
		}

		protected virtual PES QA(BZA node)
		{
			PES shape = new PES(G, (MFS.WFS) Q.G(node));
			W.Q(shape);
			return shape;
		}

		public virtual void DA(BZA node, ZAA directions)
		{
			S = (QGA) node.M;
			// S is set only for the duration of this walk and cleared in finally, so a throw while
			// mapping a child does not leave the graph behind.
			try 
			{
				for (KLA edge = node.PA; edge != null; edge = edge.ZA) 
				{
					BZA target = edge.R;
					sbyte direction = YA(TA(target));
					directions.R(target, direction);
				}
			}
			finally 
			{
				S = null;
			}
		}

		/// <summary> 
		/// Returns the port constraint of the node's incoming edge, or a constraint
		/// for any side if there is none, turned by the inverse matrix.
		/// </summary>
		/// <param name="node">The node whose incoming edge is looked at.</param>
		/// <returns>The rotated port constraint.</returns>
		protected virtual BMA KA(BZA node)
		{
			KLA edge = node.BA;
			BMA constraint = null;
			if (edge != null)
			{
				constraint = BMA.TA(S, edge);
			}
			if (constraint == null)
			{
				constraint = BMA.IA(OKA.Any);
			}
			return ToRotatedConstraint(constraint);
		}

		/// <summary>
		/// Turns a port constraint that names a side by the inverse matrix.
		/// </summary>
		/// <param name="constraint">The port constraint.</param>
		/// <returns>The rotated port constraint.</returns>
		private BMA ToRotatedConstraint(BMA constraint)
		{
			IMS direction;
			if (constraint.M)
			{
				direction = IMS.chn;
			}
			else if (constraint.O)
			{
				direction = IMS.cho;
			}
			else if (constraint.F)
			{
				direction = IMS.S;
			}
			else if (constraint.R)
			{
				direction = IMS.T;
			}
			else
			{
				return constraint;
			}

			// Only sided constraints are turned, using the inverse matrix; any other constraint is
			// returned as it is.
			IMS rotated = direction.L(G.R());
			if (rotated.Equals(IMS.chn))
			{
				return BMA.IA(OKA.North);
			}
			if (rotated.Equals(IMS.cho))
			{
				return BMA.IA(OKA.East);
			}
			if (rotated.Equals(IMS.S))
			{
				return BMA.IA(OKA.South);
			}
			if (rotated.Equals(IMS.T))
			{
				return BMA.IA(OKA.West);
			}
			throw new Exception("Should not reach... " + constraint);
		}

		/// <summary> 
		/// Maps a direction by the matrix.
		/// </summary>
		protected virtual sbyte YA(JFS direction) 
		{
			IMS vector;
			switch ((sbyte) direction) 
			{
				case 0:
					vector = IMS.chn;
					break;
				case 1:
					vector = IMS.cho;
					break;
				case 2:
					vector = IMS.S;
					break;
				case 3:
					vector = IMS.T;
					break;
				case -1:
					return -1;
				case -2:
					return -2;
				default:
					throw new ArgumentException("Not implemented for " + (sbyte) direction);
			}

			// Maps forward by the matrix, while WA uses the inverse; the two undo each other. The
			// values -1 and -2 are not compass sides and pass through unchanged.
			IMS rotated = vector.L(G);
			if (rotated.Equals(IMS.chn)) 
			{
				return 0;
			}
			if (rotated.Equals(IMS.cho)) 
			{
				return 1;
			}
			if (rotated.Equals(IMS.S)) 
			{
				return 2;
			}
			if (rotated.Equals(IMS.T)) 
			{
				return 3;
			}
			throw new Exception("Should not reach... " + (sbyte) direction);
		}

		/// <summary>
		/// Maps a direction by the inverse matrix.
		/// </summary>
		protected virtual sbyte WA(JFS direction) 
		{
			IMS vector;
			switch ((sbyte) direction) 
			{
				case 0:
					vector = IMS.chn;
					break;
				case 1:
					vector = IMS.cho;
					break;
				case 2:
					vector = IMS.S;
					break;
				case 3:
					vector = IMS.T;
					break;
				case -1:
					return -1;
				case -2:
					return -2;
				default:
					throw new ArgumentException("Not implemented for " + (sbyte) direction);
			}

			IMS rotated = vector.L(G.R());
			if (rotated.Equals(IMS.chn)) 
			{
				return 0;
			}
			if (rotated.Equals(IMS.cho)) 
			{
				return 1;
			}
			if (rotated.Equals(IMS.S)) 
			{
				return 2;
			}
			if (rotated.Equals(IMS.T)) 
			{
				return 3;
			}
			throw new Exception("Should not reach... " + (sbyte) direction);
		}

		public virtual MFS.WFS IA(LAA nodeInfoMap, LAA auxiliaryInfoMap,
			QGA graph, BZA root, JFS direction)
		{
			Q = auxiliaryInfoMap;
			K = nodeInfoMap;
			S = graph;
			W = new WAZ();

			// The incoming direction is mapped by the inverse before the shape is built, because
			// the shape is built in this placer's rotated frame.
			PES shape = IA(root, (JFS) WA(direction)); 
			shape.DA();
			return shape.XA();
		}

		/// <summary> 
		/// Holds the rotation matrix.
		/// </summary>
		public virtual TMS MA
		{
			get 
			{
				return G;
			}
		}

		/// <summary>
		/// Returns the comparer matching the rotation matrix.
		/// </summary>
		public virtual IComparer FA()
		{
			QMS.GMS cmp;

			// A zero top-left entry means the matrix swaps the axes, so the comparer is told to
			// work on the other axis. A negative column sum means that axis is flipped, and the
			// comparer order is reversed to match.
			if (G.W(0, 0) == 0.0)
			{
				cmp = new QMS.GMS(true);
				if (G.F(1).L() < 0.0)
				{
					cmp.L(-1);
				}
			}
			else
			{
				cmp = new QMS.GMS(false);
				if (G.F(0).L() < 0.0)
				{
					cmp.L(-1);
				}
			}
				
			return cmp;
		}

		/// <summary> 
		/// Rotates a point by the inverse of a matrix.
		/// </summary>
		/// <param name="matrix">The rotation matrix.</param>
		/// <param name="point">The point to rotate.</param>
		/// <returns>The rotated point.</returns>
		public static JE ZS(TMS matrix, JE point)
		{
			if (point == null)
			{
				return null;
			}
			// Routing the coordinates through IMS.L reuses the shared direction instances when
			// they match, so the equality checks on rotated directions still hold.
			IMS vector = IMS.L(point.T, point.I); 
			// Uses the inverse so that a point mapped forward by the same matrix comes back to
			// where it started.
			IMS back = vector.L(matrix.R()); 
			return new JE(back.Z(0), back.Z(1));
		}

		public virtual double EA
		{
			get 
			{
				return chl;
			}
			set 
			{
				chl = value;
			}
		}

		public virtual IComparer VA()
		{
			return FA();
		}

		/// <summary>
		/// Strategies that move a shape relative to a list of other shapes.
		/// </summary>
		public abstract class SMS
		{
			public static readonly SMS L = new CenterAligner();
			public static readonly SMS Z = new MedianAligner();
			public static readonly SMS S = new BeforeWithDistanceAligner();
			public static readonly SMS T = new AfterWithDistanceAligner();
			public static readonly SMS I = new LeadingAligner();
			public static readonly SMS H = new TrailingAligner();
			public static readonly SMS D = new NeighborCenterAligner();
			public static readonly SMS[] V = new SMS[] { L, D, S, I, H, T };

			protected SMS()
			{
			}

			protected abstract void J(PES shape, ELA shapes, EE bounds, double distance);

			internal void P(PES shape, ELA shapes, double distance)
			{
				J(shape, shapes, G(shapes), distance);
			}

			internal void P(PES shape, PES[] shapes, double distance)
			{
				P(shape, RJS.L((Array) shapes), distance);
			}

			/// <summary>
			/// Determines the common bounds of the given shapes.
			/// </summary>
			protected static EE G(ELA shapes)
			{
				// Starts at double.MaxValue for the minimum and zero for the size, so the first
				// shape sets the corner. With an empty list the corner stays at MaxValue, and the
				// bounds do not describe any shape.
				EE.FE bounds = new EE.FE(double.MaxValue, double.MaxValue, 0, 0);
				RR iterator = shapes.MA();
				while (iterator.J)
				{
					PES shape = (PES) iterator.P();
					double minX = shape.M();
					if (minX < bounds.L)
					{
						if (bounds.L < double.MaxValue)
						{
							bounds.S += bounds.L - minX;
						}
						bounds.L = minX;
					}
					double minY = shape.F();
					if (minY < bounds.Z)
					{
						if (bounds.Z < double.MaxValue)
						{
							bounds.T += bounds.Z - minY;
						}
						bounds.Z = minY;
					}
					double maxX = shape.W();
					// The width is extended from the current left edge, so a later shape further
					// left also moves L and keeps the earlier right edge inside the bounds.
					if (maxX > bounds.L + bounds.S)
					{
						bounds.S = maxX - bounds.L;
					}
					double maxY = shape.G();
					if (maxY > bounds.Z + bounds.T)
					{
						bounds.T = maxY - bounds.Z;
					}
				}
				return bounds;
			}

			private sealed class CenterAligner : SMS
			{
				protected override void J(PES shape, ELA shapes, EE bounds, double distance)
				{
					shape.CA(-shape.V().CA + bounds.CA);
				}
			}

			private sealed class MedianAligner : SMS
			{
				protected override void J(PES shape, ELA shapes, EE bounds, double distance)
				{
					BZA node = shape.XA().Z();
					GGA graph = (GGA) node.M;
					double median;
					// An even count takes the mean of the two middle shapes. Example: with four
					// shapes at 10, 20, 30 and 40 it uses indexes 1 and 2, giving (20 + 30) / 2 =
					// 25.
					if (shapes.Count % 2 == 0)
					{
						PES upper = (PES) shapes.TZ(shapes.Count / 2);
						PES lower = (PES) shapes.TZ(shapes.Count / 2 - 1);
						median = (upper.J() + lower.J()) / 2;
					}
					else
					{
						PES middle = (PES) shapes.TZ(shapes.Count / 2);
						median = middle.J();
					}
					HJS box = new HJS(shape.ZZ().R(), graph.PS(node));
					shape.CA(-box.I() + median);
				}
			}

			private sealed class BeforeWithDistanceAligner : SMS
			{
				protected override void J(PES shape, ELA shapes, EE bounds, double distance)
				{
					// Puts the shape's far edge the given distance before the start of the bounds.
					shape.CA(-shape.M() + bounds.ZA - shape.V().U - distance);
				}
			}

			private sealed class AfterWithDistanceAligner : SMS
			{
				protected override void J(PES shape, ELA shapes, EE bounds, double distance)
				{
					shape.CA(-shape.M() + (bounds.TA + distance));
				}
			}

			private sealed class LeadingAligner : SMS
			{
				protected override void J(PES shape, ELA shapes, EE bounds, double distance)
				{
					shape.CA(-shape.M() + bounds.ZA);
				}
			}

			private sealed class TrailingAligner : SMS
			{
				protected override void J(PES shape, ELA shapes, EE bounds, double distance)
				{
					shape.CA(-shape.M() + bounds.TA - shape.V().U);
				}
			}

			private sealed class NeighborCenterAligner : SMS
			{
				protected override void J(PES shape, ELA shapes, EE bounds, double distance)
				{
					TMS matrix = shape.ZZ();
					BZA node = shape.XA().Z();
					GGA graph = (GGA) node.M;
					// Starts at MaxValue and MinValue, so a node with no outgoing edges ends up
					// centred on a meaningless midpoint.
					double min = double.MaxValue;
					double max = double.MinValue;
					for (KLA edge = node.PA; edge != null; edge = edge.ZA)
					{
						BZA target = edge.R;
						HJS box = new HJS(matrix.G, graph.PS(target));
						double start = box.P();
						double size = box.J();
						if (start < min)
						{
							min = start;
						}
						if (start + size > max)
						{
							max = start + size;
						}
					}
					double width = shape.SZ();
					// Centres the shape on the span covered by all the children. Example: children
					// covering 0 to 100 with a width of 40 give a start of 50 - 20 = 30.
					double position = (min + max) / 2 - width / 2;
					shape.CA(-shape.M() + position);
				}
			}
		}

		/// <summary>
		/// Represents a set of rotation and mirror matrices we can use for
		/// different directions.
		/// </summary>
		public class TMS
		{
			/// <summary>Identity matrix.</summary>
			public static readonly TMS L;
			public static readonly TMS Z;
			public static readonly TMS S;
			public static readonly TMS T;
			public static readonly TMS I;
			public static readonly TMS H;
			public static readonly TMS D;
			public static readonly TMS V;

			public static readonly ELA J;

			private readonly double[][] matrix;
			internal TMS G;
			private IMS[] noInverse;
			private IMS[] inverted;

			static TMS() 
			{
				L = new TMS(1, 0, 0, 1);
				Z = new TMS(0, -1, 1, 0);
				S = new TMS(-1, 0, 0, -1);
				T = new TMS(0, 1, -1, 0);
				I = new TMS(1, 0, 0, -1);
				H = new TMS(-1, 0, 0, 1);
				D = new TMS(0, -1, -1, 0);
				V = new TMS(0, 1, 1, 0);
				ELA list = new WAZ(10);
				list.Q(L);
				list.Q(Z);
				list.Q(S);
				list.Q(T);
				list.Q(I);
				list.Q(H);
				list.Q(D);
				list.Q(V);
				J = VPS.L(list);

				// register the inverse matrices
				L.G = L;
				Z.G = T;
				T.G = Z;
				S.G = S;
				I.G = I;
				H.G = H;
				D.G = D;
				V.G = V;
			}

			/// <summary> Creates a matrix and its column and row vectors.</summary>
			/// <param name="v00">The 0/0 entry.</param>
			/// <param name="v01">The 0/1 entry.</param>
			/// <param name="v10">The 1/0 entry.</param>
			/// <param name="v11">The 1/1 entry.</param>
			internal TMS(double v00, double v01, double v10, double v11)
			{
				matrix = new double[2][];
				matrix[0] = new double[2];
				matrix[1] = new double[2];
				matrix[0][0] = v00;
				matrix[0][1] = v01;
				matrix[1][0] = v10;
				matrix[1][1] = v11;
      
				// The columns are kept for rotating a vector, which dots the vector with each
				// column; the rows are kept for multiplying matrices.
				this.noInverse = new IMS[2];
				noInverse[0] = IMS.L(new double[]{matrix[0][0], matrix[1][0]});
				noInverse[1] = IMS.L(new double[]{matrix[0][1], matrix[1][1]});

				inverted = new IMS[2];
				inverted[0] = IMS.L(matrix[0]);
				inverted[1] = IMS.L(matrix[1]);
			}

			/// <summary> Returns the registered matrix with the given entries.</summary>
			/// <param name="v00">The 0/0 entry of the rotation matrix.</param>
			/// <param name="v01">The 0/1 entry of the rotation matrix.</param>
			/// <param name="v10">The 1/0 entry of the rotation matrix.</param>
			/// <param name="v11">The 1/1 entry of the rotation matrix.</param>
			/// <returns> the corresponding rotation matrix.</returns>
			private static TMS Find(double v00, double v01, double v10, double v11)
			{
				for (int i = 0; i < J.Count; i++) 
				{
					TMS matrix = (TMS) J.TZ(i);
					if (matrix.W(0, 0) == v00 && matrix.W(1, 0) == v10 &&
						matrix.W(0, 1) == v01 && matrix.W(1, 1) == v11)
					{
						return matrix;
					}
				}
				throw new ArgumentException(
					"No matrix found for the values " +
					v00 + " " + v01 + " " + v10 + " "  + v11);
			}

			/// <summary>Indicates the element in the matrix at position <paramref name="row"/>, <paramref name="column"/>.</summary>
			/// <param name="row">row index</param>
			/// <param name="column">column index</param>
			/// <returns>the corresponding matrix entry</returns>
			internal virtual double W(int row, int column)
			{
				return matrix[row][column];
			}

			/// <summary>Returns the row with the given index.</summary>
			/// <param name="i">row index</param>
			internal virtual IMS M(int i)
			{
				return inverted[i];
			}
    
			/// <summary>Returns the column with the given index.</summary>
			/// <param name="i">column index</param>
			internal virtual IMS F(int i)
			{
				return noInverse[i];
			}

			/// <summary>
			/// Multiplies this matrix with another matrix.
			/// </summary>
			/// <param name="factor">The matrix this matrix is multiplied with.</param>
			/// <returns>The product of both matrices.</returns>
			public virtual TMS O(TMS factor)
			{
				// Each entry is a row of this matrix dotted with a column of the factor. Example:
				// Z times Z gives v00 = (0,-1)·(0,1) = -1 and v11 = (1,0)·(-1,0) = -1, which Find
				// resolves to S.
				double v00 = M(0).L(factor.F(0));
				double v01 = M(0).L(factor.F(1));
				double v10 = M(1).L(factor.F(0));
				double v11 = M(1).L(factor.F(1));
				return Find(v00, v01, v10, v11);
			}

			/// <summary>
			/// Returns a string representing this matrix.
			/// </summary>
			/// <returns>A string representing this matrix.</returns>
			public override string ToString()
			{
				StringBuilder buffer = new StringBuilder("Matrix:\n");
				for (int i = 0; i < matrix.Length; i++) 
				{
					double[] row = matrix[i];
					buffer.Append(i).Append(": ");
					for (int j = 0; j < row.Length; j++) 
					{
						double entry = row[j];
						buffer.Append(entry);
						buffer.Append(' ');
					}
					buffer.Append('\n');
				}
				return buffer.ToString();
			}

			/// <summary>
			/// Returns the inverse of this matrix.
			/// </summary>
			internal virtual TMS R()
			{
				return this.G;
			}

			/// <summary>
			/// Determines whether another matrix is equal to this matrix.
			/// </summary>
			/// <param name="obj"></param>
			/// <returns>True if other matrix equals this one, false if not.</returns>
			public virtual bool U(TMS obj)
			{
				return inverted[0].L((object) obj.inverted[0]) &&
					inverted[1].L((object) obj.inverted[1]);
			}
		}

		internal class IMS
		{
			private readonly double[] entries;

			private double sum = double.NaN;

			private IMS(double[] entries)
			{
				this.entries = entries;
			}

			private IMS(double v00, double v01) : this(new double[] {v00, v01})
			{
			}

			// the canonic base for the directions
			// north: {0, -1}
			// east:  {1, 0}
			// south: {0, 1}
			// west:  {-1, 0}
			internal static readonly IMS chn = new IMS(0d, -1d);
			internal static readonly IMS cho = new IMS(1d, 0d);
			internal static readonly IMS S = new IMS(0, 1);
			internal static readonly IMS T = new IMS(-1, 0);
			internal static readonly IMS I = new IMS(0, 0);

			/// <summary>Returns the scalar product of the vector and the given vector.</summary>
			/// <param name="v">vector</param>
			/// <returns>a scalar, the solution to the sum of the pairwise element products of the given vectors.</returns>
			internal virtual double L(IMS v)
			{
				double sum = 0;
				for (int i = 0; i < entries.Length; i++) 
				{
					double entry = entries[i];
					double value = v.Z(i);
					sum += entry * value;
				}
				return sum;
			}

			internal virtual double Z(int i)
			{
				return entries[i];
			}

			/// <summary>
			/// Rotates the direction by a matrix.
			/// </summary>
			/// <param name="matrix">A rotation matrix.</param>
			/// <returns>
			/// A direction rotated by the specified
			/// rotation matrix.
			/// </returns>
			internal virtual IMS L(TMS matrix)
			{
				double px = L(matrix.F(0));
				double py = L(matrix.F(1));
				return IMS.L(px, py);
			}

			/// <summary>
			/// Standard equals implementation.
			/// </summary>
			public virtual bool L(System.Object  obj)
			{
				if (this == obj)
				{
					return true;
				}
				if (obj == null || GetType() != obj.GetType()) 
				{
					return false;
				}
				IMS b = (IMS) obj;
				return RJS.L(entries, b.entries);
			}

			/// <summary>Returns a string representation of this object</summary>
			public override string ToString()
			{
				StringBuilder buffer = new StringBuilder("Vector:\n");
				for (int i = 0; i < entries.Length; i++) 
				{
					double entry = entries[i];
					buffer.Append(entry).Append(' ');
				}
				if (this == chn) 
				{
					buffer.Append("\n NORTH");
				}
				else if (this == cho) 
				{
					buffer.Append("\n EAST");
				}
				else if (this == S) 
				{
					buffer.Append("\n SOUTH");
				}
				else if (this == T) 
				{
					buffer.Append("\n WEST");
				}
				return buffer.ToString();
			}

			/// <summary>Multiplies this vector with a scalar that means each entry in
			/// this vector will be multiplied with the given scalar value.</summary>
			/// <param name="factor">the scalar to be used for the multiplication.</param>
			/// <returns>a new vector where each entry in the vector has been multiplied
			/// with the given factor.</returns>
			internal virtual IMS L(double factor)
			{
				double[] result = new double[entries.Length];
				for (int i = 0; i < entries.Length; i++) 
				{
					double entry = entries[i];
					result[i] = entry * factor;
				}
				return IMS.L(result);
			}

			/// <summary>Determines the sum of the direction entries.</summary>
			/// <returns>a scalar, the current sum of the entries.</returns>
			internal virtual double L()
			{
				if (double.IsNaN(sum))
				{
					sum = 0;
					for (int i = 0;i < entries.Length;i ++)
						sum += entries[i];
				}
				return sum;
			}

			/// <summary>Returns the index for a direction.</summary>
			internal virtual int Z()
			{
				if (this == chn)
				{
					return 0;
				}
				if (this == S)
				{
					return 2;
				}
				if (this == cho)
				{
					return 1;
				}
				if (this == T)
				{
					return 3;
				}
				throw new ArgumentException("not a direction " + this);
			}

			/// <summary>Returns the direction with the index <em>i</em>.</summary>
			/// <param name="i">the index</param>
			/// <returns>a direction</returns>
			internal static IMS L(int i)
			{
				switch (i)
				{
					case 0:
						return chn;
					case 1:
						return cho;
					case 2:
						return S;
					case 3:
						return T;
					default:
						throw new ArgumentException("Invalid direction " + i);
				}
			}

			/// <summary>
			/// Convenient method to check for the canonic directions.
			/// </summary>
			internal static IMS L(double[] vec)
			{
				// Only two-entry vectors can match a shared direction; other lengths always get a
				// new instance.
				return vec.Length == 2 ? IMS.L(vec[0], vec[1]) : new IMS(vec);
			}

			/// <summary>
			/// Convenient method to get the appropriate static field.
			/// </summary>
			internal static IMS L(double x, double y)
			{
				if (I.entries[0] == x && I.entries[1] == y)
				{
					return I;
				}
				if (S.entries[0] == x && S.entries[1] == y)
				{
					return S;
				}
				if (T.entries[0] == x && T.entries[1] == y)
				{
					return T;
				}
				if (cho.entries[0] == x && cho.entries[1] == y)
				{
					return cho;
				}
				if (chn.entries[0] == x && chn.entries[1] == y)
				{
					return chn;
				}
      
				return new IMS(x, y);
			}

			internal static IMS L(JE jpos)
			{
				return IMS.L(jpos.T, jpos.I);
			}
		}
	}

	/// <summary>
	/// Packs the subtrees of the children of a node into a rectangle with a
	/// given aspect ratio and routes the edges to them.
	/// </summary>
	public class HMS : PHA, EWS
	{
		private bool vertical;
		private double aspectRatio;
		private sbyte mode;
		private double horizontalSpacing = 40;
		private double verticalSpacing = 40;

		public HMS() : this(false, 1, RMS.Rows, 40, 40)
		{
		}

		public HMS(bool vertical, double aspectRatio, RMS mode, double horizontalSpacing, double verticalSpacing)
		{
			this.vertical = vertical;
			this.horizontalSpacing = horizontalSpacing;
			this.verticalSpacing = verticalSpacing;
			UA = aspectRatio;
			LZ = mode;
		}

		protected override sbyte TA(BZA node) 
		{
			return vertical ? (sbyte)0 : (sbyte)3;
		}

		protected override MFS.WFS IA(BZA start, JFS startOrientation)
		{
			// Each subtree is padded by the full spacing, half on each side, so two neighbours end
			// up exactly one spacing apart.
			double dhalfWidth = horizontalSpacing * 0.5;
			double dhalfHeight = verticalSpacing * 0.5;

			S.PS(start);
			MFS.WFS cwf = XA(start);
			if (start.JA != 0)
			{
				EE.FE[] labelBounds = new EE.FE[start.JA];
				EE nodeBounds = new EE.FE();
				int labelCounter = 0;
				for (KLA curEdge = start.PA; curEdge != null; curEdge = curEdge.ZA)
				{
					BZA child = curEdge.R;
					MFS.WFS childInfo = HA(child);
					DQA path = S.BS(curEdge);
					path.V();
					EE bounds = childInfo.W;
					// Horizontally the width and height are swapped, and the inverted ratio is
					// used below, so a single packer serves both orientations.
					if (vertical)
					{
						labelBounds[labelCounter++] =
							new EE.FE(0, 0, bounds.U + horizontalSpacing, bounds.LA + verticalSpacing);
					}
					else
					{
						labelBounds[labelCounter++] =
							new EE.FE(0, 0, bounds.LA + verticalSpacing, bounds.U + horizontalSpacing);
					}
				}

				if (vertical)
				{
					CWA.EA(labelBounds, nodeBounds, aspectRatio, (YKA) mode);
				}
				else
				{
					// The reciprocal is safe because the UA setter rejects ratios that are zero or
					// negative.
					CWA.EA(labelBounds, nodeBounds, 1 / aspectRatio, (YKA) mode);
				}

				if (vertical)
				{
					cwf.VA(-cwf.HA + nodeBounds.O - dhalfWidth,
						-cwf.XA + nodeBounds.R - dhalfHeight);
				}
				else
				{
					cwf.VA(-cwf.HA + nodeBounds.R - dhalfWidth,
						-cwf.XA + nodeBounds.O - dhalfHeight);
				}

				// The second pass walks the edges in the same order as the first, so labelCounter
				// pairs each child with the rectangle packed for it.
				labelCounter = 0;
				for (KLA edge = start.PA; edge != null; edge = edge.ZA)
				{
					BZA succ = edge.R;
					MFS.WFS wfs = HA(succ);
					EE.FE labelBound = labelBounds[labelCounter++];
					if (vertical)
					{
						wfs.VA(-wfs.IA + labelBound.L + dhalfWidth,
							-wfs.CA + labelBound.Z + dhalfHeight);
					}
					else
					{
						wfs.VA(-wfs.IA + labelBound.Z + dhalfWidth,
							-wfs.CA + labelBound.L + dhalfHeight);
					}

					DQA pdist = S.BS(edge);
					pdist.V();
					if (vertical)
					{
						// Adds two bends at the child's packed row, so the edge leaves the
						// parent's port and then runs across to the child.
						pdist.D(S.MT(edge).L, labelBound.Z);
						pdist.D(wfs.M, labelBound.Z);
					}
					else
					{
						pdist.D(labelBound.Z, S.MT(edge).Z);
						pdist.D(labelBound.Z, wfs.F);
					}

					wfs.LA(pdist);
					wfs.U(S, edge);
					cwf.TA(wfs);
				}
			}

			// Only a node with an incoming edge gets a connector. The only orientations handled
			// here are 1 and 2, and for any other value nothing happens.
			if (start.VA > 0)
			{
				JE portPos = S.FT(start.BA);
				switch ((sbyte) startOrientation)
				{
					case 2:
						cwf.R(cwf.IA - dhalfWidth, portPos.Z);
						cwf.O();
						break;
					case 1:
						cwf.R(portPos.L, cwf.CA - dhalfHeight);
						cwf.O();
						break;
				}
			}
			return cwf;
		}

		/// <summary>Whether the children are arranged for a vertical layout.</summary>
		public virtual bool OA
		{
			get
			{
				return vertical;
			}
			set
			{
				vertical = value;
			}
		}

		/// <summary>The vertical space added around each subtree.</summary>
		public virtual double RA
		{
			get
			{
				return verticalSpacing;
			}
			set
			{
				verticalSpacing = value;
			}
		}

		/// <summary>The horizontal space added around each subtree.</summary>
		public virtual double NA
		{
			get
			{
				return horizontalSpacing;
			}
			set
			{
				horizontalSpacing = value;
			}
		}

		/// <summary>The aspect ratio of the packed rectangle; must be positive.</summary>
		public virtual double UA
		{
			get
			{
				return aspectRatio;
			}
			set
			{
				// A ratio of zero would make the inverted ratio used for horizontal packing
				// infinite.
				if (value <= 0)
				{
					throw new ArgumentException();
				}
				aspectRatio = value;
			}
		}

		/// <summary>The arrangement mode used for packing the subtrees.</summary>
		public virtual RMS LZ
		{
			get 
			{
				return (RMS) mode;
			}
			set
			{
				mode = (sbyte) value;
			}
		}

		public virtual IComparer VA()
		{
			return new QMS.GMS(!OA);
		}
	}
}
