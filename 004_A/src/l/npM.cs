/*
 * Sums the forces of the parts that iX returns for a node. A single buffer is reused for every
 * part, with iH called on it first.
 */
namespace @l
{
	internal abstract class npM : nnj
	{
		private nng buffer;

		public npM()
		{
			buffer = new nDf();
		}

		protected abstract DX iX(nna node, nne context);

		public virtual nnT DD(nna node, nne context, nng force)
		{
			DX parts = this.iX(node, context);
			if (parts != null && !parts.S)
			{
				for (int index = 0; index < parts.i; index++)
				{
					nnj part = (nnj)parts.M(index);
					buffer.iH();
					// Each part's result is merged into force through Un, so the incoming force is
					// added to, not replaced.
					force.Un(part.DD(node, context, buffer));
				}
			}
			return force;
		}
	}
}
