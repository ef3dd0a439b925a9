/*
 * Runs an inner planarizer once per component of the original graph and combines the results. yk
 * first hides every edge. For each component it then restores that component's edges, hides nodes
 * left without edges, runs inner, records each node's edge order into cages, and collects inner's
 * edges into I. Afterwards it restores the hidden edges, hides I, and sorts each node's edges by
 * the recorded order. g works only after yk has finished.
 */
using System;
using System.Collections;

namespace S
{
	internal sealed class Dny : DjK
	{
		private sealed class EdgeOrderComparer : IComparer
		{
			private eM order;

			public EdgeOrderComparer(eM eMnode)
			{
				order = eMnode;
			}

			public int Compare(object x, object y)
			{
				Dz arg = (Dz)x;
				Dz o = (Dz)y;
				return Dv.L(order.IndexOf(arg), order.IndexOf(o));
			}
		}

		private DjK inner;

		private DuC original;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		private bool executed;

		public Dny(DjK planarizer)
		{
			inner = null;
			inner = planarizer;
			I = new eM();
			executed = false;
		}

		public void yk(DuC org)
		{
			eM hiddenEdges = null;
			eM component = null;
			eM[] components = null;
			eK isolatedNodes = new eK();
			original = org;
			graph = org.k();
			eX cages = graph.pN();
			components = su.M(org.k());
			hiddenEdges = HideAllEdges(graph);
			for (int num = 0; num < components.Length; num++)
			{
				component = components[num];
				eD eD3 = component.c();
				while (eD3.L)
				{
					graph.Op(eD3.h);
					((Df)eD3).h();
				}
				isolatedNodes.Clear();
				eR eR2 = graph.pL();
				while (eR2.L)
				{
					eP node = eR2.A;
					// Nodes with L of 0 stay hidden while inner runs and are restored right after.
					if (node.L == 0)
					{
						isolatedNodes.Add(node);
						graph.z(eR2.A);
					}
					eR2.h();
				}
				eH.E(this, 0, "Compute Planar Subgraph for biconnected component...");
				inner.yk(original);
				eH.E(this, 0, "Save planarization...");
				StorePlanarization(cages);
				eH.E(this, 0, "Store hidden edges...");
				eD eD4 = inner.g().c();
				while (eD4.L)
				{
					I.Add(eD4.h);
					((Df)eD4).h();
				}
				eR eR3 = isolatedNodes.H();
				while (eR3.L)
				{
					graph.Op(eR3.A);
					eR3.h();
				}
				// Clears the graph for the next component, keeping for the final restore those
				// edges that original.K accepts.
				eD eD5 = graph.pj();
				while (eD5.L)
				{
					if (original.K(eD5.h))
					{
						hiddenEdges.Add(eD5.h);
					}
					graph.z(eD5.h);
					((Df)eD5).h();
				}
			}
			eD eD6 = hiddenEdges.c();
			while (eD6.L)
			{
				graph.Op(eD6.h);
				((Df)eD6).h();
			}
			eD eD7 = I.c();
			while (eD7.L)
			{
				graph.z(eD7.h);
				((Df)eD7).h();
			}
			SortEdges(cages);
			original.M();
			graph.DX(cages);
			executed = true;
			K();
		}

		public eM g()
		{
			if (executed)
			{
				return I;
			}
			throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
		}

		/// <summary>
		/// Appends rather than replaces, so a node's list grows across components in the order each
		/// run left its edges.
		/// </summary>
		protected void StorePlanarization(eX sources)
		{
			eR eR = graph.pL();
			while (eR.L)
			{
				eP node = eR.A;
				eM edges = (eM)sources.u(node);
				if (edges == null)
				{
					edges = new eM();
					sources.h(node, edges);
				}
				eD eD2 = node.I();
				while (eD2.L)
				{
					edges.Add(eD2.h);
					((Df)eD2).h();
				}
				eR.h();
			}
		}

		/// <summary>
		/// Each node's edges are sorted by their index in the list recorded for that node.
		/// </summary>
		private void SortEdges(eX cages)
		{
			eR eR = graph.pL();
			while (eR.L)
			{
				eP node = eR.A;
				eM order = (eM)cages.u(node);
				node.c(new EdgeOrderComparer(order));
				eR.h();
			}
		}

		private eM HideAllEdges(zaldaNia.jalsaTro.Algorithms.Graph target)
		{
			eM edges = new eM();
			eD eD = target.pj();
			while (eD.L)
			{
				Dz dz = eD.h;
				edges.Add(dz);
				target.z(dz);
				((Df)eD).h();
			}
			return edges;
		}

		public void K()
		{
		}
	}
}
