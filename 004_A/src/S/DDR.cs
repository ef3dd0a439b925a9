namespace S{
  internal class DDR:DDH{
    private double bandWidth;
    private double bound;
    private DDu sourceVector;

    /// <summary> Erzeugt ein neue Instanz von DDR.
    /// </summary>
    public DDR():base()
      {this.sourceVector=new DDG();}

    /// <summary> Die Methode getPR.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double a()
      {return bandWidth;}

    /// <summary> Die Methode setPR.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void b(double value)
      {bandWidth=value;}

    /// <summary> Die Methode getPM.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double b()
      {return bound;}

    /// <summary> Die Methode setPM.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void a(double value)
      {bound=value;}

    /// <summary> Die Methode getSourceVector.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual DDu c()
      {return this.sourceVector;}

    /// <summary> Die Methode setSourceVector.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void a(DDu vector)
      {this.sourceVector=vector;}

    /// <summary> Die Methode computeForce.
    /// </summary>
    public virtual DDu SS(DDj particle,DDe simulation,DDn force)
    {
      DDu position=particle.h0();
      double dx=this.sourceVector.ex()-position.ex();
      double dy=this.sourceVector.ez()-position.ez();
      double dxy=aL.S(dx*dx+dy*dy,321,293);
      // No force is applied while the particle is closer to the source than bound minus bandWidth;
      // beyond that distance the pull grows linearly, one unit per bandWidth.
      double room=bound-bandWidth;
      // A non-positive band or room disables the force, which also avoids dividing by zero below.
      if(bandWidth<=0||room<=0||dxy<room){return force;}
      // Example: bound 100 and bandWidth 20 give room 80; at distance 90 the factor is 0.5 toward
      // the source.
      double factor=(dxy-room)/bandWidth;
      double fx=dx/dxy*factor;
      double fy=dy/dxy*factor;
      force.ey(fx);
      force.e0(fy);
      // The force works only in the x-y plane; any z component is cleared.
      force.e2(0.0);
      return force;
    }
  }
}
