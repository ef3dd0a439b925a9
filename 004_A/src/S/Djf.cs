using System;
using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// <summary>
	/// A helper class that is used to simplify the calculation of flow.
	/// </summary>
    internal sealed partial class Djf : DjO
    {
        /**
         * The super-source, which hooks all the nodes.
         */
        private eP superSource;
        /**
         * The super-sink, which hooks all the nodes.
         */
        private eP superSink;
        /**
         * The additional data of the copy edges.
         */
        private eL edgeInfos;


        /**
         * Constructor.
         */
        public Djf(DuL l) : base(l)
        {
            // The edge data map is created before Q runs, and the super nodes are added after it,
            // so they have no original node.
            edgeInfos = I.pb();
            Q();
            superSource = I.W();
            superSink = I.W();
            s = new eM();
        }

        /**
         * Removes the super nodes and releases the maps.
         */
        public override void dd()
        {
            // Temporary edges are removed before the super nodes and maps are released, so none of
            // them is left in the copy.
            RemoveTemporaryEdges();
            I.X(superSource);
            I.X(superSink);
            I.DQ(edgeInfos);
            base.dd();
        }

        /**
         * Calculate the flow from the source to the sink node.
         */
        public eM Q(eP s, eP t)
        {
            eM edgeList = null;
            // Every query removes the edges of the previous query first, so only one source and
            // sink pair is ever wired at a time.
            RemoveTemporaryEdges();
            ConnectSuperNodes(s, t);
            edgeList = OK.i(I, superSource, superSink, true, OK.P(I));
            return edgeList;
        }

        /**
         * Calculate the flow from the source to the sink node.
         */
        public double H(eP s, eP t, eM sourceList, eM weightList)
        {
            RemoveTemporaryEdges();
            ConnectSuperNodes(s, t);
            double[] capacity = OK.P(I);

            eD i;
            for (i = sourceList.c(); i.L; ((Df)i).h())
            {
                Dz k = i.h;
                Dz n2 = r(k);
                // Copies of the given edges get zero capacity, which keeps them out of the
                // computed flow and route.
                capacity[n2.h] = 0;
            }
            Dz[] pf = new Dz[I.A];
            double minCostCirculation = OK.V(I, superSource, superSink, true, capacity, pf);
            // The edges on the route from superSource to superSink that OK.J returns from the
            // predecessor array are appended to weightList.
            weightList.p((KL)OK.J(superSource, superSink, pf));
            return minCostCirculation;
        }

        /**
         * Calculate the flow from the source to the sink node.
         */
        public double dA(Dz s, eM weightList)
        {
            // The edges from cmp.P(s) are the ones blocked below, and the route is computed from
            // the source to the target of s.
            eM sourceList = cmp.P(s);
            RemoveTemporaryEdges();

            ConnectSuperNodes(s.c, s.J);
            double[] capacity = OK.P(I);

            eD i;
            for (i = sourceList.c(); i.L; ((Df)i).h())
            {
                Dz k = i.h;
                Dz n2 = r(k);
                capacity[n2.h] = 0;
            }
            Dz[] pf = new Dz[I.A];
            double minCostCirculation = OK.V(I, superSource, superSink, true, capacity, pf);
            weightList.p((KL)OK.J(superSource, superSink, pf));
            return minCostCirculation;
        }

        /**
         * Connects the given nodes with the super source and the super sink.
         */
        private void ConnectSuperNodes(eP s, eP t)
        {
            // Temporary edges run from the super source into the copies of the nodes found through
            // s, and from those found through t into the super sink, with types 0 and 1.
            eD nIte = cmp.Cz(s).c();
            while (nIte.L)
            { //edges to super source
                Dz se = nIte.h;
                Dz sc = I.Q(superSource, Gp(cmp.D(se)));
                dA(sc, 0);
                AddTemporaryEdge(sc);
                ((Df)nIte).h();
            }

            nIte = cmp.Cz(t).c();
            while (nIte.L)
            { //edges to super sink
                Dz se = nIte.h;
                Dz sc = I.Q(Gp(cmp.D(se)), superSink);
                dA(sc, 1);
                AddTemporaryEdge(sc);
                ((Df)nIte).h();
            }

            DRb ds = o.a(s);
            DRb nt = o.a(t);
            // Walking up from s and from t stops at their common element from Dus.D, so only the
            // levels below it are hooked with types 3 and 4.
            DRb deSe = Dus.D(ds, nt);
            for (ds = ds.iv(); ds != deSe; ds = ds.iv())
            {
                dA(((DRz)ds).a(), 3);
            }

            for (nt = nt.iv(); nt != deSe; nt = nt.iv())
            {
                dA(((DRz)nt).a(), 4);
            }
        }

        /**
         * Connects a node with the super source or sink source.
         */
        public void dA(eP cr, int source)
        {
            eM map = cmp.ye(cr);
            eD nIte;
            for (nIte = map.c(); nIte.L; ((Df)nIte).h())
            {
                Dz e = nIte.h;
                DRG sn = cmp.D(e);
                eP deSn = Gp(sn);
                Dz so = cmp.Cz(e);
                // When the edge found for e starts at cr itself, its partner from cmp.H is used,
                // so the far node is never cr.
                if (so.c == cr)
                {
                    so = cmp.H(so);
                }
                DRG se = cmp.D(so);
                eP st = Gp(se);

                Dz sco;

                // Type 3 points the new edge toward the far node and any other type points it
                // back, and the edge records cr as its cluster node.
                if (source == 3)
                {
                    sco = I.Q(deSn, st);
                    dA(sco, cr);
                    dA(sco, 3);
                    AddTemporaryEdge(sco);
                }
                else
                {
                    sco = I.Q(st, deSn);
                    dA(sco, cr);
                    dA(sco, 4);
                    AddTemporaryEdge(sco);
                }
            } // for
        }

        /**
         * Removes the temporary edges from the copy graph.
         */
        private void RemoveTemporaryEdges()
        {
            eD d = s.c();
            while (d.L)
            {
                // The edge may already be gone, for example when a node replacement deleted it, so
                // its presence is checked before it is removed.
                if (I.OR(d.h))
                {
                    I.H(d.h);
                }
                ((Df)d).h();
            }
            s.Clear();
        }

        private void AddTemporaryEdge(Dz e)
        {
            s.Add(e);
        }

        /**
         * Replaces the copy of the given node by copies of the given nodes.
         */
		public void dA(DRG node, DRG[] newNodes) {
			eP cr = Gp(node);
			eD nIn = node.Q();
			while (nIn.L) {
				Dz sn = nIn.h;
				Dz sn2 = cmp.H(sn);
				Dz v = r(sn);
				Dz v2 = r(sn2);
				// Both directed copies of each adjacent edge are deleted first, checking that they
				// still exist, and then the old node copy.
				if (I.OR(v)) {
					I.H(v);
				}
				if (I.OR(v2)) {
					I.H(v2);
				}
				((Df)nIn).h();
			}

			I.X(cr);

			for (int i = 0; i < newNodes.Length; i++) {
				DRG e = newNodes[i];
				eP cr2 = I.W();
				dA(e, cr2);
			}

			// The array is indexed by the original edge index; it stops the paired edge from being
			// added a second time when the other new node also lists it.
			bool[] handled = new bool[p.T];
			for (int i = 0; i < newNodes.Length; i++) {
				DRG n = newNodes[i];
				eP an = Gp(n);
				for (nIn = n.Q(); nIn.L; ((Df)nIn).h()) {
					Dz se = nIn.h;
					Dz se2 = cmp.H(se);
					DRG sa = cmp.D(se2);
					eP other = Gp(sa);
					if (handled[se.h]) {
						continue;
					}
					//build new edges..
					Dz sI = I.Q(an, other);
					dA(se, sI);
					handled[se.h] = true;
					Dz sI2 = I.Q(other, an);
					dA(se2, sI2);
					handled[se2.h] = true;
				}
			}
		}

        /**
         * Sets the type of the given copy edge.
         */
        public void dA(Dz e, int n)
        {
            GetEdgeInfo(e).Type = n;
        }

        /**
         * Gets the type of the given copy edge; copies of original edges have type 2.
         */
        public int D(Dz e)
        {
            // Copies of original edges always report type 2, whatever type was stored for them.
            if (Q(e) != null)
            {
                return 2;
            }
            return GetEdgeInfo(e).Type;
        }

        /**
         * Sets the cluster node for the cluster graph functionality.
         */
        public void dA(Dz e, eP n)
        {
            GetEdgeInfo(e).Cluster = n;
        }

        /**
         * Gets the cluster node for the cluster graph functionality.
         */
        public eP K(Dz e)
        {
            return GetEdgeInfo(e).Cluster;
        }

        /**
         * Gets the original edge of the given copy edge.
         */
        public Dz n(Dz e)
        {
            return Q(e);
        }

        private EdgeInfo GetEdgeInfo(Dz e)
        {
            // Edge data is created on the first access, so the getters return 0 and null for edges
            // that were never set.
            EdgeInfo ei = (EdgeInfo)edgeInfos.u(e);
            if (ei == null)
            {
                ei = CreateEdgeInfo();
                edgeInfos.h(e, ei);
            }
            return ei;
        }

        private EdgeInfo CreateEdgeInfo()
        {
            return new EdgeInfo();
        }

        /**
         * The simple edge info.
         */
        private sealed class EdgeInfo
        {
            internal int Type;
            internal eP Cluster;
        }
    }
}
