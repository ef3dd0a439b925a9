/*
 * Chooses one label candidate per label with a simulated-annealing search over the conflict graph
 * that the base class builds from the candidates. SolveMIS sets a time budget, maps each label to
 * its candidate nodes, starts from a random candidate per label and computes the total energy from
 * scratch. Anneal then runs rounds of Iterate at falling temperatures. Each round tries random
 * candidate swaps and updates the shared state incrementally: the selected flags, the per-label
 * overlap values and the running energy. SolveMIS must set all of this state before Anneal runs.
 */
namespace zaldaNia.Layout.Labeling
{
  /// <summary> A generic labeling algorithm that selects one candidate per label by a
  /// randomized, cooling search on the conflict graph of the label candidates.
  /// </summary>
  public class GenericLabeling : MISLabelingBase
  {
    /// <summary>
    /// Per label index, the conflict-graph nodes of that label's candidates, in the order of the
    /// provider's candidate list.
    /// </summary>
    private zaldaNia.Algorithms.Node[][] candidateNodes;
    /// <summary>
    /// One chosen node per label index, or null for a label that has no candidates.
    /// </summary>
    private zaldaNia.Algorithms.Node[] currentSolution;
    /// <summary>
    /// Per label, how much its chosen node conflicts with the chosen nodes of other labels. This is
    /// a neighbour count in the unweighted mode and a sum of weighted edge values otherwise.
    /// </summary>
    private double[] overlapValues;
    private CandidateProviderBase[] providers;
    /// <summary>
    /// Indexed by Node.Index and true exactly for the nodes in the current solution. The
    /// incremental energy updates use it to tell which neighbours are chosen.
    /// </summary>
    private bool[] selected;
    /// <summary>
    /// Running total that Iterate keeps equal to what ComputeEnergy would return for the current
    /// solution.
    /// </summary>
    private double energy;
    private RandomSampler randomSampler;
    private long startTime;
    private long timeLimit;
    /// <summary>
    /// Node count right after the conflict graph is built, so SolveMIS can scale the time budget to
    /// the graph's size at solve time.
    /// </summary>
    private int initialNodeCount;
    private zaldaNia.Algorithms.AbortHandler abortHandler;
    private double startTemperature;
    /// <summary>
    /// Iterate calls HasTimeLeft only when this countdown runs out, not on every iteration.
    /// </summary>
    private const int TimeCheckInterval = 50;
    private int minRounds;
    private int maxRounds;
    private int minIterations;
    private int iterationsPerLabel;
    private bool deterministic;
    private long maximumDuration;
    /// <summary>
    /// With these defaults a round runs at least 6 and at most 50 × labelCount iterations. Anneal
    /// runs at most 21 rounds, starting at temperature 2.5.
    /// </summary>
    public GenericLabeling()
    {
      maximumDuration = 2147483647L;
      deterministic = true;
      iterationsPerLabel = 50;
      minIterations = 6;
      maxRounds = 20;
      minRounds = 3;
      startTemperature = 2.5;
    }
    /// <summary>
    /// Specifies whether to compute a deterministic result.
    /// If the value is <c>true</c>, the algorithm will compute the exact same
    /// result for the same input; otherwise results may vary.
    /// The default value for this property is <see langword="true"/>.
    /// </summary>
    /// <seealso cref="MaximumDuration"/>
    public virtual bool Deterministic {
      get { return deterministic; }
      set { deterministic = value; }
    }

    /// <summary>Specifies the maximum duration of this algorithm in milliseconds.
    /// The minimum value for this property is 0.
    /// The default value for this property is <see cref="F:System.Int32.MaxValue"/>.
    /// </summary>
    public virtual long MaximumDuration {
        get {
            return maximumDuration;
        }
        // Zero is accepted and makes SolveMIS fall back to the greedy result.
        set {
            if (value < 0) {
                throw new System.ArgumentException("Maximum duration may not be negative: " + value);
            }
            maximumDuration = value;
        }
    }

    /// <summary>
    /// True while elapsed milliseconds stay within timeLimit and the abort handler's Check returns
    /// false.
    /// </summary>
    private bool HasTimeLeft() {
        if ((LangSupport.GetFixedTimeMillis() - startTime) <= timeLimit && !abortHandler.Check()) {
            return true;
        }
        return false;
    }

      /// <summary>
      /// The base class builds the graph first, so the count recorded here is the full node count.
      /// </summary>
      internal override void CreateConflictGraph(CandidateProviderBase[] labels) {
          base.CreateConflictGraph(labels);
          initialNodeCount = conflictGraph.NodeCount;
      }
        
      internal override zaldaNia.Algorithms.NodeList SolveMIS(CandidateProviderBase[] labels) {
          // A zero budget skips annealing entirely.
          if (maximumDuration <= 0)
              return GreedyMisLabeling.ComputeMis(labels, this);

          // The default equals int.MaxValue and means no limit, so it is not scaled. Any other
          // budget is scaled by the current share of nodes: for 10000 ms with 400 of the initial
          // 1000 nodes, the limit is 4000 ms.
          if (maximumDuration != int.MaxValue) {
              double fraction = (double)conflictGraph.NodeCount / initialNodeCount;
              timeLimit = LangSupport.TruncateToLong(maximumDuration * fraction); 
          }
          else {
              timeLimit = int.MaxValue;
          }
          
          // The start time and abort handler must be set before anything calls HasTimeLeft.
          // Candidate nodes and the selected array must exist before InitRandomSolution fills
          // them.
          startTime = LangSupport.GetFixedTimeMillis();
          abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
          providers = labels;
          InitCandidateNodes();
          currentSolution = new zaldaNia.Algorithms.Node[labels.Length];
          selected = new bool[conflictGraph.NodeCount];
          // A fixed seed makes the random swaps, and so the result, repeat for the same input.
          randomSampler = Deterministic ? new RandomSampler(11) : new RandomSampler();
          // True means no label has any candidate, so the result is empty.
          if (InitRandomSolution(currentSolution))
              return new zaldaNia.Algorithms.NodeList();

          energy = 0.0;
          // ComputeEnergy fills overlapValues and reads selected, so it can run only after every
          // label's start candidate is marked.
          overlapValues = new double[labels.Length];
          energy = ComputeEnergy();
          Anneal(currentSolution);
          zaldaNia.Algorithms.NodeList rval = new zaldaNia.Algorithms.NodeList();
          // Labels without candidates keep a null entry and are left out of the result.
          for (int i = 0; i < currentSolution.Length; i++) {
              if (currentSolution[i] != null) {
                  rval.Add(currentSolution[i]);
              }    
          }
          return rval;
      }

      /// <summary>
      /// Unweighted swap search. A label's energy is NodeEnergy of its chosen node plus 1 if it
      /// overlaps any other chosen node. The loop always makes at least minIterations steps. It
      /// stops after iterationsPerLabel × labelCount steps or at a countdown check that finds no
      /// time left; for example, 20 labels allow 1000 steps. Returns true only if some kept move
      /// lowered the energy.
      /// </summary>
      internal virtual bool Iterate(zaldaNia.Algorithms.Node[] solution, double beta, int labelCount) {
          if (OptimizationStrategy != zaldaNia.Layout.Labeling.OptimizationStrategy.None)
              return IterateWeighted(solution, beta, labelCount);
          
          int i = 0;
          int j = TimeCheckInterval;
          bool flag = false;
          int k = iterationsPerLabel * labelCount;
          
          // j-- is evaluated only after minIterations is reached. When it hits zero, HasTimeLeft
          // is consulted and j becomes -1, which the next line resets.
          while (i < minIterations || (i < k && (j-- != 0 || HasTimeLeft()))) {
              if (j < 0) {
                  j = TimeCheckInterval;
              }
              
              int l = randomSampler.Next(labelCount);
              
              // A label with no candidates is skipped without counting as an iteration.
              if (candidateNodes[l].Length == 0) {
                  continue;
              }

              int i1 = randomSampler.Next(candidateNodes[l].Length);
              // A single candidate allows no change, but the step still counts.
              if (candidateNodes[l].Length == 1) {
                  i++;
                  continue;
              }

              zaldaNia.Algorithms.Node node2 = solution[l];
              zaldaNia.Algorithms.Node node3 = candidateNodes[l][i1];
              solution[l] = node3;
              selected[node2.Index] = false;
              selected[node3.Index] = true;
              double d0 = energy;
              double d1 = overlapValues[l];
              // Swaps the per-node term at once. The overlap terms follow from the neighbour walks
              // below.
              energy = energy - this.NodeEnergy(node2) + this.NodeEnergy(node3);

              zaldaNia.Algorithms.INodeCursor inodecursor;
              // Every chosen neighbour of another label loses one overlap with the old node. A
              // neighbour whose count drops to 0 no longer carries its +1 penalty.
              for (inodecursor = node2.GetNeighborCursor(); inodecursor.Ok; inodecursor.Next()) {
                  zaldaNia.Algorithms.Node node4 = inodecursor.Node;

                  if (selected[node4.Index] && node4 != node2) {
                      int i2 = nodesToID.GetInt(node4);

                      if (i2 != l) {
                          overlapValues[i2]--;
                          if (overlapValues[i2] == 0.0) {
                              energy--;
                          }
                      }
                  }
              }
              double d2 = 0.0;
              
              // Every chosen neighbour of another label gains one overlap with the new node, and
              // its first overlap adds its +1 penalty. d2 becomes label l's new count.
              for (inodecursor = node3.GetNeighborCursor(); inodecursor.Ok; inodecursor.Next()) {
                  zaldaNia.Algorithms.Node node5 = inodecursor.Node;

                  if (selected[node5.Index] && node5 != node3) {
                      int j1 = nodesToID.GetInt(node5);

                      if (j1 != l) {
                          overlapValues[j1]++;
                          d2++;
                          if (overlapValues[j1] == 1.0) {
                              energy++;
                          }
                      }
                  }
              }
              overlapValues[l] = d2;

              // Label l's own +1 penalty follows its count: 0 to 2 overlaps adds 1, and 2 to 0
              // removes it.
              if (d1 == 0.0 && d2 > 0.0) {
                  energy++;
              }

              if (d1 > 0.0 && d2 == 0.0) {
                  energy--;
              }

              double d3 = energy - d0;
              // A move that does not raise the energy is always kept. A worse one is undone with
              // probability 1 − exp(−d3/beta). With d3 = 1, that is about 0.33 at beta 2.5 and
              // about 0.80 at beta 0.625.
              if (d3 > 0.0) {
                  double d4 = 1.0 - System.Math.Exp(-d3 / beta);
                  if (randomSampler.NextDouble() < d4) {
                      // The undo restores energy and label l's count directly. It then reverses
                      // the neighbour changes: the old node's neighbours regain a count and the
                      // new node's neighbours lose one. The label check also skips label l itself.
                      energy = d0;
                      selected[node2.Index] = true;
                      selected[node3.Index] = false;
                      solution[l] = node2;
                      overlapValues[l] = d1;

                      for (inodecursor = node2.GetNeighborCursor(); inodecursor.Ok; inodecursor.Next()) {
                          zaldaNia.Algorithms.Node node7 = inodecursor.Node;
                          int l1 = nodesToID.GetInt(node7);

                          if (l1 != l && selected[node7.Index]) {
                              overlapValues[l1]++;
                          }
                      }

                      for (inodecursor = node3.GetNeighborCursor(); inodecursor.Ok; inodecursor.Next()) {
                          zaldaNia.Algorithms.Node node8 = inodecursor.Node;
                          int i3 = nodesToID.GetInt(node8);

                          if (i3 != l && selected[node8.Index]) {
                              overlapValues[i3]--;
                          }
                      }
                  }
              }

              // Energy equals d0 after an undo, so only a kept improving move sets the flag.
              if (d0 > energy) {
                  flag = true;
              }
              
              i++;
          }

          return flag;
      }

        /// <summary>
        /// Weighted swap search, used when an optimization strategy is set. Each conflict edge adds
        /// its map value times GetLabelOverlapWeight to both labels' overlap values and twice that
        /// to the energy. This matches ComputeEnergy, which counts each conflict once from each
        /// end. The stopping rules are the same as in Iterate.
        /// </summary>
        private bool IterateWeighted(zaldaNia.Algorithms.Node[] solution, double beta, int labelCount) {
            int i = 0;
            int j = TimeCheckInterval;
            bool flag = false;
            int k = iterationsPerLabel * labelCount;

    while (i < minIterations || (i < k && (j-- != 0 || HasTimeLeft()))) {
                if (j < 0) {
                    j = TimeCheckInterval;
                }
      
                int l = randomSampler.Next(labelCount);
      
                // Labels with zero or one candidate count as an iteration here and change nothing.
                if (candidateNodes[l].Length <= 1) {
                    i++;
                }
                else {
                    int i1 = randomSampler.Next(candidateNodes[l].Length);
                    zaldaNia.Algorithms.Node oldNode = solution[l];
                    zaldaNia.Algorithms.Node newNode = candidateNodes[l][i1];
                    solution[l] = newNode;
                    selected[oldNode.Index] = false;
                    selected[newNode.Index] = true;
                    double oldEnergy = energy;
                    double oldOverlap = overlapValues[l];
                    energy = energy - this.NodeEnergy(oldNode) + this.NodeEnergy(newNode);
                    zaldaNia.Algorithms.IEdgeCursor iedgecursor = oldNode.GetEdgeCursor();

                    // Removes the weight of each conflict between the old node and another label's
                    // chosen node from both labels and from the energy.
                    while (iedgecursor.Ok) {
                        zaldaNia.Algorithms.Edge edge = iedgecursor.Edge;
                        zaldaNia.Algorithms.Node opposite = edge.Opposite(oldNode);

                        if (selected[opposite.Index]) {
                            int i2 = nodesToID.GetInt(opposite);

                            if (i2 != l) {
                                double weight = overlapEdgeMap.GetDouble(edge) * GetLabelOverlapWeight();

                                overlapValues[i2] -= weight;
                                overlapValues[l] -= weight;
                                energy -= 2.0 * weight;
                            }
                        }
          
                        iedgecursor.Next();
                    }

                    double delta;
                    zaldaNia.Algorithms.IEdgeCursor iedgecursor1 = newNode.GetEdgeCursor();

                    // Adds the weight of each conflict between the new node and another label's
                    // chosen node to both labels and to the energy.
                    while (iedgecursor1.Ok) {
                        zaldaNia.Algorithms.Edge edge1 = iedgecursor1.Edge;
                        zaldaNia.Algorithms.Node opposite1 = edge1.Opposite(newNode);

                        if (selected[opposite1.Index]) {
                            int i3 = nodesToID.GetInt(opposite1);

                            if (i3 != l) {
                                double weight1 = overlapEdgeMap.GetDouble(edge1) * GetLabelOverlapWeight();
                                overlapValues[i3] += weight1;
                                overlapValues[l] += weight1;
                                energy += 2.0 * weight1;
                            }
                        }

                        iedgecursor1.Next();
        }

                    delta = energy - oldEnergy;
                    if (delta > 0.0) {
                        double probability = 1.0 - System.Math.Exp(-delta / beta);

                        // The undo puts back the other labels' weights one edge at a time. Energy
                        // and label l's value are restored from the saved copies.
                        if (randomSampler.NextDouble() < probability) {
                            energy = oldEnergy;
                            selected[oldNode.Index] = true;
                            selected[newNode.Index] = false;
                            solution[l] = oldNode;
                            overlapValues[l] = oldOverlap;
                            zaldaNia.Algorithms.IEdgeCursor iedgecursor2 = oldNode.GetEdgeCursor();

                            while (iedgecursor2.Ok) {
                                zaldaNia.Algorithms.Edge edge2 = iedgecursor2.Edge;
                                zaldaNia.Algorithms.Node opposite2 = edge2.Opposite(oldNode);

                                if (selected[opposite2.Index]) {
                                    int i4 = nodesToID.GetInt(opposite2);

                                    if (i4 != l) {
                                        overlapValues[i4] += overlapEdgeMap.GetDouble(edge2) * GetLabelOverlapWeight();
                                    }
                                }

                                iedgecursor2.Next();
                            }

                            zaldaNia.Algorithms.IEdgeCursor iedgecursor3 = newNode.GetEdgeCursor();

                            while (iedgecursor3.Ok) {
                                zaldaNia.Algorithms.Edge edge3 = iedgecursor3.Edge;
                                zaldaNia.Algorithms.Node opposite3 = edge3.Opposite(newNode);

                                if (selected[opposite3.Index]) {
                                    int j3 = nodesToID.GetInt(opposite3);

                                    if (j3 != l) {
                                        overlapValues[j3] -= overlapEdgeMap.GetDouble(edge3) * GetLabelOverlapWeight();
                                    }
                                }

                                iedgecursor3.Next();
                            }
                        }
                    }

                    if (oldEnergy > energy) {
                        flag = true;
                    }
      
                    i++;
                }
            }
            
            return flag;
        }
            
        /// <summary>
        /// Maps each provider's candidate boxes to their conflict-graph nodes through boxesToNodes,
        /// keeping the list order.
        /// </summary>
        private void InitCandidateNodes() {
            candidateNodes = new zaldaNia.Algorithms.Node[providers.Length][];
            for (int i = 0; i < providers.Length; i++) {
                zaldaNia.Algorithms.YList yList = providers[i].GetCandidateList();
                candidateNodes[i] = new zaldaNia.Algorithms.Node[yList.Count];
                int j = 0;

                for (zaldaNia.Algorithms.ICursor icursor = yList.Cursor(); icursor.Ok; icursor.Next()) {
                    LabelCandidate labelcandidate = (LabelCandidate) icursor.Current;
                    zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node) boxesToNodes[labelcandidate];
                    candidateNodes[i][j++] = node;
                }
            }
        }

        /// <summary>
        /// Picks a random candidate per label and marks it selected. Labels without candidates stay
        /// null. Returns true when no label has any candidate.
        /// </summary>
        private bool InitRandomSolution(zaldaNia.Algorithms.Node[] solution) {
            bool flag = true;

            for (int i = 0; i < providers.Length; i++) {
                if (candidateNodes[i].Length != 0) {
                    flag = false;
                    int j = randomSampler.Next(candidateNodes[i].Length);

                    solution[i] = candidateNodes[i][j];
                    selected[solution[i].Index] = true;
                }
            }

            return flag;
        }

        /// <summary>
        /// 1 minus the candidate's profit, plus 1 in the unweighted mode when the candidate has a
        /// positive OverlapPenalty. For example, profit 0.8 with a penalty gives 1.2. In the
        /// weighted mode the overlap cost comes only from the edge weights.
        /// </summary>
        private double NodeEnergy(zaldaNia.Algorithms.Node node) {
            double num = 0.0;
            LabelCandidate labelcandidate = (LabelCandidate) nodesToBoxes.Get(node);

            if (labelcandidate.OverlapPenalty > 0.0 && OptimizationStrategy == zaldaNia.Layout.Labeling.OptimizationStrategy.None) {
                num = 1.0;
            }

            num += 1.0 - GetProfit(labelcandidate);
            return num;
        }

        // Energy of whole solution with respect to current solution
        private double ComputeEnergy() {
            double num = 0.0;
            
            for (int i = 0; i < providers.Length; i++) {
                overlapValues[i] = 0.0;
                zaldaNia.Algorithms.Node node = currentSolution[i];
                
                if (node != null) {
                    for (zaldaNia.Algorithms.IEdgeCursor iedgecursor = node.GetEdgeCursor(); iedgecursor.Ok; iedgecursor.Next()) {
                        zaldaNia.Algorithms.Edge edge = iedgecursor.Edge;
                        zaldaNia.Algorithms.Node opposite = edge.Opposite(node);
                        
                        if (selected[opposite.Index]) {
                            if (OptimizationStrategy != zaldaNia.Layout.Labeling.OptimizationStrategy.None) {
                                double incv = overlapEdgeMap.GetDouble(edge) * GetLabelOverlapWeight();
                                overlapValues[i] += incv;
                                num += incv;
                            }else {
                                overlapValues[i]++;
                            }
                        }
                    }

                    if (overlapValues[i] > 0.0 && OptimizationStrategy == zaldaNia.Layout.Labeling.OptimizationStrategy.None) {
                        num++;
                    }
                    
                    num += NodeEnergy(currentSolution[i]);
                }
            }

            return num;
        }

        /// <summary>
        /// Temperature starts at startTemperature and is quartered each round: 2.5, 0.625, 0.156
        /// and so on. Rounds continue while the last round found an improvement. A time-out ends
        /// the search only after minRounds rounds. Once the round count exceeds maxRounds, the loop
        /// stops, so the defaults allow at most 21 rounds.
        /// </summary>
        private void Anneal(zaldaNia.Algorithms.Node[] solution) {
            double beta = startTemperature;
            int i = 0;

            for (bool flag = true; flag; beta *= 0.25) {
                // timeout
                if (!HasTimeLeft() && i >= minRounds) {
                    break;
                }

                flag = this.Iterate(solution, beta, providers.Length);
                i++;
                if (i > maxRounds) {
                    flag = false;
                }
            }
        }
  }
}
