/*
 * Holds one named image feature, either as a single number in Value or as a float grid in Values
 * indexed [row, column]. The pixel-table builders read the grid when it is present and fall back
 * to Value otherwise.
 */
using System;
using System.Drawing;

namespace IxviDor.Molecules.Image
{
    /// <summary>
    /// Contains the description of an image point.
    /// </summary>
    [Serializable()]
    public class DescriptionEntry
    {
        private string name;
        private float value;
        private float[,] values;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public float Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public float[,] Values
        {
            get { return values; }
            set { values = value; }
        }
        
        public DescriptionEntry()
        {
            Name = "";
        }
        
        public DescriptionEntry(string name, Size size)
        {
            Name = name;
            // A size of 1x1 or smaller leaves Values null, so the entry carries only its Value.
            if (size.Height > 1 || size.Width > 1)
            {
                Values = new float[size.Height, size.Width];
            }
        }
    }
}
