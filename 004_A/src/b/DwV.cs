using System;
using B;

namespace B 
{
	/// <summary>
	/// Returns the data of nodes and edges that already belong to the target graph.
	/// </summary>
	internal sealed class DwV:DDL 
	{
		/// <summary>
		/// Returns the data of the given node.
		/// </summary>
		public override DMD.VGG vF(DMD a,Object b)
		{
			// The item must already belong to the target graph; any other type throws
			// InvalidCastException.
			return a.IJ((wG) b);
		}


		/// <summary>
		/// Returns the data of the given edge.
		/// </summary>
		public override DMD.VGS vq(DMD a,Object b)
		{
			return a.IJ((Dz) b);
		}

		internal static bool U<TSuffix,TText>(TText pText,TSuffix pSuffix,short pKey1,short pKey2) where TSuffix:class where TText:class
		{
			return ((string)(object) pText).EndsWith((string)(object) pSuffix);
		}
	}
}
