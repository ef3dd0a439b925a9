/// <summary>
/// Gives each node a value in [0, 1]: the node's weight plus an adjustment based on how the
/// direction of its force changed between calls. A ForceHistory is kept per node view in a
/// dictionary keyed by the view. Each Evaluate call pushes the node's current force into that
/// history, which moves the stored vector to "previous" and recomputes the cosine of the angle
/// between the two. Whether that cosine kept or flipped its sign since the last push, and whether
/// it is positive, picks one of four weights that scale it. Nodes with energy 1 return 0 before
/// their history is touched.
/// </summary>
internal class AnisotropicForceModel : IMetric
{
    public const double UnitValue = 1d;
    public const double ZeroValue = 0d;

    internal double ForwardPositiveWeight;
    internal double ForwardNegativeWeight;
    internal double ReversePositiveWeight;
    internal double ReverseNegativeWeight;

    private System.Collections.Generic.IDictionary<object, object> histories;

    /// <summary>
    /// The arguments follow the constructor's order, so the defaults are forward negative
    /// 0.0099999, forward positive 0.0399999, reverse negative 0.01 and reverse positive 0.04.
    /// </summary>
    internal AnisotropicForceModel()
        : this(0.0099999d, 0.0399999d, 0.01d, 0.04d)
    {
    }

    internal AnisotropicForceModel(double forwardNegative, double forwardPositive, double reverseNegative, double reversePositive)
    {
        histories = new HashMap();
        ReverseNegativeWeight = reverseNegative;
        ForwardPositiveWeight = forwardPositive;
        ForwardNegativeWeight = forwardNegative;
        ReversePositiveWeight = reversePositive;
    }

    public virtual double Evaluate(INodeView nodeView, OrganicLayoutContext context)
    {
        // Returning here skips ComputeAnisotropicForce, so energy-1 nodes never gain or update a
        // history.
        if (nodeView.GetEnergy() == 1d)
        {
            return 0d;
        }
        var force = ComputeAnisotropicForce(nodeView);
        var value = nodeView.GetWeight() + force;
        // The sum is clamped to [0, 1]; for example, weight 0.98 plus a force of 0.04 × 1.0 gives
        // 1.02, which becomes 1.
        return System.Math.Max(0d, System.Math.Min(value, 1d));
    }

    internal virtual double ComputeAnisotropicForce(INodeView nodeView)
    {
        var history = GetHistory(nodeView);
        // Push must run before the cosines are read, because it shifts the old cosine into the
        // previous slot and computes the new one.
        history.Push(nodeView.GetForce());
        var cosine = history.GetCosine();
        // A product of zero or more means the cosine kept its sign, or one of them is zero, so the
        // "Positive" weights apply. A negative product means the sign flipped, so the "Negative"
        // weights apply. With defaults, previous 0.5 and current −0.8 give a negative product, and
        // a non-positive cosine picks ReverseNegativeWeight: 0.01 × −0.8 = −0.008.
        if (history.GetPreviousCosine() * cosine >= 0d)
        {
            if (cosine > 0d)
            {
                return ForwardPositiveWeight * cosine;
            }
            return ReversePositiveWeight * cosine;
        }
        if (cosine > 0d)
        {
            return ForwardNegativeWeight * cosine;
        }
        return ReverseNegativeWeight * cosine;
    }

    internal virtual ForceHistory GetHistory(INodeView nodeView)
    {
        // A new history is created and stored whenever the lookup yields null, so each view gets
        // its own history on first use.
        var history = (ForceHistory)histories[nodeView];
        if (history == null)
        {
            history = new ForceHistory();
            histories[nodeView] = history;
        }
        return history;
    }

    internal class ForceHistory
    {
        private ILayoutTarget currentVector;
        private ILayoutTarget previousVector;
        private double cosine;
        private double previousCosine;

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double GetPreviousCosine()
        {
            return previousCosine;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual ISegmentMetrics GetPreviousVector()
        {
            return previousVector;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual ISegmentMetrics GetCurrentVector()
        {
            return currentVector;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void Push(ISegmentMetrics vector)
        {
            // Components are copied into the history's own points rather than storing the caller's
            // vector, so the caller may reuse it.
            previousVector.SetX(currentVector.X());
            previousVector.SetY(currentVector.Y());
            previousVector.SetZ(currentVector.Z());
            currentVector.SetX(vector.X());
            currentVector.SetY(vector.Y());
            currentVector.SetZ(vector.Z());
            UpdateCosine();
        }

        private void UpdateCosine()
        {
            // The old cosine is saved first, so the history always holds the two most recent
            // cosines.
            previousCosine = cosine;
            var currentLength = currentVector.Length();
            var previousLength = previousVector.Length();
            // When either vector has zero length, as on the first push (previous is still the zero
            // point), the cosine is 0 instead of a division by zero.
            if (currentLength != 0d)
            {
                if (previousLength != 0d)
                {
                    // Normalised dot product; for example, (1, 0, 0) against (0, 2, 0) gives 0 / 2
                    // = 0, and (1, 0, 0) against (−3, 0, 0) gives −1.
                    cosine = (currentVector.X() * previousVector.X() + currentVector.Y() * previousVector.Y() + currentVector.Z() * previousVector.Z()) / (currentLength * previousLength);
                    return;
                }
            }
            cosine = 0d;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double GetCosine()
        {
            return cosine;
        }

        public ForceHistory()
        {
            currentVector = new Point3F();
            previousVector = new Point3F();
        }
    }
}
