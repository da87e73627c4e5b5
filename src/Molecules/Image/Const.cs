using System;

namespace IxviDor.Molecules.Image
{
    /// <summary>
    /// Constant values
    /// </summary>
    public class Const
    {
        public Const()
        { }

        public const float CONTRAST_FACTOR_MIN = -100.0f;
        public const float CONTRAST_FACTOR_MAX = +100.0f;
        public const int GRAYLEVELS_COUNT = 256;
        public const int GRAYLEVEL_MAX = 255;
        public const int GRAYLEVEL_MIN = 0;
        /// <summary>
        /// This equals ln(256), the entropy when all 256 gray levels are equally likely.
        /// </summary>
        public const float MAX_GRAYSCALE_ENTROPY = 5.545177f;
        /// <summary>
        /// Red weighting coefficient when using with RGB color mode
        /// </summary>
        public const float GRAYSCALE_R_COEFF = 0.2126710f;
        /// <summary>
        /// Green weighting coefficient when using with RGB color mode
        /// </summary>
        public const float GRAYSCALE_G_COEFF = 0.7151600f;
        /// <summary>
        /// Blue weighting coefficient when using with RGB color mode
        /// </summary>
        public const float GRAYSCALE_B_COEFF = 0.0721690f;
        /// <summary>
        /// This scales a percentage to a 0..1 fraction, so 100 becomes 1.0.
        /// </summary>
        public const float BRIGHTNESS_RATE = (1.0f / 100.0f); //0.01f
        public static readonly float BRIGHTNESS_RATE_SQRT = (float)Math.Sqrt(BRIGHTNESS_RATE);
        /// <summary>
        /// This value is 0.01 multiplied by e.
        /// </summary>
        public static readonly float BRIGHTNESS_RATE_EXPMUL = 0.027182817f;
        public static readonly float BRIGHTNESS_RATE_EXP = (float)Math.Exp(BRIGHTNESS_RATE);
        public const float NOISE_RATE_MIN = 0.0f;
        public const float NOISE_RATE_MAX = 100.0f;
        public const int RADIUS_MIN = 1;

        /// <summary>
        /// The extensions are upper case without dots, so comparisons need the same normalisation.
        /// The array is mutable and is shared through ImageExtensions.
        /// </summary>
        public static readonly String[] IMG_EXTENSIONS = { 
            "BMP", "JPG", "JPEG", "GIF", "TIF", "TIFF"
        };
        /// <summary>
        /// File dialog filter for loading an image
        /// </summary>
        public const String IMAGE_FILE_FILTER = "Image Files(*.BMP;*.TIFF;*.JPG;*.GIF)|*.BMP;*.TIFF;*.JPG;*.GIF|All files (*.*)|*.*";

        /// <summary>
        /// File dialog filter for saving an image
        /// </summary>
        public const String SAVE_IMAGE_FILE_FILTER = "*.BMP|*.BMP|*.TIFF|*.TIFF|*.JPG|*.JPG|*.GIF|*.GIF";

        /// <summary>
        /// File system folder separator
        /// </summary>
        public const String FOLDERS_SEPARATOR = "\\";

        public static string[] ImageExtensions { get { return IMG_EXTENSIONS; } }
    }
}
