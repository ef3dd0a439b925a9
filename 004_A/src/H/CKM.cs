namespace H
{
	/// <summary>Used to sort the edges at a node in ascending order
	/// with respect to the value stored for their opposite node in a passed node map.
	/// </summary>
	internal sealed class CKM:System.Collections.IComparer
	{
		/// <summary>A node.</summary>
		private Ya node;
		/// <summary>The node map.</summary>
		private YM circularLayoutMap;
		/// <summary>Constructor.</summary>
		public CKM(Ya nodeProxy, YM circularLayoutMap)
		{
			node = nodeProxy;
			this.circularLayoutMap = circularLayoutMap;
		}
		/// <summary>Returns a negative integer, zero, or a positive integer
		/// if the first element is less than, equal to, or greater than the second.
		/// </summary>
		public int Compare(object o1, object o2)
		{
			YC edge1 = (YC)o1;
			YC edge2 = (YC)o2;
			// Each edge is ranked by the map value of the node that C returns for it relative to
			// the shared node.
			Ya p = edge1.C(node);
			Ya p_Renamed_1 = edge2.C(node);
			// Every such node must have an entry in the map that casts to VB.EK, or the cast
			// fails.
			VB.EK bVar = (VB.EK)circularLayoutMap.D(p);
			VB.EK bVar_Renamed_1 = (VB.EK)circularLayoutMap.D(p_Renamed_1);
			double num = ((VB.Ev)bVar.e()).u;
			double num2 = ((VB.Ev)bVar_Renamed_1.e()).u;
			// Equal values return 0, so edges with the same value keep no defined relative order.
			if (num < num2)
				return -1;
			if (num > num2)
				return 1;
			return 0;
		}
	}
}
