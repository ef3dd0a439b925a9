/*
 * Wraps another tc and forwards JY and Mi to it unchanged, altering only what p does with the
 * inner result. After the inner tc builds a shape, p resets that shape's bounds to the rectangle W
 * returns. It then stores something for node clv through S and sets clv's size and location in the
 * graph from the same rectangle. The constructor keeps the innermost wrapped tc in clx, which a()
 * exposes.
 */
using zaldaNia.jalsaTro.Algorithms;
using AB;

namespace E
{
	internal sealed partial class AuF: tc
	{
		private tc G=null;
		private jh clu=null;
		private YG clv=null;
		private Yv K=null;
		private Yv S=null;
		private tc clx=null;
		public AuF(tc b, YG c, YM d, Yv e, Yv f, jh g)
		{
			G=b;
			clv=c;
			K=e;
			clw=d;
			S=f;
			// Because a wrapped AuF already holds its own unwrapped tc, clx never ends up being an
			// AuF, however deeply wrappers are nested.
			if(b is AuF)
			{
				clx=((AuF)b).a();
			}
			else
			{
				clx=b;
			}
			if(g!=null)
			{
				clu=g;
			}
			else
			{
				// A null g becomes a jh with four zero arguments, so later code never has to check
				// for null.
				clu=new jh(0, 0, 0, 0);
			}
		}
		public tc a()
		{
			return clx;
		}
		public void JY(YG b, hI c)
		{
			G.JY(b, c);
		}
		public px.Cz p(Ax b, Ax c, hY d, YG e, pz f)
		{
			px.Cz shape=G.p(b, c, d, e, f);

			Ak bounds=W(d, e, shape);
			shape.s(bounds.N, bounds.F, bounds.t, bounds.H);

			S.v(clv, e);
			d.g(clv, bounds.m, ((As)bounds).N);
			// The location is the rectangle's cy/A corner minus the shape's L and t, so the
			// shape's origin lands on that corner.
			d.U(clv, bounds.cy-shape.L, bounds.A-shape.t);

			return shape;
		}
		private Ah A(YG node, YG ancestor, hY graph, px.Cz shape)
		{
			Ah result;

			if(node==ancestor)
			{
				result=new Ah(shape.L, shape.t);
			}
			else
			{
				double dx=0;
				double dy=0;
				// Walks up the s.m chain from node's s.m until it reaches ancestor. Each shape
				// passed adds bez/bfa, except the one just below ancestor, which adds L-bez and
				// t-bfa. The sums are then added to node's box corner.
				YG current=node.s.m;
				while(current!=ancestor)
				{
					YG next=current.s.m;
					px.Cz currentShape=U(current);
					if(next!=ancestor)
					{
						dx+=currentShape.bez;
						dy+=currentShape.bfa;
					}
					else
					{
						dx+=currentShape.L-currentShape.bez;
						dy+=currentShape.t-currentShape.bfa;
					}
					current=next;
				}

				FE box=graph.Mv(node);
				result=new Ah(box.H+dx, box.b+dy);
			}
			return result;
		}
		private px.Cz U(YG node)
		{
			return (px.Cz)K.E(node);

		}
		/// <summary>
		/// Returns the union of two rectangles; if either is null, the other is returned unchanged.
		/// For example, (0,0,10,10) and (5,5,10,10) give (0,0,15,15), because the right edge is
		/// max(10,15) and the width is 15-0.
		/// </summary>
		private Ak m(Ak first, Ak second)
		{
			if(first==null)
			{
				return second;
			}
			if(second==null)
			{
				return first;
			}
			
			double minX=Ajd.U(first.N, second.N, '\u001B', ']');
			double maxX=AYj.o(first.N+first.t, second.N+second.t, 345, 279);
			double minY=Ajd.U(first.F, second.F, 'S', '\u0015');
			double maxY=AYj.o(first.F+first.H, second.F+second.H, 910, 960);
			return new Ak(minX, minY, maxX-minX, maxY-minY);
		}
		public tA Mi(px b, hY c, YG d)
		{
			return G.Mi(b, c, d);
		}
	}
}
