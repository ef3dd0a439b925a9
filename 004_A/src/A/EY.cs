#region Using directives

using System;

#endregion


namespace A{
	///<summary>
	/// Assigns the nodes of a graph to layers by means of a layer assignment that works on layer objects.
	/// The resulting layer index of each node is written to the given map.
	///</summary>
	internal class DAY : GUX
	{
		private FUX filler;

		public DAY(FUX filler)
		{
			if(filler == null)
			{
				throw new System.ArgumentNullException();
			}
			this.filler = filler;
		}


		/// <summary>
		/// assigns the layers and stores the layer index of every node in the given map
		/// </summary>
		/// <param name="graph"></param>
		/// <param name="layerMap"></param>
		/// <param name="collectedEdges"></param>
		/// <returns>the number of layers</returns>
		public virtual int XT(TTX graph, QXX layerMap, VRX collectedEdges)
		{
			// Data is created for every node before the layer assignment runs, because the layers
			// look up a node's data through the provider when a node is appended.
			QXX nodeData = GZW.U();
			YXX edgeData = GZW.H();

			XFX provider = new KAY(nodeData, edgeData);

			// create the data for all nodes
			NXX nodeCursor = graph.PY();
			while(nodeCursor.D)
			{
				FYX node = nodeCursor.GX;
				VNX data = new QAY(null, null, null);
				nodeData.Z(node, data);
				nodeCursor.V();
			}

			YFX layers = new MAY(provider);
			// The exchangeable assignment fills the layer list; afterwards every node of a layer
			// has its layer and position set in its data.
			this.filler.GT(graph, layers, provider);

			// store the layer index of every node
			for(int i = 0; i < layers.L(); i++)
			{
				WFX layer = layers.H(i);
				NXX cursor = layer.T.EY();
				while(cursor.D)
				{
					FYX node = cursor.GX;
					layerMap.V(node, i);
					cursor.V();
				}
			}

			// The edge list is cleared first, so afterwards it holds only the edges removed by
			// this call.
			collectedEdges.Clear();
			CRX edgeCursor = graph.TY();
			while(edgeCursor.D)
			{
				IRX edge = edgeCursor.SX;
				// An edge whose layer index at D is greater than at V points against the layer
				// order; it is taken out of the graph and kept in the edge list.
				if(layerMap.K(edge.D) > layerMap.K(edge.V))
				{
					graph.DX(edge);
					collectedEdges.I(edge);
				}
				edgeCursor.V();
			}

			// The count is read after the layer indices are stored, so each stored index lies in 0
			// to count - 1.
			return layers.L();
		}

		/// <summary>
		/// property accessor - the layer assignment
		/// </summary>
		public virtual FUX R()
		{
			return filler;
		}

		/// <summary>
		/// property accessor - the layer assignment
		/// </summary>
		public virtual void R(FUX filler)
		{
			if(filler == null)
			{
				// A null assignment is refused here just as in the constructor, so the layer
				// assignment is never null.
				throw new System.ArgumentException("null");
			}
			this.filler = filler;
		}

		/// <summary>
		/// inner class: base implementation of the node data
		/// </summary>
		internal abstract class IAY : TAY
		{
			internal WFX layer;
			internal int position;
			internal readonly FFX data;
			internal PPX descriptor;
			internal FYX node;

			public abstract XAX YX
			{
				get;
			}

			internal IAY(FFX data, PPX descriptor)
			{
				this.data = data;
				this.descriptor = descriptor;
			}

			public virtual BNX.CAX G
			{
				get
				{
					return BNX.CAX.R;
				}
			}

			public PPX L
			{
				get
				{
					return descriptor;
				}
			}

			public FFX F
			{
				get
				{
					return data;
				}
			}

			public virtual IRX P
			{
				get
				{
					throw new System.NotSupportedException();
				}
			}

			public virtual void R(IRX edge)
			{
				throw new System.NotSupportedException();
			}

			public virtual FYX T
			{
				get
				{
					throw new System.NotSupportedException();
				}
			}

			public virtual void R(FYX node)
			{
				throw new System.NotSupportedException();
			}

			public virtual int I
			{
				get
				{
					// This reads the layer's index, which renumbers the layers if the list is
					// dirty; it requires that a layer has already been set.
					return layer.P;
				}
			}

			public virtual FYX Q
			{
				get
				{
					return null;
				}
			}

			public virtual int K
			{
				get
				{
					return position;
				}
			}

			public virtual void WX(WFX layer)
			{
				this.layer = layer;
			}

			public virtual void UX(int position)
			{
				this.position = position;
			}

			public virtual YFX Z
			{
				get
				{
					return null;
				}
			}

			public virtual object M
			{
				get
				{
					return null;
				}
			}

			public virtual FYX D
			{
				get
				{
					return node;
				}
			}

			public virtual void SX(FYX node)
			{
				this.node = node;
			}

			public virtual ZXX V
			{
				get
				{
					return null;
				}
			}

			public virtual ZXX OX(IRX edge)
			{
				throw new System.NotSupportedException();
			}

			public virtual void GX(ZXX cell)
			{
				throw new System.NotSupportedException();
			}

			public virtual int J()
			{
				return 0;
			}

			public virtual QD RX(int side)
			{
				return null;
			}

			public virtual QD XX(int side, TIX layout)
			{
				throw new System.NotSupportedException();
			}

			public virtual void HX(PPX descriptor)
			{
				this.descriptor = descriptor;
			}
		}

		/// <summary>
		/// inner class: node data that keeps a list of edges and the borders of the node
		/// </summary>
		internal class QAY : IAY, TAY
		{
			internal MRX edges;
			internal QD[] borders;
			internal readonly BNX.CAX kind;

			internal QAY(FFX data, PPX descriptor, BNX.CAX kind) : base(data, descriptor)
			{
				// A null kind is replaced by the default, so G never returns null.
				if(kind == null)
				{
					kind = BNX.CAX.R;
				}
				this.kind = kind;
			}

			public override BNX.CAX G
			{
				get
				{
					return kind;
				}
			}

			public override XAX YX
			{
				get
				{
					return XAX.R;
				}
			}

			public override ZXX V
			{
				get
				{
					if(edges == null)
						return null;
					return edges.HX;
				}
			}

			public override ZXX OX(IRX edge)
			{
				if(this.edges == null)
				{
					this.edges = new MRX();
				}
				return this.edges.F(edge);
			}

			public override void GX(ZXX cell)
			{
				// The edge list must already exist, which means OX has been called at least once
				// before.
				this.edges.QX(cell);
			}

			public override int J()
			{
				if(edges == null)
					return 0;
				return edges.Count;
			}

			/// <summary>
			/// returns the border of the given side - the border is created if it doesn't exist yet
			/// </summary>
			public override QD XX(int side, TIX layout)
			{
				if(this.borders == null)
				{
					// The four borders are created lazily, so nodes with no border work keep no
					// arrays.
					this.borders = new QD[4];
				}
				if(this.borders[side] == null)
				{
					switch(side)
					{
						case 0:
							this.borders[side] = new QD(0d, layout.G, 0d);
							break;
						case 1:
							// The right border starts at offset G, the node width, and the bottom
							// border starts at offset L, the node height; the top and left borders
							// start at 0.
							this.borders[side] = new QD(0d, layout.L, layout.G);
							break;
						case 2:
							this.borders[side] = new QD(0d, layout.G, layout.L);
							break;
						case 3:
							this.borders[side] = new QD(0d, layout.L, 0d);
							break;
					}
				}
				return this.borders[side];
			}

			public override QD RX(int side)
			{
				if(borders == null)
					return null;
				return borders[side];
			}
		}

		/// <summary>
		/// inner class: provides the data of nodes and edges
		/// </summary>
		internal sealed class KAY : XFX
		{
			public KAY(QXX sidesC, YXX nodesC)
			{
				this.sidesC = sidesC;
				this.nodesC = nodesC;
			}
		    

			public CNX U(IRX side)
			{
				return (CNX) nodesC.T(side);
			}
		    
   
			public VNX S(FYX node)
			{
				return (VNX) sidesC.T(node);			
			}
		    
			internal QXX sidesC;
			internal YXX nodesC;
		}
	
		/// <summary>
		/// inner class: the list of layers
		/// </summary>
		internal sealed class MAY : YFX
		{
			internal readonly DRX boxes;
			internal readonly XFX env;

			internal bool dirty;

			internal MAY(XFX env)
			{
				this.boxes = new KXY();
				this.env = env;
			}
		    
			/// <summary>
			/// The new list shares this list's data provider, but its layers are empty.
			/// </summary>
			public YFX S()
			{
				return new DAY.MAY(env);
			}
		    
			public WFX H(int i)
			{
				return (WFX) boxes.UY(i);
			}
		    
			/// <summary>
			/// creates a new layer at the given index
			/// </summary>
			public WFX O(RAX d, int i)
			{
				// Inserting before the end shifts the following layers, so their stored indices go
				// stale until R renumbers them.
				if(this.boxes.Count > i)
				{
					WFX box = new ZAY(this, (sbyte)d, i);				

					this.boxes.I(i, box);
					dirty = true;
					return box;
				}
				else if(this.boxes.Count == i)
				{
					WFX box = new ZAY(this, (sbyte)d, i);
					this.boxes.I(box);
					return box;
				}
				else
					throw new System.IndexOutOfRangeException();
			}
		    
			/// <summary>
			/// removes the layer at the given index
			/// </summary>
			public void G(int i)
			{
				// Only a removal before the last layer shifts other layers; removing the last one
				// keeps the indices valid.
				if(i < (this.boxes.Count-1))
					dirty = true;

				ZAY box = (ZAY)this.boxes.WY(i);
				// A removed layer is marked with -1, so a second removal through the layer throws.
				box.index = -1;
			}

			public int L()
			{
				return this.boxes.Count;
			}

			internal void R()
			{
				// Indices are renumbered on demand from list order, so any number of inserts and
				// removals costs a single pass.
				if(dirty)
				{
					for(int i = 0; i < this.boxes.Count; i++)
					{
						ZAY box = (ZAY)this.boxes.UY(i);
						box.index = i;
					}
					dirty = false;
				}
			}


			/// <summary>
			/// inner class - implementation of a layer
			/// </summary>
			internal sealed class ZAY : WFX
			{
				internal int index;
				internal TYX nodes;
				internal sbyte type;
				internal VRX edges;
				private readonly DAY.MAY provider;

				public ZAY(DAY.MAY provider, sbyte type, int index)
				{
					this.provider = provider;
					this.nodes = new TYX();
					this.edges = new VRX();
					this.index = index;
					this.type = type;
				}
		        
				/// <summary>
				/// removes this layer from the list of layers
				/// </summary>
				public void G()
				{
					if(index < 0)
						throw new System.InvalidOperationException();
					provider.G(P);
				}
		        
				/// <summary>
				/// appends the given node to this layer
				/// </summary>
				public void F(FYX node)
				{
					TAY data = (TAY)provider.env.S(node);
					data.WX(this);
					// The position is the count before the append; for example, the third node
					// gets position 2.
					data.UX(nodes.Count);
					nodes.I(node);
				}

				public int P
				{
					get
					{
						if(provider.dirty)
							provider.R();
						return index;
					}
				}
		    
				public IWX L
				{
					get
					{
						return null;
					}
				    
					set
					{
					}
				}
		                
				public TYX T
				{
					get
					{
						return nodes;
					}
				}
		    
				public RAX I
				{
					get
					{
						return (RAX)this.type;						
					}
				}
		    
				/// <summary>
				/// replaces the order of the nodes in this layer with the given order
				/// </summary>
				public void Q(MRX order)
				{
					// A new order must have exactly as many entries as the layer; each node is
					// written into the existing cells, and its data position is reset to match.
					if(order.Count != nodes.Count)
						throw new System.ArgumentException();
					else
					{
						ZXX cOrder = order.HX;
						ZXX cNodes = nodes.HX;
						int pos = 0;

						while(cOrder != null)
						{
							FYX node = (FYX)cOrder.O;					
							cNodes.O = node;
							TAY data = (TAY) provider.env.S(node);
							data.UX(pos);
							pos++;
					    
							cOrder = cOrder.S();
							cNodes = cNodes.S();
						}//while
					}
				}
		                
				/// <summary>
				/// removes the given node from this layer
				/// </summary>
				public void G(FYX node)
				{
					int pos = 0;
					ZXX cell = nodes.HX;
					// Positions are renumbered while walking, so the nodes after the removed one
					// move down by one; a node that is not present leaves only the renumbering.
					while(cell != null)
					{
						FYX current = (FYX)cell.O;
						if(current != node)
						{
							TAY data = (TAY) provider.env.S(current);
							data.UX(pos);
							pos++;
						}
						else
						{
							nodes.QX(cell);
						}
						cell = cell.S();
					}//while
				}
		    
				public MRX K
				{
					get
					{
						return this.edges;
					}
				}

				public void Z(IRX edge)
				{
					this.edges.I(edge);
				}
			}
		}


		internal interface TAY : VNX
		{
			void WX(WFX layer);
			void UX(int position);
			void SX(FYX node);
			void HX(PPX descriptor);
			ZXX OX(IRX edge);
			void GX(ZXX cell);
		}

	}

	/// <summary>
	/// arranges the items at the top and bottom sides of nodes and updates the borders of the nodes
	/// </summary>
	internal class EAY	
	{
		// ctor
		public EAY()
		{
		}

		/// <summary>
		/// property accessor 'gap'
		/// </summary>
		public virtual double R()
		{
			return space;
		}

		/// <summary>
		/// property accessor 'gap'
		/// </summary>
		public virtual void R(double value)
		{
			space = value;
		}
    
		/// <summary>
		/// arranges the nodes: nodes with data are arranged if their data has the given side,
		/// nodes without data only if arrangeAll is set
		/// </summary>
		/// <param name="graph"></param>
		/// <param name="provider"></param>
		/// <param name="side"></param>
		/// <param name="arrangeAll"></param>
		public virtual void R(TTX graph, XFX provider, sbyte side, bool arrangeAll)
		{
			NXX nodeCursor = graph.PY();
			while(nodeCursor.D)
			{
				FFX data = provider.S(nodeCursor.GX).F;
				if(data != null)
				{
					// The data side is compared as a signed byte with the requested side.
					if((sbyte)data.P == side)
						R(graph, nodeCursor.GX, provider);						
				}
				else if(arrangeAll)
				{
					R(graph, nodeCursor.GX, provider);
				}
				
				nodeCursor.V();
			}//while
		}

		/// <summary>
		/// arranges the items of the given node and updates its borders
		/// </summary>
		/// <param name="graph"></param>
		/// <param name="node"></param>
		/// <param name="provider"></param>
		public virtual void R(TTX graph, FYX node, XFX provider)
		{
			VNX nodeData = provider.S(node);
			
			// Only nodes whose data kind has the value 0 are arranged; all other nodes are left
			// unchanged.
			if((sbyte)nodeData.YX == 0)
			{
				// retrieve the actual configuration
				TIX config = graph.FW(node);

				double x = config.H;
				double y = config.O;
				double height = config.L;
				double halfHeight = height * 0.5;
				double halfWidth = config.G * 0.5;
				
				// compute the borders relative to the origin
				config.F(0d, 0d);

				ZKX[] rectangles = R(graph, node);
				if(rectangles != null)
				{
					for(int i = 0; i < rectangles.Length; i++)
					{
						ZKX rect = rectangles[i];
						// The rectangle coordinates are taken as relative to the node centre, so
						// half the width and height are added; for example, with a node width of
						// 40, a rect at L = -5 maps to x = 15.
						R(nodeData, config, rect.L + halfWidth, rect.F + halfHeight, rect.H, rect.O, true);
					}
				}

				KXY items = YGY.R(node, graph);
				if(items != null && !items.V)
				{
					// The items are sorted by their t-position, so that items at the same position
					// stack up and a change of position closes the previous border.
					AFW.R((DRX)items, new PositionComparer());
					RGY previous = null;
					DV cursor = items.MX();
					while(cursor.F)
					{
						RGY item = (RGY)cursor.P();
						RGY.COY info = item.U();

						if(previous != null && previous.U().U() != info.U())
						{
							// close the border at the position of the previous item
							QD previousBorder = previous.U().R() ? nodeData.XX(0, config) : nodeData.XX(2, config);
							double previousOffset = previous.O() + halfHeight;
							double previousPosition = previous.U().U() + halfWidth;
							if(previous.U().R())
								previousBorder.O(previousPosition, previousPosition, previousOffset);
							else
								previousBorder.G(previousPosition, previousPosition, previousOffset);
						}

						QD border = info.R() ? nodeData.XX(0, config) : nodeData.XX(2, config);
						double length = item.H().H;
						double from;
						// A positive G anchors the item's span that far to the left of its
						// position; otherwise the span ends at the position plus L.
						if(item.G() > 0d)
							from = info.U() + halfWidth - item.G();
						else
							from = info.U() + halfWidth + item.L() - length;
						double to = from + length;
						// A span of zero or negative length reserves nothing and is skipped, and
						// previous is not updated for it.
						if(from >= to)
							continue;

						QD left = nodeData.XX(3, config);
						QD right = nodeData.XX(1, config);
						OZX insets = OZX.P(graph, node);
						// Each item keeps at least the gap from the node, or its own W if that is
						// larger.
						double distance = System.Math.Max(space, item.W());
						if(info.R())
						{
							// Above the node, space is taken upwards (negative y) from the lower
							// of the inset edge and the current border.
							double bottom = System.Math.Min(-insets.U, border.FX(from, to));
							double top = bottom - item.S() - distance;
							border.O(from, to, top);
							item.R(top + item.S() * 0.5 - halfHeight);
							left.O(top, bottom, from);
							right.G(top, bottom, to);
						}
						else
						{
							// Below the node, space is taken downwards from the higher of height
							// plus inset and the current border.
							double top = System.Math.Max(height + insets.H, border.NX(from, to));
							double bottom = top + item.S() + distance;
							border.G(from, to, bottom);
							item.R(bottom - item.S() * 0.5 - halfHeight);
							left.O(top, bottom, from);
							right.G(top, bottom, to);
						}
						previous = item;
					}//while

					if(previous != null)
					{
						// close the border at the position of the last item
						RGY.COY lastInfo = previous.U();
						double lastPosition = lastInfo.U() + halfWidth;
						QD lastBorder = lastInfo.R() ? nodeData.XX(0, config) : nodeData.XX(2, config);
						double lastOffset = previous.O() + halfHeight;
						if(lastInfo.R())
							lastBorder.O(lastPosition, lastPosition, lastOffset);
						else
							lastBorder.G(lastPosition, lastPosition, lastOffset);
					}
				}

				// restore the position of the node
				config.F(x, y);
			}
		}

		/// <summary>
		/// searches the rectangles registered for the given node.
		/// </summary>
		/// <returns>
		/// the rectangles of the node or null
		/// </returns>
		protected virtual ZKX[] R(TTX graph, FYX forNode)
		{
			JRX label;
		    label = (JRX) graph.GX(EKX.W);

			if(label == null)
				return null;
			else
				return (ZKX[]) label.T(forNode);
		}

		/// <summary>
		/// extends the borders of the given node data by the given rectangle
		/// </summary>
		/// <param name="model"></param>
		/// <param name="layout"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="create">whether missing borders are created</param>
		public virtual void R(VNX model, TIX layout, double x, double y, double width, double height, bool create)
		{
			QD top = create ? model.XX(0, layout) : model.RX(0);
			if(top != null)
			{
				top.O(x, x + width, y);
			}

			QD right = create ? model.XX(1, layout) : model.RX(1);
			if(right != null)
			{
				right.G(y, y + height, x + width);
			}

			QD bottom = create ? model.XX(2, layout) : model.RX(2);
			if(bottom != null)
			{
				bottom.G(x, x + width, y + height);
			}

			QD left = create ? model.XX(3, layout) : model.RX(3);
			if(left != null)
			{
				left.O(y, y + height, x);
			}
		}
    
		/// <summary>
		/// Gap default is 1.0; any value is accepted.
		/// </summary>
		private double space = 1.0;

        /// <summary>
        /// compares items by their position
        /// </summary>
        private class PositionComparer : System.Collections.IComparer
        {
            public PositionComparer()
            {
            }

            public virtual int Compare(Object o1, Object o2)
            {
                RGY r1 = (RGY)o1;
                RGY r2 = (RGY)o2;
                return NHX.F(r1.U().U(), r2.U().U());
            }
        }
	}
}
