namespace l {
    internal class Fgp : FgW {

        /**
         * The orthogonal representation.
         */
        protected FWF ortho;
        /**
         * Representation graph.
         */
        protected uM orthoGraph;
        private FgK sizes;
        private short compactor;
        /**
         * cost to be passed to compactor
         */
        protected short cost;
        private bool compactSizes;
        private FWu layoutStatistician;
        private bool failSafeCompaction;

        /// <summary>
        /// Key string for the border data provider. Its text must stay exactly as it is for lookups
        /// to match.
        /// </summary>
        public static readonly object t = "y.layout.orthogonal.kandinsky.KanCompactor.BORDER_DPKEY";
        protected int turningCost = 3;
        protected int segmentShift = 50;
        public Fgp() {
            sizes = new FWJ();
        }
        /**
         * Sets the orthogonal representation to work on.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void ad(FWF g) {
            orthoGraph = (uM)g.p();
            ortho = g;
        }
        /**
         * Returns if compaction is a failsafe process.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool a() {
            return failSafeCompaction;
        }
        /**
         * Sets if compaction is a failsafe process.
         *
         * @param failSafe <code>true</code> if compaction should be failsafe.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(bool failSafe) {
            failSafeCompaction = failSafe;
        }
        /**
         * Sets the segment shift. Defaults to 50.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void ae(int p) {
            segmentShift = p;
        }
        /**
         * Sets the layout statistician.
         *
         * @param statistician  layout statistician
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void af(FWu p) {
            layoutStatistician = p;
        }
        /**
         * Returns the type of the compactor.
         *
         * @return the type of the compactor.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual short d() {
            return compactor;
        }
        /**
         * Sets the type of the compactor.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(short c) {
            compactor = c;
        }
        /**
         * Sets the cost function that selects the compaction strategy.
         * @param cf the cost function constant
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void b(short cf) {
            cost = cf;
        }
        /**
         * Gets the turning cost. Defaults to 3.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int b() {
            return turningCost;
        }
        /**
         * Sets the turning cost. Defaults to 3.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(int tc) {
            turningCost = tc;
        }
        /**
         * Specifies whether node sizes should be compacted.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void b(bool c) {
            compactSizes = c;
        }
        /**
         * Sets the node size handler used for different sized nodes.
         * @param f the node size handler
         */
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(FgK f) {
            this.sizes = f;
        }
        /**
         * Performs the compaction.
         */
        public virtual void eG() {
            ut.I(this, 1, "------->>> Entering Compaction Phase");
            Fl timer = new Fl();
            ut.I(this, 2, "-----> Introduce dummy nodes for labels");
            ut.I(this, 2, "-----> Split nodes");
            // The splitter reads the compactor type and the segment shift when it is constructed,
            // so both setters must be called before this method.
            FWY splitter = new FWY(ortho, compactor, segmentShift);
            // This is a static setting, so it also affects every other splitter instance.
            FWY.a(compactSizes);
            splitter.b(a());
            splitter.Q();
            layoutStatistician.I = (int)timer.c();
            timer.s();
            ut.I(this, 2, "-----> Do compaction");
            FWc compaction = new FWc();
            compaction.a(c());
            // Compaction runs on the splitter's split representation, not on the original one.
            compaction.a((FWF)splitter.g());
            uc gridX = splitter.g().p().OK();

            Ft use = splitter.h();

            // Only the default size handler is given the splitter's node list.
            if (sizes is FWJ) {
                ((FWJ)sizes).a(use);
            }
            compaction.a(sizes);
            compaction.a(turningCost);
            compaction.a(gridX);

            // collect additional times in statistics
            layoutStatistician.M = (int)timer.c();
            timer.s();

            // Grid coordinates are transferred back to the original graph before the grid map is
            // released.
            splitter.X(gridX, orthoGraph);
            splitter.g().p().ww(gridX);

            // collect additional statistics
            layoutStatistician.H = (int)timer.c();
            layoutStatistician.w = splitter.l();
            layoutStatistician.Y = splitter.m();
            layoutStatistician.cge = splitter.k();
            layoutStatistician.X = compaction.c();
            layoutStatistician.A = compaction.e();
            layoutStatistician.B = compaction.f();
            layoutStatistician.N = compaction.a();
            ut.I(this, 3, "-> Total running time of compaction Phase: " + timer);
            ut.I(this, 1, "<<<------- Leaving Compaction Phase");
        }
        /// <summary>
        /// Maps the cost constant to a compaction strategy: 0, 1 and 2 are supported. For any other
        /// value this logs an error and returns null.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected virtual FWA c() {
            switch (cost) {
            case 1:
                return new FWt();
            case 0:
                return new FWi();
            default:
                break;
            case 2:
                return new FWe();
            }
            ut.f("Unknown Compactor !");
            return null;
        }
    }
}
