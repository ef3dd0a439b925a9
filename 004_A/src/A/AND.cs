/*
 * Generates candidate label boxes for an edge. P either returns just the current box, searches
 * with the label's existing model, or searches under a new model and reprojects each hit back into
 * the existing one. FindCandidates hands the search to the model unless the model reproduces boxes
 * unchanged. In that case SampleCandidates does the search itself: along each path segment it
 * builds configurations (orientation, reversal, spacing, shift, offset), rotated boxes and sample
 * ratios, then places, filters and scores each box. The state's box, model, placement state and
 * descriptor feed every step.
 */
using System;

namespace A
{
	internal class AND
	{
		/// <summary>
		/// Tolerance for treating a segment's horizontal component QA as zero and for matching an
		/// offset in Score.
		/// </summary>
		private const double Epsilon = 0.001;
		/// <summary>
		/// Orientation codes stored in Configuration; Place moves forward boxes straight to the
		/// sample point and pushes side and backward boxes off it in opposite directions.
		/// </summary>
		private const sbyte SideOrientation = 0;
		private const sbyte ForwardOrientation = 1;
		private const sbyte BackwardOrientation = 2;

		private AND()
		{
		}

		// Boxes used to test whether a label model reproduces a box unchanged
		private static readonly TM[] TestBoxes = new TM[]{new TM(15, 5, 30, 10, 1, 0), new TM( -15, -15, 100, 30, 0.5, 0.5), new TM(50, 90, 40, 15, 0, -1)};
		
		/// <summary>
		/// Direction for boxes that ignore the segment's direction, and for the fallback box when
		/// CreateBoxes yields none.
		/// </summary>
		private static readonly IM DefaultDirection = new IM(0, - 1);
		private static readonly KM Origin = new KM(0, 0);

		/// <summary>
		/// Round-trips each test box through the model: U derives a placement state, W rebuilds the
		/// box from the anchor LA, and TM.EA compares the two within 1.0. TOA models pass at once.
		/// Any mismatch or NotSupportedException fails, and FindCandidates then uses the model's
		/// own search instead of sampling.
		/// </summary>
		private static bool IsModelInvariant(ROA model, KBA edgeLayout, POA source, POA target)
		{
			if (model is TOA)
			{
				return true;
			}
			try
			{
				for (int i = 0; i < TestBoxes.Length; i++)
				{
					object placementState = model.U(TestBoxes[i], edgeLayout, source, target);
					TM box = model.W(TestBoxes[i].LA, edgeLayout, source, target, placementState);
					if (!TM.EA(TestBoxes[i], box, 1.0))
					{
						return false;
					}
				}
			}
			catch (NotSupportedException)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// With currentOnly, returns only the current box, flagged true. With no new model, or the
		/// same one, it searches under the existing model. Otherwise it searches in a state built
		/// for the new model and reprojects each candidate into previousModel, so that branch's
		/// results use the existing model's placement.
		/// </summary>
		internal static NK P(PBA context, AK edge, GOA state, ROA model, bool currentOnly, bool restrictConfigurations, bool adjustBoxes)
		{
			NK result = new NK();
			KBA edgeLayout = context.MR(edge);
			POA source = context.JR(edge.S);
			POA target = context.JR(edge.U);
			ROA previousModel = state.Q;
			object placementState;
			// A placement state stored on the state takes precedence over the model's default H.
			if (state.G != null)
			{
				placementState = state.G;
			}
			else
			{
				placementState = previousModel != null ? previousModel.H : null;
			}
			
			TM box;
			// Without a model the stored box is used as is; with one it is rebuilt from its
			// anchor, so it matches what the model would produce.
			if (previousModel == null)
			{
				box = state.O;
			}
			else
			{
				box = previousModel.W(state.O.LA, edgeLayout, source, target, placementState);
			}
			
			if (currentOnly)
			{
				result.L(new BOA(box, placementState, state, true));
				return result;
			}
			
			if (model == null || model == previousModel)
			{
				result.T(FindCandidates(context, edge, state, previousModel, restrictConfigurations, adjustBoxes));
				return result;
			}
			
			// The new state keeps the stored box state.O, not the rebuilt one, while its placement
			// state is derived from the rebuilt box.
			object newPlacementState = model.U(box, edgeLayout, source, target);
			GOA newState = CreateState(state.O, model, newPlacementState, state.M);
			NK candidates = FindCandidates(context, edge, newState, model, restrictConfigurations, adjustBoxes);
			ZM iterator = candidates.XA();
			while (iterator.S)
			{
				BOA candidate = (BOA) iterator.DA;
				result.L(Reproject(candidate, state, previousModel, edgeLayout, source, target));
				iterator.U();
			}
			return result;
		}

		/// <summary>
		/// Fits the candidate into model by deriving a placement state and rebuilding the box from
		/// its anchor. It keeps the candidate's JD flag but points at the original state.
		/// </summary>
		private static BOA Reproject(BOA candidate, GOA state, ROA model, KBA edgeLayout, POA source, POA target)
		{
			object placementState = model.U(candidate.QD, edgeLayout, source, target);
			TM box = model.W(candidate.QD.LA, edgeLayout, source, target, placementState);
			return new BOA(box, placementState, state, candidate.JD);
		}

		private static GOA CreateState(TM box, ROA model, object placementState, DJA descriptor)
		{
			QOA state = new QOA();
			state.F = model;
			state.G = placementState;
			state.M = descriptor;
			state.O = box;
			return state;
		}

		private static NK FindCandidates(PBA context, AK edge, GOA state, ROA model, bool restrictConfigurations, bool adjustBoxes)
		{
			KBA edgeLayout = context.MR(edge);
			POA source = context.JR(edge.S);
			POA target = context.JR(edge.U);
			if (model == null || IsModelInvariant(model, edgeLayout, source, target))
			{
				return SampleCandidates(context, edge, state, restrictConfigurations, adjustBoxes);
			}
			return model.S(state, edgeLayout, source, target);
		}

		private static NK SampleCandidates(PBA context, AK edge, GOA state, bool restrictConfigurations, bool adjustBoxes)
		{
			UM sourceNode = TQA.F(context, edge.S);
			UM targetNode = TQA.F(context, edge.U);
			POA source = context.JR(edge.S);
			POA target = context.JR(edge.U);
			KBA edgeLayout = context.MR(edge);
			// A path with no points gives no candidates; F() counts points, so there are F()-1
			// segments.
			SM path = LQA.BA(edgeLayout, source, target, 0.0);
			NK result = new NK();
			if (path.F() == 0)
			{
				return result;
			}
			
			TM currentBox = state.O;
			// A box with zero TA or KA is not sampled. The only candidate is then the box rebuilt
			// by the state's model at its anchor, flagged false.
			if (currentBox.TA == 0.0 || currentBox.KA == 0.0)
			{
				XM anchor = state.O.LA;
				object placementState = state.G;
				TM box = state.Q.W(anchor, edgeLayout, source, target, placementState);
				result.L(new BOA(box, placementState, state, false));
				return result;
			}
			
			DJA descriptor = state.M;
			double searchDistance = GetSearchDistance(path);
			int maxSamples = GetSampleCount(context, path);
			int segmentCount = path.F() - 1;
			for (int i = 0; i < segmentCount; i++)
			{
				FM segment = path.K(i);
				// Skips zero-length segments; the negated comparison also skips a NaN length.
				if (!(segment.NA() > 0.0))
				{
					continue;
				}
				Configuration[] configurations = CreateConfigurations(descriptor, segment, restrictConfigurations);
				for (int j = 0; j < configurations.Length; j++)
				{
					Configuration configuration = configurations[j];
					TM[] boxes = CreateBoxes(state, segment, configuration);
					for (int k = 0; k < boxes.Length; k++)
					{
						TM baseBox = boxes[k];
						double[] ratios = GetSamples(baseBox, segment, configuration, maxSamples);
						for (int m = 0; m < ratios.Length; m++)
						{
							TM box = new TM(baseBox);
							// Sample point is segment.I plus segment.BA() scaled by the ratio.
							IM offset = segment.BA();
							offset.Q(ratios[m]);
							KM point = IM.G(segment.I, offset);
							Place(box, segment, point, configuration);
							if (adjustBoxes)
							{
								LQA.AD(box);
							}
							
							// When the descriptor ties the label to the source (ZA) or target
							// (VA), the box is kept only if its distance to such a node is under
							// 100. distance starts at searchDistance, which is at least 100, so
							// only a node distance can pass. Example: ZA set and node distance 60
							// gives 60, accepted; 150 gives at least 100, rejected.
							double distance = searchDistance;
							bool accepted = true;
							if (descriptor.ZA)
							{
								accepted = false;
								distance = System.Math.Min(distance, GetDistance(sourceNode, box));
							}
							if (descriptor.VA)
							{
								accepted = false;
								distance = System.Math.Min(distance, GetDistance(targetNode, box));
							}
							if (accepted || distance < 100.0)
							{
								// Each kept box gets its own placement state from the state's
								// model, the descriptor's BA flag and a score.
								object placementState = state.Q.U(box, edgeLayout, source, target);
								BOA candidate = new BOA(box, placementState, state, descriptor.BA);
								double score = Score(candidate, descriptor, configuration);
								candidate.VD = score;
								result.L(candidate);
							}
						}
					}
				}
			}
			return result;
		}

		// Calculation of maximum number of samples based on the size of the graph and the size of the tested path.
		private static int GetSampleCount(PBA context, SM path)
		{
			// Example: a path of 4 points has 3 segments, giving floor(30/3)=10 samples. With DD
			// at 200 it is floor(15/3)=5. With DD at 600, floor(10/3)=3 is raised to the minimum
			// of 5.
			int num_of_samples_per_edge = BVR.P(System.Math.Floor(30.0 / (path.F() - 1)));
			if (context.DD > 500)
			{
				num_of_samples_per_edge = BVR.P(System.Math.Floor(10.0 / (path.F() - 1)));
			}
			else if (context.DD > 100)
			{
				num_of_samples_per_edge = BVR.P(System.Math.Floor(15.0 / (path.F() - 1)));
			}
			num_of_samples_per_edge = System.Math.Max(num_of_samples_per_edge, 5);
			return num_of_samples_per_edge;
		}
		
		// Calculation of distance that needs to be searched along a path
		private static double GetSearchDistance(SM path)
		{
			// Example: a path length of 800 gives 160; any length up to 500 gives the floor of
			// 100.
			double distance = path.H();
			return System.Math.Max(100.0, distance * 0.2);
		}
		
		private static Configuration[] CreateConfigurations(DJA descriptor, FM segment, bool restrictConfigurations)
		{
			// Each helper fills a separate field, and the pattern it applies depends only on how
			// many configurations were collected.
			Configuration[] list = CollectConfigurations(descriptor, segment, restrictConfigurations);
			AssignSpacings(list);
			AssignShifts(list);
			AssignOffsets(list, descriptor);
			return list;
		}

		private static Configuration[] CollectConfigurations(DJA descriptor, FM segment, bool restrictConfigurations)
		{
			// QA within Epsilon of zero counts as vertical; the sign of GA, with no tolerance,
			// picks upward or downward.
			bool downward = segment.GA < 0.0;
			bool upward = segment.GA > 0.0;
			bool leftward = segment.QA < -Epsilon;
			bool rightward = segment.QA > Epsilon;
			bool vertical = !leftward && !rightward;
			
			bool hasEA = descriptor.EA;
			bool hasOA = descriptor.OA;
			bool hasBA = descriptor.BA;
			bool hasCA = descriptor.CA;
			bool hasLA = descriptor.LA;
			bool hasXA = descriptor.XA;
			
			// With restrictConfigurations, exactly one side is chosen, by whether the segment runs
			// leftward. Otherwise the side follows the segment direction and the LA/XA flags, and
			// CA alone forces towardsSecond. In that case both or neither can be true.
			bool towardsFirst = restrictConfigurations
				? !leftward
				: (rightward && (hasLA || hasXA)) || (vertical && ((upward && hasXA) || (downward && hasLA)));
			bool towardsSecond = restrictConfigurations
				? leftward
				: hasCA || (leftward && (hasLA || hasXA)) || (vertical && ((upward && hasLA) || (downward && hasXA)));
			
			// At most five entries: one forward from BA, a pair of side entries and a pair of
			// backward entries.
			Configuration[] configurations = new Configuration[5]; // this is the size of the maximum number of configurations we can have
			int count = 0;
			
			if (hasBA)
			{
				configurations[count++] = new Configuration(ForwardOrientation, false);
			}
			
			// Side and backward entries come in identical pairs; the Assign methods later give the
			// two copies of each pair different offsets, spacings and shifts.
			if (hasOA && towardsFirst)
			{
				configurations[count++] = new Configuration(SideOrientation, true);
				configurations[count++] = new Configuration(SideOrientation, true);
			}
			else if (hasEA && towardsSecond)
			{
				configurations[count++] = new Configuration(SideOrientation, false);
				configurations[count++] = new Configuration(SideOrientation, false);
			}
			
			if (hasOA && towardsSecond)
			{
				configurations[count++] = new Configuration(BackwardOrientation, false);
				configurations[count++] = new Configuration(BackwardOrientation, false);
			}
			else if (hasEA && towardsFirst)
			{
				configurations[count++] = new Configuration(BackwardOrientation, true);
				configurations[count++] = new Configuration(BackwardOrientation, true);
			}
			
			// When no flag matches, all five unreversed configurations are used.
			if (count == 0)
			{
				configurations[count++] = new Configuration(ForwardOrientation, false);
				configurations[count++] = new Configuration(SideOrientation, false);
				configurations[count++] = new Configuration(SideOrientation, false);
				configurations[count++] = new Configuration(BackwardOrientation, false);
				configurations[count++] = new Configuration(BackwardOrientation, false);
				return configurations;
			}
			// A full array is returned as is. Shorter ones are trimmed so that Length equals
			// count, which the Assign methods switch on.
			if (count >= 5)
			{
				return configurations;
			}
			
			Configuration[] result = new Configuration[count];
			for (int i = 0; i < count; i++)
			{
				result[i] = configurations[i];
			}
			return result;
		}

		private static void AssignOffsets(Configuration[] configurations, DJA descriptor)
		{
			int offset;
			// The offset is RA rounded up, or 40 when RA is not positive. Example: RA 12.3 gives
			// 13.
			if (descriptor.RA > 0.0)
			{
				offset = BVR.P(System.Math.Ceiling(descriptor.RA));
			}
			else
			{
				offset = 40;
			}
			
			// In every layout the forward entry and the first copy of each pair get offset 0, and
			// the second copy gets the offset. Each pair therefore tries one placement at offset 0
			// and one at the offset.
			switch (configurations.Length)
			{
				case 1:
					configurations[0].Offset = 0;
					break;
				case 2:
					configurations[0].Offset = 0;
					configurations[1].Offset = offset;
					break;
				case 3:
					configurations[0].Offset = 0;
					configurations[1].Offset = 0;
					configurations[2].Offset = offset;
					break;
				case 4:
					configurations[0].Offset = 0;
					configurations[1].Offset = offset;
					configurations[2].Offset = 0;
					configurations[3].Offset = offset;
					break;
				case 5:
					configurations[0].Offset = 0;
					configurations[1].Offset = 0;
					configurations[2].Offset = offset;
					configurations[3].Offset = 0;
					configurations[4].Offset = offset;
					break;
			}
		}

		private static void AssignSpacings(Configuration[] configurations)
		{
			// Only the full set of five gets a pattern: the second copy of each pair samples at
			// double spacing, which yields fewer sample positions.
			if (configurations.Length < 5)
			{
				for (int i = 0; i < configurations.Length; i++)
				{
					configurations[i].Spacing = 1;
				}
			}
			else if (configurations.Length == 5)
			{
				configurations[0].Spacing = 1;
				configurations[1].Spacing = 1;
				configurations[2].Spacing = 2;
				configurations[3].Spacing = 1;
				configurations[4].Spacing = 2;
			}
		}
		
		private static void AssignShifts(Configuration[] configurations)
		{
			// In the full set, the first copy of each pair gets shift 1, so its sample ratios stay
			// strictly inside the segment.
			if (configurations.Length < 5)
			{
				for (int i = 0; i < configurations.Length; i++)
				{
					configurations[i].Shift = 0;
				}
			}
			else if (configurations.Length == 5)
			{
				configurations[0].Shift = 0;
				configurations[1].Shift = 1;
				configurations[2].Shift = 0;
				configurations[3].Shift = 1;
				configurations[4].Shift = 0;
			}
		}

		private static bool Touches(UM node, TM box)
		{
			return TM.VA(box, node, 0.0);
		}
		
		private static double GetDistance(UM node, TM box)
		{
			return RND.P(node, box);
		}
		
		/// <summary>
		/// Scores 1 when the configuration's offset matches the wanted distance within Epsilon,
		/// else 0. The wanted distance is 0 for BA labels and RA otherwise; a negative RA gives
		/// every configuration 1. Example: RA 20 makes copies with offset 20 score 1 and copies
		/// with offset 0 score 0.
		/// </summary>
		private static double Score(BOA candidate, DJA descriptor, Configuration configuration)
		{
			double score = 0.0;
			
			double distance;
			if (descriptor.BA)
			{
				distance = 0.0;
			}
			else
			{
				distance = descriptor.RA;
			}
			if (distance < 0 || System.Math.Abs(distance - configuration.Offset) < Epsilon)
			{
				score = 1;
			}
			
			return score;
		}

		/// <summary>
		/// Rotates the direction only when angle is nonzero, then builds the box from Origin, the
		/// anchor and that unit.
		/// </summary>
		private static TM CreateBox(XM anchor, IM direction, double angle)
		{
			IM unit = direction;
			
			if (angle != 0)
				unit = direction.O(angle);
			
			return new TM(Origin, anchor, unit);
		}
		
		private static TM[] CreateBoxes(GOA state, FM segment, Configuration configuration)
		{
			VK boxes = new ZHA();
			XM anchor = state.O.LA;
			IM unitVector = segment.BA();
			DJA descriptor = state.M;
			double angle = descriptor.I;
			
			// Perpendicular to the segment: the segment direction turned by -π/2, then passed
			// through V().
			IM normal = unitVector.O(-System.Math.PI / 2.0);
			normal.V();
			
			sbyte orientation = configuration.Orientation;
			// Forward, unreversed side and reversed backward configurations get one box per
			// enabled direction (GA default, QA normal) at +angle. The rest try each allowed sign
			// of the angle (YA plus, JA minus) and each allowed flip (MA as is, FA adds π), up to
			// four boxes per direction.
			bool single = orientation == ForwardOrientation
				|| (orientation == SideOrientation && !configuration.Reversed)
				|| (orientation == BackwardOrientation && configuration.Reversed);
			
			if (single)
			{
				if (descriptor.GA)
					boxes.L(CreateBox(anchor, DefaultDirection, angle));
				if (descriptor.QA)
					boxes.L(CreateBox(anchor, normal, angle));
			}
			else
			{
				if (descriptor.GA)
				{
					if (descriptor.YA)
					{
						if (descriptor.MA)
							boxes.L(CreateBox(anchor, DefaultDirection, angle));
						if (descriptor.FA)
							boxes.L(CreateBox(anchor, DefaultDirection, angle + System.Math.PI));
					}
					if (descriptor.JA)
					{
						if (descriptor.MA)
							boxes.L(CreateBox(anchor, DefaultDirection, - angle));
						if (descriptor.FA)
							boxes.L(CreateBox(anchor, DefaultDirection, - angle + System.Math.PI));
					}
				}
				if (descriptor.QA)
				{
					if (descriptor.YA)
					{
						if (descriptor.MA)
							boxes.L(CreateBox(anchor, normal, angle));
						if (descriptor.FA)
							boxes.L(CreateBox(anchor, normal, angle + System.Math.PI));
					}
					if (descriptor.JA)
					{
						if (descriptor.MA)
							boxes.L(CreateBox(anchor, normal, - angle));
						if (descriptor.FA)
							boxes.L(CreateBox(anchor, normal, - angle + System.Math.PI));
					}
				}
			}
			
			// If the descriptor enables no direction, a single default-direction box keeps the
			// sampling going.
			if (boxes.Count == 0)
			{
				return new TM[]{CreateBox(anchor, DefaultDirection, angle)};
			}
			return (TM[])((BHA)boxes).SA(new TM[boxes.Count]);
		}

		private static void Place(TM box, FM segment, KM point, Configuration configuration)
		{
			// Forward boxes are moved with AD straight to the sampled point.
			if (configuration.Orientation == ForwardOrientation)
			{
				box.AD(point.P, point.D);
				return ;
			}
			
			IM direction = IM.L(segment.BA());
			if (configuration.Orientation == SideOrientation)
			{
				// Side configurations push the opposite way to backward ones.
				direction = new IM(-direction.R, -direction.Z);
			}
			
			// Pushes the box away by Offset plus TA plus KA, then pulls it back by its corners'
			// least distance to the segment's line less |Offset|. Where the push is perpendicular
			// to the segment, this leaves the nearest corner |Offset| from the line. Example:
			// offset 40 with corners 95 away pulls back 55.
			direction.Q(configuration.Offset + box.TA + box.KA);
			KM lPt = IM.G(point, direction);
			
			box.AD(lPt.P, lPt.D);
			
			KM[] corners = TM.DR(box);
			double originalDistance = GetMinDistance(segment, corners);
			
			IM direction2 = new IM(-direction.R, -direction.Z);
			direction2.V();
			direction2.Q(originalDistance - System.Math.Abs(configuration.Offset));
			lPt = IM.G(lPt, direction2);
			box.AD(lPt.P, lPt.D);
		}

		private static double GetMinDistance(FM segment, KM[] points)
		{
			// Returns Double.MaxValue for an empty array.
			double minDistance = System.Double.MaxValue;
			double distance;
			
			for (int i = 0; i < points.Length; i++)
			{
				distance = GetLineDistance(segment, points[i]);
				if (distance < minDistance)
					minDistance = distance;
			}
			
			return minDistance;
		}

		private static double[] GetSamples(TM box, FM segment, Configuration configuration, int maxSamples)
		{
			// Estimates the box's extent along the segment. A ray from PD along the segment
			// direction, of length max(TA, KA), is cut against the box with TM.RR; twice the
			// distance to the cut is the gap, or 1 when there is no hit.
			KM p0 = box.PD;
			
			IM direction = segment.BA();
			direction.V();
			direction.Q(System.Math.Max(box.TA, box.KA));
			
			KM linePt = IM.G(p0, direction);
			FM line = new FM(p0, linePt);
			
			KM intersectPoint = TM.RR(box, line, 0);
			double extent = 1;
			if (intersectPoint != null)
				extent = 2 * KM.G(p0, intersectPoint);
			
			double gap = extent;
			// The sample count is the segment length over gap times Spacing, clamped to
			// 3..maxSamples and then made odd, so it can reach maxSamples+1. Example: length 200,
			// gap 30 and Spacing 1 give floor(6.67)=6, then 7.
			int length = BVR.P(System.Math.Floor(segment.NA() / (gap * configuration.Spacing)));
			length = System.Math.Max(length, 3);
			length = System.Math.Min(length, maxSamples);
			
			if (length % 2 == 0)
			{
				++length;
			}
			
			double[] samples = new double[length];
			
			// Shift 0 spreads the ratios from 0 to 1, ends included. Shift 1 widens the step and
			// starts one step in, so both ends are left out. Example with 7 samples: shift 0 gives
			// 0, 1/6 … 1; shift 1 gives 1/8 … 7/8.
			double v = 1.0 / (length - 1 + 2 * configuration.Shift);
			for (int i = 0, middle = configuration.Shift; middle < length + configuration.Shift; ++i, ++middle)
				samples[i] = v * middle;
			
			// Sets the last ratio exactly to 1 in case the multiplication rounds below it.
			if (configuration.Shift == 0)
				samples[length - 1] = 1;
			
			return samples;
		}
		
		// Distance from a point to the line through the segment
		private static double GetLineDistance(FM segment, KM point)
		{
			// Takes the squared distance to the start minus the squared projection onto the
			// segment direction; rounding can make this slightly negative, hence the clamp.
			// Example: segment (0,0)-(10,0) and point (3,4) give dot 30, projected 9, 25-9=16,
			// result 4.
			KM start = segment.I;
			KM end = segment.PA;
			double dx = end.P - start.P;
			double dy = end.D - start.D;
			double px = point.P - start.P;
			double py = point.D - start.D;
			
			double dot = px * dx + py * dy;
			
			double projected = (dot * dot) / (dx * dx + dy * dy);
			
			double finaldist = px * px + py * py - projected;
			if (finaldist < 0)
				finaldist = 0;
			
			return System.Math.Sqrt(finaldist);
		}

		/// <summary> Describes one sampling configuration:
		/// 
		/// 1. The orientation of the label box
		/// 2. Whether the orientation is reversed
		/// 3. The spacing factor between samples
		/// 4. The shift of the samples along the segment
		/// 5. The offset from the segment
		/// 
		/// </summary>
		private class Configuration
		{
			internal sbyte Orientation;
			internal bool Reversed;
			/// <summary>
			/// GetSamples reads Spacing and Shift, and Place and Score read Offset; the Assign
			/// methods set all three after construction.
			/// </summary>
			internal double Spacing;
			internal int Shift;
			internal int Offset;

			internal Configuration(sbyte orientation, bool reversed)
			{
				this.Orientation = orientation;
				this.Reversed = reversed;
			}
		}
	}
}
