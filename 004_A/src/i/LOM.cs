/*
 * Adds a rotation contribution to a node by loading the components of the node's h7 point into
 * vec, passing vec through Qe, scaling it by a node-dependent speed and the configured rotation
 * speed, and handing it to the node through b. Nodes with a zero h6, an h9 of exactly 1.0, a zero
 * speed or an h7 point for which eu holds are left unchanged.
 */
using System;
namespace i {
	/// <summary>
	/// Force model that causes nodes to rotate.
	/// </summary>
	internal sealed class LOM : LBF {
		private double rotationSpeed;

		/// <summary>
		/// Creates a new instance of <tt>LOM</tt> with a default rotation speed parameter of 100.
		/// </summary>
		internal LOM() : this(100d) {
		}

		/// <summary>
		/// Creates a new instance of <tt>LOM</tt>.
		/// </summary>
		internal LOM(double speed) {
			rotationSpeed = speed;
		}

		[System.Runtime.CompilerServices.SpecialName] public double a() { return rotationSpeed; }

		[System.Runtime.CompilerServices.SpecialName] public void a(double value) { rotationSpeed = value; }
		 
		public void kW(LNL.Ykr node, LNg data, LNM vec) {
			double nMass = node.h6();
			if(nMass == 0)
				return;
			if(node.h9() == 1.0)
				return;
			// The speed comes from the node's h6 value through eT.i, and a zero result stops here
			// so no zero vector reaches the node.
			double speed = eT.i(nMass, 'Ο', 962);
			if(speed == 0)
				return;

			LNB gCenter = node.h7();
			if(gCenter.eu())
				return;

			vec.kO(gCenter.ex(), gCenter.ez(), gCenter.e1());
			vec.Qe();
			// Example: an h9 of 0.25, a speed of 2 and the default rotation speed of 100 give a
			// factor of 0.75 * 2 * 100 = 150.
			vec.ux((1 - node.h9()) * speed * rotationSpeed);

			node.b((LNB)vec);
		}

		internal static double S(double x, double y, char receiver, int ordinal) {
			double power = 0;
			int[] table = cO.YYU.Nm;
			byte[] bytes = LOT.Ny;
			int[] other = aF.G;
			int counter = 0;
			int state = table[38] - 439;
			
			while(true) {
				switch(state) {
					case 1:
					case 3:
						power = System.Math.Pow(x, y);
						state = 9;
						break;
					
					case 2:
					case 11:
						power = 1.7048095653517592;
						state = 9;
						break;
					
					case 4:
						state = 5;
						break;
					
					case 5:
						state = ((receiver ^ ordinal) - 111 ^ counter) == 0 ? 1 : 2;
						break;
					
					case 6:
						return power;
					
					case 8:
						state = other[289] - 53163;
						break;
					
					case 9:
						counter++;
						state = (receiver * receiver + receiver) % 2 == 0 ? bytes[108] - 22 : 8;
						break;
					
					default:
						counter = 0;
						state = table[38] - 439;
						break;
				}
			}
		}
	}
}
