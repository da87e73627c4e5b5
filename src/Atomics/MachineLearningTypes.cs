using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxviDor.Atomics
{
    /// <summary>
    /// One sample: a table of feature rows, the expected response and its class id.
    /// </summary>
    [Serializable]
    public class TrainingSample
    {
        public string Name { get; set; }
        public float[,] Data { get; set; }
        public float[,] Response { get; set; }
        public int ClassID { get; set; }
    }

    /// <summary>
    /// A feature vector with how often each class was seen at it (counts) and the class
    /// probabilities derived from them (probs).
    /// </summary>
    [Serializable]
    public class VectorProb
    {
        public float[] vector = new float[0];
        public Dictionary<int, int> counts = new Dictionary<int, int>();
        public Dictionary<int, float> probs = new Dictionary<int, float>();

        public void Init(float[] v)
        {
            vector = v;
            counts = new Dictionary<int, int>();
            probs = new Dictionary<int, float>();
        }
    }

    /// <summary>
    /// A node of a two-dimensional map: its grid coordinate, its weights and whether it is in use.
    /// </summary>
    [Serializable]
    public class Node2D
    {
        public PointF Coord { get; set; }
        public List<float> W { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A classifier that learns from samples and assigns a class id to a sample's data.
    /// </summary>
    public interface IClassifier
    {
        void Train(List<TrainingSample> data);

        int Recognize(float[,] obj);
    }
}
