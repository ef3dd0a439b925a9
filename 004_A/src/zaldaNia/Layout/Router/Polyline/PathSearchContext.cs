using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// 	<para>
	/// Context holding the state of a search for paths between source and target cells in a cell partition.
	/// It is used by the <see cref="T:zaldaNia.Layout.Router.Polyline.PathSearch"/> class.
	/// </para>
	/// </summary>
	/// <seealso cref="T:zaldaNia.Layout.Router.Polyline.PathSearch"/>
	/// <seealso cref="T:zaldaNia.Layout.Router.Polyline.PathSearchConfiguration"/>
	/// <seealso cref="T:zaldaNia.Layout.Router.Polyline.PathSearchResult"/>
	public class PathSearchContext
	{
	    private readonly PathSearch pathSearch;
	    private readonly PathSearchConfiguration configuration;
	    private readonly double maximumDistance;
	    private readonly PathSearchResult pathSearchResult;
	    private readonly PartitionCellState preRoutingResult;
	    
	    private EdgeList edges;
	    private Edge currentEdge;
	    
	    private PathRequest currentRequest;
    	
	    private IObjectSet sourceCellSet;
	    private IObjectSet targetCellSet;
	    private IList<object> sourceCells;
	    private IList<object> targetCells;
    	
	    private PartitionCell combinedSourceCell;
	    private PartitionCell combinedTargetCell;    
    
	    private EdgeLayoutDescriptor currentEdgeLayoutDescriptor;
	    
	    private long maximumDurationForEdges;
	    private long minimalAllowedDurationPerEdge;
	    private bool reroutingActive;

	    protected internal PathSearchContext(PathSearch pathSearch, PathSearchConfiguration configuration)
	    {
	        this.pathSearch = pathSearch;
	        this.configuration = configuration;

            YRectangle bounds = configuration.EdgeRouter.Partition.Bounds;
            // This is an upper bound on any Manhattan distance inside the partition. For example,
            // bounds of 300 by 200 give 500.
            maximumDistance = bounds.Width + bounds.Height;
            pathSearchResult = new PathSearchResult(configuration);
            preRoutingResult = new PartitionCellState();
	    }

	    /// <summary>
		/// Gets the search algorithm this context is for.
	    /// </summary>
		public virtual PathSearch PathSearch
	    {
	        get { return pathSearch; }
	    }


	    /// <summary>
		/// Gets the search configuration this context is for.
	    /// </summary>
		public virtual PathSearchConfiguration Configuration
	    {
	        get { return configuration; }
	    }


	    /// <summary>
	    /// Gets the edges that need to be routed.
	    /// </summary>
		public virtual IEdgeCursor Edges
	    {
	        get { return edges.Edges(); }
	    }

	    
	    /// <summary>
	    /// Sets the edges that need to be routed.
	    /// </summary>
		protected internal virtual void SetEdges(EdgeList edges)
	    {
	        this.edges = edges;
	    }


	    /// <summary>
	    /// Gets the edge that is to be routed next.
	    /// </summary>
		public virtual Edge CurrentEdge
	    {
	        get { return currentEdge; }
	        protected internal set
	        {
	            currentEdge = value;
	            // The descriptor follows the edge, so setting CurrentEdge overwrites any
	            // descriptor taken from an earlier request.
	            currentEdgeLayoutDescriptor = configuration.EdgeRouter.GetEdgeLayoutDescriptor(value);
	        }
	    }

	    /// <summary>
	    /// Gets the request for the edge  <see cref="P:zaldaNia.Layout.Router.Polyline.PathSearchContext.CurrentEdge"/> that is to be routed next.
	    /// </summary>
		public virtual PathRequest CurrentRequest
	    {
	        get { return currentRequest; }
	        protected internal set
	        {
	            currentRequest = value;
	            // Each request rebuilds the list and the set from the request's source. The list
	            // keeps the order for index access and the set gives fast membership tests; the
	            // two must always hold the same cells.
	            sourceCells = new ObjectArrayList(configuration.EdgeRouter.Partition.Partition.GetCells(value.Source));
	            sourceCellSet = new HashSet(sourceCells);
	            // The cached enclosing cell described the previous request's cells, so it is
	            // dropped here and rebuilt lazily on the next read.
	            combinedSourceCell = null;

	            targetCells = new ObjectArrayList(configuration.EdgeRouter.Partition.Partition.GetCells(value.Target));
	            targetCellSet = new HashSet(targetCells);
	            combinedTargetCell = null;

		        // The pre-routing state belongs to one request and is cleared each time a new
		        // request is set.
		        preRoutingResult.ResetState();
                // The request's descriptor replaces the one derived from CurrentEdge, so the order
                // in which CurrentEdge and CurrentRequest are set decides which descriptor wins.
                currentEdgeLayoutDescriptor = value.Descriptor;
	        }
	    }

		/// <summary>
		/// Returns the tailored path request for the given edge.</summary>
		/// <param name="edge">the edge whose tailored path request is returned</param>
		/// <returns>the path request for the edge</returns>
		internal virtual SegmentedPathRequest GetEdgePathRequest(Edge edge)
	    {
		    return Configuration.GetLayoutDataProvider().GetEdgeInfo(edge, Configuration.EdgeRouter.Partition);
	    }

	    /// <summary>
	    /// Gets the layout descriptor for the edge that is to be routed next.
	    /// </summary>
	    public virtual EdgeLayoutDescriptor CurrentEdgeLayoutDescriptor
	    {
	        get { return currentEdgeLayoutDescriptor; }
	    }

	    /// <summary>
	    /// Returns the number of source cells.
	    /// </summary>
	    /// <returns>the number of source cells for the current edge routing</returns>
	    public virtual int SourceCellCount()
	    {
	        return sourceCells.Count;
	    }

	    /// <summary>
		/// Adds and registers an additional cell to the source cells.
	    /// </summary>
		/// <param name="cell">the cell to be added.</param>
		public virtual void AddSourceCell(PartitionCell cell)
	    {
            // Duplicates are ignored. The list is appended and the cache invalidated only when the
            // set actually gained the cell.
            if (CollectionExtensions.TryAdd<object>(sourceCellSet, cell))
	        {
	            sourceCells.Add(cell);
	            combinedSourceCell = null;
	        }
	    }

	    /// <summary>
	    /// Returns the source cell for a given index
	    /// </summary>
		/// <param name="index">the index of the desired cell</param>
		/// <returns>the source cell at the given index</returns>
		public virtual PartitionCell GetSourceCell(int index)
	    {
	        return (PartitionCell) sourceCells[index];
	    }

	    /// <summary>
	    /// Tests if a cell is a source cell
	    /// </summary>
		/// <param name="cell">cell to check for</param>
		/// <returns><code>true</code> if cell is a source cell, <code>false</code> otherwise</returns>
		public virtual bool IsSourceCell(PartitionCell cell)
	    {
	        return sourceCellSet.Contains(cell);
	    }

	    /// <summary>
	    /// Retrieves the combined source cell, which combines all source cells
	    /// stored in this context into a single partition cell.
	    /// </summary>
		public virtual PartitionCell CombinedSourceCell
	    {
	        get
	        {
	            if (combinedSourceCell == null)
	            {
	                // The enclosing cell is computed lazily and cached until the source cells
	                // change.
	                combinedSourceCell = PartitionCell.CreateEnclosingCell(sourceCells);
	            }
	            return combinedSourceCell;
	        }
	    }

	    /// <summary>
	    /// Returns the number of target cells.
	    /// </summary>
		/// <returns>the number of target cells for the current edge routing</returns>
		public virtual int TargetCellCount()
	    {
	        return targetCells.Count;
	    }

	    /// <summary>
	    /// Adds and registers an additional cell to the target cells.
	    /// </summary>
		/// <param name="cell">the cell to be added.</param>
		public virtual void AddTargetCell(PartitionCell cell)
	    {
            // Same rule as for source cells: a duplicate changes neither the list nor the cached
            // combined cell.
            if (CollectionExtensions.TryAdd<object>(targetCellSet, cell))
	        {
	            targetCells.Add(cell);
	            combinedTargetCell = null;
	        }
	    }

	    /// <summary>
	    /// Returns the target cell for a given index
	    /// </summary>
		/// <param name="index">the index of the desired cell</param>
		/// <returns>the target cell at the given index</returns>
		public virtual PartitionCell GetTargetCell(int index)
	    {
	        return (PartitionCell) targetCells[index];
	    }

	    /// <summary>
	    /// Tests if a cell is a target cell
	    /// </summary>
		/// <param name="cell">cell to check for</param>
		/// <returns><code>true</code> if cell is a target cell, <code>false</code> otherwise</returns>
		public virtual bool IsTargetCell(PartitionCell cell)
	    {
	        return targetCellSet.Contains(cell);
	    }

	    /// <summary>
	    /// Retrieves the combined target cell, which combines all target cells
	    /// stored in this context into a single partition cell.
	    /// </summary>
		public virtual PartitionCell CombinedTargetCell
	    {
	        get
	        {
	            if (combinedTargetCell == null)
	            {
	                combinedTargetCell = PartitionCell.CreateEnclosingCell(targetCells);
	            }
	            return combinedTargetCell;
	        }
	    }

	    /// <summary>
	    /// Clears the source cells list.
	    /// </summary>
		internal virtual void ClearSourceCells()
	    {
	        // New empty collections are created rather than cleared in place, so lists handed out
	        // earlier keep their old contents.
	        sourceCells = new ObjectArrayList();
	        sourceCellSet = new HashSet();
	        combinedSourceCell = null;
	    }
    
	    /// <summary>
	    /// Clears the target cells list.
	    /// </summary>
		internal virtual void ClearTargetCells()
	    {
	        targetCells = new ObjectArrayList();
	        targetCellSet = new HashSet();
	        combinedTargetCell = null;
	    }

	    /// <summary>
		/// Gets the maximum distance, i.e. the sum of the width and height of the partition bounds.
	    /// </summary>
	    internal virtual double GetMaximumDistance()
	    {
	        return maximumDistance;
	    }

	    /// <summary>
	    /// Gets the path search result.
	    /// </summary>
		public virtual PathSearchResult PathSearchResult
	    {
	        get { return pathSearchResult; }
	    }

		/// <summary>
		/// Sets the maximum allowed duration for each edge.</summary>
		/// <param name="maximumDurationForEdges">the maximum allowed duration for each edge in milliseconds</param>
	    internal virtual void SetMaximumDurationForEdges(long maximumDurationForEdges)
	    {
	        this.maximumDurationForEdges = maximumDurationForEdges;
	    }


	    /// <summary>
		/// Gets the maximum allowed duration for each edge.
	    /// </summary>
		/// <returns>the maximum allowed duration for each edge in milliseconds</returns>
		internal virtual long GetMaximumDurationForEdges()
	    {
	        return maximumDurationForEdges;
	    }

		/// <summary>
		/// Sets the minimal allowed duration for each edge.</summary>
		/// <param name="minimalAllowedDurationPerEdge">the minimal allowed duration for each edge in milliseconds</param>
	    internal virtual void SetMinimalAllowedDurationPerEdge(long minimalAllowedDurationPerEdge)
	    {
	        this.minimalAllowedDurationPerEdge = minimalAllowedDurationPerEdge;
	    }


	    /// <summary>
	    /// Gets the minimal allowed duration for each edge.
	    /// </summary>
		/// <returns>the minimal allowed duration for each edge in milliseconds</returns>
		internal virtual long GetMinimalAllowedDurationPerEdge()
	    {
	        return minimalAllowedDurationPerEdge;
	    }

	    /// <summary>
	    /// Returns the pre-routing state of this context.
	    /// </summary>
		internal virtual PartitionCellState GetPreRoutingResult()
	    {
	        return preRoutingResult;
	    }

		/// <summary>
		/// Checks if the rerouting steps of the edge routing are activated</summary>
		internal virtual bool IsReroutingActive()
	    {
	        return reroutingActive;
	    }
    
		/// <summary>
		/// Sets the rerouting activation flag.</summary>
		/// <param name="reroutingActive">whether rerouting is active</param>
	    internal virtual void SetReroutingActive(bool reroutingActive)
	    {
	        this.reroutingActive = reroutingActive;
	    }
	}
}
