using System;
using B;

namespace B 
{
	/// <summary>
	/// Calculates a force along the current direction of a node.
	/// </summary>
	/// <remarks>
	/// The force is scaled by the free space of the node and a strength.
	/// </remarks>
	internal sealed class DwG:DDx 
	{
		private double fStrength;

		internal DwG():this(100)
		{
		}
		internal DwG(double strength)
		{
			fStrength=strength;
		}

		public double a()
		{
			return fStrength;
		}

		public void a(double value)
		{
			fStrength=value;
		}

		public void JD(DMD.VGG pNode,DMM pData,DMG pForce)
		{
			// Nodes without force or fully occupied ones (h9 equal to 1) get no force.
			if(pNode.h6() == 0) //no force
			{
				return;
			}

			if(pNode.h9() == 1) //occupied
			{
				return;
			}

			double pKeff=jK.L(pNode.h6(),541,'ȏ');
			if(pKeff == 0)
			{
				return;
			}

			DMU vDirection=pNode.h7();
			if(vDirection.eu())
			{
				return;
			}
			pForce.JN(vDirection.ex(),vDirection.ez(),vDirection.e1());
			pForce.vo(); //normalize to length 1

			// The unit direction is scaled by the free part of the node, so h9 of 0.25 with
			// strength 100 gives 75·keff.
			pForce.Iu((1 - pNode.h9())*pKeff*fStrength);

			pNode.b((DMU) pForce);
		}
	}

	/// <summary>
	/// Tool class for adjusting strengths of repulsive and attractive forces.
	/// </summary>
	internal sealed class DwL:DDF 
	{
		internal double fAttraction;
		internal double fAttractionMin;
		internal double fRepulsion;
		internal double fNodeSmallestNeighborDistanceFactor;
		private wS fDirectionCache;

		internal DwL():this(0.009000000000000001,0.039,0.01,0.04)
		{
		}

		/// <summary>
		/// Creates a new instance with the given factors.
		/// </summary>
		internal DwL(double pAttractionMin,double pAttraction,double pSmallestFactor,double pRepulsion)
		{
			fDirectionCache=new UM();
			fNodeSmallestNeighborDistanceFactor=pSmallestFactor; //smallest distance
			fAttraction=pAttraction;
			fAttractionMin=pAttractionMin;
			fRepulsion=pRepulsion;
		}

		public double vN(DMV pNode,DMM pData)
		{
			if(pNode.h9() == 1)
			{
				return 0;
			} //occupied node

			double vKeff=f(pNode);

			double egoDistanceCompoundFactor=pNode.h6();

			double distWithBonds=egoDistanceCompoundFactor+vKeff;

			// The result is never negative.
			return Math.Max(0,xb.A(distWithBonds,1,525,617));
		}

		/// <summary>
		/// Computes the force strength for a node from the change of its direction.
		/// </summary>
		/// <param name="pNode">The node the force is computed for.</param>
		/// <returns>The force value applied to the node.</returns>
		internal double f(DMV pNode)
		{
			DwL.VSh vH=U(pNode);
			vH.a(pNode.h7());

			double vTa=vH.e();
			double vIb=vH.c();

			// Equal signs of the current and previous cosine mean the direction trend holds, which
			// uses the stronger factors.
			if (vIb*vTa >= 0)
			{
				if (vTa<0)
					return fRepulsion*vTa;
				return fAttraction*vTa;
			}
			if (vTa>0)
				return fAttractionMin*vTa;
			return fNodeSmallestNeighborDistanceFactor*vTa;
		}

		internal DwL.VSh U(DMV pNode)
		{
			// One state per node is kept for as long as this object lives.
			DwL.VSh vL=(DwL.VSh) fDirectionCache.JB((object) pNode);
			if(vL == null)
			{
				vL=new DwL.VSh();
				fDirectionCache.T(pNode,vL);
			}
			return vL;
		}

		internal sealed class VSh 
		{
			private DMG myCurrent;
			private DMG myPrevious;
			private double myCosine;
			private double myPreviousCosine;

			public double c()
			{
				return myPreviousCosine;
			}

			public DMU b()
			{
				return myPrevious;
			}

			public DMU d()
			{
				return myCurrent;
			}


			public void a(DMU pDirection)
			{
				// The previous direction must be copied before the current one is overwritten.
				myPrevious.ey(myCurrent.ex());
				myPrevious.e0(myCurrent.ez());
				myPrevious.e2(myCurrent.e1());

				myCurrent.ey(pDirection.ex());
				myCurrent.e0(pDirection.ez());
				myCurrent.e2(pDirection.e1());

				UpdateCosine();
			}

			private void UpdateCosine()
			{
				myPreviousCosine=myCosine;
				double vXA=myCurrent.vk();
				double vYA=myPrevious.vk();
				// A zero-length vector has no direction; a cosine of 0 counts as neutral.
				if(vXA == 0 || vYA == 0)
				{
					myCosine=0;
				}
				else
				{
					myCosine=(myCurrent.ex()*myPrevious.ex()+myCurrent.ez()*myPrevious.ez()+myCurrent.e1()*myPrevious.e1())/(vXA * vYA);
				}
			}


			public double e()
			{
				return myCosine;
			}


			public double f()
			{
				return myPreviousCosine;
			}

			public VSh()
			{
				myCurrent=new DMK();
				myPrevious=new DMK();
			}
		}
	}
}
