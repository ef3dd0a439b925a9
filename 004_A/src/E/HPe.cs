namespace E
{
	/// 
	/// Assigns the ports of the edges leaving a node, either centered or
	/// distributed along one side of the node.
	/// 
	public class HPe : yX
	{
		private sbyte mode;
		private double borderRatio;
		private bool mirrored;

		///Initializes a new instance of the class.
		public HPe() : this(HlH.nJs, 0.5)
		{
		}

		/// Initializes a new instance with the given mode.
		public HPe(HlH portMode) : this(portMode, 0.5)
		{
		}

		/// Initializes a new instance with the given mode and border ratio.
		public HPe(HlH portMode, double ratio)
		{
			mode = (sbyte)portMode;
			borderRatio = ratio;
			mirrored = false;
		}


		/// Assigns the source port of the given edge.
		protected virtual void Y(Sk graph, SN node, HZ edge)
		{
			aP path = graph.gX(edge);
			switch(mode)
			{
				case 1:
					Na side = K(graph, edge);
					// Side R leaves the port that is already there unchanged.
					if(side != null && side.R)
					{
						return;
					}
					// Without a side, or with side j, the port is placed at the centre of the
					// node.
					if(side == null || side.j)
					{
						path.j = Ha.i;
						return;
					}
					oX layout = graph.gU(node);
					if(side.f)
					{
						// Ports on a side are placed at the middle of that border, at half the
						// width or height away from the centre.
						path.j = new Ha(0, -layout.V * 0.5);
					}
					else if(side.c)
					{
						path.j = new Ha(layout.P * 0.5, 0);
					}
					else if(side.u)
					{
						path.j = new Ha(0, layout.V * 0.5);
					}
					else
					{
						path.j = new Ha(-layout.P * 0.5, 0);
					}
					break;

				default:
					path.j = Ha.i;
					break;
			}
		}

		/// Assigns the source port of the edge with the given index.
		protected virtual void D(Sk graph, SN node, HZ edge, int index)
		{
			aP path = graph.gX(edge);
			oX layout = graph.gU(node);
			double width = layout.P, height = layout.V;
			int degree = node.Q;
			// the sign depends on whether the ports are mirrored
			int sign = mirrored ? -1 : 1;
			switch(mode)
			{
				case 0:
				{
					path.G = Ha.i;
					break;
				}

				case 1:
				{
					Na side = O(graph, edge, index);
					if(side != null && side.R)
					{
						return;
					}
					if(side == null || side.j)
					{
						path.G = Ha.i;
					}
					else if(side.f)
					{
						path.G = new Ha(0, -layout.V * 0.5);
					}
					else if(side.c)
					{
						path.G = new Ha(layout.P * 0.5, 0);
					}
					else if(side.u)
					{
						path.G = new Ha(0, layout.V * 0.5);
					}
					else
					{
						path.G = new Ha(-layout.P * 0.5, 0);
					}
					break;
				}

				case 2:
				{
					double border = n(width, degree);
					double step = this.E(width, degree, border);
					// The first port sits at the border distance and the others follow at equal
					// steps, measured from the centre. For example width 100, degree 3 and ratio
					// 0.5 give border 16.7 and step 33.3, so the ports are at x -33.3, 0 and 33.3.
					path.G = new Ha(sign * (border + index * step - width / 2), -height / 2);
					break;
				}

				case 3:
				{
					double border = n(width, degree);
					double step = this.E(width, degree, border);
					path.G = new Ha(sign * (border + index * step - width / 2), height / 2);
					break;
				}

				case 4:
				{
					double border = n(height, degree);
					double step = this.E(height, degree, border);
					path.G = new Ha(width / 2, sign * (border + index * step - height / 2));
					break;
				}

				case 5:
				{
					double border = n(height, degree);
					double step = this.E(height, degree, border);
					path.G = new Ha(-width / 2, sign * (border + index * step - height / 2));
					break;
				}
			}
		}

		/// Computes the distance between the border of the node and the
		/// first port.
		protected virtual double n(double size, int count)
		{
			if(count <= 1)
			{
				// A single port is centred, because half the size from the border is the middle.
				return size * 0.5;
			}
			// The size is divided into count-1 inner gaps plus two border gaps, each border gap
			// being ratio times one inner gap.
			return borderRatio * (size / (count - 1 + 2 * borderRatio));
		}

		/// Computes the distance between two ports of a node.
		protected virtual double E(double size, int count, double border)
		{
			if(count <= 1)
			{
				// With at most one port there is no step between ports.
				return 0;
			}
			return (size - 2 * border) / (count - 1);
		}

		/// Gets the port side for the edge with the given index.
		protected virtual Na O(Sk graph, HZ edge, int index)
		{
			return Na.f(graph, edge);
		}

		/// Gets the port side for the given edge.
		protected virtual Na K(Sk graph, HZ edge)
		{
			return Na.D(graph, edge);
		}

		/// Gets or sets the port mode.
		public virtual HlH X
		{
			get
			{
				return (HlH)mode;
			}
			set
			{
				mode = (sbyte)value;
			}
		}

		/// Gets or sets the ratio of the space between the border and the
		/// first port to the space between two ports.
		public virtual double P
		{
			get
			{
				return borderRatio;
			}
			set
			{
				borderRatio = value;
			}
		}

		/// Gets or sets whether the ports are distributed in reverse order.
		public virtual bool Q
		{
			get
			{
				return mirrored;
			}
			set
			{
				mirrored = value;
			}
		}
	}
}
