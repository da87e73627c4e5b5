/*
 * Defines fitness bookkeeping for evolved individuals. AbstractIndividual gives each subclass an
 * Age and its own Fitness, and Fitness holds a score plus optional extra values. FitnessComparator
 * orders scores in the direction chosen by its static MinimizeFitness flag.
 */
using System.Collections.Generic;
using System.IO;

namespace IxviDor.Molecules.MachineLearning
{
  public abstract class AbstractIndividual
  {
    #region Properties

    public abstract int Size { get; }

    public int Age { get; set; }

    public Fitness Fitness { get; set; }

    #endregion

    #region Constructors

    public AbstractIndividual()
    {
      // Each individual starts with its own Fitness, so Fitness is not null unless reassigned.
      Fitness = new Fitness();
    }

    #endregion

    #region Methods

    public abstract AbstractIndividual Clone();

    #endregion
  }

  [System.Serializable]
  public class Fitness
  {
    #region Properties

    /// <summary>
    /// Information score
    /// </summary>
    public float Value { get; set; }

    /// <summary>
    /// Additional information
    /// </summary>
    public List<float> Extra { get; set; }

    #endregion

    #region Constructors

    public Fitness()
    {
      Extra = new List<float>();
    }

    /// <summary>
    /// Skips the default constructor; Assign creates Extra as a copy, so the two objects do not
    /// share the list.
    /// </summary>
    public Fitness(Fitness argFitness)
    {
      Assign(argFitness);
    }

    #endregion

    #region Methods

    public Fitness Clone() => new Fitness(this);

    public Fitness Assign(Fitness argFitness)
    {
      Value = argFitness.Value;
      Extra = new List<float>(argFitness.Extra);
      return this;
    }

    /// <summary>
    /// Keeps the existing Extra list but empties it, so the score alone describes this fitness.
    /// </summary>
    public Fitness Assign(float argD)
    {
      Value = argD;
      Extra.Clear();
      return this;
    }

    public void Clear()
    {
      Value = 0;
      Extra.Clear();
    }

    public void Print(TextWriter writer)
    {
      // Writes, for example, "0.5 [1][2]" for Value 0.5 and Extra {1, 2}, or just "0.5" when Extra
      // is empty; number formatting follows the current culture.
      string str = Value.ToString();
      if(Extra.Count > 0)
      {
        str += " ";
        foreach(float f in Extra)
        {
          str += "[" + f.ToString() + "]";
        }
      }
      writer.Write(str);
    }

    #endregion
  }

  public class FitnessComparator
  {
    #region Properties

    /// <summary>
    /// Shared by all callers; CombinedAnn.TrainAnn1 sets it to true before running the algorithm.
    /// </summary>
    public static bool MinimizeFitness { get; set; }

    #endregion

    #region Methods

    public static bool IsWorse(Fitness f1, Fitness f2)
    {
      // Comparisons are strict, so equal values are neither worse nor better; under minimisation,
      // 0.3 is better than 0.5.
      if(!MinimizeFitness)
      {
        return (f1.Value < f2.Value);
      }
      else
      {
        return (f1.Value > f2.Value);
      }
    }

    public static bool IsBetter(Fitness f1, Fitness f2)
    {
      if(!MinimizeFitness)
      {
        return (f1.Value > f2.Value);
      }
      else
      {
        return (f1.Value < f2.Value);
      }
    }

    /// <summary>
    /// f2 is threshold for f1
    /// </summary>
    public static bool IsWorse(Fitness f1, float f2)
    {
      if(!MinimizeFitness)
      {
        return (f1.Value < f2);
      }
      else
      {
        return (f1.Value > f2);
      }
    }

    /// <summary>
    /// f2 is threshold for f1
    /// </summary>
    public static bool IsBetter(Fitness f1, float f2)
    {
      if(!MinimizeFitness)
      {
        return (f1.Value > f2);
      }
      else
      {
        return (f1.Value < f2);
      }
    }

    #endregion
  }
}
