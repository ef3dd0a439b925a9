/*
 * Pairs a store keyed by Yf, built on an EL like the YCY one, with a generic two-argument format
 * helper and two IComparer implementations. Yiz orders NU items by an offset from a replaceable
 * origin node. YCL orders Yz items by the p value found for them in a Yo map, largest first.
 */
namespace r {
    internal sealed class Yio : Et {
        
        private EL map;
        
        public Yio() {
            this.map = new EL();
        }
        
        public override bool kO(object a) {
            if ((a is Yf)) {
                return true;
            }
            return false;
        }
        
        public override object g(object a) {
            return this.map.kP(a);
        }
        
        public void t(Yf a, object b) {
            this.map.A(a, b);
        }
        
        /// <summary>
        /// Starting at state 3 with counter 0, the string.Format result is produced only when (seed
        /// ^ key) - 38 is zero; otherwise result is set to null and the next state is taken from
        /// resetTable. key * key + key is a product of consecutive integers and so is even, which
        /// means state 9 always leads to state 0, and state 0 returns result.
        /// </summary>
        internal static string C<T0, T1, T2>(T0 format, T1 first, T2 second, int seed, char key) where T0 : class {
            int[] startTable = Cx.Oh;
            byte[] resetTable = Mf.qqz.aG;
            char[] stepTable = aC.aS;
            int[] jumpTable = YLK.hQ;
            string result = null;
            int counter = 0;
            int state = 3;
            while (true) {
                switch (state) {
                    case 0:
                    case 8:
                        return result;
                    case 1:
                    case 11:
                        counter = 0;
                        state = 3;
                        break;
                    case 3:
                        state = (((((seed ^ key) - 38) ^ counter) == 0) ? 6 : 5);
                        break;
                    case 4:
                        state = (resetTable[311] + 6);
                        break;
                    case 5:
                        result = null;
                        state = (resetTable[311] + 6);
                        break;
                    case 6:
                        result = string.Format((string)(object)format, (object)first, (object)second);
                        state = 9;
                        break;
                    case 7:
                        state = (jumpTable[145] - 17660);
                        break;
                    case 9:
                        counter = (counter + 1);
                        state = ((((key * key) + key) % 2) == 0) ? 0 : (stepTable[307] - 26126);
                        break;
                    case 10:
                        state = 3;
                        break;
                    default:
                        state = (startTable[136] - 30882);
                        break;
                }
            }
        }
    }
    
    internal sealed class Yiz : System.Collections.IComparer {
        
        private YN origin;
        
        public Yiz(YN node) {
            this.origin = node;
        }
        
        /// <summary>
        /// Replacing the origin lets one comparer be reused for sorts around different nodes.
        /// </summary>
        public void a(YN node) {
            this.origin = node;
        }
        
        public int Compare(object first, object second) {
            NU left = ((NU)(first));
            NU right = ((NU)(second));
            // Nulls sort first and two nulls compare equal, so the NU members below are never
            // called on null.
            if ((left == null)) {
                if ((right == null)) {
                    return 0;
                }
                return -1;
            }
            if ((right == null)) {
                return 1;
            }
            double leftDistance;
            double rightDistance;
            // When aa() is true the offset is s() minus the origin's be, otherwise r() minus its
            // T; each offset is passed through Rq.J, and the item with the smaller result sorts
            // first.
            if (left.aa()) {
                leftDistance = Rq.J((left.s() 
                            - this.origin.be), 946, 931);
            }
            else {
                leftDistance = Rq.J((left.r() 
                            - this.origin.T), 268, 285);
            }
            if (right.aa()) {
                rightDistance = Rq.J((right.s() 
                            - this.origin.be), 60, 45);
            }
            else {
                rightDistance = Rq.J((right.r() 
                            - this.origin.T), 532, 517);
            }
            if ((leftDistance < rightDistance)) {
                return -1;
            }
            if ((leftDistance > rightDistance)) {
                return 1;
            }
            return 0;
        }
    }
    
    internal sealed class YCL : System.Collections.IComparer {
        
        private tK dataKey;
        
        private Yo dataMap;
        
        public YCL(tK key, Yo map) {
            this.dataKey = key;
            this.dataMap = map;
        }
        
        /// <summary>
        /// Each Yz is turned into a tK through t(dataKey), then into a KK.PO through dataMap, and
        /// the p of the KK.Pb that the entry's e() returns is compared.
        /// </summary>
        public int Compare(object first, object second) {
            Yz left = ((Yz)(first));
            Yz right = ((Yz)(second));
            tK leftKey = left.t(this.dataKey);
            tK rightKey = right.t(this.dataKey);
            KK.PO leftInfo = ((KK.PO)(this.dataMap.g(leftKey)));
            KK.PO rightInfo = ((KK.PO)(this.dataMap.g(rightKey)));
            double leftValue = ((KK.Pb)(leftInfo.e())).p;
            double rightValue = ((KK.Pb)(rightInfo.e())).p;
            // The signs are reversed so that a larger p sorts first: p values 3 and 7 give 1,
            // which places the item with 7 ahead.
            if ((leftValue < rightValue)) {
                return 1;
            }
            if ((leftValue > rightValue)) {
                return -1;
            }
            return 0;
        }
    }
}
