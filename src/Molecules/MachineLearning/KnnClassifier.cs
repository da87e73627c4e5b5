using IxviDor.Atomics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace IxviDor.Molecules.MachineLearning
{
	/// <summary>
	/// k nearest neighbours: a sample gets the class most common among the kValue training
	/// samples nearest to it.
	/// </summary>
	[Serializable()]
	public class KnnClassifier : IClassifier
	{
		protected List<TrainingSample> tData = new List<TrainingSample>();
		protected int classCount;
		protected int kValue = 1;

		/// <summary>
		/// The distance between two samples' data; the table distance unless a caller sets
		/// another.
		/// </summary>
		public static DistanceMeasure2D DistanceMeasure = MatrixMath.TableDistance;

		public virtual void Train(List<TrainingSample> data)
		{
			tData = data;
			classCount = MachineLearningElements.CalculateClasses(data.ToArray());
		}

		/// <summary>
		/// The class with the most votes among the first k entries of clIds, whose distances are
		/// sorted from the nearest; a tie goes to the class whose nearest entry comes first. Ids
		/// below 0 mark no sample and get no vote.
		/// </summary>
		public int GetWinningClassId(List<float> dists, List<int> clIds, int k, int clCount)
		{
			Dictionary<int, int> votes = new Dictionary<int, int>();
			int winner = -1;
			for (int i = 0; i < k && i < clIds.Count; i++)
			{
				if (clIds[i] < 0)
					continue;
				int v;
				votes.TryGetValue(clIds[i], out v);
				votes[clIds[i]] = v + 1;
			}
			for (int i = 0; i < k && i < clIds.Count; i++)
				if (clIds[i] >= 0 && (winner < 0 || votes[clIds[i]] > votes[winner]))
					winner = clIds[i];
			return winner;
		}

		public int Recognize(float[,] obj)
		{
			List<float> dists = new List<float>();
			List<int> clIds = new List<int>();
			foreach (TrainingSample ts in tData)
			{
				float dist = DistanceMeasure(ts.Data, obj);
				int j = 0;
				while (j < dists.Count && dists[j] <= dist)
					j++;
				dists.Insert(j, dist);
				clIds.Insert(j, ts.ClassID);
			}
			return GetWinningClassId(dists, clIds, kValue, classCount);
		}

		public virtual void Save(string filename)
		{
			IFormatter formatter = new BinaryFormatter();
			using (Stream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
				formatter.Serialize(stream, this);
		}

		public virtual void Load(string filename)
		{
			IFormatter formatter = new BinaryFormatter();
			KnnClassifier ret;
			using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
				ret = (KnnClassifier)formatter.Deserialize(stream);
			tData = ret.tData;
			classCount = ret.classCount;
			kValue = ret.kValue;
		}
	}
}
