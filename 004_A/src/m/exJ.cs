/*
 * Runs one subgraph step over a graph and then repairs per-edge data. dx picks an eKW algorithm
 * from the algorithm field (0 gives eKv, 1 gives eKH) and runs it; with 1 it may redo the run with
 * 0 through w. It then runs a fixed series of passes: eKx.r, eKK.q, eKT, an optional eKD on parts
 * with more than one member, and exi.Y with the list given at construction. Finally it copies each
 * original edge's GH entry onto the edges that replaced it. a(exp) sets graph and tree from the
 * subgraph and must run before dx; the constructor calls it.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace m
{
	internal sealed class exJ : GC
	{
		private Graph graph = null;
		private exB tree = null;

		private Ws previous;

		private Ws result;

		private int algorithm = 0;

		private eKe source = null;
		private exp subgraph;
		private bool extraStep = false;
		private bool option = true;

		public exJ(exp value, Ws items)
		{
			a(value);
			previous = items;
		}

		public void dS()
        {
        }

		[System.Runtime.CompilerServices.SpecialName]
		public exp d()
		{
			return subgraph;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(exp value)
		{
			subgraph = value;
			graph = subgraph.d();
			tree = subgraph.e();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void e4(eKe value)
		{
			source = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return algorithm;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			algorithm = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool c()
		{
			return option;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			option = value;
		}

        [System.Runtime.CompilerServices.SpecialName]
        public bool f()
        {
            return extraStep;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(bool value)
        {
            extraStep = value;
        }
		
		/// <summary>
		/// Parts whose u is 0 or 1 are dropped; only larger ones are gathered.
		/// </summary>
		private Ws p()
		{
			Ws ret = new Ws();
			Ws[] parts = pO.wy(graph);
			for(int i = 0; i < parts.Length; i++)
			{
				if(parts[i].u <= 1)
					continue;
				ret.cY(parts[i]);
			}
			
			return ret;
		}
		
		public void dx()
		{
			// Read before subgraph.a(source) and the passes below, so the final loop still
			// iterates over the original edges.
			Wv[] items = source.k().VJ();
			subgraph.a(source);

			Ws parts = p();

			eKW subgraphAlgorithm = G();

			subgraphAlgorithm.tB(subgraph);
			result = subgraphAlgorithm.g2();

			// w may switch the field to 0 and rerun with eKv.
			if(algorithm == 1)
			{
				w(result);
			}

			eKx.r(subgraph);
			eKK.q(subgraph);
			subgraph.Qb();

			eKT step = new eKT(subgraph);
			step.a(option);
			step.w(result);
			step.w();

            if (extraStep)
            {
                eKD extra = new eKD(subgraph);
                extra.p(parts);
            }

			subgraph.QL();
            exi.Y(subgraph, previous);

			for(int i = 0; i < items.Length; i++)
			{
				A(items[i], subgraph.YC(items[i]));
            }
		}
		
		/// <summary>
		/// Returns null for null input, so the caller skips the copy. Otherwise it drops every
		/// entry for which subgraph.YS is true.
		/// </summary>
		private Ws A(Ws items)
		{
			if (items == null) { return null; }
			
			Ws remaining = new Ws();
			Wm it = items.m();
			while (it.Q)
			{
				Wv item = it.M;
				if (subgraph.YS(item))
				{
					it.L();
					continue;
				}
				
				remaining.Add(item);
				it.L();
			}
			
			return remaining;
		}
		
		/// <summary>
		/// Example with three remaining edges: the first copy keeps M and gets c = 0, the middle
		/// one gets both set to 0, and the last keeps c with M = 0. With a single edge both values
		/// stay. Nothing is written when the map has no GH for item.
		/// </summary>
		private void A(Wv item, Ws related)
		{
			WO map = (WO) (graph.Pt(Gm.O));
			GH template = (GH) map.U(item);
			Ws remaining = A(related);
			if (template != null && remaining != null)
			{
				int index = 0;
				for (Wm it = remaining.m(); it.Q; it.L())
				{
					GH copy = template.s();
					if (index > 0)
					{
						copy.M = 0d;
					}
					if (index < remaining.u - 1)
					{
						copy.c = 0d;
					}
					
					map.U(it.M, copy);
					index++;
				}
			}
		}

		private eKW G()
		{
			switch (algorithm)
			{
				case 1:
					{
						return new eKH();
					}

				case 0:
					{
						return new eKv();
					}

				default:
					{
						// Reached for any algorithm value other than 0 or 1.
						throw new Exception("Bad subgraph algorithm!");
					}
			}
		}
		
		/// <summary>
		/// If exy.l holds, it calls subgraph.QL and keeps the eKH result. Otherwise it calls
		/// graph.rq on each edge that subgraph.Y accepts and graph.Py on each edge of the eKH
		/// result, then reruns with algorithm 0. The field stays 0 afterwards, so later dx calls
		/// use eKv.
		/// </summary>
		private void w(Ws items)
		{
			subgraph.Qb();
			if (exy.l(graph, tree))
			{
				subgraph.QL();
				return;
			}
			
			Wv[] allItems = graph.VJ();
			for(int j = 0; j < allItems.Length; j++)
			{
                if (!subgraph.Y(allItems[j])) { continue; }

				graph.rq(allItems[j]);
			}

			for(Wm it = result.m(); it.Q; it.L())
			{
				graph.Py(it.M);
			}

            result = null;
            a(0);
			eKW subgraphAlgorithm = G();
			subgraphAlgorithm.tB(subgraph);
			result = subgraphAlgorithm.g2();
        }
    }
}//package
