using System;

namespace A
{
	/// <summary>
	/// Force that pulls a node towards a center point once the node is farther away
	/// than a given radius. The vertical distance is scaled by the ratio of the two radii.
	/// </summary>
	internal class TIS : GNS
	{
		private double damping;
		private double radiusX;
		private double radiusY;
		private OZS center;

		public TIS() : this(new QDS(), 0, 0, 0)
		{
		}

		/// <summary>
		/// Creates a new TIS instance
		/// </summary>
		/// <param name="center"> the center point </param>
		/// <param name="damping"> the damping value </param>
		/// <param name="radiusX"> the horizontal radius </param>
		/// <param name="radiusY"> the vertical radius </param>
		public TIS(OZS center, double damping, double radiusX, double radiusY)
		{
			this.damping = damping;
			this.radiusX = radiusX;
			this.radiusY = radiusY;
			this.center = center;
		}

		/// <returns> the damping value
		/// </returns>
		public virtual double P()
		{
			return damping;
		}

		/// <summary>
		/// Sets the damping value.
		/// </summary>
		public virtual void P(double value)
		{
			damping = value;
		}

		/// <returns> the horizontal radius
		/// </returns>
		public virtual double L()
		{
			return radiusX;
		}

		/// <summary>
		/// Sets the horizontal radius.
		/// </summary>
		public virtual void L(double value)
		{
			radiusX = value;
		}

		/// <returns> the vertical radius
		/// </returns>
		public virtual double S()
		{
			return radiusY;
		}

		/// <summary>
		/// Sets the vertical radius.
		/// </summary>
		public virtual void S(double value)
		{
			radiusY = value;
		}

		public virtual OZS T()
		{
			return center;
		}

		public virtual void S(OZS value)
		{
			center = value;
		}

		public virtual OZS NE(UIS node, VAS state, GZS force)
		{
			OZS position = node.PE();

			//distance to center in x-y
			double ratio = radiusY / radiusX;
			double delta_x = center.Z() - position.Z();
			double delta_y = center.Q() - position.Q();
			// Dividing the vertical offset by radiusY/radiusX turns the ellipse into a circle of
			// radius radiusX. For example, radii 200 by 100 give a ratio of 0.5, so a dy of 50
			// counts as 100.
			delta_y /= ratio;

			double distance = Math.Sqrt(delta_x * delta_x + delta_y * delta_y);

			// The force starts at damping short of the radius. A non-positive damping or length
			// disables the force entirely, and this check also prevents division by damping when
			// it is zero.
			double length = radiusX - damping;
			if (damping <= 0 || length <= 0)
			{
				return force;
			}
			if (distance < length)
			{
				return force; //the node lies enclosed => no correction
			}

			// The strength grows linearly with the overshoot, where one damping unit of overshoot
			// gives strength 1.
			double g = (distance - length) / damping;
			double newDx = delta_x / distance * g;
			double newDy = delta_y / distance * g;
			// The ratio is multiplied back so the vertical component is in real coordinates again.
			newDy *= ratio;
			force.BE(newDx);
			force.EE(newDy);
			force.SE(0);
			return force;
		}
	}

}
