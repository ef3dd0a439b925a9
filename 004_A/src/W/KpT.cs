namespace W
{
	/// <summary>
	/// A registry class that implements several methods of the
	/// <see cref="T:W.Hc" /> interface but delegates the actual calculation to
	/// several other instances of that interface.
	/// </summary>
	/// <seealso cref="T:W.Hc">OrientedRectangleIndicatorInstaller</seealso>
	public class KpT : Hc
	{
		internal System.Collections.Generic.IList<Hc> brp;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:W.KpT" /> class.
		/// </summary>
		public KpT()
		{
			this.brp = new System.Collections.Generic.List<Hc>();
		}

		/// <summary>
		/// Returns whether or not all registered
		/// <see cref="T:W.Hc">OrientedRectangleIndicatorInstaller</see>
		/// instances handle the given source port.
		/// </summary>
		/// <param name="sourcePort">The source port.</param>
		/// <returns>
		/// <see langword="true" /> if this indicator installer handles the given sourcePort,
		/// otherwise <see langword="false" />.
		/// </returns>
		public virtual bool HU(sv sourcePort)
		{
			// call this method for each installer registered at the container.
			foreach (Hc installer in this.brp)
			{
				if (!installer.HU(sourcePort))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Installs an oriented rectangle indicator on a concrete source port using the registered
		/// <see cref="T:W.Hc">OrientedRectangleIndicatorInstaller</see>
		/// objects.
		/// If there is no registered installer, the call is ignored.
		/// </summary>
		/// <param name="sourcePort">The source port to attach the indicator to.</param>
		public virtual void Hf(sv sourcePort)
		{
			// call installOn(sourcePort) for each installer registered at the container.
			if (this.brp.Count > 0)
			{
				foreach (Hc installer in this.brp)
				{
					installer.Hf(sourcePort);
				}
			}
		}

		/// <summary>
		/// Registers a <see cref="T:W.Hc">OrientedRectangleIndicatorInstaller</see>
		/// to this oriented rectangle indicator installer container.
		/// The installers are called in the order they are registered.
		/// </summary>
		/// <param name="installer">The OrientedRectangleIndicatorInstaller to register at this container.</param>
		public virtual void A(Hc installer)
		{
			// Appending keeps the registration order, which is the call order. Duplicates are not
			// filtered out.
			this.brp.Insert(this.brp.Count, installer);
		}

		/// <summary>
		/// Registers a collection of
		/// <see cref="T:W.Hc">OrientedRectangleIndicatorInstaller</see>
		/// instances to this oriented rectangle indicator installer container.
		/// The installers are called in the collections' iteration order.
		/// <para>See</para>
		/// <see cref="M:W.KpT.A(W.Hc)">AddInstaller(OrientedRectangleIndicatorInstaller)</see>
		/// </summary>
		/// <param name="installers">The collection of OrientedRectangleIndicatorInstaller instances
		/// to register at this container.</param>
		public virtual void I(System.Collections.Generic.ICollection<Hc> installers)
		{
			foreach (Hc installer in installers)
			{
				this.brp.Insert(this.brp.Count, installer);
			}
		}

		/// <summary>
		/// Gets or sets the collection of installers that are registered for this
		/// oriented rectangle indicator installer container.
		/// <para>See</para>
		/// <see cref="M:W.KpT.A(W.Hc)">AddInstaller(OrientedRectangleIndicatorInstaller)</see>
		/// </summary>
		/// <returns>a list of OrientedRectangleIndicatorInstaller objects, representing
		/// the installers that are currently registered for this container.</returns>
		public virtual System.Collections.Generic.IList<Hc> F
		{
			get
			{
				return this.brp;
			}
			// The assigned list is stored as given, not copied, so later changes to it by the
			// caller affect this container.
			set
			{
				this.brp = value;
			}
		}

		/// <summary>
		/// Removes all installers.
		/// <para>See</para>
		/// <see cref="M:W.KpT.A(W.Hc)">AddInstaller(OrientedRectangleIndicatorInstaller)</see>
		/// </summary>
		public virtual void M()
		{
			// This clears the current list, including a list that was assigned through F.
			this.brp.Clear();
		}
	}
}
