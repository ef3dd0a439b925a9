/*
 * Takes optional inputs through write-only properties and, in Le, passes an orientation map to c.
 * When no map was set, it creates a temporary one seeded with Direction.Up at the first node from
 * W.xx(), then releases it.
 */
namespace T
{
	/// <summary>
	/// Layout stage that runs with a node orientation map, creating a default one when none is given.
	/// </summary>
	internal partial class OrientationStage : Zv
	{
		protected fA edgeData;
		protected Yl edgeWeights;
		protected bool enabled;
		private fY spareNodeMap;
		private fA temporaryEdgeMap;
		private fY nodeOrientation;
		private fY nodeData;

		public OrientationStage()
		{
			// Unless EdgeWeights is set, every item gets weight 1.
			edgeWeights = new UnitWeightProvider();
		}

		public virtual fY NodeOrientation
		{
			set
			{
				nodeOrientation = value;
			}
		}

		public virtual fY NodeData
		{
			set
			{
				nodeData = value;
			}
		}

		public virtual Yl EdgeWeights
		{
			set
			{
				edgeWeights = value;
			}
		}

		public virtual fA EdgeData
		{
			set
			{
				edgeData = value;
			}
		}

		public virtual bool Enabled
		{
			set
			{
				enabled = value;
			}
		}

		public override void Le()
		{
			c(false);
			temporaryEdgeMap = W.xV();
			if (nodeOrientation != null)
			{
				c(nodeOrientation);
			}
			else
			{
				fY orientation = W.xO();
				c(orientation);
				buk.Q(orientation, W.xx().k, Direction.Up);
				// The temporary orientation map is released right after use, and temporaryEdgeMap
				// is released at the end. Each map uses the release call that matches how it was
				// created: xO with WK, and xV with WX.
				W.WK(orientation);
			}
			W.WX(temporaryEdgeMap);
		}

		private bool IsMarked(fU edge)
		{
			// True when either buk.NH or buk.NN holds for the edge.
			return buk.NH(edge) || buk.NN(edge);
		}

		protected static readonly System.Nullable<int> DefaultValue = new System.Nullable<int>(2);

		private sealed class UnitWeightProvider : vE
		{
			public override int T(object item)
			{
				return 1;
			}
		}
	}
}
