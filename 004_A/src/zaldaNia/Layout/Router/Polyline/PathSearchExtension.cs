/*
 * Base for path-search extensions, whose lifecycle hooks do nothing by default, whose cost hooks
 * return zero and whose IsValidTargetEntrance accepts every entrance. Initialize stores the
 * configuration and InitializeEdges the context, and CleanUp clears both. Configuration and
 * Context are therefore null before those calls and after CleanUp. CalculateAllCosts calls
 * CalculateCosts once per enter interval, so a subclass can override either the single cost or the
 * whole batch.
 */
using System.Collections.Generic;
using zaldaNia.Layout.Router.Polyline;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <exclude/>
	public abstract class PathSearchExtension
	{
		private PathSearchConfiguration configuration;
		private PathSearchContext context;
		/// <summary>
		/// Counts down the current CalculateAllCosts batch: before the call for index i it holds
		/// Length - i, and it ends at 0.
		/// </summary>
		private int extensionIndex;

		public PathSearchExtension()
		{
		}

		/// <exclude/>
		protected internal virtual void Initialize(PathSearchConfiguration configuration)
		{
			this.configuration = configuration;
		}

		/// <exclude/>
		protected internal virtual void InitializeEdges(PathSearchContext context)
		{
			this.context = context;
		}

		/// <exclude/>
		protected internal virtual void InitializeCurrentEdge(PathSearchContext context)
		{
		}

		/// <exclude/>
		protected internal virtual void InitializeCurrentPathRequest(PathSearchContext context)
		{
		}

		/// <exclude/>
		protected internal virtual void AppendStartEntrances(IList<object> allStartEntrances)
		{
		}

		/// <exclude/>
		protected internal virtual double CalculateStartEntranceCost(CellEntrance startEntrance)
		{
			return 0.0d;
		}

		/// <exclude/>
		protected virtual double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
		{
			return 0.0d;
		}

		internal virtual void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs, double[] maxAllowedCosts)
		{
			// costs, edgeCellInfos and maxAllowedCosts must be at least as long as enterIntervals;
			// slot i receives the cost of interval i.
			this.extensionIndex = enterIntervals.Length;
			for (int i = 0; i < enterIntervals.Length; ++i)
			{
				costs[i] = CalculateCosts(currentEntrance, enteredCell, enterIntervals[i], edgeCellInfos[i], maxAllowedCosts[i]);
				--extensionIndex;
			}
		}

		/// <exclude/>
		protected internal virtual double CalculateHeuristicCosts(CellEntrance entrance)
		{
			return 0.0d;
		}

		/// <exclude/>
		protected internal virtual bool IsValidTargetEntrance(CellEntrance entrance)
		{
			return true;
		}

		/// <exclude/>
		protected internal virtual void CancelCurrentPathRequest(PathSearchContext context)
		{
		}

		/// <exclude/>
		protected internal virtual void FinalizePath(Path path)
		{
		}

		/// <exclude/>
		protected internal virtual void CancelCurrentEdge(PathSearchContext context)
		{
		}


		/// <exclude/>
		protected internal virtual void FinalizeCurrentEdge(PathSearchContext context)
		{
		}

		/// <exclude/>
		protected internal virtual void FinalizeEdges(PathSearchContext context)
		{
		}

		/// <exclude/>
		protected internal virtual void FinalizePathSearchResult(PathSearchResult pathSearchResult)
		{
		}

		/// <exclude/>
		protected internal virtual void CleanUp()
		{
			this.configuration = null;
			this.context = null;
		}

		/// <summary>
		/// The visualization hooks do nothing here; extensions call them to report each cost with a
		/// description.
		/// </summary>
		internal virtual void AddCostToVisualizationData(string description, double cost, bool estimatedValue)
		{
		}

		internal virtual void AddCostToAllVisualizationData(string description, double cost, bool estimatedValue)
		{
		}

		internal virtual void AddCostToAllVisualizationData(string description, double[] costs, bool estimatedValue)
		{
		}

		/// <summary>
		/// Returns <see cref="Context"/>
		/// </summary>
		protected virtual PathSearchContext Context => context;

		/// <summary>
		/// Returns <see cref="Configuration"/>
		/// </summary>
		protected virtual PathSearchConfiguration Configuration => configuration;
	}
}
