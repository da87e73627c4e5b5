/*
 * Trains a two-stage classifier. First, the connection weights of a LayeredNeuralNetwork are
 * evolved to minimise SeparabilityObjFunction over TrainData. Then an Encog BasicNetwork is
 * trained with resilient propagation on the first network's outputs. Train repeats this pair
 * runsCount times and logs each run to ne.log. Test and Recognize use the networks and classIndex
 * left by the last run, so TrainAnn1 must precede TrainAnn2, and both must precede Test or
 * Recognize.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Encog.Neural.Data.Basic;
using Encog.Neural.Networks;
using Encog.Neural.Networks.Layers;
using Encog.Neural.Networks.Training.Propagation.Resilient;
using IxviDor.Atomics;
using IxviDor.Compounds.MachineLearning;
using Encog.Neural.Data;
using Encog.Neural.NeuralData;
using Encog.Neural.Networks.Training;

namespace IxviDor.Molecules.MachineLearning
{
  public class CombinedAnn
  {
    #region Fields

    private LayeredNeuralNetwork net1;
    private BasicNetwork net2;

    /// <summary>
    /// Maps an output position of net2 to a class id; it is filled in TrainAnn2 and read by
    /// Recognize and Test.
    /// </summary>
    private Dictionary<int, int> classIndex;

    #endregion

    #region Properties

    public List<TrainingSample> TrainData { get; set; }
    public List<TrainingSample> TestData { get; set; }
    public LayeredNeuralNetwork Network1 => net1;
    public BasicNetwork Network2 => net2;

    #endregion

    #region Methods

    public void Train(NeuralNetProperties props1, NeuralNetProperties props2, int runsCount,
      int epochs)
    {
      if(TrainData == null)
      {
        throw new Exception("[TrainAnn1] error: Undefined training data.");
      }

      // The objective function reads samples through this static property, so it has to be set
      // before TrainAnn1 runs the algorithm.
      SeparabilityObjFunction.TrainData = TrainData;

      var trainErrorsForListsList = new List<List<float>>();

      // The relative path means ne.log is created or overwritten in the current working directory.
      StreamWriter writer = new StreamWriter("ne.log");

      for(int i = 0; i < runsCount; i++)
      {
        Individual bestOfRunInd;
        var neStats = TrainAnn1(props1, out bestOfRunInd);

        writer.WriteLine($"NE run #{i + 1}");
        FileIO.WriteStatsNumerate(writer, neStats, true);
        writer.WriteLine();

        writer.WriteLine($"> Ever best individual fitness:\t{bestOfRunInd.Fitness.Value}");
        Dictionary<int, float> intraDist, interDist;
        // This also loads the best genes into net1, because SeparabilityObjFunction.Network was
        // set to net1 in TrainAnn1.
        SeparabilityObjFunction.CalculateIntraInterDistances(bestOfRunInd.Genes.ToArray(), out intraDist,
          out interDist);

        writer.WriteLine("Class ID\tInterdist\tIntradist");
        foreach(int classKey in interDist.Keys)
        {
          writer.WriteLine($"{classKey}\t{interDist[classKey]}\t{intraDist[classKey]}");
        }
        writer.WriteLine();

        // net1 keeps the best individual's weights so that TrainAnn2 feeds samples through the
        // evolved network; net1.nn is overwritten on every run.
        net1.SetConnectionWeights(bestOfRunInd.Genes);
        net1.Save("net1.nn");

        var trainErrs2 = TrainAnn2(props2, epochs);

        trainErrorsForListsList.Add(trainErrs2);
      }

      writer.WriteLine("Neural network #2 training results.");
      // Each run adds one row holding its per-epoch errors, and the matrix is split into columns
      // before being written.
      var trainErrsMtx = MatrixMath.CreateFromRowsList(trainErrorsForListsList);
      var trainErrsCols = MatrixMath.ConvertToColumnsList(trainErrsMtx);
      var trainErrsStrings = MatrixMath.ConvertToStringsList(trainErrsCols);

      FileIO.WriteColumns(writer, trainErrsStrings, "ANN2 training errors.");

      writer.Close();
    }

    public List<Stats> TrainAnn1(NeuralNetProperties props1, out Individual bestInd)
    {
      if(TrainData == null)
      {
        throw new Exception("[TrainAnn1] error: Undefined training data.");
      }

      // A new network is built on each call and registered as the one the objective function
      // evaluates.
      net1 = LayeredNeuralNetwork.CreateNetwork(props1);
      SeparabilityObjFunction.Network = net1;

      NeuroEvolutionaryAlgorithm ea = new NeuroEvolutionaryAlgorithm();

      EAParameters p = new EAParameters();

      EAPropertiesForm form = new EAPropertiesForm();
      // Blocks until the dialog is hidden or closed.
      form.ShowDialog();

      // Replaces the freshly constructed parameters; the gene range, size and mutation rate below
      // are then forced, whatever was entered.
      p = form.Parameters;

      p.MinGeneValue = -0.1f;
      p.GeneValueRange = 0.2f; // Usually from -0.1 to 0.1
      p.IndividualSize = net1.GetTotalConnectionsNumber();
      // There is one gene per connection weight, starting between -0.1 and 0.1, and the mutation
      // rate is its reciprocal: for example, 50 connections give 0.02.
      p.MRate = 1f / p.IndividualSize;

      // The separability score is lower-is-better; this static flag affects every
      // FitnessComparator user.
      FitnessComparator.MinimizeFitness = true;
      ea.FitnessFunction = new ObjectiveFunction(SeparabilityObjFunction.ObjectiveFunction);
      ea.NeuralNetwork = net1;

      ea.Run(p);

      bestInd = ea.BestIndividual;

      return ea.FitnessStats;
    }

    public List<float> TrainAnn2(NeuralNetProperties props2, int epochs)
    {
      classIndex = MachineLearningElements.FillResponses(TrainData);

      INeuralDataSet trainingSet = new BasicNeuralDataSet();

      for(var i = 0; i < TrainData.Count; i++)
      {
        // Each sample's net1 output becomes the input and the first row of its Response becomes
        // the target, so net2's input layer has to match net1's output count.
        List<float> annOut = MachineLearningElements.GetOutputs(net1, TrainData[i].Data);
        var sampleOutDoubles = VectorMath.ConvertToDoubles(annOut.ToArray());

        float[] trainSampleResp = MatrixMath.GetRow(TrainData[i].Response, 0);
        var respDoubles = VectorMath.ConvertToDoubles(trainSampleResp);

        trainingSet.Add(new BasicNeuralData(sampleOutDoubles), new BasicNeuralData(respDoubles));
      }

      net2 = MachineLearningElements.CreateEncogBasicNetwork(props2);

      ITrain train = new ResilientPropagation(net2, trainingSet);

      List<float> errors = new List<float>();

      for(var j = 0; j < epochs; j++)
      {
        // One RPROP pass over trainingSet; Error is the error reported for that pass.
        train.Iteration();
        errors.Add((float)train.Error);
      }

      return errors;
    }

    // Returns error percentage
    public float Test()
    {
      // Counts a miss when the recognized class id differs from the id mapped from the position of
      // the first 1 in the target row. For example, 3 misses out of 60 give 5. An empty TestData
      // gives 0/0 in float arithmetic, which is NaN.
      if(net1 == null || net2 == null)
      {
        throw new Exception("[CombinedAnn.Test] error: Perform training first!");
      }

      int errCount = 0;
      int testCount = TestData.Count;

      for(int i = 0; i < testCount; i++)
      {
        int signIndex = Recognize(TestData[i].Data);
        float[] respVec = MatrixMath.GetRow(TestData[i].Response, 0);

        // Recognize returns a class id, so the true output position is translated the same way.
        int trueSignIndex = classIndex[VectorMath.FirstIndexOf(respVec, 1)];

        if(signIndex != trueSignIndex)
          errCount++;
      }

      float errPercent = 100f * errCount / testCount;

      return errPercent;
    }

    public int Recognize(float[,] obj)
    {
      // Runs obj through net1 and then net2, and maps the position of the largest net2 output
      // through classIndex. For example, outputs {0.1, 0.8, 0.3} pick position 1 and return
      // classIndex[1].
      List<float> annOut = MachineLearningElements.GetOutputs(net1, obj);

      var sampleOutDoubles = VectorMath.ConvertToDoubles(annOut.ToArray());

      var sampleOutData = new BasicNeuralData(sampleOutDoubles);

      var classify = net2.Compute(sampleOutData);

      float[] classifyFloats = VectorMath.CreateFromDoubles(classify.Data);

      // Returns the index of the highest result.
      int index = VectorMath.IndexOfMax(classifyFloats);

      return classIndex[index];
    }

    #endregion
  }
}
