namespace zaldaNia.Layout
{
	using System;
	using System.Text;

	/// <summary>
	/// Describes the preferred placement of an edge label.
	/// <para>
	/// It consists of several parts:
	/// <ul>
	/// <li><em>placement along the edge</em>: at the source, at the center, at the target or near one of the ports</li>
	/// <li><em>side</em> of the edge: left of it, on it, or right of it</li>
	/// <li><em>angle</em> at which the label should be placed, absolute or relative to the edge</li>
	/// <li><em>distance</em> between the label and the edge</li>
	/// </ul>
	/// </para>
	/// </summary>
	public class PreferredPlacementDescriptor
	{
		/// <summary>
		/// the preferred placement along the edge
		/// </summary>
		sbyte placeAlongEdge;
		/// <summary>
		/// the preferred side of the edge
		/// </summary>
		sbyte sideOfEdge;
		/// <summary>
		/// what the preferred side refers to
		/// </summary>
		sbyte sideReference;
		/// <summary>
		/// angle in radians, normalized to the interval [0, 2*PI)
		/// </summary>
		double angle;
		/// <summary>
		/// what the preferred angle refers to
		/// </summary>
		sbyte angleReference;
		/// <summary>
		/// the rotation of the angle if the label is placed on the right side
		/// </summary>
		sbyte angleRotationOnRightSide;
		/// <summary>
		/// the offset of the angle if the label is placed on the right side
		/// </summary>
		sbyte angleOffsetOnRightSide;

		/// <summary>
		/// the preferred distance between label and edge, -1 if not specified
		/// </summary>
		double distance;

		/// <summary>
		/// The low five bits (1 to 16) hold the placement along the edge; AnyPlacementAlongEdge is
		/// their union, 31 = 0x1F.
		/// </summary>
		private const sbyte AtSourceFlag = 1;
		private const sbyte AtTargetFlag = 2;
		private const sbyte AtCenterFlag = 4;
		private const sbyte AtSourcePortFlag = 8;
		private const sbyte AtTargetPortFlag = 16;
		private const sbyte AnyPlacementAlongEdge = 31;
		/// <summary>
		/// The high three bits hold the side of the edge. As an sbyte, 0x80 is -128, and the union
		/// 32|64|-128 is -32, which equals ~0x1F.
		/// </summary>
		private const sbyte OnEdgeFlag = 32;
		private const sbyte LeftOfEdgeFlag = 64;
		private const sbyte RightOfEdgeFlag = -128;
		private const sbyte AnySideOfEdge = -32;

		/// <summary>
		/// shared instances, frozen on creation.  Should not be modified (e.g. by setters)
		/// </summary>
		private static readonly PreferredPlacementDescriptor[] SharedInstances = new PreferredPlacementDescriptor[256];

		/// <summary>
		/// creates a new instance that prefers a placement at the center of the edge and on the edge
		/// </summary>
		public PreferredPlacementDescriptor()
		{
			// With the defaults, the label goes at the center and on the edge, at absolute angle
			// 0, and no distance is set.
			this.placeAlongEdge = AtCenterFlag;
			this.sideOfEdge = OnEdgeFlag;
			this.sideReference = (sbyte) LabelSideReferences.RelativeToEdgeFlow;
			this.angle = 0;
			this.angleReference = (sbyte)LabelAngleReferences.Absolute;
			this.angleRotationOnRightSide = (sbyte) LabelAngleOnRightSideRotations.Clockwise;
			this.angleOffsetOnRightSide = (sbyte) LabelAngleOnRightSideOffsets.None;
			this.distance = -1;
		}

		/// <summary>
		/// copy constructor
		/// </summary>
		/// <param name="descriptor"> the descriptor to copy </param>
		public PreferredPlacementDescriptor(PreferredPlacementDescriptor descriptor)
		{
			this.placeAlongEdge = descriptor.placeAlongEdge;
			this.sideOfEdge = descriptor.sideOfEdge;
			this.sideReference = descriptor.sideReference;
			this.angle = descriptor.angle;
			this.angleReference = descriptor.angleReference;
			this.angleRotationOnRightSide = descriptor.angleRotationOnRightSide;
			this.angleOffsetOnRightSide = descriptor.angleOffsetOnRightSide;
			this.distance = descriptor.distance;
		}

		/// <summary>
		/// the preferred placement along the edge; only the flags for the placement along the edge are kept
		/// </summary>
		public virtual LabelPlacements PlaceAlongEdge
		{
			get
			{
				return (LabelPlacements) this.placeAlongEdge;
			}
			set
			{
				CheckImmutable();
				// Placement bits are kept and side bits are dropped, so one combined
				// LabelPlacements value can be passed to both setters.
				this.placeAlongEdge = (sbyte)((sbyte)value & 0x1F);
			}
		}

		/// <summary>
		/// the preferred side of the edge; only the flags for the side of the edge are kept
		/// </summary>
		public virtual LabelPlacements SideOfEdge
		{
			get
			{
				return (LabelPlacements) this.sideOfEdge;
			}
			set
			{
				CheckImmutable();
				// ~0x1F keeps bits 5 to 7 only. Because of sign extension, -128 survives the mask
				// as -128.
				this.sideOfEdge = (sbyte)((sbyte)value & ~0x1F);
			}
		}


		/// <summary>
		/// what the preferred side refers to
		/// </summary>
		/// <exception cref="ArgumentException"> if the value holds no valid reference </exception>
		public virtual LabelSideReferences SideReference
		{
			get
			{
				return (LabelSideReferences) this.sideReference;
			}
			set
			{
				CheckImmutable();
				// Only the low three bits count. A value with none of them set is rejected, and
				// the field keeps its old value.
				sbyte res = (sbyte)((sbyte)value & 7);
				if (res == 0)
				{
					throw new ArgumentException(Convert.ToString((sbyte) value));
				}
				this.sideReference = res;
			}
		}


		/// <returns> the desired angle for the label - in radians. These are limited to the interval <c>[0, 2*PI)</c>
		/// If one wishes to set an absolute angle from a degree value, one should use <c>angleRad = angleDegrees*Math.PI/180.0</c> </returns>
		public virtual double Angle
		{
			get
			{
				return angle;
			}
			set
			{
				CheckImmutable();
				// The angle is stored normalized, so Equals and GetHashCode treat 2*PI and 0 as
				// the same angle.
				angle = Normalize(value);
			}
		}

		private static double Normalize(double r)
		{
#pragma warning disable 612
#pragma warning disable 618
			// Math.Floor maps negative input into range too: -PI/2 gives -PI/2 - 2*PI*(-1) =
			// 3*PI/2.
			return r - 2*Math.PI*Math.Floor(r/(2*Math.PI));
#pragma warning restore 618
#pragma warning restore 612
		}

		/// <summary>
		/// what the preferred angle refers to
		/// </summary>
		/// <exception cref="ArgumentException"> if the value holds no valid reference </exception>
		public virtual LabelAngleReferences AngleReference
		{
			get
			{
				return (LabelAngleReferences) this.angleReference;
			}
			set
			{
				CheckImmutable();
				// Only the low two bits count, and zero is rejected. The same rule applies to the
				// two right-side setters below.
				sbyte res = (sbyte)((sbyte)value & 3);
				if (res == 0)
				{
					throw new ArgumentException(Convert.ToString((sbyte) value));
				}
				this.angleReference = res;
			}
		}


		/// <summary>
		/// the rotation of the angle if the label is placed on the right side of the edge
		/// </summary>
		/// <exception cref="ArgumentException"> if the value holds no valid rotation </exception>
		public virtual LabelAngleOnRightSideRotations AngleRotationOnRightSide
		{
			get
			{
				return (LabelAngleOnRightSideRotations) this.angleRotationOnRightSide;
			}
			set
			{
				CheckImmutable();
				sbyte res =(sbyte)((sbyte)value & 3);
				if (res == 0)
				{
					throw new ArgumentException(Convert.ToString((sbyte) value));
				}
				this.angleRotationOnRightSide = res;
			}
		}


		/// <summary>
		/// the offset of the angle if the label is placed on the right side of the edge
		/// </summary>
		/// <exception cref="ArgumentException"> if the value holds no valid offset </exception>
		public virtual LabelAngleOnRightSideOffsets AngleOffsetOnRightSide
		{
			get
			{
				return (LabelAngleOnRightSideOffsets) this.angleOffsetOnRightSide;
			}
			set
			{
				CheckImmutable();
				sbyte res = (sbyte)((sbyte)value & 3);
				if (res == 0)
				{
					throw new ArgumentException(Convert.ToString((sbyte) value));
				}
				this.angleOffsetOnRightSide = res;

			}
		}


		/// <summary>
		/// the preferred distance between the label and the edge
		/// </summary>
		/// <exception cref="ArgumentException"> if the value is infinite or NaN </exception>
		public virtual double DistanceToEdge
		{
			get
			{
				return distance;
			}
			set
			{
				// The value is checked before the frozen check, so a non-finite value throws
				// ArgumentException even on a frozen instance. A negative value other than -1 is
				// accepted.
				if (double.IsInfinity(value) || double.IsNaN(value))
				{
					throw new ArgumentException(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
				}
				CheckImmutable();
				this.distance = value;
			}
		}


		private sbyte GetPlacementSource()
		{
			// A stored placement of 0 means no preference, and it is read as all five placements
			// being allowed.
			sbyte try_place_along_edge = (sbyte) PlaceAlongEdge;

			if (try_place_along_edge == (sbyte) LabelPlacements.Anywhere)
			{
				try_place_along_edge = AnyPlacementAlongEdge;
			}
			return try_place_along_edge;
		}

		/// <returns> whether a label should placed at the node at the source port </returns>
		public virtual bool IsAtSource
		{
			get
			{
				return ((this.GetPlacementSource() & AtSourceFlag) != 0);
			}
		}

		/// <returns> whether a label should placed in the middle of the edge </returns>
		public virtual bool IsAtCenter
		{
			get
			{
				return ((this.GetPlacementSource() & AtCenterFlag) != 0);
			}
		}

		/// <returns> whether a label should placed at the node at the target port </returns>
		public virtual bool IsAtTarget
		{
			get
			{
				return ((this.GetPlacementSource() & AtTargetFlag) != 0);
			}
		}

		/// <returns> whether a label should placed near the port at the source node (if possible) </returns>
		public virtual bool IsAtSourcePort
		{
			get
			{
				return ((this.GetPlacementSource() & AtSourcePortFlag) != 0);
			}
		}

		/// <returns> whether a label should placed near the port at the target node (if possible) </returns>
		public virtual bool IsAtTargetPort
		{
			get
			{
				return ((this.GetPlacementSource() & AtTargetPortFlag) != 0);
			}
		}

		private sbyte GetSideSource()
		{
			// A side of 0 is read the same way, as any side (-32).
			sbyte result = (sbyte) SideOfEdge;

			if (result == (sbyte) LabelPlacements.Anywhere)
			{
				result = AnySideOfEdge;
			}
			return result;
		}

		/// <returns> whether a label should be placed left of the edge (considering flow) </returns>
		public virtual bool IsLeftOfEdge
		{
			get
			{
				return ((this.GetSideSource() & LeftOfEdgeFlag) != 0);
			}
		}

		/// <returns> whether a label should be placed on the edge </returns>
		public virtual bool IsOnEdge
		{
			get
			{
				return ((this.GetSideSource() & OnEdgeFlag) != 0);
			}
		}

		/// <returns> whether a label should be placed right of the edge (considering flow) </returns>
		public virtual bool IsRightOfEdge
		{
			get
			{
				return ((this.GetSideSource() & RightOfEdgeFlag) != 0);
			}
		}

		/// <returns> whether the preferred angle is an absolute angle </returns>
		public virtual bool IsAngleAbsolute
		{
			get
			{
				return (AngleReference & LabelAngleReferences.Absolute) != 0;
			}
		}

		/// <returns> whether the preferred angle is relative to the edge direction </returns>
		public virtual bool IsAngleRelativeToEdgeFlow
		{
			get
			{
				return (AngleReference & LabelAngleReferences.RelativeToEdgeFlow) != 0;
			}
		}

		/// <returns> whether the label should be rotated clockwise by <code>Angle</code> on <code>RightOfEdge</code>, or <code>false</code> otherwise </returns>
		public virtual bool IsAngleOnRightSideCoRotating
		{
			get
			{
				return (AngleRotationOnRightSide & LabelAngleOnRightSideRotations.Clockwise) != 0;
			}
		}

		/// <returns> whether the label should be rotated counter-clockwise by <code>Angle</code> on <code>RightOfEdge</code>, or <code>false</code> otherwise </returns>
		public virtual bool IsAngleOnRightSideCounterRotating
		{
			get
			{
				return (AngleRotationOnRightSide & LabelAngleOnRightSideRotations.CounterClockwise) != 0;
			}
		}

		/// <returns> whether there should not be an offset after rotating the label on <code>RightOfEdge</code>, or <code>false</code> otherwise </returns>
		public virtual bool IsAngleOffsetOnRightSideZero
		{
			get
			{
				// None and Semi are separate bits, so both of these tests read the stored field
				// without any fallback.
				return (AngleOffsetOnRightSide & LabelAngleOnRightSideOffsets.None) != 0;
			}
		}

		/// <returns> whether there should be a 180 degree offset after rotating the label on <code>RightOfEdge</code>, or <code>false</code> otherwise </returns>
		public virtual bool IsAngleOffsetOnRightSide180
		{
			get
			{
				return (AngleOffsetOnRightSide & LabelAngleOnRightSideOffsets.Semi) != 0;
			}
		}

		/// <returns> whether the <code>LeftOfEdge</code>/<code>RightOfEdge</code> preferences should be regarded relative to the edge flow direction </returns>
		public virtual bool IsSideRelativeToEdgeFlow
		{
			get
			{
				return (SideReference & LabelSideReferences.RelativeToEdgeFlow) != 0;
			}
		}

		/// <returns> whether the side preferences are absolute with left in the north </returns>
		public virtual bool IsSideAbsoluteWithLeftInNorth
		{
			get
			{
				return (SideReference & LabelSideReferences.AbsoluteWithLeftInNorth) != 0;
			}
		}

		/// <returns> whether the side preferences are absolute with right in the north </returns>
		public virtual bool IsSideAbsoluteWithRightInNorth
		{
			get
			{
				return (SideReference & LabelSideReferences.AbsoluteWithRightInNorth) != 0;
			}
		}

		public override string ToString()
		{
			StringBuilder buf = new StringBuilder();
			buf.Append("placement=");
			// ToString prints the raw fields, so 0 appears as "anywhere" rather than as the
			// expanded set of flags.
			AppendPlacement(buf, (sbyte) PlaceAlongEdge);
			buf.Append(", side=");
			AppendSide(buf, (sbyte) SideOfEdge);
			buf.Append(", sideReference=");
			AppendSideReference(buf, (sbyte) SideReference);
			buf.Append(", angle=");
			buf.Append(Angle);
			buf.Append(", angleReference=");
			AppendAngleReference(buf, (sbyte) AngleReference);
			buf.Append(", angleRotation=");
			AppendRotationOnRightSide(buf, (sbyte) AngleRotationOnRightSide);
			buf.Append(", angleOffset=");
			AppendOientationOnRightSide(buf, (sbyte) AngleOffsetOnRightSide);
			buf.Append(", distance=");
			buf.Append(DistanceToEdge);
			return buf.ToString();
		}

		public override bool Equals(object other)
		{
			// The type test is exact, so a subclass instance is never equal to a base instance,
			// even when all fields match.
			if (this == other)
			{
				return true;
			}
			if ((other != null) && (this.GetType() == other.GetType()))
			{
				PreferredPlacementDescriptor descriptor = (PreferredPlacementDescriptor) other;
				// Doubles go through CompareDoubles instead of ==. The frozen flag is not
				// compared, so frozen and unfrozen copies can be equal.
				if (CompareDoubles(descriptor.angle, this.angle) != 0)
				{
					return false;
				}
				if (descriptor.angleOffsetOnRightSide != this.angleOffsetOnRightSide)
				{
					return false;
				}
				if (descriptor.angleReference != this.angleReference)
				{
					return false;
				}
				if (descriptor.angleRotationOnRightSide != this.angleRotationOnRightSide)
				{
					return false;
				}
				if (CompareDoubles(descriptor.distance, this.distance) != 0)
				{
					return false;
				}
				if (descriptor.placeAlongEdge != this.placeAlongEdge)
				{
					return false;
				}
				if (descriptor.sideOfEdge != this.sideOfEdge)
				{
					return false;
				}
				if (descriptor.sideReference != this.sideReference)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			int result = placeAlongEdge;
			result = 31 * result + (int)sideOfEdge;
			result = 31 * result + (int)sideReference;
			// Both 0.0 and -0.0 map to 0, so values that compare equal to zero hash the same.
			long temp = (0.0d.CompareTo(angle) != 0) ? LangSupport.DoubleToLongBits(angle) : 0L;
			// This folds the 64-bit pattern into 32 bits by XORing the high half into the low
			// half.
			result = 31 * result + (int)(temp ^ ((long)((ulong)temp >> 32)));
			result = 31 * result + (int)angleReference;
			result = 31 * result + (int)angleRotationOnRightSide;
			result = 31 * result + (int)angleOffsetOnRightSide;
			temp = (0.0d.CompareTo(distance) != 0) ? LangSupport.DoubleToLongBits(distance) : 0L;
			result = 31 * result + (int)(temp ^ ((long)((ulong)temp >> 32)));
			return result;
		}

		private void AppendPlacement(StringBuilder stringBuilder, sbyte placement)
		{
			if (placement == 0)
			{
				stringBuilder.Append("anywhere");
			}
			else
			{
				if ((placement & AtSourcePortFlag) != 0)
				{
					Cat(stringBuilder, "source_port");
				}
				if ((placement & AtSourceFlag) != 0)
				{
					Cat(stringBuilder, "source");
				}
				if ((placement & AtCenterFlag) != 0)
				{
					Cat(stringBuilder, "center");
				}
				if ((placement & AtTargetFlag) != 0)
				{
					Cat(stringBuilder, "target");
				}
				if ((placement & AtTargetPortFlag) != 0)
				{
					Cat(stringBuilder, "target_port");
				}
			}
		}

		private void AppendSide(StringBuilder stringBuilder, sbyte side)
		{
			if (side == 0)
			{
				stringBuilder.Append("anywhere");
			}
			else
			{
				if ((side & LeftOfEdgeFlag) != 0)
				{
					Cat(stringBuilder, "left");
				}
				if ((side & OnEdgeFlag) != 0)
				{
					Cat(stringBuilder, "onEdge");
				}
				if ((side & RightOfEdgeFlag) != 0)
				{
					Cat(stringBuilder, "right");
				}
			}
		}

		private void AppendSideReference(StringBuilder stringBuilder, sbyte reference)
		{
			// Only the AbsoluteWithLeftInNorth bit is printed. With any other reference, nothing
			// is appended.
			if ((reference & (sbyte) LabelSideReferences.AbsoluteWithLeftInNorth) != 0)
			{
				Cat(stringBuilder, "absolute_left_in_north");
			}
		}

		private void AppendAngleReference(StringBuilder stringBuilder, sbyte reference)
		{
			if ((reference & (sbyte) LabelAngleReferences.Absolute) != 0)
			{
				Cat(stringBuilder, "absolute");
			}
			if ((reference & (sbyte) LabelAngleReferences.RelativeToEdgeFlow) != 0)
			{
				Cat(stringBuilder, "relative_to_edge_flow");
			}
		}

		private void AppendRotationOnRightSide(StringBuilder stringBuilder, sbyte rotation)
		{
			if ((rotation & (sbyte) LabelAngleOnRightSideRotations.Clockwise) != 0)
			{
				Cat(stringBuilder, "co");
			}
			if ((rotation & (sbyte) LabelAngleOnRightSideRotations.CounterClockwise) != 0)
			{
				Cat(stringBuilder, "counter");
			}
		}

		private void AppendOientationOnRightSide(StringBuilder stringBuilder, sbyte orientation)
		{
			if ((orientation & (sbyte) LabelAngleOnRightSideOffsets.None) != 0)
			{
				Cat(stringBuilder, "0");
			}
			if ((orientation & (sbyte) LabelAngleOnRightSideOffsets.Semi) != 0)
			{
				Cat(stringBuilder, "180");
			}
		}

		private void Cat(StringBuilder stringBuilder, string str)
		{
			// A '|' goes only between flags of the same field. Right after '=', the first flag is
			// appended directly.
			if (stringBuilder.Length != 0 && stringBuilder[stringBuilder.Length - 1] != '=')
			{
				stringBuilder.Append('|');
			}
			stringBuilder.Append(str);
		}

		public virtual bool IsFrozen()
		{
			return frozen;
		}

		public virtual void Freeze()
		{
			this.frozen = true;
		}

		private void CheckImmutable()
		{
			if (IsFrozen())
			{
				throw new InvalidOperationException("Immutable instance!");
			}
		}


		/// <summary>
		/// Provides access to shared, frozen instances for the given placement.  readonly!
		/// </summary>
		public static PreferredPlacementDescriptor NewSharedInstance(LabelPlacements placement)
		{
			// The lock makes the first creation for each placement happen once, so every caller
			// gets the same instance.
			lock(PreferredPlacementDescriptor.SharedInstances)
			{
				// & 0xFF maps the signed byte onto 0..255. For example, RightOfEdge (-128) uses
				// slot 128.
				int index = (sbyte) placement & 0xFF;
				PreferredPlacementDescriptor inst = SharedInstances[index];

				if (inst == null)
				{
					inst = NewSharedInstanceCore((sbyte) placement);
					SharedInstances[index] = inst;
				}
				return inst;
			}
		}

		/// <summary>
		/// The setters run before Freeze, because they throw once the instance is frozen. The other
		/// fields keep their constructor defaults.
		/// </summary>
		private static PreferredPlacementDescriptor NewSharedInstanceCore(sbyte placement)
		{
			PreferredPlacementDescriptor descriptor = new PreferredPlacementDescriptor();
			descriptor.PlaceAlongEdge = (LabelPlacements) (placement & 0x1F);
			descriptor.SideOfEdge = (LabelPlacements) (placement & ~0x1F);
			descriptor.Freeze();
			return descriptor;
		}
		/// <summary>
		/// This flag is not copied by the copy constructor, so a copy of a shared instance can be
		/// changed.
		/// </summary>
		private bool frozen;

		internal static int CompareDoubles(double d1 , double d2)
		{
			return ArrayUtilities.CompareDoubles(d1, d2);
		}
	}
}
