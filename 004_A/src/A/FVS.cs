/*
 * Builds the list of candidate placements for the label of one graph edge. S reads the layouts of
 * the edge and its two end nodes and works out the label's current box. It then does one of three
 * things: returns that box alone, gathers candidates in the label's own model, or gathers them in
 * a target model and maps each one back through the original model. Gathering asks the model for
 * its own list when the model fails a check on three fixed boxes; otherwise it samples positions
 * along the edge's segments. Sampling combines sides, box orientations and evenly spaced
 * positions, then filters the results by distance to the end nodes and scores them.
 */
using System;
 
namespace A
{
	internal class FVS {
		/// <summary>
		/// One placement slot for a segment. Side is 0, 1 or 2 as set in DetermineSides, and
		/// PlaceBox centers the box on the segment only for 1. Alternate changes which orientations
		/// GetRotatedBoxes builds. GetSides fills the other three fields after construction.
		/// </summary>
		private class PlacementSide
		{
			internal sbyte Side;
			internal bool Alternate;
			internal double SpacingFactor;
			internal int StartOffset;
			internal int Distance;
			
			internal PlacementSide(sbyte side, bool alternate)
			{
				this.Side = side;
				this.Alternate = alternate;
			}
		}
		
		private const double Epsilon = 0.001;
		private const sbyte SideLeft = 0;
		private const sbyte SideOnEdge = 1;
		private const sbyte SideRight = 2;
		
		private FVS()
		{
		}

		/// <summary>
		/// Fixed inputs for IsModelConsistent. A model has to reproduce all three for
		/// SampleCandidates to be used with it.
		/// </summary>
		private static readonly TY[] TestBoxes = new TY[]{new TY(15d, 5d, 30d, 10d, 1d, 0d), new TY(- 15d, - 15d, 100d, 30d, 0.5, 0.5), new TY(50d, 90d, 40d, 15d, 0d, - 1d)};
		private static readonly IY UpVector = new IY(0d, - 1d);
		private static readonly RY Origin = new RY(0d, 0d);
		
		/// <summary>
		/// Feeds each test box to G, then passes the returned parameter back into U along with the
		/// test box's DE. The check holds only if TY.TE accepts the original box and the result
		/// with tolerance argument 1. A CME model skips the test, and a NotSupportedException
		/// counts as a failure.
		/// </summary>
		private static bool IsModelConsistent(IQE model, NQE edgeLayout, FQE sourceLayout, FQE targetLayout)
		{
			if (model is CME)
				return true;
			try
			{
				for (int i = 0; i < TestBoxes.Length; i++)
				{
					object param = model.G(TestBoxes[i], edgeLayout, sourceLayout, targetLayout);
					TY box = model.U(TestBoxes[i].DE, edgeLayout, sourceLayout, targetLayout, param);
					if (!TY.TE(TestBoxes[i], box, 1d))
					{
						return false;
					}
				}
			}
			catch (System.NotSupportedException )
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// With currentOnly set, the result has exactly one entry, built from the label's current
		/// box. Otherwise candidates come from GetCandidates, either directly or through
		/// targetModel.
		/// </summary>
		internal static MBE S(FZE graph, ABE edge, UQE label, IQE targetModel, bool currentOnly, bool allSides, bool adjust)
		{
			MBE result = new MBE();
			NQE edgeLayout = graph.ZC(edge);
			FQE sourceLayout = graph.IC(edge.O);
			FQE targetLayout = graph.IC(edge.G);
			IQE model = label.V;
			// A label without its own parameter falls back to the model's H. A label without a
			// model keeps null and uses its stored box K unchanged.
			object param = label.F == null && model != null ? model.H : label.F;
			TY box;
			if (model == null)
			{
				box = label.K;
			}
			else
			{
				box = model.U(label.K.DE, edgeLayout, sourceLayout, targetLayout, param);
			}
			
			if (currentOnly)
			{
				result.M(new JQE(box, param, label, true));
			}
			else if (targetModel == null || targetModel == model)
			{
				result.D(GetCandidates(graph, edge, label, model, allSides, adjust));
			}
			else
			{
				// Converts the current box into targetModel's parameter and builds a temporary
				// label in that model, keeping the original preferences. Each resulting candidate
				// is then rebuilt in the original model so callers receive boxes and parameters
				// for the label they passed in.
				object targetParam = targetModel.G(box, edgeLayout, sourceLayout, targetLayout);
				UQE converted = CreateLabel(label.K, targetModel, targetParam, label.Z);
				MBE candidates = GetCandidates(graph, edge, converted, targetModel, allSides, adjust);
				for (JU cursor = candidates.JE(); cursor.O; cursor.G())
				{
					JQE candidate = (JQE) cursor.SE;
					result.M(ConvertCandidate(candidate, label, model, edgeLayout, sourceLayout, targetLayout));
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// With no model, the candidate box is kept and the parameter is null. Otherwise the box
		/// goes through G and U of the original model, so the returned box is what that model
		/// yields for the derived parameter. The flag IS is carried over unchanged.
		/// </summary>
		private static JQE ConvertCandidate(JQE candidate, UQE label, IQE model, NQE edgeLayout, FQE sourceLayout, FQE targetLayout)
		{
			if (model == null)
			{
				return new JQE(candidate.VS, null, label, candidate.IS);
			}
			object param = model.G(candidate.VS, edgeLayout, sourceLayout, targetLayout);
			TY box = model.U(candidate.VS.DE, edgeLayout, sourceLayout, targetLayout, param);
			return new JQE(box, param, label, candidate.IS);
		}
		
		private static UQE CreateLabel(TY box, IQE model, object param, AHE preferences)
		{
			YQE result = new YQE();
			result.Q = model;
			result.F = param;
			result.Z = preferences;
			result.K = box;
			return result;
		}
		
		private static MBE GetCandidates(FZE graph, ABE edge, UQE label, IQE model, bool allSides, bool adjust)
		{
			NQE edgeLayout = graph.ZC(edge);
			FQE sourceLayout = graph.IC(edge.O);
			FQE targetLayout = graph.IC(edge.G);
			// Sampling runs when the model is null or passes IsModelConsistent. Only a model that
			// fails the check supplies its own candidates through O.
			return model != null && !IsModelConsistent(model, edgeLayout, sourceLayout, targetLayout)?model.O(label, edgeLayout, sourceLayout, targetLayout):SampleCandidates(graph, edge, label, allSides, adjust);
		}

		private static MBE SampleCandidates(FZE graph, ABE edge, UQE label, bool allSides, bool adjust)
		{
			AY sourceBounds = CJE.Q(graph, edge.O);
			AY targetBounds = CJE.Q(graph, edge.G);
			FQE sourceLayout = graph.IC(edge.O);
			FQE targetLayout = graph.IC(edge.G);
			NQE edgeLayout = graph.ZC(edge);
			VY segments = EJE.RE(edgeLayout, sourceLayout, targetLayout, 0d);
			MBE result = new MBE();
			// An edge with no segments yields an empty list.
			if (segments.Q() == 0)
			{
				return result;
			}
			TY labelBox = label.K;
			// A box with a zero HE or UE is not sampled. The label's model produces a single
			// candidate from its current parameter, marked with false.
			if (labelBox.HE == 0d || labelBox.UE == 0d)
			{
				LY size = label.K.DE;
				object param = label.F;
				TY box = label.V.U(size, edgeLayout, sourceLayout, targetLayout, param);
				result.M(new JQE(box, param, label, false));
				return result;
			}
			AHE preferences = label.Z;
			// Never below 100, so with neither NE nor LE set, the test further down always passes.
			// A segment list whose H is 800 gives 160.
			double minDistance = GetMinDistance(segments);
			int maxSamples = GetMaxSampleCount(graph, segments);
			int last = segments.Q() - 1;
			// Visits every segment index below the last one, and skips segments whose PE is not
			// positive.
			for (int i = 0; i < last; i++)
			{
				CY segment = segments.J(i);
				if (!(segment.PE() > 0d))
				{
					continue;
				}
				PlacementSide[] sides = GetSides(preferences, segment, allSides);
				for (int s = 0; s < sides.Length; s++)
				{
					PlacementSide side = sides[s];
					TY[] boxes = GetRotatedBoxes(label, segment, side);
					for (int b = 0; b < boxes.Length; b++)
					{
						TY box = boxes[b];
						double[] ratios = GetSampleRatios(box, segment, side, maxSamples);
						for (int r = 0; r < ratios.Length; r++)
						{
							TY candidateBox = new TY(box);
							IY offset = segment.RE();
							offset.V(ratios[r]);
							RY point = IY.F(segment.W, offset);
							PlaceBox(candidateBox, segment, point, side);
							if (adjust)
							{
								EJE.ES(candidateBox);
							}
							double distance = minDistance;
							bool accept = true;
							// When NE or LE is set, acceptance depends only on the nearest
							// distance from the candidate box to the chosen end node's bounds. For
							// example, 30 accepts the candidate and 120 rejects it.
							if (preferences.NE)
							{
								accept = false;
								distance = Math.Min(distance, GetDistance(sourceBounds, candidateBox));
							}
							if (preferences.LE)
							{
								accept = false;
								distance = Math.Min(distance, GetDistance(targetBounds, candidateBox));
							}
							if (accept || distance < 100d)
							{
								// Stores the parameter of the label's model for the sampled box so
								// the candidate can be reproduced by that model. Without a model
								// the parameter stays null.
								object param = label.V != null ? label.V.G(candidateBox, edgeLayout, sourceLayout, targetLayout) : null;
								JQE candidate = new JQE(candidateBox, param, label, preferences.RE);
								double profit = GetProfit(candidate, preferences, side);
								candidate.LS = profit;
								result.M(candidate);
							}
						}
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// The budget is shared across segments. With 4 segments (divisor 3), a graph with SS up to
		/// 100 gets floor(30/3)=10. Above 500, floor(10/3)=3 is raised to the floor of 5.
		/// </summary>
		private static int GetMaxSampleCount(FZE graph, VY segments)
		{
			int count = MAC.S(Math.Floor(30d / (segments.Q() - 1)));
			if (graph.SS > 500)
			{
				count = MAC.S(Math.Floor(10d / (segments.Q() - 1)));
			}
			else if (graph.SS > 100)
			{
				count = MAC.S(Math.Floor(15d / (segments.Q() - 1)));
			}
			count = Math.Max(count, 5);
			return count;
		}

		private static double GetMinDistance(VY segments)
		{
			double length = segments.H();
			return Math.Max(100d, length * 0.2);
		}

		private static PlacementSide[] GetSides(AHE preferences, CY segment, bool allSides)
		{
			PlacementSide[] sides = DetermineSides(preferences, segment, allSides);
			AssignSpacingFactors(sides);
			AssignStartOffsets(sides);
			AssignDistances(sides, preferences);
			return sides;
		}

		/// <summary>
		/// Segment direction comes from the sign of FE and from VE beyond ±0.001; a small VE counts
		/// as horizontal. With allSides, the orientation tests rely on direction only. Each chosen
		/// side is added twice so AssignDistances can give one copy distance 0 and the other the
		/// preferred distance.
		/// </summary>
		private static PlacementSide[] DetermineSides(AHE preferences, CY segment, bool allSides)
		{
			bool leftward = segment.FE < 0d;
			bool rightward = segment.FE > 0d;
			bool upward = segment.VE < - 0.001;
			bool downward = segment.VE > 0.001;
			bool horizontal = !upward && !downward;
			bool optionA = preferences.TE;
			bool optionB = preferences.KE;
			bool onEdge = preferences.RE;
			bool optionC = preferences.ME;
			bool optionD = preferences.DE;
			bool optionE = preferences.JE;
			// At most 1 on-edge entry plus two pairs, so five slots always suffice.
			PlacementSide[] sides = new PlacementSide[5];
			int count = 0;
			bool alternateFits = allSides
				? downward || horizontal
				: (downward && (optionD || optionE)) || (rightward && horizontal && optionE) || (leftward && horizontal && optionD);
			bool regularFits = allSides
				? upward
				: optionC || (upward && (optionD || optionE)) || (rightward && horizontal && optionD) || (leftward && horizontal && optionE);
			
			if (onEdge)
			{
				sides[count++] = new PlacementSide(1, false);
			}
			
			if (optionB && alternateFits)
			{
				sides[count++] = new PlacementSide(0, true);
				sides[count++] = new PlacementSide(0, true);
			}
			else if (optionA && regularFits)
			{
				sides[count++] = new PlacementSide(0, false);
				sides[count++] = new PlacementSide(0, false);
			}
			
			if (optionB && regularFits)
			{
				sides[count++] = new PlacementSide(2, false);
				sides[count++] = new PlacementSide(2, false);
			}
			else if (optionA && alternateFits)
			{
				sides[count++] = new PlacementSide(2, true);
				sides[count++] = new PlacementSide(2, true);
			}
			
			// If no preference matched, every side is offered: one on-edge entry and two copies
			// each of sides 0 and 2.
			if (count == 0)
			{
				sides[count++] = new PlacementSide(1, false);
				sides[count++] = new PlacementSide(0, false);
				sides[count++] = new PlacementSide(0, false);
				sides[count++] = new PlacementSide(2, false);
				sides[count++] = new PlacementSide(2, false);
				return sides;
			}
			
			// Callers index by Length, so unused slots are cut off.
			if (count < 5)
			{
				PlacementSide[] trimmed = new PlacementSide[count];
				for (int i = 0; i < count; i++)
				{
					trimmed[i] = sides[i];
				}
				sides = trimmed;
			}
			return sides;
		}
	
		/// <summary>
		/// A positive CE is rounded up (12.3 gives 13); otherwise 40 is used. In each pair the
		/// first copy sits at 0 and the second at that distance, and the on-edge entry always gets
		/// 0.
		/// </summary>
		private static void AssignDistances(PlacementSide[] sides, AHE preferences)
		{
			int distance;
			if (preferences.CE > 0d)
			{
				distance = MAC.S(Math.Ceiling(preferences.CE));
			}
			else
			{
				distance = 40;
			}
			
			switch (sides.Length)
			{
				
				case 1: 
					sides[0].Distance = 0;
					break;
				
				case 2: 
					sides[0].Distance = 0;
					sides[1].Distance = distance;
					break;
				
				case 3: 
					sides[0].Distance = 0;
					sides[1].Distance = 0;
					sides[2].Distance = distance;
					break;
				
				case 4: 
					sides[0].Distance = 0;
					sides[1].Distance = distance;
					sides[2].Distance = 0;
					sides[3].Distance = distance;
					break;
				
				case 5: 
					sides[0].Distance = 0;
					sides[1].Distance = 0;
					sides[2].Distance = distance;
					sides[3].Distance = 0;
					sides[4].Distance = distance;
					break;
				}
		}

		/// <summary>
		/// Only the five-entry layout widens sample spacing, doubling it for the far copy of each
		/// side pair.
		/// </summary>
		private static void AssignSpacingFactors(PlacementSide[] sides)
		{
			if (sides.Length < 5)
			{
				for (int i = 0; i < sides.Length; i++)
				{
					sides[i].SpacingFactor = 1d;
				}
			}
			else if (sides.Length == 5)
			{
				sides[0].SpacingFactor = 1d;
				sides[1].SpacingFactor = 1d;
				sides[2].SpacingFactor = 2d;
				sides[3].SpacingFactor = 1d;
				sides[4].SpacingFactor = 2d;
			}
		}

		/// <summary>
		/// In the five-entry layout, the near copy of each side pair gets offset 1. GetSampleRatios
		/// then keeps those samples off the segment ends.
		/// </summary>
		private static void AssignStartOffsets(PlacementSide[] sides)
		{
			if (sides.Length < 5)
			{
				for (int i = 0; i < sides.Length; i++)
				{
					sides[i].StartOffset = 0;
				}
			}
			else if (sides.Length == 5)
			{
				sides[0].StartOffset = 0;
				sides[1].StartOffset = 1;
				sides[2].StartOffset = 0;
				sides[3].StartOffset = 1;
				sides[4].StartOffset = 0;
			}
		}

		private static bool Intersects(AY bounds, TY box)
		{
			return TY.LE(box, bounds, 0d);
		}

		private static double GetDistance(AY bounds, TY box)
		{
			return AVS.S(bounds, box);
		}

		/// <summary>
		/// On-edge preferences compare against 0, others against CE. A negative CE scores every
		/// side 1. With CE of 40, a side at Distance 40 scores 1 and one at 0 scores 0.
		/// </summary>
		private static double GetProfit(JQE candidate, AHE preferences, PlacementSide side)
		{
			double result = 0d;
			double distance = preferences.RE ? 0d : preferences.CE;
			if (distance < 0d || Math.Abs(distance - side.Distance) < 0.001)
			{
				result = 1d;
			}
			return result;
		}

		private static TY CreateBox(LY size, IY up, double angle)
		{
			IY direction;
			direction = angle != 0d?up.K(angle):up;
			return new TY(Origin, size, direction);
		}

		private static TY[] GetRotatedBoxes(UQE label, CY segment, PlacementSide side)
		{
			DBE boxes = new IES();

			LY size = label.K.DE;
			IY direction = segment.RE();
			AHE preferences = label.Z;
			double angle = preferences.W;
			IY normal = direction.K(- Math.PI / 2d);
			normal.R();
			// Side 1, side 0 without Alternate and side 2 with Alternate keep the preferred angle
			// as is. The other combinations add the variants chosen by AE/IE (sign of the angle)
			// and ZE/QE (angle as is or turned by π).
			bool keepAngle = side.Side == 1 || (side.Side == 0 && !side.Alternate) || (side.Side == 2 && side.Alternate);
			if (keepAngle)
			{
				if (preferences.FE)
					boxes.M(CreateBox(size, UpVector, angle));
				if (preferences.VE)
					boxes.M(CreateBox(size, normal, angle));
			}
			else
			{
				if (preferences.FE)
				{
					if (preferences.AE)
					{
						if (preferences.ZE)
							boxes.M(CreateBox(size, UpVector, angle));
						if (preferences.QE)
							boxes.M(CreateBox(size, UpVector, angle + Math.PI));
					}
					if (preferences.IE)
					{
						if (preferences.ZE)
							boxes.M(CreateBox(size, UpVector, - angle));
						if (preferences.QE)
							boxes.M(CreateBox(size, UpVector, - angle + Math.PI));
					}
				}
				if (preferences.VE)
				{
					if (preferences.AE)
					{
						if (preferences.ZE)
							boxes.M(CreateBox(size, normal, angle));
						if (preferences.QE)
							boxes.M(CreateBox(size, normal, angle + Math.PI));
					}
					if (preferences.IE)
					{
						if (preferences.ZE)
							boxes.M(CreateBox(size, normal, - angle));
						if (preferences.QE)
							boxes.M(CreateBox(size, normal, - angle + Math.PI));
					}
				}
			}
			
			// When no preference flags produce a box, a single box along UpVector with the
			// preferred angle is used.
			if (boxes.Count == 0)
				return new TY[]{CreateBox(size, UpVector, angle)};
			return (TY[]) ((DES) boxes).GE(new TY[boxes.Count]);
		}

		/// <summary>
		/// Side 1 centers the box on the sample point. For other sides the box is first pushed away
		/// along the normal (flipped for side 0) by Distance plus HE plus UE. Then it is pulled
		/// back so its nearest corner lies Distance from the segment's line, assuming back has unit
		/// length after R.
		/// </summary>
		private static void PlaceBox(TY box, CY segment, RY point, PlacementSide side)
		{
			if (side.Side == 1)
			{
				box.ES(point.S, point.P);
				return;
			}
			
			IY normal = IY.M(segment.RE());
			if (side.Side == 0)
			{
				normal = new IY(- normal.L, - normal.T);
			}
			
			normal.V(side.Distance + box.HE + box.UE);
			RY center = IY.F(point, normal);
			box.ES(center.S, center.P);
			RY[] corners = TY.EC(box);
			double closest = GetMinDistanceToLine(segment, corners);
			IY back = new IY(- normal.L, - normal.T);
			back.R();
			// The pull-back is the gap between the nearest corner and the line, minus the wanted
			// distance.
			back.V(closest - Math.Abs(side.Distance));
			center = IY.F(center, back);
			box.ES(center.S, center.P);
		}
		
		private static double GetMinDistanceToLine(CY line, RY[] points)
		{
			double result = double.MaxValue;

			for (int i = 0; i < points.Length; i++)
			{
				double distance = GetDistanceToLine(line, points[i]);
				if (distance < result)
				{
					result = distance;
				}
			}

			return result;
		}

		/// <summary>
		/// Extent is twice the distance from the box center to where the ray along the segment
		/// meets the box, or 1 when no intersection is found. For example, a length of 200 with
		/// extent 30 and factor 1 gives floor(6.67)=6. That is clamped to between 3 and maxSamples,
		/// then made odd, giving 7.
		/// </summary>
		private static double[] GetSampleRatios(TY box, CY segment, PlacementSide side, int maxSamples)
		{
			RY center = box.BS;
			IY direction = segment.RE();
			direction.R();
			direction.V(Math.Max(box.HE, box.UE));
			RY end = IY.F(center, direction);

			CY ray = new CY(center, end);

			RY intersection = TY.SC(box, ray, 0d);
			double extent;
			if (intersection == null)
			{
				extent = 1d;
			}
			else
			{
				extent = 2d * RY.F(center, intersection);
			}

			int count = MAC.S(Math.Floor(segment.PE() / (extent * side.SpacingFactor)));
			count = Math.Max(count, 3);
			count = Math.Min(count, maxSamples);
			// Forcing an odd count puts a sample at the midpoint; an even maxSamples can thus be
			// exceeded by one.
			if (count % 2 == 0)
			{
				count++;
			}
			// With offset 0 and a count of 5, the step is 0.25 and the ratios are 0, 0.25, 0.5,
			// 0.75 and 1. With offset 1 the step is 1/6 and the ratios run from 1/6 to 5/6, never
			// touching the ends.
			double step = 1d / (count - 1 + 2 * side.StartOffset);
			double[] ratios = new double[count];
			int index = 0;
			for (int k = side.StartOffset; k < count + side.StartOffset; k++)
			{
				ratios[index++] = step * k;
			}
			if (side.StartOffset == 0)
			{
				// Sets the last ratio to exactly 1 so rounding in step times k cannot fall short
				// of the segment end.
				ratios[count - 1] = 1d;
			}
			return ratios;
		}

		/// <summary>
		/// Gives the perpendicular distance to the infinite line through the segment's ends, not to
		/// the segment. It subtracts the squared projection from the squared length of the point
		/// offset.
		/// </summary>
		private static double GetDistanceToLine(CY line, RY point)
		{
			RY start = line.W;
			RY end = line.BE;
			double dx = end.S - start.S;
			double dy = end.P - start.P;
			double px = point.S - start.S;
			double py = point.P - start.P;
			double dot = px * dx + py * dy;
			double projected = dot * dot / (dx * dx + dy * dy);
			double squared = px * px + py * py - projected;
			// Rounding can make the difference slightly negative for points on the line; clamping
			// keeps Sqrt from returning NaN.
			if (squared < 0d)
			{
				squared = 0d;
			}
			return Math.Sqrt(squared);
		}
	}
}
