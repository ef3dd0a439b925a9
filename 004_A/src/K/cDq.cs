/*
 * Each call builds a fresh cVD from the shared context and hands the input to it, so no worker
 * state carries over between calls.
 */
namespace k
{
    internal sealed class cDq
    {
        private cjz context;

        public cDq(cjz context)
        {
            this.context = context;
        }

        public void m(Mz input)
        {
            cVD worker = new cVD(context);
            worker.R(input);
        }

        public int G(Mz input)
        {
            cVD worker = new cVD(context);
            return worker.a(input);
        }

        public void AT(int index, Mz input)
        {
            cVD worker = new cVD(context);
            worker.i(index, input);
        }

        public void H(Mz input)
        {
            // Same as AT with index -1; how cVD.i treats that index is decided there.
            AT(-1, input);
        }
    }
}
