using System;
namespace A
{
	public class MQE : QQE
	{
		private double distance;

		public MQE() : this(RME.W, 4.0)
		{
		}

		private readonly int positionMask;
		/// <summary>
		/// The seventeen powers of two from 1 to 65536; their order sets the order of candidates
		/// that Z produces.
		/// </summary>
		internal static readonly int?[] S = new int?[]{1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048, 4096, 8192, 16384, 32768, 65536};
		public MQE(RME positions) : this(positions, 4.0)
		{
		}

		private static readonly object Parameter256 = 256;
		private static readonly object Parameter4 = 4;
		private static readonly object Parameter1 = 1;
		private static readonly object Parameter8 = 8;
		public MQE(RME positions, double distance)
		{
			this.distance = distance;
			// Kept as the raw int of the enum so J, V and Z can test single bits.
			positionMask = (int)positions;
		}

		public virtual RME M
		{
			get
			{
				return (RME)positionMask;
			}
		}
		public virtual double D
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
		public virtual object V
		{
			get
			{
				// Default parameter by priority 256, 4, 1, 8; for example, mask 5 (1|4) gives 4,
				// and a mask with none of these bits gives 256.
				if ((positionMask & 256) != 0)
				{
					return Parameter256;
				}
				else if ((positionMask & 4) != 0)
				{
					return Parameter4;
				}
				else if ((positionMask & 1) != 0)
				{
					return Parameter1;
				}
				else if ((positionMask & 8) != 0)
				{
					return Parameter8;
				}
				else
				{
					return Parameter256;
				}
			}
		}
		public virtual bool J(object position)
		{
			// Only boxed int values count, so with mask 5, 4 returns true, 2 returns false, and a
			// long or string always returns false.
			if (position is int?)
			{
				int value = MAC.P((System.IConvertible)(object)(int?)position);
				return ((positionMask & value) != 0);
			}
			return false;
		}

		public virtual TY I(LY labelSize, FQE nodeLayout, object parameter)
		{
			// The parameter is unboxed as int?, so a boxed value of another type throws
			// InvalidCastException here.
			return I(labelSize, nodeLayout, (RME)MAC.P((System.IConvertible)(object)(int?)parameter));
		}

		public virtual MBE Z(RQE label, FQE nodeLayout)
		{
			MBE candidates = new MBE();
			LY labelSize = label.R;
			for (int index = 0; index < MQE.S.Length; index++)
			{
				int? boxedPosition = MQE.S[index];
				int position = MAC.P((System.IConvertible)boxedPosition);
				if ((positionMask & position) == 0)
				{
					continue;
				}
				// Bits 256 to 65536 are marked preferred; bits 1 to 128 are not.
				bool preferred;
				switch (position)
				{
				case 256:
					preferred = true;
					break;
				case 512:
					preferred = true;
					break;
				case 1024:
					preferred = true;
					break;
				case 2048:
					preferred = true;
					break;
				case 4096:
					preferred = true;
					break;
				case 8192:
					preferred = true;
					break;
				case 16384:
					preferred = true;
					break;
				case 32768:
					preferred = true;
					break;
				case 65536:
					preferred = true;
					break;
				default:
					preferred = false;
					break;
				}
				TY candidate = I(labelSize, nodeLayout, (RME)position);
				// Stores the boxed value from S as the candidate's parameter, which Q later
				// returns.
				candidates.M((object)new NJE(candidate, (object)MQE.S[index], label, preferred));
			}
			return candidates;
		}
		protected virtual TY I(LY labelSize, FQE nodeLayout, RME position)
		{
			// Any position not matched below, such as 0 or a multi-bit value, leaves both
			// coordinates NaN.
			double x = double.NaN;
			double y = double.NaN;
			switch ((int)position)
			{
			case 1:
				// Centred horizontally and D above the node; with R 0, F 100, label HE 20, K 50,
				// UE 10 and D 4, this gives x 40 and y 36.
				x = nodeLayout.R + (nodeLayout.F - labelSize.HE) / 2.0;
				y = nodeLayout.K - labelSize.UE - D;
				break;
			case 4:
				x = nodeLayout.R + nodeLayout.F + D;
				y = nodeLayout.K - labelSize.UE;
				break;
			case 2:
				x = nodeLayout.R - labelSize.HE - D;
				y = nodeLayout.K - labelSize.UE;
				break;
			case 16:
				x = nodeLayout.R - labelSize.HE - D;
				y = nodeLayout.K + (nodeLayout.V - labelSize.UE) / 2.0;
				break;
			case 256:
				x = nodeLayout.R + (nodeLayout.F - labelSize.HE) / 2.0;
				y = nodeLayout.K + (nodeLayout.V - labelSize.UE) / 2.0;
				break;
			case 512:
				x = nodeLayout.R + (nodeLayout.F - labelSize.HE) / 2.0;
				y = nodeLayout.K + (nodeLayout.V - labelSize.UE) - D;
				break;
			case 32:
				x = nodeLayout.R + (nodeLayout.F - labelSize.HE) / 2.0;
				y = nodeLayout.K + nodeLayout.V + D;
				break;
			case 128:
				x = nodeLayout.R + nodeLayout.F + D;
				y = nodeLayout.K + nodeLayout.V;
				break;
			case 64:
				x = nodeLayout.R - labelSize.HE - D;
				y = nodeLayout.K + nodeLayout.V;
				break;
			case 8:
				x = nodeLayout.R + nodeLayout.F + D;
				y = nodeLayout.K + (nodeLayout.V - labelSize.UE) / 2.0;
				break;
			case 4096:
				x = nodeLayout.R + (nodeLayout.F - labelSize.HE) - D;
				y = nodeLayout.K + (nodeLayout.V - labelSize.UE) / 2.0;
				break;
			case 1024:
				x = nodeLayout.R + (nodeLayout.F - labelSize.HE) / 2.0;
				y = nodeLayout.K + D;
				break;
			case 8192:
				x = nodeLayout.R + D;
				y = nodeLayout.K + D;
				break;
			case 2048:
				x = nodeLayout.R + D;
				y = nodeLayout.K + (nodeLayout.V - labelSize.UE) / 2.0;
				break;
			case 16384:
				x = nodeLayout.R + (nodeLayout.F - labelSize.HE) - D;
				y = nodeLayout.K + D;
				break;
			case 32768:
				x = nodeLayout.R + D;
				y = nodeLayout.K + (nodeLayout.V - labelSize.UE) - D;
				break;
			case 65536:
				x = nodeLayout.R + (nodeLayout.F - labelSize.HE) - D;
				y = nodeLayout.K + (nodeLayout.V - labelSize.UE) - D;
				break;
			}
			// y is the label's lower coordinate, so the anchor adds the label height: the example
			// above gives RY(40, 46).
			return new TY(new RY(x, y + labelSize.UE), labelSize);
		}

		public virtual object Q(TY labelBounds, FQE nodeLayout)
		{
			// Bounds rejected by EJE.T throw, with the bounds shown in the message.
			if (EJE.T(labelBounds))
			{
				throw new System.ArgumentException("Invalid label bounds: " + labelBounds);
			}
			PJE label = new PJE();
			// A fresh PJE is built only to carry the bounds into Z, which reads the label's size
			// from it.
			label.K = labelBounds;
			MBE candidates = Z(label, nodeLayout);
			if (candidates.G)
			{
				return V;
			}
			RY location = labelBounds.BS;
			return LVS.S(candidates, location).TS;
		}
	}
}
