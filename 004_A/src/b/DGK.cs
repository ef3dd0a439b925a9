using B;

namespace B 
{
	/// <summary>
	/// Calculates attractive spring forces along the edges of a node.
	/// </summary>
	/// <remarks>
	/// The type selects how the force depends on the edge length.
	/// </remarks>
	internal sealed class DwD:DMR
	{
		private int myType=1;

		public int a()
		{
			return myType;
		}

		public void a(int value)
		{
			myType=value;
		}

		public DMU JJ(DMV pNode,DMM pData,DMG pForce)
		{
			wG vNode=pNode.h8();
			DMU vP=pNode.h0();
			pForce.vD();
			wD vEdges=vNode.rj();

			while(vEdges.C)
			{
				Dz vEdge=vEdges.b;
				wG vOther=vEdge.U(vNode);

				// Self-loops have no direction and are skipped.
				if(vOther == vNode)
				{
					vEdges.T();
					continue;
				}

				DDE vv=pData.d();
				DMV vC=vv.IW(vOther);
				double vLength=vv.Iv(vEdge).am();
				DMU vE=vC.h0();
				double vX=vE.ex()-vP.ex();
				double vY=vE.ez()-vP.ez();
				double vZ=vE.e1()-vP.e1();
				double vDistance=jK.L(vX * vX+vY * vY+vZ * vZ,262,'Ĕ');
				// Nearly coincident ends are skipped to avoid dividing by a tiny distance.
				if(vDistance < 0.001)
				{
					vEdges.T();
					continue;
				}

				if(vLength == 0)
				{
					vLength=0.001;
				}

				double kt;
				switch(myType)
				{
					// Type 1 scales the offset by 1/length, so the force grows linearly with
					// distance.
					case 1: kt=1 / vLength;break;
					case 2: kt=vDistance / (vLength * vLength);break;
					default: kt=DDi.E(vDistance / vLength,myType) / vDistance;break;
				}

				pForce.JF(vX * kt,vY * kt,vZ * kt);
				vEdges.T();
			}
			return pForce;
		}
	}

	/// <summary>
	/// Calculates repulsive forces between a node and all other nodes.
	/// </summary>
	/// <remarks>
	/// The type selects how the force depends on the free distance between the nodes.
	/// </remarks>
	internal sealed class Dww:DMR
	{
		private int myType=2;

		public int a()
		{
			return myType;
		}

		public void a(int value)
		{
			myType=value;
		}

		public DMU JJ(DMV pNode,DMM pData,DMG pForce)
		{
			wG vNode=pNode.h8();
			DMU vP=pNode.h0();
			DDE vv=pData.d();
			double vQ=pNode.ia();
			wU vR=vv.@do().OT();

			while(vR.C)
			{
				wG vOther=vR.f;

				if(vOther == vNode)
				{
					vR.T();
					continue;
				}

				DMV vC=vv.IW(vOther);

				// Nodes for which hx() is true exert no repulsion.
				if(vC.hx())
				{
					vR.T();
					continue;
				}

				DMU vE=vC.h0();
				double vX=vP.ex()-vE.ex();
				double vY=vP.ez()-vE.ez();
				double vZ=vP.e1()-vE.e1();
				double vUg=jK.L(vX * vX+vY * vY+vZ * vZ,318,'Ĭ');
				if(vUg == 0)
				{
					vR.T();
					continue;
				}

				double vij=vC.ia();
				// The free distance subtracts both node sizes and is kept at least 0.001, so
				// overlapping nodes get a large but finite force.
				double vG=CE.VCO.e(vUg - (vQ + vij),0.001,'Ĕ','Ę');
				double u=pData.b();

				double kt;
				switch(myType)
				{
					case 1: kt=u / (vG * vUg);break;
					case 2: kt=u * u / (vG * vG * vUg);break;
					default: kt=DDi.E(u / vG,myType) / vUg;break;
				}

				pForce.JF(vX * kt,vY * kt,vZ * kt);
				vR.T();
			}
			return pForce;
		}
	}

	/// <summary>
	/// Calculates a force relative to a reference point of the graph.
	/// </summary>
	internal sealed class DwU:DMR
	{
		public DMU JJ(DMV a,DMM b,DMG c)
		{
			DMU vV=b.d().dj();
			vV.vv(a.h0(),c);
			return c;
		}

		internal static string y<TException>(TException pException,int pKey1,char pKey2) where TException:System.Exception
		{
			return pException.Message;
		}
	}
}
