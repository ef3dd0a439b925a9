namespace M
{
    //Class BaC
    // Pulls a node towards a center position.
    
    
    internal class BaC : Baj
    {
        //
        // Fields
        //
        
        //Field BaC.restLength
        
        private double restLength;
        
        //Field BaC.forceConstant
        
        private double forceConstant;
        
        //Field BaC.center
        
        private Bad center;
        
        //
        // Constructors
        //
        
        //Constructor BaC.ctor
        /// <summary>
        /// Create a new instance.
        /// </summary>

        public BaC()
        {
            center = new Bax();
        }
        //
        // Methods
        //
        
        //Method BaC.GetRestLength
        public virtual double a()
        {
            return this.restLength;
        }
        //Method BaC.SetRestLength
        // sets the rest length
        public virtual void b(double value)
        {
            this.restLength = value;
        }
        //Method BaC.GetForceConstant
        public virtual double b()
        {
            return this.forceConstant;
        }
        //Method BaC.SetForceConstant
        public virtual void a(double value)
        {
            this.forceConstant = value;
        }
        //Method BaC.GetCenter
        /// <summary>
        /// Gets the center position of this force model.
        /// </summary>

        public virtual Bad c()
        {
            return this.center;
        }
        //Method BaC.SetCenter
        /// <summary>
        /// Sets the center position of this force model.
        /// </summary>
        /// <param name="value">the center position of this force model</param>

        public virtual void a(Bad value)
        {
            this.center = value;
        }
        //Method BaC.ApplyForces
        /// <summary>
        /// Creates the force that pulls a single node towards the center
        /// once it is not closer to it than the difference of force constant and rest length.
        /// </summary>

        public virtual Bad MM(Baq node, BaM calculation, BaI result)
        {
            Bad npos = node.h0();
            double DiffX = center.ex() - npos.ex();
            double DiffY = center.ez() - npos.ez();
            // Distance is taken in the x-y plane only; z differences are ignored.
            double dist = pI.B(DiffX*DiffX+DiffY*DiffY, '\u0131', 323);
            // Below this radius the node feels no pull, so it is the zone around the center left
            // force-free.
            double cin1 = forceConstant - restLength;
            // A rest length of 0 or less, or a force constant not above it, disables the model
            // entirely.
            if (restLength > 0)
            {
                if (cin1 > 0)
                {
                    if (!(dist < cin1))
                    {
                        // The pull grows linearly past the free zone: with force constant 100,
                        // rest length 20 and distance 120, the free radius is 80 and the strength
                        // 2.
                        double forceBetween = ((dist - cin1)/restLength);
                        // Dividing by the distance normalizes the direction; the free radius is
                        // positive here, so the distance is too.
                        double normDiffX = DiffX/dist*forceBetween;
                        double normDiffY = DiffY/dist*forceBetween;
                        result.ey(normDiffX);
                        result.e0(normDiffY);
                        result.e2(0); // no forces in z
                    }
                }
            }
            // If no force applies, the result is returned unchanged, so callers must pass a
            // cleared vector.
            return result;
        }
    }

    //Class Bat
    /// <summary>
    /// Force directed layout algorithm that runs its force models step by step.
    /// </summary>
    
    
    internal partial class Bat : Iy
    {
        
        //
        // Fields
        //
        
        // models initialized at the start of the layout
        private rI I;

        // node models
        private rI bvq;

        private BBU bvr;

        private BBv bvs;

        // decides when the layout is finished
        private BaW bvt;

        private BBW H;

        // global models
        private rI bvu;

        // edge models
        private rI D;

        // postprocess models
        private rI bvv;

        //Field Bat.omitOptimization
        private bool bvw;

        //Field Bat.force
        protected BaM bvx;

        //Field Bat.fdpInformation
        private Bae bvy;

        //Field Bat.temperature
        private double bvz;

        //Field Bat.threshold
        private double M;

        //Field Bat.inLayout
        private bool bwa;

        // contains all models assigned to this layout algorithm
        private rI L;

        private bool F;
        
        //
        // Constructors
        //
        
        //Constructor Bat.ctor
        /// <summary>
        /// Creates a new layout algorithm instance.
        /// </summary>

        public Bat()
: this(true)
        {
        }
        //
        // Methods
        //

        public virtual bool x()
        {
            return F;
        }

        public virtual void c(bool value)
        {
            F = value;
        }
        
        /// <summary>
        /// adds the default model
        /// </summary>

        protected virtual void i()
        {
            a((BaO) new BaU());
        }
        /// <summary>
        /// adds the default model
        /// </summary>
        protected virtual void N()
        {
            a((BaO) new BBj());
        }




        //M Bat.AddModel
        /// <summary>
        /// adds a new model to the algorithm.
        /// </summary>
        /// <param name="model">the model instance to be added</param>
        public virtual void a(BaO model)
        {
            // The model is bound to this algorithm before being recorded, so it can register
            // itself in the typed model lists.
            model.EE(this);
            L.Add(model);
        }
        //P Bat.Models
        
        public virtual rI ad()
        {
            return Ge.U(L);
        }
        //M Bat.CanApply
        public override bool gc(rH graph)
        {
            return oX(graph);
        }


        // Methods



        //M Bat.CanApply
        public override bool oX(rH graph)
        {
            // Only a graph with at least one node can be laid out.
            return (graph.l != 0);
        }
        //M Bat.DoLayout
        public override void oE(rH graph)
        {
            c(graph);
            try
            {
                // The run starts counting at step 0.
                a(0);
            }
            finally
            {
                // Cleanup runs even if a step throws or the run is aborted, so node positions are
                // merged and caches released.
                EF(graph);
            }
        }
        //M Bat.Start
        protected internal virtual void c(rH graph)
        {
            EB(graph);
            // Layout information must exist before the force calculation, which is built from it.
            bvy = b(graph);
            bvx = Z();
            // Initialization models run before the model arrays are handed over and global models
            // run, so they can request caches first.
            U();
            O();
            C();
        }
        //M Bat.doSteps
        protected internal virtual int a(int step)
        {
            bwa = true;
            while (!(oE()))
            {
                // Checked at the start of every step so an abort request ends the loop before more
                // work is done.
                zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.x();
                EJ(step);
                // Models run after progress is reported for this step, and postprocess models run
                // after them.
                H.Ec(bvx);
                Q();
                oX();
                step++;
            }
            return step;
        }
        //M Bat.End
        protected internal virtual void EF(rH graph)
        {
            // Edge models run once after the loop, before positions are merged into the graph.
            Y();
            V();
            // Layout information is released last because merging positions still reads its
            // caches.
            d(graph);
            // Flag is cleared only after cleanup, so it stays true while final models run.
            bwa = false;
        }
        //M Bat.cleanUpFDPInformation
        protected virtual void d(rH graph)
        {
            // Passing the graph lets the information reject disposal against a different graph.
            bvy.W(graph);
            bvy = (Bae) (null);
        }
        //M Bat.stepDone
        protected virtual void EJ(int step)
        {
            // Reports the step number first, then the relative progress from the finish criterion.
            bvx.Xn(step);
            bvx.Xn(bvt.EX(bvx));
        }
        //M Bat.afterStepDone
        protected virtual void oX()
        {
        }
        // runs the postprocess models
        private void Q()
        {
            int index = 0;
            while (index < bvv.l)
            {
                Ban model = (Ban) (bvv.B(index));
                model.Fy(bvx, bvy);
                index++;
            }
        }
        // runs the edge models
        private void Y()
        {
            int index = 0;
            while (index < D.l)
            {
                Ban model = (Ban) (D.B(index));
                model.Fy(bvx, bvy);
                index++;
            }
        }
        // runs the global models
        private void C()
        {
            int index = 0;
            while (index < bvu.l)
            {
                Ban model = (Ban) (bvu.B(index));
                model.Fy(bvx, bvy);
                index++;
            }
        }
        
        //M Bat.isFinished
        protected virtual bool oE()
        {
            return bvt.EP(bvx);
        }
        //M Bat.initializeModelsArray
        protected virtual void O()
        {
            H.Ev(bvq);
            H.Ez(bvr);
            H.Er(bvs);
            H.on();
        }
        protected virtual void EB(rH graph)
        {
            if (F)
            {
                // Graph preparation runs only when the flag is set; the default constructor passes
                // true.
                Sn.S(graph);
            }
        }



        //P Bat.Model
        // returns the given model
        
        public virtual BaM t()
        {
            return bvx;
        }
        //P Bat.Model
        internal virtual BaM T()
        {
            return bvx;
        }
        internal virtual void a(BaM value)
        {
            bvx = value;
        }
        
        
        
        //M Bat.mergeLayout
        // moves the nodes to their calculated locations
        
        protected virtual void V()
        {
            bvy.N();
        }
        //M Bat.CreateFDPLayoutInformation
        /// <summary>
        /// creates the fdp layout information for the given graph.
        /// </summary>
        /// <param name="graph">the graph for which the fdp layout information should be created</param>
        /// <returns>a layout information instance for graph.</returns>
        /// <remarks>This method allows users to create different information instances.
        /// </remarks>

        public virtual Bae b(rH graph)
        {
            // Overridable so subclasses can supply their own layout information.
            return new Bae(graph);
        }
        //M Bat.initializeModels
        /// <summary>
        /// Call all models and let them initialize
        /// themselves. They get the chance to request data
        /// cachnes for nodes and edges.
        /// </summary>

        protected virtual void U()
        {
            int index = 0;
            while (index < I.l)
            {
                Ban model = (Ban) (I.B(index));
                model.Fy(bvx, bvy);
                index++;
            }
        }
        //M Bat.createFDPForceCalculation
        // creates a new, initialised force calculation instance
        protected virtual BaM Z()
        {
            // The calculation reads the layout information, so this runs after it is created.
            return new BaM(bvy, this, bvw);
        }
        
        //P Bat.Temperature
        
        public virtual double q()
        {
            return bvz;
        }

        //P Bat.Temperature
        public virtual void c(double value)
        {
            bvz = value;
        }
        
        
        //P Bat.Threshold
        
        public virtual double y()
        {
            return M;
        }

        //P Bat.Threshold
        public virtual void b(double value)
        {
            M = value;
        }

        //P Bat.OmitOptimization
        
        public virtual bool ae()
        {
            return bvw;
        }

        //P Bat.OmitOptimization
        public virtual void d(bool value)
        {
            bvw = value;
        }

        // Properties/Models

        //M Bat.AddNodeModel
        /// <summary>
        /// adds a new node force model instance to this algorithm. This model instance will only work on nodes
        /// </summary>
        /// <param name="model">the node force model instance</param>
        public virtual void a(Baj model)
        {
            bvq.Add(model);
        }
        //M Bat.NodeModels
        /// <summary>
        /// gets all nodel models assigned to this algorithm instance
        /// </summary>
        /// <returns>returns a readonly enumerator of all node models assigned to this algorithm</returns>
        /// <seealso>
        ///     <ManualLink>OverviewSpringRepulsion</ManualLink>
        /// </seealso>
        
        public virtual rI ab()
        {
            return Ge.U(bvq);
        }

        //M Bat.RemoveNodeModel
        /// <summary>
        /// removes the given node model instance from the internal array. The model won't work on nodes anymore
        /// </summary>
        /// <param name="model">the node model instance</param>
        public virtual void b(Baj model)
        {
            int index = bvq.IndexOf(model);
            if (index >= 0)
            {
                bvq.Remove(index);
            }
        }
        //M Bat.AddGlobalModel
        /// <summary>
        /// adds a new global model to this algorithm
        /// </summary>
        /// <param name="model">the global model instance</param>
        public virtual void G(Ban model)
        {
            bvu.Add(model);
        }
        //M Bat.RemoveGlobalModel
        /// <summary>
        /// removes the given global model from the internal array. This
        /// model won't work further.
        /// </summary>
        /// <param name="model">the global model instance</param>
        public virtual void a(Ban model)
        {
            int index = bvu.IndexOf(model);
            if (index >= 0)
            {
                bvu.Remove(index);
            }
        }
        //M Bat.GlobalModels
        /// <summary>
        ///  gets all global models for this model instance
        /// </summary>
        /// <returns>a readonly enumerator of all global model instances.</returns>
        /// <seealso>
        ///     <ManualLink>OverviewSpringRepulsion</ManualLink>
        /// </seealso>
        
        public virtual rI al()
        {
            return Ge.U(bvu);
        }
        //M Bat.AddEdgeModel
        /// <summary>
        /// adds a new edge model to this layout algorithm
        /// </summary>
        /// <param name="model">the edge model instance</param>
        public virtual void K(Ban model)
        {
            D.Add(model);
        }
        //M Bat.RemoveEdgeModel
        /// <summary>
        /// removes the given edge model instance from the internal array. The instance won't work anymore on the
        /// edges.
        /// </summary>
        /// <param name="model">the edge model instance</param>
        public virtual void EF(Ban model)
        {
            int index = D.IndexOf(model);
            if (index >= 0)
            {
                D.Remove(index);
            }
        }
        //M Bat.EdgeModels
        /// <summary>
        /// gets all edge models assigned to this algorithm instance
        /// </summary>
        /// <returns>returns a readonly enumerator of all edge models assigned to this algorithm</returns>
        /// <seealso>
        ///     <ManualLink>OverviewSpringRepulsion</ManualLink>
        /// </seealso>
        
        public virtual rI u()
        {
            return Ge.U(D);
        }
        //M Bat.addPostprocessModel
        public virtual void c(Ban model)
        {
            bvv.Add(model);
        }
        //M Bat.RemovePostprocessModel
        public virtual void EB(Ban model)
        {
            int index = bvv.IndexOf(model);
            if (index >= 0)
            {
                bvv.Remove(index);
            }
        }
        //M Bat.GetPostprocessModels
        public virtual rI ag()
        {
            return Ge.U(bvv);
        }

        //P Bat.IsInLayout()
        // returns if the algorithm is currently calculating a new layout
        
        public virtual bool r()
        {
            return bwa;
        }
        
        //P Bat.FDPLayoutInformation
        // returns the layout information - only valid when the
        // layout is calculating
        
        public virtual BBp ac()
        {
            // Null outside a run, since cleanup clears the reference.
            return bvy;
        }
        //P Bat.FDPLayoutInformation
        
        public virtual Bae ah()
        {
            return bvy;
        }
        internal virtual BBv pb()
        {
            return bvs;
        }
        internal virtual void a(BBv value)
        {
            bvs = value;
        }
        
        public virtual BaW aj()
        {
            return bvt;
        }
        public virtual void a(BaW value)
        {
            bvt = value;
        }
        internal virtual BBW pp()
        {
            return H;
        }
        internal virtual void a(BBW value)
        {
            H = value;
        }
        internal virtual BBU pi()
        {
            return bvr;
        }
        internal virtual void a(BBU value)
        {
            bvr = value;
        }
        // More Methods ...

        //M Bat.addModel
        // adds a new model to the models array
        public virtual void b(Ban model)
        {
            I.Add(model);
        }

        //M Bat.removeModel
        public virtual void d(Ban model)
        {
            int index = I.IndexOf(model);
            if (index >= 0)
            {
                I.Remove(index);
            }
        }
        
        
        public static readonly object R = Brj.bzw;
    }
    
    
    
    //Class Bav
    // Decides when the layout calculation is finished and reports
    // how far the calculation has progressed. The calculation stops
    // when the step limit or the time limit is reached or when the
    // layout information falls below the given thresholds.
    
    
    internal sealed class Bav : BaW
    {
        
        //
        // Fields
        //
        
        protected double averageThreshold;
        
        protected double deviationThreshold;
        
        // smoothed progress value
        
        private double progress;
        
        //Field Bav.maximumSteps
        
        protected int maximumSteps = 2147483647;
        
        //Field Bav.maximumTime
        
        protected long maximumTime = 30000L;
        
        //
        // Constructors
        //
        
        //Constructor Bav.ctor
        /// <summary>
        /// creates a new instance
        /// </summary>

        public Bav()
: this(0.03, 0.02)
        {
            // Maximum time of 30000 is taken as 30 seconds, matching the calculation's elapsed
            // time.
            this.maximumTime = 30000L; /* 30 sec */
        }

        public Bav(double averageThreshold, double deviationThreshold)
        {
            this.averageThreshold = averageThreshold;
            this.deviationThreshold = deviationThreshold;
        }
        //
        // Methods
        //
        
        // gets the threshold for the average value
        
        public double d()
        {
            return averageThreshold;
        }
        // sets the threshold for the average value
        public void a(double value)
        {
            averageThreshold = value;
        }
        // gets the threshold for the deviation
        public double a()
        {
            return deviationThreshold;
        }
        // sets the threshold for the deviation
        public void b(double value)
        {
            deviationThreshold = value;
        }
        //Method Bav.GetMaximumSteps
        public int b()
        {
            return maximumSteps;
        }
        //Method Bav.SetMaximumSteps
        public void a(int value)
        {
            if (value == 0)
            {
                // A step limit of 0 means unlimited and is stored as the largest int.
                maximumSteps = 2147483647; /* Integer.MAX_VALUE */
            }
            else
            {
                maximumSteps = value;
            }
        }
        //Method Bav.GetMaximumTime
        public long c()
        {
            return maximumTime;
        }
        //Method Bav.SetMaximumTime
        public void a(long value)
        {
            if (value == 0)
            {
                // A time limit of 0 means unlimited.
                maximumTime = long.MaxValue;
            }
            else
            {
                maximumTime = value;
            }
        }

        //Method Bav.GetRelativeStepDone
        public double EX(BaM calculation)
        {
            if (EP(calculation))
            {
                return 1D;
            }
            // A step count below 1 marks a fresh run, so smoothed progress from an earlier run is
            // discarded.
            if (calculation.c() < 1)
            {
                progress = 0D;
            }
            double f = 1D - averageThreshold;
            BBp info = calculation.d();
            // Each term maps a statistic to a fraction of the way from 1 to its threshold: with an
            // average threshold of 0.03 and average weight 0.515, the first term is 0.5.
            double b = (1D - info.dp())/f;
            double g = 1D - (averageThreshold + deviationThreshold);
            double c = (1D - (info.dp() + info.df()))/g;
            double h = 1D - deviationThreshold;
            double d = (1D - info.df())/h;
            // Weighted 40 / 50 / 10 blend of the three terms, squared so progress rises slowly at
            // first.
            double relativeStepDone = b*0.4D + 0.5*c + 0.1D*d;
            relativeStepDone *= relativeStepDone;
            double stepsDone = 0D;
            // Step-based progress only counts under a finite step limit; the default unlimited
            // value leaves it 0.
            if (maximumSteps > 0 && maximumSteps < int.MaxValue)
            {
                stepsDone = ((double) calculation.c()/(double) maximumSteps);
            }
            double done = rF.ur.ux.M(relativeStepDone, stepsDone, 839, '\u0315');
            double timeDONE = 0D;
            // Time-based progress only counts under a finite time limit.
            if (maximumTime > 0L && maximumTime < long.MaxValue)
            {
                timeDONE = (double) calculation.a()/(double) maximumTime;
            }
            done = rF.ur.ux.M(done, timeDONE, 459, '\u0199');
            // Exponential smoothing keeps 60% of the previous value so reported progress does not
            // jump between steps.
            progress = progress * 0.6 + done * 0.4;
            done = progress;
            if (done < 0D)
            {
                done = 0D;
            }
            if (done > 1D)
            {
                // Values above 1 are capped just below 1, since exactly 1 is returned only when
                // finished.
                done = 0.9999999;
            }
            return done;
        }
        
        //Method Bav.IsFinished
        public bool EP(BaM calculation)
        {
            // Fewer than 2 nodes, exceeded time or reached step limit all end the run at once.
            if (calculation.d().@do().l >= 2 && calculation.a() <= maximumTime && calculation.c() < maximumSteps)
            {
                // Otherwise both the average weight and its deviation must drop below their
                // thresholds to finish.
                if (!(calculation.d().dp() < averageThreshold))
                {
                    return false;
                }
                return calculation.d().df() < deviationThreshold;
            }
            return true;
        }
    }
}
