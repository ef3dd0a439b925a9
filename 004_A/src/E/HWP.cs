/*
 * Holds an int matrix addressed by two indices or by two segments' ids; HWu keeps pairwise segment
 * distances in it.
 */
namespace E {

internal sealed class HWP {
private int[][] dist;
public HWP(int size) {
	dist = (int[][]) SC.t(typeof(int), size, size);
}
public HWP(int size, int size1) {
	dist = (int[][]) SC.t(typeof(int), size, size1);
}
public void m(int index, int index1, int val) {
	dist[index][index1] = val;
}
public int Is(int index, int index1) {
	return dist[index][index1];
}
public int Is(HWC pc, HWC pc1) {
	return dist[pc.Q()][pc1.Q()];
}
}
}
