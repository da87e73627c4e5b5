/*
 * Scores a weight vector by how well the network's outputs separate the training classes. The
 * vector is loaded into the shared Network and every sample is run through it. Pairwise Euclidean
 * distances between the outputs are reduced to per-class intra- and inter-class distances, which
 * ObjectiveFunction folds into one value. Network and TrainData are static and must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxviDor.Atomics;

namespace IxviDor.Molecules.MachineLearning
{
  public class SeparabilityObjFunction
  {
    #region Properties...

    static public LayeredNeuralNetwork Network { get; set; }
    static public List<TrainingSample> TrainData { get; set; }

    #endregion

    static public void CalculateIntraInterDistances(float[] v, out Dictionary<int, float> intraDist,
      out Dictionary<int, float> interDist)
    {
      // This overwrites Network's weights, so after the call the network holds v.
      Network.SetConnectionWeights(v);

      var trainObjsList = new List<float[,]>();
      foreach(var trainSample in TrainData)
      {
        List<float> outs = MachineLearningElements.GetOutputs(Network, trainSample.Data); // Recognizer output

        var mtx = MatrixMath.CreateFromVector(outs.ToArray(), outs.Count); // Converting to matrix
        trainObjsList.Add(mtx);
      }

      var distMatrix =
        MatrixMath.CalculateDistances(trainObjsList,
          new DistanceMeasure2D(MatrixMath.EuclidianDistance));

      var classIds = MachineLearningElements.GetClassIds(TrainData.ToArray());

      MachineLearningElements.CalculateIntraInterDistances(distMatrix, classIds.ToArray(),
        out intraDist, out interDist);
    }

    static public float ObjectiveFunction(float[] v)
    {
      Dictionary<int, float> intraDist, interDist;

      CalculateIntraInterDistances(v, out intraDist, out interDist);

      float F = 0;
      float coeffE = 1;

      // Classes are looked up by keys 0 to Count-1, so any other id throws KeyNotFoundException.
      for(int i = 0; i < interDist.Count; i++)
      {
        if(interDist[i] != 0)
        {
          // For intra 2 and inter 5, f is -3 and F gains 3, then loses 2, for a net +1.
          float f = intraDist[i] - interDist[i];
          if(f >= 0)
          {
            F -= f;
          }
          else if(f < 0)
          {
            F -= coeffE * f;
          }

          F -= intraDist[i]; // We have >0 value here
        }
        else
        {
          F += coeffE;
        }
      }

      return F;
    }
  }
}
