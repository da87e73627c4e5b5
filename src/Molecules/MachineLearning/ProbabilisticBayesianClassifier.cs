/*
 * A Bayesian variant of ProbabilisticClassifier: it counts training samples per class and, after
 * seeding and after every update, rewrites each stored VectorProb's probabilities as class
 * posteriors. The entry's per-class counts over each class total serve as likelihoods, and class
 * frequencies serve as priors. A committee trains several of these on the same data with one
 * shared Random and returns the class with the most summed votes.
 */
using System;
using System.Collections.Generic;
using IxviDor.Molecules;
using IxviDor.Atomics;

namespace IxviDor.Molecules.MachineLearning
{
	[Serializable()]
	public class ProbabilisticBayesianClassifier : ProbabilisticClassifier
	{
		/// <summary>
		/// Seed does not clear these counts, so repeated seeding keeps adding to the priors.
		/// </summary>
		protected Dictionary<int, int> classCounts = new Dictionary<int,int>();

		public override void Seed(List<TrainingSample> data, int clCount, float eps)
		{
			base.Seed(data, clCount, eps);
			
			foreach(TrainingSample sample in data)
			{
				if(!classCounts.ContainsKey(sample.ClassID))
				{
					classCounts.Add(sample.ClassID, 1);
				}
				else
				{
					classCounts[sample.ClassID] = classCounts[sample.ClassID] + 1;
				}
			}
			
			RecalculatePosteriors();
		}
		
		public void RecalculatePosteriors()
		{
			// An entry with counts A 2 and B 1, class totals A 4 and B 2, and priors A 0.75 and B
			// 0.25 gets likelihoods 0.5 and 0.5, a normalizer of 1 / 0.5, and posteriors 0.75 and
			// 0.25. Every class an entry counts must appear both in the totals and in classCounts.
			Dictionary<int, int> sums = MachineLearningElements.SumCounts(tData);
			Dictionary<int, float> invsums = StructMath.Inverse(sums);
			Dictionary<int, float> probs = StructMath.ConvertToProbabilities(classCounts);
			foreach(VectorProb td in tData)
			{
				td.probs.Clear();
				foreach(KeyValuePair<int, int> count in td.counts)
				{
					td.probs.Add(count.Key, count.Value * invsums[count.Key]);
				}
				float sum = 0;
				foreach(KeyValuePair<int, float> prob in td.probs)
				{
					sum += prob.Value * probs[prob.Key];
				}
				sum = 1/sum;
				foreach(KeyValuePair<int, float> prob in probs)
					if(td.probs.ContainsKey(prob.Key))
						td.probs[prob.Key] = td.probs[prob.Key] * prob.Value * sum;
			}
		}
		
		public override void Update(TrainingSample sample, int clCount, float eps)
		{
			List<float[]> cont = MatrixMath.ConvertToRowsList(sample.Data);
			AddSeed(tData, cont, sample.ClassID, clCount, eps);
			if(classCounts.ContainsKey(sample.ClassID))
				classCounts[sample.ClassID] = classCounts[sample.ClassID] + 1;
			else
				classCounts.Add(sample.ClassID, 1);
			RecalculatePosteriors();
		}		
		
		public override int Recognize(float[,] obj, float eps)
		{
			Dictionary<int, float> probs = GetClassProbabilities(obj, eps);
			int winnerClass = MachineLearningElements.GetMaxClassId(probs);
			return winnerClass;
		}
	}
	
	[Serializable()]
	public class ProbabilisticBayesClassifierCommittee
	{
		public List<ProbabilisticBayesianClassifier> Algorithms { get { return probc; } }
		
		private List<ProbabilisticBayesianClassifier> probc = new List<ProbabilisticBayesianClassifier>();
		
		public void Train(int count, List<TrainingSample> data, float seedRate, Random rand, float eps)
		{
			probc.Clear();
			for(int i = 0; i < count; ++i)
			{
				ProbabilisticBayesianClassifier pbc = new ProbabilisticBayesianClassifier();
				pbc.Train(data, seedRate, rand, eps);
				probc.Add(pbc);
			}
		}
		
		/// <summary>
		/// Returns -1 when no member has been trained.
		/// </summary>
		public int Recognize(float[,] obj, float eps)
		{
			if(probc.Count == 0)
				return -1;
			Dictionary<int, int> votes = new Dictionary<int, int>();
			
			foreach(var algo in probc)
			{
				Dictionary<int, int> localVotes = algo.GetClassVotes(obj, eps);
				StructMath.Accumulate(ref votes, localVotes);
			}
			int winnerClass = MachineLearningElements.GetMaxClassId(votes);
			return winnerClass;
		}
	}
}
