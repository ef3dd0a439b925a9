using B;

namespace B 
{
	/// <summary>
	/// Sums up the forces of the force calculators that are determined for each node.
	/// </summary>
	internal abstract class DDa:DMR
	{
		/// <summary>
		/// This shared buffer makes an instance unsafe for concurrent calls and for nested use of
		/// itself.
		/// </summary>
		private DMG fPartialForce=new DMK();

		protected abstract wR vk(DMV pNode,DMM pData);

		public virtual DMU JJ(DMV pNode,DMM pData,DMG pForce)
		{
			wR vJ=vk(pNode,pData);
			if(vJ != null&&!vJ.A)
			{
				for(int i=0;i < vJ.C;i++)
				{
					DMR vJi=(DMR)(vJ.k(i));
					// The buffer is cleared before each calculator, so partial results never leak
					// into each other.
					fPartialForce.vD();
					pForce.IH(vJi.JJ(pNode,pData,fPartialForce));
				}
			}

			return pForce;
		}
	}

	/// <summary>
	/// Takes the force calculators of each node from a data provider of the graph.
	/// </summary>
	internal abstract class DDS:DDa
	{
		protected override wR vk(DMV pNode,DMM pData)
		{
			wa vGraph=pData.d().@do();

			DS vS=ua(vGraph);
			if(vS == null)
			{
				// A missing provider or entry yields the empty list, so the sum stays unchanged.
				return UF.x;
			}
			wR vR=(wR)(vS.m(pNode.h8()));
			if(vR == null)
			{
				return UF.x;
			}

			return vR;
		}

		/// <summary>
		/// Returns the data provider that holds the force calculators of the nodes.
		/// </summary>
		protected abstract DS ua(wa pGraph);
	}

	/// <summary>
	/// Calculates a force that pulls nodes back along the third axis.
	/// </summary>
	internal class DDz:DMR
	{
		private int myHubFactor=1;

		public virtual DMU JJ(DMV pNode,DMM pData,DMG pForce)
		{
			DMU vNodePos=pNode.h0();

			// The pull grows with the distance from the plane where the third coordinate is zero
			// and is directed back toward it.
			pForce.e2(-vNodePos.e1()* DDi.E(pData.h(),myHubFactor));

			return pForce;
		}

		/// <summary>
		/// Returns the hub factor of the force.
		/// </summary>
		public virtual int b()
		{
			return myHubFactor;
		}

		/// <summary>
		/// Sets the hub factor of the force.
		/// </summary>
		public virtual void a(int value)
		{
			myHubFactor=value;
		}

		public sealed class VSi:DDz
		{
			/// <summary>
			/// Returns the factor that globally scales the forces of this algorithm.
			/// </summary>
			public double a()
			{
				return fGlobalForceFactor;
			}

			/// <summary>
			/// Sets the factor that globally scales the forces of this algorithm.
			/// </summary>
			public void a(double value)
			{
				fGlobalForceFactor=value;
			}

			public override DMU JJ(DMV pNode,DMM pData,DMG pForce)
			{
				base.JJ(pNode,pData,pForce);

				if(pNode.hw())
				{
					// Scaling applies only to nodes for which hw() is true.
					pForce.Iu(fGlobalForceFactor);
				}
				return pForce;
			}

			private double fGlobalForceFactor=1;

			internal static bool f(double pValue,char pKey1,char pKey2)
			{
				return double.IsNaN(pValue);
			}
		}
	}
}
