using IxviDor.Atomics;
using System;
using System.Collections.Generic;

namespace IxviDor.Performance
{
    /// <summary>
    /// Structural calculations that are performance sensitive
    /// </summary>
    public class StructMath
    {
        /// <summary>
        /// Takes a vector and works out how far it is along each dimension from the nodes in the
        /// completed map.
        /// </summary>
        public static Array CalculateDistances(List<List<Node2D>> nodes, float[] vector)
        {
            // The outer list is indexed first, so the result is [outer, inner]. The outer list
            // must not be empty, because nodes[0] is read.
            int width = nodes.Count;
            int height = nodes[0].Count;

            var distanceArray = Array.CreateInstance(typeof(float), width, height);

            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                {
                    // calculate the distance from the sample to the node
                    // its standard euclidean distance 
                    // sqrt( sum [ (x_i-y_i) ^ 2 ] )

                    float sum = 0;

                    // Each node's weights must have at least vector.Length entries.
                    for (int z = 0; z < vector.Length; z++)
                        sum += (float)(Math.Pow(vector[z] - nodes[i][j].W[z], 2));

                    distanceArray.SetValue((float)Math.Sqrt(sum), i, j);
                }

            return distanceArray;
        }

        /// <summary>
        /// works out the dist from each training vector to its best matching node
        /// avg them to get the error
        /// This gives a number that represents how well the network converged on the topology
        /// </summary>
        public static float CalculateError(List<List<Node2D>> nodes, List<float[]> trainingData)
        {
            // Empty training data gives 0 divided by 0, which is NaN for floats.
            float error = 0;

            // loop over all sample data
            foreach (var item in trainingData)
            {
                var distMatrix = StructMath.CalculateDistances(nodes, item);
                var index = MatrixMath.IndexOfMin((float[,])distMatrix);
                // IndexOfMin returns the row as Y and the column as X, so they are passed back in
                // row, column order.
                var min = (float)distMatrix.GetValue(index.Y, index.X);
                error += min;
            }

            return error / trainingData.Count;
        }

        /// <summary>
        /// Aggregates the objects into groups and puts the indexes into the grid, used for training
        /// and when we want to set up classifier multi-threading
        /// </summary>
        public static List<int>[,] GetBatches(List<List<Node2D>> nodes, List<float[]> trainingData)
        {
            // The grid has the same shape as the node map, and every cell starts with an empty
            // list, so nodes matched by no sample still hold a list.
            var indexList = new List<int>[nodes.Count, nodes[0].Count];

            // as big as the topology
            for (int i = 0; i < nodes.Count; i++)
                for (int j = 0; j < nodes[0].Count; j++)
                {
                    indexList[i, j] = new List<int>();
                }

            for (int i = 0; i < trainingData.Count; i++)
            {
                // calculate the distance from every node to this list and select the best node and add a new pointer
                // to it
                var matrix = CalculateDistances(nodes, trainingData[i]);
                var index = MatrixMath.IndexOfMin((float[,])matrix);

                // Each sample index goes to exactly one node, its nearest. Ties go to the first
                // node in row-major order.
                indexList[index.Y, index.X].Add(i);
            }

            return indexList;
        }
    }
}
