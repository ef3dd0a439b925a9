/*
 * Keeps cell entrances in a KeyedBinaryHeap keyed by cost and insertion counter. Each entrance's
 * heap node is stored in its routeState, so Contains, Remove, UpdateCost and GetCost need no
 * search; Enqueue sets routeState, and Dequeue, Remove and Clear reset it to null.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// A priority queue of cell entrances ordered by cost; entrances with equal cost
/// are ordered by the order of their insertion, the latest first.
/// </summary>
internal class CellEntranceQueue
{
	private const double Epsilon = 1e-6;
	private const int InitialCapacity = 4096;
	private KeyedBinaryHeap heap;
	/// <summary>
	/// Grows on every Enqueue and UpdateCost, so an updated entrance ranks as the newest among
	/// equal costs.
	/// </summary>
	private int order;

	public CellEntranceQueue()
	{
		heap = new KeyedBinaryHeap(InitialCapacity, new EntranceComparer());
	}

	public virtual void Enqueue(CellEntrance entrance, double cost)
	{
		KeyedBinaryHeap.HeapNode node = heap.Add(new CostEntry(cost, order++), entrance);
		entrance.routeState = node;
	}

	public virtual bool IsEmpty
	{
		get
		{
			return heap.IsEmpty;
		}
	}

	public virtual bool Contains(CellEntrance entrance)
	{
		return entrance.routeState != null;
	}

	public virtual void Remove(CellEntrance entrance)
	{
		heap.Remove(entrance.routeState);
		entrance.routeState = null;
	}

	public virtual CellEntrance Dequeue()
	{
		KeyedBinaryHeap.HeapNode node = heap.GetMin();
		heap.Remove(node);
		var entrance = (CellEntrance)node.Value;
		entrance.routeState = null;
		return entrance;
	}

	public virtual CellEntrance Head
	{
		get
		{
			return (CellEntrance)heap.GetMin().Value;
		}
	}

	public virtual void UpdateCost(CellEntrance entrance, double cost)
	{
		heap.Update(entrance.routeState, new CostEntry(cost, order++));
	}

	public virtual void Clear()
	{
		foreach (CellEntrance entrance in Items)
		{
			entrance.routeState = null;
			// Clear also resets each entrance's in-queue flag before the heap drops all nodes.
			entrance.SetInQueue(false);
		}
		heap.Clear();
	}

	public virtual double GetCost(CellEntrance entrance)
	{
		return ((CostEntry)entrance.routeState.Key).Cost;
	}

	public virtual void Reset()
	{
		Clear();
	}

	public virtual IList<object> Items
	{
		get
		{
			return heap.Items;
		}
	}

	private sealed class EntranceComparer : IComparer<object>
	{
		public int Compare(object edge1, object edge2)
		{
			var first = (CostEntry)edge1;
			var second = (CostEntry)edge2;
			// Costs within 1e-6 count as equal, and then the higher order wins: 5.0 (order 0)
			// against 5.0000001 (order 1) gives CompareInts(1, 0), which puts the later entry
			// first.
			if (Math.Abs(first.Cost - second.Cost) < Epsilon)
			{
				return Comparers.CompareInts(second.Order, first.Order);
			}
			return Comparers.Compare(first.Cost, second.Cost);
		}
	}

	private class CostEntry
	{
		internal double Cost;
		internal int Order;

		internal CostEntry(double cost, int order)
		{
			Cost = cost;
			Order = order;
		}
	}
}
