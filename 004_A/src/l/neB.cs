namespace l 
{
	public class neB : XD
	{
		/// <summary>
		/// Key passed to graph.nO in d; when it is null, d never looks for per-group paddings.
		/// </summary>
		private object dataProviderKey;
		private double topPadding;
		private double bottomPadding;
		private double leftPadding;
		private double rightPadding;
		private bool respectGroupingStructure;

		public neB() : this(sB.Y)
		{
		}

		public neB(Dg paddings) : this(sB.Y, paddings)
		{
		}

		public neB(object provider)
		{
			dataProviderKey = provider;
			topPadding = bottomPadding = leftPadding = rightPadding = 15d;
		}

		public neB(object provider, Dg padding)
		{
			dataProviderKey = provider;
			// Dg fields map as F top, G bottom, l left, j right; d and the w setter use the same
			// mapping.
			topPadding = padding.F;
			bottomPadding = padding.G;
			leftPadding = padding.l;
			rightPadding = padding.j;
		}

		public virtual bool F
		{
			get
			{
				return respectGroupingStructure;
			}
			set
			{
				respectGroupingStructure = value;
			}
		}

		public virtual nQ l(pn graph, DH group, DO children)
		{
			nQ groupBox = sU.I(graph, graph.Eu(), graph.EC(), F);
			return d(graph, group, children, groupBox);
		}

		protected virtual nQ d(pn graph, DH group, DO children, nQ groupBox)
		{
			double paddingTop = topPadding;
			double paddingBottom = bottomPadding;
			double paddingRight = rightPadding;
			double paddingLeft = leftPadding;
			// A per-group Dg replaces all four paddings at once; a null key, a missing provider or
			// a null converted value keeps the instance paddings.
			if (dataProviderKey != null)
			{
				DD provider = graph.nO(dataProviderKey);
				if (provider != null)
				{
					Dg padding = DT.aT(provider.l(group));
					if (padding != null)
					{
						paddingTop = padding.F;
						paddingBottom = padding.G;
						paddingLeft = padding.l;
						paddingRight = padding.j;
					}
				}
			}
            // Left, Top, Width, Height
			nQ.AT bbox = new nQ.AT();
			// Example: a box at 100, 50 sized 200 by 80 with the default padding of 15 becomes 85,
			// 35 sized 230 by 110.
			bbox.f(groupBox.o - paddingLeft, groupBox.g - paddingTop, groupBox.X + paddingLeft + paddingRight, groupBox.j + paddingTop + paddingBottom);
			return bbox;
		}

		protected virtual nQ m(pn graph, DO children)
		{
			if (!children.S)
			{
				DM childrenIter = children.P();
				DH child1 = children.I();
				nQ.AT struBox = new nQ.AT(graph.G(child1), graph.Y(child1), graph.I(child1), graph.t(child1));
				nQ.AT bBox = new nQ.AT(struBox.bu, struBox.w, struBox.H, struBox.k);
				// bBox starts from child1, and the iterator is advanced once before the loop; an
				// empty list returns an all-zero box instead.
				childrenIter.e();
				while (childrenIter.r)
				{
					DH child = childrenIter.c;
					nQ.AT childBox = new nQ.AT();
					childBox.bu = graph.G(child);
					childBox.w = graph.Y(child);
					childBox.H = graph.I(child);
					childBox.k = graph.t(child);
					bBox.T(childBox);
					childrenIter.e();
				}
				return bBox;
			}
			return new nQ.AT(0.0, 0.0, 0.0, 0.0);
		}

		public virtual Dg w
		{
			get
			{
				return new Dg(topPadding, leftPadding, bottomPadding, rightPadding);
			}
			set
			{
				topPadding = value.F;
				leftPadding = value.l;
				bottomPadding = value.G;
				rightPadding = value.j;
			}
		}

		public virtual object i
		{
			get
			{
				return dataProviderKey;
			}
			set
			{
				dataProviderKey = value;
			}
		}
	}

}
