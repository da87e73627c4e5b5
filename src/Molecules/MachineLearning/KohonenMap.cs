/*
 * A self-organizing map: a rectangular grid of Node2D nodes whose weight vectors are pulled toward
 * TrainingData, with grid positions scaled into the unit square. Train updates the weights after
 * every sample, while TrainBatch replaces each weight once per epoch with a neighbourhood-weighted
 * mean of per-node sample averages. Both start from random weights via InitNetwork, shrink the
 * neighbourhood width each epoch and finish by marking nodes that win no sample inactive.
 * Dimensions and TrainingData must be set first, and the batch helpers read the batches field that
 * TrainBatch fills.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using IxviDor.Performance;
using IxviDor.Atomics;

namespace IxviDor.Molecules.MachineLearning
{
	[Serializable]
	public class KohonenMap
	{
		#region Properties
		public Size Dimensions { get; set; }
		#endregion
		
		#region Variables
		public const int BATCH_TRAINING_EPOCHS = 100;
		#endregion

		protected Size size = new Size();	

		~KohonenMap()
		{
			nodes.Clear();
			if(batches != null)
				Array.Clear(batches, 0, batches.Length);
			size = Size.Empty;
			if(TrainingData != null)
				TrainingData.Clear();
			if(TrainingError != null)
				TrainingError.Clear();
		}	
		#region Training

		/// <summary>
		/// One mean error per completed epoch, replaced at the start of each training run.
		/// </summary>
		public List<float> TrainingError { get; set; }
		
		/// <summary>
		/// Sigma starts at half the grid height: Height 10 gives sigma 5 and a decrease rate of ln
		/// 5 / 1000 ≈ 0.0016. Each sample adds CalculateError over the whole data set, and the sum
		/// is divided by the sample count. With earlyStop, training ends after epoch 10 once an
		/// epoch's error exactly equals the error from five epochs earlier.
		/// </summary>
		public void Train(int epochs, bool earlyStop)
		{
			if(TrainingData != null)
			{
				InitNetwork();
				float sigma = 0.5f * Dimensions.Height;
				float eta = 0.1f;
				float sigmaDecreaseRate = (float) (Math.Log(sigma) / 1000.0);
				TrainingError = new List<float>();
				for (int epoch = 0; epoch < epochs; epoch++)
				{
					float error = 0;
					// The multipliers compound: by epoch 3 sigma has been scaled by
					// exp(-(0+1+2+3)·rate), and epoch 0 leaves it unchanged.
					sigma *= (float)Math.Exp(-epoch * sigmaDecreaseRate);
					eta    *= (float)Math.Exp(-0.001 * epoch);
					float factor = CalculateFactor(sigma);
					foreach(var vec in TrainingData)
					{
						Node2D winner = GetClosestNode(vec);
						float[,] dists = IxviDor.Atomics.StructMath.CalculateNeighborhoodDistancesExp(nodes, winner, factor);
						CorrectWeights(vec, eta, dists);
						error += CalculateError();
					}
					error /= TrainingData.Count;
					TrainingError.Add(error);
					if(earlyStop && epoch > 10)
						if(TrainingError[epoch] == TrainingError[epoch-5])
							break;
				}
				DeactivatePassiveNodes();
			}
		}
		
		/// <summary>
		/// Each epoch reassigns samples to nodes, averages each node's samples and then rewrites
		/// all weights. A NaN error is logged as 100, and an exact zero error stops training at
		/// once. With earlyStop, training ends on the sixth epoch after epoch 10 whose error is not
		/// below the previous epoch's, counted in total rather than in a row.
		/// </summary>
		public void TrainBatch(int epochs, bool earlyStop)
		{
			if(TrainingData != null)
			{
				InitNetwork();
				float sigma = 0.5f * Dimensions.Height;
				float eta = 0.1f;
				float sigmaDecreaseRate = (float) (Math.Log(sigma) / 1000.0);
				TrainingError = new List<float>();
				int ecnt = 0;
				for (int epoch = 0; epoch < epochs; epoch++)
				{
					float error = 0;
					batches = GetBatches();
					List<List<float[]>> avgs = CalculateBatchCenters();
					sigma *= (float)Math.Exp(-epoch * sigmaDecreaseRate);
					eta  *= (float)Math.Exp(-0.001 * epoch);
					CorrectWeightsBatch(avgs, sigma);
					error = CalculateError();
					if(float.IsNaN(error))
					{
						TrainingError.Add(100);
					}
					else
						TrainingError.Add(error);
					if(error == 0.0f)
						break;
						
					if(earlyStop && epoch > 10)
					{
						if(TrainingError[epoch] >= TrainingError[epoch-1])
						{
							++ecnt;
							if(ecnt > 5)
								break;
						}	
					}

					avgs.Clear();
				}
				DeactivatePassiveNodes();
				GC.Collect();
			}
		}
		#endregion

		#region Init
		//================== INIT ====================
		public void InitNetwork()
		{
			// Throws when Dimensions is empty or there is no training data. Coordinates step by
			// 1/(Width-1) and 1/(Height-1), so Width 5 gives x = 0, 0.25, 0.5, 0.75 and 1;
			// Math.Max keeps a one-row grid from dividing by zero.
			Size dims = this.Dimensions;
			
			if(dims.IsEmpty)
				throw new Exception("[InitNetwork]: Dimensions.IsEmpty");
				
			if(TrainingData.Count == 0)
				throw new Exception("[InitNetwork]: TrainingData.Count == 0");
				
			int vectorLength = TrainingData[0].Length;
			// The random weights are drawn between the bounds VectorMath reports for the training
			// set.
			float min = VectorMath.Min(TrainingData);
			float max = VectorMath.Max(TrainingData);
			float wstep = 1.0f / (Dimensions.Width - 1);
			float hstep = 1.0f / Math.Max(Dimensions.Height - 1, 1);
			Random rand = new Random();
			nodes.Clear();
			for (int y = 0; y < Dimensions.Height; y++)
			{
				float yy = y * hstep;
				nodes.Add(new List<Node2D>());
				nodes[y].Add(new Node2D());
				nodes[y][0].Coord = new PointF(0, yy);
				nodes[y][0].W = new List<float>(VectorMath.CreateRandomVector(rand, vectorLength, min, max));
				nodes[y][0].IsActive = true;
				for (int x = 1; x < Dimensions.Width; x++)
				{
					nodes[y].Add(new Node2D());
					nodes[y][x].Coord = new PointF(x * wstep, yy);
					nodes[y][x].W = new List<float>(VectorMath.CreateRandomVector(rand, vectorLength, min, max));
					nodes[y][x].IsActive = true;
				}
			}
		}	
		#endregion

		#region WINNER Calculation
		////WINNER/////
		public Node2D GetClosestNode(float[] v)
		{
			// The Point's Y selects the row of nodes and its X the column.
			Point mini = GetClosestNodeCoords(v);
			return nodes[mini.Y][mini.X];
		}
		
		public Point GetClosestNodeCoords(float[] v)
		{
			float[,] dists = (float[,])IxviDor.Performance.StructMath.CalculateDistances(nodes, v);
			var res = IxviDor.Performance.MatrixMath.IndexOfMin(dists);
			return res;
		}
		
		#endregion

		#region Weight Correction
		//// Weight Correct///
		
		public void CorrectWeights(float[] vector, float eta, float[,] dists)
		{
			// dists holds one neighbourhood coefficient per node. Each weight moves by eta times
			// that coefficient of its gap to the sample: eta 0.1, coefficient 0.5, weight 2 and
			// sample 4 give 2.1.
			int rows = dists.GetLength(0);
			int cols = dists.GetLength(1);
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
				{
					float resEta = eta * dists[r, c];
					Node2D node = nodes[r][c];
					for (int i = 0; i < vector.Length; i++)
						node.W[i] += resEta * (vector[i] - node.W[i]);
				}
		}
		
		
		public void CorrectWeightsBatch(List<List<float[]>> avgs, float sigma)
		{
			// The first row's length is used for every row, so the grid must be rectangular.
			int rows = nodes.Count;
			int cols = nodes[0].Count;
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
				{
					CorrectNodeBatch(nodes[r][c], avgs, sigma);
				}	
		}
		
		//1.3. How to Train Self-Organizing Maps: Statistical Algorithms		
		public float CalculateSumDistanceBatch(float[,] dists)
		{
			// Normalizer for the batch update: each node's coefficient weighted by how many
			// samples that node won.
			int rows = nodes.Count;
			int cols = nodes[0].Count;
			float sum = 0;
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
				{
					sum += (dists[r,c] * batches[r,c].Count);
				}
			return sum;
		}
		
		public void CorrectNodeBatch(Node2D node, List<List<float[]>> avgs, float sigma)
		{
			// New weight = Σ(batch size · coefficient · batch average) / Σ(batch size ·
			// coefficient). Two nodes with 3 and 1 samples, coefficients 1 and 0.5 and averages a
			// and b give (3a + 0.5b) / 3.5. A zero or infinite-inverse sum, or a NaN coefficient,
			// leaves the weight unchanged.
			float factor = CalculateFactor(sigma);
			float[,] dists = IxviDor.Atomics.StructMath.CalculateNeighborhoodDistancesExp(nodes, node, factor);
			float sum = CalculateSumDistanceBatch(dists);
			if(sum == 0.0f)
				return;
			float isum = 1 / sum;
			if(float.IsInfinity(isum))
				return;
			int rows = nodes.Count;
			int cols = nodes[0].Count;
			float[] nodesSum = new float[node.W.Count];
			
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
				{
					// Cloned so that scaling does not alter the shared averages that later nodes
					// read.
					float[] v = (float[])avgs[r][c].Clone();
					float coef = batches[r,c].Count * dists[r,c] * isum;
					if(float.IsNaN(coef))
						return;
					VectorMath.Mul(ref v, coef);
					VectorMath.Accumulate(ref nodesSum, v);
				}
			node.W = new List<float>(nodesSum);
		}

		#endregion
		
		public float CalculateError()
		{
			return IxviDor.Performance.StructMath.CalculateError(nodes, TrainingData);
		}

		#region Weights
		
		// Weights Exporter //////////
		public List<float[]> GetResultingWeights()
		{
			List<float[]> ret = new List<float[]>();
			foreach(List<Node2D> vec in nodes)
				foreach(var node in vec)
					if(node.IsActive)
						ret.Add(node.W.ToArray());
			return ret;
		}
		
		public void WriteResultingWeights(string filename)
		{
			// Writes one line per active node, row by row: each weight preceded by a tab, then the
			// node's X and Y grid coordinates, in the current culture's number format.
			using (StreamWriter sw = new StreamWriter(filename))
			{
				foreach(List<Node2D> vec in nodes)
					foreach(var node in vec)
						if(node.IsActive)
						{
							foreach(float f in node.W)
							{
								sw.Write("\t{0}", f);
							}
							sw.Write("\t{0}\t{1}\n", node.Coord.X, node.Coord.Y);
						}
			}
		}
		#endregion


		#region Clustering Utils

		/// Batch Training
		protected List<int>[,] batches;
		
		/// <summary>
		/// Returns, for each grid position, the indices into TrainingData of the samples mapped to
		/// that node.
		/// </summary>
		public List<int>[,] GetBatches()
		{
			return IxviDor.Performance.StructMath.GetBatches(nodes, TrainingData);
		}
	
		public List<List<float[]>> CalculateBatchCenters()
		{		
		
			if(this.nodes == null || nodes.Count == 0)
				throw new Exception("[CalculateBatchCenters]: (nodes == null || nodes.Count == 0)");
		
			List<List<float[]>> avgs = new List<List<float[]>>();
			int cols = nodes[0].Count;
			int rows = nodes.Count;
			for (int r = 0; r < rows; r++)
			{
				avgs.Add(new List<float[]>());
				for (int c = 0; c < cols; c++)
				{
					avgs[r].Add(new float[cols]);
				}
			}
			
			
			// Each average is the sum of the node's assigned samples divided by their count.
			int wdim = TrainingData[0].Length;
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
				{
					float[] avg = VectorMath.Zeros(wdim);
					for (int i = 0; i < batches[r,c].Count; i++)
					{
						float[] vec = TrainingData[batches[r,c][i]];
						VectorMath.Accumulate(ref avg, vec);
					}
					
					VectorMath.Divide(ref avg, batches[r,c].Count);
					avgs[r][c] = avg;
				}
			
			return avgs;
		}		

		#endregion
		#region Node Deactivation: getting rid of it
		public void DeactivatePassiveNodes()
		{
			// Only ever clears IsActive, and only InitNetwork sets it again. Inactive nodes are
			// left out of GetResultingWeights and WriteResultingWeights.
			List<int>[,] bs = GetBatches();
			int nrows = bs.GetLength(0);
			int ncols = bs.GetLength(1);
			for (int r = 0; r < nrows; r++)
				for (int c = 0; c < ncols; c++)
				{
					if(bs[r,c].Count == 0)
					{
						nodes[r][c].IsActive = false;
					}
				}
		}
		#endregion

		#region Export And Save/Load
		public void Save(string filename)
		{
			IFormatter formatter = new BinaryFormatter();
           	Stream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
          	formatter.Serialize(stream, this);
          	stream.Close();
		}
			
		/// <summary>
		/// Sigma 5 gives 0.5 / 25 = 0.02, and a smaller sigma gives a larger factor.
		/// </summary>
		private static float CalculateFactor(float sigma)
		{
			return 0.5f / (sigma * sigma);
		}
	
		public static KohonenMap Load(string filename)
		{
			IFormatter formatter = new BinaryFormatter();
			KohonenMap ret;
			using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
				ret = (KohonenMap)formatter.Deserialize(stream);
			return ret;
		}
		#endregion
		
		#region Variables
		public List<float[]> TrainingData { get; set; }		
		#endregion

		/// <summary>
		/// Grid indexed nodes[y][x], rebuilt by InitNetwork.
		/// </summary>
		protected List<List<Node2D>> nodes = new List<List<Node2D>> ();//link with nodes
	}
}
