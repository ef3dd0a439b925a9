/*
 * Finds the centre of a bounds rectangle and hands it to an object obtained for that point. L and
 * W compute the centre, G and U route through U(x, y), which casts T's result to BHG, and H builds
 * BHG instances.
 */
namespace A
{
    class VHG : JHG
    {
        public VHG(double x, double y) : base(x, y) { }

        public override void L(VJ context, XEU bounds)
        {
            // The centre is the origin plus half the extent; for example, S=10 and H=20 give
            // centerX=20.
            double centerX = bounds.S + bounds.H / 2D, centerY = bounds.Q + bounds.L / 2D;
            this.U(context, centerX, centerY);
        }

        public override void W(VJ context, XEU bounds)
        {
            double centerX = bounds.S + bounds.H / 2D, centerY = bounds.Q + bounds.L / 2D;
            this.T(centerX, centerY).H(context);
        }

        public virtual void G(VJ context, double x, double y)
        {
            this.U(x, y).I(context, x, y);
        }

        public virtual void U(VJ context, double x, double y)
        {
            this.U(x, y).K(context, x, y);
        }

        public virtual BHG U(double x, double y)
        {
            // Casting through object throws InvalidCastException unless T returns a BHG.
            return (BHG)(object)this.T(x, y);
        }

        protected override MHG H(double x, double y)
        {
            return new BHG(x, y, aqh, Q);
        }
    }
}
