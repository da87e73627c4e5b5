/*
 * Two plain holder classes that pair an image, either as a bitmap or as a description, with its
 * class information.
 */
namespace IxviDor.Molecules.Image.Algorithms
{
    public class ImageClassificaionPair
    {
        public System.Drawing.Bitmap image;
        public Atomics.ClassInfo classInfo;
    }
    public class ImageDescriptionPair
    {
        public Deprecated.BasicImageDescription image;
        public Atomics.ClassInfo classInfo;
    }
}
