/*
 * Runs the base ordering step repeatedly over graph while working through items queued from h. An
 * item whose iw() is false goes to covers.Da, base GV rebuilds result, and items for the result
 * nodes, walked from PV with PP, are queued; other items go to output.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// Planarization by edge deletion.
	/// </summary>
	internal sealed class LDM : LDB
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private LMz h;

		public LDM(zaldaNia.jalsaTro.Algorithms.Graph g, LMz deg): base()
		{
			this.graph = g;
			h = deg;
		}

		public override void GV(NB output) 
		{
		    LwU covers = new LwU(graph,h);
			covers.l();
		    covers.U();

			LF traversers = new LF();
			NB result = new NB();
			
			ON indicator = new ON(graph);

			covers.E();

			traversers.ff(h.gy());
			while (! traversers.H) {
				LMS zt = (LMS)traversers.u();
				if (!zt.iw()) {
					covers.Da(zt);
					indicator.m();
					result.Clear();
					fu(graph);
					base.GV(result);
					NM it = result.w();
					it.PV();
					while (it.D) 
					{
					    traversers.ff(h.a(it.O));
						it.PP();
					}
					indicator.GS();
					covers.w(zt);
				} else {
			    	output.E(zt.a());
				} 
			}

			covers.m();
			covers.z();
			covers.p();
		}
	}
}
