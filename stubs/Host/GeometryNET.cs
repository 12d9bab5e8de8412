// Stand-in for the CAD host's Bentley.GeometryNET: the points, vectors, segments and curves that
// thinelement calls, written from its callers and doing the real geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.GeometryNET
{
    public struct DPoint3d : IEquatable<DPoint3d>
    {
        public double X;
        public double Y;
        public double Z;

        public DPoint3d(double x, double y) : this(x, y, 0) { }

        internal DPoint3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>This point moved by fraction times the vector.</summary>
        internal DPoint3d Plus(DVector3d vector, double fraction)
        {
            return new DPoint3d(X + fraction * vector.X, Y + fraction * vector.Y, Z + fraction * vector.Z);
        }

        public bool Equals(DPoint3d other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object other)
        {
            return other is DPoint3d && Equals((DPoint3d)other);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 961);
        }

        /// <summary>The drawing's text for a point or a vector: x,y,z.</summary>
        internal static string Text(double x, double y, double z)
        {
            return FormattableString.Invariant($"{x},{y},{z}");
        }
    }

    public struct DVector3d
    {
        public double X;
        public double Y;
        public double Z;

        /// <summary>The vector from one point to another.</summary>
        public DVector3d(DPoint3d from, DPoint3d to) : this(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }

        internal DVector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Magnitude
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public double MagnitudeXY
        {
            get { return Math.Sqrt(X * X + Y * Y); }
        }

        public DVector3d Rotate90CCWXY()
        {
            return new DVector3d(-Y, X, Z);
        }

        public DVector3d Rotate90CWXY()
        {
            return new DVector3d(Y, -X, Z);
        }

        /// <summary>Scales all three components to the length; a zero vector stays as it is.</summary>
        public bool TryScaleToLengthInPlace(double length)
        {
            double magnitude = Magnitude;
            if (magnitude == 0) return false;
            X *= length / magnitude;
            Y *= length / magnitude;
            Z *= length / magnitude;
            return true;
        }
    }

    public struct DSegment3d
    {
        public DSegment3d(DPoint3d start, DPoint3d end) : this()
        {
            StartPoint = start;
            EndPoint = end;
        }

        public DPoint3d StartPoint { get; set; }
        public DPoint3d EndPoint { get; set; }

        /// <summary>Start + fraction (end - start), for any fraction, below 0 and above 1 too.</summary>
        public DPoint3d PointAtFraction(double fraction)
        {
            return StartPoint.Plus(new DVector3d(StartPoint, EndPoint), fraction);
        }

        /// <summary>
        /// Where the two unbounded lines cross in XY, as a fraction and a point on each; false when
        /// they are parallel.
        /// </summary>
        public static bool IntersectXY(DSegment3d a, DSegment3d b, out double fractionA, out DPoint3d pointA, out double fractionB, out DPoint3d pointB)
        {
            DVector3d alongA = new DVector3d(a.StartPoint, a.EndPoint);
            DVector3d alongB = new DVector3d(b.StartPoint, b.EndPoint);
            DVector3d between = new DVector3d(a.StartPoint, b.StartPoint);
            double cross = alongA.X * alongB.Y - alongA.Y * alongB.X;
            fractionA = fractionB = 0;
            pointA = a.StartPoint;
            pointB = b.StartPoint;
            if (cross == 0) return false;
            fractionA = (between.X * alongB.Y - between.Y * alongB.X) / cross;
            fractionB = (between.X * alongA.Y - between.Y * alongA.X) / cross;
            pointA = a.PointAtFraction(fractionA);
            pointB = b.PointAtFraction(fractionB);
            return true;
        }
    }

    public class FacetOptions
    {
        /// <summary>Largest distance of a stroked chord from its curve; 0 sets no bound.</summary>
        public double ChordTolerance { get; set; }

        public void SetDefaults()
        {
            ChordTolerance = 0;
        }

        /// <summary>The curve options are all the options this stand-in has.</summary>
        public void SetCurveDefaultsDefaults()
        {
            SetDefaults();
        }
    }

    /// <summary>A path of curve primitives, in order.</summary>
    public class CurveVector : IEnumerable<CurvePrimitive>
    {
        private readonly List<CurvePrimitive> primitives;

        internal CurveVector(IEnumerable<CurvePrimitive> primitives)
        {
            this.primitives = primitives.ToList();
        }

        public int Count
        {
            get { return primitives.Count; }
        }

        /// <summary>A new path with each primitive stroked into a line string.</summary>
        public CurveVector Stroke(FacetOptions options)
        {
            return new CurveVector(primitives.Select(primitive => new LineString(primitive.Stroke(options), false)));
        }

        public IEnumerator<CurvePrimitive> GetEnumerator()
        {
            return primitives.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class CurvePrimitive
    {
        /// <summary>For a line string: the list cleared and filled with its points, true.</summary>
        public virtual bool TryGetLineString(List<DPoint3d> points)
        {
            return false;
        }

        /// <summary>Points on the curve, first and last included.</summary>
        internal abstract List<DPoint3d> Stroke(FacetOptions options);

        /// <summary>The geometry in the drawing's text.</summary>
        internal abstract string Text();
    }

    /// <summary>A line segment (two points) or a line string.</summary>
    internal sealed class LineString : CurvePrimitive
    {
        private readonly DPoint3d[] points;
        private readonly bool segment;

        internal LineString(IEnumerable<DPoint3d> points, bool segment)
        {
            this.points = points.ToArray();
            this.segment = segment;
        }

        public override bool TryGetLineString(List<DPoint3d> points)
        {
            if (segment) return false;
            points.Clear();
            points.AddRange(this.points);
            return true;
        }

        internal override List<DPoint3d> Stroke(FacetOptions options)
        {
            return points.ToList();
        }

        internal override string Text()
        {
            return string.Join(" ", points.Select(p => DPoint3d.Text(p.X, p.Y, p.Z)));
        }
    }
}
