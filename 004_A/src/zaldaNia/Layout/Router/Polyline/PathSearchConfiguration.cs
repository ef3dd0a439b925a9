using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// 	<para>
	/// Configuration for the <see cref="T:zaldaNia.Layout.Router.Polyline.PathSearch"/>.
	/// </para>
	/// 	<para>
	/// There are a number of configuration options affecting the <see cref="T:zaldaNia.Layout.Router.Polyline.PathSearchVisitor"/> 
	/// behavior. This configuration is used in the various 
	/// methods of the visitor.
	/// </para>
	/// </summary>
	/// <seealso cref="T:zaldaNia.Layout.Router.Polyline.PathSearchVisitor"/>
	/// <seealso cref="T:zaldaNia.Layout.Router.Polyline.PathSearchContext"/>
	/// <seealso cref="T:zaldaNia.Layout.Router.Polyline.PathSearchResult"/>
	public class PathSearchConfiguration
	{
	    private readonly EdgeRouter edgeRouter;
	    private readonly LayoutGraph graph;
	    private readonly GroupingSupport grouping;
        internal IDataMap dataMap;
	    private long startOfComputingTime;


	    /// <summary>
	    /// Creates a new path search configuration.
	    /// </summary>
	    /// <param name="graph">the layout graph this configuration is for</param>
	    /// <param name="grouping">the grouping support instance</param>
	    /// <param name="edgeRouter">the edge router used during the search</param>
	    public PathSearchConfiguration(LayoutGraph graph,
	                                   GroupingSupport grouping,
	                                   EdgeRouter edgeRouter)
	    {
	        this.graph = graph;
	        // The visited-neighbors list is attached only when the graph registers a writable data
	        // map under this key; a read-only provider leaves dataMap null.
	        IDataProvider dataProvider = graph.GetDataProvider(PathSearch.VisitedNeighborsKey);
	        if (dataProvider is IDataMap)
	        {
	            dataMap = (IDataMap) dataProvider;
	            // An existing list is kept, so several configurations over the same graph share
	            // one visited list.
	            if (dataMap.Get("VISITED") == null)
	            {
	                dataMap.Set("VISITED", new ObjectArrayList());
	            }
	        }

	        this.grouping = grouping;
	        this.edgeRouter = edgeRouter;
	    }


	    /// <summary>
	    /// Gets the graph this configuration has been created for.
	    /// </summary>
		public virtual LayoutGraph Graph
	    {
	        get { return graph; }
	    }


	    /// <summary>
	    /// Gets the grouping instance for the graph in use.
	    /// </summary>
	    public virtual GroupingSupport Grouping
	    {
	        get { return grouping; }
	    }


	    /// <summary>
	    /// Gets the edge router this configuration belongs to.
	    /// </summary>
	    public virtual EdgeRouter EdgeRouter
	    {
	        get { return edgeRouter; }
	    }


	    /// <summary>
	    /// Sets the time at which the computation started.
	    /// </summary>
		/// <param name="startTime">the value for the start time</param>
		internal virtual void SetStartOfComputingTime(long startTime)
	    {
	        startOfComputingTime = startTime;
	    }

	    /// <summary>
	    /// Gets the remaining time in milliseconds. The value is never negative;
	    /// zero means that calculations should be aborted.
	    /// </summary>
	    public virtual long RemainingTime
	    {
	        get
	        {
	            // The start time must have been set through SetStartOfComputingTime on the same
	            // millisecond clock, otherwise the elapsed time is measured from zero.
	            long ctime = LangSupport.GetFixedTimeMillis();
	            long elapsedTime = ctime - startOfComputingTime;
	            // Clamped at zero so that an overrun never yields a negative budget. For example,
	            // with a maximum of 500 ms and 620 ms elapsed the result is 0, not -120.
	            return Math.Max(0L, edgeRouter.MaximumDuration - elapsedTime);
	        }
	    }

	    /// <summary>
	    /// Retrieves the candidate information about the feasible source or target
	    /// ports for an edge.
		/// </summary>
	    /// <param name="edge">the edge whose candidate information is requested</param>
	    /// <returns>the candidate information</returns>
		internal virtual PortAssignment GetPortCandidateInfo(Edge edge)
	    {
	        return GetLayoutDataProvider().GetEdgeData(edge);
	    }

		/// <summary>
		/// Returns the internal layout data provider of the edge router.</summary>
	    internal virtual PolylineRoutingContext GetLayoutDataProvider()
	    {
	        return edgeRouter.GetLayoutDataProvider();
	    }
	}
}
