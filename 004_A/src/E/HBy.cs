using System.Collections;
using System.Text;

namespace E{
  /// <summary>Skip list implementation.</summary>
  internal sealed class HBy{
    public sealed class pFD{
      internal HBy.pFD O;
      internal HBy.pFD l;
      internal HBy.pFD G;
      internal HBy.pFD p;

      internal object i;

      /// <summary>Get the next element.</summary>
      /// <returns> the next element</returns>
      public HBy.pFD h(){
        // A node whose successor has no successor is the tail sentinel, so the last real element
        // yields null here.
        if (O.O == null) return null;
        return O;
      }

      /// <summary>Get the previous element.</summary>
      /// <returns> the previous element</returns>
      public HBy.pFD B(){
        // A predecessor without its own predecessor is the head sentinel, so the first element
        // yields null.
        if (l.l == null) return null;
        return l;
      }

      /// <summary>Get the element value.</summary>
      /// <returns> the element value</returns>
      public object a(){
        return i;
      }
    }

    private sealed class NodeIterator : SI{
      private HBy.pFD current;
      private readonly HBy list;
      
      public NodeIterator(HBy a, HBy.pFD b){
        list = a;
        // Starting from the head sentinel, the first call already skips to the first real node, or
        // null when the list is empty.
        current = list.al(b);
      }

      public bool HasNext{
        get{return !(current == null);}
      }

      public object F(){
        object val = current.i;
        current = list.al(current);
        return val;
      }

      public void e(){
        // The iterator has already moved past the returned value, so the node to remove is the one
        // before the current position.
        list.ab(current == null ? list.lp() : list.ac(current));
      }
    }

    /// <summary>
    /// Head and tail are the bottom-level sentinels and never change; topHead and topTail follow
    /// the highest level as it grows and shrinks.
    /// </summary>
    private readonly HBy.pFD head;
    private readonly HBy.pFD tail;
    private HBy.pFD topHead;
    private HBy.pFD topTail;
    private int levels;
    /// <summary>The comparator to maintain order.</summary>
    private IComparer comparer;
    private int size;
    private WI random;

    public HBy(IComparer a){
      // A fixed seed makes the level choices, and so the shape of the list, repeat from run to
      // run.
      random=new WI(42);
      head = topHead = new HBy.pFD();
      tail = topTail = new HBy.pFD();
      head.O = tail;
      tail.l = head;
      comparer=a;
      this.size = 0;
      levels = 1;
    }

    public HBy() : this(HM.u()){}

    /// <summary>Insert an element and return the inserted node.</summary>
    /// <param name="a"> the value to insert</param>
    public HBy.pFD ac(object a){
      
      // choose level
      int maxlevel = randomLevel();
      
      // The search starts on the top level and moves right while the value sorts after the next
      // node, so equal values are inserted before existing equal ones.
      HBy.pFD current = topHead;
      while(compareValue(a, current.O) > 0) {
        current = current.O;
      }

      // The old level count is kept because the loop below raises levels, and the descent has to
      // start from the level the search stopped on.
      int level = levels;
      HBy.pFD update = null;
      HBy.pFD top = null;

      // add the missing levels, each holding a node for the new value
      while(levels < maxlevel) {
        HBy.pFD next = new HBy.pFD();
        next.i = a;
        HBy.pFD newHead = new HBy.pFD();
        HBy.pFD newTail = new HBy.pFD();

        newHead.p = topHead;
        topHead.G = newHead;
        topHead = newHead;

        newTail.p = topTail;
        topTail.G = newTail;
        topTail = newTail;

        newHead.O = newTail.l = next;
        next.l = newHead;
        next.O = newTail;

        // The lowest new level node is kept in update so it can be hooked above the node created
        // by the insert loop.
        if(top == null) {
          update = next;
        } else {
          next.p = top;
          top.G = next;
        }
        top = next;
        levels++;
      }

      // descend to the highest level of the new node
      while(level > maxlevel) {
        current = current.p;
        level--;
        while(compareValue(a, current.O) > 0) {
          current = current.O;
        }
      }

      //insert into list
      while(true) {
        HBy.pFD newNode=new HBy.pFD();
        newNode.i=a;
        newNode.l=current;
        newNode.O=current.O;
        current.O.l=newNode;
        current.O=newNode;

        // Each node is linked under the one created on the level above it; G points up and p
        // points down.
        if(update != null) {
          newNode.G=update;
          update.p=newNode;
        }
        update = newNode;

        current = current.p;
        // Running past the bottom level means every level down to the base list now holds the
        // value.
        if(current == null) {
          this.size++;
          return newNode;
        }
        while(compareValue(a, current.O) > 0) {
          current = current.O;
        }
      }
    }

    // Determines the maximum level a new node should be created on.
    // The better the distribution, the faster the Skip List will be.
    private int randomLevel(){
      int maxlevel = 1;//skip list starts at level 1
      // Each extra level is granted while the random call returns true, with at most 12 levels;
      // with a fair coin about half the nodes reach level 2.
      while(maxlevel < 12 && random.L()) {
        maxlevel++;
      }
      return maxlevel;
    }

    /// <summary>Erases all nodes from the first up to and including the last given node.</summary>
    /// <param name="a"> the first node to erase</param>
    /// <param name="b"> the last node to erase</param>
    public void Fe(HBy.pFD a, HBy.pFD b){
      // Removing a single node goes through the per-node delete so its upper copies are unlinked
      // as well.
      if( a!=b ){
        //get all nodes
        HBy.pFD pred = a.l;
        HBy.pFD succ = b.O;

        int count = 0;
        // On each level the range is cut out by joining its outer neighbours; the neighbours then
        // climb by walking left and right to the nearest node with an upper copy.
        while(count < levels) {
          pred.O = succ;
          succ.l = pred;
          if(count != levels - 1) {
            while(pred.G == null) {
              pred = pred.l;
            }
            pred = pred.G;
            while(succ.G == null) {
              succ = succ.O;
            }
            succ = succ.G;
          }
          count++;
        }

        removeUnusedLevels();

        // The count is adjusted by walking the bottom level from a to b, which still works after
        // unlinking because the removed nodes keep their forward links.
        while(a != b) {
          a = a.O;
          this.size--;
        }
        this.size--;
      }else
        ab(a);
    }

    /// <summary>Inserts a value directly after the given node.</summary>
    /// <param name="a"> the node to insert after</param>
    /// <param name="b"> the value to insert</param>
    public HBy.pFD Fe(HBy.pFD a, object b){
      // A null node means inserting after nothing, that is before the first element, or as the
      // only element when the list is empty.
      if(a == null) {
        if(this.size != 0) {
          return j(this.lG(), b);
        }
        return ac(b);
      }
      return insertBetween(b, a, a.O);
    }

    /// <summary>Inserts a value directly before the given node.</summary>
    /// <param name="a"> the node to insert before</param>
    /// <param name="b"> the value to insert</param>
    public HBy.pFD j(HBy.pFD a, object b){
      // A null node means inserting before nothing, that is after the last element, or as the only
      // element when the list is empty.
      if(a == null) {
        if(this.size != 0) {
          return this.Fe(lp(), b);
        }
        return ac(b);
      }
      return insertBetween(b, a.l, a);
    }
    
    /// <summary>
    /// The value is placed between b and c without comparing, so the caller decides where order is
    /// kept.
    /// </summary>
    private HBy.pFD insertBetween(object a, HBy.pFD b, HBy.pFD c){
      int maxlevel = randomLevel();

      HBy.pFD update = null;

      // New levels start empty here, and the climb below reaches their sentinels through the G
      // links.
      while(levels < maxlevel) {
        HBy.pFD newHead = new HBy.pFD();
        HBy.pFD newTail = new HBy.pFD();

        newHead.p = topHead;
        topHead.G = newHead;
        topHead = newHead;

        // add to the bottom
        newTail.p = topTail;
        topTail.G = newTail;
        topTail = newTail;

        newHead.O = newTail;
        newTail.l = newHead;

        levels++;
      }

      HBy.pFD newNode = null;
      int check = 0;
      while(true) {
        HBy.pFD node = new HBy.pFD();
        node.i=a;
        node.l = b;
        node.O = c;
        b.O=node;
        c.l=node;

        if(update != null) {
          node.p = update;
          update.G = node;
        } else {
          newNode = node;
        }
        update = node;

        check++;
        if(check >= maxlevel) {
          break;
        }

        // To reach the level above, both neighbours walk outward until they reach a node, or a
        // sentinel, that has an upper copy.
        while(b.G == null) {
          b = b.l;
        }
        b = b.G;
        while(c.G == null) {
          c = c.O;
        }
        c = c.G;
      }

      this.size++;
      return newNode;
    }

    /// <summary>The number of elements in the Skip List.</summary>
    /// <returns> the number of elements in the Skip List</returns>
    public int Q(){
      return this.size;
    }

    /// <summary>Delete node in the Skip List. Must use the pointers
    /// that are returned by the insert function.</summary>
    /// <param name="a"> the node to delete</param>
    public void ab(HBy.pFD a){
      // The node and all its upper copies are unlinked in turn, following the upward links
      // captured before clearing.
      do{
        HBy.pFD pred = a.l;
        HBy.pFD next = a.O;
        HBy.pFD up = a.G;
        
        a.G=null;
        a.l=a.O=a.p = null;
        
        next.l = pred;
        pred.O = next;
        a=up;
      }while(a != null);

      removeUnusedLevels();
      this.size--;
    }

    /// <summary>Removes unused levels.</summary>
    private void removeUnusedLevels(){
      // Are there any nodes at the highest level
      // If not then remove the top level
      while(levels > 1 && topHead.O == topTail) {
        topTail = topTail.p;
        topHead = topHead.p;
        
        topTail.G = topHead.G = null;

        levels--;
      }
    }
    
    /// <summary>Delete all the node in the Skip List by resetting all the
    /// pointers.</summary>
    public void ll(){
      this.size = 0;

      levels = 1;
      head.O = tail;
      tail.l = head;
            
      // Dropping the upward links detaches the higher levels so the bottom sentinels serve as the
      // top again.
      tail.G = head.G = null;

      topTail = tail;
      topHead = head;
    }

    /// <summary>Next node in forward order.</summary>
    /// <param name="a"> the node to start</param>
    public HBy.pFD al(HBy.pFD a){
      HBy.pFD node = a.O;

      if(node.O == null) {
        return null;
      } else
        return node;
    }

    /// <summary>Previous node in forward order.</summary>
    /// <param name="a"> the node to start</param>
    public HBy.pFD ac(HBy.pFD a){
      HBy.pFD node = a.l;

      if(node.l == null) {
        return null;
      } else
        return node;
    }

    /// <summary>First element in the list.</summary>
    public HBy.pFD lG(){
      return al(head);
    }

    /// <summary>Last element in the list.</summary>
    public HBy.pFD lp(){
      return ac(tail);
    }
    
    /// <summary>Returns an iterator of all the nodes in the Skip List.</summary>
    /// <returns> the iterator</returns>
    public SI lH(){
      return new HBy.NodeIterator(this, head);
    }

    /// <summary>First node that has a value that is equal to value.</summary>
    /// <param name="a"> the value to test</param>
    public HBy.pFD al(object a){
      HBy.pFD node = topHead;
      
      while(true) {
        while(compareValue(a, node.O) > 0) {
          node = node.O;
        }
        // Only the bottom level has no down link, so the search ends there with node as the last
        // one that sorts before the value.
        if(node.p == null) {
          break;
        }
        node = node.p;
      }

      if(compareValue(a, node.O) != 0) {
        return null;
      }
      return node.O;
    }
    
    /// <summary>Last node that has a value that is less than value.</summary>
    /// <param name="a"> the value to test</param>
    public HBy.pFD ab(object a){
      HBy.pFD node =  topHead;    
      while(true) {
        while(compareValue(a, node.O) > 0) {
          node = node.O;
        }
        if(node.p == null) {
          break;
        }
        node = node.p;
      }

      // If the search stayed on the head sentinel, no element sorts before the value.
      if(node.O == null || node.l == null) {
        return null;
      }
      return node;
    }

    /// <summary>First node that has a value that is greater than value.</summary>
    /// <param name="a"> the value to test</param>
    public HBy.pFD D(object a){
      HBy.pFD node =  topTail;
      while(true) {
        // The search runs from the tail leftward and stops at the first node that does not sort
        // after the value.
        while(compareValue(a, node.l) < 0) {
          node = node.l;
        }
        if(node.p == null) {
          break;
        }
        node = node.p;
      }

      if(node.O == null || node.l == null) {
        return null;
      }
      return node;
    }

    // Warning! This uses the comparator! 
    private int compareValue(object a, HBy.pFD b){
      // The head sentinel always sorts before any value and the tail sentinel after it, so no
      // sentinel reaches the comparer.
      if(b.l == null) {
        return 1;
      }
      if(b.O == null) {
        return -1;
      }
      return comparer.Compare(a, b.i);
    }
    public override string ToString() {
      var result = new StringBuilder();
      result.Append("SkipList{ size: ");
      result.Append(Q());
      result.Append("; ");
      var iterator = lH();
      // The loop uses HasNext to end iterating.
      while (iterator.HasNext) {
        var node = iterator.F();
        result.Append(node).Append(", ");
      }
      result.Append("}");
      return result.ToString();
    }
  }
}
