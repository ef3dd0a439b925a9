/*
 * Runs a timed layout pipeline on one graph: an optional preprocessing step, a required layering
 * step and, unless mode is 3, a postprocessing step. All three steps read and write the same two
 * per-node value maps that Run creates. Callers set the graph and layerer before Run; the
 * preprocessor and mode are optional. Each node's pair of map values is then handed to Run's
 * argument as a DV, and the stage timings are read back through the getters.
 */
namespace B
{
    internal sealed class LayeredLayoutRunner
    {
        private DwS graph;
        private int initTime;
        private aD preprocessor;
        /// <summary>
        /// The default of 3 makes Run skip the postprocessing step.
        /// </summary>
        private int mode = 3;
        private int preprocessTime;
        private DUw layerer;
        private int layeringTime;
        private bool optionEnabled;
        private int postprocessTime;

        public LayeredLayoutRunner() { }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetGraph(DwS g)
        {
            this.graph = g;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetLayerer(DUw g)
        {
            this.layerer = g;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetPreprocessor(aD g)
        {
            this.preprocessor = g;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetMode()
        {
            return this.mode;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetMode(int g)
        {
            this.mode = g;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetOptionEnabled()
        {
            return this.optionEnabled;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetOptionEnabled(bool g)
        {
            this.optionEnabled = g;
        }

        public void Run(wV g)
        {
            DO timer = new DO();
            // The two maps differ only in the first argument. Run reads the map built with 0 as x
            // and the one built with 1 as y when it copies results out.
            DGq xMap = new DGq(0, this.graph);
            DGq yMap = new DGq(1, this.graph);
            // Each stage time is timer.c() cast to int, read before CB() is called again for the
            // next stage.
            this.initTime = (int)timer.c();
            timer.CB();

            if (this.preprocessor != null)
            {
                this.preprocessor.JL(this.graph, xMap, yMap);
                // With no preprocessor set, preprocessTime is not written and keeps any value from
                // an earlier Run.
                this.preprocessTime = (int)timer.c();
                timer.CB();
            }

            this.layerer.Jo(this.graph, xMap, yMap);
            this.layeringTime = (int)timer.c();
            timer.CB();

            if (this.mode != 3)
            {
                DGi postprocessor = new DGi();
                postprocessor.a(this.mode);
                postprocessor.Jo(this.graph, xMap, yMap);
                // With mode 3 this field is not written, so it keeps its earlier value.
                this.postprocessTime = (int)timer.c();
            }

            wU cursor = this.graph.p().OT();

            while (cursor.C)
            {
                wG node = cursor.f;
                int y = yMap.aq(node).k();
                int x = xMap.aq(node).k();
                g.m(node, new DV(x, y));
                cursor.T();
            }

            // X() is called on both maps only after every node's values have been copied out.
            yMap.X();
            xMap.X();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetInitTime()
        {
            return this.initTime;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetPreprocessTime()
        {
            return this.preprocessTime;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetLayeringTime()
        {
            return this.layeringTime;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetPostprocessTime()
        {
            return this.postprocessTime;
        }
    }
}
