using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// 	<para>
	/// Container class that holds the results of an edge searching/routing on a
	/// <see cref="T:zaldaNia.Layout.LayoutGraph"/> instance.
	/// </para>
	/// </summary>
	/// <seealso cref="PathSearchConfiguration"/>
	/// <seealso cref="PathSearchContext"/>
	/// <seealso cref="PathSearchVisitor"/>
	/// <seealso cref="PathSearch" />
	public class PathSearchResult
	{
	    private readonly PathSearchConfiguration pathSearchConfiguration;
	    private readonly IEdgeMap edgePathsMap;
        private readonly HashMap pathEdgeInfoMap = new HashMap();
	    private readonly IEdgeMap edgeInfoMap;
	    private readonly IEdgeMap edgeInfoMapTmp;

	    private bool hasOverlappingSegments;

	    /// <summary>
	    /// Initializes new instance.
	    /// </summary>
	    /// <param name="configuration">the configuration</param>
	    public PathSearchResult(PathSearchConfiguration configuration)
	    {
	        pathSearchConfiguration = configuration;
	        edgePathsMap = Maps.CreateHashedEdgeMap();
	        edgeInfoMap = Maps.CreateHashedEdgeMap();
	        edgeInfoMapTmp = Maps.CreateHashedEdgeMap();
	    }


        /// <summary>
        /// Returns the <code>EdgeInfo</code> object for the specified edge.
        /// <para>
        /// <b>Caution:</b> The result changes if the edge is assigned a different
        /// path via <code>SetPath</code> or a different edge info via 
        /// <code>SetEdgeInfo</code> later!
        /// </para>
        /// </summary>
        /// <param name="edge">the edge</param>
        /// <returns>
        /// the edge info associated with this edge or <code>null</code>
        /// if there is no edge info associated with this edge
        /// </returns>
		public virtual EdgeInfo GetEdgeInfo([NotNull] Edge edge)
        {
            // A path that is already assigned takes precedence. Its edge info is cached per path,
            // so a new path set for the edge yields a different edge info.
            Path path = GetPath(edge);
            EdgeInfo result = null;
	        PolylineRoutingContext ldpa = pathSearchConfiguration.GetLayoutDataProvider();
	        if (path != null)
	        {
	            result = (EdgeInfo) pathEdgeInfoMap[path];
	            if (result == null)
	            {
	                result = new EdgeInfo(edge, path, pathSearchConfiguration);
	                pathEdgeInfoMap[path] = result;
	            }
	        }
	        else
	        {
	            // no path assigned check map
	            if (edgeInfoMap.Get(edge) != null)
	            {
	                // An edge info registered explicitly through SetEdgeInfo wins over one derived
	                // from the current layout.
	                return (EdgeInfo) edgeInfoMap.Get(edge);
	            }

	            // For flagged edges no edge info is derived from the existing layout, and null is
	            // returned.
	            if (!ldpa.IsEdgeFlagged(edge))
	            {
	                result = (EdgeInfo) edgeInfoMapTmp.Get(edge);
	                if (result == null)
	                {
		                EdgeInfo edgeInfo_ = new EdgeInfo(edge, pathSearchConfiguration);
		                // A derived edge info is cached only if it has segments and its segments
		                // chain consistently; otherwise null is returned and it is derived again
		                // on the next call.
		                if (edgeInfo_.SegmentCount() > 0 && AllSegmentsConstructed(pathSearchConfiguration.Graph, edge, edgeInfo_))
		                {
			                result = edgeInfo_;
			                edgeInfoMapTmp.Set(edge, result);
			                if (result.path != null)
			                {
				                // If the derived edge info carries a path, it is registered like
				                // an assigned path, so later calls take the path branch.
				                edgePathsMap.Set(edge, result.path);
				                pathEdgeInfoMap[result.path] = result;
			                }
		                }
	                }
	            }
	        }

            return result;
        }

        /// <summary>
        /// Returns whether the current edge info holds valid custom edge results.
        /// This is true if the edge info has at most one segment, if it is complete, i.e. 
        /// the number of segments in the edge info is equal to the number of path points 
        /// (taken from the layout graph edge) plus one, or if all consecutive segments are connected.
        /// </summary>
        /// <param name="graph">the original layout graph</param>
        /// <param name="edge">the original edge</param>
        /// <param name="edgeInfo">the edge info to check</param>
        /// <returns>true if the edge info holds valid custom edge results</returns>
        private static bool AllSegmentsConstructed(LayoutGraph graph, Edge edge, EdgeInfo edgeInfo)
	    {
		    // An edge with n bend points has n + 1 segments. When the counts match, the info is
		    // accepted without checking the chaining.
		    int edgeInfoPointsCount = graph.GetEdgeLayout(edge).PointCount() + 1;
		    if (edgeInfo.SegmentCount() != edgeInfoPointsCount && edgeInfo.SegmentCount() > 1)
		    {
			    SegmentInfo kid = edgeInfo.GetSegmentInfo(1);
			    SegmentInfo mom = edgeInfo.GetSegmentInfo(0);
			    // Each consecutive pair must connect. A single mismatch rejects the whole edge
			    // info.
			    while (kid != null)
			    {
				    if (!AreSegmentsConsistent(mom, kid))
				    {
					    return false;
				    }
				    mom = kid;
				    kid = edgeInfo.GetNextSegment(kid);
			    }
		    }
	        return true;
	    }

        /// <summary>
        /// Tests whether these segments are connected by their preferred extensions. 
        /// </summary>
        private static bool AreSegmentsConsistent(SegmentInfo first, SegmentInfo second)
	    {
	        // Up and Down segments share a location with the next parallel segment, while a
	        // perpendicular next segment must start at this segment's end of the maximum
	        // extension: Min for Up, Max for Down, and the reverse for horizontal segments.
	        if (first.Direction == Direction.Up)
	        {
	            if (second.Direction == Direction.Up)
	            {
	                return first.Location == second.Location
	                       && first.MaxExtension.Min == second.MaxExtension.Max;
	            }
	            else if (second.Direction == Direction.Right)
	            {
	                return first.Location == second.MaxExtension.Min
	                       && second.Location == first.MaxExtension.Min;
	            }
	            else if (second.Direction == Direction.Down)
	            {
	                return first.Location == second.Location
	                       && first.MaxExtension.Min == second.MaxExtension.Min;
	            }
	            else if (second.Direction == Direction.Left)
	            {
	                return first.Location == second.MaxExtension.Max
	                       && second.Location == first.MaxExtension.Min;
	            }
	        }
	        else if (first.Direction == Direction.Down)
	        {
	            if (second.Direction == Direction.Up)
	            {
	                return first.Location == second.Location
	                       && first.MaxExtension.Max == second.MaxExtension.Max;
	            }
	            else if (second.Direction == Direction.Right)
	            {
	                return first.Location == second.MaxExtension.Min
	                       && second.Location == first.MaxExtension.Max;
	            }
	            else if (second.Direction == Direction.Down)
	            {
	                return first.Location == second.Location
	                       && first.MaxExtension.Max == second.MaxExtension.Min;
	            }
	            else if (second.Direction == Direction.Left)
	            {
	                return first.Location == second.MaxExtension.Max
	                       && second.Location == first.MaxExtension.Max;
	            }
	        }
	        else if (first.Direction == Direction.Right)
	        {
	            if (second.Direction == Direction.Up)
	            {
	                return first.Location == second.MaxExtension.Max
	                       && second.Location == first.MaxExtension.Max;
	            }
	            else if (second.Direction == Direction.Right)
	            {
	                return first.Location == second.Location
	                       && first.MaxExtension.Max == second.MaxExtension.Min;
	            }
	            else if (second.Direction == Direction.Down)
	            {
	                return first.Location == second.MaxExtension.Min
	                       && second.Location == first.MaxExtension.Max;
	            }
	            else if (second.Direction == Direction.Left)
	            {
	                return first.Location == second.Location
	                       && first.MaxExtension.Max == second.MaxExtension.Max;
	            }
	        }
	        else if (first.Direction == Direction.Left)
	        {
	            if (second.Direction == Direction.Up)
	            {
	                return first.Location == second.MaxExtension.Max
	                       && second.Location == first.MaxExtension.Min;
	            }
	            else if (second.Direction == Direction.Right)
	            {
	                return first.Location == second.Location
	                       && first.MaxExtension.Min == second.MaxExtension.Min;
	            }
	            else if (second.Direction == Direction.Down)
	            {
	                return first.Location == second.MaxExtension.Min
	                       && second.Location == first.MaxExtension.Min;
	            }
	            else if (second.Direction == Direction.Left)
	            {
	                return first.Location == second.Location
	                       && first.MaxExtension.Min == second.MaxExtension.Max;
	            }
	        }

	        // Any direction outside the four handled above causes this exception.
	        throw new InvalidOperationException("Illegal Segment Direction!");
	    }

	    /// <summary>
	    /// Associates a path with the edge.
	    /// </summary>
	    /// <param name="edge">the edge the path should be associated with</param>
	    /// <param name="path">the path to associate it with</param>
	    public virtual void SetPath(Edge edge, Path path)
	    {
	        edgePathsMap.Set(edge, path);
	    }

	    /// <summary>
	    /// Gets the path associated with the given edge.
	    /// </summary>
	    /// <param name="edge">the edge whose corresponding path is requested</param>
	    /// <returns>
	    /// the path associated with the edge or <code>null</code> if no
	    /// path has been associated with that edge.
	    /// </returns>
	    public virtual Path GetPath(Edge edge)
	    {
	        return (Path) edgePathsMap.Get(edge);
	    }

	    /// <summary>
	    /// Sets the edge info for a given edge with no path.
	    /// </summary>
	    /// <param name="edge">the edge whose corresponding edge info is set by this method</param>
	    /// <param name="edgeInfo">the edge info to associate it with</param>
		internal virtual void SetEdgeInfo(Edge edge, EdgeInfo edgeInfo)
        {
            // This map is consulted by GetEdgeInfo before the edge's layout is derived again.
            edgeInfoMap.Set(edge, edgeInfo);
            Path path = edgeInfo.path;
            if (path != null)
            {
                // The path link makes GetEdgeInfo return this same instance through the path
                // branch.
                pathEdgeInfoMap[path] = edgeInfo;
                edgePathsMap.Set(edge, path);
            }
        }

	    /// <summary>
	    /// Returns whether the result contains edge infos that have overlapping segments.
	    /// </summary>
	    /// <returns>true if at least two edge infos in this result have overlapping segments</returns>
		internal virtual bool HasOverlappingSegments()
	    {
	        return hasOverlappingSegments;
	    }

	    /// <summary>
	    /// Sets the overlapping segments flag.
	    /// </summary>
	    /// <param name="hasOverlappingSegments">true if edge infos in this result have overlapping segments, false otherwise</param>
	    internal virtual void SetOverlappingSegments(bool hasOverlappingSegments)
	    {
	        this.hasOverlappingSegments = hasOverlappingSegments;
	    }
	}
}
