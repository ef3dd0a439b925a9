/*
 * Runs a layout through an OG stage: the layouter given to the constructor, a new jP by default,
 * becomes the stage's H through o, and Ok runs this object's own H first when it is set, then the
 * stage.
 */
namespace S
{
    public class Dqw : Kz
    {
        private OG stage;

        public Dqw() : this(new jP())
        {
        }

        public Dqw(Rq layouter)
        {
            stage = new OG();
            o = layouter;
        }

        /// <summary>
        /// Needs a graph, an inherited H that is null or accepts it, and a layouter in o.
        /// </summary>
        public override bool Om(KX kx)
        {
            if (kx != null)
            {
                if (H == null || H.Om(kx))
                {
                    return o != null;
                }
            }
            return false;
        }

        public override void Ok(KX kx)
        {
            Rq core = H;
            if (core != null)
            {
                core.Ok(kx);
            }
            stage.Ok(kx);
        }

        public virtual CR p
        {
            get;
            set;
        }

        public virtual Rq o
        {
            get
            {
                return ((Kz)stage).H;
            }
            set
            {
                ((Kz)stage).H = value;
            }
        }
    }
}
