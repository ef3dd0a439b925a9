namespace E
{
	public class HPT : HCy
	{
		private HCy.pcF mode;
		private bool attachAtBorder;

		///Constructs a new instance.
		public HPT() : this(HCy.pKm.O)
		{
		}

		///Constructs a new instance with the given mode.
		public HPT(HCy.pKm placingMode) : this(placingMode, HCy.pcF.H)
		{
		}

		///Constructs a new instance with the given modes.
		public HPT(HCy.pKm placingMode, HCy.pcF connectorMode)
			: base(placingMode)
		{
			mode = connectorMode;
		}

		/// Gets or sets the mode that places the connector of the parent.
		public virtual HCy.pcF s
		{

			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

		///
		protected override yT WH(SN node)
		{
			return yT.h;
		}

		/// Gets or sets whether the children are shifted by the spacing and
		/// connected at the border of the parent.
		public virtual bool l
		{

			get
			{
				return attachAtBorder;
			}
			set
			{
				attachAtBorder = value;
			}
		}

		///
		protected override HCj Id(SN root, yT direction)
		{
			HCj shape = w(root);
			if(root.Q == 0)
			{
				Q(root, (sbyte)direction, shape);
				return shape;
			}

			if(attachAtBorder)
			{
				// The shape is moved by its own extent, plus one more spacing when the children
				// attach at the border.
				shape.Ru(- shape.G() - cbz);
			}
			else
			{
				shape.Ru(- shape.G());
			}
			// The borders start unbounded with an offset of 0; each child is moved against the
			// border, which then grows by that child, so the children never overlap.
			HW stackBorder = new HW(double.MinValue, double.MaxValue, 0);
			HW connectorBorder = new HW(double.MinValue, double.MaxValue, 0);
			HCj firstShape = null;
			HCj lastShape = null;
			SH edges;
			edges = root.pu();
			// stack the children one below the other
			while(edges.m)
			{
				HZ edge = edges.s;
				SN child = edge.L;
				HCj childShape;
				childShape = this.B(child);
				if(firstShape == null)
				{
					firstShape = childShape;
				}
				lastShape = childShape;
				childShape.p(connectorBorder, cbz);
				double top = childShape.B();
				// The child's side extent is set from top to bottom, so the connector runs along
				// the full child.
				childShape.WF(3).s(0, top, childShape.w());
				childShape.G(stackBorder, cbz);
				double bottom = childShape.w();
				stackBorder.x(0, top, bottom);
				// The border is extended by each placed child before the next child is moved
				// against it.
				childShape.Rw(stackBorder);
				childShape.td();
				edges.J();
			}
			// The connector of the parent is placed only after all children are stacked, because
			// its position depends on connectorBorder.
			mode.C(shape, cce, cbz);
			shape.td();
			HCv.pKl connector;
			if(attachAtBorder)
			{
				connector = new HCv.pKl(new Ha(0, connectorBorder.f));
			}
			else
			{
				connector = new HCv.pKl(new Ha(0, connectorBorder.f - shape.tN() / 2));
			}
			SH outEdges = root.pu();
			while(outEdges.m)
			{
				HZ edge = outEdges.s;
				SN child = edge.L;
				HCj childShape = this.B(child);
				HCv.pKw route = x(edge, childShape);
				route.kb(connector);
				// Each child edge is routed through the shared connector point.
				route.WP(1);
				route.kZ(0);
				route.YY();
				outEdges.J();
			}
			shape.WI(cce);
			// firstShape is null only when there were no children, and leaf roots already returned
			// earlier.
			if(firstShape != null)
			{
				HW bounds = new HW(HHM.d(shape.tJ(), firstShape.w(), 375, 262), HHM.d(shape.tt(), lastShape.w(), 687, 733), firstShape.B());
				shape.ju(bounds);
			}
			Q(root, (sbyte)direction, shape);
			return shape;
		}
	}
}
