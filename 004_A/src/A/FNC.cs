/*
 * Wraps another MTE. DS first delegates to it, then turns the layer list into a TNC array. Layers
 * whose M is ORE.L or ORE.T are skipped. In every kept layer, nodes with SE zero become QNC
 * entries, and nodes with SE equal to GRE.P become ZNC entries that carry Z. Positions count only
 * the entries that are added. S returns the built array and L clears it.
 */
namespace A
{
	internal class FNC : MTE
	{
		private MTE inner;
		private TNC[] layers;
		public FNC(MTE inner):base()
		{
			this.inner = inner;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual MTE P()
		{
			return this.inner;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual TNC[] S()
		{
			return this.layers;
		}
		public virtual void L()
		{
			this.layers = null;
		}
		public virtual void DS(FZE graph, WVE layerList, GVE data, YVE info)
		{
			this.inner.DS(graph, layerList, data, info);
			if (layerList.V() == 0)
			{
				this.layers = new TNC[0];
				return;
			}
			this.layers = FNC.BuildLayers(layerList, data);
		}
		private static TNC[] BuildLayers(WVE layerList, GVE data)
		{
			int layerCount = FNC.CountLayers(layerList);
			int firstLayerCount = FNC.CountFirstLayerNodes(layerList, data);
			TNC[] result;
			int index;
			// When layer 0 does not hold exactly one SE-zero node, a layer holding a single INC
			// goes first. For example, three kept layers with two such nodes give an array of
			// four, with the real layers at indices 1 to 3.
			if (firstLayerCount == 1)
			{
				result = new TNC[layerCount];
				index = 0;
			}
			else
			{
				result = new TNC[layerCount + 1];
				TNC firstLayer = new TNC(0);
				firstLayer.S(new INC());
				result[0] = firstLayer;
				index = 1;
			}
			for (int i = 0; i < layerList.V(); i++)
			{
				XVE layer = layerList.R(i);
				if (layer.M == ORE.L || layer.M == ORE.T)
				{
					continue;
				}
				TNC current = new TNC(index);
				result[index] = current;
				int position = 0;
				QEE cell = layer.Q.LE;
				while (cell != null)
				{
					KSE node = (KSE)cell.K;
					HVE nodeData = data.T(node);
					if ((sbyte)nodeData.SE == 0)
					{
						QNC nodeEntry = new QNC(index, position++, node);
						current.S(nodeEntry);
					}
					else
					{
						if (nodeData.SE == GRE.P)
						{
							ZNC markerEntry = new ZNC(index, position++, nodeData.Z);
							current.S(markerEntry);
						}
					}
					cell = cell.T();
				}
				index++;
			}
			return result;
		}
		private static int CountLayers(WVE layerList)
		{
			int count = 0;
			for (int i = 0; i < layerList.V(); i++)
			{
				XVE layer = layerList.R(i);
				if (layer.M != ORE.L && layer.M != ORE.T)
				{
					count++;
				}
			}
			return count;
		}
		private static int CountFirstLayerNodes(WVE layerList, GVE data)
		{
			int count = 0;
			QEE cell = layerList.R(0).Q.LE;
			while (cell != null)
			{
				KSE node = (KSE)cell.K;
				HVE nodeData = data.T(node);
				if ((sbyte)nodeData.SE == 0)
				{
					count++;
				}
				cell = cell.T();
			}
			return count;
		}
	}
}
