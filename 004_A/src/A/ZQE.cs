/*
 * Edge label model with nine positions (bits 1 to 256). Each position pairs one of three direction
 * codes (2, 1, 0) with the first segment at ratio 0, the longest segment at 0.5, or the last
 * segment at 1. O computes a JQE candidate for each bit set in the mask, marking 64, 128 and 256
 * as preferred, and G maps existing bounds back to the parameter LVS.S picks. U finds the segment
 * and direction, asks the YHE helper for a placement, pushes it out by the distance, and lets the
 * helper produce the final box. The constructor picks the helper's mode from the TME value.
 */
using System;
namespace A
{
	public class ZQE : IQE
	{
		private const double MinRatio = 0.0;
		private const double MaxRatio = 1.0;
		private const double CenterRatio = 0.5;
		private YHE layoutHelper;

		public ZQE() : this(TME.M)
		{
		}

		/// <summary>
		/// The initial 63 is always replaced, since every constructor ends in the one that assigns
		/// the mode.
		/// </summary>
		private int modelMask = 63;
		internal static readonly int?[] T = new int?[]{1, 2, 4, 8, 16, 32, 64, 128, 256};
		private double distance = 2.0;
		private static readonly object Parameter128 = 128;
		private static readonly object Parameter64 = 64;
		private static readonly object Parameter16 = 16;
		private static readonly object Parameter8 = 8;
		public ZQE(TME mode)
		{
			modelMask = (int)mode;
			// Modes V and D use the XME.S helper; every other mode uses XME.P.
			if (mode == TME.V)
			{
				layoutHelper = new YHE(XME.S);
			}
			else if (mode == TME.D)
			{
				layoutHelper = new YHE(XME.S);
			}
			else
			{
				layoutHelper = new YHE(XME.P);
			}
		}

		public virtual TME W
		{
			get
			{
				return (TME)modelMask;
			}
		}
		public virtual double BE
		{
			get
			{
				return distance;
			}
			set
			{
				distance = value;
			}
		}
		public virtual object H
		{
			// Default parameter by priority 128, 64, 16, 8; a mask with none of these gives 128.
			get
			{
				if ((modelMask & 128) != 0)
				{
					return Parameter128;
				}
				else if ((modelMask & 64) != 0)
				{
					return Parameter64;
				}
				else if ((modelMask & 16) != 0)
				{
					return Parameter16;
				}
				else if ((modelMask & 8) != 0)
				{
					return Parameter8;
				}
				else
				{
					return Parameter128;
				}
			}
		}

		public virtual object G(TY labelBounds, NQE edge, FQE sourceLayout, FQE targetLayout)
		{
			if (EJE.T(labelBounds))
			{
				throw new System.ArgumentException("Invalid label bounds: " + labelBounds);
			}
			YQE label = new YQE();
			label.K = labelBounds;
			MBE candidates = O(label, edge, sourceLayout, targetLayout);
			if (candidates.G)
			{
				return H;
			}
			return LVS.S(candidates, labelBounds.BS).TS;
		}

		/// <summary>
		/// Accepts only the nine single bits 1 to 256 and returns the value boxed; for example, 3
		/// or 512 throws.
		/// </summary>
		public static object ZE(int position)
		{
			if (position != 1 && position != 2 && position != 4 && position != 8 && position != 16 && position != 32 && position != 64 && position != 128 && position != 256)
			{
				throw new System.ArgumentException("Invalid position: " + position);
			}
			return position;
		}

		/// <summary>
		/// Determines whether the given parameter is supported by this instance
		/// </summary>
		/// <param name="position">the position to be queried</param>
		/// <returns>Returns true if the parameter is supported by this instance, otherwise false</returns>
		public virtual bool EE(object position)
		{
			if (position is int?)
			{
				int value = MAC.P((System.IConvertible)(object)(int?)position);
				return ((modelMask & value) != 0);
			}
			return false;
		}

		public virtual TY U(LY labelSize, NQE edge, FQE sourceLayout, FQE targetLayout, object parameter)
		{
			// A null parameter falls back to the default H; a non-IConvertible parameter throws
			// InvalidCastException.
			System.IConvertible value = parameter == null ? (System.IConvertible)H : (System.IConvertible)parameter;
			int position = MAC.P(value);
			return U(labelSize, edge, sourceLayout, targetLayout, (TME)position);
		}

		public virtual MBE O(UQE label, NQE edge, FQE sourceLayout, FQE targetLayout)
		{
			MBE candidates = new MBE();
			LY labelSize = label.K.DE;
			for (int index = 0; index < ZQE.T.Length; index++)
			{
				int? boxedPosition = ZQE.T[index];
				int position = MAC.P((System.IConvertible)boxedPosition);
				if ((modelMask & position) == 0)
				{
					continue;
				}
				bool preferred;
				switch (position)
				{
				case 128:
					preferred = true;
					break;
				case 64:
					preferred = true;
					break;
				case 256:
					preferred = true;
					break;
				default:
					preferred = false;
					break;
				}
				TY candidate = U(labelSize, edge, sourceLayout, targetLayout, (TME)position);
				candidates.M((object)new JQE(candidate, (object)ZQE.T[index], label, preferred));
			}
			return candidates;
		}
		protected virtual TY U(LY labelSize, NQE edge, FQE sourceLayout, FQE targetLayout, TME position)
		{
			// Scans the path once to find the longest segment and the index of the last one.
			// Because the test is strictly greater, the first of equal lengths wins: lengths 3, 7,
			// 7 give longestIndex 1 and lastIndex 2. An empty path leaves lastIndex at -1.
			VY path = EJE.RE(edge, sourceLayout, targetLayout, 0.0);
			int longestIndex = 0;
			double longestLength = 0.0;
			int lastIndex = -1;
			DU cursor = path.D();
			while (cursor.O)
			{
				lastIndex++;
				CY current = cursor.U;
				double length = current.PE();
				if (length > longestLength)
				{
					longestLength = length;
					longestIndex = lastIndex;
				}
				cursor.G();
			}
			int segmentIndex = 0;
			sbyte direction = 3;
			double ratio = 0.0;
			// Bits 1, 2, 4 use direction 2; bits 8, 16, 32 use 1; bits 64, 128, 256 use 0. Within
			// each group, the choices are first segment at 0, longest at 0.5 and last at 1. An
			// unmatched value keeps direction 3, segment 0 and ratio 0.
			switch ((int)position)
			{
			case 1:
				direction = 2;
				segmentIndex = 0;
				ratio = 0.0;
				break;
			case 2:
				direction = 2;
				segmentIndex = longestIndex;
				ratio = 0.5;
				break;
			case 4:
				direction = 2;
				segmentIndex = lastIndex;
				ratio = 1.0;
				break;
			case 8:
				direction = 1;
				segmentIndex = 0;
				ratio = 0.0;
				break;
			case 16:
				direction = 1;
				segmentIndex = longestIndex;
				ratio = 0.5;
				break;
			case 32:
				direction = 1;
				segmentIndex = lastIndex;
				ratio = 1.0;
				break;
			case 64:
				direction = 0;
				segmentIndex = 0;
				ratio = 0.0;
				break;
			case 128:
				direction = 0;
				segmentIndex = longestIndex;
				ratio = 0.5;
				break;
			case 256:
				direction = 0;
				segmentIndex = lastIndex;
				ratio = 1.0;
				break;
			}
			CY segment = path.J(segmentIndex);
			// Beyond the null-segment case, this box only supplies the width and height given to
			// the helper.
			TY result = new TY(new RY(0.0, 0.0), labelSize);
			AY resultBounds = result.U;
			// When path.J finds no segment, the box is moved with ES to the source's R plus half
			// of S and the source's K minus half of P, and the helper is skipped.
			if (segment == null)
			{
				result.ES(sourceLayout.R + ((LY)resultBounds).S * 0.5, sourceLayout.K - ((LY)resultBounds).P * 0.5);
				return result;
			}
			RY start = segment.W;
			RY end = segment.BE;
			double dx = end.T - start.T;
			double dy = end.R - start.R;
			// A zero-length segment gives no direction, so the vector from the target centre plus
			// edge.Z to the source centre plus edge.I is used. If that is also zero, dx becomes
			// 1e-6 so the helper never gets a zero vector.
			if (dx == 0 && dy == 0)
			{
				dx = sourceLayout.R + sourceLayout.F * 0.5 + edge.I.S - (targetLayout.R + targetLayout.F * 0.5 + edge.Z.S);
				dy = sourceLayout.K + sourceLayout.V * 0.5 + edge.I.P - (targetLayout.K + targetLayout.V * 0.5 + edge.Z.P);
				if (dx == 0 && dy == 0)
				{
					dx = 1e-6;
				}
			}
			// R is called on the placement before the model distance is applied with V.
			IY placement = layoutHelper.IE(dx, dy, resultBounds.HE, resultBounds.UE, (BDE)direction);
			placement.R();
			placement.V(distance);
			// The ratio is passed twice, and the direction is passed alongside the placement built
			// from it.
			YHE.UHE layoutParameter = new YHE.UHE(segmentIndex, ratio, placement, direction, ratio);
			return layoutHelper.U(labelSize, edge, sourceLayout, targetLayout, layoutParameter);
		}
	}
}
