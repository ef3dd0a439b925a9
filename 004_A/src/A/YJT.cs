	using System;
	namespace A
	{
		internal class YJT:VDT
		{
			/// <summary>
			/// Built per layout by GridSetup. It stays null before the first setup.
			/// </summary>
			private DHT grid;
			///  The dp key for the node grid data provider.
			/// 
			public static readonly object asa = "NodeGridFeature.DP_KEY_NODE_GRID";
			///  Grid cell size.
			/// 
			private int cellSize;
			private PHT gridListener;
			///  Creates a new NodeGridFeature instance.
			/// 
			public YJT():this(300)
			{
			}
			///  Creates a new NodeGridFeature instance with a custom grid cell size.
			/// 
			public YJT(int cellSize):base()
			{
				this.cellSize = cellSize;
			}
			public override void I(APT handler)
			{
				base.I(handler);
				// register event listeners and data acceptors 
				handler.F(new YJT.GridSetup(this));
				handler.T(new YJT.GridRefresh(this));
				handler.P(new YJT.GridCleanup(this));
			}
			///  Retrieves the grid structure from the given composite node realizer.
			/// 
			///  The composite node realizer that stores the grid.
			/// 
			///  The grid instance.
			/// 
			public static DHT Z(SPT realizer)
			{
				HHX graph = realizer.FX();
				return Z(graph);
			}
			///  Retrieves the grid structure used within the specified graph.
			/// 
			///  The graph that stores the grid.
			/// 
			///  The grid instance.
			/// 
			public static DHT Z(HHX graph)
			{
				// Throws if this feature was not installed, because then no provider is registered
				// under asa.
				ZXX dp = graph.NX(YJT.asa);
				if (dp == null)
				{
					throw new System.InvalidOperationException("No DataProvider containing the grid found." + "Has the feature NodeGridFeature been added to the GenericOrganicLayouter?");
				}
				// The provider ignores its key and returns the current grid.
				return (DHT) dp.J(null);
			}
			///  Creates the grid when the layout starts and registers it with the graph.
			/// 
			private sealed class GridSetup:ZRT
			{
				private sealed class NodeSizeProvider:DHT.BHT
				{
					private readonly LPT context;
					public NodeSizeProvider(LPT context):base()
					{
						this.context = context;
					}
					public double T(PTX node)
					{
						WPT agent = context.U(node);
						if (agent == null)
						{
							// Nodes without an agent take up no space in the grid.
							return 0;
						}
						return agent.NX();
					}
				}
				private sealed class GridDataProvider:IJT
				{
					private readonly YJT.GridSetup owner;
					public GridDataProvider(GridSetup owner):base()
					{
						this.owner = owner;
					}
					public override object J(object key)
					{
						return owner.feature.grid;
					}
				}
				private readonly YJT feature;
				public GridSetup(YJT feature):base()
				{
					this.feature = feature;
				}
				public void QX(JDT snapshot, LPT context)
				{
					// create a new grid and use it for the given graph
					feature.grid = new DHT(feature.cellSize, feature.cellSize, new YJT.GridSetup.NodeSizeProvider(context));
					// Fills the grid with the current nodes before listeners start tracking moves.
					feature.grid.Z(context.FX());
					// register the key so other layouting instances can use this information
					feature.gridListener = new PHT(feature.grid);
					// The graph listener keeps the grid in step with structural changes during
					// layout.
					context.FX().AT(feature.gridListener);
					context.FX().RQ(YJT.asa, new GridDataProvider(this));
					// register events
					context.T(new NodeMoveListener(this));
				}
				private sealed class NodeMoveListener:VET
				{
					private readonly GridSetup owner;
					public NodeMoveListener(GridSetup owner):base()
					{
						this.owner = owner;
					}
					public void T(YET.RET moveEvent)
					{
						// A move is recorded as removal at the old position followed by insertion
						// at the new one. The reverse order would lose the node.
						owner.feature.grid.T(moveEvent.Z().PX(), moveEvent.D(), moveEvent.Q(), moveEvent.T());
						owner.feature.grid.Z(moveEvent.Z().PX(), moveEvent.F(), moveEvent.I(), moveEvent.V());
					}
				}
				
			}
			private sealed class GridRefresh:ZRT
			{
				private readonly YJT feature;
				public GridRefresh(YJT feature):base()
				{
					this.feature = feature;
				}
				public void QX(JDT snapshot, LPT context)
				{
					// Let us start a new session for each layout step
					// forget the data window of the previous step.
					if (feature.grid == null)
						return;
					// Each step starts from a cleared grid that is refilled from the graph, so
					// stale cells do not survive.
					feature.grid.R();
					feature.grid.Z(context.FX());
				}
			}
			private sealed class GridCleanup:ZRT
			{
				private readonly YJT feature;
				public GridCleanup(YJT feature):base()
				{
					this.feature = feature;
				}
				public void QX(JDT snapshot, LPT context)
				{
					// unregister the key from the current graph
					context.FX().ST(feature.gridListener);
					context.FX().YQ(YJT.asa);
				}
			}
		}
	}
