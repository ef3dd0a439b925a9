namespace E{
  /// <summary>Holds the graph, the settings, the timing and the random generator
  /// of a radial layout calculation.</summary>
  internal sealed class HBX{
    private long startTime;
    private HBe graph;
    private HBZ data;
    private int level;
    private double requiredArea;
    
    /// <summary>
    /// When k is set the random source gets a fixed seed, so repeated runs of a layout make the
    /// same choices.
    /// </summary>
    internal HBX(HBe e, HBZ g, bool k){
      this.graph = e;
      data = g;
      startTime = SC.Q();

      if(k) {
        random = new WI(1337);
      } else
        random = new WI();
    }
    
    internal HBZ G(){
      return data;
    }

    /// <summary>The startup time of a layout calculation.</summary>
    /// <returns> the startTime</returns>
    public long f(){
      return startTime;
    }

    /// <summary>The approximately calculated required area.</summary>
    /// <returns> the approxRequiredArea</returns>
    public double h(){
      return requiredArea;
    }

    internal void vP(double e){
      requiredArea = e;
    }

    /// <summary>Provides access to the graph object that is associated with this parameter instance.</summary>
    public HSN d(){
      return this.graph;
    }

    internal void vP(HBe e){
      this.graph = e;
    }

    public int c(){
      return level;
    }

    internal void vP(int e){
      level = e;
    }

    /// <summary>The random generator.</summary>
    /// <returns> the random</returns>
    public WI j(){
      return random;
    }

    private WI random;

    /// <summary>The time passed since the startup of the layout calculation.</summary>
    /// <returns> the elapsedTime</returns>
    public long a(){
      // Elapsed time is measured with the same clock as the start time, in its units.
      return SC.Q() - startTime;
    }

    internal HBe B(){
      return graph;
    }

    public double b(){
      return data.y();
    }

    public double i(){
      return data.q();
    }
  }
}
