/*
 * Scores route candidates against minimum lengths for an edge's first and last segments. NE reads
 * the penalty, the two minimum lengths and the source and target insets. When any of them is in
 * use, it builds ranges around the source node, widened by length and inset, plus per-side flags
 * and edge lists for the target, and registers the instance with the context's listener set; AE or
 * IE unregisters it. RE decides whether the source check applies to a batch, TE charges the
 * penalty inside those ranges, and KE estimates a cost near the target. HE adds merged or trimmed
 * candidates, and U sets a flag on each path.
 */
using System;
namespace A
{
	internal class QTC : RO, WG, FTC
	{
		private const double Epsilon = 1e-06;
		/// <summary>
		/// Source node box widened by sourceMinLength and the source insets; it and the two source
		/// ranges stay null unless the source check is configured.
		/// </summary>
		private AY sourceBounds;
		private XG sourceXRange;
		private XG sourceYRange;
		/// <summary>
		/// Target box widened by targetMinLength and insets, while the targetNode ranges are the
		/// bare node extent; these, sidesBlocked, sideEdges and targetIndex are set only when the
		/// target check is configured.
		/// </summary>
		private XG targetXRange;
		private XG targetYRange;
		private XG targetNodeXRange;
		private XG targetNodeYRange;
		private double penalty;
		/// <summary>
		/// Capped at twice settings.U.UE, so a penalty of 5 with UE 1 gives 2.
		/// </summary>
		private double heuristicPenalty;
		private double sourceMinLength;
		private double targetMinLength;
		private bool sourceCheckActive;
		private bool active;
		/// <summary>
		/// Indexed by AQE.Q(); sideEdges holds, per side, the target edges whose H flag is set.
		/// </summary>
		private bool[] sidesBlocked;
		private IES[] sideEdges;
		private ZRC targetIndex;
		private CJE sourceInsets;
		private CJE targetInsets;

		public QTC()
		{
		}

		protected internal override void ME()
		{
			base.ME();
			sourceBounds = null;
			sourceXRange = null;
			sourceYRange = null;
			targetNodeXRange = null;
			targetNodeYRange = null;
			targetXRange = null;
			targetYRange = null;
			sidesBlocked = null;
			sideEdges = null;
			targetIndex = null;
			sourceInsets = null;
			targetInsets = null;
		}

		protected internal override void NE(IW context)
		{
			base.NE(context);
			FZE layout = BE.K;
			ABE edge = context.BE;
			sourceInsets = CJE.Z(layout, edge.O);
			targetInsets = CJE.Z(layout, edge.G);
			CG settings = context.EE;
			penalty = settings.U.NS;
			sourceMinLength = settings.Q;
			targetMinLength = settings.M;
			heuristicPenalty = System.Math.Min(penalty, 2d * settings.U.UE);
			// Inactive unless the penalty is positive and some minimum length or an inset other
			// than CJE.P applies at either end; while inactive, RE reports zero and no listeners
			// are added.
			active = penalty > 0d && (targetMinLength > 0d || sourceMinLength > 0d || !CJE.P.Equals(sourceInsets) || !CJE.P.Equals(targetInsets));
			if (!active)
			{
				return;
			}
			if (sourceMinLength > 0d || !CJE.P.Equals(sourceInsets))
			{
				AY source = layout.PN(edge.O);
				// Example: KS 100, HE 40, sourceMinLength 10 and insets T 2, K 3 give an x range
				// of 88 to 153.
				sourceXRange = new XG(source.KS - sourceMinLength - sourceInsets.T, source.KS + source.HE + sourceMinLength + sourceInsets.K);
				sourceYRange = new XG(source.FS - sourceMinLength - sourceInsets.L, source.FS + source.UE + sourceMinLength + sourceInsets.R);
				sourceBounds = new AY(sourceXRange.L, sourceYRange.L, sourceXRange.F, sourceYRange.F);
			}
			if (targetMinLength > 0d || !CJE.P.Equals(targetInsets))
			{
				AY target = layout.PN(edge.G);
				targetNodeXRange = new XG(target.KS, target.KS + target.HE);
				targetNodeYRange = new XG(target.FS, target.FS + target.UE);
				targetXRange = new XG(target.KS - targetMinLength - targetInsets.T, target.KS + target.HE + targetMinLength + targetInsets.K);
				targetYRange = new XG(target.FS - targetMinLength - targetInsets.L, target.FS + target.UE + targetMinLength + targetInsets.R);
				sidesBlocked = new bool[4];
				sideEdges = new IES[4];
				targetIndex = BE.Q(edge);
				DBE targetEdges = targetIndex.L(false);
				// With no target edges, every side counts as blocked.
				if (targetEdges == null || targetEdges.Count == 0)
				{
					JVC.S(sidesBlocked, true);
				}
				else
				{
					HG cursor = targetEdges.HE();
					while (cursor.I)
					{
						EHE other = (EHE)cursor.Z();
						// One edge with direction MME.I blocks all four sides and ends the scan.
						if (other.J == MME.I)
						{
							JVC.S(sidesBlocked, true);
							break;
						}
						AQE side = ToSide((int)other.J);
						if (side == null)
						{
							continue;
						}
						// Edges with H are kept so KE can test their port positions; any other
						// edge blocks its side.
						if (other.H)
						{
							IES edges = sideEdges[side.Q()];
							if (edges == null)
							{
								edges = new IES(4);
								sideEdges[side.Q()] = edges;
							}
							edges.M(other);
						}
						else
						{
							sidesBlocked[side.Q()] = true;
						}
					}
				}
			}
			VW listeners = context.U;
			listeners.PE(this);
			listeners.SE(this);
		}

		/// <summary>
		/// Maps the single-bit values 1, 2, 4 and 8 to sides; any other value, including combined
		/// bits, gives null and the edge is skipped.
		/// </summary>
		private AQE ToSide(int direction)
		{
			switch (direction)
			{
			case 1:
				return AQE.L;
			case 2:
				return AQE.S;
			case 4:
				return AQE.T;
			case 8:
				return AQE.P;
			default:
				return null;
			}
		}

		protected internal override void AE(IW context)
		{
			base.AE(context);
			RemoveListeners(context);
		}

		protected internal override void IE(IW context)
		{
			base.IE(context);
			RemoveListeners(context);
		}

		/// <summary>
		/// Unregisters only when active, because NE registers only in that case.
		/// </summary>
		private void RemoveListeners(IW context)
		{
			if (active)
			{
				VW listeners = context.U;
				listeners.LE(this);
				listeners.CE(this);
			}
		}

		internal override void RE(KO path, PW cell, CW[] candidates, SG[] segments, double[] costs, double[] limits)
		{
			if (!active)
			{
				JE("minimal first/last segment length penalty", 0d, false);
				return;
			}
			// TE reads this flag; it needs the check configured, a candidate W, KE() false and
			// CW.P accepting W against sourceBounds.
			sourceCheckActive = (sourceMinLength > 0d || !CJE.P.Equals(sourceInsets)) && (path.W != null && !path.KE()) && CW.P(sourceBounds, path.W);
			base.RE(path, cell, candidates, segments, costs, limits);
		}

		/// <summary>
		/// Charges up to two penalties: one at the source, chosen by segment kind, and one when
		/// EE.FE accepts the cell and the segment ends too short at the target. With penalty 5 both
		/// can apply, giving 10.
		/// </summary>
		protected override double TE(KO path, PW cell, CW candidate, SG segment, double limit)
		{
			double cost = 0d;
			if (sourceCheckActive)
			{
				CW current = path.W;
				// distance is used only in the YG.T branch; it is zero without a candidate and
				// otherwise the cell's CE or NE, depending on R.
				double distance;
				if (current == null)
				{
					distance = 0d;
				}
				else if (current.R)
				{
					distance = path.O.CE;
				}
				else
				{
					distance = path.O.NE;
				}
				if (segment.SE == YG.P)
				{
					XG range = candidate.R ? sourceXRange : sourceYRange;
					if (range.K(candidate.Z))
					{
						cost = penalty;
					}
				}
				else if (segment.SE == YG.L)
				{
					XG extent = candidate.I;
					XG range = candidate.R ? sourceYRange : sourceXRange;
					if (extent.V(range, Epsilon))
					{
						cost = penalty;
					}
				}
				else if (segment.SE == YG.T)
				{
					if (sourceBounds.PS(path.O.G) + distance < 0d)
					{
						cost = penalty;
					}
				}
			}
			if ((targetMinLength > 0d || !CJE.P.Equals(targetInsets)) && EE.FE(cell) && IsTooShortAtTarget(path, segment, candidate))
			{
				cost += penalty;
			}
			DE("minimal first/last segment length penalty", cost, false);
			return cost;
		}

		/// <summary>
		/// Compares the distance from the last bend with targetMinLength plus the inset for the
		/// side; for example, targetMinLength 10 on side S with inset R 5 gives a limit of 15.
		/// </summary>
		private bool IsTooShortAtTarget(KO path, SG segment, CW candidate)
		{
			AQE side = segment.IE;
			double minLength = targetMinLength;
			// The side selects which target inset is added to the minimum length.
			if (AQE.S.Equals(side))
			{
				minLength += targetInsets.R;
			}
			else if (AQE.T.Equals(side))
			{
				minLength += targetInsets.K;
			}
			else if (AQE.L.Equals(side))
			{
				minLength += targetInsets.L;
			}
			else
			{
				minLength += targetInsets.T;
			}
			SG current = segment;
			KO node = path;
			// Walks back over kind-0 segments; if it runs off the path, the distance is measured
			// to the bounds of EE.LE instead.
			while (node != null && current != null && (sbyte)current.SE == 0)
			{
				current = node.VE;
				node = node.G;
			}
			if (node == null || current == null)
			{
				XG bounds;
				if (candidate.R)
				{
					bounds = new XG(EE.LE.W, EE.LE.EE);
				}
				else
				{
					bounds = new XG(EE.LE.BE, EE.LE.SE);
				}
				return bounds.I(candidate.Z) < minLength;
			}
			switch ((sbyte)current.SE)
			{
			case 1:
			case 3:
				PW cell = node.O;
				XG cellRange;
				if (candidate.R)
				{
					cellRange = new XG(cell.W, cell.EE);
				}
				else
				{
					cellRange = new XG(cell.BE, cell.SE);
				}
				// Kinds 1 and 3 add the starting cell range's F, and kind 2 adds the previous
				// candidate's V; any other kind counts as too short.
				return cellRange.I(candidate.Z) + cellRange.F < minLength;
			case 2:
				CW previous = node.W;
				return previous.I.I(candidate.Z) + previous.V < minLength;
			default:
				return true;
			}
		}

		protected internal override double KE(KO path)
		{
			if (!(targetMinLength > 0d) && CJE.P.Equals(targetInsets))
			{
				return 0d;
			}
			// No estimate once EE.FE accepts the path's cell, or when the candidate is not beyond
			// the target side or does not cross the widened target range.
			if (!(heuristicPenalty > 0d) || EE.FE(path.O))
			{
				return 0d;
			}
			if (!IsBeyondTargetSide(path) || !CrossesTargetRange(path))
			{
				return 0d;
			}
			AQE side = path.BE;
			CW current = path.W;
			XG nodeRange = side.I ? targetNodeYRange : targetNodeXRange;
			double cost = 0d;
			// Overlapping the bare node on a blocked side, or over a port, gives no estimate;
			// otherwise a side with edges and a coordinate inside the widened range gives the full
			// penalty.
			XG overlap = XG.H(current.I, nodeRange);
			if (overlap != null && overlap.F > 0d)
			{
				if (OverlapsBlockedEdge(path, overlap))
				{
					return 0d;
				}
				if (IsInTargetRange(path))
				{
					cost = penalty;
				}
			}
			// A candidate reaching past an end of the node range may need the neighbouring side K
			// or F; if that side is blocked or has edges, the cost is replaced, not increased, by
			// heuristicPenalty.
			bool lowerFirst = ReferenceEquals(side, AQE.P) || ReferenceEquals(side, AQE.S);
			bool firstOutside = lowerFirst ? current.K < nodeRange.L : current.F > nodeRange.T;
			if (firstOutside)
			{
				int index = side.K.Q();
				if (sidesBlocked[index] || sideEdges[index] != null)
				{
					cost = heuristicPenalty;
				}
			}
			bool secondOutside = lowerFirst ? current.F > nodeRange.T : current.K < nodeRange.L;
			if (secondOutside)
			{
				int index = side.F.Q();
				if (sidesBlocked[index] || sideEdges[index] != null)
				{
					cost = heuristicPenalty;
				}
			}
			DE("HEUR minimal first/last segment length penalty", cost, true);
			return cost;
		}

		private bool IsBeyondTargetSide(KO path)
		{
			AQE side = path.BE;
			XG range = side.I ? targetNodeXRange : targetNodeYRange;
			if (ReferenceEquals(side, AQE.P) || ReferenceEquals(side, AQE.L))
			{
				return path.W.Z <= range.T;
			}
			return path.W.Z >= range.L;
		}

		private bool CrossesTargetRange(KO path)
		{
			XG range = path.BE.I ? targetYRange : targetXRange;
			return path.W.I.Z(range);
		}

		/// <summary>
		/// A port is read from targetIndex as T or R, according to the side's Z flag.
		/// </summary>
		private bool OverlapsBlockedEdge(KO path, XG overlap)
		{
			int index = path.BE.Q();
			if (sidesBlocked[index])
			{
				return true;
			}
			if (sideEdges[index] == null)
			{
				return false;
			}
			IES edges = sideEdges[index];
			for (int i = 0; i < edges.Count; i++)
			{
				EHE other = (EHE)edges.NS(i);
				RY port = targetIndex.S(other, false);
				double position = path.BE.Z ? port.T : port.R;
				if (overlap.K(position))
				{
					return true;
				}
			}
			return false;
		}

		private bool IsInTargetRange(KO path)
		{
			if (sideEdges[path.BE.Q()] == null)
			{
				return false;
			}
			XG range = path.BE.I ? targetXRange : targetYRange;
			return range.K(path.W.Z);
		}

		public virtual void HE(KO path, PW cell, CW candidate, DBE result, IW context)
		{
			if (!active)
			{
				return;
			}
			bool vertical = !candidate.R;
			CW current = path.W;
			if (path.KE() || current == null)
			{
				return;
			}
			if (!(sourceMinLength > 0d) && CJE.P.Equals(sourceInsets))
			{
				return;
			}
			// A candidate is merged with the current one only if the cell keeps the path's side
			// and its coordinate lies in the source range.
			AQE side = VW.S(path, cell);
			if (ReferenceEquals(side, path.BE))
			{
				XG range = vertical ? sourceYRange : sourceXRange;
				if (range.K(candidate.Z) && !candidate.I.Z(current.I))
				{
					CW merged = CW.W(current, candidate);
					if (merged == null)
					{
						return;
					}
					result.M(merged);
				}
			}
			// Trimming applies only when current's R differs from the candidate's.
			if (current.R != vertical)
			{
				return;
			}
			XG extent = candidate.I;
			XG blockedRange = vertical ? sourceXRange : sourceYRange;
			XG remaining = TrimRange(extent, blockedRange);
			if (remaining == null)
			{
				return;
			}
			CW trimmed = new CW(remaining.L, remaining.T, candidate.Z, candidate.R);
			result.M(trimmed);
		}

		/// <summary>
		/// Keeps the part of range before blocked's start, or else the part after blocked's end.
		/// Example: range 0 to 10 with blocked 4 to 20 keeps 0 to 4; range 6 to 30 keeps 20 to 30.
		/// Null means nothing is kept.
		/// </summary>
		private XG TrimRange(XG range, XG blocked)
		{
			XG result = null;
			if (range.V(blocked, Epsilon) && !range.Z(blocked))
			{
				if (range.L < blocked.L)
				{
					result = new XG(range.L, blocked.L);
				}
				else
				{
					result = new XG(blocked.T, range.T);
				}
			}
			return result;
		}

		/// <summary>
		/// Only when source checks are configured and kind is nonzero: the flag is false without a
		/// previous candidate, true when the parent's KE() holds or the parent's side differs or U
		/// rejects the candidates, and false otherwise.
		/// </summary>
		public virtual void U(KO path, IW context, sbyte kind)
		{
			if (!(sourceMinLength > 0d) && CJE.P.Equals(sourceInsets))
			{
				return;
			}
			if (kind == 0)
			{
				return;
			}
			KO previous = path.G;
			if (previous == null || previous.W == null)
			{
				path.FE(false);
				return;
			}
			if (previous.KE())
			{
				path.FE(true);
				return;
			}
			if (!ReferenceEquals(previous.BE, path.BE) || !previous.W.U(path.W))
			{
				path.FE(true);
				return;
			}
			path.FE(false);
		}
	}
}
