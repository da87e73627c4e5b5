using System;
using System.Collections.Generic;
using IxviDor.Atomics;
using System.Drawing;
using IxviDor.Molecules.MachineLearning;
using System.IO;

namespace IxviDor.Molecules.Image
{
    /// <summary>
    /// Compact description holding feature vectors (one per selected pixel, or map prototypes when
    /// quantized), a header naming the columns, the image name, and the final training error. The
    /// error is NaN when not quantized.
    /// </summary>
    [Serializable()]
    public class SparseImageDescription
    {
        #region private List<float[]> o;
        private List<float[]> o;

        public List<float[]> PixelProperties
        {
            get { return o; }
            set { o = value; }
        }
        #endregion
        #region private string p;
        private string p;

        public string FeaturesHeader
        {
            get { return p; }
            set { p = value; }
        }
        #endregion
        #region private string q;
        private string q;

        public string ImageName
        {
            get { return q; }
            set { q = value; }
        }
        #endregion
        #region private float s;
        private float s;

        public float QuantizationError
        {
            get { return s; }
            set { s = value; }
        }
        #endregion

        #region CTors
        /// <summary>
        /// Stores the given list and strings by reference.
        /// </summary>
        public SparseImageDescription(List<float[]> props, string header, string name)
        {
            this.PixelProperties = props;
            this.FeaturesHeader = header;
            this.ImageName = name;
        }
        #endregion
        #region Static CTors
        /// <summary>
        /// Creates sparse image description from an image file.
        /// </summary>
        /// <param name="file">Image file containing bitmap.</param>
        /// <param name="props">Description properties.</param>
        /// <returns>Sparse image description.</returns>
        public static SparseImageDescription CreateFromFile(string file, ImageDescriptionProperties props)
        {
            LogWriter log = LogWriter.Instance();
            log.Enabled = false;
            log.WriteLine("Creating description for:\t" + file);
            // The bitmap is released on return, so the file is not held open.
            using (Bitmap img = new Bitmap(file))
            {
                List<Point> selected;
                ImageDescription iDescr = ImageDescription.CreateFromBitmap(img, props, out selected);
                iDescr.ImageName = file;
                if (selected.Count > 0)
                    return CreateFromImageDescription(iDescr, props, selected);
                else
                {
                    // Uses the same reduce-only limit as CreateFromBitmap, so the size matches the
                    // entry tables.
                    Size sz = props.MaxImageDimension > 0 ? StructMath.ResizeReduceOnly(img.Size, props.MaxImageDimension) : img.Size;
                    return CreateFromImageDescription(iDescr, props, sz);
                }
            }
        }
        /// <summary>
        /// Creates sparse image description from a non-sparse (complete) one.
        /// </summary>
        /// <param name="iDescr">Image description that needs '?-coding'.</param>
        /// <param name="props">Description properties.</param>
        /// <returns>Sparse image description.</returns>
        public static SparseImageDescription CreateFromImageDescription(ImageDescription iDescr, ImageDescriptionProperties props, 
            List<Point> pts)
        {
            LogWriter log = LogWriter.Instance();
            log.Enabled = false;
            SparseImageDescription res;

            if (props.UseVectorQuantization)
            {
                string header;
                KohonenMap kMap = new KohonenMap();
                // The map is square with side floor(sqrt(max)), so a maximum of 50 gives 7x7 = 49
                // prototypes and never more than the maximum. A maximum below 1 gives a 0x0 map.
                int vectorsPerDimension = (int)Math.Sqrt(props.MaxQuantizationVectorsCount);
                kMap.Dimensions = new Size(vectorsPerDimension, vectorsPerDimension);
                kMap.TrainingData = iDescr.ConvertToPixelProperties(pts, out header);

                log.WriteLine("TrainBatch");
                kMap.TrainBatch(100, false);

                List<float[]> kMapRes = kMap.GetResultingWeights();

                log.WriteLine("new SparseImageDescription");
                res = new SparseImageDescription(kMapRes, header, iDescr.ImageName);
                // The error after the final training pass is the last element of TrainingError. An
                // empty list would throw here.
                res.QuantizationError = kMap.TrainingError[kMap.TrainingError.Count - 1];
            }
            else
            {
                string header;
                List<float[]> props1 = iDescr.ConvertToPixelProperties(pts, out header);
                log.WriteLine("new SparseImageDescription");
                res = new SparseImageDescription(props1, header, iDescr.ImageName);
                // NaN marks an unquantized description. Test it with float.IsNaN, because NaN
                // never compares equal to itself.
                res.QuantizationError = float.NaN;
            }
            return res;
        }
        /// <summary>
        /// Creates sparse image description from a non-sparse (complete) one.
        /// </summary>
        /// <param name="iDescr">Image description that needs '?-coding'.</param>
        /// <param name="props">Description properties.</param>
        /// <returns>Sparse image description.</returns>
        public static SparseImageDescription CreateFromImageDescription(ImageDescription iDescr, ImageDescriptionProperties props, Size argSize)
        {
            LogWriter log = LogWriter.Instance();
            log.Enabled = false;
            // The size comes from the first entry's table, with columns as width and rows as
            // height. An empty Entries list throws ArgumentOutOfRangeException.
            Size sz = new Size(iDescr.Entries[0].Values.GetLength(1), iDescr.Entries[0].Values.GetLength(0));
            SparseImageDescription res;

            if (props.UseVectorQuantization)
            {
                string header;
                KohonenMap kMap = new KohonenMap();
                int vectorsPerDimension = (int)Math.Sqrt(props.MaxQuantizationVectorsCount);
                kMap.Dimensions = new Size(vectorsPerDimension, vectorsPerDimension);
                kMap.TrainingData = iDescr.ConvertToPixelProperties(sz, out header);

                log.WriteLine("TrainBatch");
                kMap.TrainBatch(100, false);

                List<float[]> kMapRes = kMap.GetResultingWeights();

                log.WriteLine("new SparseImageDescription");
                res = new SparseImageDescription(kMapRes, header, iDescr.ImageName);
                res.QuantizationError = kMap.TrainingError[kMap.TrainingError.Count - 1];
            }
            else
            {
                string header;
                List<float[]> props1 = iDescr.ConvertToPixelProperties(sz, out header);
                log.WriteLine("new SparseImageDescription");
                res = new SparseImageDescription(props1, header, iDescr.ImageName);
                res.QuantizationError = float.NaN;
            }
            return res;
        }
        #endregion
        #region public void Write(StreamWriter writer, bool writeHeader)
        /// <summary>
        /// Writes description to the stream in low-level data format,
        /// easy to parse with MATLAB. Data description is following:
        /// * 1st row - image file name.
        /// * 2nd row (optional) - features header.
        /// * After that, each row contains tab-separated properties of a single
        ///   pixel property vector.
        /// </summary>
        /// <param name="writer">StreamWriter object.</param>
        /// <param name="writeHeader">Features header will be written after the image name if true.</param>
        public void Write(StreamWriter writer, bool writeHeader)
        {
            // String concatenation formats floats with the current culture, so the decimal
            // separator may be a comma. A null header writes an empty line.
            writer.WriteLine(ImageName);
            if (writeHeader) writer.WriteLine(FeaturesHeader);
            foreach (float[] vals in PixelProperties)
            {
                // A zero-length vector throws IndexOutOfRangeException here.
                string str = "" + vals[0];
                for (int i = 1; i < vals.Length; i++)
                {
                    str += "\t" + vals[i];
                }
                writer.WriteLine(str);
            }
        }
        #endregion
    }
}
