/*
 * Picks k for a k-nearest-neighbour classifier by leave-one-out error: for each odd k below the
 * sample count, every training sample is classified against all the others, and the k with the
 * fewest misses is kept. Train stores the samples and distance measure, counts the classes and
 * then runs that search. Save and Load round-trip the object with BinaryFormatter, and Load copies
 * the result into the current instance.
 */
using IxviDor.Atomics;
using IxviDor.Molecules;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace IxviDor.Molecules.MachineLearning
{
	[Serializable()]
	public class KnnLooClassifier : KnnClassifier
	{
		/// <summary>
		/// Tries k = 1, 3, 5, … up to datLen - 1, so 6 samples give k = 1, 3 and 5. A later k
		/// replaces the best only with strictly fewer errors, so ties keep the smaller k, and with
		/// one sample the loop never runs and k stays 1.
		/// </summary>
		public int CalculateK(List<TrainingSample> data)
		{
			IList<int> clsIds = MachineLearningElements.GetDifferentClassesIds(data.ToArray());
			int clCount = clsIds.Count;
			int datLen = data.Count;
			int minErrsCount = datLen;
			int minK = 1;
			List<int> errorsCountPerK = new List<int>();
			for (int k = 1; k < datLen; k+=2)
			{
				int errCount = GetErrorsCount(data, k, clCount);
				if(errCount < minErrsCount)
				{
					minErrsCount = errCount;
					minK = k;
				}
				errorsCountPerK.Add(errCount);
			}
			if(minK % 2 == 0)
			{
				minK+= 1;
				if(minK > datLen)
					minK -= 2;
			}
			return minK;
		}
		
		/// <summary>
		/// Counts the samples whose leave-one-out prediction at curK differs from their own
		/// ClassID, so the result lies between 0 and data.Count.
		/// </summary>
		public int GetErrorsCount(List<TrainingSample> data, int curK, int clCount)
		{
			int index = 0;
			int errCount = 0;
			foreach(TrainingSample ts in data)
			{
				int winner = RecognizeLeaveOneOut(data, index, curK, clCount);
				if(winner != ts.ClassID)
					++errCount;
				++index;
			}
			return errCount;
		}
		
		/// <summary>
		/// Keeps distances ascending by insertion, with float.MaxValue and class -1 as an end
		/// sentinel so each new distance has a slot before it. Equal distances go after earlier
		/// ones, and the sample at objIdx is skipped so it cannot vote for itself.
		/// </summary>
		public int RecognizeLeaveOneOut(List<TrainingSample> data, int objIdx, int curK, int clCount)
		{
			TrainingSample obj = data[objIdx];
			int dataLength = data.Count;
			List<float> dists = new List<float>(); //sorted list
			List<int> clIds = new List<int>();	
			dists.Add(float.MaxValue);
			clIds.Add(-1);
			for (int i = 0; i < dataLength; i++) 
			{
				if(i == objIdx)
					continue;
				float dist = KnnClassifier.DistanceMeasure(data[i].Data, obj.Data);
				for (int j = 0; j < dists.Count; j++)
					if(dists[j] > dist)
					{
						dists.Insert(j, dist);
						clIds.Insert(j, data[i].ClassID);
						break;
					}
			}
			return GetWinningClassId(dists, clIds, curK, clCount);
		}

		/// <summary>
		/// Takes the largest class ID in clIds as the class count.
		/// </summary>
		public int GetWinningClassId(List<float> dists, List<int> clIds, int curK)
		{
			int clCount = VectorMath.Max(clIds.ToArray());
			return GetWinningClassId(dists, clIds, curK, clCount);
		}
		
		public void Train(List<TrainingSample> data, DistanceMeasure2D distMeasure)
		{
			tData = data;
			// DistanceMeasure is static on KnnClassifier, so this changes it for every instance.
			KnnClassifier.DistanceMeasure = distMeasure;
			classCount = MachineLearningElements.CalculateClasses(data.ToArray());
			kValue = CalculateK(tData);
		}

		/// <summary>
		/// Trains with the current distance measure, choosing k by leave-one-out.
		/// </summary>
		public override void Train(List<TrainingSample> data)
		{
			Train(data, KnnClassifier.DistanceMeasure);
		}

		public override void Save(string filename)
		{
			IFormatter formatter = new BinaryFormatter();
			Stream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
			formatter.Serialize(stream, this);
			stream.Close();
		}
		
		/// <summary>
		/// A missing sample list in the file leaves an empty list here, and the class count is
		/// recomputed from the copied samples rather than read from the file.
		/// </summary>
		public override void Load(string filename)
		{
			IFormatter formatter = new BinaryFormatter();
			KnnLooClassifier ret;
			using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
				ret = (KnnLooClassifier)formatter.Deserialize(stream);
			this.kValue = ret.kValue;
			this.tData = new List<TrainingSample>();
			if(ret.tData != null)
				foreach(TrainingSample ts in ret.tData)
			    	this.tData.Add(ts);
			this.classCount = MachineLearningElements.CalculateClasses(this.tData.ToArray());
		}
	}
}
