/*
 * Public layout front end that forwards grid size, one option flag and a quality value to an inner
 * KKp core, and checks label flags against the registered label translator. YV pushes the spacing
 * and translator into the core before the core runs. Hf first copies the grid size and a labeling
 * flag into an ro translator. The nested OJg translator, after its base work, gathers the labels
 * of edges whose O is set and runs a no labeler on them.
 */
namespace W
{
    using System;

    public class Kpz : rY
    {
        private KKp core;
        private double quality;
        private bool integratedLabeling;
        private bool considerLabels;
        private Hp labelTranslator;
        /// <summary>
        /// Created lazily by W's getter through M(); once W has been read it is never null, since
        /// the setter rejects null.
        /// </summary>
        private Kpa spacing;

        public virtual bool K
        {
            get
            {
                return this.core.e();
            }
            set
            {
                this.core.c(value);
            }
        }

        /// <summary>
        /// Factory for the spacing W returns on first read, which subclasses can override; the
        /// default gives 15.0 for each value.
        /// </summary>
        protected virtual Kpa M()
        {
            return new Kpa();
        }

        public virtual Kpa W
        {
            get
            {
                if (this.spacing == null)
                    this.spacing = this.M();
                return this.spacing;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                this.spacing = value;
            }
        }

        /// <summary>
        /// With a Tv translator it reads that translator's b flag; without one, reading throws if
        /// considerLabels is set and otherwise returns false. The setter also sets base.c to
        /// integratedLabeling || considerLabels.
        /// </summary>
        public virtual bool j
        {
            get
            {
                Hp h = this.L;
                if (h is Tv)
                    return ((Tv) h).b;
                if (this.considerLabels)
                    throw new InvalidOperationException("No LabelLayoutTranslator registered");
                return false;
            }
            set
            {
                this.considerLabels = value;
                base.c = this.integratedLabeling || this.considerLabels;
            }
        }

        public virtual bool c
        {
            get
            {
                Hp h = this.L;
                if (h is Tv)
                    return ((Tv) h).u && ((Tv) h).X;
                if (this.integratedLabeling)
                    throw new InvalidOperationException("No LabelLayoutTranslator registered");
                return false;
            }
        }

        /// <summary>
        /// Thresholds: a value of at least 0.5 turns on the core's second option and at least 0.2
        /// its first, so 0.3 gives first on and second off, and 0.1 turns both off.
        /// </summary>
        public virtual double k
        {
            get
            {
                return this.quality;
            }
            set
            {
                this.core.b(value >= 0.5);
                this.core.a(value >= 0.2);
                this.quality = value;
            }
        }

        public virtual int I
        {
            get
            {
                return this.core.b();
            }
            set
            {
                this.core.b(value);
            }
        }

        public override Hp d
        {
            set
            {
                base.d = value;
            }
        }

        /// <summary>
        /// Key of the per-edge spacing map that KKp.GetSpacing reads.
        /// </summary>
        public static readonly object Q = (object) KpJ.brs;

        public override bool Yb(sv a)
        {
            return this.core.Yb(a);
        }

        /// <summary>
        /// Reading W here creates the default spacing if none was set; spacing and translator are
        /// pushed before core.YV runs.
        /// </summary>
        public override void YV(sv a)
        {
            this.core.a(this.W);
            this.core.d = this.d;
            this.core.YV(a);
        }

        /// <summary>
        /// Reading j and c here throws InvalidOperationException when labeling is requested without
        /// a Tv translator.
        /// </summary>
        public override void Hf(sv a)
        {
            if (this.d is ro)
            {
                ro target = (ro) this.d;
                target.y = this.I;
                target.a = (double) this.I;
                target.t = this.j || this.c;
            }
            base.Hf(a);
        }

        internal sealed class OJg : Tv
        {
            /// <summary>
            /// Returns after base.Hf when u is false or M is null. Otherwise it collects the labels
            /// of each edge with O set, in edge order, and passes them with an empty KY to no.J.
            /// </summary>
            public override void Hf(sv a)
            {
                base.Hf(a);
                if (this.u)
                {
                    if (this.M == null)
                        return;
                    KY labelList = new KY();
                    sK cursor = a.A();
                    while (cursor.W)
                    {
                        Kz edge = cursor.D;
                        if (edge.O)
                        {
                            np[] labels = a.HT(edge);
                            int index = 0;
                            while (index < labels.Length)
                            {
                                labelList.Add((object) labels[index]);
                                ++index;
                            }
                        }
                        cursor.V();
                    }
                    no labeler = new no();
                    labeler.J(a, new KY(), labelList);
                }
            }

            public override bool HU(sv a)
            {
                return true;
            }
        }
    }
}
