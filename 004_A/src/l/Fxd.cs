/*
 * Positions a graph's nodes with a multilevel force simulation. Initialize must run first: it
 * nests the nodes into levels through CreateFiltration, sizes the per-node arrays indexed by each
 * node's X, and sets the neighborhood size for each level. PlaceCore spreads the core nodes around
 * the origin, and IntersectCircles with PlaceAtCentroid pick a start point from placed neighbors.
 * RunRound moves one level's nodes by heat-scaled steps.
 */
using System;
namespace l{public partial class Fxd:pK{
private int nodeCount;private double[] heat;private double[] previousForceLength;private double[] forceLength;private double[] forceX;private double[] forceY;private double[] previousForceX;private double[] previousForceY;private double[] previousCosine;private double[] positionX;private double[] positionY;private double edgeLengthSquared;private int levelCount;private int[] levelSizes;private uA[] orderedNodes;private Filtration filtration;private int[] nodeLevels;private uA[] placementNeighbors;private int[] placementDistances;private uM currentGraph;private uA[] nodes;private double extent;private int[] neighborhoodSizes;private Neighborhood[][] neighborhoods;private JW random;private double repulsionFactor;private double attractionFactor;private int[] nodeMarks;private int[] nodeStamps;private double[][] candidateDistances=new double[6][]{new double[6],new double[6],new double[6],new double[6],new double[6],new double[6]};private int[] bestCandidates=new int[3];private double[] candidateX=new double[6];private double[] candidateY=new double[6];private pJ queue;private int queueSize;private bool deterministic;private bool secondaryOption;
private int edgeLength=40;private int initialHeat=15;private int coreSize=3;private int minimumRounds=10;private int maximumRounds=25;private double forceRatio=2;private bool primaryOption=true;
public Fxd(){edgeLengthSquared=edgeLength*edgeLength;}
public override bool MD(uM graph){return!(graph==null);}
public virtual int e{get{return minimumRounds;}set{minimumRounds=value;}}
public virtual int h{get{return maximumRounds;}set{maximumRounds=value;}}
public virtual int o{get{return edgeLength;}set{edgeLength=value;}}
public virtual int i{get{return initialHeat;}set{initialHeat=value;}}
private void ReleaseArrays(){nodes=null;queue=null;nodeMarks=null;nodeStamps=null;forceX=null;forceY=null;heat=null;previousForceLength=null;forceLength=null;previousForceX=null;previousForceY=null;previousCosine=null;positionX=null;positionY=null;neighborhoodSizes=null;neighborhoods=null;placementNeighbors=null;placementDistances=null;levelSizes=null;orderedNodes=null;nodeLevels=null;}
private void PlaceAtCentroid(int k){
for(int i=0;i<6;i++){for(int c=i+1;c<6;c++){candidateDistances[i][c]=candidateDistances[c][i]=Feg.J((candidateX[i]-candidateX[c])*(candidateX[i]-candidateX[c])+(candidateY[i]-candidateY[c])*(candidateY[i]-candidateY[c]),'\u0158',315);}}
double f=double.MaxValue;
// Tries all 20 triples of the six candidates and keeps the one whose three pairwise table values
// sum smallest; the strict comparison keeps the first such triple in loop order.
for(int j=0;j<6;j++){for(int l=j+1;l<6;l++){for(int p=l+1;p<6;p++){double r=candidateDistances[j][l]+candidateDistances[j][p]+candidateDistances[l][p];if(r<f){f=r;bestCandidates[0]=j;bestCandidates[1]=l;bestCandidates[2]=p;}}}}
positionX[k]=(candidateX[bestCandidates[0]]+candidateX[bestCandidates[1]]+candidateX[bestCandidates[2]])/3;
positionY[k]=(candidateY[bestCandidates[0]]+candidateY[bestCandidates[1]]+candidateY[bestCandidates[2]])/3;}
private void IntersectCircles(int a,int b,int c){
int first=placementNeighbors[a].X;int second=placementNeighbors[b].X;
double dx=positionX[second]-positionX[first];double dy=positionY[second]-positionY[first];
double radiusA=placementDistances[a]*edgeLength*0.5f;double radiusB=placementDistances[b]*edgeLength*0.5f;
double distance=Feg.J(dx*dx+dy*dy,'\u035A',825);
if(distance>0){
// Rearranged, along is (rA² + d² − rB²) / (2d); with rA = rB = 40 and d = 60 it is 30, and square
// below is 1600 − 900 = 700, so two points exist.
double along=(radiusB*radiusB-radiusA*radiusA-distance*distance)/(-2.0*distance);
double square=radiusA*radiusA-along*along;
// The two crossing points, mirrored across the line between the centers, fill slots c and c + 1.
if(square>0){double across=Feg.J(square,'\u0308',875);candidateX[c]=positionX[first]+(dx*along+dy*across)/distance;candidateY[c]=positionY[first]+(dy*along-dx*across)/distance;c++;candidateX[c]=positionX[first]+(dx*along-dy*across)/distance;candidateY[c]=positionY[first]+(dy*along+dx*across)/distance;return;}
double ratio;
// Circles that do not cross give a single point on the line through both centers, written to both
// slots; ratio is how far along from the first center to the second it lies.
if(radiusA>radiusB+distance){ratio=(radiusA+radiusB+distance)/(2.0*distance);}
else if(radiusB>radiusA+distance){ratio=(-radiusA+(distance-radiusB))/(2.0*distance);}
else{ratio=(radiusA+(distance-radiusB))/(2.0*distance);}
candidateX[c]=candidateX[1+c]=positionX[first]+dx*ratio;candidateY[c]=candidateY[1+c]=positionY[first]+dy*ratio;return;}
candidateX[c]=candidateX[1+c]=positionX[first];candidateY[c]=candidateY[1+c]=positionY[first];}
private void RunRound(int j,bool v){
int s=levelSizes[j];
for(int i=0;i<s;i++){
if(v){d(orderedNodes[i],j);}else{ComputeNeighborhoodForce(orderedNodes[i],j);}
UpdateHeat(orderedNodes[i]);
// The raw force is saved before scaling, so UpdateHeat compares unscaled directions next round.
// Dividing the heat-scaled force by its raw length makes the step as long as heat: force (3, 4)
// with heat 15 gives (9, 12).
int ay=orderedNodes[i].X;previousForceX[ay]=forceX[ay];previousForceY[ay]=forceY[ay];previousForceLength[ay]=forceLength[ay];forceX[ay]*=heat[ay];forceY[ay]*=heat[ay];
if(forceLength[ay]!=0){forceX[ay]=forceX[ay]/forceLength[ay];forceY[ay]=forceY[ay]/forceLength[ay];}}
// Moves are applied only after every force of the level is known, so all nodes react to the same
// positions.
for(int l=0;l<s;l++){int au=orderedNodes[l].X;positionX[au]+=forceX[au];positionY[au]+=forceY[au];}}
private void PlaceCore(){
// edgeLength / 4 is integer division, so edgeLength 40 with three levels gives 8 × 10 = 80.
int cm=levelCount-1;int cn=levelSizes[cm];double co=0.0;double cp=0.0;double cq=(1<<levelCount)*(edgeLength/4);
for(int i=0;i<coreSize;i++){uA cr=orderedNodes[i];positionX[cr.X]=xt.h(i*Math.PI*2.0/coreSize,176,246)*cq;positionY[cr.X]=Feg.J(i*Math.PI*2.0/coreSize,'9',93)*cq;this.X(cr);}
for(int i=0;i<cn;i++){co+=positionX[orderedNodes[i].X];cp+=positionY[orderedNodes[i].X];}
co/=cn;cp/=cn;
for(int i=0;i<cn;i++){positionX[orderedNodes[i].X]=positionX[orderedNodes[i].X]-co;positionY[orderedNodes[i].X]=positionY[orderedNodes[i].X]-cp;}}
private void Initialize(uM graph){
currentGraph=graph;
if(deterministic){random=new JW(42L);}else{random=new JW();}
Au.Q(graph,true);
nodeCount=((zaldaNia.jalsaTro.Algorithms.Graph)graph).v;
queueSize=0;queue=new pJ(nodeCount+1);nodeMarks=new int[nodeCount];nodeStamps=new int[nodeCount];placementNeighbors=new uA[3];placementDistances=new int[3];
edgeLengthSquared=edgeLength*edgeLength;repulsionFactor=edgeLengthSquared*edgeLength/(2*forceRatio);attractionFactor=1/(2*forceRatio*edgeLength);
coreSize=Jg.D(nodeCount,coreSize,969,947);
filtration=CreateFiltration(graph,coreSize);levelCount=filtration.LevelCount;levelSizes=filtration.LevelSizes;orderedNodes=filtration.Nodes;nodeLevels=filtration.NodeLevels;
heat=new double[nodeCount];previousForceLength=new double[nodeCount];forceLength=new double[nodeCount];forceX=new double[nodeCount];forceY=new double[nodeCount];previousForceX=new double[nodeCount];previousForceY=new double[nodeCount];previousCosine=new double[nodeCount];positionX=new double[nodeCount];positionY=new double[nodeCount];
this.ComputeNeighborhoodSizes();
neighborhoods=(Neighborhood[][])ui.W(typeof(Neighborhood),nodeCount,levelCount);
for(int i=0;i<nodeCount;i++){heat[i]=initialHeat;previousCosine[i]=1.0;previousForceX[i]=0.0;previousForceY[i]=0.0;forceX[i]=0.0;forceY[i]=0.0;positionX[i]=graph.J(nodes[i]);positionY[i]=graph.E(nodes[i]);}}
private void ComputePlacementForce(uA v,int a){
int vi=v.X;double x=positionX[vi];double y=positionY[vi];double cv=0;double cw=0;
// The term is zero when the squared gap equals (k·edgeLength)², positive and pulling toward the
// neighbor when farther, negative when closer; k = 2 with edgeLength 40 gives a rest gap of 80.
for(int r=a-1;r>=0;r--){int i=placementNeighbors[r].X;double cx=positionX[i]-x;double cy=positionY[i]-y;double cz=cx*cx+cy*cy;if(cz>0){int da=placementDistances[r];double db=da*da;double dc=(cz/(db*edgeLengthSquared)-1.0)/(Feg.J(cz,'\u0371',786)*da);cv+=dc*cx;cw+=dc*cy;}}
forceX[vi]=cv;forceY[vi]=cw;forceLength[vi]=Math.Sqrt(cv*cv+cw*cw);}
private void ComputeNeighborhoodForce(uA v,int a){
int vi=v.X;uA[] n=neighborhoods[vi][a].Nodes;int[] distances=neighborhoods[vi][a].Distances;double cv=0;double cw=0;
for(int i=neighborhoodSizes[a]-1;i>=0;i--){
int j=n[i].X;int k=distances[i];if(k==0){continue;}
double cx=positionX[j]-positionX[vi];double cy=positionY[j]-positionY[vi];double cz=cx*cx+cy*cy;
// Coincident nodes get a random offset in [-0.5, 0.5] and a squared gap of 0.01, so the division
// stays defined and the pair separates.
if(cz==0){cx=random.H(-0.5,0.5);cy=random.H(-0.5,0.5);cz=0.01;}
double db=k*k;double dc=(cz/(db*edgeLengthSquared)-1.0)/(Feg.J(cz,'\u0275',534)*k);cv+=cx*dc;cw+=cy*dc;}
forceX[vi]=cv;forceY[vi]=cw;forceLength[vi]=Math.Sqrt(cv*cv+cw*cw);}
/// <summary>
/// Heat changes only when this and the previous force are both non-zero. dj is their cosine; with
/// the same sign as the last cosine heat changes by 0.45·dj, otherwise by 0.15·dj, so from 15 a
/// steady direction gives 15.45 and a reversal gives 14.85.
/// </summary>
private void UpdateHeat(uA v){int vi=v.X;double df=heat[vi];double dg=previousForceLength[vi];double dh=forceLength[vi];if(dh!=0){if(dg!=0){double di=forceX[vi]*previousForceX[vi]+forceY[vi]*previousForceY[vi];double dj=di/(dh*dg);if(previousCosine[vi]*dj>0){df+=dj*0.45;}else{df+=dj*0.15;}previousCosine[vi]=dj;heat[vi]=df;}}}
private void ComputeNeighborhoodSizes(){
double dn=10000;int eo=0;double ep=currentGraph.U*2;
if(ep<dn){ep=dn;}
// eo becomes the first level with at most 100 nodes; if none qualifies it stays 0 and every level
// takes the else branch.
for(int i=0;i<levelCount;i++){if((double)levelSizes[i]*(double)levelSizes[i]-dn<=0){eo=i;break;}}
neighborhoodSizes=new int[levelCount];
for(int i=0;i<levelCount;i++){
// Levels before eo derive a count from Interpolate times ep (twice currentGraph.U, at least 10000)
// divided by their size; later levels use up to all other nodes of the level.
if(i<eo){neighborhoodSizes[i]=FYb.l(coreSize-1,Jg.D(ui.wf(Interpolate(i,0,2,10000,1)*ep/levelSizes[i]),levelSizes[i]-1,868,798),79,85);}
else{neighborhoodSizes[i]=FYb.l(levelSizes[i]-1,coreSize-1,106,112);}}
neighborhoodSizes[0]=Math.Min(2*neighborhoodSizes[0],nodeCount-1);}
private static double Interpolate(int x,int a,int c,int g,int j){if(x<=a){return c;}if(x>g){return j;}return(double)(j-c)/(double)(g-a)*(x-a)+c;}
public virtual bool W{get{return primaryOption;}set{primaryOption=value;}}
public virtual bool T{get{return deterministic;}set{deterministic=value;}}
public virtual double ForceRatio{get{return forceRatio;}set{forceRatio=value;}}
public virtual bool V{get{return secondaryOption;}set{secondaryOption=value;}}
private static Filtration CreateFiltration(uM graph,int k){
int cm=((zaldaNia.jalsaTro.Algorithms.Graph)graph).v;
int co=ui.wf(FOF.G(cm,15,67)/FOF.G(10d,288,364))+2;
int[] p=new int[co];int[] q=new int[cm];
Filtration v=new Filtration();
uA[] u=pl.f((zaldaNia.jalsaTro.Algorithms.Graph)graph);
for(int i=0;i<cm;i++){q[i]=0;}
p[0]=cm;
for(int i=1;i<co;i++){
int j=p[i-1];int[] w=l(graph,u,j,i);p[i]=w[0];
int y=0;
// Kept nodes are swapped to the front of u, so each level is a prefix of the one before and q
// records the deepest level each node reaches; y never passes z − 1, so swaps touch only examined
// slots.
for(int z=1;z<=p[i-1];z++){if(w[z]==1){q[u[z-1].X]=i;Swap(u,y++,z-1);}}
// A level that shrinks below k + 1 becomes exactly the first k nodes and ends the loop.
if(p[i]<k+1){for(int d=p[i];d<k;d++){q[u[d].X]=i;}p[i]=k;co=i+1;}}
// If the last level is still larger than k, its extra nodes fall back a level: sizes 100, 30, 8
// with k = 3 move nodes 3 to 7 to level 1.
if(p[co-1]>k){for(int d=k;d<p[co-1];d++){q[u[d].X]=co-2;}p[co-1]=k;}
v.LevelCount=co;v.LevelSizes=p;v.Nodes=u;v.NodeLevels=q;return v;}
private static void Swap(uA[] arr,int i,int j){uA ee=arr[i];arr[i]=arr[j];arr[j]=ee;}
internal sealed class Neighborhood{internal uA[] Nodes;internal int[] Distances;public Neighborhood(){}}
internal sealed class Filtration{internal int LevelCount;internal int[] LevelSizes;internal uA[] Nodes;internal int[] NodeLevels;public Filtration(){}}
}}
