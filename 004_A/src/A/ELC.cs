/*
 * Charges _penalty for segment bends that come too close to obstacles near a node. RE reads the
 * obstacle list of the cell box and defers to the base class only when the penalty is positive and
 * that list is non-empty. TE then prices each segment by its SE type. TE reads _obstacles, which
 * only RE assigns, so it depends on RE running first for the current cell.
 */
using System;
namespace A
{
	internal class ELC:RO
	{
		private double _penalty;
		private bool _enabled;
		private DBE _obstacles;
		private AY _nodeBounds;
		public ELC()
		{
		}
		protected internal override void ME ()
{
base.ME();
_obstacles=null;
_nodeBounds=null;
}
		protected internal override void NE (IW context)
{
base.NE(context);
_penalty=context.EE.U.PS;
// A zero or negative PS turns the check off entirely.
_enabled=(_penalty>0);
_nodeBounds=context.VE.G;
}
		internal override void RE (KO cell, PW box, CW[] intervals, SG[] segments, double[] costs, double[] limits)
{
if(_enabled)
{
_obstacles=GetObstacles(cell.O);
if(!_obstacles.G)
{
base.RE(cell,box,intervals,segments,costs,limits);
}
else 
{
JE("punish bends in node to edge distance",0.0,false);
}
}
else 
{
JE("punish bends in node to edge distance",0.0,false);
}
}
		protected override double TE (KO cell, PW box, CW interval, SG segment, double cost)
{
sbyte segmentType=(sbyte)segment.SE;
double penalty=0.0;
// Types 4 and 0 are free and type 1 always costs the full penalty; type 3 pays when any obstacle
// touches the node bounds or the cell interval is not beyond it.
if(segmentType==4)
{
penalty=0.0;
}
else if(segmentType==0)
{
penalty=0.0;
}
else if(segmentType==1)
{
penalty=_penalty;
}
else if(segmentType==3)
{
HG cursor=_obstacles.HE();
while(cursor.I)
{
KSE obstacle=(KSE)cursor.Z();
if(TouchesNode(obstacle)||!IsBeyond(cell.W,cell.BE,obstacle))
{
penalty=_penalty;
break;
}
}
}
else 
{
HG cursor=_obstacles.HE();
while(cursor.I)
{
KSE obstacle=(KSE)cursor.Z();
// && binds tighter than ||: touching the node always charges, and otherwise the segment must also
// fail to clear the obstacle.
if(TouchesNode(obstacle)||!IsBeyond(cell.W,cell.BE,obstacle)&&!SegmentClearsObstacle(segment,obstacle))
{
penalty=_penalty;
break;
}
}
}
DE("punish bends in node to edge distance",penalty,false);
return penalty;
}
		private bool IsBeyond(CW interval, AQE direction, KSE obstacle)
{
CW side=GetObstacleSide(obstacle,direction,true);
if(IsPast(side,interval,direction))
{
return interval.O(side);
}
else 
{
return false;
}
}
		/// <summary>
		/// Example for P: a first.Z of 9.9999995 and a second.Z of 10 count as past, because the
		/// 1E-06 margin admits near-equality; directions other than P and L flip the comparison.
		/// </summary>
		private bool IsPast(CW first, CW second, AQE direction)
{
if(direction==AQE.P)
{
return first.Z>second.Z-1E-06;
}
else if(direction==AQE.L)
{
return first.Z>second.Z-1E-06;
}
else 
{
return first.Z<second.Z+1E-06;
}
}
		private bool SegmentClearsObstacle(SG segment, KSE obstacle)
{
AQE startDirection=segment.AE;
CW startSide=GetObstacleSide(obstacle,startDirection,false);
if(IsPast(segment.FE,startSide,startDirection))
{
return false;
}
else if(segment.FE.U(startSide,1E-06))
{
return true;
}
else 
{
AQE endDirection=segment.IE;
CW endSide=GetObstacleSide(obstacle,endDirection,false);
return IsPast(segment.VE,endSide,endDirection);
}
}
		/// <summary>
		/// near picks the face of the bounds the interval lies on: for P the R face when near and
		/// R+F otherwise, for T the reverse, and L and the other directions do the same with K and
		/// K+V.
		/// </summary>
		private CW GetObstacleSide(KSE obstacle, AQE direction, bool near)
{
FQE bounds=BE.K.IC(obstacle);
if(direction.Equals(AQE.P))
{
return new CW(bounds.K,bounds.K+bounds.V,bounds.R+(near?0:bounds.F),true);
}
else if(direction.Equals(AQE.T))
{
return new CW(bounds.K,bounds.K+bounds.V,bounds.R+(near?bounds.F:0),true);
}
else if(direction.Equals(AQE.L))
{
return new CW(bounds.R,bounds.R+bounds.F,bounds.K+(near?0:bounds.V),false);
}
else 
{
return new CW(bounds.R,bounds.R+bounds.F,bounds.K+(near?bounds.V:0),false);
}
}
		private bool TouchesNode(KSE obstacle)
{
return TouchesBounds(_nodeBounds,obstacle);
}
		private bool TouchesBounds(AY bounds, KSE obstacle)
{
AY obstacleBounds=BE.K.PN(obstacle);
// KS and FS are lowered by 1E-06 and HE and UE raised by 2E-06 before the TE test.
AY enlarged=new AY(obstacleBounds.KS-1.0E-06,obstacleBounds.FS-1.0E-06,obstacleBounds.HE+2E-06,obstacleBounds.UE+2E-06);
return enlarged.TE(bounds);
}
		private static DBE GetObstacles(PW box)
{
return (DBE)box.I(EW.P);
}
	}
}
