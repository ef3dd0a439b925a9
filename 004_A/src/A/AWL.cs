/*
 * Adds a penalty cost to a segment's parts when they come too close to the nodes stored with the
 * segment. SR reads the penalty weight and the bounds rectangle from the context. IR fetches the
 * nodes and then either records a zero entry and stops or hands on to the base. MR prices each
 * part by its kind, and DR drops the node and bounds references again. SR has to run before IR,
 * and IR before MR, because MR walks the nodes that IR stored.
 */
using System;

namespace A
{
	
	internal class AWL:IB
	{
		private const sbyte NoPenaltyKind = 0;
		private const sbyte FullPenaltyKind = 1;
		private const sbyte StripCheckKind = 3;
		private const sbyte OtherNoPenaltyKind = 4;
		
		private double penalty;
		private bool enabled;
		private DXR nodes;
		private OP bounds;
		
		public AWL():base()
		{
		}
		
		/// <inheritdoc> </inheritdoc>
		protected internal override void  DR()
		{
			base.DR();
			nodes = null;
			bounds = null;
		}
		
		/// <inheritdoc> </inheritdoc>
		protected internal override void  SR(KH context)
		{
			base.SR(context);
			// A weight of zero or less switches the whole term off through enabled.
			this.penalty = context.RR.Z.WA;
			this.enabled = this.penalty > 0;
			bounds = context.TR.P;
		}
		
		/// <inheritdoc> </inheritdoc>
		internal override void  IR(VB segment, UH data, LH[] intervals, AE[] parts, double[] costs, double[] weights)
		{
			if (this.enabled)
			{
				// Stored here for MR, which walks these nodes for kind 3 and for the fallback
				// kinds.
				this.nodes = GetNodes(segment.Q);
				if (this.nodes.P)
				{
					QR("punish bends in node to edge distance", 0, false);
					return ;
				}
			}
			else
			{
				QR("punish bends in node to edge distance", 0, false);
				return ;
			}
			base.IR(segment, data, intervals, parts, costs, weights);
		}
		
		/// <inheritdoc> </inheritdoc>
		protected override double MR(VB segment, UH data, LH interval, AE part, double cost)
		{
			double result = 0;
			
			// Kinds 0 and 4 cost nothing and kind 1 always costs the full penalty. Kind 3 costs it
			// when any node touches the bounds or is off the node side. Any other kind costs it
			// unless every node lies on the node side or keeps its distance.
			sbyte kind = (sbyte) part.AR;
			if (kind == OtherNoPenaltyKind || kind == NoPenaltyKind)
				result = 0;
			else if (kind == FullPenaltyKind)
				result = this.penalty;
			else if (kind == StripCheckKind)
			{
				for (QE iterator = this.nodes.YR(); iterator.J; )
				{
					VAR node = (VAR) iterator.T();
					if (TouchesBounds(node) || !IsOnNodeSide(segment.H, segment.XR, node))
					{
						result = this.penalty;
						break;
					}
				}
			}
			else
			{
				for (QE iterator = this.nodes.YR(); iterator.J; )
				{
					VAR node = (VAR) iterator.T();
					if (TouchesBounds(node))
					{
						result = this.penalty;
						break;
					}
					if (IsOnNodeSide(segment.H, segment.XR, node))
					{
						continue;
					}
					if (KeepsDistance(part, node))
					{
						continue;
					}
					result = this.penalty;
					break;
				}
			}
			// Records the chosen cost under the same label that IR uses when it skips.
			ZR("punish bends in node to edge distance", result, false);
			return result;
		}
		
		private bool IsOnNodeSide(LH interval, OGR side, VAR node)
		{
			// The border is passed as the first argument, so the border's T is tested against the
			// interval's T.
			LH border = GetBorder(node, side, true);
			if (IsBeyond(border, interval, side))
			{
				return interval.Q(border);
			}
			return false;
		}
		
		private bool IsBeyond(LH interval, LH border, OGR side)
		{
			// For sides L and S the first T must reach past the second, and for the others it must
			// fall short of it, each with 1E-06 of slack. For example, on L, 5 against 5.0000005
			// counts, since 5 > 4.9999995.
			if (side == OGR.L || side == OGR.S)
				return interval.T > border.T - 1E-06;
			return interval.T < border.T + 1E-06;
		}
		
		private bool KeepsDistance(AE part, VAR node)
		{
			OGR sourceSide = part.OR;
			LH sourceBorder = GetBorder(node, sourceSide, false);
			
			// Fails at once when the part's JR lies beyond the node's outer border on the source
			// side. A JR equal to that border within 1E-06 passes without the target side being
			// checked.
			if (IsBeyond(part.JR, sourceBorder, sourceSide))
				return false;
			
			if (part.JR.Z(sourceBorder, 1E-06))
				return true;
			
			OGR targetSide = part.KR;
			LH targetBorder = GetBorder(node, targetSide, false);
			return IsBeyond(part.TR, targetBorder, targetSide);
		}
		
		private LH GetBorder(VAR node, OGR side, bool inner)
		{
			JGR box = XR.M.KL(node);
			if (side.Equals(OGR.L))
			{
				return new LH(box.M, box.M + box.V, box.W + (inner?0:box.I), true);
			}
			else if (side.Equals(OGR.U))
			{
				return new LH(box.M, box.M + box.V, box.W + (inner?box.I:0), true);
			}
			else if (side.Equals(OGR.S))
			{
				return new LH(box.W, box.W + box.I, box.M + (inner?0:box.V), false);
			}
			else
			return new LH(box.W, box.W + box.I, box.M + (inner?box.V:0), false);
		}
		
		private bool TouchesBounds(VAR node)
		{
			return NodeBoxTouches(this.bounds, node);
		}
		
		private bool NodeBoxTouches(OP rectangle, VAR node)
		{
			OP box = XR.M.SS(node);
			// Shifts the first two values down by 1E-06 and grows the last two by 2E-06 before the
			// MR test, so (0, 0, 10, 5) becomes (-0.000001, -0.000001, 10.000002, 5.000002).
			OP enlarged = new OP(box.JA - 1E-06, box.TA - 1E-06, box.YR + 2e-006, box.PR + 2e-006);
			return enlarged.MR(rectangle);
		}
		
		private static DXR GetNodes(UH data)
		{
			DXR result = (DXR) data.J(RH.L);
			return result;
		}
	}
}
