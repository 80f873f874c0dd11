// Stand-in for devDept.Geometry.Point3D of the Eyeshot CAD library, which can't be had here.
// Only the members that CM2Util calls.
namespace devDept.Geometry
{
    public class Point3D
    {
        public double X;
        public double Y;
        public double Z;

        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Point3D operator +(Point3D a, Point3D b) { return new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }

        public static Point3D operator -(Point3D a, Point3D b) { return new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }

        public static Point3D operator *(Point3D a, double s) { return new Point3D(a.X * s, a.Y * s, a.Z * s); }
    }
}
