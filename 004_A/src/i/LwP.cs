/*
 * Hides parallel edges via N, runs the embedding with r replaced by an LDM, and hands each edge
 * that embed marks to input together with the partner edge from embed.U.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// Copies computed embedding back into original graph
	/// </summary>
	internal sealed class LwP : LDN, LwT
	{
	    private zaldaNia.jalsaTro.Algorithms.Graph graph;
	    internal static byte[] jD;

	    public LwP() 
        {
            g = new NY();
	    }

	    public NY g2() 
        {
            return g;
        }

	    public void GP(LMh input) 
        {
		    graph = input.d();

			LwY embed = new LwY(graph);

			g.Clear();

			y();
			N();

			r = new LDM(input.d(), input.e());
			Gk(embed);

			NL nl = graph.xn();
			while (nl.D) 
            {
				Lz he = nl.Y;
				if (embed.Wq(he)) 
                {
					input.Ih(he,true);
					
					embed.MW(he,false);
		    		Lz he2 = embed.U(he);
					input.IP(he,he2);
				}
				nl.Ph();
			}

			// g() throws unless cbd is true by this point.
			g.h(g());

			embed.QF();
		}

		private void N() 
        {
			Nw nw = graph.xd();

			NM nm;
            nm = graph.xm();
			while (nm.D) 
            {
				NF nf = nm.O;
            	NL nl = nf.z();
            	while (nl.D) 
                {
					Lz he = nl.Y;
                    // nw maps each neighbour to the first edge reaching it from nf, so a second
                    // edge to the same neighbour is recorded in g and hidden with Pu; a self-loop
                    // seen twice matches its own entry and stays.
                    NF nf21 = he.C(nf);
					Lz he2 = (Lz)nw.N(nf21);
					if (he2 != he) 
                    {
						if (he2 == null) 
                        {
							nw.N(nf21,he);
						} 
                        else 
                        {
							g.ff(he);
							graph.Pu(he);
						}
					}
                    nl.Ph();
				}

                nl = nf.z();
                // Clearing the entries for nf's neighbours lets the next node start from an empty
                // nw.
                while (nl.D) 
                {
	    			Lz he = nl.Y;
                    NF nf2 = he.C(nf);
		    		nw.N(nf2,null);
                    nl.Ph();
                }
				nm.Ph();
			}

			graph.KQ(nw);
		}
    }
}
