/*
 * Creates BLB constraints and groups them by key in a map that it exposes through I. When a graph
 * is given, the map is registered on it under ESC.G, wrapped by AOM.I. P unregisters it and then
 * drops the map, so all constraints must be created before P is called. The U overloads create
 * type 1, the R overloads type -1, L type 0, and H and S reference-less types 2 and -2. Each
 * constraint is appended to its key's TGC list.
 */
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
using zaldaNia.jalsaTro.Layout;

namespace A
{
    /// <inheritdoc />
    internal class PRB : PSC
    {
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        private BCC memento;

        /// <summary> Creates a new instance of this factory.</summary>
        /// <remarks>
        /// If a graph is given, the constraints are registered on it and
        /// removed again when <see cref="P"/> is called.
        /// </remarks>
        public PRB(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            this.graph = graph;
            // The map is created here and returned directly through I, so callers see the same
            // live map that later additions change.
            memento = DNM.L();
            if (graph != null)
            {
                graph.EM(ESC.G, AOM.I(memento));
            }
        }

        /// <inheritdoc />
        public virtual object I
        {
            get
            {
                return memento;
            }
        }

        /// <inheritdoc />
        public virtual void P()
        {
            // After P both fields are null, so further constraint creation or D calls need a new
            // instance.
            if (graph != null)
            {
                graph.UM(ESC.G);
                graph = null;
            }
            memento = null;
        }

        /// <inheritdoc />
        public virtual ISC U(object reference, object key)
        {
            // Type 1 with the default amount 1; the R overloads mirror these three with type -1.
            BLB constraint = new BLB((sbyte)1, reference, 1);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual ISC U(object reference, object key, int amount)
        {
            BLB constraint = new BLB((sbyte)1, reference, amount);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual ISC U(object reference, object key, int amount, int modifier)
        {
            BLB constraint = new BLB((sbyte)1, reference, amount, modifier);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual ISC R(object reference, object key)
        {
            BLB constraint = new BLB((sbyte)-1, reference, 1);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual ISC R(object reference, object key, int amount)
        {
            BLB constraint = new BLB((sbyte)-1, reference, amount);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual ISC R(object reference, object key, int amount, int modifier)
        {
            BLB constraint = new BLB((sbyte)-1, reference, amount, modifier);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual ISC L(object reference, object key)
        {
            // L creates type 0 with amount 0; H and S below carry no reference and use types 2 and
            // -2.
            BLB constraint = new BLB((sbyte)0, reference, 0);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual ISC H(object key)
        {
            BLB constraint = new BLB((sbyte)2, (object)null, 0);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual ISC S(object key)
        {
            BLB constraint = new BLB((sbyte)-2, (object)null, 0);
            AddConstraint(key, constraint);
            return constraint;
        }

        /// <inheritdoc />
        public virtual void D(object key)
        {
            // Clears the key's entry, which drops all its constraints; the next AddConstraint for
            // the key starts a new list.
            memento.T(key, null);
        }

        /// <summary>Stores the given constraint in the set of constraints for the given key.</summary>
        private void AddConstraint(object key, BLB constraint)
        {
            // Constraints added under one key accumulate in a single TGC that is created on first
            // use; duplicates are not filtered.
            TGC constraints = (TGC)memento.F(key);
            if (constraints == null)
            {
                constraints = new TGC();
                memento.T(key, constraints);
            }
            constraints.K((object)constraint);
        }
    }
}
