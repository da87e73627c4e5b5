/*
 * Holds a 256-entry frequency array sized by Const.GRAYLEVELS_COUNT, counts and rates for weak,
 * medium and strong edges, and a mean brightness, all exposed through plain read-write properties
 * with no validation or derived values.
 */
namespace IxviDor.Molecules.Image.Struct
{
    public class EdgeInfo
    {
        private int[] edgeFreq = new int[Const.GRAYLEVELS_COUNT];
        private int weakEdgeCount = 0;
        private int mediumEdgeCount = 0;
        private int strongEdgeCount = 0;
        private float meanBrightness = 0;
        private float weakEdgeRate = 0;
        private float mediumEdgeRate = 0;
        private float strongEdgeRate = 0;

        public float MeanBrightness { get { return meanBrightness; } set { meanBrightness = value; } }
        /// <summary>
        /// The setter replaces the array reference, so the stored array may have any length, unlike
        /// the default one, which starts as all zeros.
        /// </summary>
        public int[] EdgeFreq { get { return edgeFreq; } set { edgeFreq = value; } }
        public int WeakEdgeCount { get { return weakEdgeCount; } set { weakEdgeCount = value; } }
        public int MediumEdgeCount { get { return mediumEdgeCount; } set { mediumEdgeCount = value; } }
        public int StrongEdgeCount { get { return strongEdgeCount; } set { strongEdgeCount = value; } }
        public float WeakEdgeRate { get { return weakEdgeRate; } set { weakEdgeRate = value; } }
        public float MediumEdgeRate { get { return mediumEdgeRate; } set { mediumEdgeRate = value; } }
        public float StrongEdgeRate { get { return strongEdgeRate; } set { strongEdgeRate = value; } }
    }
}
