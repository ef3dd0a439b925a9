using System;

namespace A {
 public class DirectionSettings {
  /// <summary>
  /// Each field is written only by its property setter, so it holds 0, 1 or 2 once the constructor
  /// has run.
  /// </summary>
  private sbyte nodeDirection; //used to store direction
  private sbyte outEdgeDirection; //used to store direction
  private sbyte outAdjEdgeDirection; //used to store direction
  private sbyte inEdgeDirection; //used to store direction
  private sbyte inAdjEdgeDirection; //used to store direction

  /// <summary>Create a new instance with all directions set to the given direction. </summary>
  public DirectionSettings(DEU direction) {
   // Each assignment goes through its validating setter, so an invalid direction throws from the
   // constructor at the first assignment.
   NodeDirection=direction;
   OutEdgeDirection=direction;
   OutAdjEdgeDirection=direction;
   InAdjEdgeDirection=direction;
   InEdgeDirection=direction;
  }

  /// <summary>Returns direction of outgoing edge. </summary>
  /// <returns>one of the valid directions </returns>
  public virtual DEU OutEdgeDirection {
   get { return (DEU) outEdgeDirection; }
   set {
    // Validation runs before the field is written, so a rejected value leaves the previous
    // direction unchanged.
    if(!IsValidDirection((sbyte) value)) {
     throw new ArgumentException();
    }
    // The value is kept as an sbyte, so the getter casts back to DEU; a DEU value outside the
    // sbyte range would wrap before the check.
    outEdgeDirection=(sbyte) value;
   }
  }

  //returns true if direction is valid

  private bool IsValidDirection(sbyte direction) {
   // Only the raw values 0, 1 and 2 pass; any other value, including other DEU members or
   // out-of-range casts, makes the setters throw.
   return ((direction==1)||(direction==0)||(direction==2));
  }

  /// <summary>Returns direction of incoming edge. </summary>
  /// <returns>one of the valid directions </returns>
  public virtual DEU InEdgeDirection {
   get { return (DEU) inEdgeDirection; }
   set {
    if(!IsValidDirection((sbyte) value)) {
     throw new ArgumentException();
    }
    inEdgeDirection=(sbyte) value;
   }
  }

  /// <summary>Returns direction of outgoing adj edge. </summary>
  /// <returns>one of the valid directions </returns>
  public virtual DEU OutAdjEdgeDirection {
   get { return (DEU) outAdjEdgeDirection; }
   set {
    if(!IsValidDirection((sbyte) value)) {
     throw new ArgumentException();
    }
    outAdjEdgeDirection=(sbyte) value;
   }
  }

  /// <summary>Returns direction of incoming adj edge. </summary>
  /// <returns>one of the valid directions </returns>
  public virtual DEU InAdjEdgeDirection {
   get { return (DEU) inAdjEdgeDirection; }
   set {
    if(!IsValidDirection((sbyte) value)) {
     throw new ArgumentException();
    }
    inAdjEdgeDirection=(sbyte) value;
   }
  }

  /// <summary>Returns direction of node. </summary>
  /// <returns>one of the valid directions </returns>
  public virtual DEU NodeDirection {
   get { return (DEU) nodeDirection; }
   set {
    if(!IsValidDirection((sbyte) value)) {
     throw new ArgumentException();
    }
    nodeDirection=(sbyte) value;
   }
  }
 }
}
