/*
 * Configures a nested force simulation, registering hook objects and three force terms on the
 * setup. YQY draws a node toward its parent's boundary, YQr pushes apart nodes that are not nested
 * in one another, and YQj pulls nodes together along edges. The repulsion and attraction strengths
 * are read and written by casting the terms held in g and B to YQr and YQj. YQE shares a single wI
 * reference r among its hooks, and the YSo hook releases it.
 */
namespace i{

sealed partial class LOv:LNx
{
	public override void uF(LNw setup)
	{
		base.uF(setup);
		setup.i=false;
		LOv.YQE hooks=new LOv.YQE();
		setup.b(hooks.a());
		setup.c(hooks.d());
		setup.uG(hooks.b());
		// Both LNI wrappers get the same LNI.T mode and the same 0 and 200 arguments; the first
		// wraps the parent pull and the second the hooks' LNU.
		setup.a((LNU) new LNI(new LOv.YQY(), LNI.T, 0d, 200d));
		setup.a((LNU) new LNI(hooks.c(), LNI.T, 0d, 200d));
	}

	internal override LNU IP()
	{
		return new YQj();
	}

	internal override LNU Ik()
	{
		return new YQr();
	}

	/// @return Returns the repulsion strength.
	public override int ct()
	{
		// This assumes g holds a YQr; the cast throws if another LNU is installed.
		return ((LOv.YQr) g.d()).a();
	}

	/// Sets the strength of the repulsion force.
	public override void cu(int repulsion)
	{
		((LOv.YQr) g.d()).a(repulsion);
	}

	/// @return Returns the attraction strength.
	public override int cv()
	{
		// This assumes B holds a YQj; the cast throws otherwise.
		return ((LOv.YQj) B.d()).a();
	}

	/// Sets the strength of the attraction force.
	public override void cw(int attraction)
	{
		((LOv.YQj) B.d()).a(attraction);
	}

	internal sealed partial class YQE
	{
		
		internal wI r;
		internal LLz i, Y;
		internal LNU h;

		public YQE()
		{
			this.i=new YSi(this);
			this.Y=new YSZ(this);
			this.h=new YSg(this);
		}

		public LLz d()
		{
			return this.i;
		}

		public LLz a()
		{
			return this.Y;
		}

		public LNU c()
		{
			return this.h;
		}

		public LLz b()
		{
			return new YSo(this);
		}

		private sealed class YSo:LLz
		{
			public void MP(LNg c1, LNL c2)
			{
				// Calls X on r at most once per assigned value and clears the reference, so
				// repeated calls do nothing.
				if (h.r != null)
				{
					h.r.X();
					h.r=null;
				}
			}

			internal YSo(YQE owner)
			{
				h=owner;
			}
			private readonly YQE h;
		}
		
		internal sealed partial class YSg:LNU
		{
			internal YSg(YQE owner)
			{
				y=owner;
			}
			private readonly YQE y;
		}

		internal sealed partial class YSi:LLz
		{
			internal YSi(YQE owner)
			{
				C=owner;
			}
			private readonly YQE C;
		}

		internal sealed partial class YSZ:LLz
		{
			internal YSZ(YQE owner)
			{
				d=owner;
			}
			private readonly YQE d;
		}
	}

	internal sealed class YQY:LNU
	{
		/// <summary>
		/// Applies a pull only when the node has a parent that is not hx and lies more than 0.001
		/// outside half the parent's ib. For example, distance 30 and ib 20 give radius 10, gap 20
		/// and a factor of 20/(10·30).
		/// </summary>
		public LNB kk(LNO l, LNg c1, LNM c2)
		{
			LNO parent=l.hy();
			if (parent != null && !parent.hx())
			{
				LNB from=l.h0();
				LNB to=parent.h0();
				double dx=to.ex() - from.ex();
				double dy=to.ez() - from.ez();
				double dz=to.e1() - from.e1();
				double distance=eT.i(dx*dx+dy*dy+dz*dz, '̇', 858);
				double dist=distance-parent.ib()*0.5;
				if (dist < 0.001) {
					return c2;
				}
				double radius=parent.ib()*0.5;
				if (radius == 0) {
					radius=0.001;
				}
				double factor=dist/(radius*distance);
				// Parents whose ia exceeds ib scale the pull by eT.i(ia/ib).
				if (parent.ia() > parent.ib())
				{
					factor*=eT.i(parent.ia()/parent.ib(), 'Α', 972);
				}
				c2.kO(dx*factor, dy*factor, dz*factor);
			}
			return c2;
		}
	}

	internal sealed class YQr:LNU
	{
		
		private int B=2;

		/// 
		/// Returns the repulsion strength.
		/// 
		public int a()
		{
			return B;
		}

		/// 
		/// Sets the strength of the repulsion force.
		/// 
		public void a(int repulsion)
		{
			B=repulsion;
		}

		/// <summary>
		/// Sums repulsion from every other node in the graph, skipping hx nodes and pairs where one
		/// is an ancestor of the other. That ancestor check runs only when the respective node
		/// reports hz.
		/// </summary>
		public LNB kk(LNO l, LNg c1, LNM c2)
		{
			NF node=l.h8();
			LNB center=l.h0();
			LBI graph=c1.d();
			double nodeRadius=l.ia();
			NM nodes=graph.@do().xm();
			for (; nodes.D; nodes.Ph())
			{
				NF otherNode=nodes.O;
				if (otherNode == node) continue;
				LNO other=graph.Ya(otherNode);
				if (other.hx()) continue;
				bool nested=false;
				if (l.hz()) {
					for (LNO p=other.hy(); p != null; p=p.hy()) {
						if (p == l) {
							nested=true;
							break;
						}
					}
				}
				if (!nested && other.hz()) {
					for (LNO p=l.hy(); p != null; p=p.hy()) {
						if (p == other) {
							nested=true;
							break;
						}
					}
				}
				if (nested) continue;
				LNB x2=other.h0();
				double rx=center.ex() - x2.ex();
				double ry=center.ez() - x2.ez();
				double rz=center.e1() - x2.e1();
				double distz=eT.i(rx*rx+ry*ry+rz*rz, 'Ɗ', 471);
				if (distz == 0) {
					continue;
				}
				double size_j=other.ia();
				// The gap between boundaries subtracts both ia values from the centre distance
				// before cP.M applies the 0.001 argument.
				double dist=cP.M(distz-(nodeRadius+size_j), 0.001d, 144, 'È');
				double mag=c1.b();
				double fact;
				// Strength 2 gives mag²/(dist²·distz) and 1 gives mag/dist/distz; other values
				// raise mag/dist to the power B through LBT.r.
				if (B == 2) {
					fact=mag*mag/(dist*dist*distz);
				}
				else if (B == 1) {
					fact=mag/(dist*distz);
				}
				else {
					fact=LBT.r(mag/dist, B)/distz;
				}
				c2.kF(rx*fact, ry*fact, rz*fact);
			}
			return c2;
		}
	}

	internal sealed class YQj:LNU
	{
		private int k=1;
		private int v=1;
		private double h=1.0;

		/// 
		/// Returns the attraction strength.
		/// 
		public int a()
		{
			return k;
		}

		/// 
		/// Sets the attraction strength.
		/// 
		public void a(int attraction)
		{
			k=attraction;
		}

		/// <summary>
		/// Calls QT on c2 before summing edge pulls. Self-loops are skipped, and edges whose two
		/// ends lie within 0.001 of each other are ignored.
		/// </summary>
		public LNB kk(LNO l, LNg c1, LNM c2)
		{
			NF node=l.h8();
			LNB center=l.h0();
			LNO parent=l.hy();
			c2.QT();
			NL edges=node.z();
			for (; edges.D; edges.Ph())
			{
				Lz edge=edges.Y;
				NF opposite=edge.C(node);
				if (opposite == node) continue;
				LBI graph=c1.d();
				LNO other=graph.Ya(opposite);
				double length=graph.uh(edge).am();
				int style=k;
				// An edge to a node under a different parent uses the length scaled by h and the
				// style v, and is skipped entirely when one end is an ancestor of the other.
				if (parent != other.hy()) {
					length*=this.h;
					style=v;
					if (l.hz() || other.hz()) {
						bool nested=false;
						for (LNO p=other.hy(); p != null; p=p.hy()) {
							if (p == l) {
								nested=true;
								break;
							}
						}
						if (!nested) {
							for (LNO p=parent; p != null; p=p.hy()) {
								if (p == other) {
									nested=true;
									break;
								}
							}
						}
						if (nested) continue;
					}
				}
				LNB k2=other.h0();
				double rx=k2.ex() - center.ex();
				double ry=k2.ez() - center.ez();
				double rz=k2.e1() - center.e1();
				double distz=eT.i(rx*rx+ry*ry+rz*rz, '¸', 229);
				if (distz < 0.001) continue;
				if (length == 0) {
					length=0.001;
				}
				double fact;
				// Style 2 grows with distz/length² and style 1 uses a constant 1/length; other
				// styles use LBT.r on distz/length with exponent k.
				switch (style)
				{
					case 2:
						fact=distz/(length*length);
						break;
					case 1:
						fact=1.0/length;
						break;
					default:
						fact=LBT.r(distz/length, k)/distz;
						break;
				}
				c2.kF(rx*fact, ry*fact, rz*fact);
			}
			return c2;
		}
	}
}
}
