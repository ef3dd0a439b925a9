namespace W
{
	/// <summary>
	/// The base class for discretized position based labels.
	/// </summary>
	/// <see cref="T:W.Kpn">SideBasedDiscretizedLabelCreator</see>
	/// <see cref="T:W.KpK">CenterBasedDiscretizedLabelCreator</see>
	public class Kpo : KpX
	{
		/// <summary>
		/// These fields are exposed only as read-only properties here, so only code inside the
		/// assembly sets them.
		/// </summary>
		internal double brq;

		internal int F;

		/// <summary>
		/// Gets the number of discrete label positions on one side of the owner object.
		/// </summary>
		/// <see cref="P:W.Kpo.k">LabelDistance</see>
		/// <returns>the number of discrete label positions on one side or the owner.</returns>
		public virtual int G
		{
			get
			{
				return this.F;
			}
		}

		/// <summary>
		/// Gets the distance from the label owner's border.
		/// </summary>
		/// <returns>The label distance.</returns>
		public virtual double k
		{
			get
			{
				return this.brq;
			}
		}
	}
}
