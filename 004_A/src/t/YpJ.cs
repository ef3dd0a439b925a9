/*
 * Runs a layout over the graph from graphInfo in up to three stages on two YNi axes, 0 and 1. It
 * then copies each node's two axis values into a position map and records how long each step took.
 * The a overloads set the inputs, and a(fA) needs graphInfo and mainStage set first. preStage is
 * optional, and the post stage runs only when postStageMode is not 3.
 */
namespace T {
    sealed class YpJ {
        private Yps graphInfo;
        private ZU preStage;
        private Ypm mainStage;
        private bool flag;
        private int setupTime, preStageTime, mainStageTime, postStageTime;
        /// <summary>
        /// 3 skips the post stage in a(fA); any other value is passed on to YNc.
        /// </summary>
        private int postStageMode = 3;


        public YpJ () {

        }

        public void a(Yps value) {
            this.graphInfo = value;
        }

        public void a(Ypm value) {
            this.mainStage = value;
        }

        public void a(ZU value) {
            this.preStage = value;
        }

        public int d() {
            return this.postStageMode;
        }

        public void a(int value) {
            this.postStageMode = value;
        }

        public bool b() {
            return this.flag;
        }

        public void a(bool value) {
            this.flag = value;
        }

        /// <summary>
        /// Each timer.c() reading is stored and then followed by timer.i(), so each time covers
        /// only the stage just run. A skipped stage leaves its field at its earlier value, which is
        /// 0 on a new instance.
        /// </summary>
        public void a(fA positions) {
            Ys timer = new Ys();
            YNi xAxis = new YNi(0, graphInfo);
            YNi yAxis = new YNi(1, graphInfo);
            this.setupTime = (int)timer.c();
            timer.i();
            if (this.preStage != null) {
                this.preStage.xK(this.graphInfo, xAxis, yAxis);
                this.preStageTime = (int)timer.c();
                timer.i();
            }
            this.mainStage.xR(this.graphInfo, xAxis, yAxis);
            this.mainStageTime = (int)timer.c();
            timer.i();
            if (this.postStageMode != 3)
            {
                YNc postStage = new YNc();
                postStage.a(this.postStageMode);
                postStage.xR(this.graphInfo, xAxis, yAxis);
                this.postStageTime = (int)timer.c();
            }
            for (fN nodes = this.graphInfo.p().xG(); nodes.X; nodes.v())
            {
                fU node = nodes.T;
                int yValue = yAxis.yx(node).k();
                int xValue = xAxis.yx(node).k();
                // Axis 0 gives x and axis 1 gives y; both are written as doubles for every node of
                // the graph.
                positions.U(node, new Yp((double)xValue, (double)yValue));
            }
            yAxis.V();
            xAxis.V();
        }

        public int c() {
            return this.setupTime;
        }

        public int e() {
            return this.preStageTime;
        }

        public int f() {
            return this.mainStageTime;
        }

        public int a() {
            return this.postStageTime;
        }
    }
}
