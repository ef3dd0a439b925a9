/*
 * Enlarges node rectangles to make room for bend rectangles and later recovers the original
 * extent. IQ(BI,int) measures, per node, how far the union of its rectangle and its moved bend
 * rectangles reaches past the node on each side, registers the four amounts with resizer and keeps
 * them in constraints. IQ(BI,NF) reads them back to shrink a rectangle and place the bends around
 * its center; s releases resizer.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// Helper class for generating orthogonal drawings from planar embeddings.
	/// </summary>
	internal sealed class Lwz 
	{
		private LFe resizer;
		private Nw constraints;

		public void IQ(BI graph, int bendDist) 
		{
		    resizer = new LFe(graph,bendDist);
		    Lh bends = graph.PW(wY.r);

			constraints = BS.o();
			if (bends != null) 
			{
				NM nm = graph.xm();
				while (nm.D) 
				{
					NF nf = nm.O;
	                Lk r = graph.ut(nf);
					wU[] wuArr = (wU[])bends.N(nm.O);
					if (wuArr != null) 
					{
						for (int i=0; i<wuArr.Length; i++) 
						{
							wU ent = (wU)wuArr[i];
	                        Lk r2 = MoveTo(ent.d.B, graph.w(nf));
							r = Union(r,r2);
						}
					}
					Lk nr = graph.ut(nf);
	    			if (!OL.wi.O<object, object>(nr,r,520,600)) 
					{
						// The amounts are measured along R/d and m/r, and IQ(BI,NF) subtracts them
						// on those same axes; nr.R 10, nr.d 20 against r.R 4, r.d 30 gives left 6
						// and right 4.
						double leftDist   = nr.R - r.R;
						double rightDist  = 
							(r.R + r.d) - (nr.R + nr.d);
						double topDist    = nr.m - r.m;
						double bottomDist = 
							(r.m + r.r) - (nr.m + nr.r);
		                LFe.YFV ent = resizer.v(nf,leftDist,rightDist,topDist,bottomDist);
						constraints.N(nf,ent);
					}
					nm.Ph();
				}
			}
		}

        public LF IQ(BI command, NF nf) 
		{
			LF result = new LF();
            Lh bends = command.PW(wY.r);
			Lk r = command.ut(nf);
			LFe.YFV constraint = null;
			if (constraints != null) 
				constraint = (LFe.YFV)constraints.N(nf);

			// Without bends or a stored constraint, including before IQ(BI,int) has run, only the
			// plain rectangle is returned.
			if (bends != null && constraint != null) 
			{
				double leftDist   = constraint.a();
				double rightDist  = constraint.h();
				double topDist    = constraint.c();
				double bottomDist = constraint.b();
	            // Continuing the example, a rectangle with R 4 and d 30 becomes R 10 and d 20.
	            Lk nr = new Lk(r.m + topDist, r.R + leftDist, r.r - topDist - bottomDist, r.d - leftDist - rightDist);

           	    result.Add(nr);
                wU[] edgeBends = (wU[])bends.N(nf);
                if (edgeBends != null) 
	    		{
		    		for (int i = 0; i < edgeBends.Length; i++) 
					{
						wU ent = (wU)edgeBends[i];
                        Lk r2 = MoveTo(ent.d.B, this.Center(nr));
        				result.Add(r2);
					}
				}
			} 
        	else
        		result.Add(r);

			return result;
		}

		/// <summary>
        /// Return the mid point of a rectangle
		/// </summary>
		private LO Center(Lk r) 
		{
			return new LO(r.m + r.r * 0.5, r.R + r.d * 0.5);
		}

		private Lk MoveTo(Lk r, LO p) 
		{
			return new Lk(p.bc + r.u, p.bi + r.G, r.r, r.d);
		}

		public void s()
		{
			// A second call does nothing beyond clearing the already null field.
			if (resizer != null)
				resizer.r();
			resizer = null;
		}

		/// <summary>
		/// Returns the bounding box of both rectangles.
		/// </summary>
		private Lk Union(Lk a, Lk b) 
		{
			double minX = OL.wi.P(a.m, b.m, 997, 949);
			double maxX = cP.M(a.m + a.r, b.m + b.r, 596, 'Ȍ');
			double minY = OL.wi.P(a.R, b.R, 617, 569);
			double maxY = cP.M(a.R + a.d, b.R + b.d, 988, '΄');
			return new Lk(minX, minY, maxX - minX, maxY - minY);
		}

        public Lwz() 
		{
    		resizer = null;
			constraints = null;
        }
	}
}
