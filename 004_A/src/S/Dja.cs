/*
 * Compacts a layout one direction at a time. For a direction's DjC it rebuilds the min-distance
 * constraints, then adds a gap of 1 between segments that become neighbours in a sweep's ordered
 * active list. The result goes to one of three solvers, picked by mode. Sl alternates vertical and
 * horizontal passes and stops once a pass fails to lower the total cost returned by Djv.E. Ntr
 * events, ordered by NtP, drive the sweep, and NtO holds the active segments.
 */
using System;
using System.Collections;

namespace S
{
	internal sealed partial class Dja:DRR
	{
		/// <summary>
		/// Selects the solver in L: 0 uses DRX, 1 uses DRn, 2 uses DRP; any other value runs no
		/// solver.
		/// </summary>
		private int mode=1;
		public Dja()
		{
		}
		public int a()
		{
			return mode;
		}
		public void a(int m)
		{
			this.mode=m;
		}
		public void Sl(DRL spec,DjC horizontal,DjC vertical)
		{
			Djv checker=new Djv(horizontal,vertical);
			checker.a(spec);
			int total=Int32.MaxValue;
			int ite=0;
			int iteM=1;
			int cost=0;
			bool improved=true;
			// The first pass always counts as improved unless its cost is Int32.MaxValue;
			// afterwards a pass that does not strictly lower the cost ends the loop.
			while(improved)
			{
				eH.Q(this,"New Iteration: "+iteM);
				improved = false;
				switch(iteM)
				{
					case 1:
					{
						// ite names the next pass, so passes alternate vertical, horizontal,
						// vertical and so on.
						ite=0;
						this.L(spec,vertical,DRs.T);
						cost=Djv.E(spec,horizontal,vertical);
						if(cost<total)
						{
							improved=true;
						}
						total=cost;
					}
						break;
					case 0:
					{
						ite=1;
						this.L(spec,horizontal,DRs.ckj);
						cost=Djv.E(spec,horizontal,vertical);
						if(cost<total)
						{
							improved=true;
						}
						total=cost;
					}
						break;
				}
				iteM=ite;
				eH.Q(this,"Total Edge Length: "+cost);
			}
		}
		public void L(DRL spec,DjC x,DRs c)
		{
			x.Y();
			// Each segment yields a start event at s.i().k() and an end event at s.d().k().
			DX aP = this.buildInitQueue(x.U());
			Df cursor=aP.H();
			Dja.NtO sweep=new Dja.NtO(x);
			while(cursor.L)
			{
				Dja.Ntr pq = (Dja.Ntr) cursor.N;
				switch(pq.b())
				{
					case 0:
					{
						DjG C = pq.c();
						DjG[] r = sweep.I(C);
						DjG A = r[0];
						DjG AA = r[1];
						// Neighbours with an equal k() or already linked through the spec graph
						// get no extra constraint.
						if(A!=null && A.k()!=C.k() && !areLinked(spec,A,C))
						{
							x.J(A,C,1);
						}
						if(AA!=null && C.k()!=AA.k() && !areLinked(spec,C,AA))
						{
							x.J(C,AA,1);
						}
					}
						break;
					case 1:
					{
						sweep.U(pq.c());
					}
						break;
				}
				cursor.h();
			}
			switch(mode)
			{
				case 0:
				{
					DRX solver=new DRX();
					solver.L(x);
				}
					break;
				case 1:
				{
					DRn solver=new DRn();
					solver.W(x);
				}
					break;
				case 2:
				{
					DRP solver=new DRP();
					solver.a(true);
					solver.a(x);
				}
					break;
			}
		}

		/// <summary>
		/// The returned queue is sorted with NtP before use.
		/// </summary>
		protected DX buildInitQueue(Df kants)
		{
			DX aP = new DX();
			while(kants.L)
			{
				DjG s = (DjG) kants.N;
				Dja.Ntr posL = new Dja.Ntr(s.i().k(),0,s);
				Dja.Ntr posR = new Dja.Ntr(s.d().k(),1,s);
				aP.Add(posL);
				aP.Add(posR);
				kants.h();
			}
			aP.y(new Dja.NtP(this));
			return aP;
		}

		protected static bool areLinked(DRL spec,DjG f,DjG s)
		{
			// Checks whether an edge joins the two segments' facing ends, trying both orders.
			if(f.d()==s.i())
			{
				Dz constraintGraph = f.j().U(s.e());
				return !(constraintGraph == null);
			}else if(s.d()==f.i())
			{
				Dz r=s.j().U(f.e());
				return !(r==null);
			}
			return false;
		}
		internal sealed class Ntr
		{
			private double m_val;
			private int m_type;
			private DjG m_seg;
			public Ntr(double val,int t,DjG iSeg)
			{
				m_seg = iSeg;
				m_val = val;
				this.m_type = t;
			}
			public double a()
			{
				return m_val;
			}
		public int b()
		{
			return m_type;
		}
		public DjG c()
		{
			return m_seg;
		}
		public override string ToString()
		{
			string ret = null;
			if (m_type == 0)
			{
				ret = "S: " + m_val + " " + m_seg;
			}
			else if (m_type == 1)
			{
				ret = "E: " + m_val + " " + m_seg;
			}
			return ret;
		}

		}
		public sealed class NtP:IComparer

		{
			private readonly Dja owner;
			public int Compare(object f,object s)
			{
				Dja.Ntr initEvalIP_v1=(Dja.Ntr) f;
				Dja.Ntr initEvalIP_1=(Dja.Ntr) s;
				if(initEvalIP_v1.a()<initEvalIP_1.a())
				{
					return -1;
				}else if(initEvalIP_v1.a()>initEvalIP_1.a())
				{
					return 1;
				}else
				{
					// At equal positions a start sorts before an end, so segments touching at one
					// point are active together and get a constraint.
					if(initEvalIP_v1.b()==0 && initEvalIP_1.b()==1)
						return -1;
					else if(initEvalIP_1.b()==0 && initEvalIP_v1.b()==1)
						return 1;
					else{
						// Remaining ties are broken by the segment's k().
						if(initEvalIP_v1.c().k() < initEvalIP_1.c().k())
						{
							return -1;
						}
						else if(initEvalIP_v1.c().k() > initEvalIP_1.c().k())
						{
							return 1;
						}
					}
				}
				return 0;
			}
			internal NtP(Dja owner)
			{
				this.owner=owner;
			}
		}
		internal sealed partial class NtO
		{
			internal DjC S;
			internal NtO(DjC x)
			{
				N=new DX();
				S=x;
			}
			/// <summary>
			/// Inserts seg before the first active segment whose k() is not smaller. It returns
			/// that segment as ret[1] and the one before it as ret[0], with null where either is
			/// absent.
			/// </summary>
			public DjG[] I(DjG seg)
			{
				DjG[] ret = new DjG[2];
				ret[0] = null;
				ret[1] = null;
				Dn ite = N.L;		
				Dn pred = null;		
				while(ite!=null)
				{
					DjG iter = (DjG) N.H(ite);			
					if(iter.k() >= seg.k())
					{
						break;
					}
					pred = ite;
					ite = N.P(ite);	
				}
				N.L(seg,ite);		
				if(pred!=null)
				{
					ret[0] = (DjG) N.H(pred);	
				}
				if(ite!=null)
				{
					ret[1] = (DjG) N.H(ite);	
				}
				return ret;
			}
			public void U(DjG s)
			{
				N.Remove(s);
			}
		}
	}
}
