/*
 * Forwards each call to a new FeY built from the stored context, so no FeY instance is reused
 * across calls.
 */
namespace l
{
    internal sealed class ItemOperationForwarder
    {
        private FJb context;

        public ItemOperationForwarder(FJb context) { this.context = context; }

        public void Apply(uW item) { FeY worker = new FeY(context); worker.Q(item); }

        public int Compute(uW item) { FeY worker = new FeY(context); return worker.a(item); }

        public void ApplyAt(int position, uW item) { FeY worker = new FeY(context); worker.s(position, item); }

        /// <summary>
        /// Same as ApplyAt with position -1; FeY.s alone decides what -1 means.
        /// </summary>
        public void ApplyAtDefault(uW item) { this.ApplyAt(-1, item); }
    }
}
