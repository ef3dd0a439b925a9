/*
 * Holds one candidate placement for a label: its oriented bounds, the parameter object that
 * produced them, the owning label, a flag, a ratio in [0,1] and two slack values. Axis-parallel
 * bounds and location are worked out on demand from the oriented box. ToAxisParallel handles four
 * axis-aligned orientations, and the box's own U is used for any other. ZS copies the parameter
 * and bounds onto the owner and records that it ran, which HS then reports.
 */
using System;
namespace A
{
	public class DQE : EY
	{
		private TY orientedBounds;
		private object parameter;
		private TQE owner;
		private bool applied = false;
		private double slackWidth = 0.0;
		private double slackHeight = 0.0;
		private double ratio = 0.0;
		private bool flagged;

		public DQE(RY location, LY size, object parameter, TQE owner) : this(location, size, parameter, owner, false)
		{
		}

		public DQE(RY location, LY size, object parameter, TQE owner, bool flagged)
		{
			// The second coordinate is shifted by the size's P component, so location (10, 20)
			// with size (30, 5) gives TY(10, 25, 30, 5).
			orientedBounds = new TY(location.S, location.P + size.P, size.S, size.P);
			this.parameter = parameter;
			this.owner = owner;
			this.flagged = flagged;
		}

		public DQE(TY orientedBounds, object parameter, TQE owner, bool flagged)
		{
			this.orientedBounds = orientedBounds;
			this.parameter = parameter;
			this.owner = owner;
			this.flagged = flagged;
		}

		public DQE(TY orientedBounds, object parameter, TQE owner) : this(orientedBounds, parameter, owner, false)
		{
		}

		public virtual double LS
		{
			get
			{
				return ratio;
			}
			set
			{
				// Both ends are inclusive, so 0 and 1 are stored and anything outside throws.
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentException("Value does not lie in interval [0,1]");
				}
				ratio = value;
			}
		}

		/// <summary>
		/// Gets the label parameter of this layout data.
		/// </summary>
		public virtual object TS
		{
			get
			{
				return parameter;
			}
		}

		public virtual RY RS
		{
			get
			{
				// Prefers the axis-parallel box built by ToAxisParallel and falls back to the
				// oriented box's own U only when that conversion returns null.
				AY bounds = ToAxisParallel(orientedBounds);
				if (bounds != null)
				{
					return bounds.RS;
				}
				return orientedBounds.U.RS;
			}
		}
		public virtual LY DE
		{
			get
			{
				return U;
			}
		}
		public virtual double KS
		{
			get
			{
				return RS.T;
			}
		}
		public virtual double FS
		{
			get
			{
				return RS.R;
			}
		}
		public virtual double HE
		{
			get
			{
				return DE.HE;
			}
		}
		public virtual double UE
		{
			get
			{
				return DE.UE;
			}
		}
		public virtual AY U
		{
			get
			{
				AY bounds = ToAxisParallel(orientedBounds);
				if (bounds != null)
				{
					return bounds;
				}
				return orientedBounds.U;
			}
		}
		public virtual TY VS
		{
			get
			{
				return orientedBounds;
			}
		}

		/// <summary>
		/// Converts only when (OE, GE) is (0,-1), (0,1), (1,0) or (-1,0); every other pair,
		/// including tilted boxes, returns null. For example, (1,0) swaps the sides into AY(QE, ME,
		/// UE, HE), and (0,-1) moves the second coordinate down by UE.
		/// </summary>
		private static AY ToAxisParallel(TY bounds)
		{
			if (bounds.OE == 0 && bounds.GE == -1)
			{
				return new AY(bounds.QE, bounds.ME - bounds.UE, bounds.HE, bounds.UE);
			}
			if (bounds.OE == 0 && bounds.GE == 1)
			{
				return new AY(bounds.QE - bounds.HE, bounds.ME, bounds.HE, bounds.UE);
			}
			if (bounds.OE == 1 && bounds.GE == 0)
			{
				return new AY(bounds.QE, bounds.ME, bounds.UE, bounds.HE);
			}
			if (bounds.OE == -1 && bounds.GE == 0)
			{
				return new AY(bounds.QE - bounds.UE, bounds.ME - bounds.HE, bounds.UE, bounds.HE);
			}
			return null;
		}

		public virtual TQE AS
		{
			get
			{
				return owner;
			}
		}
		public virtual bool IS
		{
			get
			{
				return flagged;
			}
		}
		/// <summary>
		/// The owner's parameter is set before its bounds, and applied becomes true only after both
		/// calls return, so if either throws, HS stays false.
		/// </summary>
		public virtual void ZS()
		{
			owner.F = parameter;
			owner.K.NS(orientedBounds);
			applied = true;
		}

		public virtual double QS
		{
			get
			{
				return slackWidth;
			}
			set
			{
				slackWidth = value;
			}
		}
		public virtual double MS
		{
			get
			{
				return slackHeight;
			}
			set
			{
				slackHeight = value;
			}
		}
		/// <summary>
		/// Total slack, e.g. QS 2.5 and MS 1.5 give 4.0.
		/// </summary>
		public virtual double DS
		{
			get
			{
				return slackWidth + slackHeight;
			}
		}
		/// <summary>
		/// Returns the static data set at construction time.
		/// </summary>
		public virtual object JS
		{
			get
			{
				return parameter;
			}
		}
		/// <summary>
		/// Determines whether applying was called or not.
		/// </summary>
		public virtual bool HS
		{
			get
			{
				return applied;
			}
		}
		/// <summary>
		/// Returns a string representation for this instance
		/// </summary>
		public override string ToString()
		{
			// Calls owner.ToString() directly, so a null owner makes this throw a
			// NullReferenceException.
			return "Label: " + owner.ToString() + " Location: " + RS.ToString();
		}
	}
}
