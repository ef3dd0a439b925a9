namespace k {
  /// <summary> A class holding the data for the overlap removal.</summary>
  internal sealed class cjF : lU {
    private bool useFixedRegYRanges;
    
    private bool createdRegSpace;
    
    private int pendingLayer;
    
    /// <summary> Creates an instance of this runner.</summary>
    /// <param name="minX">lower left of overlap removal region: x coordinate
    /// </param>
    /// <param name="minY">lower left of overlap removal region: y coordinate
    /// </param>
    /// <param name="maxX">upper right of overlap removal region: x coordinate
    /// </param>
    /// <param name="maxY">upper right of overlap removal region: y coordinate
    /// </param>
    /// <param name="scanDirection">the scan direction
    /// </param>
    public cjF(double minX, double minY, double maxX, double maxY,
               bool scanDirection) : base(minX, minY, maxX, maxY,
                                scanDirection) {
      pendingLayer = - 1;
      cub = new cN[2];
    }
    
    /// <summary> Registers a reg of the given graph element at the given coordinate.
    /// 
    /// </summary>
    /// <param name="ed">the graph element that is swept by the sweepline
    /// </param>
    /// <param name="coord">coordinate of the event, i.e. sweepline position
    /// </param>
    /// <param name="lat1">first lateral position.
    /// </param>
    /// <param name="lat2">second lateral position.
    /// </param>
    public void V(Hd ed, double coord, double lat1, double lat2) {
      // Registrations outside the scan range of the region are dropped silently, so callers get no
      // signal that nothing was stored.
      if (coord < z()) {
        return;
      }
      if (coord > q()) {
        return;
      }
      double lower;
      // The two lateral values may come in either order; they are sorted here so that lat1 is the
      // lower bound before clipping.
      lower = NF.xH.j(lat1, lat2, 962, 'ϛ');
      lat2 = cyH.u(lat1, lat2, 'ſ', 281);
      lat1 = lower;
      // Lateral bounds are clamped to the region, so a reg that sticks out is shortened rather
      // than rejected.
      if (lat1 < u()) {
        lat1 = u();
      }
      if (lat2 > w()) {
        lat2 = w();
      }
      cjF.DCK newReg;
      // The first registration creates the list lazily; later methods treat a null list as empty.
      if (h == null) {
        h = new cN();
        newReg = new cjF.DCK(ed, coord, lat1, lat2);
        h.Add(newReg);
        return;
      }
      
      bool done;
      done = false;
      cK c;
      c = h.D;
      // The list is kept sorted by coordinate; the walk stops at the first entry with a larger
      // coordinate and inserts before it.
      while (c != null && !done) {
        double coordPred;
        coordPred = ((cjF.DCK) (c.N)).cue;
        if (coordPred < coord) {
          c = h.L(c);
        } else if (coordPred != coord) {
          newReg = new cjF.DCK(ed, coord, lat1, lat2);
          c = h.u(newReg, c);
          done = true;
        } else if (((cjF.DCK) (c.N)).h == ed) {
          done = true;
        } else {
          c = h.L(c);
        }
      }
      // Reaching the end means the new coordinate is not below any stored one, so it is appended
      // to keep the order.
      if (!done) {
        newReg = new cjF.DCK(ed, coord, lat1, lat2);
        h.Add(newReg);
      }
    }
    
    /// <summary> Writes the registered regs to the trace output.</summary>
    public void H() {
      if (h == null) {
        return;
      }
      NF.xH.R(715, '˒').WriteLine(cXX.h<object, object>("rp = ", this, 'ɽ', 604));
      cQ iter;
      iter = h.y();
      while (iter.j) {
        iN.KU.h<string, System.IO.TextWriter>(NF.xH.R(555, 'Ȳ'), cXX.h<object, object>("  reg seg = ", (cjF.DCK) (iter.g), 'Ġ', 257), '̵', '̥');
        iter.G();
      }
    }
    
    /// <summary> Returns the currently created estimated coords space.</summary>
    public cQ W() {
      if (h != null) {
        return h.y();
      } else {
        return null;
      }
    }
    
    /// <summary> Removes the first reg at the given coordinate that touches the
    /// lateral border of the region.
    /// </summary>
    /// <param name="coord">the coordinate
    /// </param>
    /// <param name="isHoriz">if true, the lower border is checked, otherwise the upper border
    /// </param>
    public void NX(double coord, bool isHoriz) {
      if (h != null) {
        double minLat;
        double maxLat;
        minLat = u();
        maxLat = w();
        bool removed;
        removed = false;
        cQ iter;
        iter = h.y();
        while (iter.j && !removed) {
          cjF.DCK reg;
          reg = (cjF.DCK) (iter.g);
          bool atBorder;
          // Border checks use exact equality, which only holds for regs whose bound was clamped
          // to, or set exactly at, the region edge.
          if (isHoriz) {
            atBorder = reg.S == minLat;
          } else {
            atBorder = reg.Y == maxLat;
          }
          if (atBorder) {
            if (coord == reg.cue) {
              // Only the first match is removed; the flag ends the loop after the removal.
              h.RemoveAt(iter);
              removed = true;
            }
          }
          iter.G();
        }
      }
    }
    
    /// <summary> Removes the first reg of the given graph element at the given coord
    /// that touches the lateral border of the region.
    /// 
    /// </summary>
    /// <param name="ed">the graph element
    /// </param>
    /// <param name="coord">the coordinate
    /// </param>
    /// <param name="isHoriz">horizontal indicator</param>
    public void oU(Hd ed, double coord, bool isHoriz) {
      if (h != null) {
        double minLat;
        double maxLat;
        minLat = u();
        maxLat = w();
        bool removed;
        removed = false;
        cQ iter;
        iter = h.y();
        while (iter.j && !removed) {
          cjF.DCK reg;
          reg = (cjF.DCK) (iter.g);
          bool atBorder;
          if (isHoriz) {
            atBorder = reg.S == minLat;
          } else {
            atBorder = reg.Y == maxLat;
          }
          if (atBorder) {
            if (reg.h == ed) {
              if (coord == reg.cue) {
                h.RemoveAt(iter);
                removed = true;
              }
            }
          }
          iter.G();
        }
      }
    }
    
    /// <summary> Removes the given reg from the reg space.
    /// 
    /// </summary>
    /// <param name="regToRemove">the reg
    /// </param>
    public void b(cjF.DCK regToRemove) {
      // Matching is by reference, so an equal-valued but distinct reg is not removed.
      if (h != null) {
        bool removed;
        removed = false;
        cQ iter;
        iter = h.y();
        while (iter.j && !removed) {
          cjF.DCK reg;
          reg = (cjF.DCK) (iter.g);
          if (reg == regToRemove) {
            h.RemoveAt(iter);
            removed = true;
          }
          iter.G();
        }
      }
    }
    
    /// <summary> Gets the first reg of the given graph element that touches the
    /// lateral border of the region.
    /// 
    /// </summary>
    /// <param name="ed">the graph element
    /// </param>
    /// <param name="isHoriz">horizontal indicator</param>
    public cjF.DCK NX(Hd ed, bool isHoriz) {
      if (h != null) {
        double minLat;
        double maxLat;
        cjF.DCK foundReg;
        foundReg = null;
        minLat = u();
        maxLat = w();
        bool found;
        found = false;
        cQ iter;
        iter = h.y();
        while (iter.j && !found) {
          cjF.DCK reg;
          reg = (cjF.DCK) (iter.g);
          bool atBorder;
          if (isHoriz) {
            atBorder = reg.S == minLat;
          } else {
            atBorder = reg.Y == maxLat;
          }
          if (atBorder) {
            if (reg.h == ed) {
              foundReg = reg;
              found = true;
            }
          }
          iter.G();
        }
        return foundReg;
      }
      
      return null;
    }
    
    /// <summary> Gets the last reg corresponding to the given graph element.
    /// 
    /// </summary>
    /// <param name="ed">the graph element
    /// </param>
    public cjF.DCK a(Hd ed) {
      // The whole list is walked so the match with the largest coordinate wins; ties keep the
      // later list position.
      if (h != null) {
        cjF.DCK foundReg;
        foundReg = null;
        // These calls discard their results and have no effect on the search.
        u();
        w();
        cQ iter;
        iter = h.y();
        while (iter.j) {
          cjF.DCK reg;
          reg = (cjF.DCK) (iter.g);
          if (reg.h == ed) {
            foundReg = reg;
          }
          iter.G();
        }
        return foundReg;
      } else {
        return null;
      }
    }
    
    /// <summary> Replaces the given reg by a new reg spanning the given points,
    /// clipped to the lateral range of the region.
    /// 
    /// </summary>
    /// <param name="regOld">the reg
    /// </param>
    /// <param name="regFromNew">the first point of the new reg</param>
    /// <param name="regToNew">the second point of the new reg</param>
    public void oU(cjF.DCK regOld, cF regFromNew, cF regToNew) {
      if (h != null) {
        double x;
        double y;
        cjF.DCK regNew;
        // The flag picks which point component, ay or az, becomes the lateral range of the new
        // reg.
        if (!xf) {
          x = NF.xH.j(regFromNew.ay, regToNew.ay, 923, '\u0382');
          y = cyH.u(regFromNew.ay, regToNew.ay, 'Ë', 173);
        } else {
          x = NF.xH.j(regFromNew.az, regToNew.az, 463, 'ǖ');
          y = cyH.u(regFromNew.az, regToNew.az, 'ϱ', 919);
        }
        // The new range is intersected with the region: the lower end is raised to at least u()
        // and the upper end lowered to at most w().
        x = cyH.u(x, u(), '̨', 846);
        y = NF.xH.j(y, w(), 527, 'Ȗ');
        // The coordinate is kept, so the list order stays valid when the node's payload is swapped
        // in place.
        regNew = new cjF.DCK(regOld.h, regOld.cue, x, y);
        bool replaced;
        replaced = false;
        cK c;
        c = h.D;
        while (c != null && !replaced) {
          if (c.N == regOld) {
            c.N = regNew;
            replaced = true;
          } else {
            c = h.L(c);
          }
        }
      }
    }
    
    /// <summary> Moves the given reg to the new coordinate.
    /// 
    /// </summary>
    /// <param name="reg">the reg</param>
    /// <param name="newCoordinate">the new coordinate for the reg.
    /// </param>
    public void NX(cjF.DCK reg, double newCoordinate) {
      if (h == null) {
        return;
      }
      if (newCoordinate < z()) {
        return;
      }
      if (newCoordinate > q()) {
        return;
      }
      // Moving to the same coordinate is a no-op, which also avoids removing and reinserting the
      // node.
      if (newCoordinate == reg.cue) {
        return;
      }
      bool found;
      found = false;
      cK tmpHead;
      // When moving backward, the reg is inserted first at its new place, then the old node is
      // found further on and removed; the old node always lies after the insertion point.
      if (newCoordinate < reg.cue) {
        tmpHead = h.D;
        while (tmpHead != null && !found) {
          double tmpCoord;
          tmpCoord = ((cjF.DCK) (tmpHead.N)).cue;
          if (tmpCoord < newCoordinate) {
            tmpHead = h.L(tmpHead);
          } else if (tmpCoord != newCoordinate) {
            reg.u(newCoordinate);
            h.u(reg, tmpHead);
            found = true;
          } else if (((cjF.DCK) (tmpHead.N)).h == reg.h) {
            found = true;
          } else {
            tmpHead = h.L(tmpHead);
          }
        }
        found = false;
        while (tmpHead != null && !found) {
          cjF.DCK temp;
          temp = (cjF.DCK) (tmpHead.N);
          if (temp == reg) {
            h.u(tmpHead);
            found = true;
          } else {
            tmpHead = h.L(tmpHead);
          }
        }
      } else {
        // When moving forward, the old node is unlinked first, then the insertion point is
        // searched from the node after it, since the new place can only be later.
        tmpHead = h.D;
        while (tmpHead != null && !found) {
          cjF.DCK temp;
          temp = (cjF.DCK) (tmpHead.N);
          if (temp == reg) {
            h.u(tmpHead);
            found = true;
          } else {
            tmpHead = h.L(tmpHead);
          }
        }
        found = false;
        while (tmpHead != null && !found) {
          double tmpCoord;
          tmpCoord = ((cjF.DCK) (tmpHead.N)).cue;
          if (tmpCoord < newCoordinate) {
            tmpHead = h.L(tmpHead);
          } else if (tmpCoord != newCoordinate) {
            reg.u(newCoordinate);
            tmpHead = h.u(reg, tmpHead);
            found = true;
          } else if (((cjF.DCK) (tmpHead.N)).h == reg.h) {
            found = true;
          } else {
            tmpHead = h.L(tmpHead);
          }
        }
        // No larger coordinate was found, so the reg goes to the end of the list.
        if (!found) {
          reg.u(newCoordinate);
          h.Add(reg);
        }
      }
    }
    
    /// <summary> Gets the coordinate of the first reg.
    /// 
    /// </summary>
    /// <returns>the coordinate, or NaN if there is no reg
    /// </returns>
    [System.Runtime.CompilerServices.SpecialName]
    public double c() {
      if (h == null) {
        return double.NaN;
      }
      
      // An empty list also yields NaN, so callers must use double.IsNaN rather than ==.
      if (h.H) {
        return double.NaN;
      }
      cjF.DCK reg;
      reg = (cjF.DCK) (h.u);
      return reg.cue;
    }
    
    /// <summary> Gets the coordinate of the last reg.
    /// 
    /// </summary>
    /// <returns>the coordinate, or NaN if there is no reg
    /// </returns>
    [System.Runtime.CompilerServices.SpecialName]
    public double f() {
      if (h == null) {
        return double.NaN;
      }
      
      if (h.H) {
        return double.NaN;
      }
      cjF.DCK reg;
      reg = (cjF.DCK) (h.N);
      return reg.cue;
    }
    
    /// <summary> Gets the number of entries in the estimated coordinates space.</summary>
    /// <param name="isHoriz">the scan direction
    /// </param>
    public int d(bool isHoriz) {
      int hook;
      // Index 0 holds horizontal estimates and index 1 the other direction; the other methods use
      // the same mapping.
      if (isHoriz) {
        hook = 0;
      } else {
        hook = 1;
      }
      if (cub[hook] == null) {
        return 0;
      }
      
      return cub[hook].j;
    }
    
    /// <summary> Creates a new estimated coordinate.
    /// 
    /// </summary>
    /// <param name="coord">the coordinate
    /// </param>
    /// <param name="lat">the lateral value
    /// </param>
    /// <param name="isHoriz">the scan direction</param>
    public cjF.DCQ oU(double coord, double lat, bool isHoriz) {
      int hook;
      if (isHoriz) {
        hook = 0;
      } else {
        hook = 1;
      }
      if (cub[hook] == null) {
        cub[hook] = new cN();
      }
      cjF.DCQ ct;
      ct = new cjF.DCQ(coord, lat);
      // Estimates are appended without sorting or duplicate checks.
      cub[hook].Add(ct);
      return ct;
    }
    
    /// <summary> Removes, from each estimated coordinates space, the first estimate
    /// at the given coordinate.
    /// </summary>
    public void a(double coord) {
      for (int i = 0; i < 2; ++i) {
        if (cub[i] != null) {
          cQ it;
          it = cub[i].y();
          while (it.j) {
            cjF.DCQ ect;
            ect = (cjF.DCQ) (it.g);
            // Only the first estimate whose coordinate matches exactly is removed in each
            // direction.
            if (coord == ect.h) {
              cub[i].RemoveAt(it);
              break;
            } else {
              it.G();
            }
          }
        }
      }
    }
    
    /// <summary> Gets the current estimated coordinates space.</summary>
    /// <param name="isHoriz">the scan direction
    /// </param>
    public cN c(bool isHoriz) {
      int hook;
      if (isHoriz) {
        hook = 0;
      } else {
        hook = 1;
      }
      return cub[hook];
    }
    
    /// <summary> Prints the estimated coordinates spaces to the trace output.
    /// 
    /// </summary>
    /// <param name="isHoriz">the scan direction
    /// </param>
    public void a(bool isHoriz) {
      iN.KU.h<string, System.IO.TextWriter>(NF.xH.R(963, 'Ϛ'), "____DEBUG_printEstCoordsSpaceInfos()", 'ƞ', 'Ǝ');
      int x;
      if (isHoriz) {
        x = 0;
      } else {
        x = 1;
      }
      if (cub[x] == null) {
        iN.KU.h<string, System.IO.TextWriter>(NF.xH.R(32, '9'), Hg.FH.Fs.C<object, object, object>("  no estimated coords[", x, "] available", 'Ƿ', 'ƈ'), 'υ', 'ϕ');
      } else {
        System.IO.TextWriter writer;
        writer = NF.xH.R(225, 'ø');
        writer.WriteLine("  estimated coords[" + x + "] = " + cub[x]);
      }
    }
    
    /// <summary> Gets whether fixed reg ranges are used.</summary>
    /// <returns> the flag</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public bool d() {
      return useFixedRegYRanges;
    }
    
    /// <summary> Sets whether fixed reg ranges are used.</summary>
    /// <param name="b">the flag to set</param>
    [System.Runtime.CompilerServices.SpecialName]
    public void e(bool b) {
      useFixedRegYRanges = b;
    }
    
    /// <summary> Removes all estimated coords from the estimated coordinate space.
    /// 
    /// 
    /// </summary>
    /// <param name="isHoriz">the displacement direction
    /// </param>
    public void b(bool isHoriz) {
      int hook;
      if (isHoriz) {
        hook = 0;
      } else {
        hook = 1;
      }
      if (cub[hook] != null) {
        cub[hook].Clear();
      }
    }
    
    /// <summary> Adds a clipped copy of the given reg to the estimated regs space
    /// unless a reg of the same graph element at the same coordinate is
    /// already contained.
    /// 
    /// </summary>
    /// <param name="reg">the reg to be added
    /// </param>
    public void a(cjF.DCK reg) {
      // Here the coordinate is checked against the lateral bounds and the range against the scan
      // bounds, the reverse of V, so this space is laid out in the other direction.
      if (reg.cue < u()) {
        // ignore it
        return;
      }
      if (reg.cue > w()) {
        // ignore it
        return;
      }
      // A range that only touches the scan start or end is ignored, because the comparisons allow
      // equality.
      if (reg.Y <= z()) {
        // ignore it
        return;
      }
      if (reg.S >= q()) {
        // ignore it
        return;
      }
      // must clip it
      double from;
      double to;
      // Clipping example: with bounds 0..10 and a range of -3..4, the stored range is 0..4.
      from = cyH.u(z(), reg.S, 'Ȣ', 580);
      to = NF.xH.j(q(), reg.Y, 419, 'ƺ');
      cjF.DCK clone2;
      if (S == null) {
        S = new cN();
        clone2 = new cjF.DCK(reg.h, reg.cue, from, to);
        S.Add(clone2);
        // Records that this instance created the space, so B only clears a space it created.
        createdRegSpace = true;
        return;
      }
      bool done;
      done = false;
      cK tmp;
      tmp = S.D;
      while (tmp != null && !done) {
        double coordDocument;
        coordDocument = ((cjF.DCK) (tmp.N)).cue;
        if (coordDocument < reg.cue) {
          tmp = S.L(tmp);
        } else if (coordDocument != reg.cue) {
          clone2 = new cjF.DCK(reg.h, reg.cue, from, to);
          tmp = S.u(clone2, tmp);
          done = true;
        } else if (((cjF.DCK) (tmp.N)).h == reg.h) {
          // we have found this item already
          done = true;
        } else {
          tmp = S.L(tmp);
        }
      }
      if (!done) {
        clone2 = new cjF.DCK(reg.h, reg.cue, from, to);
        S.Add(clone2);
      }
    }
    
    /// <summary> Checks whether a reg of another graph element at the given
    /// coordinate covers the given lateral position.
    /// 
    /// </summary>
    /// <param name="lat">the lateral position
    /// </param>
    /// <param name="coord">the coordinate
    /// </param>
    /// <param name="ed">the graph element.
    /// </param>
    public bool oU(double lat, double coord, Hd ed) {
      if (S == null) {
        return false;
      }
      bool hasFound;
      hasFound = false;
      bool hasEntered;
      hasEntered = false;
      cQ iter;
      iter = S.y();
      while (iter.j && !hasFound) {
        cjF.DCK pair;
        pair = (cjF.DCK) (iter.g);
        // The list is sorted by coordinate, so the scan stops at the first larger coordinate.
        if (pair.cue != coord) {
          if (pair.cue > coord) {
            hasFound = true;
          }
        } else if (pair.h != ed) {
          // Both ends are inclusive: a position lying exactly on a range end counts as covered.
          if (lat >= pair.S) {
            if (lat <= pair.Y) {
              hasFound = true;
              hasEntered = true;
            }
          }
        }
        iter.G();
      }
      
      return hasEntered;
    }
    
    /// <summary> Clears the estimated regs space if it was created by this instance.
    /// </summary>
    public void B() {
      if (S != null) {
        if (createdRegSpace) {
          S.Clear();
        }
      }
    }
    
    /// <summary> Determines the number of distinct coordinates among the regs.
    /// 
    /// </summary>
    /// <returns> the ordering number of the pending layer
    /// 
    /// </returns>
    public int NX(HV first, HV second) {
      // A stored layer value other than -1 short-circuits the count; the arguments are not used.
      if (pendingLayer != - 1) {
        return pendingLayer;
      }
      int count;
      count = 0;
      double coord;
      cQ c;
      // Starting below z() makes the first reg always count, because stored coordinates are at
      // least z().
      coord = z() - 1d;
      if (h == null) {
        return 0;
      }
      c = h.y();
      while (c.j) {
        cjF.DCK reg;
        reg = (cjF.DCK) (c.g);
        // Counting relies on the sorted order. For example, coordinates 1, 1, 3, 5, 5 give 3.
        if (reg.cue > coord) {
          count++;
          coord = reg.cue;
        }
        c.G();
      }
      return count;
    }
    /// <summary>Simple struct storing all estimated coordinates.</summary>
    internal sealed class DCQ {
      public double h;
      public double S;
      public Hg cud;
      public bool f;
      
      internal DCQ(double o, double ab) {
        h = o;
        S = ab;
      }
      
      public override string ToString() {
        string text;
        text = NF.xH.n(new object[] {"c=", h, "/l=", S}, 183, '®');
        return text;
      }
    }
    /// <summary>Simple struct storing a reg in the estimated coords space.</summary>
    internal sealed class DCK {
      public readonly Hd h;
      public double cue;
      public readonly double S;
      public readonly double Y;
      public HW cuf;
      internal DCK(Hd o, double ab, double ac, double ad) {
        h = o;
        cue = ab;
        double upper;
        // The constructor sorts its two bounds, so S is never greater than Y, whatever order the
        // callers use.
        upper = cyH.u(ac, ad, 'ʩ', 719);
        S = NF.xH.j(ac, ad, 868, 'ͽ');
        Y = upper;
      }
      
      /// <summary>
      /// Changing the coordinate alone does not reorder the list; NX(DCK, double) calls this only
      /// while it moves the node.
      /// </summary>
      internal void u(double o) {
        cue = o;
      }
      
      /// <summary> Gets the item attached to this Reg.</summary>
      /// <returns> the attached item</returns>
      [System.Runtime.CompilerServices.SpecialName]
      public HW a() {
        return cuf;
      }
      
      /// <summary> Sets the item attached to this Reg.</summary>
      /// <param name="o">the item to set</param>
      [System.Runtime.CompilerServices.SpecialName]
      public void a(HW o) {
        cuf = o;
      }
      
      public override string ToString() {
        string text;
        text = NF.xH.n(new object[] {"[e=", h, "; coord=", cue, "; from=", S, "; to=", Y, "]"}, 486, 'ǿ');
        return text;
      }
    }
  }
}
