/*
 * Runs an iterative force-directed placement in three coordinates, moving one randomly picked node
 * per iteration. Qe prepares the node array h either through au or through base.v with an LOS
 * helper. Each pass then builds a force for the node from jitter, a pull toward the barycenter and
 * attraction and repulsion terms. UpdateStep adapts the node's heat from how the new force aligns
 * with the previous one, and J moves the node by that heat. Running totals shared across calls are
 * kept in step: bxj holds the sum of positions, bxh the sum of heats and bxi the sum of squared
 * heats. The loop stops once bxh falls to the energy threshold, at the iteration cap, or on
 * timeout or abort.
 */
namespace i{
using System;
using zaldaNia.jalsaTro.Algorithms;

 public partial class LOU:Uj{
public static readonly object S="SPHERE_OF_ACTION_NODES";
public static readonly object G
="y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
private sbyte bxe; //default
private sbyte D=(sbyte)1; //default
private double bxf=0.65; //default
private double O;
private double bxg;
private double bxh;
private double bxi;
private YSp bxj;
private double bxk;
private int bxl;
private BI bxm;
private YSt[] bxn;
private int bxo;
private YSt[] h;
private wc bxp;
public static readonly object bxd="OrganicLayouter.EDGE_LENGTH_DATA";
private double P=80; //default
private double bxs;
private double i;
private Lc bxt;
private double g=3d; //default
private double Q;
private double bxu;
private double[] bxv;
private double[] bxw;
private bool L=true; //default
private bool bxq=true; //default
private bool bxx;
private bool bxy;
private long bxr=30000; //default
private wI byb;
private BN byc;
private BN I;
private BU byd;
private sbyte[] b;
private double bye;
private double c;
private sbyte M=(sbyte)1;
private sbyte bxz=(sbyte)1;
private vB byi;
private int bya=1000; //default
private int byf=1; //default
private int byg=1; //default
private int byh=1; //default
private double byj=0.2; //default
private int[] byk;
private sbyte byl;
public LOU():base(){
this.O=cP.M(0.1d,1.0d,370,'\u012A');
this.byi=new vO();
// Registers a YSd wrapper with the base; its kS answers true for a null graph or a null d and
// otherwise delegates to d.
base.w(new YSd(this));
((Uj)this).i=false;
((wr)((Uj)this).t).k=wP.K;
}
	/// <summary> @return Returns the repulsion strength. </summary>
	/// <summary> Sets the strength of the repulsion force. </summary>
	public virtual int d {
		get { return this.bxz; }
		set {
			// Only 0, 1 and 2 are accepted; o uses the stored value to choose the exponent of the
			// repulsion falloff.
			if (value < 0 || value > 2) {
				throw new System.ArgumentException("Repulsion must lie within [0,2]");
			}
			this.bxz = (sbyte) value;
		}
	}
	
	/// <summary> @return Returns the attraction strength. </summary>
	/// <summary> Sets the strength of the attraction force. </summary>
	public virtual int W {
		get { return this.M; }

		set {
			if (value < 0 || value > 2) {
				throw new System.ArgumentException("Attraction must lie within [0,2]");
			}
			this.M = (sbyte) value;
		}
	}
	
	public virtual vB C {
		get { return this.byi; }
		set { this.byi = value; }
	}
	
	public virtual double y {
		get { return this.byj; }
		set {
			if (!(value >= 0.0 && value <= 1.0)) {
				throw new System.ArgumentException(value + " not in [0,1]");
			}
			this.byj = value;
		}
	}
	
	/// <summary> @return the drawing mode. </summary>
	/// <summary> Set the drawing mode. </summary>
	public virtual LaU DrawingMode {
		get { return ((LaU) this.byl); }

		set {
			// Zero is accepted alongside LaU.L and LaU.N; every other value throws and leaves the
			// mode unchanged.
			if (value == LaU.L || (sbyte) value == 0) {
				this.byl = (sbyte) value;
			}
			else if (value == LaU.N) {
				this.byl = (sbyte) value;
			}
			else {
				throw new System.ArgumentException("Illegal drawing mode: " + ((int) value));
			}
		}
	}
	
	public virtual double u {
		get { return this.bxf; }

		
		set { this.bxf = value; }
	}
	
	public virtual double a {
		get { return this.O; }

		set { this.O = value; }
	}
	
	public virtual bool m {
		get { return this.bxy; }
		set { this.bxy = value; }
	}
	
	public virtual bool R {
		get { return this.bxx; }
		set { this.bxx = value; }
	}
	
	public virtual double N {
		get { return this.bxs; }
		set { this.bxs = value; }
	}
	
	public virtual LaY InfluenceMode {
		get { return (LaY) this.bxe; }
		set {
			this.bxe = (sbyte) value;
			// Any nonzero influence mode also switches j to LaI.y.
			if (this.bxe != 0) this.j = LaI.y;
		}
	}
	
	public virtual LaI j {
		get { return (LaI) this.D; }
		set { this.D = (sbyte) value; }
	}
	
	public virtual long k {
		get { return this.bxr; }
		set { this.bxr = value; }
	}
	
	public virtual double t {
		get { return this.g; }
		set { this.g = value; }
	}
	
	public virtual int v {
		// The length is stored as a double but read back through NP.Fk as an int.
		get { return NP.Fk(this.P); }
		set { this.P = value; }
	}
	
	public virtual bool V {
		get { return this.L; }
		set { this.L = value; }
	}
	
	public override bool QT(BI graph)
	{
		return true;
	}
	
	public override void Qe(BI graph)
	{
		if (graph==null) {
			return;
		}
		this.bxm=graph;
		// Graphs for which wI.uP holds are prepared by au and finished by tI. Others go through
		// base.v, and when R is set, helper.w and helper.s bracket the run, including the early
		// return.
		bool simple=wI.uP(graph);
		LOS helper=null;
		if (simple) {
			if (!this.au(graph)) return;
		}
		else {
			helper=new LOS(graph);
			if (this.R) helper.w();
			if (!base.v(graph, null)) {
				if (this.R) helper.s();
				return;
			}
		}
  
		try {
			YSp norm=new YSp();
   
			long iters=0;
			// The cap grows with the square of the node count. With g=3 and 10 nodes, 3·100 +
			// 20·10 gives 500 before LMM.w combines it with 10000.
			long maxIterations=NP.FT(this.g*aL(this.h.Length)+20*this.h.Length);
			maxIterations=LMM.w(maxIterations, 10000L, 243, 234);
   
			// The loop runs while the heat total bxh exceeds O²·n; for example, with O=0.5 and 40
			// nodes the threshold is 10.
			double energyThreshold=this.O*this.O*this.h.Length;
			int countInitial=bya;
  
			try {
				while (this.bxh > energyThreshold && iters < maxIterations) {
					// The counter is masked to a non-negative int before it picks the next node.
					YSt v1=this.aa((int)(iters & 2147483647));
	
					// The post-decrement fires on pass bya+1 and then every bya+1 passes. When
					// bxt.c() exceeds the bxr limit, iters jumps to the cap, so the loop ends
					// after this node.
					if (countInitial-- == 0) {
						if (this.bxt.c() > this.bxr) iters=maxIterations;
						AlgorithmAbortedException.m();
						countInitial=bya;
					}
	
					// When the influence mode is 1, nodes without bym get no jitter or centring
					// pull and start from a zero force.
					if (this.bxe != 1 || v1.bym) {
						// xS assigns rather than adds, so it also clears whatever force the
						// previous node left in the shared norm.
						this.xS(v1, norm);
						this.z(v1, norm);
						this.q(v1, norm);
					}
					else {
						norm.X=norm.e=norm.w=0;
					}
					// When bxq is set, the B/A pair is used; otherwise attraction and repulsion
					// take their exponents from M and bxz.
					if (this.bxq) {
						this.B(v1, norm);
						this.A(v1, norm);
					}
					else {
						this.w((int) this.M, v1, norm);
						this.s(this.bxz, v1, norm);
					}
					double energy=eT.i(norm.X*norm.X+norm.e*norm.e+norm.w*norm.w, 'ˆ', 667);
					// UpdateStep must run before J, because it compares the new force with the
					// previous force that J then overwrites.
					this.UpdateStep(v1, norm, energy);
					this.J(v1, norm, energy);
					if (simple) {
						// The radius adaptation in at and aN applies only to graphs prepared by
						// au.
						this.at(v1);
						this.aN(v1);
					}
					iters++;
				}
			}
			catch (AlgorithmAbortedException) {
			}
			finally {
				// tL runs even when the loop ends through an AlgorithmAbortedException, which is
				// swallowed.
				this.tL();
			}
		}
		finally {
			if (simple) {
				this.tI();
			}
			else if (this.R) {
				helper.s();
			}
		}
	}
	
	/// <summary>
	/// Picks the slot rnd = size − index%size − 1, so the slots run downward and wrap every size
	/// passes; for size 5, indices 0, 1 and 5 give 4, 3 and 4. Assuming VI returns an index below
	/// rnd+1, the chosen node is swapped into slot rnd, which makes this a shuffle step.
	/// </summary>
	private YSt aa(int index)
	{
		int size=this.h.Length;
		int rnd = size - (index)%size - 1;	
		int garland=bxp.VI(rnd+1);
		YSt node=h[garland];
		h[garland]=h[rnd];
		h[rnd]=node;	
		return node;
	}

	/// <summary>
	/// Sums repulsion from the first bxo entries of bxn, skipping nodes with the same y. A
	/// neighbour whose group byo has byn 3 is measured at its group position plus its own offset;
	/// members of v1's own group, and v1's own members, are skipped.
	/// </summary>
	private void o(YSt v1, YSp force)
	{
		double sumX=0;
		double sumY;
		double sumZ;
		sumZ=sumY=sumX;
		int i;
		i=this.bxo;
		while (--i >= 0) {
			YSt v2=this.bxn[i];
			if (v2.y==v1.y) continue;
			YSt group;
			group=v2.byo;
			double dx, dy, dz;
			if (group==null || group.byn != 3) {
				dx=v1.A-v2.A;
				dy=v1.K-v2.K;
				dz=v1.X-v2.X;
			}
			else {
				if (group==v1) continue;
				if (group==v1.byo) continue;
				dx=v1.A-(group.A+v2.A);
				dy=v1.K-(group.K+v2.K);
				dz=v1.X-(group.X+v2.X);
			}
			double lenSq=dx*dx+dy*dy+dz*dz;
			if (lenSq==0) continue;
			double mag;
			double len=eT.i(lenSq, 'Ͻ', 928);
			double dist=len;
			// With L set, both node radii are subtracted, so the falloff acts on the gap between
			// the boundaries rather than between the centres.
			if (this.L) dist=cP.M(1e-06d, len-(v1.v+v2.v), 597, 'ȍ');

			// Dividing by len turns (dx,dy,dz) into a direction, so the push falls off as
			// dist^-(bxz+1). For example, with bxz=1, len=10 and radii 2 and 3, dist is 5 and mag
			// is bxu/250.
			switch(this.bxz){
				case 0:
					mag=this.bxu/(dist*len);
					break;
				case 1:
					mag=this.bxu/(dist*dist*len);
					break;
				case 2:
					mag=this.bxu/(dist*dist*dist*len);
					break;
				default:
					mag=this.bxu/(LOM.S(dist, this.bxz+1, 'Ð', 191)*len);
					break;
			}
			sumX+=dx*mag;
			sumY+=dy*mag;
			sumZ+=dz*mag;
		}
		force.X+=sumX;
		force.e+=sumY;
		force.w+=sumZ;
	}

	/// <summary>
	/// Works like o but takes the exponent from style, and the y check applies only when b is set.
	/// </summary>
	private void H(int style, YSt v1, YSp force)
	{
		double sumX=0;
		double sumY;
		double sumZ;
		sumZ=sumY=sumX;
		int i;
		bool checkSame;
		checkSame=this.b != null;
		i=this.bxo;
		while (--i >= 0) {
			YSt v2=this.bxn[i];
			if (checkSame) {
				if (v2.y==v1.y) continue;
			}
			YSt group;
			group=v2.byo;
			double dx, dy, dz;
			if (group==null || group.byn != 3) {
				dx=v1.A-v2.A;
				dy=v1.K-v2.K;
				dz=v1.X-v2.X;
			}
			else {
				if (group==v1) continue;
				if (group==v1.byo) continue;
				dx=v1.A-(group.A+v2.A);
				dy=v1.K-(group.K+v2.K);
				dz=v1.X-(group.X+v2.X);
			}
       
			double lenSq=dx*dx+dy*dy+dz*dz;
			if (lenSq == 0) continue;
       
			double mag;
			if (this.L) {
				double len=eT.i(lenSq, '\u034F', 786);
				double gap=len-(v1.v+v2.v);
				// Touching or overlapping nodes get a very large push from the 1e-08 divisor
				// instead of a division by a non-positive gap.
				if (gap <= 0) {
					mag=this.bxu/(1e-08*len);
				}
				else {
					switch (style) {
						case 0:
							mag=this.bxu/(gap*len);
							break;
						case 1:
							mag=this.bxu/(gap*gap*len);
							break;
						case 2:
							mag=this.bxu/(gap*gap*gap*len);
							break;
						default:
							mag=this.bxu/(LOM.S(gap, style+1, 'ʹ', 795)*len);
							break;
					}
				}
			}
			else {
				// Without radii the power is applied to lenSq: style 0 divides by lenSq, style 2
				// by lenSq², and the default case by lenSq^((style+2)/2).
				switch (style) {
					case 0:
						mag=this.bxu/lenSq;
						break;
					case 1:
						mag=this.bxu/(lenSq*eT.i(lenSq, '\u0091', 204));
						break;
					case 2:
						mag=this.bxu/(lenSq*lenSq);
						break;
					default:
						mag=this.bxu/LOM.S(lenSq, (style+2)*0.5, 'Ɵ', 496);
						break;
				}
			}
			sumX+=dx*mag;
			sumY+=dy*mag;
			sumZ+=dz*mag;
		}
		
		force.X+=sumX;
		force.e+=sumY;
		force.w+=sumZ;
	}

	/// <summary>
	/// Pulls the node's third coordinate toward the mean third coordinate bxj.w/n, weighted by
	/// n/bxi, so the pull weakens as the total squared heat grows.
	/// </summary>
	private void q(YSt v1, YSp c)
	{
		double v=this.bxj.w/this.h.Length-v1.X;
		c.w+=v*this.h.Length/this.bxi;
	}

	/// <summary>
	/// With a nonzero i, adds i times the offset from the node to the barycenter bxj/n on all three
	/// axes.
	/// </summary>
	private void z(YSt v1, YSp c)
	{
		if (this.i!=0) {
			double offsetX, offsetY, offsetZ;
			offsetX=this.bxj.X/this.h.Length-v1.A;
			offsetY=this.bxj.e/this.h.Length-v1.K;
			offsetZ=this.bxj.w/this.h.Length-v1.X;
			c.X+=(offsetX*this.i);
			c.e+=(offsetY*this.i);
			c.w+=(offsetZ*this.i);
		}
	}

	/// <summary>
	/// Replaces the force with a random value per axis within ±0.0001·(U+2), so hotter nodes get a
	/// larger jitter.
	/// </summary>
	private void xS(YSt v1, YSp c)
	{
		if (0.0001*(v1.U+2.0) > 0.0)
        {
            c.X=bxp.v(- 0.0001*(v1.U+2.0), 0.0001*(v1.U+2.0));
            c.e=bxp.v(- 0.0001*(v1.U+2.0), 0.0001*(v1.U+2.0));
            c.w=bxp.v(- 0.0001*(v1.U+2.0), 0.0001*(v1.U+2.0));
        }
	}

	/// <summary>
	/// Moves radius v toward the value OL.wi.P gives from E and R, but only when it is off by more
	/// than 10. It shrinks by a quarter of the gap and grows by a tenth; for example, v=50 and
	/// radius 30 give (3·50+30)/4 = 45.
	/// </summary>
	private void aN(YSt v1)
	{
		if (v1.R==0.0) return;
		double radius=OL.wi.P(v1.E, (double) v1.R, 472, 392);
		if (radius <= 0) return;
		if (v1.v > radius+10) {
			int k=4;
			v1.v=((k-1)*v1.v+radius)/k;
		}
		else if (v1.v < radius-10) {
			int k=10;
			v1.v=((k-1)*v1.v+radius)/k;
		}
	}

	/// <summary>
	/// Derives a cosine from the dot product of the new force with the stored previous force,
	/// divided by energy·B. It then raises or lowers the node's heat U with it.
	/// </summary>
	internal virtual void UpdateStep(YSt v1, YSp f, double energy)
	{
		if (energy!=0.0) {
			if (v1.B==0.0) return;
			double cosine=(f.X*v1.H+f.e*v1.T+f.w*v1.M)/(energy*v1.B);
			// The old heat is taken out of bxh and bxi here and the new heat is added back at the
			// end, keeping both totals in step with every node.
			this.bxi-=v1.U*v1.U;
			this.bxh-=v1.U;
			// If the cosine keeps the sign of the previous W, heat changes by 0.45·cosine,
			// otherwise by 0.15·cosine; for example, W=1 and cosine 0.5 add 0.225.
			if (v1.W*cosine > 0) v1.U+=cosine*0.45;
			else v1.U+=cosine*0.15;
			// Heat is clamped to [0.1, bxk].
			if (v1.U > this.bxk) v1.U=this.bxk;
			else if (v1.U < 0.1) v1.U=0.1;
			if (this.bxe == 1 && !v1.bym) {
				v1.U*=(1.0-0.066*(v1.u + 1));
			}
			this.bxh+=v1.U;
			this.bxi+=v1.U*v1.U;
			v1.W=cosine;
		}
	}

	/// <summary>
	/// Scales the force by U/energy before moving the node, then stores energy and the force
	/// components as the "previous" values that UpdateStep reads next time.
	/// </summary>
	internal virtual void J(YSt v1, YSp f, double energy)
	{
		if (energy > 0.0) {
			double factor=v1.U/energy;
			double stepX=f.X*factor;
			{
				v1.A+=stepX;
				// Adding each step to bxj keeps it the sum of all positions, so bxj/n stays the
				// barycenter used by z and q.
				bxj.X+=stepX;
			}
			double stepY=f.e*factor;
			{
				v1.K+=stepY;
				bxj.e+=stepY;
			}
			double stepZ=f.w*factor;
			{
				v1.X+=stepZ;
				bxj.w+=stepZ;
			}
			v1.B=energy;
			v1.H=f.X;
			v1.T=f.e;
			v1.M=f.w;
		}
	}

	/// <summary> Drop all references.
	/// 
	/// </summary>
	public virtual void tg()
	{
		this.bxm=null;
		this.bxn=null;
		this.h=null;
		this.bxv=null;
		this.bxw=null;
	}

	private static int aL(int x)
	{
		return x*x;
	}

	private static double aP(double x) {
		return x*x;
	}

	/// <summary>
	/// A three-component accumulator reused for one node's force at a time.
	/// </summary>
	internal sealed class YSp
	{
		public double X;
		public double e;
		public double w;

		public YSp()
		{
		}
	}

	private sealed partial class YSd:OB
	{
		private readonly LOU g;

		public override bool kS(BI graph)
		{
			if (graph == null) return true;
			if (d == null) return true;
			return d.kS(graph);
		}

		internal YSd(LOU layouter)
		{
			g=layouter;
		}
	}

	private sealed class YSV:vO
	{
		public YSV()
		{
		}

		/// <summary>
		/// When options.H is set, returns the node's bounds from Pc as an La.jQ; otherwise defers
		/// to vO.
		/// </summary>
		public override La c(BI graph, NF node, NB options)
		{
			if (!options.H) {
				return base.c(graph, node, options);
			}
			OF bounds=graph.Pc(node);
			return new La.jQ(bounds.i, bounds.W, bounds.h, bounds.a);
		}
	}

	/// <summary>
	/// Per-node state: position A/K/X, radius v, heat U, previous force H/T/M with its size B,
	/// previous cosine W, and group links byo/byn.
	/// </summary>
	internal sealed class YSt
	{
		public readonly NF F;
		public double H;
		public double T;
		public double M;
		public double B;
		public int y;
		public double U;
		public double A;
		public double K;
		public double X;
		public double v;
		public double W;
		public readonly bool bym;
		public int u;
		public sbyte byn;
		public YSt byo;
		public double E;
		public double R;

		internal YSt(NF node, double heat, bool isFixed, double extent, int count, wc random, BI graph, sbyte placement)
		{
			F=node;
			// B starts above zero so that the first UpdateStep does not return early and does not
			// divide by zero.
			B=0.0001;
			bym=isFixed;
			U=heat;
			W=1d;
			v=(graph.uu(node)+graph.ua(node))/4d;
			E=extent;
			// Placement 0 scatters the node in a cube of half-width 0.45·extent·eT.i(count), and
			// placement 1 puts it at the origin. Any other value copies the graph's m and R and
			// randomises the third coordinate only for bym nodes.
			switch (placement) {
				case 0:
					double range=0.45*extent*eT.i(count, '̙', 836);
					A=random.v(-range, range);
					K=random.v(-range, range);
					X=random.v(-range, range);
					break;
				case 1:
					A=K=X=0d;
					break;
				default:
					A=graph.w(node).m;
					K=graph.w(node).R;
					if (bym) {
						X=random.v(-extent*0.3, extent*0.3);
					}
					else {
						X=0d;
					}
					break;
			}
		}
	}
}
}
