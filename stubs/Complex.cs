// Stand-in for Math.NET Iridium's MathNet.Numerics.Complex (Iridium is not served): only the
// members that ImageFilter.GaborFilter calls.
namespace MathNet.Numerics
{
    /// <summary>
    /// A complex number with settable real and imaginary parts.
    /// </summary>
    public struct Complex
    {
        public double Real { get; set; }

        public double Imag { get; set; }
    }
}
