/*
 * Runs a full partitioned layout pass on a graph. It temporarily sets the graph's
 * PARTITION_ORIENTATION_DPKEY value and builds a KXr router with a spacing callback. It then feeds
 * a KKs layouter a placer, a refiner and a KKl stage chosen by simpleMode. Simple mode shares one
 * edge map between KKY and KKX; otherwise the router builds a KXu cell graph and fills edge maps
 * that KXT and KXo share with a cell map. After the layout the router may apply its result, every
 * temporary map is released, and the previous orientation is written back.
 */
namespace W
{
    using zaldaNia.jalsaTro.Algorithms;

    internal sealed class Kpv : Hc
    {
        private Kg sourceGroupMap;
        private Kg targetGroupMap;
        /// <summary>
        /// Chooses the branch in Hf and is also passed to the router; false by default.
        /// </summary>
        private bool simpleMode;
        protected short firstStyle;
        protected short secondStyle;
        /// <summary>
        /// Given to KXo only in non-simple mode; a new Kwr by default.
        /// </summary>
        protected KwB costModel;
        private bool firstFlag;
        private bool secondFlag;
        private bool thirdFlag;
        private bool fourthFlag;
        /// <summary>
        /// Null until a(Kpa) sets it; Hf hands it to the layouter as it is.
        /// </summary>
        private Kpa spacing;
        /// <summary>
        /// Written into the graph under PARTITION_ORIENTATION_DPKEY only while Hf runs.
        /// </summary>
        private wM orientation;
        private int gridSize;
        private bool fifthFlag;
        /// <summary>
        /// Passed to KXT only in non-simple mode; 50 by default.
        /// </summary>
        private int limit;
        protected short thirdStyle;
        protected short fourthStyle;
        private short fifthStyle;
        /// <summary>
        /// When true, which is the default, Hf calls router.jR after the layout; it is set through
        /// e(bool).
        /// </summary>
        private bool applyResult;

        public Kpv(wM p)
        {
            this.gridSize = 25;
            this.fifthFlag = true;
            this.limit = 50;
            this.thirdStyle = (short) 1;
            this.fourthStyle = (short) 1;
            this.fifthStyle = (short) 2;
            this.applyResult = true;
            this.costModel = (KwB) new Kwr();
            this.orientation = p;
        }

        public Kpa f()
        {
            return this.spacing;
        }

        public void a(Kpa p)
        {
            this.spacing = p;
        }

        public bool n()
        {
            return this.fourthFlag;
        }

        public void a(bool p)
        {
            this.fourthFlag = p;
        }

        public bool g()
        {
            return this.thirdFlag;
        }

        public void b(bool p)
        {
            this.thirdFlag = p;
        }

        public int o()
        {
            return this.gridSize;
        }

        public void b(int p)
        {
            this.gridSize = p;
        }

        public bool a()
        {
            return this.simpleMode;
        }

        public void c(bool p)
        {
            this.simpleMode = p;
        }

        public short m()
        {
            return this.thirdStyle;
        }

        public void a(short p)
        {
            this.thirdStyle = p;
        }

        public short i()
        {
            return this.firstStyle;
        }

        public void b(short p)
        {
            this.firstStyle = p;
        }

        public short k()
        {
            return this.fourthStyle;
        }

        public void d(short p)
        {
            this.fourthStyle = p;
        }

        public short h()
        {
            return this.secondStyle;
        }

        public void e(short p)
        {
            this.secondStyle = p;
        }

        public short c()
        {
            return this.fifthStyle;
        }

        public void c(short p)
        {
            this.fifthStyle = p;
        }

        public bool j()
        {
            return this.fifthFlag;
        }

        public void f(bool p)
        {
            this.fifthFlag = p;
        }

        public int b()
        {
            return this.limit;
        }

        public void a(int p)
        {
            this.limit = p;
        }

        public KwB d()
        {
            return this.costModel;
        }

        public void a(KwB p)
        {
            this.costModel = p;
        }

        public void g(bool p)
        {
            this.firstFlag = p;
        }

        public void e(bool p)
        {
            this.applyResult = p;
        }

        public void d(bool p)
        {
            this.secondFlag = p;
        }

        public bool HU(sv p)
        {
            return true;
        }

        public void Hf(sv p)
        {
            // Hj has to return a map for this key, because its value for the graph object itself
            // is read at once; the saved value is written back as the last step of Hf.
            Kg orientationMap = p.Hj((object) "PARTITION_ORIENTATION_DPKEY");
            wM previousOrientation = (wM) orientationMap.D(p);
            p.S((object) "PARTITION_ORIENTATION_DPKEY", iH.r(this.orientation));
            new Ko();
            // Per-node data registered under KKl.O and set to 5 for every node before routing;
            // both the key and the map are removed after the layout.
            si nodeData = p.Jh();
            p.S(KKl.O, (Kg) nodeData);
            sc nodes = p.S();
            while (nodes.W)
            {
                nodeData.T(nodes.I, 5);
                nodes.V();
            }
            KXr router = new KXr();
            // The callback merges spacing from the map under Kpd.bsc, so each time the router
            // calls Xj, the edge's spacing is copied or merged onto the parts it passes.
            sp spacingMap = (sp) p.Hj(Kpd.bsc);
            router.r(new Kpv.OJX(this, p, spacingMap));
            router.a(this.simpleMode);
            this.sourceGroupMap = p.Hj(Kpg.V);
            this.targetGroupMap = p.Hj(Kpg.S);
            // Filled by router.G and shared with the placer and refiner; released with OJ near the
            // end.
            si cellMap = p.Jh();
            router.G(p, cellMap, this.sourceGroupMap, this.targetGroupMap, nodeData);
            KKs layouter = new KKs();
            layouter.a(this.gridSize);
            layouter.a(this.spacing);
            sp firstEdgeMap = null;
            sp simpleEdgeMap = null;
            KXu cellGraph = null;
            sp secondEdgeMap = null;
            sp thirdEdgeMap = null;
            KKc placer;
            KKi refiner;
            // Simple branch: a single edge map is shared by KKY and KKX, and KKX also gets the
            // fixed values 100 and 20.
            if (this.simpleMode)
            {
                simpleEdgeMap = p.Jq();
                KKY kky = new KKY();
                kky.a(true);
                kky.a(simpleEdgeMap);
                placer = kky;
                KKX kkx = new KKX();
                kkx.b(simpleEdgeMap);
                kkx.b(100);
                kkx.a(20);
                refiner = kkx;
            }
            else
            {
                // Full branch: the second G overload takes the cell graph, the second and third
                // edge maps and the cell map. KXT and KXo then share these with the first edge map
                // and router.b().
                cellGraph = new KXu(p);
                firstEdgeMap = p.Jq();
                secondEdgeMap = p.Jq();
                thirdEdgeMap = p.Jq();
                router.G(p, cellGraph, secondEdgeMap, cellMap, thirdEdgeMap);
                KXT kxt = new KXT();
                kxt.hb(cellGraph);
                kxt.b(secondEdgeMap);
                kxt.b(true);
                kxt.a(cellMap);
                kxt.e(firstEdgeMap);
                kxt.c(thirdEdgeMap);
                kxt.a(this.fifthFlag);
                kxt.a(router.b());
                kxt.a(this.limit);
                placer = kxt;
                KXo kxo = new KXo();
                kxo.a(this.secondFlag);
                kxo.a(cellGraph);
                kxo.d(secondEdgeMap);
                kxo.a((Kg) firstEdgeMap);
                kxo.a(cellMap);
                kxo.e(thirdEdgeMap);
                kxo.c(router.b());
                kxo.a(this.costModel);
                refiner = kxo;
            }
            // The stage gets the grid size, the first and second styles, fifthStyle as an int, and
            // firstFlag.
            KKl stage = new KKl();
            stage.b(this.firstFlag);
            stage.ae(this.o());
            stage.a(this.firstStyle);
            stage.b(this.secondStyle);
            stage.a((int) this.fifthStyle);
            stage.a(true);
            layouter.a(placer);
            layouter.a(refiner);
            layouter.a((KKH) stage);
            layouter.a((KKJ) new KKo());
            // True only when the graph has a data map registered under wJ.V.
            layouter.a(p.Hj(wJ.V) != null);
            layouter.e(this.thirdFlag);
            // DU is called once every part is set and before Hf(p) runs the layout on p.
            layouter.DU();
            layouter.Hf(p);
            // This step has to come before the cleanup below, because jR still reads cellMap.
            if (this.applyResult)
            {
                router.jR(p, cellMap);
            }
            // Release order: edge maps first (plus cellGraph.t() in the full branch), then
            // cellMap, the router's a call, nodeData's key and map, and finally the saved
            // orientation.
            if (this.simpleMode)
            {
                p.Of(simpleEdgeMap);
            }
            else
            {
                cellGraph.t();
                p.Of(firstEdgeMap);
                p.Of(secondEdgeMap);
                p.Of(thirdEdgeMap);
            }
            p.OJ(cellMap);
            router.a((zaldaNia.jalsaTro.Algorithms.Graph) p);
            p.Op(KKl.O);
            p.OJ(nodeData);
            p.S((object) "PARTITION_ORIENTATION_DPKEY", iH.r(previousOrientation));
        }

        /// <summary>
        /// Writes the lengths of p.k and p.R as two labeled lines through sY.y.
        /// </summary>
        protected void a(zaldaNia.jalsaTro.Algorithms.Graph p)
        {
            sY.y(KlJ.r<object, object>("Node Map Count: ", (object) p.k.Length, 172, '\u00F1'));
            sY.y(string.Concat((object) "Edge Map Count: ", (object) p.R.Length));
        }

        public void a(Kwp p)
        {
        }

        public void A()
        {
        }

        public int l()
        {
            return 0;
        }

        /// <summary>
        /// Router callback bound to one graph and its spacing map; Xj is the only member with a
        /// body.
        /// </summary>
        private sealed class OJX : Kfp
        {
            private readonly sv graph;
            private readonly sp spacingMap;
            private readonly Kpv owner;

            internal OJX(Kpv p, sv q, sp r)
            {
                this.owner = p;
                this.graph = q;
                this.spacingMap = r;
            }

            public void pY(Kz p, Kwo[] q, Kwo[] r)
            {
            }

            /// <summary>
            /// When the edge has a spacing entry, each part without one gets a full copy with O and
            /// C intact, unlike KKp.AssignSpacing, which zeroes inner ends. A part that has an
            /// entry gets S combined through Qf.aI.m, O as well on the first part and C on the
            /// last. A one-part array has both ends combined; an empty array changes nothing.
            /// </summary>
            public void Xj(Kz edge, Kz[] parts)
            {
                Kpa spacing = (Kpa) this.spacingMap.D(edge);
                if (spacing != null)
                {
                    for (int index = 0; index < parts.Length; ++index)
                    {
                        Kz part = parts[index];
                        Kpa partSpacing = (Kpa) this.spacingMap.D(part);
                        if (partSpacing == null)
                        {
                            this.spacingMap.V(part, spacing.B());
                            continue;
                        }
                        double maxS = Qf.aI.m(partSpacing.S, spacing.S, '\u035C', 818);
                        partSpacing.S = maxS;
                        if (index == 0)
                        {
                            double maxO = Qf.aI.m(partSpacing.O, spacing.O, '\u033D', 851);
                            partSpacing.O = maxO;
                        }
                        if (index == parts.Length - 1)
                        {
                            double maxC = Qf.aI.m(partSpacing.C, spacing.C, '\u0005', 107);
                            partSpacing.C = maxC;
                        }
                    }
                }
            }

            public void Xs(Kz[] p, Kz q)
            {
            }

            public void pj(Kz p, Kwo[] q, Kwo[] r)
            {
            }
        }
    }
}
