/*
 * Models a spring between two node boxes. Recompute sets the ideal length and the stiffness from
 * the current center distance, and UpdateEnergy then returns stiffness times the squared deviation
 * from that length. Recompute must therefore run before UpdateEnergy.
 */
using System;
using System.Linq;

#pragma warning disable 108

internal class SpringForce
{
    /// <summary>
    /// Upper bound on how far an overlapping pair's ideal length is stretched.
    /// </summary>
    private  const double MaxOverlapFactor =  3D / 2D;
    private NodeBox from;
    private NodeBox to;
    private double idealLength;
    private double stiffness;
    private double energy;

    internal  SpringForce(NodeBox fromBox, NodeBox toBox)
    {
      from = fromBox;
      to = toBox;
    }

    internal virtual void SetFrom(NodeBox box)
    {
      from = box;
    }

    internal virtual void SetTo(NodeBox box)
    {
      to = box;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double IdealLength()
    {
      return idealLength;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double Energy()
    {
      return energy;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double Stiffness()
    {
      return stiffness;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual NodeBox From()
    {
      return from;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual NodeBox To()
    {
      return to;
    }

    public virtual void Recompute()
    {
      double value = Distance();
      // When both boxes are fixed, the ideal length is the current distance, so the spring has no
      // energy where they stand.
      if (from.IsFixed() && to.IsFixed())
      {
        idealLength = value;
      }
      else if (NodeBox.Overlaps(from, to))
      {
        // Example: distance 10 with an overlap factor of 2.5 is capped at 1.5, which gives an
        // ideal length of 16.
        double value2 = Math.Min(ComputeOverlapFactor(from, to), MaxOverlapFactor);
        idealLength = value*value2 +  1D;
      }
      else
      {
        idealLength = value;
      }
      // Stiffness falls with the square of the ideal length, so longer springs pull more weakly.
      stiffness =  1D/(idealLength*idealLength);
    }

    private static double ComputeOverlapFactor(NodeBox first, NodeBox second)
    {
      double dx = first.GetCenterX() - second.GetCenterX();
      // Example: widths 20 and 20 with dx 10 give 2, and heights 10 and 10 with dy 4 give 2.5. The
      // result is max(1, min(2, 2.5)) = 2. A zero offset uses the cap.
      double factorX = dx == 0D ? MaxOverlapFactor : (first.GetBoxWidth() + second.GetBoxWidth())/(2D*Math.Abs(dx));
      double dy = first.GetCenterY() - second.GetCenterY();
      double factorY = dy == 0D ? MaxOverlapFactor : (first.GetBoxHeight() + second.GetBoxHeight())/(2D*Math.Abs(dy));
      return Math.Max(1D, Math.Min(factorX, factorY));
    }

    public virtual double Distance()
    {
      double dx = from.GetCenterX() - to.GetCenterX();
      double dy = from.GetCenterY() - to.GetCenterY();
      return Math.Sqrt(dx*dx + dy*dy);
    }

    public virtual double UpdateEnergy()
    {
      double d0 = Distance() - idealLength;
      energy = stiffness*d0*d0;
      return energy;
    }

    public virtual NodeBox OtherEnd(NodeBox box)
    {
      // Any box that is not from gets from back, even one that is not to.
      if (from != box)
      {
        return from;
      }
      return to;
    }
}
