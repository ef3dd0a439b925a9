namespace A
{
	/// <summary> Represents edge or bend.</summary>
	internal class WHA
	{
		/// <returns> Returns the edge position.
		/// </returns>
		public virtual int L()
		{
			return M;
		}
		/// <param name="position">the edge position.
		/// </param>
		public virtual void  R(int position)
		{
			M = position;
		}
		/// <summary> Adds the specified end point and refreshes the end point array.</summary>
		/// <param name="node">the end point to add.
		/// </param>
		public virtual void  L(OXR node)
		{
			bgo.K(node);
			// The array is rebuilt after each add so R() always reflects every stored end point.
			W = (OXR[]) bgo.HR(new OXR[bgo.Count]);
		}
		public virtual PXR U()
		{
			return bgo.ZA();
		}
		/// <returns> Returns the stored end points.
		/// </returns>
		public virtual OXR[] R()
		{
			return W;
		}
		/// <returns> Returns the type.
		/// </returns>
		public virtual int S()
		{
			return I;
		}
		/// <param name="type">the type.
		/// </param>
		public virtual void  L(int type)
		{
			I = type;
		}
		public const int bgl = 0;
		public const int bgm = 1;
		public const int bgn = 2;
		public YXR bgo;
		public OXR[] W;
		public int M;
		public int I;
		public int V;
		
		/// <summary> Creates an instance of this class.</summary>
		/// <param name="position">position of this object.</param>
		public WHA(int position)
		{
			bgo = new YXR();
			M = position;
		}
		
		/// <summary> Creates an instance of this class.</summary>
		/// <param name="node">end point to be stored.</param>
		/// <param name="position">position of the edge.</param>
		public WHA(OXR node, int position)
		{
			bgo = new YXR();
			M = position;
			bgo.K(node);
			// With a single end point, the opposite-end lookup below reads past the array until a
			// second point is added.
			W = (OXR[]) bgo.HR(new OXR[1]);
		}
		
		/// <summary> Gets the opposite end of the edge relating the input node.</summary>
		/// <param name="node">node of the opposite end will be returned.</param>
		/// <returns> an opposite node.</returns>
		public virtual OXR R(OXR node)
		{
			// Assumes two end points; if node is neither, the first is returned, and if both ends
			// are node, the second, which is also node.
			if (W[0] != node)
			{
				return W[0];
			}
			else
			{
				return W[1];
			}
		}
	}
}
