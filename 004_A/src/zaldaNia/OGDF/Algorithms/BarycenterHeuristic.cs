namespace zaldaNia.OGDF.Algorithms
{
	/// Crossing minimization on a layered graph.
	internal sealed class BarycenterHeuristic
	{

		/// Default number of runs.
		private const int DEFAULT_RUNS = 3;

		LayeredGraph _graph;
		GreedySwitchHeuristic _greedy;
		LayeredGraphSweep _sweep;

		bool _greedySwitch = false; // apply greedy switch after sweeps

		int _initTime; // runtime of initialization phase
		int _greedyTime; //  runtime of Greedy Switch heuristic
		int _sweepTime; // runtime of sweep
		int _runTime; // runtime of the additional layer by layer sweeps

		int _runs   = DEFAULT_RUNS; // maximal number of runs


		/// Constructor
		public BarycenterHeuristic()
		{
		}

		/// Sets the layered graph to work on.
		public LayeredGraph LayeredGraph
		{
			set { _graph = value; }
		}

		/// Sets the layered graph sweep algorithm.
		public LayeredGraphSweep Sweep
		{
			set { _sweep = value; }
		}

		/// Sets the greedy switch algorithm that runs before the sweep.
		public GreedySwitchHeuristic GreedyHeuristic
		{
			set { _greedy = value; }
		}

		/// The number of runs.
		public int Runs
		{
			get { return _runs; }
			set { _runs = value; }
		}

		/// Whether Greedy Switch shall be applied after sweeps
		public bool GreedySwitch
		{
			get { return _greedySwitch; }
			set { _greedySwitch = value; }
		}

		/// Runtime of the initialization phase.
		public int InitTime
		{
			get { return _initTime; }
		}

		/// Runtime of the Greedy Switch heuristic.
		public int GreedyTime
		{
			get { return _greedyTime; }
		}

		/// Runtime of the sweep.
		public int SweepTime
		{
			get { return _sweepTime; }
		}

		/// Runtime of the additional layer by layer sweeps.
		public int RunTime
		{
			get { return _runTime; }
		}

		/// Runs the heuristic and stores for each node its position and layer in \a positions.
		public void basicCrossMin(DataMap positions)
		{
			ElapsedTimer timer = new ElapsedTimer();
			// Both maps are built before any phase runs, so their setup cost is counted as
			// initialization time.
			LayerPositionMap xPositions = new LayerPositionMap(0, _graph);
			LayerPositionMap layers = new LayerPositionMap(1, _graph);
			_initTime = (int) timer.elapsed();
			timer.restart();
			// The greedy pre-pass is optional; when it is absent, GreedyTime keeps the value from
			// any earlier call.
			if (_greedy != null)
			{
				_greedy.call(_graph, xPositions, layers);
				_greedyTime = (int) timer.elapsed();
				timer.restart();
			}
			// The sweep is required and starts from the orderings left by the greedy pre-pass, if
			// one ran.
			_sweep.call(_graph, xPositions, layers);
			_sweepTime = (int) timer.elapsed();
			timer.restart();
			// Extra layer-by-layer passes run only when Runs differs from the default of 3.
			// Otherwise RunTime is not updated.
			if (_runs != DEFAULT_RUNS)
			{
				LayerByLayerSweep layerByLayerSweep = new LayerByLayerSweep();
				layerByLayerSweep.setRuns(_runs);
				layerByLayerSweep.call(_graph, xPositions, layers);
				_runTime = (int) timer.elapsed();
			}
			// Each node's position becomes X and its layer becomes Y. For example, position 2 on
			// layer 5 gives point (2, 5).
			for (NodeCursor nc = _graph.getGraph().nodes(); nc.ok(); nc.next())
			{
				Node v = nc.node();
				int layer = layers.get(v).intValue();
				int position = xPositions.get(v).intValue();
				positions.set(v, new DoublePoint(position, layer));
			}
			// The maps are only needed during this call, so they are released once their values
			// have been copied into positions.
			layers.dispose();
			xPositions.dispose();
		}
	}
}
