/*
 * Convolves a 2D float table with a kernel by scattering each cell's weighted value onto its
 * neighbours, giving a result the same size as the table.
 */
namespace IxviDor.Performance
{
    public class ImageMaths
    {
        public static float[,] Convolve(float[,] table, float[,] kernel)
        {
            int kr = kernel.GetLength(0);
            int kc = kernel.GetLength(1);

            var result = new float[table.GetLength(0), table.GetLength(1)];

            for (int j = 0; j < table.GetLength(0); j++)
                for (int i = 0; i < table.GetLength(1); i++)
                {
                    // A 3-wide kernel gives radius 1 and offsets -1..1, while a 4-wide kernel also
                    // gives radius 1 but offsets -1..2.
                    int radiusr = (kr - 1) / 2;
                    int radiusc = (kc - 1) / 2;

                    for (int g = 0; g < kr; g++)
                        for (int f = 0; f < kc; f++)
                        {
                            int j2 = j + (-radiusr + g);
                            int i2 = i + (-radiusc + f);

                            // Contributions landing outside the table are dropped, so edge cells
                            // sum fewer terms.
                            if (j2 >= 0 && j2 < table.GetLength(0) && i2 >= 0 && i2 < table.GetLength(1))
                                result[j2, i2] += table[j, i] * kernel[g, f];
                        }
                }

            return result;
        }
    }
}
