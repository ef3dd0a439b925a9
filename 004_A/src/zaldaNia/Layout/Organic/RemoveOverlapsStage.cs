/*
 * Runs the optional core layout, then applies a ShuffleLayout. If the nodes moved too far compared
 * with the size of the drawing, it spreads the stored centers away from their mean and shuffles
 * again. centerX and centerY hold the reference centers that each round's moves are measured
 * against. Each retry rescales them and writes them back into the graph.
 */
using System;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Organic
{
	/// <summary>
	/// Layout algorithm that removes overlaps in a graph.
	/// </summary>
	public class RemoveOverlapsStage : ILayoutAlgorithm, ILayoutStage
	{
		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown if <paramref name="minimumNodeDistance"/> is negative.</exception>
		/// <param name="minimumNodeDistance">the minimum distance between overlapping nodes</param>
		public RemoveOverlapsStage(double minimumNodeDistance)
			: this(new RandomSampler(42L), minimumNodeDistance)
		{
		}

		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		internal RemoveOverlapsStage(RandomSampler random, double minimumNodeDistance)
		{
			if (minimumNodeDistance < 0.0)
			{
				throw new ArgumentException("Minimum node distance is negative: " + minimumNodeDistance.ToString());
			}
			this.minimumNodeDistance = minimumNodeDistance;
		}

		/// <summary>
		/// Gets or sets the minimum distance between nodes.
		/// </summary>
		/// <returns>
		/// The minimum distance between nodes.
		/// </returns>
		/// <exception cref="ArgumentException">Thrown if the minimum node distance is set to a negative value.</exception>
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
					throw new ArgumentException("Minimum node distance is negative: " + value.ToString());
				}
				minimumNodeDistance = value;
			}
		}

		public virtual void ApplyLayout(LayoutGraph graph)
		{
			if (coreLayout != null)
			{
				coreLayout.ApplyLayout(graph);
			}
			// An empty graph returns here, which also keeps the divisions by nodes.Length from
			// reaching zero.
			if (graph.N < 1)
			{
				return;
			}
			nodes = graph.GetNodeArray();
			centerX = new double[nodes.Length];
			centerY = new double[nodes.Length];
			paddedWidth = new double[nodes.Length];
			paddedHeight = new double[nodes.Length];
			double sumX = 0.0;
			double sumY = 0.0;
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			// Records each center, sums the centers for the mean and builds the bounding box from
			// the unpadded node sizes.
			for (int i = nodes.Length - 1; i >= 0; i--)
			{
				INodeLayout nodeLayout = graph.GetNodeLayout(nodes[i]);
				if (minimumNodeDistance > 0.0)
				{
					paddedWidth[i] = nodeLayout.Width + minimumNodeDistance;
					paddedHeight[i] = nodeLayout.Height + minimumNodeDistance;
				}
				else
				{
					paddedWidth[i] = nodeLayout.Width;
					paddedHeight[i] = nodeLayout.Height;
				}
				double nodeCenterX = nodeLayout.X + nodeLayout.Width / 2.0;
				double nodeCenterY = nodeLayout.Y + nodeLayout.Height / 2.0;
				sumX += (centerX[i] = nodeCenterX);
				sumY += (centerY[i] = nodeCenterY);
				double halfWidth = 0.5 * nodeLayout.Width;
				double halfHeight = 0.5 * nodeLayout.Height;
				if (nodeCenterX + halfWidth > maxX)
				{
					maxX = nodeCenterX + halfWidth;
				}
				if (nodeCenterY + halfHeight > maxY)
				{
					maxY = nodeCenterY + halfHeight;
				}
				if (nodeCenterX - halfWidth < minX)
				{
					minX = nodeCenterX - halfWidth;
				}
				if (nodeCenterY - halfHeight < minY)
				{
					minY = nodeCenterY - halfHeight;
				}
			}
			// The floor of 1 keeps sqrt(area) above zero, for example when every node has zero
			// size at the same point.
			double area = Math.Max((maxX - minX) * (maxY - minY), 1.0);
			ShuffleLayout shuffleLayout = new ShuffleLayout();
			shuffleLayout.MinimumNodeDistance = minimumNodeDistance;
			shuffleLayout.SimpleMode = false;
			shuffleLayout.BarycenterMode = true;
			shuffleLayout.HorizontalOverlapCriterion = HorizontalOverlapCriterion.LessMovement;
			int remainingRounds = 10;
			bool repeat;
			do
			{
				shuffleLayout.ApplyLayout(graph);
				double sumSquaredMoves = 0.0;
				double maxSquaredMove = 0.0;
				for (int j = nodes.Length - 1; j >= 0; j--)
				{
					double dx = centerX[j] - graph.GetCenterX(nodes[j]);
					double dy = centerY[j] - graph.GetCenterY(nodes[j]);
					sumSquaredMoves += dx * dx + dy * dy;
					maxSquaredMove = Math.Max(maxSquaredMove, dx * dx + dy * dy);
				}
				// ratio is the root-mean-square move divided by 2.5% of sqrt(area). Example: area
				// 10000 gives a unit of 2.5, and an RMS move of 5 gives ratio 2.
				sumSquaredMoves /= (double)nodes.Length;
				double ratio = Math.Sqrt(sumSquaredMoves) / (Math.Sqrt(area) * 0.025);
				// The post-decrement runs only when ratio > 1.01. It allows at most 10 retries, so
				// 11 shuffles in all. No retry happens if the largest single move is below
				// minimumNodeDistance.
				repeat = (ratio > 1.01 && remainingRounds-- > 0 && Math.Sqrt(maxSquaredMove) >= minimumNodeDistance);
				if (repeat)
				{
					double meanX = sumX / (double)nodes.Length;
					double meanY = sumY / (double)nodes.Length;
					sumY = 0.0;
					sumX = 0.0;
					// The factor grows with ratio and is capped at 2. With ratio 2 it is 1.05 +
					// 0.05·√2 ≈ 1.12. The area is scaled by factor² to match the linear stretch.
					double factor = Math.Min(2.0, 1.05 + Math.Sqrt(ratio) * 0.05);
					area *= factor * factor;
					for (int k = nodes.Length - 1; k >= 0; k--)
					{
						// Each stored center is pushed away from the mean, and the sums are
						// rebuilt for the next round's mean. Writing the centers into the graph
						// discards the last shuffle result before the next shuffle.
						sumX += (centerX[k] = meanX + (centerX[k] - meanX) * factor);
						sumY += (centerY[k] = meanY + (centerY[k] - meanY) * factor);
						graph.SetCenter(nodes[k], centerX[k], centerY[k]);
					}
				}
			}
			while (repeat);
		}

		public virtual ILayoutAlgorithm CoreLayout
		{
			get
			{
				return coreLayout;
			}
			set
			{
				coreLayout = value;
			}
		}

		private ILayoutAlgorithm coreLayout;

		/// <summary>
		/// These are the reference centers in node array order, scaled on each retry.
		/// </summary>
		internal double[] centerX;

		internal double[] centerY;

		/// <summary>
		/// Holds each node's width plus minimumNodeDistance when that distance is positive, and the
		/// plain width otherwise. paddedHeight follows the same rule.
		/// </summary>
		internal double[] paddedWidth;

		internal double[] paddedHeight;

		internal Node[] nodes;

		private double minimumNodeDistance;
	}
}
