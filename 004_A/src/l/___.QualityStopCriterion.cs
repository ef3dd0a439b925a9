/*
 * Sets both thresholds linearly from one quality value and turns the time limit off: quality 1
 * gives 0.02 and 0.02, quality 0 gives 0.5 and 0.2, quality 0.5 gives 0.26 and 0.11.
 */
namespace l{internal sealed class Fcz: FcM{private double quality;public Fcz(){a(long.MaxValue);b(1);}
[System.Runtime.CompilerServices.SpecialName]public double a(){return quality;}
[System.Runtime.CompilerServices.SpecialName]public void b(double value){quality=value;ApplyQuality(value);}
private void ApplyQuality(double value){double minThreshold=0.02;double maxThreshold=0.5;double thresholdRange=maxThreshold-minThreshold;c(maxThreshold-thresholdRange*value);double minSecondary=0.02;double maxSecondary=0.2;double secondaryRange=maxSecondary-minSecondary;d(maxSecondary-secondaryRange*value);}}}
