/*
 * Wraps a shape in a transformed copy, so that a layout can move and constrain it without changing
 * the original until the changes are committed. The constructor builds the copy from the original
 * through the direction's D(). Translations, border reads and anchor operations then act on the
 * copy only. ZJ writes the copy back to the original through the same direction. The constraint
 * methods measure the gap between one of four borders and an anchor, subtract a wanted distance
 * and translate by the result, and joining folds another matrix's copy into this one and commits
 * both.
 */
namespace A
{
	/// <summary>
	/// Modification matrix for modifying a shape
	/// in a lazy and chained fashion.
	/// </summary>
    public class DQP
	{
		/// <summary>
		/// Stays unchanged until ZJ writes the modified copy back into it; XJ hands it out.
		/// </summary>
		private HQP.OQP originalShape; // the original shape
		/// <summary>
		/// Passed to the shape both when the copy is made and when it is committed, so the same
		/// direction is used in each step.
		/// </summary>
		private EBP.KBP direction;
		/// <summary>
		/// Every read, translation and constraint works on this copy.
		/// </summary>
		private HQP.OQP modifiedShape; // the modified shape

		protected DQP ()
		{
		}

		/// <summary>
		/// Instantiates a new instance. </summary>
		/// <param name="direction"> the direction of the layout. Must not be null. </param>
		/// <param name="shape"> the shape to be modified in a lazy and chained fashion.
		/// The specified shape must not be null. </param>
		/// <exception cref="System.ArgumentNullException"> if one of the arguments was null </exception>
		internal DQP(EBP.KBP direction, HQP.OQP shape)
		{
			if(shape == null)
			{
				throw new System.ArgumentNullException("originalShape was null");
			}
			if(direction == null)
			{
				throw new System.ArgumentNullException("modificationMatrix was null");
			}
			originalShape = shape;
			this.direction = direction;
			// The copy is cast back to OQP, so the constructor throws InvalidCastException if YJ
			// returns any other type.
			modifiedShape = (HQP.OQP) shape.YJ(direction.D());
		}

		internal virtual void P(double dx, double dy)
		{
			modifiedShape.D(dx, dy);
		}

		internal virtual void O(double first, double second, double third, double fourth)
		{
			modifiedShape.VJ(first, second, third, fourth);
		}

		internal virtual void H(double first, double second, double third, double fourth)
		{
			modifiedShape.PJ(first, second, third, fourth);
		}

		internal virtual JQ L(int index)
		{
			return modifiedShape.ZJ(index);
		}

		internal virtual OA Z()
		{
			return modifiedShape.M;
		}

		internal virtual double U()
		{
			return modifiedShape.F;
		}

		internal virtual double S()
		{
			return modifiedShape.T;
		}

		internal virtual double Q()
		{
			return modifiedShape.XJ;
		}

		internal virtual double K()
		{
			// Midpoint of the CJ and HJ values; for example, CJ 10 and HJ 30 give 20. G does the
			// same for XJ and LJ.
			return (modifiedShape.CJ + modifiedShape.HJ) * 0.5;
		}

		internal virtual double G()
		{
			return (modifiedShape.XJ + modifiedShape.LJ) * 0.5;
		}

		internal virtual double M()
		{
			return modifiedShape.CJ;
		}

		internal virtual double F()
		{
			return modifiedShape.HJ;
		}

		internal virtual double T()
		{
			return modifiedShape.LJ;
		}

		internal virtual double R()
		{
			return modifiedShape.SJ;
		}

		internal virtual double D()
		{
			return modifiedShape.BJ;
		}

		/// <summary>
		/// Resets this modification matrix.
		/// </summary>
		internal virtual void W()
		{
			modifiedShape.R();
		}

		internal virtual double M (double offset)
		{
			// M and Q add the offset, while F and T subtract it; for example, F() of 50 with an
			// offset of 5 gives 45.
			return M() + offset;
		}

		internal virtual double Q (double offset)
		{
			return Q() + offset;
		}

		internal virtual double F(double offset)
		{
			return F() - offset;
		}

		internal virtual double T(double offset)
		{
			return T() - offset;
		}

		/// <summary>
		/// Joins the specified modification matrix with this
		/// modification matrix.
		/// </summary>
		internal virtual void IJ(DQP other)
		{
			// Merges the other copy into this one, then commits both, so the other matrix's
			// original shape also takes any changes made to its copy.
			modifiedShape.OJ(other.modifiedShape);
			ZJ();
			other.ZJ();
		}

		internal virtual void JJ(double dx)
		{
			LJ(dx);
		}

		/// <summary>
		/// VJ and HJ negate their argument before delegating, so VJ(5) translates by (0, -5) and
		/// HJ(5) by (-5, 0); OJ, PJ, JJ and LJ keep the sign.
		/// </summary>
		internal virtual void VJ(double dy)
		{
			PJ(-dy);
		}

		internal virtual void PJ(double dy)
		{
			CJ(0.0, dy);
		}

		internal virtual void OJ(double dy)
		{
			PJ(dy);
		}

		internal virtual void HJ(double dx)
		{
			LJ(-dx);
		}

		internal virtual void LJ(double dx)
		{
			CJ(dx, 0.0);
		}

		/// <summary>
		/// Translates the modification matrix.
		/// </summary>
		internal virtual void CJ(double dx, double dy)
		{
			modifiedShape.UJ(dx, dy);
		}

		/// <summary>
		/// Returns the original shape that has been used to initialize
		/// this modification matrix.
		/// </summary>
		internal virtual HQP.OQP XJ()
		{
			return originalShape;
		}

		/// <summary>
		/// Bears any modification to the original shape. </summary>
		internal virtual void ZJ()
		{
			modifiedShape.QJ(originalShape, direction);
		}

		internal virtual EBP.GBP UJ(JQ anchor, double distance)
		{
			return ApplyConstraint(EBP.GBP.V, anchor, distance, false);
		}

		internal virtual EBP.GBP SJ(JQ anchor, double distance)
		{
			return ApplyConstraint(EBP.GBP.cho, anchor, distance, false);
		}

		internal virtual EBP.GBP BJ(JQ anchor, double distance)
		{
			return ApplyConstraint(EBP.GBP.P, anchor, distance, false);
		}

		internal virtual EBP.GBP YJ(JQ anchor, double distance)
		{
			return YJ(anchor, distance, false);
		}

		internal virtual EBP.GBP UJ(JQ anchor)
		{
			return ApplyConstraint(EBP.GBP.V, anchor, 0, false);
		}

		internal virtual EBP.GBP SJ(JQ anchor)
		{
			return ApplyConstraint(EBP.GBP.cho, anchor, 0, false);
		}

		internal virtual EBP.GBP BJ(JQ anchor)
		{
			return ApplyConstraint(EBP.GBP.P, anchor, 0, false);
		}

		internal virtual EBP.GBP YJ(JQ anchor)
		{
			return YJ(anchor, 0, false);
		}

		internal virtual EBP.GBP YJ(JQ anchor, double distance, bool rejectNegative)
		{
			return ApplyConstraint(EBP.GBP.chn, anchor, distance, rejectNegative);
		}

		private EBP.GBP ApplyConstraint(EBP.GBP constraint, JQ anchor, double distance, bool rejectNegative)
		{
			EBP.GBP result = ComputeConstraint(constraint, anchor, distance, rejectNegative);
			// The returned vector is exactly the translation applied, so callers can read back how
			// far the matrix moved.
			CJ(result.J(0), result.J(1));
			return result;
		}

		private EBP.GBP ComputeConstraint(EBP.GBP constraint, JQ anchor, double distance, bool rejectNegative)
		{
			// For example, a measured gap of 12 and a distance of 5 give a difference of 7, and
			// constraint.I(7) yields the vector whose components J(0) and J(1) go to CJ.
			double difference = QJ(constraint, anchor) - distance;
			// With rejectNegative, a shape already closer than distance gets GBP.O, which then
			// goes to CJ instead of the negative difference; every caller except the
			// three-argument YJ passes false.
			if(rejectNegative && difference < 0.0)
			{
				return EBP.GBP.O;
			}
			return constraint.I(difference);
		}

		internal virtual double QJ(EBP.GBP constraint, JQ anchor)
		{
			// The sign of constraint.I() picks whose YJ does the measuring: for a negative value
			// the anchor measures the border, and otherwise the border measures the anchor.
			if(constraint.I() < 0.0)
			{
				return anchor.YJ(L(constraint));
			}
			else
			{
				return L(constraint).YJ(anchor);
			}
		}

		internal virtual double QJ(int index, JQ anchor)
		{
			return QJ(EBP.GBP.I(index), anchor);
		}

		internal virtual JQ L(EBP.GBP constraint)
		{
			// Maps chn, cho and V to border indices 0, 1 and 2; every other constraint, P
			// included, falls through to 3.
			if(constraint.Equals(EBP.GBP.chn))
			{
				return L(0);
			}
			else if (constraint.Equals(EBP.GBP.cho))
			{
				return L(1);
			}
			else if (constraint.Equals(EBP.GBP.V))
			{
				return L(2);
			}
			else
			{
				return L(3);
			}
		}

		internal virtual JQ AJ(JQ anchor)
		{
			return ConvertAnchor(EBP.GBP.cho, anchor);
		}

		internal virtual JQ KJ(JQ anchor)
		{
			return ConvertAnchor(EBP.GBP.V, anchor);
		}

		internal virtual JQ GJ(JQ anchor)
		{
			return ConvertAnchor(EBP.GBP.P, anchor);
		}

		internal virtual JQ EJ(JQ anchor)
		{
			return ConvertAnchor(EBP.GBP.chn, anchor);
		}

		private JQ ConvertAnchor(EBP.GBP constraint, JQ anchor)
		{
			// Changes the caller's anchor with this matrix's border and returns that same object;
			// MergeAnchor below does the reverse and changes the border with the anchor.
			JQ modifiedAnchor = L(constraint);
			if(constraint.I() < 0.0)
			{
				anchor.JJ(modifiedAnchor);
			}
			else
			{
				anchor.IJ(modifiedAnchor);
			}
			return anchor;
		}

		internal virtual void MJ(JQ anchor)
		{
			MergeAnchor(EBP.GBP.cho, anchor);
		}

		internal virtual void FJ(JQ anchor)
		{
			MergeAnchor(EBP.GBP.V, anchor);
		}

		internal virtual void TJ(JQ anchor)
		{
			MergeAnchor(EBP.GBP.P, anchor);
		}

		internal virtual void NJ(JQ anchor)
		{
			MergeAnchor(EBP.GBP.chn, anchor);
		}

		private void MergeAnchor(EBP.GBP constraint, JQ anchor)
		{
			JQ modifiedAnchor = L(constraint);
			if(constraint.I() < 0.0)
			{
				modifiedAnchor.JJ(anchor);
			}
			else
			{
				modifiedAnchor.IJ(anchor);
			}
		}

		internal virtual void IJ(OF matrices)
		{
			LG cursor = matrices.MJ();
			while (cursor.U)
			{
				// Each element is cast to DQP, so any other element type throws
				// InvalidCastException.
				DQP matrix = (DQP) cursor.S();
				IJ(matrix);
			}
		}

		internal virtual OA RJ()
		{
			return modifiedShape.G;
		}

		internal virtual void DJ(double x, double y)
		{
			// Moves the copy so that R() and D() land on x and y; for example, R 3, D 4 and a
			// target of (10, 10) translate by (7, 6).
			CJ(x - R(), y - D());
		}

		internal virtual void WJ(JQ anchor)
		{
			// WJ merges the anchor into borders 1 and 3, and IV merges it into borders 2 and 0.
			MJ(anchor);
			TJ(anchor);
		}

		internal virtual void IV(JQ anchor)
		{
			FJ(anchor);
			NJ(anchor);
		}

		internal virtual double JV()
		{
			// Difference of XJ and LJ; PV gives the difference of CJ and HJ.
			return Q() - T();
		}

		internal virtual EBP.KBP VV()
		{
			return direction;
		}

		internal virtual double PV()
		{
			return M() - F();
		}
	}
}
