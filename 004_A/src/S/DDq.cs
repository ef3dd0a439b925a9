/*
 * Decides when a simulation stops and estimates its progress between 0 and 1. hb ends the run when
 * there are fewer than two nodes, when simulation.a() passes maxTime, when the step count reaches
 * maxSteps, or when the model's dp and df both fall below their thresholds. hA blends a squared
 * score from dp and df with step and time ratios, then smooths the result across calls.
 */
namespace S{
  /// <summary> Diese Standardimplementierung bis zum Ende der Simulation wird anhand der Verschiebungswerten entschieden.
  /// 
  /// </summary>
  internal sealed class DDq:DDP{
    protected double heatThreshold;

    protected double deviationThreshold;

    private double smoothedProgress;

    /// <summary>
    /// Defaults are heat threshold 0.03, deviation threshold 0.02, a 30000 ms limit and in effect
    /// no step limit.
    /// </summary>
    public DDq():this(0.03,0.02){
      maxTime=30000L;
    }
    protected int maxSteps=2147483647;
    protected long maxTime=30000L;
    public DDq(double heatThreshold,double deviationThreshold):base(){
      this.heatThreshold=heatThreshold;
      this.deviationThreshold=deviationThreshold;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double d(){
      return heatThreshold;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(double value){
      heatThreshold=value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double a(){
      return deviationThreshold;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void b(double value){
      deviationThreshold=value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int b(){
      return maxSteps;
    }

    ///<summary>Setzt die maximale Anzahl an Simulationsschritten.
    ///</summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void a(int value){
      // 0 means no limit and is stored as int.MaxValue, which hA treats as unlimited.
      if(value == 0){
        maxSteps=int.MaxValue;
        return;
      }
      maxSteps=value;
    }

    ///<summary>Gibt die maximalen Rechenzeit in Millisekunden.
    ///</summary>
    [System.Runtime.CompilerServices.SpecialName]
    public long c(){
      return maxTime;
    }

    ///<summary>Setzt die maximalen Rechenzeit in Millisekunden.
    ///</summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void a(long value){
      if(value == 0L){
        maxTime=long.MaxValue;
        return;
      }
      maxTime=value;
    }

    /// <summary> Berechnet, wie weit die Simulation fortgeschritten ist.
    /// </summary>
    public double hA(DDe simulation){
      if(hb(simulation)){return 1.0;}
      if(simulation.c()<1){
        smoothedProgress=0.0;
      }
      // Each factor measures the distance from its threshold. With thresholds 0.03 and 0.02, dp
      // 0.5 and df 0.1 give world 0.5/0.97≈0.515, velocity 0.4/0.95≈0.421 and change
      // 0.9/0.98≈0.918; weighted 0.4/0.5/0.1 these sum to ≈0.509, squared ≈0.259.
      double worldRange=1.0-heatThreshold;
      Def model=simulation.d();
      double worldFactor=(1.0-model.dp())/worldRange;
      double velocityRange=1.0-(heatThreshold+deviationThreshold);
      double velocityFactor=(1.0-(model.dp()+model.df()))/velocityRange;
      double changeRange=1.0-deviationThreshold;
      double changeFactor=(1.0-model.df())/changeRange;
      double stateFactor=worldFactor*0.4+velocityFactor*0.5+changeFactor*0.1;
      stateFactor*=stateFactor;
      double iterationFactor=0.0;
      if(maxSteps>0&&maxSteps<int.MaxValue){
        iterationFactor=(double)simulation.c()/(double)maxSteps;
      }
      double progress=PR.x(stateFactor,iterationFactor,730,700);
      double timeFactor=0.0;
      if(maxTime>0L){
        if(maxTime<long.MaxValue){
          timeFactor=(double)simulation.a()/(double)maxTime;
        }
      }
      progress=PR.x(progress,timeFactor,364,266);
      // Exponential smoothing, keeping 60% of the previous value and taking 40% of the new one; it
      // is reset to 0 before the first step. The clamp keeps the result below 1, so only hb yields
      // 1.0.
      smoothedProgress=smoothedProgress*0.6+progress*0.4;
      progress=smoothedProgress;
      if(progress<0.0)progress=0.0;else if(progress>1.0)progress=0.9999999;
      return progress;}

    ///<summary>Prueft, ob die Simulation beendet ist.
    ///</summary>
    public bool hb(DDe simulation){
      int nodeCount=((zaldaNia.jalsaTro.Algorithms.Graph)simulation.d().@do()).A;
      if(nodeCount<2){
        return true;
      }
      if(simulation.a()>maxTime){
        return true;
      }
      if(simulation.c()>=maxSteps){
        return true;
      }
      double gesamt=simulation.d().dp();
      if(!(gesamt<heatThreshold)){
        return false;
      }
      double maxPic=simulation.d().df();
      return maxPic<deviationThreshold;
    }
  }
}
