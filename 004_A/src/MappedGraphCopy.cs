/*
 * Builds, in its constructor, a graph with one node for each node and one edge for each edge of
 * the given graph. It records the pairings in two dictionaries, one per direction, shared by nodes
 * and edges. The lookup and data methods then translate between the graphs, so values stored per
 * element in one graph can be copied to the matching elements of the other.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class MappedGraphCopy : zaldaNia.Algorithms.Graph
{
	internal IDictionary<object, object> originalToCopy;

	internal IDictionary<object, object> copyToOriginal;

	public MappedGraphCopy(zaldaNia.Algorithms.Graph original)
	{
		copyToOriginal = new HashMap();
		originalToCopy = new HashMap();
		INodeCursor nodeCursor = original.GetNodeCursor();
		zaldaNia.Algorithms.Node node;
		while (nodeCursor.Ok)
		{
			node = CreateNode();
			copyToOriginal[node] = nodeCursor.Node;
			originalToCopy[nodeCursor.Node] = node;
			nodeCursor.Next();
		}
		IEdgeCursor edgeCursor = original.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
			zaldaNia.Algorithms.Edge edge2 = CreateEdge((zaldaNia.Algorithms.Node)originalToCopy[edge.Source], (zaldaNia.Algorithms.Node)originalToCopy[edge.Target]);
			copyToOriginal[edge2] = edge;
			originalToCopy[edge] = edge2;
			edgeCursor.Next();
		}
	}

	public virtual zaldaNia.Algorithms.Node GetOriginalNode(zaldaNia.Algorithms.Node copy)
	{
		return (zaldaNia.Algorithms.Node)copyToOriginal[copy];
	}

	public virtual zaldaNia.Algorithms.Node GetCopyNode(zaldaNia.Algorithms.Node original)
	{
		return (zaldaNia.Algorithms.Node)originalToCopy[original];
	}

	public virtual zaldaNia.Algorithms.Edge GetOriginalEdge(zaldaNia.Algorithms.Edge copy)
	{
		return (zaldaNia.Algorithms.Edge)copyToOriginal[copy];
	}

	public virtual zaldaNia.Algorithms.Edge GetCopyEdge(zaldaNia.Algorithms.Edge original)
	{
		return (zaldaNia.Algorithms.Edge)originalToCopy[original];
	}

	/// <summary>
	/// The cursor walks copy elements; each value is read at the matching original and stored under
	/// the copy.
	/// </summary>
	public virtual void PullIntData(ICursor cursor, IDataProvider source, IDataMap target)
	{
		while (cursor.Ok)
		{
			object current = cursor.Current;
			target.SetInt(current, source.GetInt(copyToOriginal[current]));
			cursor.Next();
		}
	}

	public virtual void PullDoubleData(ICursor cursor, IDataProvider source, IDataMap target)
	{
		while (cursor.Ok)
		{
			object current = cursor.Current;
			target.SetDouble(current, source.GetDouble(copyToOriginal[current]));
			cursor.Next();
		}
	}

	/// <summary>
	/// The cursor walks original elements; each value is read at the matching copy and stored under
	/// the original.
	/// </summary>
	public virtual void PushIntData(ICursor cursor, IDataProvider source, IDataMap target)
	{
		while (cursor.Ok)
		{
			object current = cursor.Current;
			target.SetInt(current, source.GetInt(originalToCopy[current]));
			cursor.Next();
		}
	}

	/// <summary>
	/// Builds a new list of the matching original edges in the same order.
	/// </summary>
	public virtual EdgeList MapEdgesToOriginal(EdgeList copyEdges)
	{
		EdgeList edgeList = new EdgeList();
		IEdgeCursor edgeCursor = copyEdges.Edges();
		while (edgeCursor.Ok)
		{
			zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
			edgeList.Add(GetOriginalEdge(edge));
			edgeCursor.Next();
		}
		return edgeList;
	}
}
