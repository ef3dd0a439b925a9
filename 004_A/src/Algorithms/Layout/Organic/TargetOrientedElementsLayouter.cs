using System;
using System.Collections;

namespace Algorithms.Layout.Organic {
	/// <summary>
	/// Base class for implementations of organic layouters with focus on the orientation of elements towards a desired direction.
	/// </summary>
	/// <remarks>
	/// The template method pattern is employed in this class in favor of providing default behavior that may be augmented by 
	/// subclasses.
	/// </remarks>
	public abstract class TargetOrientedElementsLayouter : LjQ  {

	/// <summary>
	/// Set on each call of ApplyLocationLayoutTo; the holder factories below read it and must only
	/// be used during that call.
	/// </summary>
	protected aq graphLayout;
	protected readonly TargetOrientedElementsLayouter.TransformationMatrix transformation;

	protected Lc transientShapes;
	protected Lc originalShapes;
	protected nQ transientHolders;

	/// <summary>
	/// Receives the demand already mapped into the normalized system by DetermineDimensionAnalysis,
	/// so implementations always reason as if the transformation were the identity.
	/// </summary>
	protected abstract LocationHolder LayoutFrom(nD rootNode, MZ demand);
	protected abstract MZ GetDesiredDirection(nD node);

	/// <summary>
	/// Defaults to 20; only stored and exposed through ModificationCoefficient here.
	/// </summary>
	internal double modificationCoefficient = 20d;

	protected TargetOrientedElementsLayouter(TargetOrientedElementsLayouter.TransformationMatrix transformation) {
		this.transformation = transformation;
	}

	public virtual FL CreateResult(Mc graph, aq layout, nD rootNode) {
		return null;
	}

	protected virtual Ly GetTransformedLocation(LZ element) {
		return GetTransformedLocation(transformation, graphLayout.aX(element));
	}

	/// <summary>
	/// Creates a new location holder for the provided element using the provided holder.
	/// </summary>
	/// <param name="element">the element from the original structure that the generated holder represents.</param>
	/// <param name="holder">the holder that describes the normalized representation of the element.</param>
	internal virtual LAQ.TWo CreateTransformedLocationHolder(LZ element, LocationHolder holder) {
		return new LAQ.TWo(transformation, graphLayout, element, holder);
	}

	internal virtual LAQ.TWb CreateSimpleLocationHolder(nD node, LocationHolder holder) {
		return new LAQ.TWb(GetLocationHolderFromHolder(node), holder);
	}

	/// <summary>
	/// Creates a new <c><code>LocationHolder</code></c> for the shape that is registered for the provided node.
	/// </summary>
	/// <param name="node">the node whose registered shape is represented.</param>
	/// <returns>a normalized <c><code>LocationHolder</code></c> for the registered shape.</returns>
	protected virtual LocationHolder GetLocationHolderFromHolder(nD node) {
		// Reads the shape registered for the node and casts it to Mc.Up; the LocationHolder
		// constructor throws ArgumentNullException when nothing is registered.
		return new LocationHolder(transformation, (Mc.Up)originalShapes.n(node));
	}

	/// <summary>
	/// Creates a new <c><code>LocationHolder</code></c> for the transient shape that is registered for the provided node
	/// and remembers it.
	/// </summary>
	/// <param name="node">the node whose transient shape is represented.</param>
	/// <returns>a normalized <c><code>LocationHolder</code></c> for the transient shape.</returns>
	protected virtual LocationHolder GetTransientLocationHolderFromHolder(nD node) {
		LocationHolder holder;
		holder = new LocationHolder(transformation, (Mc.Up)transientShapes.n(node));
		// Every transient holder is remembered so that it can be found again after the layout
		// pass; the list is replaced on each ApplyLocationLayoutTo call.
		transientHolders.Add(holder);
		return holder;
	}

	protected virtual Dn GetPortConstraint(nD node) {
		// A node without P falls back to Dg.Any, as does an edge whose layout yields no
		// constraint, so TransformPortConstraint never sees null.
		LZ edge = node.P;
		Dn constraint;
		if (edge != null) {
			constraint = Dn.l(graphLayout, edge);
			if (constraint == null) {
				constraint = Dn.l(Dg.Any);
			}
		}
		else {
			constraint = Dn.l(Dg.Any);
		}
		return TransformPortConstraint(constraint);
	}

	/// <summary>
	/// Port sides are mapped with the inverse, the opposite way from TransformDemand. Example with
	/// Rotation90: North (0,-1) times its inverse Rotation270 gives (1,0), so a North constraint
	/// becomes East.
	/// </summary>
	private Dn TransformPortConstraint(Dn constraint) {
		DirectionVector side;
		if (constraint.J) {
			side = DirectionVector.North;
		}
		else if (constraint.G) {
			side = DirectionVector.East;
		}
		else if (constraint.e) {
			side = DirectionVector.South;
		}
		else if (constraint.d) {
			side = DirectionVector.West;
		}
		else {
			// Constraints that name no single side, such as Any, pass through unchanged.
			return constraint;
		}
		DirectionVector transformed = side.Transform(transformation.GetInverse());
		if (transformed.Matches(DirectionVector.North)) {
			return Dn.l(Dg.North);
		}
		if (transformed.Matches(DirectionVector.East)) {
			return Dn.l(Dg.East);
		}
		if (transformed.Matches(DirectionVector.South)) {
			return Dn.l(Dg.South);
		}
		if (transformed.Matches(DirectionVector.West)) {
			return Dn.l(Dg.West);
		}
		// Reachable only if the matrix maps a cardinal vector off the four directions, which none
		// of the eight predefined matrices does.
		throw new System.Exception(
			"Should not reach... " + constraint
		);
	}

	/// <summary>
	/// Transforms the provided demand with the transformation of this layouter.
	/// </summary>
	/// <param name="demand">the demand to transform.</param>
	/// <returns>the transformed demand.</returns>
	protected virtual sbyte TransformDemand(MZ demand) {
		// Maps a demand from the normalized system back out. Any and Undefined have no direction
		// and are returned as they are; other values throw ArgumentException.
		DirectionVector desired;
		switch (demand) {
			case MZ.South:
				desired = DirectionVector.South;
				break;
			case MZ.North:
				desired = DirectionVector.North;
				break;
			case MZ.East:
				desired = DirectionVector.East;
				break;
			case MZ.Any:
				return (sbyte)MZ.Any;
			case MZ.West:
				desired = DirectionVector.West;
				break;
			case MZ.Undefined:
				return (sbyte)MZ.Undefined;
			default:
				throw new System.ArgumentException("Not implemented for " + (sbyte)demand);
		}
		// Row vector times matrix. Example with Rotation90: South (0,1) gives (1,0), which is
		// East.
		DirectionVector transformed = desired.Transform(transformation);
		if (transformed.Matches(DirectionVector.North)) {
			return (sbyte)MZ.North;
		}
		if (transformed.Matches(DirectionVector.East)) {
			return (sbyte)MZ.East;
		}
		if (transformed.Matches(DirectionVector.South)) {
			return (sbyte)MZ.South;
		}
		if (transformed.Matches(DirectionVector.West)) {
			return (sbyte)MZ.West;
		}
		throw new System.Exception(
			"Should not reach... " + (sbyte)demand
		);
	}

	/// <summary>
	/// Transforms the provided demand with the inverse of the transformation of this layouter.
	/// </summary>
	/// <param name="demand">the goal configuration to transform to.</param>
	/// <returns>the demand in the normalized coordinate system.</returns>
	protected virtual sbyte DetermineDimensionAnalysis(MZ demand) {
		// The counterpart of TransformDemand using the inverse. With Rotation90, East (1,0) times
		// Rotation270 gives (0,1), which is South; TransformDemand maps South back to East.
		DirectionVector desired;
		switch (demand) {
			case MZ.South:
				desired = DirectionVector.South;
				break;
			case MZ.North:
				desired = DirectionVector.North;
				break;
			case MZ.East:
				desired = DirectionVector.East;
				break;
			case MZ.Any:
				return (sbyte)MZ.Any;
			case MZ.West:
				desired = DirectionVector.West;
				break;
			case MZ.Undefined:
				return (sbyte)MZ.Undefined;
			default:
				throw new System.ArgumentException("Not implemented for " + (sbyte)demand);
		}
		DirectionVector transformed = desired.Transform(transformation.GetInverse());
		if (transformed.Matches(DirectionVector.North)) {
			return (sbyte)MZ.North;
		}
		if (transformed.Matches(DirectionVector.East)) {
			return (sbyte)MZ.East;
		}
		if (transformed.Matches(DirectionVector.South)) {
			return (sbyte)MZ.South;
		}
		if (transformed.Matches(DirectionVector.West)) {
			return (sbyte)MZ.West;
		}
		throw new System.Exception(
			"Should not reach... " + (sbyte)demand
		);
	}

	/// <summary>
	/// Order matters: the fields must be set before LayoutFrom because the holder factories read
	/// them, and root.Apply() writes the working shape back into the original shape before it is
	/// returned.
	/// </summary>
	public virtual Mc.Up ApplyLocationLayoutTo(Lc shapes, Lc transients, aq layout, nD rootNode, MZ demand) {
		transientShapes = transients;
		originalShapes = shapes;
		graphLayout = layout;
		try  {
		// A fresh list on every call, so holders from an earlier call are not carried over.
		transientHolders = new nx();
		LocationHolder root =
			LayoutFrom(rootNode, (MZ)DetermineDimensionAnalysis(demand));
		root.Apply();
		return
			root
				.GetOriginalShape();
		} finally {
			// These assignments only clear the parameters; the fields keep their references after
			// the call.
			transients = null;
			shapes = null;
			layout = null;
		}
	}

	public virtual TransformationMatrix Transformation {
		get { 
			return transformation;
		}
	}

	 public virtual IComparer CreateComparer() {
		// A nonzero m00 means the transformation keeps the axes (identity, 180° rotation or an
		// axis mirror), so the comparer is built with false. Otherwise the axes are swapped and it
		// is built with true.
		if (transformation.GetValue(0, 0) != 0) {
			LjU.TMW comparer = new LjU.TMW(false);
			// A negative column sum means that axis is flipped, so the comparer's order is
			// reversed with -1. Example: Rotation180 column 0 is (-1,0), whose sum is -1.
			if (transformation.GetColumn(0).Sum()<0) {
				comparer.a(-1);
			}
			return comparer;
		}
		else {
			LjU.TMW comparer = new LjU.TMW(true);
			if (transformation.GetColumn(1).Sum()<0) {
				comparer.a(-1);
			}
			return comparer;
		}
	}

	/// <summary>
	/// Maps a location into the working system with the inverse matrix. Example with Rotation90:
	/// (2,3) times Rotation270 gives (-3,2). A null location returns null.
	/// </summary>
	public static Ly GetTransformedLocation(TargetOrientedElementsLayouter.TransformationMatrix transformation, Ly l) {
		if (l == null) {
			return null;
		} else {
			TargetOrientedElementsLayouter.DirectionVector ori = TargetOrientedElementsLayouter.DirectionVector.Create(l.u, l.E);
			TargetOrientedElementsLayouter.DirectionVector mirrored = ori.Transform(transformation.GetInverse());
			return new Ly(mirrored.GetComponent(0), mirrored.GetComponent(1));
		}
	}

	/// <summary>
	/// Gets or sets the modification coefficient.
	/// </summary>
	public virtual double ModificationCoefficient {
		get {
			return modificationCoefficient;
		}
		set {
			modificationCoefficient = value;
		}
	}

	public virtual IComparer GetComparer() {
		return CreateComparer();
	}

	/// <summary>
	/// A 2x2 matrix that rotates or mirrors coordinates by multiples of 90°.
	/// </summary>
	public class TransformationMatrix {

		private DirectionVector[] columns;
		private DirectionVector[] rows;

		/// <summary>
		/// The values of the matrix, row by row.
		/// </summary>
		private readonly double[][] values;

		/// <summary>
		/// The inverse of this matrix.
		/// </summary>
		internal TransformationMatrix inverse;

		/// <summary>
		/// Internal constructor.
		/// </summary>
		/// <param name="m00">m<sub>0,0</sub></param>
		/// <param name="m01">m<sub>0,1</sub></param>
		/// <param name="m10">m<sub>1,0</sub></param>
		/// <param name="m11">m<sub>1,1</sub></param>
		internal TransformationMatrix(double m00, double m01, double m10, double m11) {
			// Stored row by row, so values[r][c] is m_rc.
			values = new double[2][];
			values[0] = new double[2];
			values[1] = new double[2];
			values[0][0] = m00;
			values[0][1] = m01;
			values[1][0] = m10;
			values[1][1] = m11;
			
			// Columns and rows are precomputed once because Multiply and DirectionVector.Transform
			// take dot products with them.
			DirectionVector[] columnVectors = new DirectionVector[2];
			columnVectors[0]=DirectionVector.Create(new double[] {values[0][0], values[1][0]});
			columnVectors[1]=DirectionVector.Create(new double[] {values[0][1], values[1][1]});
			this.columns = columnVectors;
			
			DirectionVector[] rowVectors = new DirectionVector[2];
			rowVectors[0]=DirectionVector.Create(values[0]);
			rowVectors[1]=DirectionVector.Create(values[1]);
			this.rows = rowVectors;
		}

		static TransformationMatrix() {
			// Static field initializers run before this body, so all eight matrices already exist
			// when they are added here.
			nQ matrices = new nx(10);
			matrices.Add(Identity);
			matrices.Add(Rotation90);
			matrices.Add(Rotation180);
			matrices.Add(Rotation270);
			matrices.Add(MirrorNorthSouth);
			matrices.Add(MirrorEastWest);
			matrices.Add(MirrorAntiDiagonal);
			matrices.Add(MirrorDiagonal);
			All = gP.V(matrices);
			// Inverses are wired here instead of computed. Rotations by 90° and 270° are each
			// other's inverse; every mirror, 180° and the identity are their own.
			Identity.inverse = Identity;
			Rotation90.inverse = Rotation270;
			Rotation270.inverse = Rotation90;
			Rotation180.inverse = Rotation180;
			MirrorNorthSouth.inverse = MirrorNorthSouth;
			MirrorEastWest.inverse = MirrorEastWest;
			MirrorAntiDiagonal.inverse = MirrorAntiDiagonal;
			MirrorDiagonal.inverse = MirrorDiagonal;
		}

		/// <summary>
		/// The matrix for identity.
		/// </summary>
		public static readonly TransformationMatrix Identity = new TargetOrientedElementsLayouter.TransformationMatrix(1, 0, 0, 1);
		/// <summary>
		/// The matrix for a rotation by 90°.
		/// </summary>
		public static readonly TransformationMatrix Rotation90 = new TargetOrientedElementsLayouter.TransformationMatrix(0, -1, 1, 0);
		/// <summary>
		/// The matrix for a rotation by 90° in the other direction.
		/// </summary>
		public static readonly TransformationMatrix Rotation270 = new TargetOrientedElementsLayouter.TransformationMatrix(0, 1, -1, 0);
		/// <summary>
		/// The matrix for the rotation of 180° that will not mirror in any way.
		/// </summary>
		public static readonly TransformationMatrix Rotation180 = new TargetOrientedElementsLayouter.TransformationMatrix(-1, 0, 0, -1);
		/// <summary>
		/// The matrix that only mirrors the y coordinate (north and south are exchanged).
		/// </summary>
		public static readonly TransformationMatrix MirrorNorthSouth = new TargetOrientedElementsLayouter.TransformationMatrix(1, 0, 0, -1);
		/// <summary>
		/// The matrix that only mirrors the x coordinate (east and west are exchanged).
		/// </summary>
		public static readonly TransformationMatrix MirrorEastWest = new TargetOrientedElementsLayouter.TransformationMatrix(-1, 0, 0, 1);
		/// <summary>
		/// The matrix that exchanges the coordinates.
		/// </summary>
		public static readonly TransformationMatrix MirrorDiagonal = new TargetOrientedElementsLayouter.TransformationMatrix(0, 1, 1, 0);
		/// <summary>
		/// The matrix that exchanges and negates the coordinates.
		/// </summary>
		public static readonly TransformationMatrix MirrorAntiDiagonal = new TargetOrientedElementsLayouter.TransformationMatrix(0, -1, -1, 0);

		/// <summary>
		/// Fixed set of the eight rotations and mirrors of a square; Find searches only these.
		/// </summary>
		public static readonly nQ All;

		public override string ToString() {
			System.Text.StringBuilder builder = new System.Text.StringBuilder ("Matrix:\n");
			for (int row = 0; row < values.Length; ++row) {
				double[] rowValues = values[row];
				builder.Append (row).Append (
					": "
				);
				for (int column = 0; column < rowValues.Length; ++column) {
					double value = rowValues[column];
					builder.Append (value);
					builder.Append (' ');
				}
				builder.Append ('\n');
			}
			return
				builder
.ToString (
				);
		}

		/// <summary>
		/// Exact double comparison is reliable here because all entries are -1, 0 or 1 and products
		/// of these matrices stay within that set.
		/// </summary>
		private static TransformationMatrix Find(double m00, double m01, double m10, double m11) {
			for (int k = 0; k < All.A; k++) {
				TransformationMatrix matrix = (TransformationMatrix)All.x(k);
				if (matrix.GetValue(0, 0) == m00 && matrix.GetValue(0, 1) == m01
					&& matrix.GetValue(1, 0) == m10 && matrix.GetValue(1, 1) == m11) {
					return matrix;
				}
			}
			// Thrown when the values match none of the eight predefined matrices.
			throw new System.ArgumentException(
				"No matrix found for the values " + m00 + " " + m01 + " "  + m10 + " "  + m11
			);
		}

		internal virtual double GetValue(int row, int column) {
			return values[row][column];
		}
		internal virtual DirectionVector GetRow(int index) {
			return rows[index];
		}
		internal virtual DirectionVector GetColumn(int index) {
			return columns[index];
		}

		/// <summary>
		/// Returns the predefined matrix that equals the product of this matrix and the provided one.
		/// </summary>
		/// <param name="other">the right-hand factor.</param>
		public virtual TransformationMatrix Multiply(TransformationMatrix other) {
			// Standard product this × other. Example: Rotation90 × Rotation90 = (-1,0,0,-1), which
			// Find returns as Rotation180.
			double m00 = this.GetRow(0).Dot(other.GetColumn(0));
			double m01 = this.GetRow(0).Dot(other.GetColumn(1));
			double m10 = this.GetRow(1).Dot(other.GetColumn(0));
			double m11 = this.GetRow(1).Dot(other.GetColumn(1));
			return Find(m00, m01, m10, m11);
		}

		/// <summary>
		/// Returns the inverse of this matrix.
		/// </summary>
		internal virtual TransformationMatrix GetInverse() {
			return inverse;
		}

		/// <summary>
		/// Compares two instances of  <c><code>Matrix</code></c> regarding their 4 components.
		/// </summary>
		/// <param name="other">the obj used for reference.</param>
		/// <returns>true iff all 4 component in this instance AND the provided are the same.</returns>
		public virtual bool EqualsMatrix(TransformationMatrix other) {
			return
				this.rows[0].Matches(other.rows[0]) && this.rows[1].Matches(other.rows[1])
			;
		}
	}

	/// <summary>
	/// A vector of coordinates; the cardinal directions and the zero vector are shared instances.
	/// </summary>
	internal sealed class DirectionVector {

		private readonly double[] components;
		/// <summary>
		/// NaN marks the sum as not yet computed; components are never changed after construction,
		/// so caching it is consistent.
		/// </summary>
		private double sum = double.NaN;

		private DirectionVector(double[] tuple) {
			this.components=tuple;
		}
		private DirectionVector(double x, double y) : this(new double[]{ x, y }) { }

		internal double Dot(DirectionVector other) {
			double val = 0;
			for (int index = 0; index < this.components.Length; index++) {
				double e=this.components[index];
				double k=other.GetComponent(index);
				val+=e*k;
			}
			return val;
		}
		
		internal double GetComponent(int dim) {
			return this.components[dim];
		}
		
		/// <summary>
		/// Row vector times matrix: x' = v·column0, y' = v·column1. The result goes through Create,
		/// so cardinal results come back as the shared instances.
		/// </summary>
		internal DirectionVector Transform(TransformationMatrix rotation) {
			double x11=this.Dot(rotation.GetColumn(0));
			double x12=this.Dot(rotation.GetColumn(1));
			return
				Create(x11, x12)
			;
		}

		/// <summary>
		/// Compares by component values, not by reference, so vectors created separately with equal
		/// components still match.
		/// </summary>
		public bool Matches(Object obj) {
			if (this == obj) {
				return true;
			}
			if (obj == null) {
				return false;
			}
			if (GetType() != obj.GetType()) {
				return false;
			}
			DirectionVector that = (DirectionVector)obj;
			return gF.p(this.components, that.components);
		}

		public override string ToString() {
			System.Text.StringBuilder builder=new System.Text.StringBuilder("Vector:\n");
			for (int i=0; i<this.components.Length; i++) {
				double f=this.components[i];
				builder
					.Append(f)
					.Append(' ');
			}
			if (this == North) {
				builder
					.Append("\n NORTH");
			}
			if (this == East) {
				builder
					.Append("\n EAST");
			}
			if (this == South) {
				builder
					.Append("\n SOUTH");
			}
			if (this == West) {
				builder
					.Append("\n WEST");
			}
			return
				builder.ToString();
		}

		internal DirectionVector Scale(double value) {
			double[] result=new double[this.components.Length];
			for (int index=0; index<this.components.Length; index++) {
				double c=this.components[index];
				result[index]=c*value;
			}
			return
				Create(result)
			;
		}

		/// <summary>
		/// Returns the sum over all elements of the vector.
		/// </summary>
		/// <returns>the sum over all elements of the vector.</returns>
		internal double Sum() {
			// lazy initialize
			if (double.IsNaN(sum)) {
				sum = 0;
				for (int k=0; k<components.Length; k++) {
					sum+=components[k];
				}
			}
			return
				sum
			;
		}

		/// <summary>
		/// Returns the index of a cardinal direction.
		/// </summary>
		/// <returns>the integer of the direction this instance refers to.</returns>
		internal int Index() {
			// Uses reference identity, which holds because Create returns the shared instance for
			// every cardinal vector; the order is North 0, East 1, South 2, West 3.
			if (this == North) {
				return 0;
			}
			if (this == East) {
				return 1;
			}
			if (this == South) {
				return 2;
			}
			if (this == West) {
				return 3;
			}
			throw new System.ArgumentException(
				"not a direction " + (this)
			);
		}

		internal static DirectionVector FromIndex(int value) {
			if (value == 0) {
				return North;
			}
			if (value == 1) {
				return East;
			}
			if (value == 2) {
				return South;
			}
			if (value == 3) {
				return West;
			}
			throw new System.ArgumentException(
				"Invalid direction " + value
			);
		}

		internal static DirectionVector Create(double[] values) {
			if (values.Length == 2) {
				return
					Create(values[0], values[1])
				;
			}
			return
				new DirectionVector(values)
			;
		}

		internal static DirectionVector Create(double x, double y) {
			// Returns shared instances for the zero and cardinal vectors so that reference checks
			// such as Index and ToString can recognize them.
			if (Zero.components[0] == x && Zero.components[1] == y) {
				return Zero;
			}
			if (North.components[0] == x && North.components[1] == y) {
				return North;
			}
			if (East.components[0] == x && East.components[1] == y) {
				return East;
			}
			if (South.components[0] == x && South.components[1] == y) {
				return South;
			}
			if (West.components[0] == x && West.components[1] == y) {
				return West;
			}
			return
				new DirectionVector(x, y)
			;
		}

		internal static DirectionVector Create(Ly location) {
			return Create(location.u, location.E);
		}

		// The 4 cardinal directions and one with the length of 0.
		internal static readonly DirectionVector North=new DirectionVector(0, -1);
		/// <summary>
		/// North is (0,-1) because y grows southward, as in screen coordinates.
		/// </summary>
		internal static readonly DirectionVector East=new DirectionVector(1, 0);
		internal static readonly DirectionVector South=new DirectionVector(0, 1);
		internal static readonly DirectionVector West=new DirectionVector(-1, 0);
		internal static readonly DirectionVector Zero =new DirectionVector(0, 0);
	}

	public abstract class Aligner {
		protected Aligner() {}

		protected abstract void Align(LocationHolder element, nQ holders, Lj bounds, double padding);

		internal void Apply(LocationHolder element, nQ holders, double padding) {
			Align(element, holders, GetBounds(holders), padding);
		}

		protected static Lj GetBounds(nQ elements) {
			// Starts the minima at Double.MaxValue with width and height 0, then grows the box
			// over all holders. An empty collection leaves the box at MaxValue with zero size.
			Lj.Ae bounds = new Lj.Ae(Double.MaxValue, Double.MaxValue, 0, 0);
			nU cursor = ((nP)elements).r();
			while (cursor.u) {
				LocationHolder element = (LocationHolder)cursor.m();
				double minX = element.GetMinX();
				if (minX < bounds.w) {
					bounds.y = bounds.w == Double.MaxValue ? 0 : bounds.y + bounds.w - minX;
					bounds.w = minX;
				}
				double minY = element.GetMinY();
				if (minY < bounds.A) {
					bounds.bw = bounds.A == Double.MaxValue ? 0 : bounds.bw + bounds.A - minY;
					bounds.A = minY;
				}
				double maxX = element.GetMaxX();
				// Width and height are stored relative to the minimum, so they are recomputed
				// against the current minimum each time.
				if (maxX > bounds.w + bounds.y) {
					bounds.y = maxX - bounds.w;
				}
				double maxY = element.GetMaxY();
				if (maxY > bounds.A + bounds.bw) {
					bounds.bw = maxY - bounds.A;
				}
			}
			return bounds;
		}

		public static readonly Aligner Origin = new OriginAligner();
		public static readonly Aligner Secondary = new SecondaryAligner();
		public static readonly Aligner InsetEnd = new InsetEndAligner();
		public static readonly Aligner InsetStart = new InsetStartAligner();
		public static readonly Aligner End = new EndAligner();
		public static readonly Aligner OutsideStart = new OutsideStartAligner();
		public static readonly Aligner Alternative = new AlternativeAligner();

		/// <summary>
		/// Secondary is not in this list.
		/// </summary>
		public static readonly Aligner[] All = new Aligner[] { Origin, Alternative, InsetEnd, End, OutsideStart, InsetStart };

		private sealed class OriginAligner : TargetOrientedElementsLayouter.Aligner {
			public OriginAligner() {}
			protected override void Align(LocationHolder element, nQ holders, Lj size, double padding) {
				// Shifts the element by the difference between its own t and the bounds' t.
				element.TranslateX(-element.GetSize().t + (size.t)
				);
			}
		}
		private sealed class SecondaryAligner : TargetOrientedElementsLayouter.Aligner {
			public SecondaryAligner() {}
		}
		private sealed class InsetEndAligner : TargetOrientedElementsLayouter.Aligner {
			public InsetEndAligner() {}
			protected override void Align(LocationHolder element, nQ holders, Lj size, double padding) {
				// Places the element's minimum x at bounds p minus its size E and the padding.
				element.TranslateX(-element.GetMinX() + size.p - element.GetSize().E-padding
				);
			}
		}
		private sealed class InsetStartAligner : TargetOrientedElementsLayouter.Aligner {
			public InsetStartAligner() {}
			protected override void Align(LocationHolder element, nQ holders, Lj size, double padding) {
				// Places the element's minimum x at bounds P plus the padding.
				element.TranslateX(-element.GetMinX() + (size.P+(padding))
				);
			}
		}
		private sealed class EndAligner : TargetOrientedElementsLayouter.Aligner {
			public EndAligner() {}
			protected override void Align(LocationHolder element, nQ holders, Lj size, double padding) {
				element.TranslateX(-element.GetMinX() + (size.p)
				);
			}
		}
		private sealed class OutsideStartAligner : TargetOrientedElementsLayouter.Aligner {
			public OutsideStartAligner() {}
			protected override void Align(LocationHolder element, nQ holders, Lj size, double padding) {
				// Places the element's minimum x at bounds P minus its size E.
				element.TranslateX(-element.GetMinX() + (size.P)-element.GetSize().E);
				
			}
		}
		private sealed class AlternativeAligner : TargetOrientedElementsLayouter.Aligner {
			public AlternativeAligner() {}
		}
	}
	}
}
