/*
 * Runs a force-directed layout that moves particles in three dimensions. FU calls gm (when Wq.to
 * reports true) or D before the loop. It then repeatedly takes a particle from NextNode and builds
 * one shared ForceVector from random jitter, centroid gravity, depth gravity and the force calls O
 * and t, or x and D. It passes that vector to UpdateTemperature and then MoveNode. A particle's
 * temperature is its step length. The temperature sum, square sum and positionSum are updated with
 * every move, so the centroid and stopping checks never re-sum the particles. The loop ends when
 * the temperature sum falls to the energy limit, the iteration cap is reached or the time limit
 * passes.
 */
namespace E {
  public partial class HoW
      : rq {
    public static readonly System.Object SphereOfActionNodesDpKey =
        "SPHERE_OF_ACTION_NODES";
    public static readonly System.Object FixedGroupNodesDpKey =
        "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
    public static readonly System.Object EdgeLengthDpKey =
        "OrganicLayouter.EDGE_LENGTH_DATA";
    /// <summary>
    /// Read by the loop and by UpdateTemperature: value 1 zeroes the base forces of inactive
    /// particles and damps their temperatures. Only its getter is shown.
    /// </summary>
    private sbyte mode = 0;
    private sbyte areaMode = 1;
    private double initialPlacement = 0.65;
    private double preferredEdgeLength;
    private double maxTemperature;
    private int stepCount;
    private double quality = 80;
    private Sk graph;
    /// <summary>
    /// Scanned by the repulsion methods from index clusterCount - 1 down to 0, so only the first
    /// clusterCount slots are ever read.
    /// </summary>
    private Particle[] clusters;
    private int clusterCount;
    /// <summary>
    /// NextNode reorders this array in place every time it draws a particle.
    /// </summary>
    private Particle[] nodes;
    private WI random;
    private System.Boolean defaultForces = true;
    private double iterationFactor = 3;
    private double minimalNodeDistance;
    private System.Boolean considerNodeSizes = true;
    private long maximumDuration = 30000L;
    private double gravityFactor;
    private double range;
    private double height;
    /// <summary>
    /// Sum of all particle temperatures. UpdateTemperature removes a particle's old value and adds
    /// its new one, so the sum stays equal to the total, and FU compares it against the energy
    /// limit.
    /// </summary>
    private double temperatureSum;
    /// <summary>
    /// Sum of squared temperatures, maintained like temperatureSum. AddDepthGravity divides by it,
    /// so the depth pull grows as particles cool.
    /// </summary>
    private double temperatureSquareSum;
    /// <summary>
    /// Running sum of positions. Divided by the particle count it gives the centroid used by both
    /// gravity methods, and MoveNode adds each displacement to it.
    /// </summary>
    private ForceVector positionSum;
    private double repulsionConstant;
    private sbyte attraction = 1;
    private sbyte repulsion = 1;
    private double[] firstValues;
    private double[] secondValues;
    private System.Boolean useNodeOffsets;
    private System.Boolean finishOnStop;
    /// <summary>
    /// Number of iterations between time and abort checks; FU counts down from it.
    /// </summary>
    private int abortCheckInterval = 1000;
    private Wq grouping;
    private Sr firstProvider;
    private Sr secondProvider;
    private SF mapping;
    private sbyte[] nodeStates;
    private double limit;
    private double scale;
    private int firstCount = 1;
    private int secondCount = 1;
    private int thirdCount = 1;
    private vy labelLayouter;
    private Hd timer;
    private int[] indices;
    private double energyFactor = 0.2;
    private sbyte scaleMode;

    /// <summary>
    /// Sets the edge length and label layouter and registers a CoreStage bound to this instance
    /// before any run.
    /// </summary>
    public HoW() {
      preferredEdgeLength = HHM.d(0.1, 1.0, 160, 210);
      labelLayouter = new vj();
      this.w(new CoreStage(this));
      ((rq)this).N = false;
      ((Wv)(object)((rq)this).R).m = ((Wy)(System.SByte)(sbyte)1);
    }

    /// <summary>
    /// Repulsion strength of nodes, within [0,2]. The default is 1.
    /// </summary>
    public virtual int Repulsion {
      // Validated before the narrowing cast to sbyte, so the cast cannot wrap. Values outside 0 to
      // 2 throw and leave the stored value unchanged.
      set {
          if (System.Convert.ToInt32(value) > 2) {
            throw new System.ArgumentException("Repulsion must lie within [0,2]");
          }
          if (System.Convert.ToInt32(value) < 0) {
            throw new System.ArgumentException("Repulsion must lie within [0,2]");
          }
          repulsion = (sbyte)value;
      }
      get {
          return (int)repulsion;
      }
    }

    /// <summary>
    /// Determines how strong edges attract the adjacent nodes during layout, within
    /// [0,2]. The default is 1.
    /// </summary>
    public virtual int Attraction {
      get {
          return (int)attraction;
      }
      set {
          // Same range check as Repulsion; the stored value is later passed to x when default
          // forces are off.
          if (System.Convert.ToInt32(value) > 2) {
            throw new System.ArgumentException("Attraction must lie within [0,2]");
          }
          if (System.Convert.ToInt32(value) < 0) {
            throw new System.ArgumentException("Attraction must lie within [0,2]");
          }
          attraction = (sbyte)value;
      }
    }

    public virtual vy LabelLayouter {
      get {
          return labelLayouter;
      }
      set {
          labelLayouter = value;
      }
    }

    /// <summary>
    /// Must lie within [0,1]. The default is 0.2.
    /// </summary>
    public virtual double EnergyFactor {
      get {
          return energyFactor;
      }
      set {
          // The negated test also rejects NaN, because every comparison with NaN is false.
          if (!(value >= 0 && value <= 1)) {
            throw new System.ArgumentException(value + " not in [0,1]");
          }
          energyFactor = value;
      }
    }

    public virtual HPW ScaleMode {
      set {
          // Only three values pass: HPW.t, HPW.w and the zero default. Any other value throws
          // before anything is stored.
          if (!(value == HPW.t || value == default(HPW) || value == HPW.w))
          {
            throw new System.ArgumentException(MS.pGp.O((sbyte)value, 700, 711));
          }
          scaleMode = (sbyte)value;
      }
      get {
          return (HPW)scaleMode;
      }
    }

    /// <summary>
    /// The default is 0.65.
    /// </summary>
    public virtual double InitialPlacement {
      get {
          return initialPlacement;
      }
      set {
          initialPlacement = value;
      }
    }

    /// <summary>
    /// Specifies the length an edge should ideally have during layout.
    /// </summary>
    public virtual double PreferredEdgeLength {
      get {
          return preferredEdgeLength;
      }
      set {
          preferredEdgeLength = value;
      }
    }

    /// <summary>
    /// The default is <c>false</c>.
    /// </summary>
    public virtual System.Boolean FinishOnStop {
      get {
          return finishOnStop;
      }
      set {
          finishOnStop = value;
      }
    }

    /// <summary>
    /// The default is <c>false</c>.
    /// </summary>
    public virtual System.Boolean UseNodeOffsets {
      get {
          return useNodeOffsets;
      }
      set {
          useNodeOffsets = value;
      }
    }

    /// <summary>
    /// The default is 0.0d.
    /// </summary>
    public virtual double MinimalNodeDistance {
      get {
          return minimalNodeDistance;
      }
      set {
          minimalNodeDistance = value;
      }
    }

    public virtual HPu LayoutMode {
      get {
          return (HPu)mode;
      }
    }

    public virtual HPN AreaMode {
      get {
          return (HPN)areaMode;
      }
      set {
          areaMode = (sbyte)value;
      }
    }

    /// <summary>
    /// Time limit of a layout run. The default is 30000.
    /// </summary>
    public virtual long MaximumDuration {
      get {
          return maximumDuration;
      }
      set {
          maximumDuration = value;
      }
    }

    /// <summary>
    /// Factor for the maximum number of iterations. The default is 3.
    /// </summary>
    public virtual double IterationFactor {
      get {
          return iterationFactor;
      }
      set {
          iterationFactor = value;
      }
    }

    /// <summary>
    /// The default is 80.
    /// </summary>
    public virtual int Quality {
      // Stored as a double but read back through SC.Eb; the setter stores the int unchanged.
      get {
          return SC.Eb(quality);
      }
      set {
          quality = value;
      }
    }

    /// <summary>
    /// Specifies whether node sizes are subtracted from distances when computing
    /// repulsion. The default is <c>true</c>.
    /// </summary>
    public virtual System.Boolean ConsiderNodeSizes {
      get {
          return considerNodeSizes;
      }
      set {
          considerNodeSizes = value;
      }
    }

    /// <summary>
    /// Returns true for every graph, including null.
    /// </summary>
    public override System.Boolean Fy(Sk graph) {
      return true;
    }

    /// <summary>
    /// Lays the given graph out.
    /// </summary>
    public override void FU(Sk graph) {
      // A null graph is ignored without touching any state.
      if (graph == null) {
        return;
      }
      this.graph = graph;
      System.Boolean grouped = Wq.to(graph);
      Hoy helper = null;
      if (grouped) {
        // On a false result nothing has started, so the method returns without calling jS.
        if (!this.gm(graph)) {
          return;
        }
      } else {
        helper = new Hoy(graph);
        // helper.i and helper.L are paired: every path that calls i also calls L, both on a failed
        // D and in the outer finally.
        if (this.UseNodeOffsets) {
          helper.i();
        }
        if (!this.D(graph, null)) {
          if (this.UseNodeOffsets) {
            helper.L();
          }
          return;
        }
      }
      try {
        ForceVector force = new ForceVector();
        long iteration = 0;
        // Example before HoH.N: factor 3 and 10 particles give 3 * 100 + 20 * 10 = 500 iterations.
        long maxIterations = SC.El((iterationFactor * Square(nodes.Length) + 20 * nodes.Length));
        maxIterations = HoH.N(maxIterations, 10000, 701, 767);
        // Stopping threshold for the temperature sum; for example, edge length 50 and 10 particles
        // give 25000.
        double energyLimit = preferredEdgeLength * preferredEdgeLength * nodes.Length;
        int countdown = abortCheckInterval;
        try {
          // Each pass moves one particle, so the cap counts single moves, not sweeps over all
          // particles.
          while (temperatureSum > energyLimit && iteration < maxIterations) {
            // Masking with int.MaxValue keeps the index non-negative after the long counter passes
            // the int range.
            Particle node = NextNode((int)(iteration & int.MaxValue));
            // Because of the post-decrement, the check first fires on iteration abortCheckInterval
            // + 1 (1001 by default) and then every abortCheckInterval + 1 iterations after that.
            if (countdown-- == 0) {
              if (timer.c() > maximumDuration) {
                // Raising the counter to the cap ends the loop after this move, not immediately.
                iteration = maxIterations;
              }
              zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.h();
              countdown = abortCheckInterval;
            }
            // SetRandomForce overwrites the vector left by the previous particle, so it must run
            // before the other force terms. The zeroing branch does the same reset for inactive
            // particles in mode 1.
            if (mode != 1 || node.IsActive) {
              this.SetRandomForce(node, force);
              this.AddGravity(node, force);
              this.AddDepthGravity(node, force);
            } else {
              force.X = 0;
              force.Y = 0;
              force.Z = 0;
            }
            // With default forces, O and t add to the vector. Otherwise x and D receive the
            // configured attraction and repulsion strengths.
            if (defaultForces) {
              O(node, force);
              t(node, force);
            } else {
              x((int)attraction, node, force);
              D((int)repulsion, node, force);
            }
            // Computed from the squared components. A zero result makes both UpdateTemperature and
            // MoveNode return without changes.
            double length = HHM.n(
                force.X * force.X + force.Y * force.Y + force.Z * force.Z, 520, 633);
            // Must run before MoveNode, which overwrites the stored last force that this call
            // compares against.
            UpdateTemperature(node, force, length);
            MoveNode(node, force, length);
            // Only runs where Wq.to returned true call eY and resize the particle toward its
            // target.
            if (grouped) {
              eY(node);
              AdjustRadius(node);
            }
            iteration++;
          }
        } catch (zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException) {
        } finally {
          // An AlgorithmAbortedException from inside the loop is swallowed by the empty catch,
          // which ends the loop without propagating; jM runs either way.
          this.jM();
        }
      } finally {
        // Reached whenever setup succeeded, even if the loop throws something other than an abort.
        if (grouped) {
          this.jS();
        } else if (this.UseNodeOffsets) {
          helper.L();
        }
      }
    }
    
    /// <summary>
    /// Draws in rounds of nodes.Length calls. The variable last runs count-1, count-2 ... 0 and
    /// then restarts, and the drawn particle is swapped into slot last. With 5 particles, index 0
    /// gives last 4, index 4 gives last 0, and index 5 gives last 4 again. random.eP receives last
    /// + 1.
    /// </summary>
    private Particle NextNode(int index) {
      int count = nodes.Length;
      int last = count - index % count - 1;
      int chosen = random.eP(last + 1);
      Particle node = nodes[chosen];
      nodes[chosen] = nodes[last];
      nodes[last] = node;
      return node;
    }

    /// <summary>
    /// Adds one push from every cluster with a different GroupId. The exponent is chosen by the
    /// repulsion field, and the total is added to force once at the end.
    /// </summary>
    private void AddClusterRepulsion(Particle node, ForceVector force) {
      double sumX = 0.0;
      double sumY = 0.0;
      double sumZ = 0.0;
      for (int i = clusterCount - 1; i >= 0; i--) {
        Particle cluster = clusters[i];
        if (cluster.GroupId == node.GroupId) {
          continue;
        }
        Particle member = cluster.Next;
        double dx, dy, dz;
        // For a Kind 3 member, the source position is the member's coordinates plus the cluster's.
        // The node itself and its own Next are skipped.
        if (member != null && member.Kind == 3) {
          if (member == node || member == node.Next) {
            continue;
          }
          dx = node.PosX - (member.PosX + cluster.PosX);
          dy = node.PosY - (member.PosY + cluster.PosY);
          dz = node.PosZ - (member.PosZ + cluster.PosZ);
        } else {
          dx = node.PosX - cluster.PosX;
          dy = node.PosY - cluster.PosY;
          dz = node.PosZ - cluster.PosZ;
        }
        double squared = dx * dx + dy * dy + dz * dz;
        // Coincident positions are skipped, which also avoids a division by zero below.
        if (squared == 0) {
          continue;
        }
        double weight;
        double distance = HHM.n(squared, 446, 463);
        double effective;
        if (!considerNodeSizes) {
          effective = distance;
        } else {
          // With node sizes on, both radii are subtracted from the distance before the result is
          // bounded through HHM.d with 0.000001.
          effective = HHM.d(
              0.000001, (distance - (node.Radius + cluster.Radius)), 645, 759);
        }
        // Every weight also divides by distance because the vector (dx, dy, dz) already has that
        // length; without that division the push would grow with distance.
        switch (repulsion) {
          case 0: {
            weight = repulsionConstant / (effective * distance);
            break;
          }
          case 1: {
            weight = repulsionConstant / (effective * effective * distance);
            break;
          }
          case 2:
            weight = repulsionConstant / (effective * effective * effective * distance);
            break;
          default: {
            weight = repulsionConstant / (SN.Vn.j(effective, (repulsion + 1), 972, '\u0390') * distance);
            break;
          }
        }
        sumX += dx * weight;
        sumY += dy * weight;
        sumZ += dz * weight;
      }
      force.X += sumX;
      force.Y += sumY;
      force.Z += sumZ;
    }

    /// <summary>
    /// Same scan as AddClusterRepulsion, but the caller supplies the strength, and same-group
    /// clusters are skipped only when nodeStates is set.
    /// </summary>
    private void AddRepulsion(int strength, Particle node, ForceVector force) {
      double sumX = 0.0;
      double sumY = 0.0;
      double sumZ = 0.0;
      System.Boolean skipOwnGroup = !(nodeStates == null);
      for (int i = clusterCount - 1; i >= 0; i--) {
        Particle cluster = clusters[i];
        if (skipOwnGroup && cluster.GroupId == node.GroupId) {
          continue;
        }
        Particle member = cluster.Next;
        double dx, dy, dz;
        if (member != null && member.Kind == 3) {
          if (member == node || member == node.Next) {
            continue;
          }
          dx = node.PosX - (member.PosX + cluster.PosX);
          dy = node.PosY - (member.PosY + cluster.PosY);
          dz = node.PosZ - (member.PosZ + cluster.PosZ);
        } else {
          dx = node.PosX - cluster.PosX;
          dy = node.PosY - cluster.PosY;
          dz = node.PosZ - cluster.PosZ;
        }
        double squared = dx * dx + dy * dy + dz * dz;
        if (squared == 0) {
          continue;
        }
        double weight;
        if (considerNodeSizes) {
          double distance = HHM.n(squared, 617, 536);
          double gap = distance - (node.Radius + cluster.Radius);
          // Touching or overlapping radii replace the gap with 0.00000001, whatever the strength,
          // giving a very large push.
          if (gap <= 0) {
            weight = repulsionConstant / (0.00000001 * distance);
          } else {
            // Example: repulsionConstant 100, distance 10 and radii 3 and 2 give a gap of 5.
            // Strength 1 then yields weight 100 / (25 * 10) = 0.4, a push of length 4.
            switch (strength) {
              case 0: {
                weight = repulsionConstant / (gap * distance);
                break;
              }
              case 2:
                weight = repulsionConstant / (gap * gap * gap * distance);
                break;
              case 1:
                weight = repulsionConstant / (gap * gap * distance);
                break;
              default: {
                weight = repulsionConstant / (SN.Vn.j(gap, strength + 1, 357, '\u0139') * distance);
                break;
              }
            }
          }
        } else {
          // Without sizes the squared distance is used directly. Strength 0 gives weight
          // repulsionConstant / d², a push of repulsionConstant / d. Strength 2 gives
          // repulsionConstant / d⁴, a push of repulsionConstant / d³.
          switch (strength) {
            case 0: {
              weight = repulsionConstant / squared;
              break;
            }
            case 2: {
              weight = repulsionConstant / (squared * squared);
              break;
            }
            case 1: {
              weight = repulsionConstant / (squared * HHM.n(squared, 367, 286));
              break;
            }
            default: {
              weight = repulsionConstant / SN.Vn.j(squared, ((strength + 2) * 0.5), 792, '\u0344');
              break;
            }
          }
        }
        sumX += dx * weight;
        sumY += dy * weight;
        sumZ += dz * weight;
      }
      force.X += sumX;
      force.Y += sumY;
      force.Z += sumZ;
    }

    private void AddDepthGravity(Particle node, ForceVector force) {
      // Pulls only along Z toward the mean depth, scaled by the particle count over
      // temperatureSquareSum. For example, mean Z 0, PosZ 5, 10 particles and square sum 50
      // subtract 1 from force.Z.
      double offset = (positionSum.Z / nodes.Length - node.PosZ);
      force.Z += offset * nodes.Length / temperatureSquareSum;
    }

    private void AddGravity(Particle node, ForceVector force) {
      // A zero factor skips the pull; otherwise the pull grows linearly with the offset from the
      // centroid.
      if (gravityFactor != 0) {
        double dx = positionSum.X / nodes.Length - node.PosX;
        double dy = positionSum.Y / nodes.Length - node.PosY;
        double dz = positionSum.Z / nodes.Length - node.PosZ;
        force.X += dx * gravityFactor;
        force.Y += dy * gravityFactor;
        force.Z += dz * gravityFactor;
      }
    }

    private void SetRandomForce(Particle node, ForceVector force) {
      // Sets, not adds, the components, replacing whatever the shared vector held. For example,
      // temperature 1 gives a jitter bound of 0.0003 for random.n.
      double amount = 0.0001 * (node.Temperature + 2);
      if (amount > 0) {
        force.X = random.n(-amount, amount);
        force.Y = random.n(-amount, amount);
        force.Z = random.n(-amount, amount);
      }
    }

    private void AdjustRadius(Particle node) {
      // Particles without a target size keep their radius.
      if (node.TargetSize == 0) {
        return;
      }
      double target = HHM.d(node.BaseSize, node.TargetSize, 90, 43);
      if (target > 0) {
        int slowSteps = 10;
        int fastSteps = 4;
        // Outside a band of 10 around the target, the radius moves a quarter of the gap when too
        // large and a tenth when too small. For example, radius 50 with target 20 becomes (3 * 50
        // + 20) / 4 = 42.5. Inside the band it is unchanged.
        if (node.Radius > target + 10) {
          node.Radius = ((fastSteps - 1) * node.Radius + target) / fastSteps;
        } else if (node.Radius < target - 10) {
          node.Radius = ((slowSteps - 1) * node.Radius + target) / slowSteps;
        }
      }
    }

    /// <summary>
    /// Changes the temperature by the cosine between this force and the last one: agreeing
    /// directions heat the particle and opposing ones cool it.
    /// </summary>
    internal virtual void UpdateTemperature(Particle node, ForceVector force, double length) {
      if (length == 0) {
        return;
      }
      // On the first call the stored force components are still zero, so the cosine is 0 and only
      // the clamp and the mode 1 damping take effect.
      if (node.LastForceLength != 0) {
        double cosine = (force.X * node.LastForceX + force.Y * node.LastForceY + force.Z * node.LastForceZ) /
            (length * node.LastForceLength);
        // The old value leaves both sums before it changes and the new value is added back below,
        // so the sums stay equal to the totals.
        temperatureSquareSum -= node.Temperature * node.Temperature;
        temperatureSum -= node.Temperature;
        // A cosine with the same sign as the last one uses the larger step. For example,
        // temperature 1 with cosine 0.8 after 0.5 gives 1.36, while cosine -0.8 after 0.5 gives
        // 0.88.
        if (node.LastCosine * cosine > 0) {
          node.Temperature += cosine * 0.45;
        } else {
          node.Temperature += cosine * 0.15;
        }
        // Clamped to [0.1, maxTemperature] before the mode 1 damping, so the damping can take it
        // below 0.1.
        if (node.Temperature > maxTemperature) {
          node.Temperature = maxTemperature;
        } else if (node.Temperature < 0.1) {
          node.Temperature = 0.1;
        }
        if (mode == 1) {
          if (!node.IsActive) {
            // Example: degree 2 multiplies the temperature by 1 - 0.066 * 3 = 0.802.
            node.Temperature *= (1 - 0.066 * (node.Degree + 1));
          }
        }
        temperatureSum += node.Temperature;
        temperatureSquareSum += node.Temperature * node.Temperature;
        node.LastCosine = cosine;
      }
    }

    internal virtual void MoveNode(Particle node, ForceVector force, double length) {
      // Moves the particle a distance equal to its temperature, because force scaled by
      // Temperature / length has exactly that length.
      if (length > 0) {
        double step = node.Temperature / length;
        double dx = force.X * step;
        node.PosX += dx;
        // Adding the same displacement keeps positionSum current without re-summing all particles.
        positionSum.X += dx;
        double dy = force.Y * step;
        node.PosY += dy;
        positionSum.Y += dy;
        double dz = force.Z * step;
        node.PosZ += dz;
        positionSum.Z += dz;
        // Kept for the next UpdateTemperature call on this particle.
        node.LastForceLength = length;
        node.LastForceX = force.X;
        node.LastForceY = force.Y;
        node.LastForceZ = force.Z;
      }
    }
    
    /// <summary>
    /// Releases the references held from the last layout run.
    /// </summary>
    public virtual void ReleaseReferences() {
      // The random source, timer, grouping and cluster count fields are left as they are.
      graph = null;
      clusters = null;
      nodes = null;
      secondValues = null;
      firstValues = null;
    }

    private static int Square(int value) {
      return value * value;
    }

    private static double Square(double value) {
      return value * value;
    }
    
    /// <summary>
    /// FU creates one instance per run and reuses it for every particle, so each iteration must
    /// reset it first.
    /// </summary>
    internal sealed class ForceVector {
      public double X;
      public double Y;
      public double Z;
    }

    internal sealed class Particle {
      public readonly SN Node;
      public double LastForceX;
      public double LastForceY;
      public double LastForceZ;
      public double LastForceLength;
      public int GroupId;
      public double Temperature;
      public double PosX;
      public double PosY;
      public double PosZ;
      public double Radius;
      public double LastCosine;
      public readonly System.Boolean IsActive;
      public int Degree;
      public sbyte Kind;
      public Particle Next;
      public double BaseSize;
      public double TargetSize;

      internal Particle(SN node, double temperature, System.Boolean active, double size,
          int count, WI random, Sk graph, sbyte placement) {
        this.Node = node;
        // Non-zero so the first UpdateTemperature call does not skip the cosine step.
        LastForceLength = 0.0001;
        this.IsActive = active;
        Temperature = temperature;
        LastCosine = 1.0;
        // A quarter of the sum of the node's wV and wU values.
        Radius = (graph.wV(node) + graph.wU(node)) / 4.0;
        BaseSize = size;
        // Placement 1 starts at the origin. Placement 0 scatters in a cube whose half-width is
        // 0.45 * size * HHM.n(count). Any other value takes x and y from graph.i(node), with depth
        // jitter of ±0.3 * size for active particles.
        switch (placement) {
          case 1: {
            PosX = PosY = PosZ = 0;
            break;
          }
          case 0: {
            double scatter = 0.45 * size * HHM.n(count, 954, 971);
            PosX = random.n(-scatter, scatter);
            PosY = random.n(-scatter, scatter);
            PosZ = random.n(-scatter, scatter);
            break;
          }
          default: {
            PosX = graph.i(node).m;
            PosY = graph.i(node).t;
            if (IsActive) {
              PosZ = random.n(-size * 0.3, size * 0.3);
            } else {
              PosZ = 0;
            }
            break;
          }
        }
      }
    }

    private sealed class CoreStage
        : oI {
      private readonly HoW layouter;

      internal CoreStage(HoW layouter) {
        this.layouter = layouter;
      }

      public override System.Boolean He(Sk graph) {
        // True when there is no graph or no q; otherwise the result of q.He.
        return graph == null || q == null
            || q.He(graph);
      }
    }

    private sealed class BoundsProvider : vj {
      public override Hl c(Sk graph, SN node, SS settings) {
        // Uses the base result unless settings.g is set; in that case the four values of
        // graph.gk(node) form the result.
        if (!settings.g) {
          return base.c(graph, node, settings);
        }
        oX bounds = graph.gk(node);
        return new Hl.Xl(bounds.G, bounds.j, bounds.P, bounds.V);
      }
    }
  }
}
