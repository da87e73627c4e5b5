/*
 * Static helpers around TrainingSample and VectorProb. LoadProben1Data reads a header of counts
 * and then three runs of data lines, turning each line into a sample through CreateTrainingSample,
 * which also derives the class id from the one-hot outputs. Samples can then be expanded row by
 * row into VectorProb entries, split into training lists by block or bootstrap resampling, or run
 * through a classifier. Average and AverageIgnoreCounts build on Sum, and the GetMaxClassId
 * overloads reduce vote or probability tables to a single class id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IxviDor.Atomics;
using System.Threading;

namespace IxviDor.Molecules.MachineLearning
{
public class MachineLearningElements
{
    /// <summary>
    /// Returns a key only when VectorMath.Calculate reports 1 for the maximum value; an empty table
    /// or any other result gives failClassId.
    /// </summary>
    public static int GetMaxClassId(Dictionary<int, int> votes, int failClassId = -1)
    {
        if (votes.Count == 0)
        {
            return failClassId;
        }
        int[] votesA = new int[votes.Count];
        int[] votesK = new int[votes.Count];
        // Keys and Values of one Dictionary enumerate in the same order, so position ind in votesA
        // belongs to key votesK[ind].
        votes.Values.CopyTo(votesA, 0);
        votes.Keys.CopyTo(votesK, 0);
        int max = VectorMath.Max(votesA);
        int maxcnt = VectorMath.Calculate(votesA, max);
        if (maxcnt == 1)
        {
            int ind = VectorMath.FirstIndexOf(votesA, max);
            return votesK[ind];
        }
        return failClassId;
    }

    public static int GetMaxClassId(Dictionary<int, float> probs, int failClassId = -1)
    {
        if (probs.Count == 0)
        {
            return failClassId;
        }
        float[] votesA = new float[probs.Count];
        probs.Values.CopyTo(votesA, 0);
        float max = VectorMath.Max(votesA);
        // The maximum is compared by exact float equality, so values that differ only by rounding
        // count as different.
        int maxcnt = VectorMath.Calculate(votesA, max);
        if (maxcnt == 1)
        {
            int ind = VectorMath.FirstIndexOf(votesA, max);
            int[] votesK = new int[probs.Count];
            probs.Keys.CopyTo(votesK, 0);
            return votesK[ind];
        }
        return failClassId;
    }

    /// <summary>
    /// Keeps entries whose distance to v is strictly below eps, in the order they appear in data;
    /// an entry exactly at distance eps is left out.
    /// </summary>
    public static List<IxviDor.Atomics.VectorProb> GetSimilarVectorProbEntries(List<IxviDor.Atomics.VectorProb> data, float[] v, DistanceMeasure1D dist, float eps)
    {
        if (data.Count == 0)
        {
            return new List<VectorProb>();
        }
        List<IxviDor.Atomics.VectorProb> neighbours = new List<IxviDor.Atomics.VectorProb>(); 
        foreach (IxviDor.Atomics.VectorProb p in data)
        {
            if (dist(p.vector, v) < eps)
            {
                neighbours.Add(p);
            }
        }
        return neighbours;
    }

    /// <summary>
    /// Every row of every sample's Data becomes its own entry carrying a count of 1 for that
    /// sample's ClassID, so a sample with 3 rows and class 2 yields three entries with counts {2:
    /// 1}.
    /// </summary>
    public static List<IxviDor.Atomics.VectorProb> ConvertToVectorProbs(List<IxviDor.Atomics.TrainingSample> data)
    {
        if (data.Count == 0)
        {
            return new List<IxviDor.Atomics.VectorProb>();
        }
        List<IxviDor.Atomics.VectorProb> res = new List<IxviDor.Atomics.VectorProb>();
        foreach (IxviDor.Atomics.TrainingSample s in data)
        {
            List<float[]> rows = MatrixMath.ConvertToRowsList<float>(s.Data);
            foreach (float[] r in rows)
            {
                IxviDor.Atomics.VectorProb vp = new IxviDor.Atomics.VectorProb();
                vp.Init(r);
                vp.counts.Add(s.ClassID, 1);
                res.Add(vp);
            }
            
        }
        return res;
    }
    /// <summary>
    /// Counts distinct class ids by building the list from GetDifferentClassesIds.
    /// </summary>
    public static int CalculateClasses(IxviDor.Atomics.TrainingSample[] data)
    {
        IList<int> cls = GetDifferentClassesIds(data);
        return cls.Count;
    }

    public static IList<int> GetDifferentClassesIds(IxviDor.Atomics.TrainingSample[] data)
    {
        // Ids come out in first-seen order; List.Contains makes each check linear in the number of
        // ids found so far.
        List<int> res = new List<int>();
        foreach (IxviDor.Atomics.TrainingSample ts in data)
        {
            if (!res.Contains(ts.ClassID))
            {
                res.Add(ts.ClassID);
            }
        }
        return res;
    }

    /// <summary>
    /// v must hold at least inputsNumber + outputsNumber values, inputs first; anything after them
    /// is ignored. With 2 inputs, 3 outputs and v = {0.1, 0.4, 0, 1, 0}, Data is {0.1, 0.4},
    /// Response is {0, 1, 0} and ClassID is 1.
    /// </summary>
    public static IxviDor.Atomics.TrainingSample CreateTrainingSample(float[]v, int inputsNumber, int outputsNumber)
    {
        IxviDor.Atomics.TrainingSample ret = new IxviDor.Atomics.TrainingSample();
        ret.Data = new float[1, inputsNumber];
        ret.Response = new float[1, outputsNumber];
        int p=0;
        for (int i = 0; i < inputsNumber; i++)
        {
            ret.Data[0,i]=v[p++];
        }
        for (int i = 0; i < outputsNumber; i++)
        {
            ret.Response[0,i]=v[p++];
        }
        float[] resp = MatrixMath.GetRow<float>(ret.Response, 0);
        // The class id is the position of the first output equal to exactly 1, which assumes
        // one-hot outputs.
        ret.ClassID = VectorMath.FirstIndexOf(resp, 1);
        return ret;
    }

    /// <summary>
    /// Builds count lists, each leaving out one contiguous block of testSetSize samples.
    /// </summary>
    public static List<List<IxviDor.Atomics.TrainingSample>> ResampleSequential(List<IxviDor.Atomics.TrainingSample> data, int count)
    {
        List<List<IxviDor.Atomics.TrainingSample>> ret = new List<List<IxviDor.Atomics.TrainingSample>>();
        int dataLen = data.Count;
        
        // Integer division: with 10 samples and count 3, trainSetSize is 6 and testSetSize is 4,
        // so lists drop indices 0-3, 4-7 and 8-11. The last block runs past the end and drops only
        // 8-9, and nothing is left out twice.
        int trainSetSize = dataLen*(count-1)/count;
        int testSetSize = dataLen-trainSetSize;
        for (int i = 0; i < count; i++)
        {
            List<IxviDor.Atomics.TrainingSample> l = new List<IxviDor.Atomics.TrainingSample>();
            int resampledstart = i * testSetSize;
            int resampledend = (i+1) * testSetSize;
            for (int j = 0; j < dataLen; j++)
            {
                // Indices in [resampledstart, resampledend) are dropped; order among the kept
                // samples follows data.
                if (j < resampledstart || j >= resampledend)
                {
                    l.Add(data[j]);
                }
            }
            ret.Add(l);
        }
        return ret;
    }

    /// <summary>
    /// Builds count lists, each of dataLen draws with replacement, so a sample can appear several
    /// times in one list or not at all.
    /// </summary>
    public static List<List<IxviDor.Atomics.TrainingSample>> ResampleBootstrap(List<IxviDor.Atomics.TrainingSample> data, int count)
    {
        List<List<IxviDor.Atomics.TrainingSample>> ret = new List<List<IxviDor.Atomics.TrainingSample>>();
        int dataLen = data.Count;
        // Unseeded Random, so two calls do not produce the same lists.
        Random rnd = new Random();
        for (int i = 0; i < count; i++)
        {
            List<IxviDor.Atomics.TrainingSample> l = new List<IxviDor.Atomics.TrainingSample>();
            for (int j = 0; j < dataLen; j++)
            {
                int ind = rnd.Next(dataLen);
                l.Add(data[ind]);
            }
            ret.Add(l);
        }
        return ret;
    }

    /// <summary>
    /// The vector length is taken from the first entry, and every other entry's vector is
    /// accumulated into it. counts and probs are merged by key through StructMath.Accumulate. An
    /// empty list returns a new default VectorProb.
    /// </summary>
    public static IxviDor.Atomics.VectorProb Sum(List<IxviDor.Atomics.VectorProb> vps)
    {
        if (vps.Count == 0)
        {
            return new IxviDor.Atomics.VectorProb();
        }
        float[] vec = new float[vps[0].vector.Length];
        Dictionary<int, int> cts = new Dictionary<int, int>();
        Dictionary<int, float> prs = new Dictionary<int, float>();
        foreach (VectorProb vp in vps)
        {
            VectorMath.Accumulate(ref vec, vp.vector);
            StructMath.Accumulate(ref cts, vp.counts);
            StructMath.Accumulate(ref prs, vp.probs);
        }
        return new VectorProb() { vector = vec, counts = cts, probs = prs };
   }

    public static IxviDor.Atomics.VectorProb Average(List<IxviDor.Atomics.VectorProb> vps)
    {
        VectorProb ret = Sum(vps);
        // For an empty list this is float division by zero, which gives infinity rather than an
        // exception.
        float mul = 1.0f / vps.Count;
        ret.counts = StructMath.MulValues(ret.counts, mul);
        ret.probs = StructMath.MulValues(ret.probs, mul);
        VectorMath.Mul(ref ret.vector, mul);
        return ret;
    }

    public static IxviDor.Atomics.VectorProb AverageIgnoreCounts(List<IxviDor.Atomics.VectorProb> vps)
    {
        // Same scaling as Average, but counts stay as the summed totals from Sum.
        VectorProb ret = Sum(vps);
        float mul = 1.0f / vps.Count;
        ret.probs = StructMath.MulValues(ret.probs, mul);
        VectorMath.Mul(ref ret.vector, mul);
        return ret;
    }

    public static Dictionary<int, int> SumCounts(List<IxviDor.Atomics.VectorProb> vps)
    {
        // Returns a fresh empty dictionary for an empty list, which matches what the loop alone
        // would produce.
        if (vps.Count == 0)
        {
            return new Dictionary<int, int>();
        }
        Dictionary<int, int> cts = new Dictionary<int, int>();
        foreach (VectorProb vp in vps)
        {
            StructMath.Accumulate(ref cts, vp.counts);
        }
        return cts;
    }

    #region "I/O"

    // proben1 datasets:: http://www.ics.uci.edu/~mlearn/MLRepository.html
    public static void LoadProben1Data(string filename, out List<IxviDor.Atomics.TrainingSample> trainData, out List<IxviDor.Atomics.TrainingSample> validData, out List<IxviDor.Atomics.TrainingSample> testData)
    {
        //inputs:
        int inputs = 0;
        //outputs:
        int outputs = 0;

        // The thread culture is switched to invariant so number parsing during the load does not
        // depend on regional settings; the cloned copy is restored in finally.
        CultureInfo savedCulture = (CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

        try
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                String line;
                // parse header here:
                line = sr.ReadLine();
                // Each of the seven header lines is parsed from the text after its first '='. The
                // first two values add up to inputs and the next two to outputs, so header values
                // 3 and 5 give 8 inputs. The last three are the train, validation and test line
                // counts.
                int p = line.IndexOf('=') + 1;
                inputs += Int32.Parse(line.Substring(p));
                line = sr.ReadLine();
                p = line.IndexOf('=') + 1;
                inputs += Int32.Parse(line.Substring(p));
                line = sr.ReadLine();
                p = line.IndexOf('=') + 1;
                outputs += Int32.Parse(line.Substring(p));
                line = sr.ReadLine();
                p = line.IndexOf('=') + 1;
                outputs += Int32.Parse(line.Substring(p));
            
                line = sr.ReadLine();
                p = line.IndexOf('=') + 1;
                int train = Int32.Parse(line.Substring(p));
                line = sr.ReadLine();
                p = line.IndexOf('=') + 1;
                int valid = Int32.Parse(line.Substring(p));
                line = sr.ReadLine();
                p = line.IndexOf('=') + 1;
                int test = Int32.Parse(line.Substring(p));

                trainData = new List<IxviDor.Atomics.TrainingSample>();

                int cnt = train;

                char[] delimiters = new char[] { ' ', '\t', '\n' };
                // Exactly train lines are read here, then valid, then test, in that order. At end
                // of file ReadLine returns null and line.Split throws, so the file must contain at
                // least that many data lines.
                for (int i = 0; i < cnt; i++)
                {
                    line = sr.ReadLine();

                    // Each data line holds the input values followed by the output values,
                    // separated by space, tab or newline.
                    string[] arr = line.Split(delimiters);
                    float[] arrf = IxviDor.Atomics.VectorMath.CreateFromStringsArray(arr); 
                    trainData.Add(MachineLearningElements.CreateTrainingSample(arrf, inputs, outputs));
                }

                validData = new List<IxviDor.Atomics.TrainingSample>();
                cnt = valid;
                for (int i = 0; i < cnt; i++)
                {
                    line = sr.ReadLine();

                    string[] arr = line.Split(delimiters);
                    float[] arrf = IxviDor.Atomics.VectorMath.CreateFromStringsArray(arr);
                    validData.Add(MachineLearningElements.CreateTrainingSample(arrf, inputs, outputs));
                }

                testData = new List<IxviDor.Atomics.TrainingSample>();
                cnt = test;
                for (int i = 0; i < cnt; i++)
                {
                    line = sr.ReadLine();

                    string[] arr = line.Split(delimiters);
                    float[] arrf = IxviDor.Atomics.VectorMath.CreateFromStringsArray(arr);
                    testData.Add(MachineLearningElements.CreateTrainingSample(arrf, inputs, outputs));
                }
            }
        }
        finally
        {
            // The saved culture comes back whether loading succeeds or throws.
            System.Threading.Thread.CurrentThread.CurrentCulture = savedCulture;
        }
    }

    /// <summary>
    /// Overwrites each sample's ClassID with the classifier's answer, so the passed samples are
    /// changed. Results are keyed by Name, and Dictionary.Add throws on a repeated name.
    /// </summary>
    public static Dictionary<string, int> TestAlgorithm(IClassifier alg, IEnumerable<IxviDor.Atomics.TrainingSample> testData)
    {
        Dictionary<string, int> res = new Dictionary<string, int>();
        foreach (IxviDor.Atomics.TrainingSample ts in testData)
        {
            ts.ClassID = alg.Recognize(ts.Data);
            res.Add(ts.Name, ts.ClassID);
        }
        return res;
    }
    #endregion
}
}
