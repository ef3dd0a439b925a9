/*
 * Charges a penalty to candidates that come too close to other edges, using per-cell finders that
 * report which candidates are free. SE allocates reusable buffers, and NE reads the penalty and
 * decides whether the component is active. RE fills per-candidate source, target and path costs
 * before the base call, and TE reads them through a running index. KE records on each path the
 * obstacles that earlier segments left in each cell, RE reads them back, and ZE clears them.
 */
using System;
namespace A
{
	internal class ZTC : RO
	{
		private double distancePenalty;
		private double[] singleCost;
		private double[] sourceCosts;
		private double[] targetCosts;
		private bool[] blocked;
		private int candidateIndex;
		private double[] pathCosts;
		private IES openCandidates;
		private int[] openIndices;
		private double[] accumulatedCosts;
		private double[] segmentCosts;
		private bool active;
		private CW[] singleCandidate;
		private IES obstacles;
		private IES candidateArrays;
		/// <summary>
		/// When false, RE ignores recorded obstacles and KE records none.
		/// </summary>
		private bool considerHistory = true;

		public ZTC()
		{
		}

		public virtual bool S()
		{
			return considerHistory;
		}

		public virtual void S(bool value)
		{
			considerHistory = value;
		}

		protected internal override void SE(AW context)
		{
			base.SE(context);
			pathCosts = new double[15];
			singleCost = new double[1];
			sourceCosts = new double[15];
			targetCosts = new double[15];
			blocked = new bool[15];
			singleCandidate = new CW[1];
			obstacles = new IES(15);
			openCandidates = new IES(15);
			openIndices = new int[15];
			accumulatedCosts = new double[15];
			segmentCosts = new double[15];
			candidateArrays = new IES(15);
		}

		protected internal override void NE(IW context)
		{
			base.NE(context);
			CG settings = context.EE;
			distancePenalty = settings.U.SS;
			bool hasOtherEdges = BE.V.OF != null;
			// Active only with a positive penalty and either settings.D above zero or BE.V.OF
			// present.
			active = distancePenalty > 0d && (settings.D > 0d || hasOtherEdges);
		}

		protected internal override void ME()
		{
			base.ME();
			pathCosts = null;
			singleCost = null;
			sourceCosts = null;
			targetCosts = null;
			blocked = null;
			singleCandidate = null;
			obstacles = null;
			openCandidates = null;
			openIndices = null;
			accumulatedCosts = null;
			segmentCosts = null;
			candidateArrays = null;
		}

		internal override void RE(KO path, PW cell, CW[] candidates, SG[] segments, double[] costs, double[] limits)
		{
			if (!active || path.BE == null)
			{
				JE("min edge dist penalty", 0d, false);
				return;
			}
			// Buffers that are too small grow to at least ten more slots, so 15 becomes 25 for 20
			// candidates or 40 for 40; new bool arrays start false, so clearing is needed only on
			// reuse.
			if (sourceCosts.Length >= candidates.Length)
			{
				JVC.S(blocked, false);
			}
			else
			{
				int size = System.Math.Max(sourceCosts.Length + 10, candidates.Length);
				sourceCosts = new double[size];
				targetCosts = new double[size];
				blocked = new bool[size];
				pathCosts = new double[size];
				openCandidates = new IES(size);
				openIndices = new int[size];
				accumulatedCosts = new double[size];
				segmentCosts = new double[size];
			}
			DBE sourceObstacles = null;
			DBE targetObstacles = null;
			if (considerHistory && path.J != null)
			{
				sourceObstacles = (DBE)path.J.H.M(path.O);
				targetObstacles = (DBE)path.J.H.M(cell);
			}
			PW source = path.O;
			// The first segment's kind decides the preparation for the whole batch.
			sbyte kind = (sbyte)segments[0].SE;
			if (kind == 0 || kind == 1)
			{
				MarkBlockedCandidates(path, cell, candidates, segments, blocked);
				ComputePathCosts(path, candidates, segments, blocked, pathCosts);
			}
			if (kind != 2)
			{
				singleCandidate[0] = GetCellCandidate(source, candidates[0].R);
				S(source, singleCandidate, sourceObstacles, null, singleCost);
			}
			// For kind 3 the current candidate W is added to the source obstacles in the shared
			// obstacles list.
			if (kind == 3)
			{
				obstacles.Clear();
				if (sourceObstacles != null)
				{
					obstacles.D(sourceObstacles);
				}
				obstacles.M(path.W);
				sourceObstacles = obstacles;
			}
			S(source, candidates, sourceObstacles, blocked, sourceCosts);
			S(cell, candidates, targetObstacles, blocked, targetCosts);
			// TE reads every array through this counter, so the costs line up only if TE runs once
			// per candidate, in array order.
			candidateIndex = 0;
			base.RE(path, cell, candidates, segments, costs, limits);
		}

		/// <summary>
		/// Flags candidates for which the edge's index finds entries: P(true) data is checked only
		/// for kind-0 segments on paths where KE() is false, and P(false) data for every candidate,
		/// OR-ed into the flags.
		/// </summary>
		private void MarkBlockedCandidates(KO path, PW cell, CW[] candidates, SG[] segments, bool[] result)
		{
			ZRC index = BE.Q(EE.BE);
			if (!path.KE() && index.P(true).Count > 0)
			{
				for (int i = 0; i < candidates.Length; i++)
				{
					if ((sbyte)segments[i].SE == 0)
					{
						DBE found = index.S(index.S(path.O, cell, candidates[i], true));
						result[i] = found.Count > 0;
					}
				}
			}
			if (index.P(false).Count <= 0)
			{
				return;
			}
			for (int i = 0; i < candidates.Length; i++)
			{
				DBE found = index.S(index.S(path.O, cell, candidates[i], false));
				result[i] = result[i] | found.Count > 0;
			}
		}

		/// <summary>
		/// For kind-0 candidates that are not skipped and have a V below the current candidate's,
		/// sums over the run's earlier segments how much worse each is than the current one.
		/// Example with penalty 3: a segment where the candidate is blocked and the current one
		/// free adds 3, and the reverse subtracts 3, so results can be negative. All other
		/// candidates keep 0.
		/// </summary>
		private void ComputePathCosts(KO path, CW[] candidates, SG[] segments, bool[] skip, double[] costs)
		{
			openCandidates.Clear();
			JVC.P(costs, 0d);
			double reference = path.W.V;
			for (int i = 0; i < candidates.Length; i++)
			{
				if ((sbyte)segments[i].SE != 0 || !(reference > candidates[i].V) || skip[i])
				{
					continue;
				}
				openIndices[openCandidates.Count] = i;
				openCandidates.M(candidates[i]);
			}
			if (openCandidates.G)
			{
				return;
			}
			int count = openCandidates.Count;
			int size = count + 1;
			if (accumulatedCosts.Length < size)
			{
				accumulatedCosts = new double[size];
				segmentCosts = new double[size];
			}
			JVC.P(accumulatedCosts, 0d);
			CW[] extended = GetCandidateArray(size);
			for (int i = 0; i < count; i++)
			{
				extended[i] = (CW)openCandidates.NS(i);
			}
			// The current candidate sits last, at index count, as the reference subtracted in each
			// segment.
			extended[count] = path.W;
			KO current = path;
			SG segment = current.VE;
			while (segment != null)
			{
				JVC.P(segmentCosts, 0d);
				S(segment.KE, extended, (DBE)current.U, null, segmentCosts);
				double offset = segmentCosts[count];
				for (int i = 0; i < size; i++)
				{
					accumulatedCosts[i] = accumulatedCosts[i] - offset + segmentCosts[i];
				}
				if ((sbyte)segment.SE != 0)
				{
					break;
				}
				current = current.G;
				segment = current.VE;
			}
			for (int i = 0; i < count; i++)
			{
				costs[openIndices[i]] = accumulatedCosts[i];
			}
		}

		/// <summary>
		/// Example: target cost 3 under a limit of 10 on a kind-1 segment, with source cost 3 and
		/// singleCost 3, gives 9; a target cost above the limit is returned alone.
		/// </summary>
		protected override double TE(KO path, PW cell, CW candidate, SG segment, double limit)
		{
			int index = candidateIndex++;
			double cost = targetCosts[index];
			if (!(cost > limit))
			{
				switch ((sbyte)segment.SE)
				{
				case 2:
					cost += sourceCosts[index];
					break;
				case 0:
					cost += pathCosts[index];
					break;
				case 1:
				case 3:
					cost += sourceCosts[index];
					cost += singleCost[0];
					break;
				}
			}
			DE("min edge dist penalty", cost, false);
			return cost;
		}

		protected virtual void S(PW cell, CW[] candidates, DBE obstacleSet, bool[] skip, double[] costs)
		{
			KLC finder = cell.M();
			bool[] free;
			// Tests against the obstacles unless the set is null or flagged G, in which case the
			// skip flags are used; every candidate that is not free costs distancePenalty.
			if (obstacleSet == null || obstacleSet.G)
			{
				free = finder.S(candidates, skip);
			}
			else
			{
				free = finder.S(candidates, obstacleSet);
			}
			for (int i = 0; i < candidates.Length; i++)
			{
				costs[i] = free[i] ? 0d : distancePenalty;
			}
		}

		/// <summary>
		/// Always returns 0. Kinds 0 and 1 share the parent's anchor J; other kinds copy H from the
		/// previous anchor, add each ancestor's obstacles back to it, and become their own anchor.
		/// </summary>
		protected internal override double KE(KO path)
		{
			if (active && considerHistory && path.VE != null)
			{
				sbyte kind = (sbyte)path.VE.SE;
				if (kind == 0 || kind == 1)
				{
					path.J = path.G.J;
					path.U = CollectObstacles(path.VE, path.J);
				}
				else
				{
					KO previous = path.G.J;
					if (previous == null)
					{
						path.H = new VAC();
					}
					else
					{
						path.H = new VAC((IVC)previous.H);
					}
					path.J = path;
					KO current = path.G;
					while (!ReferenceEquals(current, previous) && current.VE != null)
					{
						path.H.D(current.VE.KE, current.U);
						current = current.G;
					}
					path.U = CollectObstacles(path.VE, previous);
					path.H.D(path.VE.KE, path.U);
				}
			}
			return 0d;
		}

		/// <summary>
		/// Starts from the obstacles recorded for the segment's cell, then adds FE, then VE unless
		/// the kind is 0, then the cell's own candidate unless the kind is 0 or 2.
		/// </summary>
		private IES CollectObstacles(SG segment, KO history)
		{
			sbyte kind = (sbyte)segment.SE;
			IES known = null;
			if (history != null)
			{
				known = (IES)history.H.M(segment.KE);
			}
			int knownCount = known != null ? known.Count : 0;
			int extra = kind == 0 ? 1 : 3;
			IES result = new IES(knownCount + extra);
			if (known != null)
			{
				for (int i = 0; i < known.Count; i++)
				{
					result.M(known.NS(i));
				}
			}
			result.M(segment.FE);
			if (kind == 0)
			{
				return result;
			}
			result.M(segment.VE);
			if (kind == 2)
			{
				return result;
			}
			result.M(GetCellCandidate(segment.KE, segment.FE.R));
			return result;
		}

		protected internal override void ZE(IW context)
		{
			YBE cursor = context.G;
			while (cursor.O)
			{
				LW entry = context.U.FE(cursor.PE);
				if (entry != null)
				{
					IES paths = entry.R();
					for (int i = 0; i < paths.Count; i++)
					{
						KO path = (KO)paths.NS(i);
						path.H = null;
						path.U = null;
						path.J = null;
					}
				}
				cursor.G();
			}
		}

		private CW GetCellCandidate(PW cell, bool horizontal)
		{
			PW.NW orientation = horizontal ? PW.NW.S : PW.NW.T;
			return cell.PE(orientation);
		}

		/// <summary>
		/// Caches one array per exact size, padding with nulls up to that index; for example, size
		/// 3 on an empty cache adds four nulls and stores a new length-3 array at index 3. Reused
		/// arrays keep old contents, which ComputePathCosts overwrites in full.
		/// </summary>
		private CW[] GetCandidateArray(int size)
		{
			int count = candidateArrays.Count;
			while (count <= size)
			{
				candidateArrays.M(null);
				count++;
			}
			CW[] result = (CW[])candidateArrays.NS(size);
			if (result == null)
			{
				result = new CW[size];
				candidateArrays.SS(size, result);
			}
			return result;
		}
	}
}
