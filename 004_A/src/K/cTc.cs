/*
 * Holds one active boundary force at a time and forwards vv to it. a selects an aspect-ratio
 * force, u a rectangle, S a circle and q an ellipse, each wrapped in a new cNE. H clears the
 * choice. The underlying force objects are created once and reused, so each setup call overwrites
 * their settings.
 */
using System;

namespace k
{
	internal sealed class cTc : cNi
	{
		private cNi current;

		private cMr aspectRatioField;

		private cTq rectangleField;

		private cTN ellipseField;

		private cNS circleField;

		/// <summary>
		/// current stays null until one of the setup methods runs, so vv returns result untouched
		/// until then.
		/// </summary>
		public cTc()
		{
			aspectRatioField = new cMr(1.0);
			rectangleField = new cTq(0.0, 0.0, 500.0, 500.0, 50.0);
			ellipseField = new cTN();
			circleField = new cNS();
		}

		public void a(double ratio)
		{
			aspectRatioField.a(ratio);
			cNE cNE0 = new cNE(aspectRatioField, cNE.U, 0.0, 1000.0);
			cNE0.b(0.1);
			current = cNE0;
		}

		public void u(double x, double y, double width, double height)
		{
			if (width <= 0.0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			if (height <= 0.0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			double margin = cHV.F(10.0, cjA.V(50.0, cjA.V(width, height, 373, 347) / 3.0, 329, 359), '\u016D', 312);
			// The box is grown by margin on every side, so in cTq the inner band edge lands on the
			// caller's box. For example, x 0, width 300 and margin 50 give left -50 and width 400,
			// whose inner half-width 150 about center 150 spans 0 to 300.
			rectangleField.X(x - margin, y - margin, width + (2.0 * margin), height + (2.0 * margin));
			rectangleField.e(margin);
			cNE cNE1 = new cNE(rectangleField, cNE.y, 0.0, 1.0);
			cNE1.b(1.0);
			current = cNE1;
		}

		public void S(double x, double y, double radius)
		{
			if (radius <= 0.0)
			{
				throw new ArgumentException("Radius must be > 0");
			}
			double margin = cHV.F(10.0, cjA.V(50.0, radius / 3.0, 776, 806), '\u0131', 356);
			circleField.a(new cMc(x, y, 0.0));
			circleField.a(radius + margin);
			circleField.b(margin);
			cNE cNE2 = new cNE(circleField, cNE.y, 0.0, 1.0);
			cNE2.b(1.0);
			current = cNE2;
		}

		/// <summary>
		/// After this, vv returns result unchanged until another setup method is called.
		/// </summary>
		public void H()
		{
			current = null;
		}

		public cNf vv(cNl graph, cND context, cNA result)
		{
			if (current != null)
			{
				return current.vv(graph, context, result);
			}
			return result;
		}

		public void q(double x, double y, double width, double height)
		{
			if (width <= 0.0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			if (height <= 0.0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			// The ellipse is centred on the box, and both radii are grown by the margin, so the
			// box edge marks the inner end of the margin band.
			double margin = cHV.F(10.0, cjA.V(50.0, cjA.V(width / 3.0, height / 3.0, 809, 775), 255, 209), '\u01C5', 400);
			// On cTN, a(cNf) sets center while a(double) sets radiusY, and c sets radiusX.
			ellipseField.b(margin);
			ellipseField.a(new cMc(x + (width * 0.5), y + (height * 0.5), 0.0));
			ellipseField.c((width * 0.5) + margin);
			ellipseField.a((height * 0.5) + margin);
			cNE cNE3 = new cNE(ellipseField, cNE.y, 0.0, 1.0);
			cNE3.b(1.0);
			current = cNE3;
		}
	}
}
