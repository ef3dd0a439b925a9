/*
 * Keeps a set of elements as the keys of an oYR tree, with every key paired with one shared marker
 * object. Membership, counting, clearing, the first and last queries and iteration all go straight
 * to the tree.
 */
namespace K {
    
    using System;
    using System.Collections;

    sealed internal class oYi : onB, oMh, System.ICloneable {
        
        // the underlying tree
        private oYR tree;
        
        // the value stored for each element of this set
        private static readonly object marker = new object();

        public oYi() {
            tree = new oYR();
        }
        
        /// <summary>
        /// Builds the empty tree through the parameterless constructor first, then adds the
        /// collection's elements through U.
        /// </summary>
        public oYi(YC collection)
            : this() {
            U(collection);
        }
        
        public oYi(System.Collections.IComparer comparer) {
            tree = new oYR(comparer);
        }
        
        public override bool Add(object element) {
            // Add reports false only when tree.N hands back the marker.
            object o = tree.N(element, marker);
            return o != marker;
        }
        
        public override void Clear() {
            tree.ww();
        }
        
        public object Clone() {
            oYi copy = null;
            // MemberwiseClone copies only the tree reference, so the tree is cloned separately;
            // otherwise the copy and the original would share and change one tree.
            copy = (oYi)MemberwiseClone();
            copy.tree = (oYR)tree.Clone();
            return copy;
        }
        
        public override bool Contains(object element) {
            return tree.pZ(element);
        }
        
        public System.Collections.IComparer bf() {
            return tree.bK();
        }
        
        public object bj() {
            return tree.by();
        }
        
        public object bQ() {
            return tree.bI();
        }
        
        public override bool Empty {
            get {
                return tree.get_Empty();
            }
        }
        
        public override YS w() {
            // Iteration runs over the tree's key view, cast to YC.
            YC keys = (YC)tree.wA();
            return keys.w();
        }
        
        public override bool Remove(object element) {
            object o = tree.ww(element);
            return o == marker;
        }
        
        public override int Count {
            get {
                return tree.wU();
            }
        }
    }
}
