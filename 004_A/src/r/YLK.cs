/*
 * Gives every node of the graph a center point drawn from a Cw built on seed a and placed inside
 * rectangle t. The rectangle is first shrunk by the largest node width and height found.
 */
namespace r{
	public class YLK:Vi{
		ta bounds;
		long seed;
		internal static int[] hQ;
		public virtual ta t{
			get{
				return bounds;
			}
			set{
				bounds=value;
			}
		}
		public override bool hJ(tx graph)
		{
			return true;
		}
		public override void hS(tx graph)
		{
			Ns.j(graph);
			double maxWidth=0;
			double maxHeight=0;
			tE nodes;
			for(nodes=graph.xh();nodes.I;nodes.X()){
				maxWidth=Vf.d(maxWidth,graph.CJ(nodes.J),325,307);
				maxHeight=Vf.d(maxHeight,graph.Cw(nodes.J),127,9);
			}
			YC area=new YC.Gc();
			// The rectangle is offset by half the maximum size and reduced by the whole of it. For
			// example, S=0, fm=100 and maxWidth=20 give 10 and 80.
			area.P(bounds.S+maxWidth/2,bounds.fl+maxHeight/2,bounds.fm-maxWidth,bounds.O-maxHeight);
			Cw random=new Cw(seed);
			for(nodes=graph.xh();nodes.I;nodes.X()){
				YN center=new YN(random.K()*area.i+area.a,random.K()*area.B+area.I);
				graph.D(nodes.J,center);
			}
		}
		public virtual long a{
			get{return seed;}
			set{seed=value;}
		}
	}
}
