/*
 * Keeps a graph reference and a map from each eP to a DRz; Q builds a DRz and files it under its
 * eP when one is given, dd stores such pairs directly, and a(eP) reads them back.
 */
namespace S
{
	internal sealed class DuD:Duz
	{
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;
		protected KP nodeFaces;
		
		public DuD()
		{
			nodeFaces = new Ks();
		}
		
		public DuD(zaldaNia.jalsaTro.Algorithms.Graph b):this()
		{
			a(b);
		}
		
		public void B()
		{
		}
		
		public DRz dd(DRz b, eP d)
		{
			return Q(b, (DX) null, d);
		}
		
		public DRz Q(DRz b, DX d, eP e)
		{
			DRz f = new DRz(b, d, e);
			if (e != null)
			{
				dd(e, f);
			}
			return f;
		}
		
		public void Y()
		{
			h = null;
		}
		
		public void Q()
		{
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(zaldaNia.jalsaTro.Algorithms.Graph b)
		{
			graph = b;
		}
		
		public void yA(DRz b)
		{
			if (b == null)
			{
				// A null argument makes h a new DRz with no parent, DX or eP, so h is not left
				// null; that DRz is not filed in nodeFaces.
				h = Q((DRz) null, (DX) null, (eP) null);
				return ;
			}
			h = b;
		}
		
		public void dd(eP b, DRz d)
		{
			nodeFaces.N(b, d);
		}
		
		public DRz a(eP b)
		{
			return (DRz) nodeFaces.Ox(b);
		}
		
		public eP a(DRz b)
		{
			return b.a();
		}

		public override string ToString()
		{
			return Dus.E(this);
		}

		public void P()
		{
			ez b = ((KL) nodeFaces.Ox()).O();
			while (b.L)
			{
				eP d = (eP) b.e();
				if (d.E == null)
				{
					b.w();
				}
			}
		}
	}

}
