/*
 * Adds a start-entrance cost for self-loops whose out-candidates are unrestricted while some
 * in-candidate has a fixed direction. When the search would start in the direction of such an
 * in-candidate, the descriptor's single-side self-loop penalty is charged; otherwise the cost is
 * 0.
 */
using System.Collections.Generic;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// A <see cref="PathSearchExtension"/> that penalizes a self-loop which leaves its node and
/// enters it again on the same side.
/// </summary>
internal class SelfLoopPenaltySearchExtension : PathSearchExtension
{
    protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance)
    {
        PathRequest request = Context.CurrentRequest;
        // Only an edge whose source and target are the same node can be penalized; other requests,
        // and self-loops without port candidate info, cost 0.
        if (request.Source == request.Target)
        {
            PortAssignment info = request.GetPortCandidateInfo();
            if (info != null)
            {
                IList<object> outCandidates = info.GetCandidates(true);
                IList<object> inCandidates = info.GetCandidates(false);

                // Applies when no out-candidate restricts the direction (the list is null, empty
                // or all Any) and at least one in-candidate does.
                if (!Has1DCandidate(outCandidates) && Has1DCandidate(inCandidates))
                {
                    IToggleable en = CollectionExtensions.AsIterator<object>(inCandidates);
                    while (en.IsEnabled())
                    {
                        if (Equals(((PortCandidate) en.GetValue()).Direction, startEntrance.EnterDirection))
                        {
                            return Context.CurrentEdgeLayoutDescriptor.PenaltySettings.SingleSideSelfLoopPenalty;
                        }
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Maps a port side to its entrance direction, e.g. North matches Up; any other value, such as
    /// Any, matches every direction.
    /// </summary>
    static bool Equals(PortDirections direction, Direction entranceEnter)
    {
        switch (direction)
        {
            case PortDirections.West:
                return ReferenceEquals(entranceEnter, Direction.Left);
            case PortDirections.North:
                return ReferenceEquals(entranceEnter, Direction.Up);
            case PortDirections.South:
                return ReferenceEquals(entranceEnter, Direction.Down);
            case PortDirections.East:
                return ReferenceEquals(entranceEnter, Direction.Right);
            default:
                return true;
        }
    }

    /// <summary>
    /// True when the list holds a candidate whose direction is not exactly Any; a null or empty
    /// list gives false.
    /// </summary>
    static bool Has1DCandidate(IList<object> list)
    {
        if (list != null && !CollectionExtensions.IsEmptyCollection<object>(list))
        {
            IToggleable en = CollectionExtensions.AsIterator<object>(list);
            while (en.IsEnabled())
            {
                if (PortDirections.Any != ((PortCandidate) en.GetValue()).Direction)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
