/*
 * Prices bends on a route step. RE charges one or two bend penalties when a cell's direction
 * differs from the entry direction of the first segment, and TE charges two for segments whose SE
 * is YG.P. KE estimates the bends still needed toward the node box as a count times the penalty.
 * NE fills _bendPenalty, _nodeBox and the optional _portCandidates list that RE and KE read, SE
 * fills _obstacles, and ME nulls the three references. When obstacles or candidates are present,
 * KE replaces its base estimate of 0, 1 or 2 bends with results from the side and candidate
 * helpers.
 */
using System;
namespace A
{
	internal class BLC:RO
	{
		/// <summary>
		/// Stays null unless NE finds candidates and none of them has H false with J equal to
		/// MME.I; a null list sends KE to the obstacle-based estimates.
		/// </summary>
		private IES _portCandidates;
		private PW _nodeBox;
		private GG _obstacles;
		/// <summary>
		/// Cost of one bend; a value of zero turns every charge and estimate in this class into 0.
		/// </summary>
		private double _bendPenalty;
		public BLC()
		{
		}
		protected internal override void ME ()
{
base.ME();
_portCandidates=null;
_nodeBox=null;
_obstacles=null;
}
		protected internal override void SE (AW context)
{
base.SE(context);
_obstacles=context.V.OF;
}
		protected internal override void NE (IW context)
{
base.NE(context);
_bendPenalty=context.EE.U.UE;
_nodeBox=context.VE;
ABE graph=context.BE;
ZRC constraints=BE.Q(graph);
DBE candidates;
if(constraints==null)
{
candidates=null;
}
else
{
candidates=constraints.L(false);
}
// Reset first, so an earlier graph's list never survives when the checks below fail.
_portCandidates=null;
if(candidates!=null&&!candidates.G)
{
// A single candidate with H false and J equal to MME.I is enough to skip building the list.
bool hasFreeCandidate=false;
HG cursor=candidates.HE();
while(cursor.I)
{
EHE candidate=(EHE)cursor.Z();
if(!candidate.H&&candidate.J==MME.I)
{
hasFreeCandidate=true;
break;
}
}
if(!hasFreeCandidate)
{
// Each PortCandidate expands to one side, or to four sides when its J is MME.I.
IES list=new IES(candidates.Count);
HG candidateCursor=candidates.HE();
while(candidateCursor.I)
{
EHE candidate=(EHE)candidateCursor.Z();
list.M(new PortCandidate(this,candidate,constraints));
}
_portCandidates=list;
}
}
}
		internal override void RE (KO cell, PW box, CW[] intervals, SG[] segments, double[] costs, double[] limits)
{
if(_bendPenalty==0.0)
{
JE("bend penalty",0.0,false);
}
else
{
AQE direction=cell.BE;
if(direction!=null)
{
// A cell already heading in the entry direction takes the base path and gets no penalty from this
// branch.
AQE entryDirection=segments[0].IE;
if(direction==entryDirection)
{
base.RE(cell,box,intervals,segments,costs,limits);
return;
}
// Example: with a bend penalty of 5, a direction whose V equals the entry direction gives factor 2
// and a penalty of 10, and any other differing direction gives 5.
double factor=1;
if(direction.V==entryDirection)
{
factor=2;
}
double penalty=factor*_bendPenalty;
JE("bend penalty",penalty,false);
if(penalty>0)
{
JVC.P(costs,penalty);
}
}
else
{
JE("bend penalty",0.0,false);
}
}
}
		/// <summary>
		/// Only segments whose SE is YG.P count, as two bends; every other segment costs 0.
		/// </summary>
		protected override double TE (KO cell, PW box, CW interval, SG segment, double cost)
{
double bends=0;
if(segment.SE==YG.P)
{
bends=2;
}
double penalty=bends*_bendPenalty;
DE("bend penalty",penalty,false);
return penalty;
}
		/// <summary>
		/// The base counts are 2 when the cell lies beyond the node box in its direction, 0 when
		/// its interval meets the entry side, and 1 otherwise; obstacles or candidates replace them
		/// with the helpers' results.
		/// </summary>
		protected internal override double KE (KO cell)
{
if(_bendPenalty==0.0)
{
DE("HEUR bend penalty",0.0,true);
return 0;
}
if(EE.FE(cell.O))
{
DE("HEUR bend penalty",0.0,true);
return 0;
}
bool beyond=IsBeyondNode(cell,_nodeBox);
bool overlapping=OverlapsEntrySide(cell,_nodeBox);
int bends;
if(_portCandidates!=null)
{
if(beyond)
{
bends=2;
}
else if(overlapping)
{
bends=0;
}
else 
{
bends=1;
}
// With candidates present, the base count serves only as a limit, so MinimumCandidateCost stops as
// soon as some side costs no more than it.
bends=MinimumCandidateCost(cell,bends);
}
else if(beyond)
{
if(_obstacles!=null)
{
bends=CostWhenBeyond(cell,_nodeBox);
}
else
{
bends=2;
}
}
else if(overlapping)
{
if(_obstacles!=null)
{
bends=CostWhenOverlapping(cell,_nodeBox);
}
else 
{
bends=0;
}
}
else 
{
if(_obstacles!=null)
{
bends=CostOtherwise(cell,_nodeBox);
}
else 
{
bends=1;
}
}
DE("HEUR bend penalty",bends*_bendPenalty,true);
return bends*_bendPenalty;
}
		/// <summary>
		/// For P the node box must end (EE) at or before the cell box starts (W). T mirrors this, S
		/// compares SE against BE, and every other direction falls to the last case.
		/// </summary>
		private static bool IsBeyondNode(KO cell, PW box)
{
AQE direction=cell.BE;
PW cellBox=cell.O;
if(AQE.P==direction)
{
return box.EE<=cellBox.W;
}
else if(AQE.T==direction)
{
return cellBox.EE<=box.W;
}
else if(AQE.S==direction)
{
return cellBox.SE<=box.BE;
}
else 
{
return box.SE<=cellBox.BE;
}
}
		/// <summary>
		/// Picks the box side NW.T when direction.I is true and NW.S otherwise, then passes 0.1 to
		/// W.U.
		/// </summary>
		private static bool OverlapsEntrySide(KO cell, PW box)
{
AQE direction=cell.BE;
CW side=box.PE((!direction.I)?PW.NW.S:PW.NW.T);
return cell.W.U(side,0.1);
}
		/// <summary>
		/// Returns 3 only when _obstacles.P is false for the left side and true for the right side;
		/// every other case gives 2.
		/// </summary>
		private int CostWhenBeyond(KO cell, PW box)
{
AQE direction=cell.BE;
CW left=GetLeftSide(box,direction);
CW right=GetRightSide(box,direction);
if(_obstacles.P(left))
{
return 2;
}
else if(_obstacles.P(right))
{
return 3;
}
else 
{
return 2;
}
}
		/// <summary>
		/// The first probe is the span that CW.W builds from the cell interval and the opposite
		/// side; P true on it gives 0. Otherwise the result depends on P for the interval, the
		/// right side, the opposite side and the crossing interval built from both Z values.
		/// </summary>
		private int CostWhenOverlapping(KO cell, PW box)
{
AQE direction=cell.BE;
CW opposite=GetOppositeSide(box,direction);
CW right=GetRightSide(box,direction);
CW interval=cell.W;
CW connection=CW.W(interval,opposite);
CW crossing=new CW(interval.Z,opposite.Z,0,(!interval.R));
if(_obstacles.P(connection))
{
return 0;
}
else 
{
bool oppositeBlocked=_obstacles.P(opposite);
bool rightBlocked=_obstacles.P(right);
bool intervalBlocked=_obstacles.P(interval);
bool crossingBlocked=_obstacles.P(crossing);
if(intervalBlocked)
{
if(rightBlocked)
{
return 1;
}
else if(oppositeBlocked)
{
return 2;
}
else 
{
return 1;
}
}
else if(interval.O(opposite))
{
if(!oppositeBlocked&&!rightBlocked)
{
return 0;
}
else if(!crossingBlocked)
{
return 0;
}
else if(oppositeBlocked)
{
return 2;
}
else 
{
return 3;
}
}
else if(rightBlocked)
{
return 1;
}
else if(oppositeBlocked&&crossingBlocked)
{
return 2;
}
else 
{
return 1;
}
}
}
		/// <summary>
		/// The probe path runs from the cell interval's Z to right.F for P and L, or to right.K
		/// otherwise, at right's Z; P true on that path gives 1.
		/// </summary>
		private int CostOtherwise(KO cell, PW box)
{
AQE direction=cell.BE;
CW left=GetLeftSide(box,direction);
CW right=GetRightSide(box,direction);
CW interval=cell.W;
double start=interval.Z;
double end;
if(direction==AQE.P)
{
end=right.F;
}
else if(direction==AQE.L)
{
end=right.F;
}
else 
{
end=right.K;
}
CW path=new CW(start,end,right.Z,right.R);
if(_obstacles.P(path))
{
return 1;
}
else if(_obstacles.P(left))
{
return 2;
}
else 
{
return 1;
}
}
		/// <summary>
		/// Each of the three side pickers maps P, L, T and S to one box side and throws
		/// ArgumentException for any other value.
		/// </summary>
		private CW GetOppositeSide(PW box, AQE direction)
{
if(direction==AQE.P)
{
return box.PE(PW.NW.T);
}
else if(direction==AQE.L)
{
return box.PE(PW.NW.S);
}
else if(direction==AQE.T)
{
return box.PE(PW.NW.L);
}
else if(direction==AQE.S)
{
return box.PE(PW.NW.P);
}
else 
{
throw new System.ArgumentException("Unknown direction: "+direction);
}
}
		private CW GetLeftSide(PW box, AQE direction)
{
if(direction==AQE.P)
{
return box.PE(PW.NW.L);
}
else if(direction==AQE.L)
{
return box.PE(PW.NW.P);
}
else if(direction==AQE.T)
{
return box.PE(PW.NW.T);
}
else if(direction==AQE.S)
{
return box.PE(PW.NW.S);
}
else 
{
throw new System.ArgumentException("Unknown direction: "+direction);
}
}
		private CW GetRightSide(PW box, AQE direction)
{
if(direction==AQE.P)
{
return box.PE(PW.NW.S);
}
else if(direction==AQE.L)
{
return box.PE(PW.NW.T);
}
else if(direction==AQE.T)
{
return box.PE(PW.NW.S);
}
else if(direction==AQE.S)
{
return box.PE(PW.NW.T);
}
else 
{
throw new System.ArgumentException("Unknown direction: "+direction);
}
}
		/// <summary>
		/// Returns limit unchanged when there are no candidates, and otherwise the lowest
		/// CandidateCost over every side, stopping at the first value not above limit. Example:
		/// limit 1 with side costs 4, 2 and 0 returns 0 after the third side.
		/// </summary>
		private int MinimumCandidateCost(KO cell, int limit)
{
int best=System.Int32.MaxValue;
if(_portCandidates!=null&&!_portCandidates.G)
{
HG cursor=_portCandidates.HE();
while(cursor.I)
{
PortCandidate candidate=(PortCandidate)cursor.Z();
for(int i=0;i<candidate.Sides.Length;i++)
{
best=System.Math.Min(best,CandidateCost(cell,candidate.Sides[i],candidate.Directions[i]));
if(best<=limit)
{
return best;
}
}
}
return best;
}
else 
{
return limit;
}
}
		/// <summary>
		/// Results range from 0 to 4: 0 or 2 for a side with the cell's own direction, 4 or 2 when
		/// direction.V equals the side direction, and 1 or 3 for the remaining directions.
		/// </summary>
		private int CandidateCost(KO cell, CW side, AQE sideDirection)
{
CW interval=cell.W;
AQE direction=cell.BE;
if(direction==sideDirection)
{
// A side that is not ahead of the cell in its own direction costs 4.
bool ahead=IsAhead(interval.Z,side.Z,direction);
if(!ahead)
{
return 4;
}
// Overlap with the side (0.1 passed when side.V is positive) costs 0, raised to 2 when P is false
// on the joining span but true on the interval or on the side.
if(interval.U(side,(side.V>0)?0.1:0))
{
if(side.V>0&&_obstacles!=null&&!_obstacles.P(CW.W(interval,side)))
{
if(_obstacles.P(interval)||_obstacles.P(side))
{
return 2;
}
}
return 0;
}
else 
{
return 2;
}
}
else if(direction.V==sideDirection)
{
CW nodeSide=_nodeBox.PE(PW.NW.K(sideDirection));
if(IsAhead(interval.Z,nodeSide.Z,direction)&&interval.O(nodeSide))
{
return 4;
}
else 
{
return 2;
}
}
else 
{
// && binds tighter than ||, so each flag is either a position test on both ends or the obstacle
// test, and the obstacle test runs only when _obstacles is set.
bool sideBlocked=IsAhead(side.Z,interval.K,sideDirection)&&IsAhead(side.Z,interval.F,sideDirection)||_obstacles!=null&&(IsBlockedBesideCell(interval,side,sideDirection));
bool cellBlocked=!IsAhead(interval.Z,side.K,direction)&&!IsAhead(interval.Z,side.F,direction)||_obstacles!=null&&(IsBlockedBesideSide(interval,side,direction));
if(!sideBlocked&&!cellBlocked)
{
return 1;
}
else 
{
return 3;
}
}
}
		/// <summary>
		/// Only when interval.I.K accepts side.Z: builds probes from both ends of the interval to
		/// side.Z, in an order set by direction, and reports true only if P rejects the first probe
		/// and accepts the second.
		/// </summary>
		private bool IsBlockedBesideCell(CW interval, CW side, AQE direction)
{
if(interval.I.K(side.Z))
{
CW first;
CW second;
if(direction==AQE.P||direction==AQE.L)
{
first=new CW(interval.K,side.Z,0,interval.R);
second=new CW(interval.F,side.Z,0,interval.R);
}
else 
{
first=new CW(interval.F,side.Z,0,interval.R);
second=new CW(interval.K,side.Z,0,interval.R);
}
if(_obstacles.P(first))
{
return false;
}
else 
{
return _obstacles.P(second);
}
}
else 
{
return false;
}
}
		/// <summary>
		/// Mirrors IsBlockedBesideCell with the roles of side and interval swapped.
		/// </summary>
		private bool IsBlockedBesideSide(CW interval, CW side, AQE direction)
{
if(side.I.K(interval.Z))
{
CW first;
CW second;
if(direction==AQE.P||direction==AQE.L)
{
first=new CW(side.F,interval.Z,0,side.R);
second=new CW(side.K,interval.Z,0,side.R);
}
else 
{
first=new CW(side.K,interval.Z,0,side.R);
second=new CW(side.F,interval.Z,0,side.R);
}
if(_obstacles.P(first))
{
return false;
}
else 
{
return _obstacles.P(second);
}
}
else 
{
return false;
}
}
		/// <summary>
		/// Example: moving from 5 to 8 is ahead for P or L and not ahead for any other direction.
		/// </summary>
		private static bool IsAhead(double from, double to, AQE direction)
{
if(AQE.P==direction||AQE.L==direction)
{
return to>from;
}
else 
{
return to<from;
}
}
		/// <summary>
		/// Code 3 and any unlisted value fall back to L, the same as code 1.
		/// </summary>
		internal static AQE S(int side)
{
if(side==1)
{
return AQE.L;
}
if(side==2)
{
return AQE.S;
}
if(side==3)
{
return AQE.L;
}
if(side==4)
{
return AQE.T;
}
if(side==8)
{
return AQE.P;
}
return AQE.L;
}
		/// <summary>
		/// Sides and Directions are parallel arrays of equal length: one entry when J is not MME.I,
		/// four otherwise.
		/// </summary>
		private class PortCandidate
{
			internal readonly CW[] Sides;
			internal readonly AQE[] Directions;
			private readonly BLC _owner;
			internal PortCandidate(BLC owner, EHE candidate, ZRC constraints)
{
_owner=owner;
RY location;
// Only an H candidate gets a location from the constraints, and GetSide reads it only in that
// case.
if(candidate.H)
{
location=constraints.S(candidate,false);
}
else 
{
location=null;
}
if(candidate.J!=MME.I)
{
CW[] sides=new CW[1];
sides[0]=GetSide((int)candidate.J,candidate.H,location);
Sides=sides;
AQE[] directions=new AQE[1];
directions[0]=BLC.S((sbyte)candidate.G().J);
Directions=directions;
}
else 
{
Sides=new CW[4];
Directions=new AQE[4];
Sides[0]=GetSide(1,candidate.H,location);
Directions[0]=AQE.L;
Sides[1]=GetSide(2,candidate.H,location);
Directions[1]=AQE.S;
Sides[2]=GetSide(4,candidate.H,location);
Directions[2]=AQE.T;
Sides[3]=GetSide(8,candidate.H,location);
Directions[3]=AQE.P;
}
}
			/// <summary>
			/// With a fixed location, each side is a zero-length interval at the location's T or R,
			/// placed on the matching node box coordinate; without one, it is the whole node box
			/// side.
			/// </summary>
			private CW GetSide(int side, bool fixedLocation, RY location)
{
if(fixedLocation)
{
if(side==1)
{
return new CW(location.T,location.T,_owner._nodeBox.BE,false);
}
else if(side==2)
{
return new CW(location.T,location.T,_owner._nodeBox.SE,false);
}
else if(side==4)
{
return new CW(location.R,location.R,_owner._nodeBox.EE,true);
}
else if(side==8)
{
return new CW(location.R,location.R,_owner._nodeBox.W,true);
}
else 
{
return null;
}
}
else 
{
if(side==1)
{
return _owner._nodeBox.PE(PW.NW.S);
}
else if(side==2)
{
return _owner._nodeBox.PE(PW.NW.P);
}
else if(side==4)
{
return _owner._nodeBox.PE(PW.NW.L);
}
else if(side==8)
{
return _owner._nodeBox.PE(PW.NW.T);
}
else 
{
return null;
}
}
}
}
	}
}
