using System;
using System.Collections.Generic;
using IxviDor.Atomics;

namespace IxviDor.Molecules.MachineLearning
{
	/// <summary>
	/// Keeps a list of feature vectors, each with per-class counts and probabilities. A row within
	/// eps of stored vectors adds to their counts, any other row is stored as a new vector; a
	/// sample is judged by the probabilities of the stored vectors within eps of its rows.
	/// </summary>
	[Serializable()]
	public class ProbabilisticClassifier
	{
		protected List<VectorProb> tData = new List<VectorProb>();

		/// <summary>
		/// The distance between two feature vectors; Euclidean unless a caller sets another.
		/// </summary>
		public static DistanceMeasure1D DistanceMeasure = EuclideanDistance;

		public virtual void Seed(List<TrainingSample> data, int clCount, float eps)
		{
			foreach (TrainingSample sample in data)
				AddSeed(tData, MatrixMath.ConvertToRowsList(sample.Data), sample.ClassID, clCount, eps);
		}

		/// <summary>
		/// Counts classId once at every stored vector within eps of a row, or stores the row with
		/// a count of 1 when none is; each vector's probabilities are its class frequencies.
		/// </summary>
		public void AddSeed(List<VectorProb> tData, List<float[]> rows, int classId, int clCount, float eps)
		{
			foreach (float[] row in rows)
			{
				List<VectorProb> similar = MachineLearningElements.GetSimilarVectorProbEntries(tData, row, DistanceMeasure, eps);
				if (similar.Count == 0)
				{
					VectorProb vp = new VectorProb();
					vp.Init(row);
					similar.Add(vp);
					tData.Add(vp);
				}
				foreach (VectorProb vp in similar)
				{
					int count;
					vp.counts.TryGetValue(classId, out count);
					vp.counts[classId] = count + 1;
					vp.probs = StructMath.ConvertToProbabilities(vp.counts);
				}
			}
		}

		public virtual void Update(TrainingSample sample, int clCount, float eps)
		{
			AddSeed(tData, MatrixMath.ConvertToRowsList(sample.Data), sample.ClassID, clCount, eps);
		}

		public virtual int Recognize(float[,] obj, float eps)
		{
			return MachineLearningElements.GetMaxClassId(GetClassProbabilities(obj, eps));
		}

		/// <summary>
		/// For each row, the class probabilities averaged over the stored vectors within eps of
		/// it; these are summed over the rows. Rows with no such vector add nothing.
		/// </summary>
		public Dictionary<int, float> GetClassProbabilities(float[,] obj, float eps)
		{
			Dictionary<int, float> probs = new Dictionary<int, float>();
			foreach (float[] row in MatrixMath.ConvertToRowsList(obj))
			{
				List<VectorProb> similar = MachineLearningElements.GetSimilarVectorProbEntries(tData, row, DistanceMeasure, eps);
				if (similar.Count > 0)
					StructMath.Accumulate(ref probs, MachineLearningElements.AverageIgnoreCounts(similar).probs);
			}
			return probs;
		}

		/// <summary>
		/// One vote per row, for the class most probable at that row; rows with no stored vector
		/// within eps, or with a tie, give no vote.
		/// </summary>
		public Dictionary<int, int> GetClassVotes(float[,] obj, float eps)
		{
			Dictionary<int, int> votes = new Dictionary<int, int>();
			foreach (float[] row in MatrixMath.ConvertToRowsList(obj))
			{
				List<VectorProb> similar = MachineLearningElements.GetSimilarVectorProbEntries(tData, row, DistanceMeasure, eps);
				if (similar.Count == 0)
					continue;
				int classId = MachineLearningElements.GetMaxClassId(MachineLearningElements.AverageIgnoreCounts(similar).probs);
				if (classId < 0)
					continue;
				int count;
				votes.TryGetValue(classId, out count);
				votes[classId] = count + 1;
			}
			return votes;
		}

		/// <summary>
		/// Seeds with a random seedRate share of the samples (at least one), then updates with the
		/// others one by one.
		/// </summary>
		public void Train(List<TrainingSample> data, float seedRate, Random rand, float eps)
		{
			int clCount = MachineLearningElements.CalculateClasses(data.ToArray());
			List<TrainingSample> shuffled = new List<TrainingSample>(data);
			for (int i = shuffled.Count - 1; i > 0; i--)
			{
				int j = rand.Next(i + 1);
				TrainingSample t = shuffled[i];
				shuffled[i] = shuffled[j];
				shuffled[j] = t;
			}
			int seedCount = Math.Max(1, (int)(seedRate * shuffled.Count));
			Seed(shuffled.GetRange(0, seedCount), clCount, eps);
			for (int i = seedCount; i < shuffled.Count; i++)
				Update(shuffled[i], clCount, eps);
		}

		private static float EuclideanDistance(float[] v1, float[] v2)
		{
			float sum = 0;
			for (int i = 0; i < v1.Length; i++)
				sum += (v1[i] - v2[i]) * (v1[i] - v2[i]);
			return (float)Math.Sqrt(sum);
		}
	}
}
