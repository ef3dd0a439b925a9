/*
 * Removes node overlaps in two phases after running the optional core layout, with edges hidden
 * for the whole run. The first phase repeatedly triangulates the node boxes held in an
 * OverlapRemovalContext, recomputes the active links and relaxes them as springs until the total
 * energy drops to zero. The second phase then finds pairs of boxes that still overlap, adds links
 * for them and relaxes again until no overlap remains. Both phases stop on abort or timeout. The
 * fields startTime, iterationCount and aborted are reset by ApplyLayout and shared with every
 * RelaxSprings call of that run.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Organic
{
	/// <summary>
	/// Layout stage that removes node overlaps by relaxing spring forces between neighboring nodes.
	/// </summary>
	public class OrganicRemoveOverlapsStage : LayoutStageBase
	{

		/// <summary>
		/// Creates an instance with the given core layout.
		/// </summary>
		public OrganicRemoveOverlapsStage(ILayoutAlgorithm core = null) : base(core)
		{
		}


		/// <summary>
		/// Gathers overlapping box pairs for IntersectionAlgorithm. A pair gets a link only if at
		/// least one box is not fixed, since two fixed boxes cannot be moved apart. hasOverlap
		/// stays false if no such pair is seen.
		/// </summary>
		private class OverlapIntersectionHandler : IntersectionAlgorithm.IIntersectionHandler
		{
			internal OverlapIntersectionHandler(OverlapRemovalContext context)
			{
				this.context = context;
			}

			public virtual bool HasOverlap()
			{
				return hasOverlap;
			}

			public virtual void CheckIntersection(object object1, object object2)
			{
				NodeBox first = (NodeBox)object1;
				NodeBox second = (NodeBox)object2;
				if (NodeBox.Overlaps(first, second))
				{
					if (!first.IsFixed() || !second.IsFixed())
					{
						context.AddLink(first, second);
						hasOverlap = true;
					}
				}
			}

			private readonly OverlapRemovalContext context;

			private bool hasOverlap;
		}

		/// <summary>
		/// The maximum algorithm duration allowed.
		/// </summary>
		/// <exception cref="ArgumentException">if the value is less than 0</exception>
		/// <value>The maximum duration in milliseconds.</value>
		public virtual long MaximumDuration
		{
			get
			{
				return maximumDuration;
			}
			set
			{
				if (value < 0L)
				{
					throw new ArgumentException("Maximum duration is negative: " + value.ToString());
				}
				maximumDuration = value;
			}
		}

		public virtual double MinimumNodeDistance
		{
			get
			{
				return minimumNodeDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative minimum node distance: " + value.ToString());
				}
				minimumNodeDistance = value;
			}
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			if (CoreLayout != null)
			{
				CoreLayout.ApplyLayout(graph);
			}
			// RelaxSprings measures elapsed time from startTime against maximumDuration. Any
			// RelaxSprings call can set aborted, which ends both loops below.
			startTime = LangSupport.GetFixedTimeMillis();
			aborted = false;
			iterationCount = 0;
			LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
			// The edges stay hidden until UnhideAll at the end, which also runs after an abort.
			layoutGraphHider.Hide(graph.GetEdgeCursor());
			OverlapRemovalContext context = new OverlapRemovalContext(graph, minimumNodeDistance);
			// Starting at MaxValue lets the first loop run at least one relaxation.
			double energy = double.MaxValue;
			AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
			// RelaxSprings returns double.MinValue when the link forces carry no energy. That
			// value is at most 0, so it ends this loop as well.
			while (!abortHandler.Check())
			{
				if (aborted || energy <= 0.0)
				{
					break;
				}
				DelaunayTriangulator.Triangulate(context);
				for (int i = 0; i < context.GetActiveLinkCount(); i++)
				{
					context.GetLink(i).Recompute();
				}
				energy = RelaxSprings(context, abortHandler);
			}
			bool hasOverlap = true;
			while (!abortHandler.Check() && !aborted && hasOverlap)
			{
				DelaunayTriangulator.Triangulate(context);
				OverlapIntersectionHandler handler = new OverlapIntersectionHandler(context);
				IntersectionAlgorithm.Intersect(context.GetBoxList(), handler);
				hasOverlap = handler.HasOverlap();
				// With hasOverlap false, continue only re-tests the loop condition, which then
				// fails.
				if (!hasOverlap)
				{
					continue;
				}
				for (int j = 0; j < context.GetActiveLinkCount(); j++)
				{
					context.GetLink(j).Recompute();
				}
				// Here double.MinValue means ApplyLinkForces found zero energy, so relaxing again
				// would not move anything.
				if (RelaxSprings(context, abortHandler) == double.MinValue)
				{
					break;
				}
			}
			context.ApplyCenters();
			layoutGraphHider.UnhideAll();
		}

		/// <summary>
		/// Sweeps the movable boxes and places each one at the stiffness-weighted mean of the spots
		/// its links pull it toward: the other end's center plus the current offset, scaled to the
		/// link's ideal length. Example: other end at (0,0), box at (3,4) and ideal length 10 give
		/// distance 5, scale 2 and target (6,8). Returns the running total energy.
		/// </summary>
		private double RelaxSprings(OverlapRemovalContext context, AbortHandler abortHandler)
		{
			double energy = context.ApplyLinkForces();
			if (energy == 0.0)
			{
				return double.MinValue;
			}
			// Setting the previous energy to twice the start passes the first convergence test,
			// because 2E − E = E exceeds 0.0001·2E.
			double previousEnergy = 2.0 * energy;
			ObjectArrayList boxes = context.GetMovableBoxes();
			// Abort and time are checked only every 500 sweeps for more than 5000 boxes, or every
			// 1500 otherwise. The count lives in a field, so it carries over between calls.
			int checkInterval = (boxes.Count > 5000) ? 500 : 1500;
			while (!aborted && energy > 0.0 && previousEnergy - energy > ConvergenceThreshold * previousEnergy)
			{
				iterationCount++;
				previousEnergy = energy;
				for (int i = 0; i < boxes.Count; i++)
				{
					NodeBox box = (NodeBox)boxes[i];
					if (box.GetDisplacement() > 0.0 && !box.IsMoved())
					{
						double sumX = 0.0;
						double sumY = 0.0;
						double totalStiffness = 0.0;
						double maxFixedY = double.MinValue;
						for (int j = 0; j < box.GetLinkCount(); j++)
						{
							SpringForce link = box.GetLinkAt(j);
							NodeBox other = link.OtherEnd(box);
							double otherX = other.GetCenterX();
							double otherY = other.GetCenterY();
							// maxFixedY is the largest center y of any fixed neighbor. It serves
							// as the bound passed to ConstrainTopBound below.
							if (other.IsFixed() && otherY > maxFixedY)
							{
								maxFixedY = otherY;
							}
							double dx = box.GetCenterX() - otherX;
							double dy = box.GetCenterY() - otherY;
							double distance = Math.Sqrt(dx * dx + dy * dy);
							if (distance == 0.0)
							{
								// Boxes with the same center have no direction; the push goes
								// along the x axis.
								dx = 1.0;
								dy = 0.0;
								distance = 1.0;
							}
							double scale = link.IdealLength() / distance;
							double stiffness = link.Stiffness();
							sumX += stiffness * (otherX + scale * dx);
							sumY += stiffness * (otherY + scale * dy);
							totalStiffness += stiffness;
						}
						box.SetCenterX(sumX / totalStiffness);
						box.SetCenterY(sumY / totalStiffness);
						for (int k = 0; k < box.GetLinkCount(); k++)
						{
							SpringForce link = box.GetLinkAt(k);
							double oldEnergy = link.Energy();
							double newEnergy = link.UpdateEnergy();
							double delta = newEnergy - oldEnergy;
							// A box whose link to a fixed box did not lose positive energy is
							// marked moved and is skipped in later sweeps.
							if (link.OtherEnd(box).IsFixed() && newEnergy >= oldEnergy && newEnergy > 0.0)
							{
								box.SetMoved(true);
							}
							// Each change in link energy updates the running total and the
							// displacement of both ends.
							if (delta != 0.0)
							{
								energy += delta;
								link.From().AddDisplacement(delta);
								link.To().AddDisplacement(delta);
							}
						}
						if (box.GetDisplacement() >= box.GetPreviousDisplacement() && box.IsMoved())
						{
							box.ConstrainTopBound(maxFixedY + BoundaryPadding);
						}
					}
				}
				if (iterationCount >= checkInterval)
				{
					iterationCount = 0;
					long elapsed = LangSupport.GetFixedTimeMillis() - startTime;
					// Setting aborted also stops both loops in ApplyLayout.
					if (abortHandler.Check() || elapsed > maximumDuration)
					{
						aborted = true;
						break;
					}
				}
			}
			return energy;
		}

		private const double ConvergenceThreshold = 0.0001;

		internal const double BoundaryPadding = 0.1;

		private long startTime;

		private int iterationCount;

		private bool aborted;

		public static readonly NodeDpKey<bool> FixedNodeDpKey = new NodeDpKey<bool>(typeof(OrganicRemoveOverlapsStage), "FixedNodeDpKey");

		private double minimumNodeDistance = 10.0;

		/// <summary>
		/// This is long.MaxValue, so elapsed time can never exceed it and the time limit stays off
		/// by default.
		/// </summary>
		private long maximumDuration = 9223372036854775807L;
	}
}
