/*
 * Implements the control and force parts of an iterative three-coordinate layout. eBC decides when
 * iteration is done and how far along it is, combining a progress threshold, a change threshold,
 * an iteration cap and a time cap. eBC reads elapsed time by casting the state's p() to eBh. eBh
 * runs the steps and installs an eBC when constructed; it consults that criterion in MO to pause
 * or stop, throttles CPU use in continuous mode, and can instead run in caller-driven time slices
 * through eMy. eBF maps one quality value onto eBC's thresholds. The eIX classes each add one
 * force term per node, and eBQ/eBg sum per-node groups of them.
 */
using K;
namespace K {
    internal class eBC : eIL {
        protected double I;
        protected double bwn;
        public eBC() : this(0.05, 0.03) {
        }
        protected int v = int.MaxValue;
        protected long D = long.MaxValue;
        public eBC(double progressThreshold, double changeThreshold) {
            I = progressThreshold;
            bwn = changeThreshold;
        }
        public virtual double e() {
            return I;
        }
        public virtual void c(double value) {
            I = value;
        }
        public virtual double b() {
            return bwn;
        }
        public virtual void d(double value) {
            bwn = value;
        }
        public virtual int c() {
            return v;
        }
        /// <summary>
        /// Zero is taken as "no limit" and stored as int.MaxValue, so gA and gf both skip the
        /// iteration cap.
        /// </summary>
        public virtual void a(int value) {
            if (value == 0) {
                v = int.MaxValue;
                return;
            }
            v = value;
        }
        public virtual long d() {
            return D;
        }
        /// <summary>
        /// Same rule for the time cap: zero becomes long.MaxValue, which the checks in gA and gf
        /// treat as unlimited.
        /// </summary>
        public virtual void a(long value) {
            if (value == 0L) {
                D = long.MaxValue;
                return;
            }
            D = value;
        }
        /// <summary>
        /// Returns 1 only when gf reports done, and otherwise the largest of three ratios, clamped
        /// to [0, 0.9999999]. Example with I = 0.05 and dp() = 0.525: range 0.95, progress = 1 -
        /// 0.475 / 0.95 = 0.5. With v = 200 and c() = 150, the iteration ratio 0.75 wins. Capping
        /// at 0.9999999 keeps an unfinished run from looking complete.
        /// </summary>
        public virtual double gA(eIU state) {
            if (!gf(state)) {
                double range = 1 - I;
                // Linear in dp(): progress is 0 when dp() = 1 and 1 when dp() = I, and it goes
                // above 1 (then clamped) once dp() drops below I.
                double progress = 1 - ((state.d().dp()) - I) / range;
                double iterationRatio = 0;
                if (v > 0 && v < int.MaxValue) {
                    iterationRatio = (double)state.c() / (double)v;
                }
                double result = System.Math.Max(progress, iterationRatio);
                double timeRatio = 0;
                if (D > 0L && D < long.MaxValue) {
                    // Requires state.p() to be an eBh; XX() is the time since that runner's last
                    // resume.
                    timeRatio = (double) ((eBh) state.p()).XX() / (double) D;
                }
                result = System.Math.Max(result, timeRatio);
                if (result < 0) {
                    result = 0;
                }
                if (result > 1) {
                    result = 0.9999999;
                }
                return result;
            } else {
                return 1;
            }
        }
        public virtual bool gf(eIU state) {
            if (((zaldaNia.jalsaTro.Algorithms.Graph) state.d().@do()).A < 2) {
                return true;
            }
            return ((eBh) state.p()).XX() > D || state.c() >= v || (state.d().dp() < I && state.d().df() < bwn);
        }
    }
    /// <summary>
    /// Step runner with two modes. In continuous mode (default), MA throttles each step and MO
    /// blocks on pauseLock when the criterion is met, until K() resumes it. In non-continuous mode,
    /// set by eMy, MO returns true to end the current slice when the time budget runs out or the
    /// criterion is met. stateLock guards cancelled/stopRequested/busy/idle; pauseLock guards
    /// paused.
    /// </summary>
    internal sealed class eBh : eID {
        private bool cancelled;
        private long runTime;
        private long sleepTime;
        private long runStart;
        private bool paused;
        private bool running;
        private readonly object pauseLock;
        private long lastResume;
        private eeR accessor;
        private bool idle;
        private bool busy;
        private bool stopRequested;
        private readonly object stateLock;
        private long startTime;
        private long timeBudget;
        private int stepsSinceCheck;
        private long lastCheckTime;
        public eBh() : this(true) {
        }
        private double runRatio = 0.9;
        private bool continuous = true;
        private long checkInterval = 1;
        public eBh(bool flag) : base(flag) {
            pauseLock = new object();
            accessor = new eBR();
            stateLock = new object();
            eIL criterion = new eBC();
            base.a(criterion);
        }
        /// <summary>
        /// Clears cancelled before running unless a stop was already requested. In that case the
        /// run is skipped entirely, so U() before MI prevents any work.
        /// </summary>
        public override void MI(CQ graph) {
            lastResume = Bv.K();
            lock(stateLock) {
                if (stopRequested) {
                    return;
                }
            }
            a(false);
            runTime = 0L;
            sleepTime = 0L;
            StartRunClock();
            base.MI(graph);
            return ;
        }
        /// <summary>
        /// busy/idle are flipped under stateLock and reset in finally, so Xg's wait loop is woken
        /// by PulseAll even if base.rc throws.
        /// </summary>
        public override void rc(CQ graph) {
            lastResume = Bv.K();
            lock(stateLock) {
                if (stopRequested) {
                    busy = false;
                    idle = true;
                    System.Threading.Monitor.PulseAll(stateLock);
                    return;
                }
                busy = true;
                idle = false;
            }
            try {
                base.rc(graph);
            }
             finally {
                lock(stateLock) {
                    busy = false;
                    idle = true;
                    System.Threading.Monitor.PulseAll(stateLock);
                }
            }
            return ;
        }
        /// <summary>
        /// Sleeps only while the sleep share is below 1 - runRatio. Example with runRatio 0.9:
        /// runTime 900, sleepTime 0 gives 900 * 0.1 = 90 &gt; 0, so it sleeps. runTime 900,
        /// sleepTime 100 gives 1000 * 0.1 = 100, not &gt; 100, so it skips. Sleep time is added in
        /// finally even when the wait is interrupted.
        /// </summary>
        private void Throttle() {
            if ((runTime + sleepTime) * (1 - runRatio) > sleepTime) {
                long start = Bv.K();
                try {
                    Bv.HA(50);
                }
                 catch (System.Exception) {
                    zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.G();
                }
                 finally {
                    sleepTime += Bv.K() - start;
                }
            }
        }
        /// <summary>
        /// Returns true to stop stepping. The checks run in a fixed order: cancellation wins first,
        /// and accessor states Xr/Xh force continuation before any time or criterion test. A met
        /// criterion then either ends the slice (non-continuous) or parks the thread.
        /// </summary>
        protected override bool MO() {
            if (i()) {
                return true;
            }
            if (accessor.Xr()) {
                return false;
            }
            if (accessor.Xh()) {
                return false;
            }
            if (!e() && IsTimeUp()) {
                return true;
            }
            if (!aj().gf(t())) {
                return false;
            }
            // In non-continuous mode the runner is marked paused without blocking. IsTimeUp then
            // treats it as out of time until K() clears the flag.
            if (!e()) {
                paused = true;
                return true;
            }
            // The loop re-checks paused so spurious wakeups keep waiting. Only K() (directly or
            // via U) clears it.
            lock(pauseLock) {
                paused = true;
                while (paused) {
                    try {
                        System.Threading.Monitor.Wait(pauseLock);
                    }
                     catch (System.Exception) {
                        zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.G();
                    }
                }
            }
            // After resuming, a cancel issued by U() ends the run instead of restarting the run
            // clock.
            if (i()) {
                return true;
            }
            StartRunClock();
            return false;
        }
        /// <summary>
        /// Reads the clock only every checkInterval + 1 steps, counted by MA, so the cost of asking
        /// for the time is spread across steps.
        /// </summary>
        private bool IsTimeUp() {
            if (f()) {
                return true;
            }
            if (stepsSinceCheck > checkInterval) {
                long deadline = startTime + timeBudget;
                long now = Bv.K();
                UpdateCheckInterval(now, deadline);
                stepsSinceCheck = 0;
                lastCheckTime = now;
                return now >= deadline;
            }
            return false;
        }
        /// <summary>
        /// Sets the next interval to the steps expected to fill the remaining time. Example: 10
        /// steps over 50 units give stepDuration 5; remaining 200 gives checkInterval 41. The
        /// result is at least 1, and stepsSinceCheck must exceed it, so the divisor here is never
        /// zero.
        /// </summary>
        private void UpdateCheckInterval(long now, long deadline) {
            if (f() == false) {
                long stepDuration = (now - lastCheckTime) / stepsSinceCheck;
                long remaining = deadline - now;
                if (stepDuration > 0 && remaining > 0L) {
                    checkInterval = remaining / stepDuration + 1L;
                }
            }
            return ;
        }
        protected override void gv(int step) {
            base.gv(step);
            if (accessor.Xr()) {
                accessor.bX(J);
                by();
            }
            if (accessor.Xh()) {
                accessor.bc(J);
            }
        }
        /// <summary>
        /// Resumes a runner parked in MO and records the resume point that XX() measures from,
        /// which restarts eBC's time cap.
        /// </summary>
        public void K() {
            lock(pauseLock) {
                if (paused) {
                    paused = false;
                    System.Threading.Monitor.PulseAll(pauseLock);
                }
            }
            lastResume = Bv.K();
        }
        /// <summary>
        /// In continuous mode the run clock is stopped across base.MA and Throttle, so neither is
        /// counted as run time in the throttle ratio. Otherwise MA only counts steps for IsTimeUp.
        /// </summary>
        protected override void MA() {
            if (e()) {
                StopRunClock();
                base.MA();
                Throttle();
                StartRunClock();
            } else {
                stepsSinceCheck++;
            }
        }
        private void StopRunClock() {
            runTime += Bv.K() - runStart;
            running = false;
        }
        private void StartRunClock() {
            runStart = Bv.K();
            running = true;
        }
        public eeR h() {
            return accessor;
        }
        public void a(eeR value) {
            accessor = value;
        }
        public void a(eeW value) {
            accessor.bM(value);
        }
        public bool n() {
            return running;
        }
        /// <summary>
        /// Sets both stop flags, then resumes a paused runner so a thread waiting in MO wakes, sees
        /// cancelled and returns true.
        /// </summary>
        public void U() {
            lock(stateLock) {
                stopRequested = true;
                cancelled = true;
            }
            if (f()) {
                this.K();
            }
        }
        /// <summary>
        /// Blocks until rc has finished its current call. Interruptions of the wait are swallowed
        /// and the wait repeats.
        /// </summary>
        public void Xg() {
            U();
            lock(stateLock) {
                while (busy && !idle) {
                    try {
                        System.Threading.Monitor.Wait(stateLock);
                    }
                     catch (System.Exception) {
                    }
                }
            }
        }
        public double m() {
            return runRatio;
        }
        public void a(double value) {
            runRatio = value;
        }
        /// <summary>
        /// Under stateLock, like i(), so a value set here is seen by MO on another thread.
        /// </summary>
        internal void a(bool value) {
            lock(stateLock) {
                cancelled = value;
            }
        }
        public bool i() {
            bool result;
            lock(stateLock) {
                result = cancelled;
            }
            return result;
        }
        public bool f() {
            bool result;
            lock(pauseLock) {
                result = paused;
            }
            return result;
        }
        public long k() {
            return lastResume;
        }
        internal long XX() {
            return Bv.K() - lastResume;
        }
        public bool e() {
            return continuous;
        }
        public void b(bool value) {
            continuous = value;
        }
        /// <summary>
        /// Maps a graph item to its layout node through the accessor. Returns null when no layout
        /// ah() exists yet.
        /// </summary>
        public eIR a(object item) {
            eIa layout = ah();
            if (layout == null) {
                return null;
            }
            return h().MS(layout, item);
        }
        /// <summary>
        /// Falls back to the graph's own D(node) when no layout node exists. Any exception there
        /// yields null rather than propagating.
        /// </summary>
        public eQ a(BW node) {
            eIR layoutNode = a((object) node);
            if (layoutNode == null) {
                try {
                    return ((CQ) node.S).D(node);
                }
                 catch (System.Exception) {
                    return null;
                }
            }
            eIp position = layoutNode.h0();
            return new eQ(position.ex(), position.ez());
        }
        /// <summary>
        /// Returns a slice-driven handle. H() is called before returning, so the runner is already
        /// non-continuous and prepared.
        /// </summary>
        public eCI.eUL a(CQ graph) {
            eMy runner = new eMy(this, graph);
            runner.H();
            return runner;
        }
        /// <summary>
        /// Time-slice driver: step persists between bS calls, so each call resumes where the last
        /// slice stopped.
        /// </summary>
        private sealed class eMy : eCI.eUL {
            private readonly CQ graph;
            private int step;
            private readonly eBh owner;
            public eMy(eBh owner, CQ graph) {
                this.owner = owner;
                this.graph = graph;
            }
            public void H() {
                owner.b(false);
                owner.c(graph);
                step = 0;
            }
            /// <summary>
            /// Budget and check baseline are set before stepping, since IsTimeUp and
            /// UpdateCheckInterval compute the deadline and step duration from them.
            /// </summary>
            public void bS(long duration) {
                owner.timeBudget = duration;
                owner.startTime = Bv.K();
                owner.lastCheckTime = owner.startTime;
                step = ((eID) owner).a(step);
            }
            /// <summary>
            /// Stops the runner first, then calls gW on the graph.
            /// </summary>
            public void XM() {
                owner.U();
                owner.gW(graph);
            }
        }
    }
    /// <summary>
    /// Criterion driven by a single quality value. The constructor removes the time cap and applies
    /// quality 1.
    /// </summary>
    internal sealed class eBF : eBC {
        private double quality;
        public eBF() {
            a(long.MaxValue);
            b(1);
        }
        public double a() {
            return quality;
        }
        public void b(double value) {
            quality = value;
            ApplyQuality(value);
        }
        /// <summary>
        /// Linear map: quality 0 gives I = 0.5 and bwn = 0.2, and quality 1 gives 0.02 for both.
        /// For 0.5: I = 0.5 - 0.48 * 0.5 = 0.26 and bwn = 0.2 - 0.18 * 0.5 = 0.11. Higher quality
        /// therefore means stricter thresholds and more iterations.
        /// </summary>
        private void ApplyQuality(double value) {
            double progressLow = 0.02;
            double progressHigh = 0.5;
            double progressRange = progressHigh - progressLow;
            c(progressHigh - progressRange * value);
            double changeLow = 0.02;
            double changeHigh = 0.2;
            double changeRange = changeHigh - changeLow;
            d(changeHigh - changeRange * value);
        }
    }
    /// <summary>
    /// Sums the force of every part MP returns for a node.
    /// </summary>
    internal abstract class eBQ : eIX {
        private eIW scratch;
        protected abstract BX MP(eIR p0, eIU p1);
        /// <summary>
        /// One scratch buffer is reused for all parts and reset before each, so each part's
        /// contribution is added to force once without carrying over earlier values.
        /// </summary>
        public virtual eIp rr(eIR node, eIU state, eIW force) {
            BX parts = MP(node, state);
            if (parts != null && !parts.B) {
                for (int index = 0; index < parts.w; index++) {
                    eIX part = (eIX) parts.v(index);
                    scratch.MI();
                    force.gg(part.rr(node, state, scratch));
                }
            }
            return force;
        }
        public eBQ() {
            scratch = new eIZ();
        }
    }
    internal abstract class eBg : eBQ {
        protected abstract Bg bE(CQ graph);
        /// <summary>
        /// Groups are looked up by node.h8() in the map bE builds. A missing map or entry gives
        /// Cv.m instead of null.
        /// </summary>
        protected override BX MP(eIR node, eIU state) {
            CQ graph = state.d().@do();
            Bg map = bE(graph);
            if (map == null) {
                return Cv.m;
            }
            BX parts = (BX) map.H(node.h8());
            if (parts == null) {
                return Cv.m;
            }
            return parts;
        }
        protected eBg() {
        }
    }
    /// <summary>
    /// Force along the third coordinate only: the node's e1 value, negated and scaled by
    /// eek.j(state.h(), exponent).
    /// </summary>
    internal class eBM : eIX {
        public virtual eIp rr(eIR node, eIU state, eIW force) {
            eIp position = node.h0();
            force.e2(-(position.e1()) * eek.j(state.h(), exponent));
            return force;
        }
        public virtual int b() {
            return exponent;
        }
        public virtual void a(int value) {
            exponent = value;
        }
        private int exponent = 1;
        public eBM() {
        }
        public sealed class eMk : eBM {
            public double a() {
                return weight;
            }
            public void a(double value) {
                weight = value;
            }
            /// <summary>
            /// Adds the base term first, then applies gE(weight) only to nodes whose hw() is true.
            /// </summary>
            public override eIp rr(eIR node, eIU state, eIW force) {
                base.rr(node, state, force);
                if (node.hw()) {
                    force.gE(weight);
                }
                return force;
            }
            private double weight = 1;
            public eMk() {
            }
        }
    }
    /// <summary>
    /// Writes three values from state.j().K(-1, 1) into force, one per coordinate.
    /// </summary>
    internal sealed class eBU : eIX {
        public eIp rr(eIR node, eIU state, eIW force) {
            force.rW(state.j().K(-1, 1), state.j().K(-1, 1), state.j().K(-1, 1));
            return force;
        }
        public eBU() {
        }
    }
    internal sealed class eBa : eIX {
        public int a() {
            return exponent;
        }
        public void a(int value) {
            exponent = value;
        }
        /// <summary>
        /// Edge attraction: force is reset with MI(), then each non-loop edge adds a pull toward
        /// the neighbour. With exponent 2, offset (3, 4, 0), distance 5 and length 10: factor 5 /
        /// 100 = 0.05, giving (0.15, 0.2, 0).
        /// </summary>
        public eIp rr(eIR node, eIU state, eIW force) {
            BW source = node.h8();
            eIp position = node.h0();
            force.MI();
            Ba edges = source.Fu();
            while (edges.b) {
                BM edge = edges.t;
                BW opposite = edge.D(source);
                if (opposite != source) {
                    eeS layout = state.d();
                    eIR other = layout.gN(opposite);
                    double length = layout.gM(edge).am();
                    eIp otherPosition = other.h0();
                    double dx = otherPosition.ex() - position.ex();
                    double dy = otherPosition.ez() - position.ez();
                    double dz = otherPosition.e1() - position.e1();
                    double distance = eCR.eaO.G(dx * dx + dy * dy + dz * dz, '˨', 640);
                    // Neighbours closer than 0.001 contribute nothing, and a zero edge length is
                    // raised to 0.001 so the divisions below stay finite.
                    if (distance >= 0.001) {
                        if (length == 0) {
                            length = 0.001;
                        }
                        double factor;
                        switch (exponent) {
                            case 1:
                                factor = 1 / length;
                                break;
                            case 2:
                                factor = distance / (length * length);
                                break;
                            default:
                                factor = eek.j(distance / length, exponent) / distance;
                                break;
                        }
                        force.rP(dx * factor, dy * factor, dz * factor);
                    }
                }
                edges.Q();
            }
            return force;
        }
        private int exponent = 1;
        public eBa() {
        }
    }
    internal sealed class eBt : eIX {
        public int a() {
            return exponent;
        }
        public void a(int value) {
            exponent = value;
        }
        /// <summary>
        /// Repulsion from every other node whose hx() is false. The offset points away from the
        /// other node, and the result is accumulated into force without resetting it first.
        /// </summary>
        public eIp rr(eIR node, eIU state, eIW force) {
            BW source = node.h8();
            eIp position = node.h0();
            eeS layout = state.d();
            double radius = node.ia();
            Bp nodes = layout.@do().vS();
            while (nodes.b) {
                BW current = nodes.m;
                if (current != source) {
                    eIR other = layout.gN(current);
                    if (!other.hx()) {
                        eIp otherPosition = other.h0();
                        double dx = position.ex() - otherPosition.ex();
                        double dy = position.ez() - otherPosition.ez();
                        double dz = position.e1() - otherPosition.e1();
                        double distance = eCR.eaO.G(dx * dx + dy * dy + dz * dz, 'ű', 281);
                        if (distance != 0) {
                            double otherRadius = other.ia();
                            // Gap is the distance minus both radii, passed through OO.o with 0.001
                            // as a bound.
                            double gap = OO.o(distance - (radius + otherRadius), 0.001, 931, 1005);
                            double ideal = state.b();
                            double factor;
                            // Example with exponent 2, ideal 10, gap 5, distance 8: factor 100 /
                            // (25 * 8) = 0.5, so the offset is halved and pushes away.
                            switch (exponent) {
                                case 1:
                                    factor = ideal / (gap * distance);
                                    break;
                                case 2:
                                    factor = ideal * ideal / (gap * gap * distance);
                                    break;
                                default:
                                    factor = eek.j(ideal / gap, exponent) / distance;
                                    break;
                            }
                            force.rP(dx * factor, dy * factor, dz * factor);
                        }
                    }
                }
                nodes.Q();
            }
            return force;
        }
        private int exponent = 2;
        public eBt() {
        }
    }
    internal sealed class eBp : eIX {
        /// <summary>
        /// Delegates to MY on the layout's dj() point with the node position, writing into force.
        /// </summary>
        public eIp rr(eIR node, eIU state, eIW force) {
            eIp center = state.d().dj();
            center.MY(node.h0(), force);
            return force;
        }
        public eBp() {
        }
    }
    /// <summary>
    /// Casts item to BW for nodes and BM for edges, so passing the wrong kind throws
    /// InvalidCastException.
    /// </summary>
    internal sealed class eBR : eeD {
        public override eIa.egW MS(eIa layout, object item) {
            return layout.gr((BW) item);
        }
        public override eIa.egD Md(eIa layout, object item) {
            return layout.gr((BM) item);
        }
        public eBR() {
        }
    }
    internal sealed class eBW : eeO {
        private double factor;
        internal eBW() : this(100.0) {
        }
        internal eBW(double value) {
            factor = value;
        }
        public double a() {
            return factor;
        }
        public void a(double value) {
            factor = value;
        }
        /// <summary>
        /// No force when h6() is 0, h9() is 1, the magnitude is 0 or h7() reports eu(). Otherwise
        /// force takes the h7 direction, Mf() is applied, and it is scaled by (1 - h9) * magnitude
        /// * factor before being handed to node.b. Example: h9 0.25, magnitude 2, factor 100 gives
        /// 150.
        /// </summary>
        public void rv(eIa.egW node, eIU state, eIW force) {
            if (node.h6() == 0) {
                return ;
            }
            if (node.h9() == 1) {
                return ;
            }
            double magnitude = eCR.eaO.G(node.h6(), '̀', 808);
            if (magnitude != 0) {
                eIp direction = node.h7();
                if (direction.eu()) {
                    return ;
                }
                force.rW(direction.ex(), direction.ez(), direction.e1());
                force.Mf();
                force.gE((1 - node.h9()) * magnitude * factor);
                node.b(force);
            }
        }
    }
}
