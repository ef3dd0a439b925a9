/*
 * Builds a node's shape from its stored layout with the identity matrix and sets connector options
 * from the direction and the incoming edge's sj constraint; H then returns shape.Pt(). ng returns
 * no processor and pV does nothing.
 */
namespace zaldaNia.Layout.Layered
{
	public class nQs : VH
	{
		public virtual Ve ng(VM layout, pn graph, DH root)
		{
			return null;
		}

		public virtual void pV(DH node, pp connectors)
		{
		}

		public virtual VM.Adg H(DD layouts, DD shapes, pn graph, DH node, VC direction)
		{
			VM.Adg layout = (VM.Adg) layouts.l(node);
			neC shape = new neC(neM.AEX.I, layout);
			neO.AEf connector = new neO.AEf(shape, shape);
			shape.W();
			Dp edge = node.a;
			sj constraint;
			// When node.a is null, or sj.I finds no constraint for it, a constraint built from sK
			// value 0 is used.
			if (edge != null)
			{
				constraint = sj.I(graph, edge);
				if (constraint == null)
				{
					constraint = sj.I((sK) 0);
				}
			}
			else
			{
				constraint = sj.I((sK) 0);
			}

			// Each direction ends with one fixed call (gB, gV, W or gy with 1), which runs
			// whatever P is.
			switch ((sbyte) direction)
			{
				case 0:
					switch ((sbyte) constraint.P)
					{
						case 2:
							connector.G(0, true);
							connector.k(0, true);
							break;
						case 4:
							connector.k(0, true);
							break;
						case 8:
							connector.o(0, true);
							break;
					}
					connector.gB(1);
					break;
				case 1:
					switch ((sbyte) constraint.P)
					{
						case 1:
							connector.N(0, true);
							break;
						case 2:
							connector.G(0, true);
							break;
						case 8:
							connector.o(0, true);
							connector.N(0, true);
							break;
					}
					connector.gV(1);
					break;
				case 2:
					switch ((sbyte) constraint.P)
					{
						case 1:
							connector.N(0, true);
							connector.o(1, true);
							break;
						case 4:
							connector.k(0, true);
							break;
						case 8:
							connector.o(0, true);
							break;
					}
					connector.W(1);
					break;
				case 3:
					switch ((sbyte) constraint.P)
					{
						case 1:
							connector.N(0, true);
							break;
						case 2:
							connector.G(0, true);
							break;
						case 4:
							connector.k(0, true);
							connector.N(0, true);
							break;
					}
					connector.gy(1);
					break;
			}

			// The shape is updated again after the connector options, then finished with PP before
			// Pt produces the result.
			shape.W();
			shape.PP();
			return shape.Pt();
		}

		public nQs()
		{
		}
	}
}
