/*
 * Decides when a layout run stops and how far along it is: p is the threshold for the layout's
 * dp() value, J the iteration divisor, x the time divisor. int.MaxValue and long.MaxValue turn the
 * iteration and time parts off.
 */
namespace l{internal class FcM: FYe{protected double p;protected double h;public FcM():this(0.05,0.03){}
protected int J=2147483647;protected long x=9223372036854775807;public FcM(double threshold,double secondaryThreshold){p=threshold;h=secondaryThreshold;}
[System.Runtime.CompilerServices.SpecialName]public virtual double e(){return p;}
[System.Runtime.CompilerServices.SpecialName]public virtual void c(double value){p=value;}
[System.Runtime.CompilerServices.SpecialName]public virtual double b(){return h;}
[System.Runtime.CompilerServices.SpecialName]public virtual void d(double value){h=value;}
[System.Runtime.CompilerServices.SpecialName]public virtual int c(){return J;}
/// <summary>
/// Zero here means no iteration limit, stored as int.MaxValue; the long setter below does the same
/// for time.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]public virtual void a(int value){if(value==0){J=int.MaxValue;return;}J=value;}
[System.Runtime.CompilerServices.SpecialName]public virtual long d(){return x;}
[System.Runtime.CompilerServices.SpecialName]public virtual void a(long value){if(value==0){x=long.MaxValue;return;}x=value;}
public virtual double SD(FYY context){if(Sj(context)){return 1;}
// Example: p 0.05 and dp() 0.525 give range 0.95 and progress 1 - 0.475/0.95 = 0.5.
double range=1-p;double progress=1-(context.d().dp()-p)/range;double iterationProgress=0;
if(J>0&&J<int.MaxValue){iterationProgress=(double)context.c()/(double)J;}
double result=Fxi.K(progress,iterationProgress,363,'ŧ');double timeProgress=0;
// The context's N() is cast to Fcs, and vm() supplies the time elapsed since its start.
if(x>0&&x<long.MaxValue){timeProgress=(double)((Fcs)(object)context.N()).vm()/(double)x;}
// Values above 1 are capped at 0.9999999, so only a true Sj reports exactly 1.
result=Fxi.K(result,timeProgress,39,'+');if(result<0){result=0;}if(result>1){result=0.9999999;}return result;}}}
