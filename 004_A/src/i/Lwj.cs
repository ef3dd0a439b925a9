/*
 * Runs LDg on the input graph, hides every edge in its c() list while recording them in L, passes
 * each edge of its e() list to input.MA, and only then calls J to release its covers.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// Copies computed embedding back into original graph.
	/// </summary>
	internal sealed partial class Lwj : LwT
	{
	    private zaldaNia.jalsaTro.Algorithms.Graph graph;

	    public Lwj() 
        {
			L = new NY();
		}

	    public NY g2() 
        {
            return L;
        }

	    public void GP(LMh input) 
        {
			graph = input.d();

			L.Clear();

			LDg cpe = new LDg(input.d(), input.e());
			cpe.w();
			L.h(cpe.c());

			NL nl1 = L.w();
			while (nl1.D) 
            {
				graph.Pu(nl1.Y);
				nl1.Ph();
			}

            NL nl2 = cpe.e().w();
			while (nl2.D) 
            {
                input.MA(nl2.Y);
				nl2.Ph();
			}
			cpe.J();
		}
    }
}
