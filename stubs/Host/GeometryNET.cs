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

        internal double Dot(DVector3d other)
        {
            return X * other.X + Y * other.Y + Z * other.Z;
        }

        /// <summary>The angle in radians between this vector and the other; 0 where one is zero.</summary>
        internal double AngleTo(DVector3d other)
        {
            DVector3d cross = new DVector3d(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
            return Math.Atan2(cross.Magnitude, Dot(other));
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

        /// <summary>Largest angle in radians that one step of a stroked curve turns through.</summary>
        internal double AngleTolerance;

        public void SetDefaults()
        {
            ChordTolerance = 0;
            AngleTolerance = Math.PI / 8;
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

        /// <summary>
        /// Points at equal steps of u from 0 to 1, in as many steps as both bounds need: no chord
        /// farther from the curve than the chord tolerance (over a step h a chord is at most
        /// bend h^2/8 from the curve, bend bounding the length of the second derivative in u), and
        /// no step turning through more than the angle tolerance of the curve's whole turn.
        /// </summary>
        internal static List<DPoint3d> Stroke(Func<double, DPoint3d> pointAt, double bend, double turn, FacetOptions options)
        {
            int steps = 1;
            if (options.ChordTolerance > 0) steps = Math.Max(steps, (int)Math.Ceiling(Math.Sqrt(bend / (8 * options.ChordTolerance))));
            if (options.AngleTolerance > 0) steps = Math.Max(steps, (int)Math.Ceiling(turn / options.AngleTolerance));
            return Enumerable.Range(0, steps + 1).Select(i => pointAt((double)i / steps)).ToList();
        }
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

    /// <summary>
    /// An arc or an ellipse: center + vector0 cos a + vector90 sin a, for a from start through
    /// sweep, in degrees.
    /// </summary>
    internal sealed class Arc : CurvePrimitive
    {
        private readonly DPoint3d center;
        private readonly DVector3d vector0, vector90;
        private readonly double start, sweep;

        internal Arc(DPoint3d center, DVector3d vector0, DVector3d vector90, double start, double sweep)
        {
            this.center = center;
            this.vector0 = vector0;
            this.vector90 = vector90;
            this.start = start;
            this.sweep = sweep;
        }

        private DPoint3d PointAt(double degrees)
        {
            double angle = degrees / 180 * Math.PI;
            return center.Plus(vector0, Math.Cos(angle)).Plus(vector90, Math.Sin(angle));
        }

        internal override List<DPoint3d> Stroke(FacetOptions options)
        {
            // The second derivative in u is sweep^2 (vector0 cos a + vector90 sin a), at most
            // sweep^2 times the largest semi-axis.
            double a = vector0.Dot(vector0), b = vector90.Dot(vector90), c = vector0.Dot(vector90);
            double semiAxis = Math.Sqrt((a + b) / 2 + Math.Sqrt((a - b) * (a - b) / 4 + c * c));
            double turn = Math.Abs(sweep) / 180 * Math.PI;
            return Stroke(u => PointAt(start + sweep * u), turn * turn * semiAxis, turn, options);
        }

        internal override string Text()
        {
            return string.Join(" ", DPoint3d.Text(center.X, center.Y, center.Z), DPoint3d.Text(vector0.X, vector0.Y, vector0.Z),
                DPoint3d.Text(vector90.X, vector90.Y, vector90.Z), FormattableString.Invariant($"{start},{sweep}"));
        }
    }

    /// <summary>
    /// A B-spline curve given by its poles: order 4, or the number of poles where there are fewer,
    /// with clamped uniform knots from 0 to 1.
    /// </summary>
    internal sealed class Bspline : CurvePrimitive
    {
        private readonly DPoint3d[] poles;
        private readonly int order;
        private readonly double[] knots;

        internal Bspline(DPoint3d[] poles)
        {
            this.poles = poles;
            order = Math.Min(4, poles.Length);
            int spans = poles.Length - order + 1;
            knots = Enumerable.Range(1 - order, poles.Length + order).Select(i => Math.Min(Math.Max(i, 0), spans) / (double)spans).ToArray();
        }

        /// <summary>de Boor's evaluation.</summary>
        private DPoint3d PointAt(double u)
        {
            int span = order - 1;
            while (span < poles.Length - 1 && u >= knots[span + 1]) span++;
            DPoint3d[] points = new DPoint3d[order];
            Array.Copy(poles, span - order + 1, points, 0, order);
            for (int r = 1; r < order; r++)
            {
                for (int j = order - 1; j >= r; j--)
                {
                    int i = j + span - order + 1;
                    double alpha = (u - knots[i]) / (knots[i + order - r] - knots[i]);
                    points[j] = points[j - 1].Plus(new DVector3d(points[j - 1], points[j]), alpha);
                }
            }
            return points[order - 1];
        }

        internal override List<DPoint3d> Stroke(FacetOptions options)
        {
            // The poles of the second derivative bound its length; the control polygon's turn
            // bounds the curve's.
            double bend = 0, turn = 0;
            for (int i = 0; i + 2 < poles.Length; i++)
            {
                DVector3d leg = new DVector3d(poles[i], poles[i + 1]), next = new DVector3d(poles[i + 1], poles[i + 2]);
                double first = (order - 1) / (knots[i + order] - knots[i + 1]), second = (order - 1) / (knots[i + order + 1] - knots[i + 2]);
                DVector3d change = new DVector3d(second * next.X - first * leg.X, second * next.Y - first * leg.Y, second * next.Z - first * leg.Z);
                bend = Math.Max(bend, change.Magnitude * (order - 2) / (knots[i + order] - knots[i + 2]));
                turn += leg.AngleTo(next);
            }
            return Stroke(PointAt, bend, turn, options);
        }

        internal override string Text()
        {
            return new LineString(poles, false).Text();
        }
    }
}
