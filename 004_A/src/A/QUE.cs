namespace A {

using System;

public class QUE {

  private bool isFixed;
  
  private Object id; 
  private Object sourceGroupId; 
  private Object targetGroupId; 
  /// <summary>
  /// Group ids that are not given, and null group ids, both fall back to this shared value, so they
  /// compare equal.
  /// </summary>
  private static readonly Object DefaultGroupId = "DEFAULT_EDGE_GROUP_ID";

  public QUE(Object id) : this(id, false, QUE.DefaultGroupId, QUE.DefaultGroupId) {
  }

  public QUE(Object id, Object sourceGroupId, Object targetGroupId) : this(id, false, sourceGroupId, targetGroupId) {
  }

  public QUE(Object id, bool isFixed) : this(id, isFixed, QUE.DefaultGroupId, QUE.DefaultGroupId) {
  }

  public QUE(Object id, bool isFixed, Object sourceGroupId, Object targetGroupId) {
    
    this.id = id;
    this.isFixed = isFixed;
    this.F = sourceGroupId;
    this.V = targetGroupId;
  }

  /// <summary>
  /// Equality needs the same runtime type and the same id, fixed flag and both group ids. A null id
  /// throws here, because the group ids can never be null but the id can.
  /// </summary>
  public override bool Equals(System.Object obj) {
    if (this == obj) {
      return true;
    }

    if (obj == null) {
      return false;
    }
    if (GetType() == obj.GetType()) {
      QUE other = (QUE)obj;
      if (!id.Equals(other.id)) {
        return false;
      }

      if(isFixed != other.isFixed) {
        return false;
      }

      if(!sourceGroupId.Equals(other.sourceGroupId)) {
        return false;
      }
      
      if(!targetGroupId.Equals(other.targetGroupId)) {
        return false;
      }
      return true;
    }
    return false;
  }

  public override int GetHashCode() {
    // Must use the same fields as Equals. The arithmetic is unchecked, so an overflow just wraps.
    int hash = id.GetHashCode();
    hash = (31 * hash) + (isFixed ? 1 : 0);
    hash = (31 * hash) + sourceGroupId.GetHashCode();
    hash = (31 * hash) + targetGroupId.GetHashCode();

    return hash;
  }

  /// <summary>
  /// Setting the id changes the hash code, so an instance should not be changed while it is used as
  /// a dictionary key.
  /// </summary>
  public virtual System.Object K {
    set {
      id = value;
    }
    get {
      
      return id;
    }
  }
  
  public virtual System.Object F {
    set {
      
      // Null is replaced with the default group id, which keeps Equals and GetHashCode free of
      // null group ids.
      if (value == null){
        sourceGroupId = DefaultGroupId;
        return;
      }

      sourceGroupId = value;
    }
    get {
      
      return sourceGroupId;
    }
  }
  
  public virtual System.Object V {
    set {
      
      if (value == null){
        targetGroupId = DefaultGroupId;
        return;
      }

      targetGroupId = value;
    }
    get {
      
      return targetGroupId;
    }
  }
  
  public virtual bool I {
    set {
      isFixed = value;
    }
    get {
      
      return isFixed;
    }
  }
  
  public override string ToString() {
    
    return "[ID=" + id +
           " groupIDs=" + sourceGroupId + "," + targetGroupId +
           " fixed=" + isFixed +
           "]";
  }
}
}
