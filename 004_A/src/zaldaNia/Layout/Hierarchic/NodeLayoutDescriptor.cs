using System;
using Algorithms = zaldaNia.Algorithms;
using YPoint = zaldaNia.Algorithms.Geometry.YPoint;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Describes the layout properties for node sizes, node label and port positions.
  /// </summary>
  public class NodeLayoutDescriptor
  {
    /// <summary>
    /// Sets the preferred distance ratio of ports from their owner node for
    /// the specified border.
    /// </summary>
    /// <remarks>
    /// Based on the given side from which an edge exits or enters a node port,
    /// setting a ratio greater than 0 ensures that the port is placed not
    /// directly on the node border, but with a distance to the border.
    /// This distance is calculated by multiplying the port size with the given ratio.
    /// </remarks>
    /// <param name="side">specifies one of the node sides which is subject to the ratio assignment</param>
    /// <param name="ratio">specifies the port border gap scaling ratio, must be non-negative.</param>
    public virtual void SetPortBorderGapRatio(int side, double ratio)
    {
      // The side is used as an array index, so only 0 to 3 are valid; anything else throws from
      // the array access.
      if (ratio < 0)
      {
        throw new ArgumentException("Border gap ratio must be non-negative: " + ratio);
      }
      this.portBorderGapRatios[side] = ratio;
    }

    /// <summary>
    /// Sets the preferred distance ratios of ports from their owner node independent of the node side,
    /// i.e. for all four node sides.
    /// </summary>
    /// <remarks>
    /// Based on the given side from which an edge exits or enters a node port,
    /// setting a ratio greater than 0 ensures that the port is placed not
    /// directly on the node border, but with a distance to the border.
    /// This distance is calculated by multiplying the port size with the given ratio.
    /// </remarks>
    /// <value>
    /// the port border gap ratio
    /// </value>
    public virtual double PortBorderGapRatios
    {
      set
      {
        // Checked before the loop so that a negative value changes no side at all, rather than
        // failing partway.
        if (value < 0)
        {
          throw new ArgumentException("Border gap ratio must be non-negative: " + value);
        }
        // Applies the ratio to all four sides, indices 0 to 3, the same range the per-side setter
        // accepts.
        for (int side = 0; side < 4; ++side)
        {
          this.SetPortBorderGapRatio(side, value);
        }
      }
    }

    /// <summary>
    /// Returns the preferred distance ratio of ports from their owner node for
    /// the specified border.
    /// </summary>
    /// <remarks>
    /// The ratio is specified with
    /// <see cref="SetPortBorderGapRatio(int, double)"/> or, globally, with <see cref="PortBorderGapRatios"/>.
    /// </remarks>
    /// <param name="side">specifies one of the node sides which is subject to the ratio assignment</param>
    /// <returns>the port border gap ratio</returns>
    public virtual double GetPortBorderGapRatio(int side)
    {
      return this.portBorderGapRatios[side];
    }

    /// <summary>
    /// Gets or sets the alignment of nodes within a layer.
    /// </summary>
    /// <value>
    /// a value between 0 and 1; 0.5 is the default.
    /// </value>
    /// <exception cref="ArgumentException">
    /// when the given argument is not within [0..1]
    /// </exception>
    public virtual double LayerAlignment
    {
      get
      {
        return this.layerAlignment;
      }
      set
      {
        // Both ends are inclusive; 0 and 1 are accepted, 0.5 is the default.
        if (value < 0 || value > 1)
        {
          throw new ArgumentException();
        }
        this.layerAlignment = value;
      }
    }

    /// <summary>
    /// Gets or sets the strategy how labels are considered during
    /// edge routing.
    /// </summary>
    /// <value>
    /// One of the available label placement strategies.
    /// </value>
    /// <exception cref="ArgumentException">
    /// when a mode out of the range of available modes is specified.
    /// </exception>
    public virtual NodeLabelMode NodeLabelMode
    {
      get
      {
        return (NodeLabelMode)this.labelMode;
      }
      set
      {
        // The mode is stored as a signed byte, so only enum values 0 to 3 are allowed; the default
        // stored value is 2.
        if ((sbyte)value < 0 || (sbyte)value > 3)
        {
          throw new ArgumentException();
        }
        this.labelMode = (sbyte)value;
      }
    }

    // ================================================================
    // optional constraints / settings
    // ================================================================


    /// <summary>
    /// Gets or sets the minimum layer height.
    /// </summary>
    /// <value>The new minimum layer height.</value>
    /// <exception cref="ArgumentException">when the the given argument is negative</exception>
    public virtual double MinimumLayerHeight
    {
      get
      {
        return this.minimumLayerHeight;
      }
      set
      {
        // Zero, the default, is allowed.
        if (value < 0)
        {
          throw new ArgumentException("Minimum height must be non-negative: " + value);
        }
        this.minimumLayerHeight = value;
      }
    }

    /// <summary>
    /// Gets or sets the minimum distance
    /// between two nodes within the same layer, as well as the minimum distance between an edge and a node.
    /// </summary>
    /// <remarks>
    /// The default distance is 5.0.
    /// </remarks>
    /// <value>The new distance. It must be non-negative.</value>
    /// <exception cref="ArgumentException">
    /// when the given argument is negative
    /// </exception>
    public virtual double MinimumDistance
    {
      get
      {
        return this.minimumDistance;
      }
      set
      {
        // Zero is allowed; the default is 5.
        if (value < 0)
        {
          throw new ArgumentException("Minimum distance must be non-negative: " + value);
        }
        this.minimumDistance = value;
      }
    }

    /// <summary>
    /// Gets or sets the grid reference point to which the upper-left corner of the drawing should be aligned.
    /// </summary>
    /// <value>
    /// the reference point which should be respected on relocation of the upper-left corner.
    /// </value>
    public virtual YPoint GridReference
    {
      get
      {
        return this.gridReference;
      }
      set
      {
        this.gridReference = value;
      }
    }

    // ================================================================
    // private helper methods
    // ================================================================

    /// <summary>
    /// Returns the current grid reference point, mapped according to the given
    /// orientation and mirror mask.
    /// </summary>
    /// <returns> the grid reference point.</returns>
    internal virtual YPoint GetGridReferenceForLayoutOrientation(sbyte orientation, int mirrorMask)
    {
      // A null grid reference means no grid alignment, and it yields null for every orientation.
      YPoint gr = this.GridReference;
      if (gr == null)
      {
        return null;
      }
      switch (orientation)
      {
        // Orientations other than 0 to 3 return the point unchanged, ignoring the mirror mask.
        default:
          return gr;

        case 0:
          {
            // Each orientation tests its own mirror bit: 0 uses bit 1, 1 uses bit 8, 2 uses bit 4,
            // 3 uses bit 2.
            bool mirror = ((mirrorMask & 1) != 0);
            // Unmirrored orientation 0 returns the same instance; every other case builds a new
            // point.
            return (mirror) ? new YPoint(-gr.X, gr.Y) : gr;
          }

        case 1:
          {
            bool mirror = ((mirrorMask & 8) != 0);
            // Orientations 1 and 3 swap the coordinates; for example (3, 5) becomes (-5, 3)
            // unmirrored and (5, 3) mirrored.
            return (mirror) ? new YPoint(gr.Y, gr.X) : new YPoint(-gr.Y, gr.X);
          }

        case 2:
          {
            bool mirror = ((mirrorMask & 4) != 0);
            // Orientation 2 negates Y, and also X when not mirrored; for example (3, 5) becomes
            // (-3, -5), or (3, -5) when mirrored.
            return (mirror) ? new YPoint(gr.X, -gr.Y) : new YPoint(-gr.X, -gr.Y);
          }

        case 3:
          {
            bool mirror = ((mirrorMask & 2) != 0);
            // For example (3, 5) becomes (5, -3) unmirrored and (-5, -3) mirrored.
            return (mirror) ? new YPoint(-gr.Y, -gr.X) : new YPoint(gr.Y, -gr.X);
          }
      }
    }

    /// <summary>
    /// Gets or sets the preferred port assignment strategy for all nodes.
    /// </summary>
    /// <value>
    /// the preferred port assignment strategy.
    /// </value>
    public virtual PortAssignmentMode PortAssignment
    {
      get
      {
        return (PortAssignmentMode)this.portAssignmentMode;
      }
      set
      {
        // Unlike the other enum settings, any value is stored without a range check.
        this.portAssignmentMode = (sbyte)value;
      }
    }

    /// <summary>
    /// The ratios
    /// to use for computing the preferred distances between ports and the respective node borders.
    /// </summary>
    private double[] portBorderGapRatios;
    /// <summary>
    /// The node layer
    /// alignment.
    /// </summary>
    /// <seealso cref="LayerAlignment"/>
    private double layerAlignment = 0.5;

    /// <summary>
    /// the node label
    /// respection mode.
    /// </summary>
    /// <seealso cref="NodeLabelMode"/>
    private sbyte labelMode = 2;


    /// <summary>
    /// The minimum layer height.
    /// Default value is 0.
    /// </summary>
    private double minimumLayerHeight;

    /// <summary>
    /// The minimum distance between two
    /// nodes of the same layer as well as between the node bounds and
    /// an edge.
    /// Default value is 5.0.
    /// </summary>
    private double minimumDistance = 5;

    /// <summary>
    /// An optional grid reference point which will be respected on drawing.
    /// </summary>
    private YPoint gridReference;

    /// <summary>
    /// The port assignment mode.
    /// </summary>
    private sbyte portAssignmentMode;

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    public NodeLayoutDescriptor()
    {
      // One ratio per side, indices 0 to 3, each starting at 0.5, so by default a port sits half
      // its size away from the border.
      this.portBorderGapRatios = new double[]{0.5, 0.5, 0.5, 0.5};
      // By default the grid reference is the origin; it only becomes null if that is set
      // explicitly.
      this.gridReference = YPoint.Origin;
    }
  }
}
