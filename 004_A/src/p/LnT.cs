/*
 * Holds five Lng-wrapped settings and exposes getters and setters for their double and Lng.TKI
 * parts. The constructor builds each setting from an Lny source, the Lng.D constant, two numbers
 * and a starting Lng.TKI and double. jv passes all five to an LLh after the base class has added
 * its own. f maps one double onto three values at once: the backloop double and the int values
 * held by the LgF and LgO sources. The int accessors rely on those sources keeping the types the
 * factories return.
 */
using Lgx = p.Lgx;
namespace p
{
	internal class LnT:LnW
	{
		internal Lng edgeDistance;
		internal Lng crossingPenalty;
		internal Lng preferredDistanceBetweenLayers;
		internal Lng backloopDistance;
		internal Lng crossingOptimization;
		/// <summary>
		/// Ga, GZ, X and J are virtual, so a subclass override runs before that subclass's own
		/// constructor body and cannot rely on its fields being set yet. crossingOptimization
		/// always gets a new LgM, with no factory method.
		/// </summary>
		public LnT()
		{
			edgeDistance = new Lng(Ga(), Lng.D, 0, 50);
            edgeDistance.a(Lng.L);
			edgeDistance.b(1);
			crossingPenalty = new Lng(GZ(), Lng.D, 0, 50);
            crossingPenalty.a(Lng.L);
			crossingPenalty.b(1);
			preferredDistanceBetweenLayers = new Lng(X(), Lng.D, 0, 200);
            preferredDistanceBetweenLayers.a(Lng.U);
			preferredDistanceBetweenLayers.b(0.3);
            backloopDistance = new Lng(J(), Lng.D, 0, 10000);
            backloopDistance.a(Lng.L);
			backloopDistance.b(0);
			crossingOptimization = new Lng(new LgM(), Lng.D, 0, 1);
            crossingOptimization.a(Lng.E);
			crossingOptimization.b(0.01);
        }
		
		/// <summary>
		/// X, Ga, GZ and J are the override points for each setting's source. A GZ override must
		/// still return an LgO and a Ga override an LgF, or the casts in ct, cu, cv and cw fail.
		/// </summary>
		internal virtual Lgx.TrM X()
		{
			return new Lgx.TrM();
		}
		
		internal virtual Lny Ga()
		{
			return new LgF();
		}
		
		internal virtual Lny GZ()
		{
			return new LgO();
		}
		
		internal virtual Lny J()
		{
			return new LgW();
		}
		
		/// <summary>
		/// The base registrations come first, then the five settings in this fixed order.
		/// </summary>
		public override void  jv(LLh target)
		{
			base.jv(target);
			target.a((Lny) edgeDistance);
			target.a((Lny) crossingPenalty);
			target.a((Lny) crossingOptimization);
			target.a((Lny) preferredDistanceBetweenLayers);
			target.a((Lny) backloopDistance);
		}

        /// <summary>
        /// k and b(double) read and write the crossingPenalty double, and c and d(Lng.TKI) do the
        /// same for its Lng.TKI. The same pattern repeats below for the other settings, with
        /// overloads told apart only by parameter type.
        /// </summary>
        public virtual double k()
		{
			return crossingPenalty.e();
		}

        public virtual void b(double value)
		{
			crossingPenalty.b(value);
		}

        public virtual Lng.TKI c()
        {
            return crossingPenalty.c();
        }

        public virtual void d(Lng.TKI value)
        {
            crossingPenalty.a(value);
        }

        public virtual double d()
		{
			return edgeDistance.e();
		}

        public virtual void e(double value)
		{
			edgeDistance.b(value);
		}

        public virtual Lng.TKI h()
        {
            return edgeDistance.c();
        }

        public virtual void a(Lng.TKI value)
        {
            edgeDistance.a(value);
        }

        public virtual double a()
		{
			return crossingOptimization.e();
		}

        public virtual void c(double value)
		{
			crossingOptimization.b(value);
		}

        public virtual Lng.TKI e()
		{
			return crossingOptimization.c();
		}

        public virtual void b(Lng.TKI value)
        {
            crossingOptimization.a(value);
        }

        /// <summary>
        /// V reads preferredDistanceBetweenLayers. Its double setter is d(double), and j and
        /// c(Lng.TKI) cover its Lng.TKI.
        /// </summary>
        public virtual double V()
		{
            return preferredDistanceBetweenLayers.e();
		}

        /// <summary>
        /// Reads the backloopDistance double, which a(double) writes and f sets through that
        /// method.
        /// </summary>
        public virtual double b()
		{
			return backloopDistance.e();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "value")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public virtual void a(double value)
		{
			backloopDistance.b(value);
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "value")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public virtual void d(double value)
		{
			preferredDistanceBetweenLayers.b(value);
		}

        public virtual Lng.TKI j()
        {
            return preferredDistanceBetweenLayers.c();
        }

        public virtual void c(Lng.TKI value)
        {
            preferredDistanceBetweenLayers.a(value);
        }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "value")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public virtual int ct()
		{
			// The cast throws InvalidCastException if GZ was overridden to return something other
			// than an LgO.
			return ((LgO) crossingPenalty.d()).a(); 
		} 
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "value")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public virtual void cu(int value)
		{
			((LgO) crossingPenalty.d()).a(value); 
		} 
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "value")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public virtual int cv()
		{
			// The cast throws InvalidCastException if Ga was overridden to return something other
			// than an LgF.
			return ((LgF) edgeDistance.d()).a(); 
		} 
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "value")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public virtual void cw(int value)
		{
			((LgF) edgeDistance.d()).a(value); 
		} 
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "value")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public virtual void f(double value)
        {
            // A NaN argument fails every comparison in this chain and ends up in the final else
            // branch.
            if (value == 0)
            {
                a(0);
                cw(1);
                cu(1);
            }
            else if (value < 0.2)
            {
                // Negative values also take this branch, because only the upper bound is tested.
                a(0);
                cw(2);
                cu(1);
            }
            else if (value < 0.4)
            {
                // The branches for values below 0.4 and below 0.5 set identical values.
                a(0);
                cw(2);
                cu(2);
            }
            else if (value < 0.5)
            {
                a(0);
                cw(2);
                cu(2);
            }
            else if (value < 0.6)
            {
                a(0);
                cw(3);
                cu(2);
            }
            else if (value < 0.7)
            {
                a(0);
                cw(3);
                cu(3);
            }
            else if (value < 0.8)
            {
                // Example: f(0.75) fails every earlier test and lands here, so backloopDistance
                // becomes 0.1 and the LgF and LgO ints both become 3.
                a(0.1);
                cw(3);
                cu(3);
            }
            else if (value < 0.9)
            {
                a(0.3);
                cw(3);
                cu(3);
            }
            else if (value < 1)
            {
                a(0.6);
                cw(3);
                cu(3);
            }
            else
            {
                // An argument of exactly 1 or anything above it ends here, giving a backloop
                // double of 2 with both ints at 3.
                a(2);
                cw(3);
                cu(3);
            }
        }
	}
}
