/*
 * Orders edges by the distance between their end nodes' centres and by how constrained their port
 * candidates are. The constructor scores both candidate lists of every edge once and stores the
 * sums in a hashed edge map. Compare reads those scores after the distance class.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class EdgeDifficultyComparer : IComparer<object>
{
    private const int NearDistance = 100;

    private const int FarDistance = 1000;

    private readonly IEdgeMap candidateScores;

    private readonly LayoutGraph graph;

    public EdgeDifficultyComparer(LayoutGraph graph, PathSearchConfiguration configuration)
    {
        this.graph = graph;
        this.candidateScores = Maps.CreateHashedEdgeMap();
        IEdgeCursor edges = graph.GetEdgeCursor();
        while (edges.Ok)
        {
            Edge edge = edges.Edge;
            PortAssignment portCandidateInfo = configuration.GetPortCandidateInfo(edge);
            IList<object> candidates = portCandidateInfo.GetCandidates(true);
            IList<object> candidates2 = portCandidateInfo.GetCandidates(false);
            int value = this.GetCandidateScore(candidates) + this.GetCandidateScore(candidates2);
            this.candidateScores.SetInt(edge, value);
            edges.Next();
        }
    }

    /// <summary>
    /// Classes a centre distance: below 100 gives 3, below 1000 gives 2, and anything else gives 1.
    /// </summary>
    private int GetDistanceCategory(double distance)
    {
        if (distance < 100.0)
        {
            return 3;
        }
        if (distance < 1000.0)
        {
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// Scores one candidate list: 0 for null, empty or any candidate with direction Any, 3 when
    /// every candidate is fixed, and 1 otherwise.
    /// </summary>
    private int GetCandidateScore(IList<object> candidates)
    {
        if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates))
        {
            bool hasFreeCandidate = false;
            IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
            while (iterator.IsEnabled())
            {
                PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
                if (portCandidate.Direction == PortDirections.Any)
                {
                    return 0;
                }
                if (!portCandidate.Fixed)
                {
                    hasFreeCandidate = true;
                }
            }
            if (!hasFreeCandidate)
            {
                return 3;
            }
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// A negative result puts edge1 first. A lower distance class sorts first, so edges of 50 and
    /// 500 units get classes 3 and 2 and the 500-unit edge leads. Within a class the higher
    /// candidate score comes first, then the shorter distance.
    /// </summary>
    public virtual int Compare(object edge1, object edge2)
    {
        Edge first = (Edge)edge1;
        Edge second = (Edge)edge2;
        double firstDistance = zaldaNia.Algorithms.Geometry.YPoint.Distance(this.graph.GetCenter(first.Source), this.graph.GetCenter(first.Target));
        double secondDistance = zaldaNia.Algorithms.Geometry.YPoint.Distance(this.graph.GetCenter(second.Source), this.graph.GetCenter(second.Target));
        int firstCategory = this.GetDistanceCategory(firstDistance);
        int secondCategory = this.GetDistanceCategory(secondDistance);
        if (firstCategory < secondCategory)
        {
            return 1;
        }
        if (secondCategory < firstCategory)
        {
            return -1;
        }
        int firstScore = this.candidateScores.GetInt(first);
        int secondScore = this.candidateScores.GetInt(second);
        if (firstScore < secondScore)
        {
            return 1;
        }
        if (secondScore < firstScore)
        {
            return -1;
        }
        if (firstDistance < secondDistance)
        {
            return -1;
        }
        if (secondDistance < firstDistance)
        {
            return 1;
        }
        return 0;
    }
}
