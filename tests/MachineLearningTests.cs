/*
 * Drives the machine learning classes through their public calls with small, seeded data. Samples
 * builds noisy 2 x 2 points around three far-apart centres, and AssertRecognizes checks a
 * recognizer against a fresh set drawn with another seed. The tests cover k-NN training, saving
 * and loading, Bayesian counting within an eps radius, bagging and testing, Proben1 loading,
 * resampling, vector-prob arithmetic, evolutionary steps on the sphere function, fitness
 * comparison under a static flag, activation functions and a 2 x 2 linear solve. One test changes
 * FitnessComparator.MinimizeFitness and restores it in a finally block, so the static setting is
 * unchanged for the other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxviDor.Atomics;
using IxviDor.Molecules.MachineLearning;
using Xunit;
using static IxviDor.Tests.TestImages;

namespace IxviDor.Tests
{
    /// <summary>
    /// Jobs 13 to 18: classifiers, bagging and testing, training data, evolutionary parts,
    /// activation functions and linear regression.
    /// </summary>
    public class MachineLearningTests
    {
        /// <summary>
        /// The centres are 10 apart on an axis, and Samples adds noise within half a unit. The
        /// classes therefore never overlap, and each classifier here is expected to get every test
        /// sample right.
        /// </summary>
        private static readonly float[][] Centres = { new[] { 0f, 0f }, new[] { 10f, 0f }, new[] { 0f, 10f } };

        /// <summary>
        /// perClass samples of each of three classes, two noisy rows each around the class's
        /// centre.
        /// </summary>
        private static List<TrainingSample> Samples(int perClass, int seed)
        {
            // A fixed seed makes each call reproducible. Different seeds, such as 1 for training
            // and 99 in AssertRecognizes, give distinct points from the same three classes.
            var rand = new Random(seed);
            var data = new List<TrainingSample>();
            // The class loop is inside the sample loop, so the list interleaves the classes as 0,
            // 1, 2, 0, 1, 2. For example, index 4 is i = 1, c = 1, which is class 1.
            for (int i = 0; i < perClass; i++)
                for (int c = 0; c < 3; c++)
                {
                    var d = new float[2, 2];
                    for (int r = 0; r < 2; r++)
                        for (int k = 0; k < 2; k++)
                            d[r, k] = Centres[c][k] + (float)rand.NextDouble() - 0.5f;
                    // The name joins the seed, i and c, so names are unique within one list and
                    // between lists built from different seeds. The bagging test relies on this
                    // when it keys a dictionary by name.
                    data.Add(new TrainingSample { Name = "s" + seed + "_" + i + "_" + c, Data = d, ClassID = c });
                }
            return data;
        }

        private static void AssertRecognizes(Func<float[,], int> recognize)
        {
            // Three samples per class gives nine checks, and seed 99 matches no training seed.
            foreach (var s in Samples(3, 99))
                Assert.Equal(s.ClassID, recognize(s.Data));
        }

        #region Job 13: k-NN with leave-one-out k
        [Fact]
        public void KnnPicksAnOddKRecognizesEachClassAndComesBackFromAFile()
        {
            var knn = new KnnLooClassifier();
            var data = Samples(5, 1);
            knn.Train(data, MatrixMath.TableDistance);
            // The k chosen by leave-one-out over the training data must be odd.
            Assert.Equal(1, knn.CalculateK(data) % 2);
            AssertRecognizes(knn.Recognize);

            string file = Path.Combine(NewFolder(), "knn.bin");
            // The loaded instance is never trained, so recognizing with it shows that the file
            // holds everything Recognize needs.
            knn.Save(file);
            var loaded = new KnnLooClassifier();
            loaded.Load(file);
            AssertRecognizes(loaded.Recognize);
        }

        [Fact]
        public void KnnVotesAmongTheNearestKAndBreaksTiesByTheNearest()
        {
            var knn = new KnnLooClassifier();
            // The distances are in ascending order, and the last one, float.MaxValue, goes with
            // class -1.
            var dists = new List<float> { 1, 2, 3, 4, float.MaxValue };
            // With 1 as the third argument, only the nearest entry votes, which is class 7 at
            // distance 1.
            Assert.Equal(7, knn.GetWinningClassId(dists, new List<int> { 7, 2, 2, 7, -1 }, 1, 3));
            // With 3, the nearest entries are 7, 2 and 2, so class 2 wins two votes to one.
            Assert.Equal(2, knn.GetWinningClassId(dists, new List<int> { 7, 2, 2, 7, -1 }, 3, 3));
            // With 4, the entries 7, 2, 2 and 7 tie at two votes each, and the tie goes to class
            // 7, which holds the nearest distance.
            Assert.Equal(7, knn.GetWinningClassId(dists, new List<int> { 7, 2, 2, 7, -1 }, 4, 3));
            // There are only two class entries and the fourth argument is left at its default, and
            // class 2 still wins over the -1 entry.
            Assert.Equal(2, knn.GetWinningClassId(dists, new List<int> { 2, -1 }, 3));
            // Leaving one out: the sample's own class wins without it.
            var data = Samples(2, 4);
            // data[4] is class 1, and the other class-1 sample from Samples(2, 4) is still among
            // the candidates.
            Assert.Equal(data[4].ClassID, knn.RecognizeLeaveOneOut(data, 4, 1, 3));
            // The classes are far apart, so leave-one-out over all six samples makes no errors.
            Assert.Equal(0, knn.GetErrorsCount(data, 1, 3));
            // An untrained KnnClassifier answers -1.
            Assert.Equal(-1, new KnnClassifier().Recognize(data[0].Data));
        }
        #endregion

        #region Job 14: probabilistic Bayesian classifier
        [Fact]
        public void BayesianClassifierAndCommitteeRecognizeEachClass()
        {
            var bayes = new ProbabilisticBayesianClassifier();
            bayes.Train(Samples(6, 2), 0.5f, new Random(3), 2);
            // Here the second argument, eps, is 2. Same-class training points lie within 1 per
            // coordinate of a test point, while the other centres are 10 away.
            AssertRecognizes(obj => bayes.Recognize(obj, 2));

            var committee = new ProbabilisticBayesClassifierCommittee();
            // Before training, the committee answers -1.
            Assert.Equal(-1, committee.Recognize(Samples(1, 5)[0].Data, 2));
            committee.Train(3, Samples(6, 2), 0.3f, new Random(4), 2);
            Assert.Equal(3, committee.Algorithms.Count);
            AssertRecognizes(obj => committee.Recognize(obj, 2));
        }

        [Fact]
        public void BayesianPosteriorsFollowTheCountsAndThePriors()
        {
            var row = new float[,] { { 1, 1 } };
            var bayes = new ProbabilisticBayesianClassifier();
            bayes.Seed(new List<TrainingSample> { new TrainingSample { Data = row, ClassID = 0 } }, 2, 0.5f);
            // The only stored sample is class 0 at this same row.
            Assert.Equal(0, bayes.Recognize(row, 0.5f));
            // Two class-1 samples at the same place outweigh the one of class 0.
            bayes.Update(new TrainingSample { Data = row, ClassID = 1 }, 2, 0.5f);
            // After one class-1 update, the row holds one sample of each class. The tie gives -1.
            Assert.Equal(-1, bayes.Recognize(row, 0.5f));
            bayes.Update(new TrainingSample { Data = row, ClassID = 1 }, 2, 0.5f);
            var probs = bayes.GetClassProbabilities(row, 0.5f);
            // The counts are 1 of class 0 and 2 of class 1 out of 3, so the posteriors are 1/3 and
            // 2/3, each class's share of the samples within eps.
            Assert.Equal(1f / 3, probs[0], 4);
            Assert.Equal(2f / 3, probs[1], 4);
            Assert.Equal(1, bayes.Recognize(row, 0.5f));
            // The votes hold one entry, a single vote for the winning class, not the per-sample
            // counts.
            Assert.Equal(new Dictionary<int, int> { { 1, 1 } }, bayes.GetClassVotes(row, 0.5f));
            // Nothing stored lies within eps of a far row.
            Assert.Empty(bayes.GetClassProbabilities(new float[,] { { 9, 9 } }, 0.5f));
            Assert.Equal(-1, bayes.Recognize(new float[,] { { 9, 9 } }, 0.5f));
        }
        #endregion

        #region Job 15: bagging and testing
        [Fact]
        public void BaggingTrainsEveryClassifierAndTestingGivesEachSamplesClass()
        {
            var pool = new List<IClassifier> { new KnnLooClassifier(), new KnnLooClassifier(), new KnnClassifier() };
            // TrainBagging trains each member of the pool, and afterwards every member recognizes
            // the held-out set.
            IxviDor.Performance.MachineLearning.TrainBagging(Samples(10, 6), pool);
            foreach (var clr in pool)
                AssertRecognizes(clr.Recognize);

            var test = Samples(2, 7);
            var expected = test.ToDictionary(s => s.Name, s => s.ClassID);
            foreach (var s in test)
                s.ClassID = -5;
            Assert.Equal(expected, IxviDor.Performance.MachineLearning.TestAlgorithm(pool[0], test));
            // TestAlgorithm also writes each recognized class back into the sample's ClassID.
            Assert.Equal(expected.Values, test.Select(s => s.ClassID));
            // This second TestAlgorithm gives the same name-to-class mapping for the plain
            // KnnClassifier.
            Assert.Equal(expected, MachineLearningElements.TestAlgorithm(pool[2], test));

            var data = Samples(10, 6);
            // Recorders keep the exact list they were trained on, so the bags can be inspected.
            var recorders = new List<IClassifier> { new Recorder(), new Recorder(), new Recorder() };
            IxviDor.Performance.MachineLearning.TrainBagging(data, recorders);
            var sets = recorders.Select(r => string.Join(",", ((Recorder)r).Data.Select(s => s.Name))).ToList();
            // Each bag has as many samples as the data, which is 30. The three bags differ from
            // one another, and none equals the data in its original order.
            Assert.All(recorders, r => Assert.Equal(data.Count, ((Recorder)r).Data.Count));
            Assert.Equal(3, sets.Distinct().Count());
            Assert.DoesNotContain(string.Join(",", data.Select(s => s.Name)), sets);
        }

        /// <summary>
        /// Keeps the list it is trained on.
        /// </summary>
        private class Recorder : IClassifier
        {
            /// <summary>
            /// The list given to Train, kept as passed.
            /// </summary>
            public List<TrainingSample> Data;

            public void Train(List<TrainingSample> data)
            {
                Data = data;
            }

            public int Recognize(float[,] obj)
            {
                // Recorder does not recognize; it answers -1 for any input.
                return -1;
            }
        }
        #endregion

        #region Job 16: training data
        [Fact]
        public void Proben1FilesLoadIntoSamplesWithTheirInputsAndClasses()
        {
            string file = Path.Combine(NewFolder(), "data.dt");
            // The header gives 1 bool and 2 real inputs, 3 bool outputs and 0 real outputs, and
            // splits the six rows 3 / 1 / 2. Each row holds three inputs followed by a one-hot
            // output. Some rows contain double spaces or a trailing space.
            File.WriteAllLines(file, new[]
            {
                "bool_in=1", "real_in=2", "bool_out=3", "real_out=0",
                "training_examples=3", "validation_examples=1", "test_examples=2",
                "1 0.5 0.25 1 0 0",
                "0  0.125 1  0 1 0",
                "1 1 1 0 0 1 ",
                "0 0 0 0 1 0",
                "1 2 3 1 0 0",
                "0 0.75 0 0 0 1"
            });
            List<TrainingSample> train, valid, test;
            MachineLearningElements.LoadProben1Data(file, out train, out valid, out test);
            Assert.Equal(new[] { 3, 1, 2 }, new[] { train.Count, valid.Count, test.Count });
            // The double-spaced row parses into the three inputs and three outputs, so runs of
            // spaces are accepted.
            Assert.Equal(new float[,] { { 0, 0.125f, 1 } }, train[1].Data);
            Assert.Equal(new float[,] { { 0, 1, 0 } }, train[1].Response);
            // The class is the position of the 1 in the one-hot output.
            Assert.Equal(new[] { 0, 1, 2 }, train.Select(s => s.ClassID));
            Assert.Equal(1, valid[0].ClassID);
            // test[1] is the last row of the file, whose output 0 0 1 gives class 2.
            Assert.Equal(0.75f, test[1].Data[0, 1]);
            Assert.Equal(2, test[1].ClassID);
        }

        [Fact]
        public void ResamplingGivesListsOfTheStatedSizes()
        {
            var data = Samples(4, 8).Take(10).ToList();
            // With 10 samples and 3 parts, the lists leave out 10 - 6 = 4, then 4, then 10 - 8 = 2
            // samples. data[0] is among those left out of the first list only.
            var seq = MachineLearningElements.ResampleSequential(data, 3);
            Assert.Equal(new[] { 6, 6, 8 }, seq.Select(l => l.Count));
            Assert.DoesNotContain(data[0], seq[0]);
            Assert.Contains(data[0], seq[1]);
            // The bootstrap gives 4 lists of 10 samples, each sample drawn from the data.
            var boot = MachineLearningElements.ResampleBootstrap(data, 4);
            Assert.Equal(4, boot.Count);
            Assert.All(boot, l => Assert.Equal(10, l.Count));
            Assert.All(boot, l => Assert.All(l, s => Assert.Contains(s, data)));
        }

        [Fact]
        public void SamplesClassIdsAndMaximaFollowTheirRules()
        {
            // The first 2 values become the one-row Data, and the next 3 (0, 0, 1) are one-hot, so
            // the class is 2.
            var sample = MachineLearningElements.CreateTrainingSample(new[] { 4f, 5f, 0f, 0f, 1f }, 2, 3);
            Assert.Equal(new float[,] { { 4, 5 } }, sample.Data);
            Assert.Equal(2, sample.ClassID);
            // The single output is 0, so no output is set and the class is -1.
            Assert.Equal(-1, MachineLearningElements.CreateTrainingSample(new[] { 4f, 0f }, 1, 1).ClassID);

            var data = new[] { sample, new TrainingSample { ClassID = 7 }, new TrainingSample { ClassID = 2 } };
            // The ids come back without the duplicate 2, in ascending order.
            Assert.Equal(new[] { 2, 7 }, MachineLearningElements.GetDifferentClassesIds(data));
            Assert.Equal(2, MachineLearningElements.CalculateClasses(data));

            // The key with the strictly largest value wins. An equal top value gives -1, and an
            // empty dictionary gives the second argument, here 9.
            Assert.Equal(3, MachineLearningElements.GetMaxClassId(new Dictionary<int, int> { { 1, 2 }, { 3, 5 } }));
            Assert.Equal(-1, MachineLearningElements.GetMaxClassId(new Dictionary<int, int> { { 1, 5 }, { 3, 5 } }));
            Assert.Equal(9, MachineLearningElements.GetMaxClassId(new Dictionary<int, int>(), 9));
            // For float values, even a margin of 0.00001 decides the winner, while exact equality
            // gives -1.
            Assert.Equal(1, MachineLearningElements.GetMaxClassId(new Dictionary<int, float> { { 1, 0.50001f }, { 3, 0.5f } }));
            Assert.Equal(-1, MachineLearningElements.GetMaxClassId(new Dictionary<int, float> { { 1, 0.5f }, { 3, 0.5f } }));
        }

        [Fact]
        public void VectorProbSumsAndAveragesAddCountsAndProbabilities()
        {
            // Each row of each sample becomes its own entry, so 2 + 1 rows give 3 entries. vps[1]
            // is the second row of the first sample.
            var vps = MachineLearningElements.ConvertToVectorProbs(new List<TrainingSample>
            {
                new TrainingSample { Data = new float[,] { { 1, 2 }, { 3, 4 } }, ClassID = 1 },
                new TrainingSample { Data = new float[,] { { 5, 6 } }, ClassID = 2 }
            });
            Assert.Equal(3, vps.Count);
            Assert.Equal(new[] { 3f, 4f }, vps[1].vector);
            vps[0].probs[1] = 0.5f;
            vps[2].probs[1] = 0.25f;

            var sum = MachineLearningElements.Sum(vps);
            // The vectors add up to (1 + 3 + 5, 2 + 4 + 6). The counts record two rows of class 1
            // and one of class 2. The probabilities 0.5 + 0.25 add to 0.75.
            Assert.Equal(new[] { 9f, 12f }, sum.vector);
            Assert.Equal(new Dictionary<int, int> { { 1, 2 }, { 2, 1 } }, sum.counts);
            Assert.Equal(0.75f, sum.probs[1]);
            Assert.Equal(sum.counts, MachineLearningElements.SumCounts(vps));

            var avg = MachineLearningElements.Average(vps);
            // Averaging over 3 entries gives (9 / 3, 12 / 3) and 0.75 / 3 = 0.25. Counts of 2 and
            // 1 over 3 come out as 1 and 0.
            Assert.Equal(new[] { 3f, 4f }, avg.vector);
            Assert.Equal(0.25f, avg.probs[1]);
            Assert.Equal(new Dictionary<int, int> { { 1, 1 }, { 2, 0 } }, avg.counts);
            // AverageIgnoreCounts keeps the summed counts.
            Assert.Equal(sum.counts, MachineLearningElements.AverageIgnoreCounts(vps).counts);

            DistanceMeasure1D manhattan = (a, b) => Math.Abs(a[0] - b[0]) + Math.Abs(a[1] - b[1]);
            // Manhattan distances from (2, 3) are 2, 2 and 6. A limit of 2.5 keeps the first two,
            // while a limit of 2 keeps none, so an entry must lie strictly closer than the limit.
            Assert.Equal(new[] { vps[0], vps[1] }, MachineLearningElements.GetSimilarVectorProbEntries(vps, new[] { 2f, 3f }, manhattan, 2.5f));
            Assert.Empty(MachineLearningElements.GetSimilarVectorProbEntries(vps, new[] { 2f, 3f }, manhattan, 2f));
            Assert.Empty(MachineLearningElements.SumCounts(new List<VectorProb>()));
        }
        #endregion

        #region Job 17: evolutionary algorithm parts
        private static EAParameters Parameters()
        {
            // The genes start in [-2, 2], that is, from -2 over a range of 4. The rates of 1 apply
            // mutation and crossover to every individual, and the RNG is seeded.
            return new EAParameters
            {
                PopulationSize = 21, IndividualSize = 3, MinGeneValue = -2, GeneValueRange = 4,
                MRate = 1, XRate = 1, TournamentSize = 3, RNG = new Random(11)
            };
        }

        [Fact]
        public void EAPartsKeepThePopulationAndFindTheBestOnTheSphere()
        {
            var p = Parameters();
            var popul = EAElements.InitPopulationRealCoded(p);
            Assert.Equal(21, popul.Count);
            Assert.All(popul, ind => Assert.All(ind.Genes, g => Assert.InRange(g, -2f, 2f)));
            Assert.All(popul, ind => Assert.Equal(3, ind.Genes.Count));

            Individual best;
            EAElements.Evaluate(popul, ObjectiveFunctions.GetFunction("sphere FUNCTION"), out best);
            // Best is the lowest fitness, so this run minimizes.
            float lowest = popul.Min(ind => ind.Fitness);
            Assert.Equal(lowest, best.Fitness);
            Assert.Equal(ObjectiveFunctions.SphereFunction(best.Genes.ToArray()), best.Fitness);
            // Best is a separate object from every member of the population, yet its fitness
            // equals the sphere value of its genes.
            Assert.DoesNotContain(best, popul);

            var selected = EAElements.TournamentSelection(popul, p.TournamentSize, p.RNG);
            Assert.Equal(21, selected.Count);
            // Tournaments of 3 favour lower fitness, so the selected average is no higher than the
            // population average.
            Assert.True(selected.Average(ind => ind.Fitness) <= popul.Average(ind => ind.Fitness));
            var children = EAElements.CrossBlx(selected, p.PopulationSize, p.XRate, p.RNG);
            Assert.Equal(21, children.Count);
            // Clones are taken before mutation so that each child can be compared with its earlier
            // state.
            var before = children.Select(c => c.Clone()).ToList();
            EAElements.Mutate(children, p);
            Assert.Equal(21, children.Count);
            Assert.Contains(Enumerable.Range(0, 21), i => !children[i].Equals(before[i]));
            // Mutation moves the first gene by at most 10% of its magnitude, with a 1e-6 allowance
            // for rounding.
            Assert.All(Enumerable.Range(0, 21), i => Assert.InRange(children[i].Genes[0], before[i].Genes[0] - Math.Abs(0.1f * before[i].Genes[0]) - 1e-6f, before[i].Genes[0] + Math.Abs(0.1f * before[i].Genes[0]) + 1e-6f));
        }

        [Fact]
        public void NoMutationOrCrossoverLeavesGenesAsTheyAre()
        {
            var p = Parameters();
            p.MRate = 0;
            var popul = EAElements.InitPopulationRealCoded(p);
            // The copy constructor gives independent copies to compare against after Mutate.
            var copy = popul.Select(i => new Individual(i)).ToList();
            EAElements.Mutate(popul, p);
            Assert.All(Enumerable.Range(0, 21), i => Assert.True(popul[i].Equals(copy[i])));
            // With XRate 0, each child equals one of the parents.
            var children = EAElements.CrossBlx(popul, 21, 0, p.RNG);
            Assert.All(children, c => Assert.Contains(popul, parent => parent.Equals(c)));
            // Assert.Throws requires exactly Exception, not a subclass, for an unknown function
            // name.
            Assert.Throws<Exception>(() => ObjectiveFunctions.GetFunction("Rastrigin's function"));
            Assert.Equal(new[] { ObjectiveFunctions.SPHERE_FUNCTION }, ObjectiveFunctions.Functions());
        }

        [Fact]
        public void FitnessComparatorHonoursMinimizeFitness()
        {
            // Assign returns the Fitness, so it can be chained after new.
            var low = new Fitness().Assign(1);
            var high = new Fitness().Assign(5);
            bool saved = FitnessComparator.MinimizeFitness;
            try
            {
                FitnessComparator.MinimizeFitness = false;
                Assert.True(FitnessComparator.IsBetter(high, low));
                // IsWorse also takes a plain float on the right.
                Assert.True(FitnessComparator.IsWorse(low, 3f));
                FitnessComparator.MinimizeFitness = true;
                Assert.True(FitnessComparator.IsBetter(low, high));
                Assert.True(FitnessComparator.IsWorse(high, low));
                Assert.True(FitnessComparator.IsBetter(low, 3f));
                // An equal value is not better, so the comparison is strict.
                Assert.False(FitnessComparator.IsBetter(low, low.Clone()));
            }
            finally
            {
                FitnessComparator.MinimizeFitness = saved;
            }
            high.Extra.Add(2);
            // The copy has its own Extra list. Adding 3 to the copy leaves high with its single
            // entry, 2.
            var copy = new Fitness(high);
            copy.Extra.Add(3);
            Assert.Single(high.Extra);
            var writer = new StringWriter();
            copy.Print(writer);
            // Print writes the value and then each Extra entry in brackets, giving "5 [2][3]".
            Assert.Equal(5 + " [2][3]", writer.ToString());
        }
        #endregion

        #region Job 18: activation functions and linear regression
        [Fact]
        public void ActivationFunctionsAndRegressionGiveTheirValues()
        {
            Assert.Equal(9f, ActivationFunctions.Quadratic(new[] { 1f, 1f }, new[] { 1f, 2f }, 0, 1));
            Assert.Equal(22f, ActivationFunctions.Quadratic(new[] { 1f, 1f }, new[] { 1f, 2f }, 2, 2));
            Assert.Equal(-6f, ActivationFunctions.Product(new[] { 1f, 1f }, new[] { 3f, 4f }, 9, -1));
            // Identical vectors give a Gaussian of 1 whatever the other two arguments.
            Assert.Equal(1f, ActivationFunctions.Gaussian(new[] { 1f, 2f }, new[] { 1f, 2f }, 5, 3));
            Assert.Equal((float)Math.Exp(-1), ActivationFunctions.Gaussian(new[] { 0f }, new[] { 1f }, 0, 2), 6);
            // These cases match a logistic of 1 * (1 * 2 - 2) = 0, giving 0.5, and of 2 * (2 - 1)
            // = 2.
            Assert.Equal(0.5f, ActivationFunctions.Sigmoid(new[] { 1f }, new[] { 2f }, -2, 1));
            Assert.Equal((float)(1 / (1 + Math.Exp(-2))), ActivationFunctions.Sigmoid(new[] { 1f }, new[] { 2f }, -1, 2), 6);
            // Identity needs no weights and returns the first input.
            Assert.Equal(7f, ActivationFunctions.Identity(null, new[] { 7f, 8f }, 0, 0));

            // The system is 2x + y = 3 and x + 3y = 5. Subtracting twice the second equation from
            // the first gives -5y = -7, so y = 1.4 and x = 0.8.
            var x = LinearRegression.Solve(new float[,] { { 2, 1 }, { 1, 3 } }, new[] { 3f, 5f });
            Assert.Equal(0.8f, x[0], 5);
            Assert.Equal(1.4f, x[1], 5);
        }
        #endregion
    }
}
