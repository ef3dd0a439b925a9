/*
 * Hands out indexes into each graph object's slots array, one per node or edge data map, so map
 * values live on the objects themselves. Free indexes form a stack. When it runs dry, every listed
 * object's array grows by GrowthStep and the new indexes are added. Creating a map clears its slot
 * on all objects, and disposing it clears the slot again and returns the index.
 */
namespace zaldaNia.Algorithms
{
	internal class MapRegistry
	{
		internal int SlotCount;
		internal int GrowthStep;
		internal ObjectArrayList FreeSlots;
		internal ObjectArrayList ActiveMaps;
		
		private MapRegistry()
		{
		}
		
		internal MapRegistry(int slotCount): this(slotCount, 3)
		{
		}
		
		internal MapRegistry(int slotCount, int growthStep)
		{
			SlotCount = slotCount;
			GrowthStep = growthStep;
			FreeSlots = new ObjectArrayList();
			// Added high to low so RemoveAt(Count - 1) hands out slot 0 first.
			for (int slot = SlotCount - 1; slot >= 0; slot--)
			{
				FreeSlots.Add(slot);
			}
			ActiveMaps = new ObjectArrayList();
		}
		
		/// <summary>
		/// E.g. SlotCount 4, GrowthStep 3: arrays grow to length 7, slots 6 and 5 become free, slot
		/// 4 is returned and SlotCount becomes 7. Only objects in the given list get the larger
		/// array.
		/// </summary>
		private int AllocateSlot(GraphObjectList objects)
		{
			int slot;
			if (FreeSlots.IsEmpty())
			{
				ResizeAllMaps(objects, SlotCount, SlotCount + GrowthStep);
				for (int free = SlotCount + GrowthStep - 1; free > SlotCount; free--)
				{
					FreeSlots.Add(free);
				}
				slot = SlotCount;
				SlotCount += GrowthStep;
			}
			else
			{
				slot = LangSupport.ConvertToInt32((System.Int32) FreeSlots.RemoveAt(FreeSlots.Count - 1));
			}
			return slot;
		}
		
		internal virtual INodeMap CreateNodeMap(GraphObjectList objects, System.String name)
		{
			int slot = AllocateSlot(objects);
			INodeMap map = new NodeDataMap(slot, name, this);
			ActiveMaps.Add(map);
			// The new map reads null for every listed object, even on a reused slot.
			ClearSlot(objects, slot);
			return map;
		}
		
		internal virtual IEdgeMap CreateEdgeMap(GraphObjectList objects, System.String name)
		{
			int slot = AllocateSlot(objects);
			IEdgeMap map = new IndexedDataMap(slot, name, this);
			ActiveMaps.Add(map);
			ClearSlot(objects, slot);
			return map;
		}
		
		internal virtual void ResizeAllMaps(GraphObjectList objects, int oldSize, int newSize)
		{
			for (GraphObject item = objects.GetHead(); item != null; item = objects.GetNextOf(item))
			{
				object[] resized = new object[newSize];
				System.Array.Copy(item.slots, 0, resized, 0, oldSize);
				item.slots = resized;
			}
		}
		
		internal virtual void ResizeMap(GraphObject graphObject, int oldSize, int newSize)
		{
			object[] resized = new object[newSize];
			System.Array.Copy(graphObject.slots, 0, resized, 0, oldSize);
			graphObject.slots = resized;
		}
		
		internal virtual void ClearSlot(GraphObjectList objects, int slot)
		{
			for (GraphObject item = objects.GetHead(); item != null; item = objects.GetNextOf(item))
			{
				item.slots[slot] = null;
			}
		}
		
		/// <summary>
		/// Only NodeDataMap instances are handled; others are ignored. Throws for a map of another
		/// registry or one already flagged; the free-list check keeps a slot from being listed
		/// twice.
		/// </summary>
		internal virtual void DisposeNodeMap(INodeMap map, GraphObjectList objects)
		{
			if (map is NodeDataMap)
			{
				NodeDataMap dataMap = (NodeDataMap)map;
				if (dataMap.owner != this)
				{
					throw new System.ArgumentException("Map does not belong to this graph!");
				}
				if (dataMap.IsInitialized())
				{
					throw new System.InvalidOperationException("Map has been already disposed !");
				}
				dataMap.MarkInitialized();
				int slot = ((NodeDataMap)map).slot;
				if (!FreeSlots.Contains(slot))
				{
					ClearSlot(objects, slot);
					FreeSlots.Add(slot);
					ActiveMaps.Remove(map);
				}
			}
		}
		
		internal virtual void DisposeEdgeMap(IEdgeMap map, GraphObjectList objects)
		{
			if (map is IndexedDataMap)
			{
				IndexedDataMap dataMap = (IndexedDataMap)map;
				if (dataMap.Owner != this)
				{
					throw new System.ArgumentException("Map does not belong to this graph!");
				}
				if (dataMap.IsMarked())
				{
					throw new System.InvalidOperationException("Map has been already disposed !");
				}
				dataMap.Mark();
				int slot = dataMap.Index;
				if (!FreeSlots.Contains(slot))
				{
					ClearSlot(objects, slot);
					FreeSlots.Add(slot);
					ActiveMaps.Remove(map);
				}
			}
		}
		
		/// <summary>
		/// ActiveMaps is filled by both create methods, and every entry is cast to NodeDataMap, so
		/// this expects only node maps to be active.
		/// </summary>
		internal virtual INodeMap[] GetNodeMaps()
		{
			INodeMap[] maps = new INodeMap[ActiveMaps.Count];
			for (int i = 0; i < ActiveMaps.Count; i++)
			{
				maps[i] = (NodeDataMap)ActiveMaps[i];
			}
			return maps;
		}
		
		internal virtual IEdgeMap[] GetEdgeMaps()
		{
			IEdgeMap[] maps = new IEdgeMap[ActiveMaps.Count];
			for (int i = 0; i < ActiveMaps.Count; i++)
			{
				maps[i] = (IndexedDataMap)ActiveMaps[i];
			}
			return maps;
		}
		
		/// <summary>
		/// Copies only the slots of active maps; the other entries of 'to' keep their values.
		/// </summary>
		internal virtual void CopyNodeData(Node from, Node to)
		{
			for (int i = 0; i < ActiveMaps.Count; i++)
			{
				int slot = ((NodeDataMap)ActiveMaps[i]).slot;
				to.slots[slot] = from.slots[slot];
			}
		}
		
		internal virtual void CopyEdgeData(Edge from, Edge to)
		{
			for (int i = 0; i < ActiveMaps.Count; i++)
			{
				int slot = ((IndexedDataMap)ActiveMaps[i]).Index;
				to.slots[slot] = from.slots[slot];
			}
		}
		
		/// <summary>
		/// The private constructor builds no free list; counts are copied and both lists come from
		/// ObjectArrayList.Clone.
		/// </summary>
		internal virtual MapRegistry CloneRegistry()
		{
			MapRegistry copy = new MapRegistry();
			copy.SlotCount = SlotCount;
			copy.GrowthStep = GrowthStep;
			copy.ActiveMaps = (ObjectArrayList)ActiveMaps.Clone();
			copy.FreeSlots = (ObjectArrayList)FreeSlots.Clone();
			return copy;
		}
	}
}
