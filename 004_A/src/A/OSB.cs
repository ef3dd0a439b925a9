/*
 * Holds at most one active XNB constraint and hands each displacement request to it. Each setter
 * reconfigures its shape and replaces the active constraint, so the last call wins. After G()
 * clears it, PC returns the displacement unchanged.
 */
namespace A {
	internal class OSB : IIB {

		/// <summary>
		/// The shapes are built once and reused, so a setter changes the same instance an earlier
		/// constraint still wraps.
		/// </summary>
		public OSB() {
			scaleModifier = new SSB(1d);
			rectangle = new NSB(0, 0, 500, 500, 50);
			ellipse = new ADB();
			circle = new YIB();
		}



		[System.Runtime.CompilerServices.SpecialName]
		public virtual void G(double factor) {
			scaleModifier.G(factor);

			// The scale constraint uses auy, 0, 1000 and M(0.1). The shape setters below use avb,
			// 0, 1 and M(1.0).
			XNB constraint = new XNB(scaleModifier, XNB.auy, 0, 1000);
			constraint.M(0.1);
			activeConstraint = constraint;
		}

		public virtual void G(double x, double y, double width, double height) {
			if (width <= 0 || height <= 0)
				throw new System.ArgumentException("Width and height must be > 0");

			// The margin is a third of the shorter side, kept within 10 to 50. Width 90 and height
			// 300 give 30, so the rectangle grows by 30 on every side to 150 by 360.
			double margin = System.Math.Max(10, System.Math.Min(50, System.Math.Min(width, height) / 3));
			rectangle.G(x - margin, y - margin, width + 2 * margin, height + 2 * margin);
			rectangle.U(margin);
			XNB constraint = new XNB(rectangle, XNB.avb, 0, 1);
			constraint.M(1.0);
			activeConstraint = constraint;
		}

		public virtual void G(double x, double y, double radius) {
			if (radius <= 0)
				throw new System.ArgumentException("Radius must be > 0");

			// Same rule on the radius: radius 60 gives margin 20 and a circle of radius 80.
			double margin = System.Math.Max(10, System.Math.Min(50, radius / 3));
			circle.G(new QOB(x, y, 0));
			circle.G(radius + margin);
			circle.M(margin);
			XNB constraint = new XNB(circle, XNB.avb, 0, 1);
			constraint.M(1.0);
			activeConstraint = constraint;
		}

		public virtual void G() {
			activeConstraint = null;
		}



		/// <returns>
		/// the displacement vector
		/// </returns>
		public virtual YAB PC(BFB nodeInfo, WSB graph, IAB displacement) {
			if (activeConstraint != null)
				return activeConstraint.PC(nodeInfo, graph, displacement);
			else
				return displacement;
		}

		public virtual void M(double x, double y, double width, double height) {
			if (width <= 0 || height <= 0)
				throw new System.ArgumentException("width and height must be > 0");

			// The radii are grown by the margin, as for the rectangle and circle.
			double margin = System.Math.Max(10, System.Math.Min(50, System.Math.Min(width / 3, height / 3)));
			ellipse.M(margin);
			ellipse.G(new QOB(x + width * 0.5, y + height * 0.5, 0));
			ellipse.I(width * 0.5 + margin);
			ellipse.G(height * 0.5 + margin);
			XNB constraint = new XNB(ellipse, XNB.avb, 0, 1);
			constraint.M(1.0);
			activeConstraint = constraint;
		}

		private IIB activeConstraint;
		private SSB scaleModifier;
		private NSB rectangle;
		private ADB ellipse;
		private YIB circle;
	}
}
