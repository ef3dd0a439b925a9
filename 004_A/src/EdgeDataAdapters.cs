/*
 * Holds the edge-data variants a hierarchic layout reads for each edge: thickness, crossing cost,
 * critical priority, port constraints, port candidates, port groups, edge groups and a reversed
 * flag. The concrete types store source and target values in unreversed order and swap them in
 * their getters while the reversed flag is set, so reversing an edge changes what callers see
 * without moving any data. Wrapper types sit on top of another edge data: some show only one end,
 * some swap ends, and some override a single value and forward the rest. WithPortConstraint either
 * changes the port-constrained types in place and returns them, or builds a new port-constrained
 * copy with matching views. UpperSameLayerEdge is taken from a north or south constraint where
 * there is one, and otherwise from the fallback flag.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Only a container for the nested types; the private constructor means it cannot be instantiated
/// from outside.
/// </summary>
internal class EdgeDataAdapters {
	private EdgeDataAdapters(){
	}

	/// <summary>
	/// Concrete data whose port groups are kept in the order the constructor received them, with
	/// the getters swapping them while ReversedFlag is set. Its port constraints, candidates,
	/// groups and associated edge all read as null, and its type is always Normal.
	/// </summary>
	internal class EdgeDataBase : IMutableEdgeData, IEdgeData {
		/// <summary>
		/// Kept in unreversed order and read only through SourcePortGroup and TargetPortGroup,
		/// which choose between this field and SecondPortGroup depending on ReversedFlag.
		/// </summary>
		internal Object FirstPortGroup;
		internal Object SecondPortGroup;
		/// <summary>
		/// Backs FallbackUpperSameLayerEdge, the value UpperSameLayerEdge returns when no north or
		/// south constraint decides it.
		/// </summary>
		internal Boolean FallbackFlag;
		internal Boolean ReversedFlag;
		internal readonly EdgeLayoutDescriptor LayoutDescriptor;
		internal readonly Double ThicknessValue;
		internal readonly Int32 PriorityValue;
		internal readonly Double CrossingCostValue;
		public virtual Boolean FallbackUpperSameLayerEdge { get { return FallbackFlag; } set { FallbackFlag = value; } }
		internal EdgeDataBase(EdgeLayoutDescriptor descriptor, Double thickness, Object sourcePortGroup, Object targetPortGroup, Double crossingCost, Int32 priority){
			LayoutDescriptor = descriptor;
			FirstPortGroup = sourcePortGroup;
			SecondPortGroup = targetPortGroup;
			ThicknessValue = thickness;
			CrossingCostValue = crossingCost;
			PriorityValue = priority;
		}
		public virtual Double Thickness { get { return ThicknessValue;} }
		public virtual int CriticalEdgePriority { get { return PriorityValue;} }
		public virtual Double CrossingCost { get { return CrossingCostValue;} }
		public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor { get { return LayoutDescriptor;} }
		public virtual Edge AssociatedEdge { get { return null;} }
		public virtual Node AssociatedNode { get { return null;} }
		public virtual Object Group { get { return null;} }
		/// <summary>
		/// Example: FirstPortGroup A, SecondPortGroup B, ReversedFlag true gives SourcePortGroup B
		/// and TargetPortGroup A; with the flag false the result is A and B.
		/// </summary>
		public virtual Object SourcePortGroup { get { return ReversedFlag ? SecondPortGroup : FirstPortGroup;} }
		public virtual Object TargetPortGroup { get { return ReversedFlag ? FirstPortGroup : SecondPortGroup;} }
		public virtual Object SourceGroup { get { return null;} }
		public virtual Object TargetGroup { get { return null;} }
		public virtual EdgeDataType Type { get { return EdgeDataType.Normal;} }
		public virtual Boolean Reversed { get { return ReversedFlag;} }
		/// <summary>
		/// Only sets the flag and moves no stored value, so setting true twice has the same effect
		/// as once, and setting false again restores the original views.
		/// </summary>
		public virtual void SetReversed(Boolean reversed) { ReversedFlag = reversed; }
		public virtual PortConstraint SourcePortConstraint { get { return null;} }
		public virtual ICollection<Object> SourcePortCandidates { get { return null;} }
		public virtual PortConstraint TargetPortConstraint { get { return null;} }
		public virtual ICollection<Object> TargetPortCandidates { get { return null;} }
		public virtual Boolean UpperSameLayerEdge { get { return FallbackUpperSameLayerEdge;} }
		/// <summary>
		/// Leaves this object unchanged and returns a new PortConstrainedEdgeData. In the reversed
		/// case the values from the current view are written into the opposite stored slots, and
		/// the copy is then reversed, so its views match this object's. Trace: reversed, atSource
		/// true, constraint C: the copy stores null first and C second. After SetReversed(true) its
		/// SourcePortConstraint reads the second slot, C. Its SourcePortGroup likewise reads back
		/// this object's SourcePortGroup.
		/// </summary>
		public virtual IEdgeData WithPortConstraint(Boolean atSource, PortConstraint portConstraint) {
			PortConstrainedEdgeData edgeData;
			if(Reversed) {
				edgeData=new PortConstrainedEdgeData(AssociatedEdge, EdgeLayoutDescriptor, atSource ? null : portConstraint, this.TargetPortCandidates, atSource ? portConstraint : null, this.SourcePortCandidates, this.TargetPortGroup, this.SourcePortGroup, Thickness, CrossingCost, CriticalEdgePriority);
				edgeData.SetReversed(true);
			}
			else {
				edgeData=new PortConstrainedEdgeData(AssociatedEdge, EdgeLayoutDescriptor, atSource ? portConstraint : null, this.SourcePortCandidates, atSource ? null : portConstraint, this.TargetPortCandidates, this.SourcePortGroup, this.TargetPortGroup, Thickness, CrossingCost, CriticalEdgePriority);
			}
			// Copied over because the new constraint may be neither north nor south, and in that
			// case UpperSameLayerEdge falls back to this flag.
			edgeData.FallbackUpperSameLayerEdge=this.FallbackUpperSameLayerEdge;
			return edgeData;
		}
	}

	/// <summary>
	/// Snapshot of another edge data's port groups, numbers and reversed state, bound to a given
	/// edge. Its constraints, candidates and groups read as null, and the fallback flag starts
	/// false, because none of these are taken from data.
	/// </summary>
	internal class CopiedEdgeData : EdgeDataBase {
		readonly Edge associatedEdge;
		/// <summary>
		/// Both port groups pass through the same reversed test, which turns data's views back into
		/// stored order. Example: data reversed with source view B and target view A stores first A
		/// and second B. SetReversed(true) then shows source B again.
		/// </summary>
		internal CopiedEdgeData(Edge edge,IEdgeData data)
:base(data.EdgeLayoutDescriptor,data.Thickness,data.Reversed ? data.TargetPortGroup : data.SourcePortGroup,data.Reversed ? data.SourcePortGroup : data.TargetPortGroup,data.CrossingCost,data.CriticalEdgePriority){
			associatedEdge=edge;
			SetReversed(data.Reversed);
		}
		public override Edge AssociatedEdge { get { return associatedEdge;} }
	}

	/// <summary>
	/// Adds port constraints and candidates, stored in first/second order like the port groups and
	/// swapped by the same ReversedFlag.
	/// </summary>
	internal class PortConstrainedEdgeData : EdgeDataBase {
		/// <summary>
		/// The first slot holds the unreversed source side; when ReversedFlag is set, it is read
		/// through TargetPortConstraint.
		/// </summary>
		internal PortConstraint FirstPortConstraint;
		internal PortConstraint SecondPortConstraint;
		internal ICollection<Object> FirstCandidates;
		internal ICollection<Object> SecondCandidates;
		internal Edge CarriedEdge;
		internal PortConstrainedEdgeData(Edge edge,EdgeLayoutDescriptor layout,PortConstraint sourceConstraint,ICollection<Object> sourceCandidates,PortConstraint targetConstraint,ICollection<Object> targetCandidates,Object source,Object target,Double thickness,Double crossingCost,Int32 criticalEdgePriority)
:base(layout,thickness,source,target,crossingCost,criticalEdgePriority){
			CarriedEdge=edge;
			SecondCandidates=targetCandidates;
			FirstCandidates=sourceCandidates;
			FirstPortConstraint=sourceConstraint;
			SecondPortConstraint=targetConstraint;
		}
		public override Edge AssociatedEdge { get { return CarriedEdge;} }
		public override PortConstraint SourcePortConstraint { get { return ReversedFlag ? SecondPortConstraint : FirstPortConstraint;} }
		public override ICollection<Object> SourcePortCandidates { get { return ReversedFlag ? SecondCandidates : FirstCandidates;} }
		public override PortConstraint TargetPortConstraint { get { return ReversedFlag ? FirstPortConstraint : SecondPortConstraint;} }
		public override ICollection<Object> TargetPortCandidates { get { return ReversedFlag ? FirstCandidates : SecondCandidates;} }
		/// <summary>
		/// The source constraint is checked before the target constraint. Example: source at South
		/// and target at North gives false. A constraint that is neither north nor south does not
		/// decide, so the check moves on to the next constraint and finally to the fallback flag.
		/// </summary>
		public override Boolean UpperSameLayerEdge { 
			get {
				PortConstraint portConstraint0=this.SourcePortConstraint;
				PortConstraint portConstraint1=this.TargetPortConstraint;
				if(portConstraint0!=null) {
					if(portConstraint0.AtNorth) return true;
					if(portConstraint0.AtSouth) return false;
				}
				if(portConstraint1!=null) {
					if(portConstraint1.AtNorth) return true;
					if(portConstraint1.AtSouth) return false;
				}
				return this.FallbackUpperSameLayerEdge;
			}
		}
		/// <summary>
		/// Changes this object in place and returns it, so every holder of this instance sees the
		/// new constraint. The requested side is given in view terms and mapped to the stored slot:
		/// a source constraint on a reversed edge goes into SecondPortConstraint. Candidates and
		/// groups are left as they are.
		/// </summary>
		public override IEdgeData WithPortConstraint(Boolean atSource,PortConstraint portConstraint) {
			if(atSource) {
				if(ReversedFlag) {
					SecondPortConstraint=portConstraint;
				}
				else {
					FirstPortConstraint=portConstraint;
				}
			}
			else {
				if(ReversedFlag) {
					FirstPortConstraint=portConstraint;
				}
				else {
					SecondPortConstraint=portConstraint;
				}
			}
			return this;
		}
		/// <summary>
		/// These write stored slots, not views: on a reversed edge SetFirstCandidates changes what
		/// TargetPortCandidates returns.
		/// </summary>
		internal virtual void SetFirstCandidates(ICollection<Object> candidates) { FirstCandidates=candidates; }
		internal virtual void SetSecondCandidates(ICollection<Object> candidates) { SecondCandidates=candidates; }
	}

	/// <summary>
	/// Base data that also carries source and target group ids; reversing it swaps the groups and
	/// wraps or unwraps them.
	/// </summary>
	internal class GroupedEdgeData : EdgeDataBase {
		internal object SourceGroupValue;
		internal object TargetGroupValue;
		internal GroupedEdgeData(EdgeLayoutDescriptor layout,Object sourceGroup,Object targetGroup,Object sourcePortGroup,Object targetPortGroup,Double thickness,Double crossingCost,Int32 criticalEdgePriority)
:base(layout,thickness,sourcePortGroup,targetPortGroup,crossingCost,criticalEdgePriority){
			SourceGroupValue=sourceGroup;
			TargetGroupValue=targetGroup;
		}
		public override Object SourceGroup { get { return SourceGroupValue;} }
		public override Object TargetGroup { get { return TargetGroupValue;} }
		/// <summary>
		/// Only acts when the flag actually changes, so repeated calls never wrap twice. Going to
		/// reversed, it swaps the groups and wraps each in an ObjectPair with
		/// ReversedEdgeGroupPrefix. Going back, it swaps them again and takes Second. Example:
		/// g1,g2 becomes (prefix,g2),(prefix,g1), and then g1,g2 again. The unwrapping casts assume
		/// the values were wrapped by the earlier reversal.
		/// </summary>
		public override void SetReversed(Boolean reversed) {
			if(ReversedFlag!=reversed) {
				if(ReversedFlag) {
					Object previousSource=SourceGroupValue;
					SourceGroupValue=TargetGroupValue!=null ? ((ObjectPair)TargetGroupValue).Second : null;
					TargetGroupValue=previousSource!=null ? ((ObjectPair)previousSource).Second : null;
				}
				else {
					Object previousSource=SourceGroupValue;
					SourceGroupValue=TargetGroupValue!=null ? ObjectPair.Create(HierarchicLayoutCore.ReversedEdgeGroupPrefix, TargetGroupValue) : null;
					TargetGroupValue=previousSource!=null ? ObjectPair.Create(HierarchicLayoutCore.ReversedEdgeGroupPrefix, previousSource) : null;
				}
			}
			// Runs after the swap because the branch above must read the old flag.
			base.SetReversed(reversed);
		}
		/// <summary>
		/// Builds a new port-constrained copy instead of mutating this one. When reversed, the
		/// port groups and the constraint side are passed in stored (unreversed) order, and the
		/// groups are passed as they are with the reversed flag set directly, so the views the
		/// caller sees stay the same.
		/// </summary>
		public override IEdgeData WithPortConstraint(Boolean atSource,PortConstraint portConstraint) {
			GroupedPortEdgeData edgeData;
			// Since the copy is built with swapping enabled and its flag already set, a later
			// SetReversed(false) on it unwraps the prefixed groups just as this object would.
			if(Reversed) {
				// The atSource swap is needed because the constraints go in stored order. A source
				// constraint given in the reversed view belongs to the stored target slot.
				edgeData=new GroupedPortEdgeData(AssociatedEdge, EdgeLayoutDescriptor, SourceGroup, TargetGroup, atSource ? null : portConstraint, this.SourcePortCandidates, atSource ? portConstraint : null, this.TargetPortCandidates, this.TargetPortGroup, this.SourcePortGroup, Thickness, CrossingCost, CriticalEdgePriority, true, true);
			}
			else {
				// The shorter constructor leaves GroupSwapEnabled true and the flag false, so the
				// copy reverses later the same way this object does.
				edgeData=new GroupedPortEdgeData(AssociatedEdge, EdgeLayoutDescriptor, SourceGroup, TargetGroup, atSource ? portConstraint : null, this.SourcePortCandidates, atSource ? null : portConstraint, this.TargetPortCandidates, this.SourcePortGroup, this.TargetPortGroup, Thickness, CrossingCost, CriticalEdgePriority);
			}
			edgeData.FallbackUpperSameLayerEdge=this.FallbackUpperSameLayerEdge;
			return edgeData;
		}
	}

	/// <summary>
	/// Port-constrained data with source and target groups. GroupSwapEnabled chooses whether a
	/// reversal wraps the groups with the prefix or only exchanges them.
	/// </summary>
	internal class GroupedPortEdgeData : PortConstrainedEdgeData {
		internal Object SourceGroupValue;
		internal Object TargetGroupValue;
		/// <summary>
		/// True unless the longer constructor is given false.
		/// </summary>
		internal Boolean GroupSwapEnabled=true;
		internal GroupedPortEdgeData(Edge edge,EdgeLayoutDescriptor layout,Object sourceGroup,Object targetGroup,PortConstraint sourceConstraint,ICollection<Object> sourceCandidates,PortConstraint targetConstraint,ICollection<Object> targetCandidates,Object source,Object target,Double thickness,Double crossingCost,Int32 criticalEdgePriority)
:base(edge,layout,sourceConstraint,sourceCandidates,targetConstraint,targetCandidates,source,target,thickness,crossingCost,criticalEdgePriority){
			SourceGroupValue=sourceGroup;
			TargetGroupValue=targetGroup;
		}
		/// <summary>
		/// Sets ReversedFlag directly instead of calling SetReversed, so the groups are stored
		/// exactly as given. The caller must pass values that already fit that flag, for example
		/// prefixed pairs when swapping is enabled and reversed is true.
		/// </summary>
		internal GroupedPortEdgeData(Edge edge,EdgeLayoutDescriptor layout,Object sourceGroup,Object targetGroup,PortConstraint sourceConstraint,ICollection<Object> sourceCandidates,PortConstraint targetConstraint,ICollection<Object> targetCandidates,Object source,Object target,Double thickness,Double crossingCost,Int32 criticalEdgePriority,Boolean swapGroups,Boolean reversed)
:base(edge,layout,sourceConstraint,sourceCandidates,targetConstraint,targetCandidates,source,target,thickness,crossingCost,criticalEdgePriority){
			SourceGroupValue=sourceGroup;
			TargetGroupValue=targetGroup;
			GroupSwapEnabled=swapGroups;
			ReversedFlag=reversed;
		}
		public override Object SourceGroup { get { return SourceGroupValue;} }
		public override Object TargetGroup { get { return TargetGroupValue;} }
		/// <summary>
		/// With swapping enabled this behaves like GroupedEdgeData.SetReversed. With it disabled,
		/// both directions just exchange the two values: g1,g2 becomes g2,g1. It does nothing when
		/// the flag is unchanged.
		/// </summary>
		public override void SetReversed(Boolean reversed) {
			if(ReversedFlag!=reversed) {
				if(ReversedFlag) {
					Object previousSource=SourceGroupValue;
					if(GroupSwapEnabled) {
						SourceGroupValue=TargetGroupValue!=null ? ((ObjectPair)TargetGroupValue).Second : null;
						TargetGroupValue=previousSource!=null ? ((ObjectPair)previousSource).Second : null;
					}
					else {
						SourceGroupValue=TargetGroupValue;
						TargetGroupValue=previousSource;
					}
				}
				else {
					Object previousSource=SourceGroupValue;
					if(GroupSwapEnabled) {
						SourceGroupValue=TargetGroupValue!=null ? ObjectPair.Create(HierarchicLayoutCore.ReversedEdgeGroupPrefix, TargetGroupValue) : null;
						TargetGroupValue=previousSource!=null ? ObjectPair.Create(HierarchicLayoutCore.ReversedEdgeGroupPrefix, previousSource) : null;
					}
					else {
						SourceGroupValue=TargetGroupValue;
						TargetGroupValue=previousSource;
					}
				}
			}
			base.SetReversed(reversed);
		}
		/// <summary>
		/// Like PortConstrainedEdgeData.WithPortConstraint, it changes this object in place and
		/// maps the view side to the stored slot; the groups are untouched.
		/// </summary>
		public override IEdgeData WithPortConstraint(Boolean atSource,PortConstraint portConstraint) {
			if(atSource) {
				if(ReversedFlag) {
					SecondPortConstraint=portConstraint;
				}
				else {
					FirstPortConstraint=portConstraint;
				}
			}
			else {
				if(ReversedFlag) {
					FirstPortConstraint=portConstraint;
				}
				else {
					SecondPortConstraint=portConstraint;
				}
			}
			return this;
		}
	}

	/// <summary>
	/// Wrapper that takes thickness, cost, priority, layout descriptor and Reversed from the
	/// wrapped data but hides every port and group value as null. Subclasses re-expose one end. The
	/// associated edge is the one passed in, not the wrapped one's.
	/// </summary>
	internal class DelegatingEdgeData : IMutableEdgeData, IEdgeData {
		internal readonly Edge CarriedEdge;
		internal readonly IEdgeData Wrapped;
		internal DelegatingEdgeData(Edge edge,IEdgeData data) {
			CarriedEdge=edge;
			Wrapped=data;
		}
		public virtual Double Thickness { get { return Wrapped.Thickness;} }
		public virtual int CriticalEdgePriority { get { return Wrapped.CriticalEdgePriority;} }
		public virtual Double CrossingCost { get { return Wrapped.CrossingCost;} }
		public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor { get { return Wrapped.EdgeLayoutDescriptor;} }
		public virtual Edge AssociatedEdge { get { return CarriedEdge;} }
		public virtual Node AssociatedNode { get { return null;} }
		public virtual Object Group { get { return null;} }
		public virtual PortConstraint SourcePortConstraint { get { return null;} }
		public virtual ICollection<Object> SourcePortCandidates { get { return null;} }
		public virtual Object SourcePortGroup { get { return null;} }
		public virtual Object TargetPortGroup { get { return null;} }
		public virtual Object SourceGroup { get { return null;} }
		public virtual PortConstraint TargetPortConstraint { get { return null;} }
		public virtual ICollection<Object> TargetPortCandidates { get { return null;} }
		public virtual Object TargetGroup { get { return null;} }
		public virtual EdgeDataType Type { get { return EdgeDataType.Normal;} }
		public virtual Boolean Reversed { get { return Wrapped.Reversed;} }
		/// <summary>
		/// Nothing is exposed here to decide north or south, so only the shared fallback flag is
		/// used; the one-end subclasses override this.
		/// </summary>
		public virtual Boolean UpperSameLayerEdge { get { return FallbackUpperSameLayerEdge;} }
		/// <summary>
		/// The reversed state belongs to the wrapped data and cannot be changed here; the
		/// Reversible subclasses override this.
		/// </summary>
		public virtual void SetReversed(Boolean reversed) { throw new NotSupportedException(); }
		/// <summary>
		/// Builds the copy from this wrapper's own views, so a subclass that exposes one end passes
		/// that end's candidates and port group on. The hidden end arrives as null. The reversed
		/// branch stores the values crosswise and then reverses the copy, as in EdgeDataBase.
		/// </summary>
		public virtual IEdgeData WithPortConstraint(Boolean atSource,PortConstraint portConstraint) {
			PortConstrainedEdgeData edgeData;
			if(Reversed) {
				edgeData=new PortConstrainedEdgeData(AssociatedEdge, EdgeLayoutDescriptor, atSource ? null : portConstraint, this.TargetPortCandidates, atSource ? portConstraint : null, this.SourcePortCandidates, this.TargetPortGroup, this.SourcePortGroup, Thickness, CrossingCost, CriticalEdgePriority);
				edgeData.SetReversed(true);
			}
			else {
				edgeData=new PortConstrainedEdgeData(AssociatedEdge, EdgeLayoutDescriptor, atSource ? portConstraint : null, this.SourcePortCandidates, atSource ? null : portConstraint, this.TargetPortCandidates, this.SourcePortGroup, this.TargetPortGroup, Thickness, CrossingCost, CriticalEdgePriority);
			}
			edgeData.FallbackUpperSameLayerEdge=this.FallbackUpperSameLayerEdge;
			return edgeData;
		}
		/// <summary>
		/// Reads and writes through to the wrapped data, so setting it here also changes what the
		/// wrapped data and any other wrapper of it report.
		/// </summary>
		public virtual bool FallbackUpperSameLayerEdge { get { return Wrapped.FallbackUpperSameLayerEdge;} set { Wrapped.FallbackUpperSameLayerEdge = value;} }
	}

	/// <summary>
	/// Re-exposes only the wrapped source end together with Group; every target-side value stays
	/// null.
	/// </summary>
	internal class SourcePortEdgeData : DelegatingEdgeData {
		internal SourcePortEdgeData(Edge edge,IEdgeData data)
:base(edge,data){}
		public override PortConstraint SourcePortConstraint { get { return Wrapped.SourcePortConstraint;} }
		public override ICollection<Object> SourcePortCandidates { get { return Wrapped.SourcePortCandidates;} }
		public override Object Group { get { return Wrapped.Group;} }
		public override Object SourceGroup { get { return Wrapped.SourceGroup;} }
		public override Object SourcePortGroup { get { return Wrapped.SourcePortGroup;} }
		/// <summary>
		/// A north source constraint gives true and a south one gives false. Anything else,
		/// including no constraint, uses the fallback flag, which lives in the wrapped data.
		/// </summary>
		public override Boolean UpperSameLayerEdge { 
			get {
				PortConstraint pc=Wrapped.SourcePortConstraint;
				if(pc!=null && pc.AtNorth) return true;
				if(pc!=null && pc.AtSouth) return false;
				return this.FallbackUpperSameLayerEdge;
			}
		}
	}

	/// <summary>
	/// Fixed data for a border edge: it leaves at the south side and enters at the north side, with
	/// zero thickness and priority, and only the crossing cost is set by the caller. It ignores
	/// reversal, port-constraint changes and fallback writes.
	/// </summary>
	internal class BorderEdgeData : IMutableEdgeData, IEdgeData {
		readonly Double crossingCostValue;
		internal BorderEdgeData(Double crossingCost) {
			crossingCostValue=crossingCost;
		}
		public virtual EdgeDataType Type { get { return EdgeDataType.BorderEdge;} }
		public virtual Double Thickness { get { return 0.0;} }
		public virtual int CriticalEdgePriority { get { return 0;} }
		public virtual Double CrossingCost { get { return crossingCostValue;} }
		public virtual Node AssociatedNode { get { return null;} }
		public virtual Edge AssociatedEdge { get { return null;} }
		public virtual PortConstraint SourcePortConstraint { get { return SouthConstraint;} }
		public virtual ICollection<Object> SourcePortCandidates { get { return null;} }
		public virtual PortConstraint TargetPortConstraint { get { return NorthConstraint;} }
		public virtual ICollection<Object> TargetPortCandidates { get { return null;} }
		public virtual Object SourceGroup { get { return null;} }
		public virtual Object TargetGroup { get { return null;} }
		public virtual Object SourcePortGroup { get { return null;} }
		public virtual Object TargetPortGroup { get { return null;} }
		public virtual Object Group { get { return null;} }
		public virtual Boolean Reversed { get { return false;} }
		public virtual Boolean UpperSameLayerEdge { get { return false;} }
		public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor { get { return null;} }
		public virtual void SetReversed(Boolean reversed) {}
		/// <summary>
		/// Returns this unchanged, so the fixed south/north constraints cannot be replaced.
		/// </summary>
		public virtual IEdgeData WithPortConstraint(Boolean atSource,PortConstraint portConstraint) { return this;}
		public virtual Boolean FallbackUpperSameLayerEdge { get { return false;} set {} }
		/// <summary>
		/// Created once and shared by every instance.
		/// </summary>
		private static readonly PortConstraint SouthConstraint = PortConstraint.Create(PortSide.South, false);
		private static readonly PortConstraint NorthConstraint = PortConstraint.Create(PortSide.North, false);
	}

	/// <summary>
	/// Mirror of SourcePortEdgeData: it re-exposes only the wrapped target end and Group, and
	/// decides UpperSameLayerEdge from the target constraint.
	/// </summary>
	internal class TargetPortEdgeData : DelegatingEdgeData {
		internal TargetPortEdgeData(Edge edge,IEdgeData data)
:base(edge,data){}
		public override PortConstraint TargetPortConstraint { get { return Wrapped.TargetPortConstraint;} }
		public override ICollection<Object> TargetPortCandidates { get { return Wrapped.TargetPortCandidates;} }
		public override Object Group { get { return Wrapped.Group;} }
		public override Object TargetGroup { get { return Wrapped.TargetGroup;} }
		public override Object TargetPortGroup { get { return Wrapped.TargetPortGroup;} }
		public override Boolean UpperSameLayerEdge { 
			get {
				PortConstraint pc=Wrapped.TargetPortConstraint;
				if(pc!=null && pc.AtNorth) return true;
				if(pc!=null && pc.AtSouth) return false;
				return this.FallbackUpperSameLayerEdge;
			}
		}
	}

	/// <summary>
	/// Presents the wrapped target end as this data's source end and reports the opposite of the
	/// wrapped Reversed. Example: wrapped not reversed gives Reversed true. The target end stays
	/// null.
	/// </summary>
	internal class SwappedSourceEdgeData : DelegatingEdgeData {
		internal SwappedSourceEdgeData(Edge edge,IEdgeData data)
:base(edge,data){}
		public override PortConstraint SourcePortConstraint { get { return Wrapped.TargetPortConstraint;} }
		public override ICollection<Object> SourcePortCandidates { get { return Wrapped.TargetPortCandidates;} }
		public override Object Group { get { return Wrapped.Group;} }
		public override Object SourceGroup { get { return Wrapped.TargetGroup;} }
		public override Object SourcePortGroup { get { return Wrapped.TargetPortGroup;} }
		/// <summary>
		/// Reads the wrapped target constraint because that is what this wrapper shows as its
		/// source.
		/// </summary>
		public override Boolean UpperSameLayerEdge { 
			get {
				PortConstraint pc=Wrapped.TargetPortConstraint;
				if(pc!=null && pc.AtNorth) return true;
				if(pc!=null && pc.AtSouth) return false;
				return this.FallbackUpperSameLayerEdge;
			}
		}
		public override Boolean Reversed { get { return !Wrapped.Reversed;} }
	}

	/// <summary>
	/// Mirror of SwappedSourceEdgeData: the wrapped source end is shown as the target end, Reversed
	/// is inverted, and the source end stays null.
	/// </summary>
	internal class SwappedTargetEdgeData : DelegatingEdgeData {
		internal SwappedTargetEdgeData(Edge edge,IEdgeData data)
:base(edge,data){}
		public override PortConstraint TargetPortConstraint { get { return Wrapped.SourcePortConstraint;} }
		public override ICollection<Object> TargetPortCandidates { get { return Wrapped.SourcePortCandidates;} }
		public override Object Group { get { return Wrapped.Group;} }
		public override Object TargetGroup { get { return Wrapped.SourceGroup;} }
		public override Object TargetPortGroup { get { return Wrapped.SourcePortGroup;} }
		public override Boolean Reversed { get { return !Wrapped.Reversed;} }
		public override Boolean UpperSameLayerEdge { 
			get {
				PortConstraint pc=Wrapped.SourcePortConstraint;
				if(pc!=null && pc.AtNorth) return true;
				if(pc!=null && pc.AtSouth) return false;
				return this.FallbackUpperSameLayerEdge;
			}
		}
	}

	/// <summary>
	/// Immutable data of type GroupNodeInterconnector that carries fixed groups and port groups but
	/// no constraints or candidates. It is never reversed, and both SetReversed and
	/// WithPortConstraint throw.
	/// </summary>
	internal class GroupNodeConnectorData : IMutableEdgeData, IEdgeData {
		readonly Object sourceGroup;
		readonly Object targetGroup;
		readonly Edge associatedEdge;
		readonly EdgeLayoutDescriptor layoutDescriptor;
		readonly Double thicknessValue;
		readonly Double crossingCostValue;
		readonly Int32 priorityValue;
		readonly Object sourcePortGroup;
		readonly Object targetPortGroup;
		internal GroupNodeConnectorData(Object sourceGroupId,Object targetGroupId,Object sourcePortGroupId,Object targetPortGroupId,Edge edge,EdgeLayoutDescriptor descriptor,Double thickness,Double crossingCost,Int32 priority) {
			layoutDescriptor=descriptor;
			sourceGroup=sourceGroupId;
			targetGroup=targetGroupId;
			sourcePortGroup=sourcePortGroupId;
			targetPortGroup=targetPortGroupId;
			associatedEdge=edge;
			thicknessValue=thickness;
			crossingCostValue=crossingCost;
			priorityValue=priority;
		}
		public virtual Double Thickness { get { return thicknessValue;} }
		public virtual int CriticalEdgePriority { get { return priorityValue;} }
		public virtual Double CrossingCost { get { return crossingCostValue;} }
		public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor { get { return layoutDescriptor;} }
		public virtual Edge AssociatedEdge { get { return associatedEdge;} }
		public virtual Node AssociatedNode { get { return null;} }
		public virtual Object Group { get { return null;} }
		public virtual PortConstraint SourcePortConstraint { get { return null;} }
		public virtual ICollection<Object> SourcePortCandidates { get { return null;} }
		public virtual Object SourceGroup { get { return sourceGroup;} }
		public virtual Object SourcePortGroup { get { return sourcePortGroup;} }
		public virtual Object TargetPortGroup { get { return targetPortGroup;} }
		public virtual PortConstraint TargetPortConstraint { get { return null;} }
		public virtual ICollection<Object> TargetPortCandidates { get { return null;} }
		public virtual Object TargetGroup { get { return targetGroup;} }
		public virtual EdgeDataType Type { get { return EdgeDataType.GroupNodeInterconnector;} }
		public virtual Boolean Reversed { get { return false;} }
		public virtual void SetReversed(Boolean reversed) { throw new NotSupportedException(); }
		/// <summary>
		/// The fallback getter always returns false and its setter ignores writes, so this is
		/// always false.
		/// </summary>
		public virtual Boolean UpperSameLayerEdge { get { return FallbackUpperSameLayerEdge;} }
		public virtual IEdgeData WithPortConstraint(Boolean atSource,PortConstraint portConstraint) { throw new NotSupportedException("group node connector may not have portconstraints"); }
		public virtual Boolean FallbackUpperSameLayerEdge { get { return false;} set {} }
	}

	/// <summary>
	/// Forwards every value to the wrapped data except UpperSameLayerEdge, which is fixed when the
	/// wrapper is built.
	/// </summary>
	internal class UpperSameLayerOverrideData : IMutableEdgeData, IEdgeData {
		readonly IEdgeData wrapped;
		readonly Boolean upperSameLayer;
		internal UpperSameLayerOverrideData(IEdgeData data,Boolean upperSameLayerEdge) {
			wrapped=data;
			upperSameLayer=upperSameLayerEdge;
		}
		public virtual Double Thickness { get { return wrapped.Thickness;} }
		public virtual int CriticalEdgePriority { get { return wrapped.CriticalEdgePriority;} }
		public virtual Double CrossingCost { get { return wrapped.CrossingCost;} }
		public virtual EdgeDataType Type { get { return wrapped.Type;} }
		public virtual Node AssociatedNode { get { return wrapped.AssociatedNode;} }
		public virtual Edge AssociatedEdge { get { return wrapped.AssociatedEdge;} }
		public virtual PortConstraint SourcePortConstraint { get { return wrapped.SourcePortConstraint;} }
		public virtual ICollection<Object> SourcePortCandidates { get { return wrapped.SourcePortCandidates;} }
		public virtual PortConstraint TargetPortConstraint { get { return wrapped.TargetPortConstraint;} }
		public virtual ICollection<Object> TargetPortCandidates { get { return wrapped.TargetPortCandidates;} }
		public virtual Object SourcePortGroup { get { return wrapped.SourcePortGroup;} }
		public virtual Object TargetPortGroup { get { return wrapped.TargetPortGroup;} }
		public virtual Object SourceGroup { get { return wrapped.SourceGroup;} }
		public virtual Object TargetGroup { get { return wrapped.TargetGroup;} }
		public virtual Object Group { get { return wrapped.Group;} }
		public virtual Boolean Reversed { get { return wrapped.Reversed;} }
		public virtual Boolean UpperSameLayerEdge { get { return upperSameLayer;} }
		public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor { get { return wrapped.EdgeLayoutDescriptor;} }
		/// <summary>
		/// Forwarded only when the wrapped data is mutable; otherwise the call does nothing.
		/// </summary>
		public virtual void SetReversed(Boolean reversed) { if(wrapped is IMutableEdgeData) ((IMutableEdgeData)wrapped).SetReversed(reversed); }
		/// <summary>
		/// Returns the wrapped data's result directly, so that result no longer carries the fixed
		/// UpperSameLayerEdge. It is null when the wrapped data is not IMutableEdgeData.
		/// </summary>
		public virtual IEdgeData WithPortConstraint(Boolean atSource,PortConstraint portConstraint) { return wrapped is IMutableEdgeData ? ((IMutableEdgeData)wrapped).WithPortConstraint(atSource, portConstraint) : null;}
		public virtual bool FallbackUpperSameLayerEdge { get { return wrapped.FallbackUpperSameLayerEdge;} set { wrapped.FallbackUpperSameLayerEdge = value;} }
	}

	/// <summary>
	/// Read-only wrapper: it implements only IEdgeData, reports type RedirectedGroupEdge, uses its
	/// own edge and forwards everything else, including the fallback setter.
	/// </summary>
	internal class RedirectedGroupEdgeData : IEdgeData {
		internal Edge CarriedEdge;
		internal IEdgeData Wrapped;
		internal RedirectedGroupEdgeData(Edge edge,IEdgeData data) {
			CarriedEdge=edge;
			Wrapped=data;
		}
		public virtual Double Thickness { get { return Wrapped.Thickness;} }
		public virtual int CriticalEdgePriority { get { return Wrapped.CriticalEdgePriority;} }
		public virtual Double CrossingCost { get { return Wrapped.CrossingCost;} }
		public virtual EdgeDataType Type { get { return EdgeDataType.RedirectedGroupEdge;} }
		public virtual Node AssociatedNode { get { return Wrapped.AssociatedNode;} }
		public virtual Edge AssociatedEdge { get { return CarriedEdge;} }
		public virtual PortConstraint SourcePortConstraint { get { return Wrapped.SourcePortConstraint;} }
		public virtual Object SourcePortGroup { get { return Wrapped.SourcePortGroup;} }
		public virtual Object TargetPortGroup { get { return Wrapped.TargetPortGroup;} }
		public virtual ICollection<Object> SourcePortCandidates { get { return Wrapped.SourcePortCandidates;} }
		public virtual PortConstraint TargetPortConstraint { get { return Wrapped.TargetPortConstraint;} }
		public virtual ICollection<Object> TargetPortCandidates { get { return Wrapped.TargetPortCandidates;} }
		public virtual Object SourceGroup { get { return Wrapped.SourceGroup;} }
		public virtual Object TargetGroup { get { return Wrapped.TargetGroup;} }
		public virtual Object Group { get { return Wrapped.Group;} }
		public virtual Boolean Reversed { get { return Wrapped.Reversed;} }
		public virtual Boolean UpperSameLayerEdge { get { return Wrapped.UpperSameLayerEdge;} }
		public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor { get { return Wrapped.EdgeLayoutDescriptor;} }
		public virtual bool FallbackUpperSameLayerEdge { get { return Wrapped.FallbackUpperSameLayerEdge;} set { Wrapped.FallbackUpperSameLayerEdge = value;} }
	}

	/// <summary>
	/// Exposes the wrapped source end but keeps its own reversed flag, which starts at the wrapped
	/// value. While this wrapper is reversed and the wrapped data is not, the source values move to
	/// the target side and the source side reads null. In every other case the source end is shown
	/// as the source, and the target side is null.
	/// </summary>
	internal class ReversibleSourceEdgeData : SourcePortEdgeData {
		readonly Edge associatedEdge;
		bool reversed;
		/// <summary>
		/// The SetReversed that runs here is this class's override, so it does not throw the way
		/// DelegatingEdgeData.SetReversed would.
		/// </summary>
		internal ReversibleSourceEdgeData(Edge edge,IEdgeData data) :base(edge,data) {
			associatedEdge=edge;
			SetReversed(data.Reversed);
		}
		public override Edge AssociatedEdge { get { return associatedEdge;} }
		public override Boolean Reversed { get { return reversed;} }
		public override void SetReversed(Boolean isReversed) { reversed=isReversed; }
		/// <summary>
		/// Example: wrapped not reversed and SetReversed(true) gives null here, and
		/// TargetPortConstraint returns the wrapped source constraint. If both are reversed, this
		/// reads the wrapped source constraint as usual. UpperSameLayerEdge is inherited and reads
		/// the wrapped source constraint whatever this flag says.
		/// </summary>
		public override PortConstraint SourcePortConstraint { 
			get {
				if(reversed && !Wrapped.Reversed) return null;
				return Wrapped.SourcePortConstraint;
			}
		}
		public override PortConstraint TargetPortConstraint { 
			get {
				if(reversed && !Wrapped.Reversed) return Wrapped.SourcePortConstraint;
				return null;
			}
		}
		public override Object SourcePortGroup { 
			get {
				if(reversed && !Wrapped.Reversed) return null;
				return Wrapped.SourcePortGroup;
			}
		}
		public override Object TargetPortGroup { 
			get {
				if(reversed && !Wrapped.Reversed) return Wrapped.SourcePortGroup;
				return null;
			}
		}
		public override ICollection<Object> SourcePortCandidates { 
			get {
				if(reversed && !Wrapped.Reversed) return null;
				return Wrapped.SourcePortCandidates;
			}
		}
		public override ICollection<Object> TargetPortCandidates { 
			get {
				if(reversed && !Wrapped.Reversed) return Wrapped.SourcePortCandidates;
				return null;
			}
		}
		/// <summary>
		/// Unlike the inherited version, this keeps the current constraint on the other side
		/// instead of clearing it. Trace: own flag reversed, wrapped not, current target view P,
		/// atSource true with C. The copy stores first P and second C. After SetReversed(true) it
		/// shows source C and target P.
		/// </summary>
		public override IEdgeData WithPortConstraint(bool atSource,PortConstraint portConstraint) {
			PortConstrainedEdgeData edgeData;
			PortConstraint sourcePortConstraint = atSource ? portConstraint : this.SourcePortConstraint;
			PortConstraint targetPortConstraint = atSource ? this.TargetPortConstraint : portConstraint;
			if(Reversed) {
				edgeData=new PortConstrainedEdgeData(AssociatedEdge, EdgeLayoutDescriptor, targetPortConstraint, this.TargetPortCandidates, sourcePortConstraint, this.SourcePortCandidates, this.TargetPortGroup, this.SourcePortGroup, Thickness, CrossingCost, CriticalEdgePriority);
				edgeData.SetReversed(true);
			}
			else {
				edgeData=new PortConstrainedEdgeData(AssociatedEdge, EdgeLayoutDescriptor, sourcePortConstraint, this.SourcePortCandidates, targetPortConstraint, this.TargetPortCandidates, this.SourcePortGroup, this.TargetPortGroup, Thickness, CrossingCost, CriticalEdgePriority);
			}
			edgeData.FallbackUpperSameLayerEdge=this.FallbackUpperSameLayerEdge;
			return edgeData;
		}
	}

	/// <summary>
	/// Mirror of ReversibleSourceEdgeData for the target end. When this wrapper is reversed and the
	/// wrapped data is not, the target values move to the source side.
	/// </summary>
	internal class ReversibleTargetEdgeData : TargetPortEdgeData {
		readonly Edge associatedEdge;
		bool reversed;
		internal ReversibleTargetEdgeData(Edge edge,IEdgeData data)
:base(edge,data){
			associatedEdge=edge;
			SetReversed(data.Reversed);
		}
		public override Edge AssociatedEdge { get { return associatedEdge;} }
		public override Boolean Reversed { get { return reversed;} }
		public override void SetReversed(Boolean isReversed) { reversed=isReversed; }
		public override PortConstraint TargetPortConstraint { 
			get {
				if(reversed && !Wrapped.Reversed) return null;
				return Wrapped.TargetPortConstraint;
			}
		}
		public override PortConstraint SourcePortConstraint { 
			get {
				if(reversed && !Wrapped.Reversed) return Wrapped.TargetPortConstraint;
				return null;
			}
		}
		public override Object SourcePortGroup { 
			get {
				if(reversed && !Wrapped.Reversed) return Wrapped.TargetPortGroup;
				return null;
			}
		}
		public override Object TargetPortGroup { 
			get {
				if(reversed && !Wrapped.Reversed) return null;
				return Wrapped.TargetPortGroup;
			}
		}
		public override ICollection<Object> TargetPortCandidates { 
			get {
				if(reversed && !Wrapped.Reversed) return null;
				return Wrapped.TargetPortCandidates;
			}
		}
		public override ICollection<Object> SourcePortCandidates { 
			get {
				if(reversed && !Wrapped.Reversed) return Wrapped.TargetPortCandidates;
				return null;
			}
		}
		/// <summary>
		/// Same construction as in ReversibleSourceEdgeData: it starts from the current views,
		/// replaces one side, keeps the other, and reverses the copy when this wrapper is reversed.
		/// </summary>
		public override IEdgeData WithPortConstraint(bool atSource,PortConstraint portConstraint) {
			PortConstrainedEdgeData edgeData;
			PortConstraint sourcePortConstraint = atSource ? portConstraint : this.SourcePortConstraint;
			PortConstraint targetPortConstraint = atSource ? this.TargetPortConstraint : portConstraint;
			if(Reversed) {
				edgeData=new PortConstrainedEdgeData(AssociatedEdge, EdgeLayoutDescriptor, targetPortConstraint, this.TargetPortCandidates, sourcePortConstraint, this.SourcePortCandidates, this.TargetPortGroup, this.SourcePortGroup, Thickness, CrossingCost, CriticalEdgePriority);
				edgeData.SetReversed(true);
			}
			else {
				edgeData=new PortConstrainedEdgeData(AssociatedEdge, EdgeLayoutDescriptor, sourcePortConstraint, this.SourcePortCandidates, targetPortConstraint, this.TargetPortCandidates, this.SourcePortGroup, this.TargetPortGroup, Thickness, CrossingCost, CriticalEdgePriority);
			}
			edgeData.FallbackUpperSameLayerEdge=this.FallbackUpperSameLayerEdge;
			return edgeData;
		}
	}

	/// <summary>
	/// Base for wrappers that override one value and forward the rest. The wrapped field is not
	/// readonly because WithPortConstraint replaces it with the data the wrapped object returns and
	/// then returns this. The wrapper and its override therefore survive the call.
	/// </summary>
	internal abstract class ForwardingEdgeData : IMutableEdgeData, IEdgeData {
		IEdgeData wrapped;
		internal ForwardingEdgeData(IEdgeData data) {
			wrapped=data;
		}
		public virtual Double Thickness { get { return wrapped.Thickness;} }
		public virtual int CriticalEdgePriority { get { return wrapped.CriticalEdgePriority;} }
		public virtual Double CrossingCost { get { return wrapped.CrossingCost;} }
		public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor { get { return wrapped.EdgeLayoutDescriptor;} }
		public virtual EdgeDataType Type { get { return wrapped.Type;} }
		public virtual Node AssociatedNode { get { return wrapped.AssociatedNode;} }
		public virtual Edge AssociatedEdge { get { return wrapped.AssociatedEdge;} }
		public virtual PortConstraint SourcePortConstraint { get { return wrapped.SourcePortConstraint;} }
		public virtual ICollection<Object> SourcePortCandidates { get { return wrapped.SourcePortCandidates;} }
		public virtual PortConstraint TargetPortConstraint { get { return wrapped.TargetPortConstraint;} }
		public virtual ICollection<Object> TargetPortCandidates { get { return wrapped.TargetPortCandidates;} }
		public virtual Object SourceGroup { get { return wrapped.SourceGroup;} }
		public virtual Object TargetGroup { get { return wrapped.TargetGroup;} }
		public virtual Object SourcePortGroup { get { return wrapped.SourcePortGroup;} }
		public virtual Object TargetPortGroup { get { return wrapped.TargetPortGroup;} }
		public virtual Object Group { get { return wrapped.Group;} }
		public virtual Boolean Reversed { get { return wrapped.Reversed;} }
		public virtual Boolean UpperSameLayerEdge { get { return wrapped.UpperSameLayerEdge;} }
		public virtual Boolean FallbackUpperSameLayerEdge { get { return wrapped.FallbackUpperSameLayerEdge;} set { wrapped.FallbackUpperSameLayerEdge = value;} }
		public virtual void SetReversed(Boolean reversed) { if(wrapped is IMutableEdgeData) ((IMutableEdgeData)wrapped).SetReversed(reversed); }
		/// <summary>
		/// Example: a ThicknessEdgeData over an EdgeDataBase receives a new PortConstrainedEdgeData
		/// as its wrapped data, yet still reports its own thickness. When the wrapped data is not
		/// mutable, nothing changes and this is returned.
		/// </summary>
		public virtual IEdgeData WithPortConstraint(Boolean atSource,PortConstraint portConstraint) { if(wrapped is IMutableEdgeData) wrapped=((IMutableEdgeData)wrapped).WithPortConstraint(atSource, portConstraint); return this;}
	}

	/// <summary>
	/// Overrides only the thickness; every other value still comes from the current wrapped data.
	/// </summary>
	internal class ThicknessEdgeData : ForwardingEdgeData {
		readonly Double thicknessValue;
		internal ThicknessEdgeData(IEdgeData data,Double thickness)
:base(data){
			thicknessValue=thickness;
		}
		public override Double Thickness { get { return thicknessValue;} }
	}

	/// <summary>
	/// Reports type DirectSameLayerEdge. The constructor takes only mutable data, so forwarded
	/// reversal and port-constraint changes always reach it.
	/// </summary>
	internal class DirectSameLayerEdgeData : ForwardingEdgeData {
		internal DirectSameLayerEdgeData(IMutableEdgeData data)
:base(data){}
		public override EdgeDataType Type { get { return EdgeDataType.DirectSameLayerEdge;} }
	}

	/// <summary>
	/// Overrides only the crossing cost.
	/// </summary>
	internal class CrossingCostEdgeData : ForwardingEdgeData {
		readonly Double crossingCostValue;
		internal CrossingCostEdgeData(IEdgeData data,Double crossingCost)
:base(data){
			crossingCostValue=crossingCost;
		}
		public override Double CrossingCost { get { return crossingCostValue;} }
	}

	/// <summary>
	/// Overrides only the critical-edge priority.
	/// </summary>
	internal class PriorityEdgeData : ForwardingEdgeData {
		readonly Int32 priorityValue;
		internal PriorityEdgeData(IEdgeData data,Int32 criticalEdgePriority)
:base(data){
			priorityValue=criticalEdgePriority;
		}
		public override int CriticalEdgePriority { get { return priorityValue;} }
	}

	/// <summary>
	/// Grouped data with no port groups, thickness 0, crossing cost 1 and critical priority 100;
	/// only the layout and the two group ids vary.
	/// </summary>
	internal class DefaultGroupedEdgeData : GroupedEdgeData {
		internal DefaultGroupedEdgeData(EdgeLayoutDescriptor layout,Object source,Object target)
:base(layout,source,target,null,null,0,1,100){}
	}
}
