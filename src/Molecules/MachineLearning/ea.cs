/*
 * Building blocks for a real-coded evolutionary algorithm that minimizes an objective, so lower
 * Fitness is better everywhere. Individuals start with uniform random genes, Evaluate scores them
 * and returns a copy of the best, TournamentSelection copies winners, CrossBlx blends pairs of
 * them, and Mutate perturbs genes in place. Selection compares Fitness values, so Evaluate must
 * run on a population before it is selected from.
 */
using System;
using System.Collections.Generic;

namespace IxviDor.Molecules.MachineLearning
{
	[Serializable()]
    public class EAParameters
    {
        public int GenerationsNumber { get; set; }
        public int IndividualSize { get; set;}
        public int PopulationSize { get; set; }
        public int TournamentSize { get; set; }
        /// <summary>
        /// Genes start uniform in [MinGeneValue, MinGeneValue + GeneValueRange).
        /// </summary>
        public float MinGeneValue { get; set;}
        public float GeneValueRange { get; set;}
        /// <summary>
        /// MRate is the chance that each gene mutates, and XRate the chance that each parent pair
        /// is blended.
        /// </summary>
        public float MRate { get; set; }
        public float XRate { get; set; }
        public float StopFitness { get; set; }
		/// <summary>
		/// Used by initialization and mutation; selection and crossover take their own Random.
		/// </summary>
		public Random RNG { get; set; }
	
		public EAParameters() {}
    }
	
	[Serializable()]
	public class Individual
	{
		public float Fitness { get; set; }
		public List<float> Genes { get { return genes; } set { genes = value; } }
		
		private List<float> genes = new List<float>();
		
		public Individual() {}
		
		public Individual(Individual ind)
		{
			Assign(ind);
		}
		
		public void Init(int size, Random rand, float range, float min)
        {
        	genes.Clear();
			for (int i = 0; i < size; i++)
				genes.Add((float)(range * rand.NextDouble() + min));
        }

		/// <summary>
		/// Compares the genes exactly, one by one. This is an overload, not an override of
		/// object.Equals, so collections do not use it.
		/// </summary>
		public bool Equals(Individual ind)
		{
			if (this.Genes.Count != ind.Genes.Count)
				return false;
			for (int i = 0; i < this.Genes.Count; i++)
				if(this.Genes[i] != ind.Genes[i])
					return false;
			return true;
		}
		
		public Individual Clone()
		{
			Individual ret = new Individual();
			ret.Fitness = Fitness;
			ret.genes = new List<float>();
			foreach(float f in genes)
			{
				ret.genes.Add(f);
			}
			return ret;
		}
		
		/// <summary>
		/// Copies into the existing gene list instead of sharing ind's list, and returns this for
		/// chaining.
		/// </summary>
		public Individual Assign(Individual ind)
		{
			Fitness = ind.Fitness;
			genes.Clear();
			foreach(float f in ind.genes)
			{
				genes.Add(f);
			}
			return this;
		}
	}
    
    public class EAElements
    {
        public static List<Individual> InitPopulationRealCoded(EAParameters parameters)
        {
            List<Individual> popul = new List<Individual>();
            for (int i = 0; i < parameters.PopulationSize; i++)
            {
                Individual ind = new Individual();
                ind.Init(parameters.IndividualSize, parameters.RNG, parameters.GeneValueRange, parameters.MinGeneValue);
                popul.Add(ind);
            }

            return popul;
        }
        
        /// <summary>
        /// Ties keep the earliest member. The returned best is a clone, so later changes to the
        /// population leave it as it was when evaluated. An empty population throws at popul[0].
        /// </summary>
        public static void Evaluate(List<Individual> popul, ObjectiveFunction objFunc, out Individual bestInd)
        {
            float bestFitness = float.MaxValue;
            bestInd = popul[0];
            for (int i = 0; i < popul.Count; i++)
            {
                Individual member = popul[i];
                member.Fitness = objFunc(member.Genes.ToArray());
                if (member.Fitness < bestFitness)
                {
                    bestFitness = member.Fitness;
                    bestInd = member;
                }
            }
            bestInd = bestInd.Clone();
        }

        /// <summary>
        /// Fills a population of the same size. Each slot takes the fittest of tourSize draws with
        /// replacement, so tourSize 1 is a plain random pick; NextDouble is below 1, so the indices
        /// stay in range.
        /// </summary>
        public static List<Individual> TournamentSelection(List<Individual> popul, int tourSize, Random rand)
        {
            List<Individual> selPopul = new List<Individual>();
            selPopul.Clear();
            int PopulSize = popul.Count;

            for (int i = 0; i < PopulSize; i++)
            {
                Individual bestInd = popul[(int)(rand.NextDouble() * PopulSize)];
                for (int j = 1; j < tourSize; j++)
                {
                    Individual testInd = popul[(int)(rand.NextDouble() * PopulSize)];
                    if (bestInd.Fitness > testInd.Fitness)
                    {
                        bestInd = testInd;
                    }
                }
                selPopul.Add(bestInd.Clone());
            }
            
            return selPopul;
        }

        public static List<Individual> CrossBlx(List<Individual> selPopul, int populSize, float xRate, Random rand)
        {
            List<Individual> newPopul = new List<Individual>();
            // The number of pairs needed to reach populSize, rounded up: 5 gives 3 pairs and 6
            // children, and the extra child is removed at the end. populSize must be at least 2,
            // because the second parent is redrawn until its index differs.
            int maxWhile = (populSize + 1) / 2;
            int indSize = selPopul[0].Genes.Count;

            for (int counter = 0; counter < maxWhile; counter++)
            {
                int idx1 = (int)(rand.NextDouble() * populSize);
                int idx2;
                Individual mommy = selPopul[idx1];
                do
                {
                    idx2 = (int)(rand.NextDouble() * populSize);
                } while (idx2 == idx1);

                Individual daddy = selPopul[idx2];
                Individual child1 = mommy.Clone();
                Individual child2 = daddy.Clone();

                if (xRate > rand.NextDouble())
                {
                    // When both parents are the same object, the children stay plain copies.
                    if (mommy != daddy)
                    {
                        // BLX-0.5: parents 2 and 4 span 2, which is widened by 1 on each side to
                        // [1, 5), and each child draws each gene independently from that range.
                        float alpha = 0.5f;
                        for (int i = 0; i < indSize; i++)
                        {
                            float tmin = Math.Min(mommy.Genes[i], daddy.Genes[i]);
                            float tmax = Math.Max(mommy.Genes[i], daddy.Genes[i]);
                            float trange = tmax - tmin;

                            tmin = tmin - trange * alpha;
                            tmax = tmax + trange * alpha;
                            trange = tmax - tmin;

                            child1.Genes[i] = (float)(rand.NextDouble() * trange + tmin);
                            child2.Genes[i] = (float)(rand.NextDouble() * trange + tmin);
                        }
                    }
                }
                newPopul.Add(child1);
                newPopul.Add(child2);
            }
            if (newPopul.Count > populSize) newPopul.RemoveAt(newPopul.Count - 1);
            return newPopul;
        }
        
        public static void Mutate(List<Individual> popul, EAParameters parameters)
        {
            foreach (Individual ind in popul)
            {
                Mutate(ind, parameters);
            }
        }
        
        /// <summary>
        /// Each gene mutates with probability MRate by up to ±10% of its own value, so 5 lands in
        /// [4.5, 5.5) and a zero gene never changes.
        /// </summary>
        public static void Mutate(Individual ind, EAParameters parameters)
        {
        	int indSize = ind.Genes.Count;
            for (int i = 0; i < indSize; i++)
            {
            	if (parameters.MRate <= parameters.RNG.NextDouble())
                    continue;
                float val = 0.1f * ind.Genes[i];
                ind.Genes[i] += (float)((2.0 * parameters.RNG.NextDouble() - 1.0) * val);
            }
        }
    }
}
