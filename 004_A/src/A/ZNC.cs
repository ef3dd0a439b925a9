namespace A
{
	internal class ZNC : ANC
	{
		private readonly ABE source;
		private double value;
		internal ZNC(int layer, int position, ABE source) : base(position, layer)
		{
			this.source = source;
		}
		internal virtual ABE S()
		{
			return this.source;
		}
		internal virtual double P()
		{
			return this.value;
		}
		public virtual void S(TNC[] layers)
		{
			double ownLayerValue = layers[this.F].L();
			double anchorCenter = this.I.K();
			double anchorLayerValue = layers[this.I.F].L();
			ANC current = this;
			do
			{
				current = (current.Q != null) ? ((ANC)current.Q.W) : ((ANC)current.Z.W);
			}
			while (current.brg == 0.0);
			double targetCenter = current.K();
			double targetLayerValue = layers[current.F].L();
			bool direction = SO.BO.L(anchorCenter, targetCenter);
			double delta = SO.BO.S(anchorCenter, targetCenter, direction);
			// Fraction of the way from the anchor's layer to the target's layer; for example, 0.5
			// is halfway.
			double ratio = (ownLayerValue - anchorLayerValue) / (targetLayerValue - anchorLayerValue);
			this.value = SO.BO.S(anchorCenter + ratio * delta);
		}
	}
}
