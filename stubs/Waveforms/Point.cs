// Stand-in for System.Windows.Point from WPF's WindowsBase, which net10.0 on this platform lacks.
namespace System.Windows
{
    /// <summary>An x/y pair.</summary>
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
