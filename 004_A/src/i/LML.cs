using @H;
using @Q;
using @c;
using @zc;

namespace @i
{

	/// <summary> 
	/// Runs and times the routing and edge ordering steps on an orthogonal
	/// representation and stores the resulting node positions.
	/// </summary> 
	internal sealed class LML
	{

		/// <summary> 
		/// The orthogonal representation to compute.
		/// </summary> 
		private LOh representation;

		/// <summary> 
		/// The optional step run before the main step.
		/// </summary> 
		private zr preStep;

		/// <summary> 
		/// The main step.
		/// </summary> 
		private LMN mainStep;

		private bool flag;

		/// <summary> 
		/// The time measured before the steps run.
		/// </summary> 
		private int initTime;

		/// <summary> 
		/// The time taken by the optional step.
		/// </summary> 
		private int preStepTime;

		/// <summary> 
		/// The time taken by the main step.
		/// </summary> 
		private int mainStepTime;

		/// <summary> 
		/// The time taken by the edge ordering step.
		/// </summary> 
		private int orderTime;

		/// <summary>
		/// The algorithm to determine an edge order; 3 skips the ordering step.
		/// </summary>
		private int orderMode = 3;

		public LML()
		{
		}

		/// <summary> 
		/// Sets the orthogonal repesentation to compute.
		/// </summary> 
		public void a(LOh value)
		{
			representation = value;
		}

		/// <summary> 
		/// Sets the main step.
		/// </summary> 
		public void a(LMN value)
		{
			mainStep = value;
		}

		/// <summary> 
		/// Sets the optional step run before the main step.
		/// </summary> 
		public void a(zr value)
		{
			preStep = value;
		}

		/// <summary>
		/// Returns the edge order algorithm.
		/// </summary>
		/// <returns> The edge order algorithm. </returns>
		public int d()
		{
			return orderMode;
		}

		/// <summary>
		/// Selects the algorithm used for determining the edge order.
		/// </summary>
		/// <param name="value"> the edge order algorithm. </param>
		public void a(int value)
		{
			orderMode = value;
		}

		public bool b()
		{
			return flag;
		}

		public void a(bool value)
		{
			flag = value;
		}

		public void a(Nw positions)
		{
			Lc timer = new Lc();
			LDY x = new LDY(0, representation);
			LDY y = new LDY(1, representation);

			// Each reading is followed by y(), so every time after this one covers only the step
			// before it.
			initTime = (int) timer.c();
			timer.y();
			if (preStep != null)
			{
				preStep.kb(representation, x, y);
				this.preStepTime = (int) timer.c();
				timer.y();
			}
			mainStep.kR(representation, x, y);
			mainStepTime = (int) timer.c();
			timer.y();
			// Mode 3 skips the ordering step and leaves orderTime at its old value.
			if (orderMode != 3)
			{
				LDT ordering = new LDT();
				ordering.a(orderMode);
				ordering.kR(representation, x, y);
				this.orderTime = (int) timer.c();
			}
			NM nodes = representation.p().xm();
			while (nodes.D)
			{
				NF node = nodes.O;
				// Positions are stored as (column, row), with x giving the column and y giving the
				// row.
				int row = y.GI(node).k();
				int column = x.GI(node).k();
				positions.N(node, new LO(column, row));
				nodes.Ph();
			}
			// Called only after the positions are read, since the values are needed above.
			y.E();
			x.E();
		}

		/// <summary> 
		/// Returns the time measured before the steps run.
		/// </summary> 
		public int c()
		{
			return initTime;
		}

		/// <summary>
		/// Returns the time taken by the optional step.
		/// </summary>
		public int e()
		{
			return preStepTime;
		}

		/// <summary>
		/// Returns the time taken by the main step.
		/// </summary>
		public int f()
		{
			return mainStepTime;
		}

		/// <summary>
		/// Returns the time taken by the edge ordering step.
		/// </summary>
		public int a()
		{
			return orderTime;
		}
	}
}
