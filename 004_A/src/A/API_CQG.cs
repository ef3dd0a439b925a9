/*
 * Holds five SFG mode values, each stored as an sbyte and returned cast back to SFG. Every setter
 * checks the value with IsValid before storing it. The constructor assigns one mode to all five
 * through those setters, so an invalid starting mode throws ArgumentException.
 */
namespace A{public class ModeSettings{sbyte firstMode; sbyte secondMode; sbyte thirdMode; sbyte fifthMode; sbyte fourthMode; public ModeSettings(SFG mode){FirstMode=mode;SecondMode=mode;ThirdMode=mode;FourthMode=mode;FifthMode=mode;}
public virtual SFG SecondMode{ get {return (SFG)secondMode;}
set{ if(!IsValid((sbyte)value)){throw new System.ArgumentException();}
// Only 0, 1 and 2 pass. A value of 3, for example, makes a setter throw before its field changes.
secondMode=(sbyte)value;}}private bool IsValid(sbyte mode){return mode==0||mode==1||mode==2;}
public virtual SFG FifthMode{ get {return (SFG)fifthMode;}
set{ if(!IsValid((sbyte)value)){throw new System.ArgumentException();}
fifthMode=(sbyte)value;}}public virtual SFG ThirdMode{ get {return (SFG)thirdMode;}
set{ if(!IsValid((sbyte)value)){throw new System.ArgumentException();}
thirdMode=(sbyte)value;}}public virtual SFG FourthMode{ get {return (SFG)fourthMode;}
set{ if(!IsValid((sbyte)value)){throw new System.ArgumentException();}
fourthMode=(sbyte)value;}}public virtual SFG FirstMode{ get {return (SFG)firstMode;}
set{ if(!IsValid((sbyte)value)){throw new System.ArgumentException();}
firstMode=(sbyte)value;}}}}
