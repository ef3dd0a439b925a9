/*
 * Computes node coordinates for a network in stages. First it builds an x map and a y map (LiD
 * with 0 and 1). An optional preprocessor runs next, then the flow solver fills both maps, and a
 * Lik refiner runs last unless Mode is 3. Each stage's time from LF is stored for the timing
 * properties. Network and FlowSolver must be set before ComputeCoordinates is called; Preprocessor
 * may stay null.
 */
using p;

namespace zaldaNia.Algorithms.Graph.networkflows
{
    internal sealed class NetworkSimplexSolver
    {
        private LyP network;
        private ZA preprocessor;
        private LyO flowSolver;
        private bool isMinCostFlowProblem;
        private int initTime;
        private int preprocessTime;
        private int solveTime;
        private int refineTime;
        /// <summary>
        /// When the mode is 3, ComputeCoordinates skips the refining pass; any other value is
        /// passed to the refiner through a.
        /// </summary>
        private int mode = 3;

        public NetworkSimplexSolver()
        {
        }

        public LyP Network
        {
            set { network = value; }
        }

        public LyO FlowSolver
        {
            set { flowSolver = value; }
        }

        public ZA Preprocessor
        {
            set { preprocessor = value; }
        }

        public int Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public bool IsMinCostFlowProblem
        {
            get { return isMinCostFlowProblem; }
            set { isMinCostFlowProblem = value; }
        }

        public void ComputeCoordinates(ny coordinates)
        {
            LF timer = new LF();
            LiD xValues = new LiD(0, network);
            LiD yValues = new LiD(1, network);
            initTime = (int) timer.c();
            timer.N();

            if (preprocessor != null)
            {
                preprocessor.rL(network, xValues, yValues);
                preprocessTime = (int) timer.c();
                timer.N();
            }

            flowSolver.rv(network, xValues, yValues);
            solveTime = (int) timer.c();
            timer.N();

            // RefineTime is set only inside this branch, so a skipped refinement leaves it at 0 or
            // at the value from an earlier call.
            if (mode != 3)
            {
                Lik refiner = new Lik();
                refiner.a(mode);
                refiner.rv(network, xValues, yValues);
                refineTime = (int) timer.c();
            }

            // Copies each node's final values into coordinates as an Ly, taking x from the first
            // map and y from the second via k.
            for (ng cursor = network.p().gp(); ((LU) cursor).u; cursor.s())
            {
                nD node = cursor.u;
                int y = yValues.sf(node).k();
                int x = xValues.sf(node).k();
                coordinates.n(node, new Ly(x, y));
            }

            // Both maps are needed only until the copy loop above has read them.
            yValues.N();
            xValues.N();
        }

        public int InitTime
        {
            get { return initTime; }
        }

        public int PreprocessTime
        {
            get { return preprocessTime; }
        }

        public int SolveTime
        {
            get { return solveTime; }
        }

        public int RefineTime
        {
            get { return refineTime; }
        }
    }
}
