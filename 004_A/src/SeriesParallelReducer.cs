/*
 * Simplifies the graph held by an EdgeContext by removing edges together with their counterparts
 * and contracting nodes that are left with two outgoing edges. ReduceEdges goes through the given
 * edges in order of descending counter. For each unlocked edge with counter at least one and an
 * edge list, where EdgeRerouter reports a cheaper route, it reduces every edge of that list and
 * then routes the edge. ReduceEdge removes an edge pair from the graph and from the primary or
 * secondary records at each end, picked by the group-tree parent relation, and contracts endpoints
 * that are still open. ContractNode merges a node's two edges into one and decrements the counter
 * of currentEdge, which ReduceEdges sets for each edge it processes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

#pragma warning disable 108

internal class SeriesParallelReducer
{
    /// <summary>
    /// Shared edge state (counters, counterparts, partner lists, primary and secondary edges) that
    /// all methods read and change.
    /// </summary>
    private EdgeContext context;

    private zaldaNia.Algorithms.Graph graph;
    private GroupTree groupTree;
    /// <summary>
    /// Edge that ReduceEdges is handling now. ContractNode decrements its counter for each node it
    /// contracts.
    /// </summary>
    private zaldaNia.Algorithms.Edge currentEdge = null;

    /// <summary>
    /// Creates a new instance of <see cref="SeriesParallelReducer"/>
    /// </summary>
    /// <param name="edgeContext">The edge context to work on</param>
    public SeriesParallelReducer(EdgeContext edgeContext)
    {
      context = edgeContext;
      graph = context.GetGraph();
      groupTree = context.GetNodeGroups();
    }

    public virtual void ReduceEdges(zaldaNia.Algorithms.EdgeList edges)
    {
      // Descending order by counter. Example: counters 1, 3, 2 are visited as 3, 2, 1.
      SortByCounter(edges);
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = edges.Edges();
      while (edgeCursor.Ok)
      {
        this.currentEdge = edgeCursor.Edge;
        // Locked edges and edges with counter zero are left as they are.
        if (!(context.IsLocked(this.currentEdge))  && context.GetCounter(this.currentEdge) >= 1)
        {
          zaldaNia.Algorithms.EdgeList edgeList = context.GetEdgeList(this.currentEdge);
          // The list's edges are reduced before RouteEdge runs for the current edge.
          if (edgeList != null && EdgeRerouter.IsRouteCheaper(context, this.currentEdge))
          {
            ReduceEdgesOf(edgeList);
            EdgeRerouter.RouteEdge(context, this.currentEdge);
          }
        }
        edgeCursor.Next();
      }
    }


    public virtual void ReduceEdgesOf(zaldaNia.Algorithms.EdgeList edges)
    {
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = edges.Edges();
      while (edgeCursor.Ok)
      {
        ReduceEdge(edgeCursor.Edge);
        edgeCursor.Next();
      }
    }

    public virtual void ReduceEdge(zaldaNia.Algorithms.Edge edge)
    {
      // Each edge and its reverse twin are removed together, so the graph never keeps one half of
      // a pair.
      zaldaNia.Algorithms.Edge counterpart = context.GetCounterpart(edge);
      context.GetPredecessor(edge);
      context.GetSuccessor(edge);
      zaldaNia.Algorithms.Node source = edge.Source;
      zaldaNia.Algorithms.Node target = edge.Target;
      ComponentItem sourceItem = groupTree.GetItem(source);
      ComponentItem targetItem = groupTree.GetItem(target);
      // When the source's group item is the target item's GetParentItem, the edge is a secondary edge at
      // the source and a primary edge at the target.
      if (sourceItem == targetItem.GetParentItem())
      {
        context.RemoveSecondaryEdge(source, edge);
        context.RemovePrimaryEdge(target, counterpart);
        graph.RemoveEdge(edge);
        graph.RemoveEdge(counterpart);
        // In this branch only the target can be contracted. The source is the parent-side end.
        if (context.IsNodeOpen(target))
        {
          ContractNode(target);
          return;
        }
      }
      else if (targetItem == sourceItem.GetParentItem())
      {
        context.RemoveSecondaryEdge(target, counterpart);
        context.RemovePrimaryEdge(source, edge);
        graph.RemoveEdge(edge);
        graph.RemoveEdge(counterpart);
        if (context.IsNodeOpen(source))
        {
          ContractNode(source);
          return;
        }
      }
      else
      {
        // Neither endpoint is the other's GetParentItem, so both ends hold the edges as primary edges.
        context.RemovePrimaryEdge(target, counterpart);
        context.RemovePrimaryEdge(source, edge);
        graph.RemoveEdge(edge);
        graph.RemoveEdge(counterpart);
        // Here either end, or both, may be contracted, since neither is the other's parent item.
        if (context.IsNodeOpen(source))
        {
          ContractNode(source);
        }
        if (context.IsNodeOpen(target))
        {
          ContractNode(target);
        }
      }
    }

    private void ContractNode(zaldaNia.Algorithms.Node node)
    {
      // Only nodes with exactly two outgoing edges are merged. Any other node is left untouched.
      if (node.OutDegree == 2)
      {
        zaldaNia.Algorithms.Edge firstEdge;
        zaldaNia.Algorithms.Edge secondEdge = context.GetPrimaryEdges(node).FirstEdge();
        zaldaNia.Algorithms.Edge secondReverse;
        // Puts the two edges in order so that firstEdge comes before secondEdge in the successor
        // order. secondReverse is the counterpart of secondEdge.
        if (context.IsMirrored(secondEdge))
        {
          firstEdge = context.GetCounterpart(secondEdge);
          secondEdge = context.GetSuccessor(firstEdge);
          secondReverse = context.GetCounterpart(secondEdge);
        }
        else
        {
          secondReverse = context.GetCounterpart(secondEdge);
          firstEdge = context.GetPredecessor(secondEdge);
          context.GetCounterpart(firstEdge);
        }
        zaldaNia.Algorithms.Edge mergedEdge;
        zaldaNia.Algorithms.Edge mergedReverse;
        // partner is the edge whose list holds firstEdge. Its counter drops by one because this
        // node disappears from its route.
        zaldaNia.Algorithms.Edge partner = context.GetPartner(firstEdge);
        zaldaNia.Algorithms.EdgeList partnerList = context.GetPartnerEdgeList(firstEdge);
        context.DecrementCounter(partner);
        // When the partner list holds just these two edges, the partner edge itself becomes the
        // merged edge. It is unhidden, given a mirror if it lacks a counterpart, and marked as
        // having no edge list.
        if (partnerList.Count == 2)
        {
          mergedEdge = partner;
          mergedReverse = context.GetCounterpart(mergedEdge);
          graph.Unhide(mergedEdge);
          if (mergedReverse != null)
          {
            graph.Unhide(mergedReverse);
          }
          else
          {
            mergedReverse = context.CreateMirror(mergedEdge);
          }
          context.SetHasEdgeList(mergedEdge, false);
        }
        else
        {
          zaldaNia.Algorithms.Edge previous = context.GetPredecessor(firstEdge);
          zaldaNia.Algorithms.Edge next = context.GetSuccessor(secondEdge);
          // A new edge spans the node and takes firstEdge's place in the partner list. Example:
          // [a, first, second, b] becomes [a, merged, b].
          mergedEdge = graph.CreateEdge(firstEdge.Source, secondEdge.Target);
          mergedReverse = context.CreateMirror(mergedEdge);
          zaldaNia.Algorithms.ListCell cell = partnerList.InsertBefore(mergedEdge, context.GetListCell(firstEdge));
          context.SetListCell(mergedEdge, cell);
          partnerList.Remove(firstEdge);
          partnerList.Remove(secondEdge);
          // Alternate links that pointed between the removed edges and their neighbours are moved
          // to the merged edge, in both directions.
          if (previous != null)
          {
            if (context.GetAlternate(firstEdge) == previous)
            {
              context.SetAlternate(mergedEdge, previous);
            }
            if (context.GetAlternate(previous) == firstEdge)
            {
              context.SetAlternate(previous, mergedEdge);
            }
          }
          if (next != null)
          {
            if (context.GetAlternate(secondEdge) == next)
            {
              context.SetAlternate(mergedEdge, next);
            }
            if (context.GetAlternate(next) == secondEdge)
            {
              context.SetAlternate(next, mergedEdge);
            }
          }
          context.SetPartner(mergedEdge, partner);
        }
        zaldaNia.Algorithms.Node source = mergedEdge.Source;
        zaldaNia.Algorithms.Node target = mergedEdge.Target;
        ComponentItem sourceItem = groupTree.GetItem(source);
        ComponentItem targetItem = groupTree.GetItem(target);
        // The merged edge is registered as primary or secondary at each end by the same GetParentItem rule
        // used in ReduceEdge.
        if (targetItem == sourceItem.GetParentItem())
        {
          context.ReplacePrimaryEdge(source, firstEdge, mergedEdge);
          context.ReplaceSecondaryEdge(target, secondReverse, mergedReverse);
        }
        else if (sourceItem == targetItem.GetParentItem())
        {
          context.ReplaceSecondaryEdge(source, firstEdge, mergedEdge);
          context.ReplacePrimaryEdge(target, secondReverse, mergedReverse);
        }
        else
        {
          context.ReplacePrimaryEdge(source, firstEdge, mergedEdge);
          context.ReplacePrimaryEdge(target, secondReverse, mergedReverse);
        }
        // The counter of the edge being reduced drops once per contracted node. After that the
        // node leaves the group tree and the graph.
        context.DecrementCounter(currentEdge);
        groupTree.ClearNode(groupTree.GetItem(node));
        graph.RemoveNode(node);

      }
    }

    private void SortByCounter(zaldaNia.Algorithms.EdgeList edges)
    {
      edges.Sort(new EdgeDegreeComparer(this));
    }

    internal class EdgeDegreeComparer : IComparer<object>
    {
        private readonly SeriesParallelReducer reducer;

        public virtual int Compare(object edge1, object edge2)
        {
          zaldaNia.Algorithms.Edge first = (zaldaNia.Algorithms.Edge) edge1;
          zaldaNia.Algorithms.Edge second = (zaldaNia.Algorithms.Edge) edge2;
          // The arguments are swapped, so higher counters sort first.
          return Comparers.CompareInts(reducer.context.GetCounter(second), reducer.context.GetCounter(first));
        }
        internal  EdgeDegreeComparer(SeriesParallelReducer owner)
        {
        reducer = owner;
        }
    }
}
