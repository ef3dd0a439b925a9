/*
 * Public front end that configures a private GVR and hands each layout run to it. Quality and B
 * are forwarded into GVR settings, and the edge descriptor j is passed to GVR before each run. Two
 * labeling flags install the nested jPK translator and switch its edge and node labeling on. jPK
 * places edge labels after its base step. O is the key under which GVR looks up per-edge
 * descriptors.
 */
namespace p
{
    using System;
    public class GVj : Xh
    {
        private GVR layouter;
        private double quality;
        private bool labelingEnabled;
        private bool nodeLabelingEnabled;
        private uy labelTranslator;
        private GVn edgeDescriptor;
        /// <summary>
        /// Copies P, l and A from the fresh layouter so both start alike. Setting J to 1 switches
        /// both GVR quality flags on. An fA with u false is installed as the base O.
        /// </summary>
        public GVj()
        {
            this.layouter = new GVR();
            this.labelTranslator = new jPK();
            ((Xh)(this)).G = false;
            ((Xh)(this)).P = this.layouter.P;
            ((Xh)(this)).l = this.layouter.l;
            ((Xh)(this)).A = this.layouter.A;
            this.J = 1;
            fA b = new fA();
            ((Xh)(this)).O = b;
            b.u = false;
        }
        public virtual bool X
        {
            get
            {
                return this.layouter.e();
            }
            set
            {
                this.layouter.c(value);
            }
        }
        protected virtual GVn E()
        {
            return new GVn();
        }
        /// <summary>
        /// Created lazily by the virtual E on first read, so a subclass can supply its own default;
        /// assigning null throws ArgumentNullException.
        /// </summary>
        public virtual GVn j
        {
            get
            {
                if (this.edgeDescriptor == null)
                {
                    this.edgeDescriptor = this.E();
                }
                return this.edgeDescriptor;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                this.edgeDescriptor = value;
            }
        }
        /// <summary>
        /// Reports node labeling from the installed hR translator. With another translator, it
        /// throws InvalidOperationException if node labeling was requested, and otherwise returns
        /// false.
        /// </summary>
        public virtual bool s
        {
            get
            {
                uy translator = ((Xh)(this)).s;
                if (translator is hR)
                {
                    return ((hR)translator).U;
                }
                if (this.nodeLabelingEnabled)
                {
                    throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
                }
                return false;
            }
            set
            {
                // Reruns the G setter with the current edge flag, so the translator is set up with
                // both flags current.
                this.nodeLabelingEnabled = value;
                this.G = this.labelingEnabled;
            }
        }
        public virtual bool G
        {
            get
            {
                uy translator = ((Xh)(this)).s;
                if (translator is hR)
                {
                    if (!((hR)translator).M)
                    {
                        return false;
                    }
                    // Edge labeling counts only when the translator has both M and R set.
                    return ((hR)translator).R;
                }
                if (this.labelingEnabled)
                {
                    throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
                }
                return false;
            }
            set
            {
                this.labelingEnabled = value;
                // If either flag is on, jPK is installed: its M and R follow edge labeling, its U
                // follows node labeling, and x becomes true. With both flags off, x becomes false
                // and the translator stays in place.
                if (this.labelingEnabled || this.nodeLabelingEnabled)
                {
                    ((Xh)(this)).s = this.labelTranslator;
                    uy translator = ((Xh)(this)).s;
                    if (translator is hR)
                    {
                        ((hR)translator).M = this.labelingEnabled;
                        ((hR)translator).R = this.labelingEnabled;
                        ((hR)translator).U = this.nodeLabelingEnabled;
                    }
                    ((Xh)(this)).x = true;
                }
                else
                {
                    ((Xh)(this)).x = false;
                }
            }
        }
        public virtual double J
        {
            get
            {
                return this.quality;
            }
            set
            {
                // Quality at or above 0.5 turns on GVR's bue, and at or above 0.2 its F; for
                // example, 0.3 gives bue false and F true. Because of the negated comparisons, NaN
                // turns both on.
                this.layouter.b(!(value < 5E-1));
                this.layouter.a(!(value < 2E-1));
                this.quality = value;
            }
        }
        public virtual System.Int32 B
        {
            get
            {
                return this.layouter.b();
            }
            set
            {
                this.layouter.b(value);
            }
        }
        public override uy l
        {
            set
            {
                base.l = value;
            }
        }
        public override bool qW(WO b)
        {
            return this.layouter.qW(b);
        }
        /// <summary>
        /// The descriptor j and translator l are copied into GVR just before the run, so changes
        /// made after construction take effect.
        /// </summary>
        public override void qV(WO b)
        {
            this.layouter.a(this.j);
            this.layouter.l = this.l;
            this.layouter.qV(b);
        }
        public static readonly System.Object O = GVA.S;
        internal sealed class jPK : hR
        {
            public override void ld(WO b)
            {
                // After the base step, if M is set and d is non-null, gathers the labels of every
                // edge whose e flag is set and hands them to An.t with an empty node label list.
                base.ld(b);
                if (this.M && this.d != null)
                {
                    Gd edgeLabels = new Gd();
                    WG cursor = b.Ue();
                    while (((GA)cursor).e)
                    {
                        GZ edge = cursor.e;
                        if (edge.e)
                        {
                            iZ[] labels = b.lJ(edge);
                            for (System.Int32 index = 0; index < labels.Length; index++)
                            {
                                edgeLabels.Add(labels[index]);
                            }
                        }
                        cursor.V();
                    }
                    An placer = new An();
                    placer.t(b, new Gd(), edgeLabels);
                }
            }
            /// <summary>
            /// Accepts every graph.
            /// </summary>
            public override bool lU(WO b)
            {
                return true;
            }
        }
    }
}
