/*
 * Describes one image file with fixed settings, saves the description beside it and prints its
 * statistics. The single description is wrapped in a one-item list because both Save and
 * GetDetailedStatsStrings are given lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxviDor.Molecules.Image;

namespace DescribeImage
{
    /// <summary>
    /// Describes the image file named on the command line, saves the description next to it and
    /// prints the description's statistics.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Any other argument count, none included, prints the usage line and exits with code
            // 2; success returns 0.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: DescribeImage.exe IMAGE_FILE");
                return 2;
            }
            var props = new ImageDescriptionProperties
            {
                UseLocalColor = true,
                UseLocalBrightness = true,
                UseLocalBrightnessVariance = true,
                UseLocalBrightnessEntropy = true,
                UseLocalEdgeOrientation = true,
                UseVectorQuantization = true,
                MaxQuantizationVectorsCount = 25,
                PointDetectorName = ImageAnalysis.LOG_EXTREMA,
                MaxImageDimension = 256,
                Radius = 2
            };
            var description = SparseImageDescription.CreateFromFile(args[0], props);
            var descriptions = new List<SparseImageDescription> { description };

            // ChangeExtension replaces only the last extension, so "cat.jpg" becomes
            // "cat.description.txt" in the same folder.
            string output = Path.ChangeExtension(args[0], ".description.txt");
            ImageDescriptionElements.Save(descriptions, output);
            Console.WriteLine("Description written to " + output);

            // Each statistics row is an array of fields, joined with tabs into one output line.
            foreach (string[] line in ImageDescriptionElements.GetDetailedStatsStrings(descriptions))
                Console.WriteLine(String.Join("\t", line));
            return 0;
        }
    }
}
