/*
 * Routes each edge of a PathSearchContext through the partition cells by a best-first search over
 * cell entrances, ordered by accumulated costs plus a heuristic estimate. FindPaths gives every
 * edge its own time budget and calls FindPathsForCurrentEdge, which solves the segment requests of
 * that edge one after another. HandleNeighbor expands a dequeued entrance into entrances of each
 * neighbor cell, and the registered PathSearchExtension objects supply the costs. When an attempt
 * runs out of budget, the penalties are relaxed in steps and the edge is searched again; if no
 * path is found, the fallback search supplies one. Init must run before FindPaths, and Clear drops
 * the per-run state and the extensions.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;


namespace zaldaNia.Layout.Router.Polyline
{
	#region PathSearch

	/// <summary> 	
	/// Calculates a {@link zaldaNia.layout.router.polyline.Path Path} for each edge in a given {@link zaldaNia.layout.router.polyline.PathSearchContext PathSearchContext}.
	/// </summary>
	public class PathSearch
	{
	    /// <summary>
	    /// Counts calls to Advance and lets a subclass decide from that count whether the budget is
	    /// used up. FindPathsForCurrentEdge calls Advance once for each entrance it expands.
	    /// </summary>
	    internal abstract class SearchTimeBudget
	    {
	        private long count;
            /// <summary>
            /// Returns true when the budget reports expiry for the new count. The count is never
            /// reset, so it keeps growing across retries on the same budget.
            /// </summary>
            public virtual bool Advance()
            {
                count++;
                return IsExpired(count);
            }

	        protected SearchTimeBudget()
	        {
	        }

	        protected abstract bool IsExpired(long currentCount);
	        public virtual long GetTickCount()
	        {
	            return count;
	        }
	    }

	    /// <summary>
	    /// Reads the clock only on selected counts and adapts the gap between reads, so that about
	    /// half of the remaining time, and at least minimumInterval milliseconds, passes between
	    /// two reads.
	    /// </summary>
	    internal class AdaptiveTimeBudget : SearchTimeBudget
	    {
            private long nextCheck;
            private long lastCheckTime;
            private long startTime;
            private long deadline;
            private readonly long duration;
            private long lastCheckCount;
            private int minimumInterval;
            private long checkInterval;

	        /// <summary>
	        /// The first clock read happens after 50 counts. minimumInterval is the lower bound in
	        /// milliseconds for the time that the next gap aims to cover.
	        /// </summary>
	        internal AdaptiveTimeBudget(long start, long end)
	        {
	            minimumInterval = 10;
                checkInterval = 50L;
	            this.nextCheck = this.checkInterval;
	            lastCheckTime = this.startTime = start;
	            this.deadline = end;
	            this.duration = end - start;
	        }

            protected override bool IsExpired(long currentCount)
            {
                // A clock read happens only when the count equals nextCheck exactly. Advance
                // raises the count by one and nextCheck is always set ahead of it, so the check is
                // reached and never skipped.
                if (currentCount == this.nextCheck)
                {
                    this.lastCheckCount = currentCount;
                    long now = LangSupport.GetFixedTimeMillis();
                    long elapsed = now - this.lastCheckTime;
                    // Half of the time left before the deadline, but no less than minimumInterval.
                    // After the deadline has passed, this still aims at 10 ms worth of counts.
                    long remaining = System.Math.Max(this.minimumInterval, (this.deadline - now) / 2L);
                    // If no millisecond passed since the last read, no rate can be formed, so the
                    // interval is scaled by the remaining milliseconds instead.
                    if (elapsed == 0L)
                    {
                        this.checkInterval *= remaining;
                    }
                    else
                    {
                        // The old interval took elapsed ms, so the new one is scaled to take about
                        // remaining ms. Example: start 0, end 1000, first read at count 50 at time
                        // 20 gives remaining 490 and an interval of 490/20*50 = 1225, so the next
                        // read is at count 1275.
                        this.checkInterval = System.Math.Max(1L, LangSupport.TruncateToLong((double)remaining / (double)elapsed * this.checkInterval));
                    }
                    this.nextCheck = currentCount + this.checkInterval;
                    this.lastCheckTime = now;
                    // On expiry the deadline moves forward by the original duration. Advance on
                    // this same budget, during a relaxed retry, then measures a fresh window of
                    // the same length. Only the call that detects expiry returns true.
                    if (now >= this.deadline)
                    {
                        this.deadline = now + this.duration;
                        return true;
                    }
                    return false;
                }
                return false;
            }

	        /// <summary>
	        /// Milliseconds since construction, measured with the same clock as the checks.
	        /// </summary>
	        public virtual long GetElapsedTime()
	        {
                return LangSupport.GetFixedTimeMillis() - this.startTime;
	        }
	    }

	    /// <summary>
	    /// Never expires. FindPaths chooses it when the context's minimal allowed duration per edge
	    /// is long.MaxValue.
	    /// </summary>
	    internal class UnlimitedTimeBudget : SearchTimeBudget
	    {
            protected override bool IsExpired(long currentCount)
	        {
	            return false;
	        }
	    }

	    /// <summary>
	    /// In Clear, when no dataMap is configured and the graph provides an int[] under this key,
	    /// the first element of that array receives TotalVisits.
	    /// </summary>
	    internal static readonly NodeDpKey<object> VisitedNeighborsKey = new NodeDpKey<object>(typeof(PathSearch), "VisitedNeighborsDpKey");
	    /// <summary>
	    /// Tolerance for comparing coordinates and interval bounds.
	    /// </summary>
	    private const double Epsilon = 1E-06;
	    /// <summary>
	    /// Limit on neighbor visits in one attempt. It stops the search only for self-loops or when
	    /// pre-routing has failed.
	    /// </summary>
	    private const int MaxNeighborVisits = 10000;
		/// <summary>
		/// Maps each edge to its final Path. Init creates it, SetFinalizedPath fills it, and Clear
		/// sets it to null.
		/// </summary>
		private IEdgeMap finalizedPaths;
		/// <summary>
		/// Neighbor visits summed over all edges since Init.
		/// </summary>
		internal int TotalVisits;
		/// <summary>
		/// Neighbor visits for the current edge. It is reset once per edge and keeps counting
		/// across relaxed retries.
		/// </summary>
		internal int NeighborVisitCount;
		/// <summary>
		/// A one-element holder for the last edge's NeighborVisitCount, passed to the visualization
		/// hook.
		/// </summary>
		internal int[] VisitedNeighborCounts;
		private CellPathFinder cellPathFinder;
		private PreRouter preRouter;
		internal PathSearchConfiguration Configuration;
		private ObjectArrayList pathSearchExtensions;
		private YList entryChangeListeners;
		private YList additionalEnterIntervalCalculators;
		/// <summary>
		/// Cells whose neighbor info RegisterNeighborEntrance set, so ResetNeighborInfos can clear
		/// exactly those.
		/// </summary>
		private ObjectArrayList cellsWithNeighborInfo;
		/// <summary>
		/// The open entrances, keyed by costs plus heuristic costs.
		/// </summary>
		private CellEntranceQueue queue;
		private SearchTimeBudget timeBudget;
		/// <summary>
		/// Scratch arrays reused across HandleNeighbor calls. Each starts at 15 slots and grows to
		/// the larger of its old length + 5 and the needed count.
		/// </summary>
		private double[] costsBuffer;
		private double[] extensionCostsBuffer;
		private double[] maxAllowedCostsBuffer;
		private PathSearchAdapter fallbackPathSearch;

		/// <summary>
		/// Clear empties these collections and does not replace them, so the instance can be set up
		/// again with Init.
		/// </summary>
		public PathSearch()
		{
			pathSearchExtensions = new ObjectArrayList();
			entryChangeListeners = new YList();
			additionalEnterIntervalCalculators = new YList();
			cellsWithNeighborInfo = new ObjectArrayList();
			queue = new CellEntranceQueue();
		}

        internal virtual PathSearchAdapter GetFallbackPathSearch()
		{
			return fallbackPathSearch;
		}

        internal virtual ObjectArrayList GetPathSearchExtensions()
		{
			return pathSearchExtensions;
		}

        public virtual bool AddPathSearchExtension(PathSearchExtension extension)
		{
			return pathSearchExtensions.Add(extension);
		}

        public virtual bool RemovePathSearchExtension(PathSearchExtension extension)
		{
			return pathSearchExtensions.Remove(extension);
		}

        internal virtual YList GetEntryChangeListeners()
		{
			return entryChangeListeners;
		}

        internal virtual bool AddEntryChangeListener(IPathSearchStep entryStateChangeListener)
		{
			return entryChangeListeners.Add(entryStateChangeListener);
		}

        internal virtual bool RemoveEntryChangeListener(IPathSearchStep entryStateChangeListener)
		{
			return entryChangeListeners.Remove(entryStateChangeListener);
		}

		/// <summary>
		/// Calls each listener's Search in list order. The mode tells what happened to the
		/// entrance: Start when it is enqueued, None when it is dequeued, End when its queued cost
		/// is updated.
		/// </summary>
		private void NotifyEntryChangeListeners(CellEntrance entrance, PathSearchContext context, PlacementMode mode)
		{
			ICursor cursor = GetEntryChangeListeners().Cursor();
			while (cursor.Ok)
			{
				((IPathSearchStep) cursor.Current).Search(entrance, context, mode);
				cursor.Next();
			}
		}

        internal virtual YList GetAdditionalEnterIntervalCalculators()
		{
			return additionalEnterIntervalCalculators;
		}

        public virtual bool AddAdditionalEnterIntervalCalculator(IEnterIntervalCalculator enterIntervalCalculator)
		{
			return additionalEnterIntervalCalculators.Add(enterIntervalCalculator);
		}

        public virtual bool RemoveAdditionalEnterIntervalCalculator(IEnterIntervalCalculator enterIntervalCalculator)
		{
			return additionalEnterIntervalCalculators.Remove(enterIntervalCalculator);
		}

        /// <summary>
        /// Initializes the path search with the given configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public virtual void Init(PathSearchConfiguration configuration)
		{
			// The extensions are initialized with the new configuration before the helpers below
			// are created. finalizedPaths and TotalVisits start fresh on each Init.
			Configuration = configuration;
			finalizedPaths = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			TotalVisits = 0;

            var extensions = GetPathSearchExtensions();
		    for (int i = 0; i < extensions.Count; i++)
			{
                ((PathSearchExtension)extensions[i]).Initialize(configuration);
			}

			cellPathFinder = new CellPathFinder(configuration);
			preRouter = new PreRouter(configuration);
			fallbackPathSearch = new PathSearchAdapter(configuration);
		}

        /// <summary>
        /// Clears this instance.
        /// </summary>
		public virtual void Clear()
		{
		    // Every extension is cleaned up and then removed, so extensions must be added again
		    // before the next run.
		    for (int i = 0; i < GetPathSearchExtensions().Count; i++)
			{
				((PathSearchExtension) GetPathSearchExtensions()[i]).CleanUp();
			}
			pathSearchExtensions.Clear();
			// The graph is read here because Configuration is set to null further down.
			LayoutGraph graph = this.Configuration.Graph;
			entryChangeListeners.Clear();
			additionalEnterIntervalCalculators.Clear();
			cellsWithNeighborInfo.Clear();
			queue.Clear();
			timeBudget = null;
			finalizedPaths = null;
			if (Configuration.dataMap == null)
			{
                IDataProvider dataProvider = graph.GetDataProvider(VisitedNeighborsKey);
			    if (dataProvider != null && dataProvider.Get(graph) is int[])
				{
				    ((int[]) dataProvider.Get(graph))[0] = TotalVisits;
				}
			}
			Configuration = null;
			VisitedNeighborCounts = null;
			costsBuffer = null;
			extensionCostsBuffer = null;
			maxAllowedCostsBuffer = null;
		}

		/// <summary>
		/// Stores the path on the request and, for a non-null path, registers it with the
		/// pre-router.
		/// </summary>
		private void SetFoundPath(PathRequest pathRequest, Path path)
		{
			pathRequest.SetFoundPath(path);
			if (path != null)
			{
				preRouter.RegisterPath(path);
			}
		}

        /// <summary>
        /// Updates the path search result with the given path. Updates the given context.
        /// Can be used if the pathSearch is not the one to search the path e.g. by an extension.
        /// </summary>
		internal virtual void SetFinalizedPath(PathSearchContext context, Edge edge, Path path)
		{
			// The finalized map, the context result and the edge's request are updated together,
			// so GetFinalizedPath and the context agree.
			finalizedPaths.Set(edge, path);
			context.PathSearchResult.SetPath(edge, path);
			context.GetEdgePathRequest(edge).SetFoundPath(path);
		}

        /// <summary>
        /// Returns the path for the given edge. If a found path was already finalized and set, it is returned. 
        /// Use this if you process some edges outside of the path search after another process returned.
        /// </summary>
        public virtual Path GetFinalizedPath(Edge edge)
		{
			return (Path)finalizedPaths.Get(edge);
		}

        /// <summary>
        /// Finds paths for current(!) edge. current(!) edge is defined by the context.
        /// </summary>
        /// <param name="context">The context.</param>
        protected virtual void FindPathsForCurrentEdge(PathSearchContext context)
		{
			// Each pass of the outer loop is one attempt to solve every segment request of the
			// edge. A failed attempt that ended by timeout is retried with relaxed penalties.
			// Without success, the fallback search supplies the path.
			Edge currentEdge = context.CurrentEdge;
            AbortHandler fromGraph = AbortHandler.GetFromGraph(this.Configuration.Graph);
			bool allPathsFound = false;
			EdgeLayoutDescriptor edgeLayoutDescriptor = context.CurrentEdgeLayoutDescriptor;
			PenaltySettings penaltySettings = edgeLayoutDescriptor.PenaltySettings;
			// Starts at 0 and grows by 0.25 on each retry, up to 1.0. At 1.0 the time budget is no
			// longer consulted, so at most five attempts are made.
			double decreaseFactor = 0.0;
			SegmentedPathRequest edgePathRequest = context.GetEdgePathRequest(currentEdge);
			var edgePathRequestList = edgePathRequest.GetSegmentRequests();
			// Keeps the original penalty settings of each segment request so they can be restored
			// after relaxing.
			PenaltySettings[] penaltySettingArray = new PenaltySettings[edgePathRequestList.Count];
            for (int i = 0; i < edgePathRequestList.Count; i++)
            {
                penaltySettingArray[i] = ((PathRequest)edgePathRequestList[i]).Descriptor.PenaltySettings;
            }
			NeighborVisitCount = 0;
            VisitedNeighborCounts = new int[1];
		    while (!allPathsFound)
			{
				// Counts neighbor visits across all segment requests of this attempt and is
				// compared with MaxNeighborVisits.
				int visitedNeighbors = 0;
				context.CurrentRequest = edgePathRequest;
                foreach (PathSearchExtension pathSearchExtension in GetPathSearchExtensions())
                {
                    pathSearchExtension.InitializeCurrentEdge(context);
                }
				// An abort or no remaining time ends the attempts. allPathsFound stays false, so
				// the fallback path is used.
				if (fromGraph.Check() || this.Configuration.RemainingTime == 0L)
				{
					break;
				}
			    bool aborted = false;
			    int foundPathCount = 0;
			    bool timeExceeded = false;
				for (int i = 0; i < edgePathRequestList.Count; i++)
				{
					PathRequest pathReq = (PathRequest) edgePathRequestList[i];
					// Segments solved in an earlier attempt are counted and not searched again.
					if (pathReq.FoundPath != null)
					{
						foundPathCount++;
					}
					else
					{
						bool pathFound = false;
						context.CurrentRequest = pathReq;
						foreach (PathSearchExtension pathSearchExtension in GetPathSearchExtensions())
						{
							pathSearchExtension.InitializeCurrentPathRequest(context);
						}
						// The request is prepared in the cell path finder and the pre-router
						// before the start entrances are created. GetPreRoutingCosts reads the
						// pre-router's estimates for the heuristic.
						cellPathFinder.SearchPath(context);
						preRouter.InitializeRequest(context);
						if (fromGraph.Check())
						{
							aborted = true;
						    break;
						}
						IToggleable startEntrances = GetStartEntrances(context).GetForwardIterator();
						while (startEntrances.IsEnabled())
						{
							CellEntrance cellEntrance = (CellEntrance) startEntrances.GetValue();
							cellEntrance.Costs += CalculateStartEntranceCosts(cellEntrance);
							// The heuristic is the larger of the pre-router estimate and the sum
							// of the extensions' heuristics.
							cellEntrance.HeuristicCosts = System.Math.Max((double) GetPreRoutingCosts(cellEntrance), this.CalculateHeuristicCosts(cellEntrance, context));
							queue.Enqueue(cellEntrance, cellEntrance.Costs + cellEntrance.HeuristicCosts);
							cellEntrance.SetInQueue(true);
							this.NotifyEntryChangeListeners(cellEntrance, context, PlacementMode.Start);
						}
						// Best-first loop: the entrance with the lowest costs plus heuristic is
						// expanded next.
						while (!queue.IsEmpty)
						{
							timeExceeded = false;
							CellEntrance minCostsEntrance = queue.Dequeue();
							this.NotifyEntryChangeListeners(minCostsEntrance, context, PlacementMode.None);
							minCostsEntrance.SetInQueue(false);
							PartitionCell cell = minCostsEntrance.Cell;
						    if (AddDebugData(context, false))
						    {
						        AddVisualizationData(minCostsEntrance, null, queue.Items, null, context, null, VisitedNeighborCounts, NeighborVisitCount, false);
						    }
						    // The goal test runs on dequeue, not on enqueue, so the chosen target
						    // entrance had the lowest key in the queue. Any extension can reject
						    // it through IsValidTargetEntrance.
						    if (context.IsTargetCell(cell) && this.IsValidTargetEntrance(minCostsEntrance))
							{
							    pathFound = true;
							    foundPathCount++;
							    // The path is traced back from the target entrance, then passed to
							    // FinalizePath, then stored on the request. Its cell infos are
							    // registered on the graph as well.
							    Path path = BuildPath(minCostsEntrance);
							    this.FinalizePath(path);
							    this.SetFoundPath(pathReq, path);
							    pathReq.RegisterEdgeCellInfo(this.Configuration.Graph);
							    if (AddDebugData(context, false))
							    {
							        this.AddVisualizationData(minCostsEntrance, null, queue.Items, path.GetEntrances(), context, null, VisitedNeighborCounts, NeighborVisitCount, false);
							    }
                                break;
							}
							// Each neighbor visit counts toward three counters: one for the
							// attempt, one for the edge and one for the total.
							IToggleable neighbors = CollectionExtensions.AsIterator<object>(this.Configuration.EdgeRouter.Partition.GetNeighbors(cell));
							while (neighbors.IsEnabled())
							{
								PartitionCell neighborCell = (PartitionCell) neighbors.GetValue();
								this.HandleNeighbor(minCostsEntrance, neighborCell, context);
								visitedNeighbors++;
								TotalVisits++;
								NeighborVisitCount++;
							}
							// Checked after each expansion. Once decreaseFactor reaches 1.0, the
							// budget is skipped and the search runs until the queue empties or the
							// neighbor cap stops it.
							if (decreaseFactor < 1.0 && timeBudget.Advance())
							{
								timeExceeded = true;
								break;
							}
							// The cap applies only to self-loops or failed pre-routing. Other
							// edges may exceed it.
							if (visitedNeighbors > MaxNeighborVisits && (currentEdge.SelfLoop || context.GetPreRoutingResult().HasFailed()))
							{
								break;
							}
						}
						// One unsolved segment ends the attempt, and later segments are not tried.
						// The extensions cancel the request, and the neighbor info and queue are
						// reset in either outcome so the next request starts empty.
						if (!pathFound)
						{
							for (int j = 0; j < GetPathSearchExtensions().Count; j++)
							{
								((PathSearchExtension) GetPathSearchExtensions()[j]).CancelCurrentPathRequest(context);
							}
							this.ResetNeighborInfos();
							break;
						}
						this.ResetNeighborInfos();
					}
				}
				if (aborted)
				{
					break;
				}
                // The edge is solved when every segment request holds a found path.
                if (!(allPathsFound = edgePathRequestList.Count == foundPathCount))
				{
					context.CurrentRequest = edgePathRequest;

                    foreach (PathSearchExtension pathSearchExtension in GetPathSearchExtensions())
                    {
						pathSearchExtension.CancelCurrentEdge(context);
					}
					// A retry happens only when the last search stopped on its time budget and not
					// on the neighbor cap. An emptied queue leaves timeExceeded false and ends the
					// attempts.
					if (visitedNeighbors > MaxNeighborVisits && (currentEdge.SelfLoop || context.GetPreRoutingResult().HasFailed()) || !timeExceeded)
					{
						break;
					}
					decreaseFactor = System.Math.Min(1.0, decreaseFactor + 0.25);
					// Each copy is relaxed from the original settings, not from the previous copy,
					// so the factor is absolute. The edge descriptor and every segment descriptor
					// get separate copies.
					PenaltySettings penaltySettings2 = penaltySettings.CreateCopy();
					this.DecreasePenaltySettings(penaltySettings2, decreaseFactor, context);
					edgeLayoutDescriptor.PenaltySettings = penaltySettings2;
					for (int i = 0; i < edgePathRequestList.Count; i++)
					{
						penaltySettings2 = penaltySettingArray[i].CreateCopy();
						this.DecreasePenaltySettings(penaltySettings2, decreaseFactor, context);
						((PathRequest)edgePathRequestList[i]).Descriptor.PenaltySettings = penaltySettings2;
					}
				}
			}
			// A reference comparison shows whether relaxed copies were installed. If so, the
			// originals are put back on the edge and segment descriptors.
			if ((object)edgeLayoutDescriptor.PenaltySettings != (object)penaltySettings)
			{
				edgeLayoutDescriptor.PenaltySettings = penaltySettings;
				for (int i = 0; i < edgePathRequestList.Count; i++)
				{
					((PathRequest)edgePathRequestList[i]).Descriptor.PenaltySettings = penaltySettingArray[i];
				}
			}
			if (allPathsFound)
			{
                // With a single segment, its path is used directly. Otherwise the segment paths
                // are joined through the partition.
                Path path2 = edgePathRequestList.Count == 1 ? ((PathRequest)edgePathRequestList[0]).FoundPath : Path.JoinFoundPaths(edgePathRequest, context, this.Configuration.EdgeRouter.Partition);
			    SetFinalizedPath(context, currentEdge, path2);
			}
			else 
            {
			    if (AddDebugData(context, false))
			    {
                    fallbackPathSearch.SetVisualizationEnabled(true);
			    }
			    // The fallback search is given visualization only while it finds this one path.
			    // Its strong ports are applied afterwards.
			    SetFinalizedPath(context, currentEdge, fallbackPathSearch.FindPath(context));
                fallbackPathSearch.SetVisualizationEnabled(false);
			    fallbackPathSearch.ApplyStrongPorts(context);
			}
			context.CurrentRequest = edgePathRequest;

            foreach (PathSearchExtension pathSearchExtension in GetPathSearchExtensions())
            {
                pathSearchExtension.FinalizeCurrentEdge(context);
            }
			// The edge's visit count is published to the holder and, when a dataMap exists, stored
			// per edge and appended to its "VISITED" list.
			VisitedNeighborCounts[0] = NeighborVisitCount;
			if (Configuration.dataMap != null)
			{
				Configuration.dataMap.SetInt(currentEdge, NeighborVisitCount);
				((IList<object>) Configuration.dataMap.Get("VISITED")).Add(NeighborVisitCount);
			}
		}

        /// <summary>
        /// Returns the costs of a given path entrance for moving to the target edge cell.
        /// </summary>
        /// <param name="cellEntrance">The cell entrance.</param>
		private double GetPreRoutingCosts(CellEntrance cellEntrance)
		{
			return preRouter.GetEstimatedCosts(cellEntrance);
		}

        /// <summary>
        /// Used to decrease penaltySettings for low priority penalties (e.g. crossingPenalty) in order to ease finding paths.
        /// This is applied if not path was found for at least one edge. 
        /// </summary>
        /// <param name="penaltySettings">The current penalty settings.</param>
        /// <param name="decreaseFactor">How much the penalty settings are decreased based on the current loop.</param>
        /// <param name="context">The current path search context.</param>
        protected virtual void DecreasePenaltySettings(PenaltySettings penaltySettings, double decreaseFactor, PathSearchContext context)
        {
            // Each group of penalties is scaled by its own factor, and the results are truncated
            // to integers. At decreaseFactor 0.25/0.5/0.75/1.0, node crossing keeps 1/0.6/0.1/0.
            // The monotony, grouping and port penalties keep 0.5, then 0. The distance penalties
            // keep 0.125, then 0. Edge, group, and label crossings are already 0 at 0.25.
            var num = 1.0 - System.Math.Min(1.0, (System.Math.Max(0.0, decreaseFactor - 0.3) * 2.0));
            penaltySettings.NodeCrossingPenalty = LangSupport.TruncateToInt(penaltySettings.NodeCrossingPenalty * num);

            var num2 = 1.0 - System.Math.Min(1.0, decreaseFactor * 2.0);
            penaltySettings.MonotonyViolationPenalty = LangSupport.TruncateToInt(penaltySettings.MonotonyViolationPenalty * num2);
            penaltySettings.InvalidEdgeGroupingPenalty = LangSupport.TruncateToInt(penaltySettings.InvalidEdgeGroupingPenalty * num2);
            penaltySettings.PortViolationPenalty = LangSupport.TruncateToInt(penaltySettings.PortViolationPenalty * num2);

            var num3 = 1.0 - System.Math.Min(1.0, decreaseFactor * 3.5);
            penaltySettings.BendsInNodeToEdgeDistancePenalty = LangSupport.TruncateToInt(penaltySettings.BendsInNodeToEdgeDistancePenalty * num3);
            penaltySettings.MinimumEdgeToEdgeDistancePenalty = LangSupport.TruncateToInt(penaltySettings.MinimumEdgeToEdgeDistancePenalty * num3);
            penaltySettings.MinimumNodeToEdgeDistancePenalty = LangSupport.TruncateToInt(penaltySettings.MinimumNodeToEdgeDistancePenalty * num3);
            penaltySettings.MinimumGroupNodeToEdgeDistancePenalty = LangSupport.TruncateToInt(penaltySettings.MinimumGroupNodeToEdgeDistancePenalty * num3);
            penaltySettings.MinimumNodeCornerDistancePenalty = LangSupport.TruncateToInt(penaltySettings.MinimumNodeCornerDistancePenalty * num3);
            penaltySettings.MinimumFirstLastSegmentLengthPenalty = LangSupport.TruncateToInt(penaltySettings.MinimumFirstLastSegmentLengthPenalty * num3);
            penaltySettings.PartitionGridCellReentrancePenalty = LangSupport.TruncateToInt(penaltySettings.PartitionGridCellReentrancePenalty * num3);

            var num4 = 1.0 - System.Math.Min(1.0, decreaseFactor * 10.0);
            penaltySettings.EdgeCrossingPenalty = LangSupport.TruncateToInt(penaltySettings.EdgeCrossingPenalty * num4);
            penaltySettings.GroupNodeCrossingPenalty = LangSupport.TruncateToInt(penaltySettings.GroupNodeCrossingPenalty * num4);
            penaltySettings.NodeLabelCrossingPenalty = LangSupport.TruncateToInt(penaltySettings.NodeLabelCrossingPenalty * num4);
            penaltySettings.EdgeLabelCrossingPenalty = LangSupport.TruncateToInt(penaltySettings.EdgeLabelCrossingPenalty * num4);
        }

        /// <summary>
        /// Returns the summarized costs over all PathSearchExtension for the given entrance. 
        /// This is used for the first entrance that represents the first cell of the search which has to be extended.
        /// </summary>
        private double CalculateStartEntranceCosts(CellEntrance cellEntrance)
		{
			// Sums each extension's start cost. The caller adds the sum to the entrance's existing
			// costs.
			double costs = 0.0;
		    for (int i = 0; i < GetPathSearchExtensions().Count; i++)
			{
				var pathSearchExtension = (PathSearchExtension) GetPathSearchExtensions()[i];
				costs += pathSearchExtension.CalculateStartEntranceCost(cellEntrance);
			}
			return costs;
		}

        /// <summary>
        /// Clears the neighbor info of every cell recorded by RegisterNeighborEntrance and empties
        /// the queue, so no entrances from the last request remain.
        /// </summary>
        private void ResetNeighborInfos()
		{
		    for (int i = 0; i < this.cellsWithNeighborInfo.Count; i++)
			{
				((PartitionCell) this.cellsWithNeighborInfo[i]).SetNeighborInfo(null);
			}
			cellsWithNeighborInfo.Clear();
			queue.Clear();
		}

        /// <summary>
        /// Finds the paths for all edges of a given context.
        /// This method resets the path search.
        /// </summary>
		public virtual void FindPaths(PathSearchContext context)
		{
			// With no edges, nothing is done, not even the extension callbacks.
			int edgeCount = context.Edges.Size;
			if (edgeCount == 0)
			{
				return;
			}
			// A shared deadline for all edges. Each edge gets a part of the time that is left.
			long endTime = LangSupport.GetFixedTimeMillis() + context.GetMaximumDurationForEdges();

            for (int i = 0; i < GetPathSearchExtensions().Count; i++)
            {
				((PathSearchExtension)GetPathSearchExtensions()[i]).InitializeEdges(context);
			}

			IEdgeCursor edgeCursor = context.Edges;
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				context.CurrentEdge = edge;
				if (context.GetMinimalAllowedDurationPerEdge() == long.MaxValue)
				{
					timeBudget = new UnlimitedTimeBudget();
				}
				else
				{
				    long now = LangSupport.GetFixedTimeMillis();
					// The remaining time is split evenly among the edges not yet routed, this one
					// included. Example: 900 ms left with 3 edges gives 300 ms. The share is
					// raised to the minimal allowed duration when smaller.
					long durationPerEdge = (endTime - now) / (long) edgeCount;
					long edgeEndTime = now + System.Math.Max(durationPerEdge, context.GetMinimalAllowedDurationPerEdge());
					timeBudget = new AdaptiveTimeBudget(now, edgeEndTime);
				}
				FindPathsForCurrentEdge(context);
				edgeCount--;
				edgeCursor.Next();
			}

            foreach (PathSearchExtension pathSearchExtension in GetPathSearchExtensions())
            {
                pathSearchExtension.FinalizeEdges(context);
            }

			// For each edge that has a finalized path and edge info, the cell infos registered by
			// its segment requests during the search are removed. The cell infos of the result are
			// registered in their place.
			PathSearchResult pathSearchResult = context.PathSearchResult;
			IEdgeCursor cursor2 = context.Edges;
			while (cursor2.Ok)
			{
				Edge edge2 = cursor2.Edge;
				if (this.GetFinalizedPath(edge2) != null)
				{
					EdgeInfo edgeInfo = pathSearchResult.GetEdgeInfo(edge2);
					if (edgeInfo != null)
					{
						SegmentedPathRequest edgePathRequest = context.GetEdgePathRequest(edge2);
                        for (int j = 0; j < edgePathRequest.GetSegmentRequests().Count; j++)
                        {
                            ((PathRequest)edgePathRequest.GetSegmentRequests()[j]).DeregisterEdgeCellInfos(edge2.Graph);
                        }
						RegisterEdgeCellInfos(edgeInfo, edgePathRequest);
					}
				}
				cursor2.Next();
			}

            for (int i = 0; i < GetPathSearchExtensions().Count; i++)
            {
                ((PathSearchExtension)GetPathSearchExtensions()[i]).FinalizePathSearchResult(pathSearchResult);
            }
		}

		/// <summary>
		/// Adds each of the edge's cell infos to the segment manager of its cell, tied to the given
		/// request.
		/// </summary>
		private void RegisterEdgeCellInfos(EdgeInfo edgeInfo, PathRequest pathRequest)
		{
            IToggleable edgeCellInfos = CollectionExtensions.AsIterator<object>(edgeInfo.EdgeCellInfos);
			while (edgeCellInfos.IsEnabled())
			{
				EdgeCellInfo edgeCellInfo = (EdgeCellInfo) edgeCellInfos.GetValue();
				edgeCellInfo.Cell.GetCellEdgeSegmentManager().AddEdgeCellInfo(edgeCellInfo, pathRequest, edgeInfo.Edge.Graph);
			}
		}

        /// <summary>
        /// Will be called for all found paths at the end of their generation before they are set as resulting path of the search.
        /// Override this method for additional processings. 
        /// </summary>
        protected virtual void FinalizePath(Path path)
		{

            // Gives each extension the found path in registration order before the path is stored
            // on its request.
            for (int i = 0; i < GetPathSearchExtensions().Count; i++)
            {
                ((PathSearchExtension)GetPathSearchExtensions()[i]).FinalizePath(path);
            }
		}

		/// <summary>
		/// Extension-supplied entrances come first. Then, for each source cell, one entrance is
		/// made into every neighbor that is not itself a source cell. It covers the whole common
		/// border and links back to a bare entrance of the source cell.
		/// </summary>
		private YList GetStartEntrances(PathSearchContext context)
		{
			YList list = new YList();
		    for (int i = 0; i < GetPathSearchExtensions().Count; i++)
			{
				((PathSearchExtension)GetPathSearchExtensions()[i]).AppendStartEntrances(list);
			}
		    int sourceIndex = 0;
			int sourceCellCount = context.SourceCellCount();
			while (sourceIndex < sourceCellCount)
			{
				PartitionCell sourceCell = context.GetSourceCell(sourceIndex);
				CellEntrance info = new CellEntrance(sourceCell);
				IToggleable neighbors = CollectionExtensions.AsIterator<object>(Configuration.EdgeRouter.Partition.GetNeighbors(sourceCell));
				while (neighbors.IsEnabled())
				{
					PartitionCell neighborCell = (PartitionCell) neighbors.GetValue();
					if (!context.IsSourceCell(neighborCell))
					{
						CellEntrance neighborEntrance = new CellEntrance(neighborCell);
						neighborEntrance.PreviousEntrance = info;
						neighborEntrance.EnterDirection = GetDirectionToCell(info, neighborCell);
						neighborEntrance.EnterInterval = GetCommonBorder(sourceCell, neighborCell);
						list.Add(neighborEntrance);
					}
				}
				sourceIndex++;
			}
			return list;
		}

		/// <summary>
		/// Returns the intervals of the common border through which the neighbor may be entered.
		/// The full border is always included, along with any intervals and pairwise intersections
		/// from the extra calculators. When the search continues in the same direction, the
		/// intervals are split against the current entrance's interval.
		/// </summary>
		private IList<object> GetEnterIntervals(CellEntrance currentEntrance, PartitionCell neighborCell, Direction enterDirection, PathSearchContext context)
		{
			ObjectArrayList intervals = new ObjectArrayList();
			OrthogonalInterval enterInterval = GetCommonBorder(currentEntrance.Cell, neighborCell);
			if (enterInterval == null)
			{
				throw new System.ArgumentException("neighborCell has no common border with the PartitionCell of currentEntrance");
			}
			YList additionalEnterIntervalCalculators = GetAdditionalEnterIntervalCalculators();
			if (!additionalEnterIntervalCalculators.IsEmpty())
			{
				// Records how many intervals each calculator appended, so the intervals can be
				// grouped by calculator below.
				int[] appendedCounts = new int[additionalEnterIntervalCalculators.Count];
				int calculatorIndex = 0;
				for (ListCell cell = additionalEnterIntervalCalculators.FirstCell; cell != null; cell = cell.Succ())
				{
					IEnterIntervalCalculator calculator = (IEnterIntervalCalculator) cell.Info;
					int countBefore = intervals.Count;
					calculator.AppendEnterIntervals(currentEntrance, neighborCell, enterInterval, intervals, context);
					appendedCounts[calculatorIndex++] = intervals.Count - countBefore;
				}
				int intervalCount = intervals.Count;
				// Each interval is intersected with those appended by later calculators, never
				// with its own group. Only partly overlapping pairs are used. Example: [0,4] from
				// one calculator and [2,6] from a later one add [2,4]. intervalCount is fixed
				// first, so the new intersections are not paired again.
				if (intervalCount > 1)
				{
					int start = 0;
					for (int i = 0; i < appendedCounts.Length; i++)
					{
						for (int end = start + appendedCounts[i], k = start; k < end; k++)
						{
							OrthogonalInterval first = (OrthogonalInterval) intervals[k];
							for (int j = end; j < intervalCount; j++)
							{
								OrthogonalInterval second = (OrthogonalInterval) intervals[j];
								if (!first.CoveredBy(second) && !second.CoveredBy(first))
								{
									OrthogonalInterval intersection = OrthogonalInterval.CalculateIntersection(first, second);
									if (intersection != null)
									{
										intervals.Add(intersection);
									}
								}
							}
						}
						start += appendedCounts[i];
					}
				}
			}
			intervals.Add(enterInterval);
			// The current entrance's range, widened by Epsilon, splits each touching interval that
			// it does not cover. Example: entrance [2,4] and interval [0,6] give [0,2-ε], [4+ε,6]
			// and [2,4]. The new pieces take the position and orientation of the common border.
			if ((object)enterDirection == (object)currentEntrance.EnterDirection && currentEntrance.EnterInterval != null)
			{
		        double location = enterInterval.Location;
				bool vertical = enterInterval.Vertical;
				Interval entranceRange = currentEntrance.EnterInterval.Range;
				Interval extendedRange = new Interval(entranceRange.Min - Epsilon, entranceRange.Max + Epsilon);
				HashSet seenRanges = new HashSet();
				ObjectArrayList result = new ObjectArrayList();
				IToggleable iterator = intervals.Iterator();
				while (iterator.IsEnabled())
				{
					bool added = false;
					OrthogonalInterval interval = (OrthogonalInterval) iterator.GetValue();
					Interval range = interval.Range;
					if (!(extendedRange.DistanceTo(range) > 0.0) && !range.CoveredBy(entranceRange, Epsilon))
					{
					    if (range.Min < extendedRange.Min)
						{
							Interval lowerRange = new Interval(range.Min, extendedRange.Min);
							if (seenRanges.TryAdd(lowerRange))
							{
								OrthogonalInterval orthogonalInterval = new OrthogonalInterval(lowerRange, location, vertical);
								result.Add(orthogonalInterval);
								added = true;
							}
						}
						if (range.Max > extendedRange.Max)
						{
							Interval upperRange = new Interval(extendedRange.Max, range.Max);
							if (seenRanges.TryAdd(upperRange))
							{
								OrthogonalInterval orthogonalInterval2 = new OrthogonalInterval(upperRange, location, vertical);
								result.Add(orthogonalInterval2);
								added = true;
							}
						}
						Interval intersection = Interval.CalculateIntersection(entranceRange, range);
						if (intersection != null && seenRanges.TryAdd(intersection))
						{
							OrthogonalInterval orthogonalInterval3 = new OrthogonalInterval(intersection, location, vertical);
							result.Add(orthogonalInterval3);
							added = true;
						}
					}
					else if (seenRanges.TryAdd(range))
					{
						result.Add(interval);
						added = true;
					}
					// If splitting gave no new range, the original interval is still kept, unless
					// its range was already seen.
					if (!added && seenRanges.TryAdd(range))
					{
						result.Add(interval);
					}
				}
				return result;
			}
			return intervals;
		}

        /// <summary>Queries the extensions if entrance is a target.</summary>
        private bool IsValidTargetEntrance(CellEntrance entrance)
		{
			for (int i = 0; i < GetPathSearchExtensions().Count; i++)
			{
				PathSearchExtension pathSearchExtension = (PathSearchExtension) GetPathSearchExtensions()[i];
				if (!pathSearchExtension.IsValidTargetEntrance(entrance))
				{
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// For each distinct enter interval, the new costs come from the extensions. The result
        /// creates, updates or replaces the entrance of the neighbor cell, and queued entrances
        /// that it covers at higher cost are dropped.
        /// </summary>
        protected virtual void HandleNeighbor(CellEntrance currentEntrance, PartitionCell neighborCell, PathSearchContext context)
		{
			Direction enterDirection = GetDirectionToCell(currentEntrance, neighborCell);
			IList<object> list = GetEnterIntervals(currentEntrance, neighborCell, enterDirection, context);
			CellEntrance[] cellEntranceArray = new CellEntrance[list.Count];
			HashSet seenRanges = new HashSet(list.Count);
			ObjectArrayList enterIntervalList = new ObjectArrayList(list.Count);
			int index = 0;
			IToggleable intervals = CollectionExtensions.AsIterator<object>(list);
			while (intervals.IsEnabled())
			{
				OrthogonalInterval interval = (OrthogonalInterval) intervals.GetValue();
				// Intervals with the same range are handled once.
				if (!seenRanges.TryAdd(interval.Range))
				{
					continue;
				}
				// An interval is skipped when an existing entrance it covers already costs less
				// than the current entrance. A new entrance costs at least the current costs, so
				// it could not beat the existing one. When source equals target, no existing
				// entrance is reused.
				if ((object)context.CurrentRequest.Source != (object)context.CurrentRequest.Target)
				{
					CellEntrance neighborEntrance = GetCheapestNeighborEntrance(currentEntrance, neighborCell, interval);
					if (neighborEntrance != null && neighborEntrance.Costs < currentEntrance.Costs)
					{
						continue;
					}
					cellEntranceArray[index++] = neighborEntrance;
				}
				else
				{
					cellEntranceArray[index++] = null;
				}
				enterIntervalList.Add(interval);
				if (AddDebugData(context, false))
				{
				    AddVisualizationData(currentEntrance, neighborCell, queue.Items, null, context, interval, VisitedNeighborCounts, NeighborVisitCount, false);
				}
			}
			PathRequest currentRequest = context.CurrentRequest;
			PartitionCell cell = currentEntrance.Cell;
			// The exit segment index of the previous cell info, or 0 when the current entrance has
			// none.
			int previousEdgeCellInfo = currentEntrance.PreviousEdgeCellInfo != null ? currentEntrance.PreviousEdgeCellInfo.ExitSegmentIndex : 0;
			OrthogonalInterval[] enterIntervals = new OrthogonalInterval[enterIntervalList.Count];
			EdgeCellInfo[] lastEdgeCellInfos = new EdgeCellInfo[enterIntervalList.Count];
			if (maxAllowedCostsBuffer == null || maxAllowedCostsBuffer.Length < enterIntervalList.Count)
			{
			    var length = System.Math.Max(maxAllowedCostsBuffer == null ? 15 : maxAllowedCostsBuffer.Length + 5, enterIntervalList.Count);
                maxAllowedCostsBuffer = new double[length];
			}
			for (int i = 0; i < enterIntervalList.Count; i++)
			{
				OrthogonalInterval interval2 = (OrthogonalInterval) enterIntervalList[i];
				enterIntervals[i] = interval2;
				lastEdgeCellInfos[i] = new EdgeCellInfo(currentRequest, cell, currentEntrance.EnterInterval, interval2, currentEntrance.EnterDirection, enterDirection, previousEdgeCellInfo);
				CellEntrance entrance = cellEntranceArray[i];
				// The extra cost at which the new route stops beating the existing entrance. It is
				// double.MaxValue when there is none. CalculateCosts lowers it as each extension
				// adds its costs.
				maxAllowedCostsBuffer[i] = (entrance != null) ? (entrance.Costs - currentEntrance.Costs) : double.MaxValue;
			}
			// A reused buffer is zeroed because CalculateCosts adds into it. A new array starts at
			// zero.
			if (costsBuffer != null && costsBuffer.Length >= enterIntervals.Length)
			{
				ArrayUtilities.FillDoubles(costsBuffer, 0);
			}
			else
			{
			    var length = System.Math.Max(costsBuffer == null ? 15 : costsBuffer.Length + 5, enterIntervals.Length);
                costsBuffer = new double[length];
			}
			CalculateCosts(currentEntrance, neighborCell, enterIntervals, lastEdgeCellInfos, context, costsBuffer, maxAllowedCostsBuffer);
			for (index = 0; index < enterIntervals.Length; index++)
			{
				OrthogonalInterval enterInterval = enterIntervals[index];
				double costsAtNeighbor = currentEntrance.Costs + costsBuffer[index];
				CellEntrance neighborEntrance = cellEntranceArray[index];
				CellEntrance result;
				if (neighborEntrance != null)
				{
					// No improvement over the existing entrance, so nothing changes.
					if (costsAtNeighbor >= neighborEntrance.Costs)
					{
						continue;
					}
					// The existing entrance is updated in place only when its range matches.
					// Otherwise a new entrance is created, and the covered existing one may be
					// removed further down.
					if (neighborEntrance.EnterInterval.HasSameRange(enterInterval))
					{
						result = neighborEntrance;
						result.SetClosestEnterInterval(null);
					}
					else
					{
						result = new CellEntrance(neighborCell);
					}
				}
				else
				{
					result = new CellEntrance(neighborCell);
				}
				result.PreviousEntrance = currentEntrance;
				result.EnterInterval = enterInterval;
				// An entrance never costs less than its predecessor.
				result.Costs = System.Math.Max(costsAtNeighbor, currentEntrance.Costs);
				result.PreviousEdgeCellInfo = lastEdgeCellInfos[index];
				IList<object> coveredEntrances;
				// A reused entrance that is still queued gets a new key. Any other entrance is
				// enqueued and recorded in the current cell's neighbor info, so later expansions
				// can find it as a covered entrance.
				if (result.IsInQueue())
				{
					double heuristicCosts = System.Math.Max((double) GetPreRoutingCosts(result), this.CalculateHeuristicCosts(result, context));
					result.HeuristicCosts = heuristicCosts;
					double totalCosts = costsAtNeighbor + heuristicCosts;
					queue.UpdateCost(result, totalCosts);
					this.NotifyEntryChangeListeners(result, context, PlacementMode.End);
				}
				else
				{
					result.SetInQueue(true);
					result.EnterDirection = enterDirection;
					double heuristicCosts = System.Math.Max((double) GetPreRoutingCosts(result), this.CalculateHeuristicCosts(result, context));
					result.HeuristicCosts = heuristicCosts;
					double pathCostsToTarget = costsAtNeighbor + heuristicCosts;
					queue.Enqueue(result, pathCostsToTarget);
					this.RegisterNeighborEntrance(result, currentEntrance);
					this.NotifyEntryChangeListeners(result, context, PlacementMode.Start);
				}
				// Queued entrances whose interval lies inside this one and that cost more are
				// taken out of the queue. They stay in the neighbor info list.
				coveredEntrances = this.GetCoveredNeighborEntrances(currentEntrance, neighborCell, enterInterval);
				if (coveredEntrances != null)
				{
				    IToggleable entrances = CollectionExtensions.AsIterator<object>(coveredEntrances);
					while (entrances.IsEnabled())
					{
						CellEntrance coveredEntrance = (CellEntrance) entrances.GetValue();
						if ((object)coveredEntrance == (object)result || !queue.Contains(coveredEntrance) || !(coveredEntrance.Costs > costsAtNeighbor))
						{
							continue;
						}
						queue.Remove(coveredEntrance);
						coveredEntrance.SetInQueue(false);
					}
				}
			}
		}

		/// <summary>
		/// Neighbor info maps each neighbor cell to the entrances created from this cell into it.
		/// The cell is recorded for ResetNeighborInfos.
		/// </summary>
		private void RegisterNeighborEntrance(CellEntrance neighborEntrance, CellEntrance currentEntrance)
		{
			PartitionCell cell = currentEntrance.Cell;
			HashMap neighborInfo = cell.GetNeighborInfo();
			if (neighborInfo == null)
			{
				neighborInfo = new HashMap();
				cellsWithNeighborInfo.Add(cell);
				cell.SetNeighborInfo(neighborInfo);
			}
			PartitionCell neighborCell = neighborEntrance.Cell;
			ObjectArrayList entrances = (ObjectArrayList) neighborInfo[neighborCell];
			if (entrances == null)
			{
				entrances = new ObjectArrayList();
				neighborInfo[neighborCell] = entrances;
			}
			entrances.Add(neighborEntrance);
		}

		/// <summary>
		/// Returns null when nothing was registered from this cell toward the neighbor. Otherwise
		/// it returns the entrances whose interval lies inside the given one, which may be none.
		/// </summary>
		private IList<object> GetCoveredNeighborEntrances(CellEntrance currentEntrance, PartitionCell neighborCell, OrthogonalInterval interval)
		{
			HashMap neighborInfo = currentEntrance.Cell.GetNeighborInfo();
			if (neighborInfo == null)
			{
				return null;
			}
			ObjectArrayList entrances = (ObjectArrayList) neighborInfo[neighborCell];
			if (entrances == null)
			{
				return null;
			}
			ObjectArrayList result = new ObjectArrayList();
		    IToggleable iterator = entrances.Iterator();
			while (iterator.IsEnabled())
			{
				CellEntrance entrance = (CellEntrance) iterator.GetValue();
				if (entrance.EnterInterval.CoveredBy(interval))
				{
					result.Add(entrance);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the lowest-cost covered entrance. On a tie, the first one found wins, and null
		/// is returned when none exists.
		/// </summary>
		private CellEntrance GetCheapestNeighborEntrance(CellEntrance currentEntrance, PartitionCell neighborCell, OrthogonalInterval interval)
		{
			IList<object> list = GetCoveredNeighborEntrances(currentEntrance, neighborCell, interval);
			if (list == null)
			{
				return null;
			}
			CellEntrance result = null;
			IToggleable iterator = CollectionExtensions.AsIterator<object>(list);
			while (iterator.IsEnabled())
			{
				CellEntrance entrance = (CellEntrance) iterator.GetValue();
				if (result == null || result.Costs > entrance.Costs)
				{
					result = entrance;
				}
			}
			return result;
		}

        /// <summary>
        /// Each extension fills the scratch buffer, and the buffer is added into costs. When every
        /// interval's allowance has dropped to 0, the remaining extensions are skipped: those
        /// intervals already cost at least as much as the existing entrance, so HandleNeighbor
        /// drops them. Example: allowance 5, then 3 added gives 2, then 4 added gives 0, so the
        /// interval is exhausted.
        /// </summary>
        protected virtual void CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval[] enterIntervals, EdgeCellInfo[] lastEdgeCellInfos, PathSearchContext context, double[] costs, double[] maxAllowedCosts)
		{
			if (extensionCostsBuffer == null || extensionCostsBuffer.Length < enterIntervals.Length)
			{
			    var length = System.Math.Max(extensionCostsBuffer == null ? 15 : extensionCostsBuffer.Length + 5, enterIntervals.Length);
                extensionCostsBuffer = new double[length];
			}
			for (int i = 0; i < GetPathSearchExtensions().Count; i++)
			{
				ArrayUtilities.FillDoubles(extensionCostsBuffer, 0x0);
				PathSearchExtension pathSearchExtension = (PathSearchExtension) GetPathSearchExtensions()[i];
				pathSearchExtension.CalculateAllCosts(currentEntrance, enteredCell, enterIntervals, lastEdgeCellInfos, extensionCostsBuffer, maxAllowedCosts);
				bool allExhausted = true;
				for (int j = 0; j < enterIntervals.Length; j++)
				{
					costs[j] += extensionCostsBuffer[j];
					// An interval with no existing entrance has no limit and keeps the loop
					// running.
					if (maxAllowedCosts[j] == double.MaxValue)
					{
						allExhausted = false;
					}
					else
					{
						maxAllowedCosts[j] -= extensionCostsBuffer[j];
						if (maxAllowedCosts[j] <= 0.0)
						{
							maxAllowedCosts[j] = 0.0;
						}
						else
						{
							allExhausted = false;
						}
					}
				}
				if (allExhausted)
				{
					break;
				}
			}
		}

        /// <summary>
        /// Sums each extension's heuristic. The callers take the larger of this sum and the
        /// pre-router estimate.
        /// </summary>
        protected virtual double CalculateHeuristicCosts(CellEntrance entrance, PathSearchContext context)
		{
			double costs = 0;
			PathSearchExtension pathSearchExtension = null;
			for (int i = 0; i < GetPathSearchExtensions().Count; i++)
			{
				pathSearchExtension = (PathSearchExtension) GetPathSearchExtensions()[i];
				costs += pathSearchExtension.CalculateHeuristicCosts(entrance);
			}
			return costs;
		}

		/// <summary>
		/// The overlap of the two bounding boxes. For adjacent cells one side shrinks to a line.
		/// Example: [0,10]x[0,5] and [10,20]x[2,8] give the segment x=10, y from 2 to 5.
		/// </summary>
		internal static OrthogonalInterval GetCommonBorder(PartitionCell cell, PartitionCell otherCell)
		{
			double minX = System.Math.Max(otherCell.MinX, cell.MinX);
			double maxX = System.Math.Min(otherCell.MaxX, cell.MaxX);
			double minY = System.Math.Max(otherCell.MinY, cell.MinY);
			double maxY = System.Math.Min(otherCell.MaxY, cell.MaxY);
			return new OrthogonalInterval(minX, minY, maxX, maxY);
		}

		internal static Direction GetEnterDirection(PartitionCell cell, PartitionCell enteredCell)
		{
			double minX = System.Math.Max(cell.MinX, enteredCell.MinX);
			double maxX = System.Math.Min(cell.MaxX, enteredCell.MaxX);
			double minY = System.Math.Max(cell.MinY, enteredCell.MinY);
			double maxY = System.Math.Min(cell.MaxY, enteredCell.MaxY);
			// A border wider in x than in y is horizontal and gives Down or Up. Otherwise the
			// border is vertical and gives Right or Left, and ties in extent also take this
			// branch.
			if (System.Math.Abs(minX - maxX) > System.Math.Abs(minY - maxY))
			{
				// Down when the entered cell begins at the shared border, so it lies on the
				// greater-y side. Up otherwise.
				if (System.Math.Abs(minY - enteredCell.MinY) < Epsilon)
				{
					return Direction.Down;
				}
				return Direction.Up;
			}
			if (System.Math.Abs(minX - enteredCell.MinX) < Epsilon)
			{
				return Direction.Right;
			}
			return Direction.Left;
		}

		internal static Direction GetDirectionToCell(CellEntrance entrance, PartitionCell cell)
		{
			return GetEnterDirection(entrance.Cell, cell);
		}

		/// <summary>
		/// Follows PreviousEntrance back to the start and builds the list from the start entrance
		/// forward. It returns null if an entrance repeats. The path costs are the costs of the
		/// last entrance.
		/// </summary>
		internal static Path BuildPath(CellEntrance entrance)
		{
			if (entrance == null)
			{
				return null;
			}
			HashSet visited = new HashSet();
			YList list = new YList();
			CellEntrance preEntrance = entrance;
			visited.TryAdd(preEntrance);
			while (preEntrance != null)
			{
				list.AddFirst(preEntrance);
				preEntrance = preEntrance.PreviousEntrance;
				if (!visited.TryAdd(preEntrance))
				{
					return null;
				}
			}
			return new Path(list, entrance.Costs);
		}

		/// <summary>
		/// Hook for subclasses. This base version returns null.
		/// </summary>
		internal virtual System.Object GetVisualizationData()
		{
			return null;
		}

		internal virtual void AddVisualizationData(CellEntrance entrance, PartitionCell neighborCell, IList<object> seenCells, IList<object> routingCells, PathSearchContext context, OrthogonalInterval neighborEnterInterval, int[] allVisitedNeighborsHolder, int visitedNeighbors, bool preRouting)
		{
		}

		internal virtual IList<object> GetEdgeOrder()
		{
			return null;
		}

		/// <summary>
		/// Returns false here, so every visualization call in the search is skipped unless a
		/// subclass overrides this.
		/// </summary>
		internal virtual bool AddDebugData(PathSearchContext context, bool preRouting)
		{
			return false;
		}
	}

	#endregion
}
