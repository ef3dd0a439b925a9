namespace b
{
	/// <summary>
	/// Handles the nodes that form a fixed group.
	/// </summary>
	internal sealed class YUW : Ybj
	{
		internal YUW(YbV main)
		{
			layouter = main;
		}

		private Yx GetGroupTable(RW graph)
		{
			Yx fntable = graph.yT(YUa.P);
			if(fntable == null) {
				// Without registered group data a default table is used instead of null.
				fntable = bW.nu(true);
			}
			return fntable;
		}

		/// <summary>
		/// Removes the registered data from the graph and unregisters the group handling.
		/// </summary>
		internal void H(Ybk calc)
		{
			// Both fields are reset to null after cleanup, so a second call does nothing.
			if(registeredMap != null) {
				calc.@do().kv(registeredMap);
				registeredMap = null;
			}
			if(groupStage != null) {
				layouter.b(groupStage);
				groupStage = null;
			}
		}

		private Rb registeredMap;

		private YUW.Fnk groupStage;
		internal sealed class Fnk : YUn
		{
			private Yx table;

			internal Fnk(Yx fp)
			{
				table = fp;
			}

			protected override Yx TM(RW layout)
			{
				return table;
			}
		}
		private readonly YbV layouter;

		/// <summary>
		/// Restricts a node to a box.
		/// </summary>
		internal sealed class FnV : Ybz
		{
			public FnV()
			{
				// Fields still hold 0 here, so the center starts at the origin until the bounds
				// are set.
				centerX = boxX + (boxWidth * 0.5);
				centerY = boxY + (boxHeight * 0.5);
			}

			/// <summary>
			/// The arguments are x, y, width, height and then the radius; the center is computed
			/// again once the bounds are set.
			/// </summary>
			public FnV(double h, double g, double d, double f, double c)
			{
				centerX = boxX + (boxWidth * 0.5);
				centerY = boxY + (boxHeight * 0.5);
				J(h, g, d, f);
				radius = c;
			}

			/// <summary>
			/// Updates this bounds using the specified bounds.
			/// </summary>
			public void J(double xx, double yy, double ww, double hh)
			{
				boxX = xx;
				boxY = yy;
				boxWidth = ww;
				boxHeight = hh;
				centerX = boxX + (boxWidth * 0.5);
				centerY = boxY + (boxHeight * 0.5);
			}

			/// <summary>
			/// Returns this radius.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double e()
			{
				return radius;
			}

			/// <summary>
			/// Sets this radius.
			/// </summary>
			/// <param name="value">Sets this radius.</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void d(double value)
			{
				radius = value;
			}

			/// <summary>
			/// Returns this height.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double b()
			{
				return boxHeight;
			}

			/// <summary>
			///	Sets the height.
			/// </summary>
			/// <param name="value">Sets the height.</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void b(double value)
			{
				boxHeight = value;
				// The center must change with every size or corner setter, or the force would use
				// a stale center.
				centerY = boxY + (value * 0.5);
			}

			/// <summary>
			/// Returns this width.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double c()
			{
				return boxWidth;
			}

			/// <summary>
			/// Sets the width.
			/// </summary>
			/// <param name="value">Sets the width.</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void e(double value)
			{
				boxWidth = value;
				centerX = boxX + (value * 0.5);
			}

			/// <summary>
			/// Returns the horizontal component of the upper left corner.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return boxX;
			}

			/// <summary>
			///	Sets the horizontal component of the upper left corner.
			/// </summary>
			/// <param name="value">Sets the x component.</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void a(double value)
			{
				boxX = value;
				centerX = value + (boxWidth * 0.5);
			}

			/// <summary>
			/// Returns the vertical coordinate of the upper left corner.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double d()
			{
				return boxY;
			}

			/// <summary>
			/// Sets the vertical coordinate of the upper left corner.
			/// </summary>
			/// <param name="value">Sets the y component.</param>
			[System.Runtime.CompilerServices.SpecialName]
			public void c(double value)
			{
				boxY = value;
				centerY = value + (boxHeight * 0.5);
			}

			public Ybt bb(Ybd param0,YbG params3,Ybs forces)
			{
				Ybt nodeCenter = param0.h0();

				// boxes without extent do not restrict the node
				if (boxWidth <= 0 || boxHeight <= 0)
				{
					return forces;
				}

				// The inner area is the box shrunk by the radius on each side, for example 300
				// wide with radius 50 gives 200.
				double width = boxWidth - (2*radius);
				double height = boxHeight - (2*radius);

				// Only the x and y components are used; the z component of the force is always 0.
				double dx = nodeCenter.ex() - centerX;
				double dy = nodeCenter.ez() - centerY;

				// Nodes outside the box get no force at all, so this force never pulls a node back
				// in.
				if (RV.C(dx, '\u0333', 799) > boxWidth*0.5 || RV.C(dy, 'ɛ', 631) > boxHeight*0.5)
				{
					// node is outside the box
					forces.Rh();
					return forces;
				}

				if (RV.C(dx, 'ʃ', 687) <= width*0.5 && RV.C(dy, '\u0005', 41) <= height*0.5)
				{
					// node is inside the inner part of the box
					forces.bG(dx, dy, 0);
					forces.RU();
					return forces;
				}

				double x = 0;
				double y = 0;
				// move into x direction
				if (dx > width*0.5)
				{
					x = boxWidth*0.5 - dx;
					if (RV.C(dy, '\u0018', 52) <= height*0.5)
					{
						// Near one side the push points back inward and grows as the node nears
						// the border, for example 25 / 50 = 0.5.
						forces.bG(x / radius, 0, 0);
						return forces;
					}
				}
				else if (dx < -width*0.5)
				{
					x = -boxWidth*0.5 - dx;
					if (RV.C(dy, 'Ă', 302) <= height*0.5)
					{
						forces.bG(x / radius, 0, 0);
						return forces;
					}
				}

				// move into y direction
				if (dy > height*0.5)
				{
					y = boxHeight*0.5 - dy;
					if (RV.C(dx, 'ʓ', 703) <= width*0.5)
					{
						forces.bG(0, y / radius, 0);
						return forces;
					}
				}
				else if (dy < -height*0.5)
				{
					y = -boxHeight*0.5 - dy;
					if (RV.C(dx, 'Ɍ', 608) <= width*0.5)
					{
						forces.bG(0, y / radius, 0);
						return forces;
					}
				}

				// node is in a corner of the box
				double qx = radius - RV.C(x, 'ˊ', 742);
				double qy = radius - RV.C(y, 'ϣ', 975);
				double length = YkR.FDY.h(qx*qx + qy*qy, 777, 794);
				// In a corner the force fades out as the node gets farther from the border,
				// reaching 0 once it is farther away than the radius.
				if (length > radius)
				{
					forces.Rh();
					return forces;
				}

				double factor = 1 - (length / radius);
				forces.bG(x, y, 0);
				forces.RU();
				forces.fM(factor);
				return forces;
			}

			private double boxWidth;
			private double boxHeight;
			private double boxX; // x component of the upper left corner
			private double boxY; // y component of the upper left corner
			private double centerX; // x component of the center
			private double centerY; // y component of the center
			private double radius = 50;
		}
	}
}
