/*
 * Geometry helpers for MicroStation work in the XY plane. They test whether a point lies inside a
 * polygon by counting ray crossings, and turn an open polyline into a closed outline at a fixed
 * distance. They push a closed polygon's vertices outward, thin a vertex list with
 * Douglas–Peucker, and build a closed complex shape from vertices. OffsetBoundaryAreaXY calls
 * IsInsidePolygonXY at every vertex to decide which way the offset corner must lie.
 * DouglasPeuckerXY converts its tolerance through UorInMU and hands the work to a recursive helper
 * that measures with PerpLenghtXY. UorInMU and CreateComplexShape read the active model at the
 * moment they are called, so results depend on which model is active then.
 */
using System.Collections.Generic;
using Bentley.GeometryNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;

namespace thinelement
{
    public static class Topology
    {
        /// <summary>
        /// The file is read once, when the class is first used. The model is the session's active
        /// model at each use, so every element created below belongs to the model active then.
        /// </summary>
        private static DgnFile file = Session.Instance.GetActiveDgnFile();
        private static DgnModel model { get { return Session.Instance.GetActiveDgnModel(); } }

        /// <summary>
        /// Even-odd ray test: a horizontal ray runs from the point toward +X, and the point is
        /// inside when the ray crosses the boundary an odd number of times. Vertices are taken in
        /// order, and the side from the last vertex back to the first is added, so the list need
        /// not repeat its first vertex. An empty list throws when indexing Count - 1, and Z is
        /// ignored. Example: square (0,0),(10,0),(10,10),(0,10) and point (5,5): only the side at x
        /// = 10 lies ahead on the ray, so the count is 1 and the result is true.
        /// </summary>
        public static bool IsInsidePolygonXY(DPoint3d point, List<DPoint3d> polygonVertices)
        {
            bool result = false;

            // The far end is long.MaxValue converted to double at the point's own Y, so the
            // segment acts as a ray and frac < 1 holds for any crossing at ordinary coordinates.
            DPoint3d PoligonDPoint = new DPoint3d(long.MaxValue, point.Y);                  //segment that's final point is best of the worst case poligon bounding box 
            DSegment3d pointsSegment = new DSegment3d(point, PoligonDPoint);                //segment from given point to the "abroad" point
            DSegment3d polygonSegment = new DSegment3d();
            bool exists = false;
            DPoint3d pointOfInterceptionToPoint, poidOfIntersectionForside;
            double frac, fracOfIntersectionForside;
            int numberOfIntersections = 0;

            // Covers sides i to i+1 up to the second-to-last vertex; the closing side is handled
            // after the loop.
            for (int i = 0; i < polygonVertices.Count - 1; i++)                              //checking for intersections one by one with all poligon sides
            {
                polygonSegment.StartPoint = polygonVertices[i];
                polygonSegment.EndPoint = polygonVertices[i + 1];
                // Only frac, the position along the ray, is checked. A side whose ends straddle
                // point.Y meets that horizontal line between its ends, so the Y test below already
                // places the crossing on the side.
                exists = DSegment3d.IntersectXY(pointsSegment, polygonSegment, out frac, out pointOfInterceptionToPoint, out fracOfIntersectionForside, out poidOfIntersectionForside);
                // A side is counted when it meets the ray beyond the point and has exactly one end
                // above the ray, so a vertex on the ray counts once where the boundary crosses it
                // and twice or not at all where the boundary only touches it.
                if (exists & frac > 0 & frac < 1 & (polygonSegment.StartPoint.Y > point.Y) != (polygonSegment.EndPoint.Y > point.Y))
                {
                    numberOfIntersections = numberOfIntersections + 1;
                    exists = false;
                }
            }                                                                               //checking the side between the poligons last and first vertex
            // If the list already repeats its first vertex, this closing side has zero length and
            // both ends share one Y, so the straddle test rejects it and the count is unchanged.
            polygonSegment.StartPoint = polygonVertices[polygonVertices.Count - 1];
            polygonSegment.EndPoint = polygonVertices[0];
            exists = DSegment3d.IntersectXY(pointsSegment, polygonSegment, out frac, out pointOfInterceptionToPoint, out fracOfIntersectionForside, out poidOfIntersectionForside);
            if (exists & frac > 0 & frac < 1 & (polygonSegment.StartPoint.Y > point.Y) != (polygonSegment.EndPoint.Y > point.Y))
            {
                numberOfIntersections = numberOfIntersections + 1;
                exists = false;
            }
            // With point (15,5) and the square above, the side at x = 10 lies behind the ray
            // start, so frac is not above 0, the count stays 0 and the result is false.
            if (numberOfIntersections % 2 != 0) result = true;                              //if point is inside, there will be an odd number of intersections


            return result;
        }
        /// <summary>
        /// Builds a closed outline around an open polyline, offset by offset on both sides, with
        /// square caps pushed offset past each end. Needs at least two vertices, and consecutive
        /// vertices must differ in XY, because each segment's XY length is a divisor. Example with
        /// offset 1 on (0,0),(10,0),(10,10): the start cap gives (-1,1) and (-1,-1), the inner
        /// corner is (9,1), and the end cap gives (9,11) and (11,11).
        /// </summary>
        public static DPoint3d[] OffsetBoundaryLineXY(List<DPoint3d> vertList, double offset)
        {
            int numverts = vertList.Count;
            // Twice the vertex count: indices 0 to n-1 hold the left side from start to end, and
            // indices n to 2n-1 hold the right side from end back to start, so walking the array
            // goes once around the line.
            DPoint3d[] offsetBoundaryLine = new DPoint3d[numverts * 2];

            DSegment3d segment1 = new DSegment3d();
            DSegment3d segment2 = new DSegment3d();
            DPoint3d smallSegP1 = new DPoint3d();
            DPoint3d smallSegP2 = new DPoint3d();
            DPoint3d smallSegP3 = new DPoint3d();
            DPoint3d smallSegP4 = new DPoint3d();
            DPoint3d bigSegP1 = new DPoint3d();
            DPoint3d bigSegP2 = new DPoint3d();
            DPoint3d bigSegP3 = new DPoint3d();
            DPoint3d bigSegP4 = new DPoint3d();
            double frac, fracO;
            DPoint3d pointOfInterceptionToPoint, poidOfIntersectionForside;
            DVector3d segmentOneVector = new DVector3d(vertList[0], vertList[1]);

            segment1 = new DSegment3d(vertList[0], vertList[1]);
            // A negative fraction extends the first segment backward. Dividing by the XY length
            // moves the point offset units in XY; a length of 10 with offset 1 gives fraction
            // -0.1, so (0,0) becomes (-1,0).
            DPoint3d proj = segment1.PointAtFraction(offset / segmentOneVector.MagnitudeXY * -1);   //projection
            DVector3d leftOffsetVertVector = segmentOneVector.Rotate90CCWXY();
            DVector3d rightOffsetVertVector = segmentOneVector.Rotate90CWXY();
            // The ratio Magnitude / MagnitudeXY is 1 for a segment with no change in Z, so the
            // perpendicular is then exactly offset long.
            leftOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);
            rightOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);

            // Only X and Y are written; Z stays at the array's default of 0.
            offsetBoundaryLine[0].X = proj.X + leftOffsetVertVector.X;
            offsetBoundaryLine[0].Y = proj.Y + leftOffsetVertVector.Y;
            offsetBoundaryLine[numverts * 2 - 1].X = proj.X + rightOffsetVertVector.X;
            offsetBoundaryLine[numverts * 2 - 1].Y = proj.Y + rightOffsetVertVector.Y;

            // Each interior vertex takes both adjacent segments. With two vertices the loop is
            // skipped, and the two caps fill all four slots.
            for (int i = 1; i < numverts - 1; i++)
            {
                segmentOneVector = new DVector3d(vertList[i - 1], vertList[i]);
                DVector3d segmentTwoVector = new DVector3d(vertList[i], vertList[i + 1]);
                leftOffsetVertVector = segmentOneVector.Rotate90CCWXY();
                rightOffsetVertVector = segmentOneVector.Rotate90CWXY();
                DVector3d leftOffsetVertVector2 = segmentTwoVector.Rotate90CCWXY();
                DVector3d rightOffsetVertVector2 = segmentTwoVector.Rotate90CWXY();
                leftOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);
                rightOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);
                leftOffsetVertVector2.TryScaleToLengthInPlace(offset * segmentTwoVector.Magnitude / segmentTwoVector.MagnitudeXY);
                rightOffsetVertVector2.TryScaleToLengthInPlace(offset * segmentTwoVector.Magnitude / segmentTwoVector.MagnitudeXY);

                // smallSeg points are the incoming and outgoing segments shifted to the left, and
                // bigSeg points are the same segments shifted to the right.
                smallSegP1.X = vertList[i - 1].X + leftOffsetVertVector.X;
                smallSegP1.Y = vertList[i - 1].Y + leftOffsetVertVector.Y;
                smallSegP2.X = vertList[i].X + leftOffsetVertVector.X;
                smallSegP2.Y = vertList[i].Y + leftOffsetVertVector.Y;
                smallSegP3.X = vertList[i].X + leftOffsetVertVector2.X;
                smallSegP3.Y = vertList[i].Y + leftOffsetVertVector2.Y;
                smallSegP4.X = vertList[i + 1].X + leftOffsetVertVector2.X;
                smallSegP4.Y = vertList[i + 1].Y + leftOffsetVertVector2.Y;

                bigSegP1.X = vertList[i - 1].X + rightOffsetVertVector.X;
                bigSegP1.Y = vertList[i - 1].Y + rightOffsetVertVector.Y;
                bigSegP2.X = vertList[i].X + rightOffsetVertVector.X;
                bigSegP2.Y = vertList[i].Y + rightOffsetVertVector.Y;
                bigSegP3.X = vertList[i].X + rightOffsetVertVector2.X;
                bigSegP3.Y = vertList[i].Y + rightOffsetVertVector2.Y;
                bigSegP4.X = vertList[i + 1].X + rightOffsetVertVector2.X;
                bigSegP4.Y = vertList[i + 1].Y + rightOffsetVertVector2.Y;

                segment1 = new DSegment3d(smallSegP1, smallSegP2);
                segment2 = new DSegment3d(smallSegP3, smallSegP4);

                // The corner is where the two shifted segments meet. In the example, y = 1 and x =
                // 9 meet at (9,1). If IntersectXY reports no crossing, as with collinear segments,
                // the vertex shifted by the incoming segment's normal is used.
                bool didTheyIntercept = DSegment3d.IntersectXY(segment1, segment2, out frac, out pointOfInterceptionToPoint, out fracO, out poidOfIntersectionForside);

                if (!didTheyIntercept) offsetBoundaryLine[i] = smallSegP2;
                else offsetBoundaryLine[i] = pointOfInterceptionToPoint;

                segment1 = new DSegment3d(bigSegP1, bigSegP2);
                segment2 = new DSegment3d(bigSegP3, bigSegP4);

                didTheyIntercept = DSegment3d.IntersectXY(segment1, segment2, out frac, out pointOfInterceptionToPoint, out fracO, out poidOfIntersectionForside);

                // The right-hand point for vertex i goes to 2n-1-i, mirroring the left side's
                // index i.
                if (!didTheyIntercept) offsetBoundaryLine[numverts * 2 - 1 - i] = bigSegP2;
                else offsetBoundaryLine[numverts * 2 - 1 - i] = pointOfInterceptionToPoint;

            }

            segmentOneVector = new DVector3d(vertList[numverts - 2], vertList[numverts - 1]);
            segment1 = new DSegment3d(vertList[numverts - 2], vertList[numverts - 1]);
            // A fraction above 1 extends the last segment forward by offset in XY, e.g. 1 + 1/10
            // turns (10,10) into (10,11).
            proj = segment1.PointAtFraction(1 + offset / segmentOneVector.MagnitudeXY);        //projection
            leftOffsetVertVector = segmentOneVector.Rotate90CCWXY();
            rightOffsetVertVector = segmentOneVector.Rotate90CWXY();
            leftOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);
            rightOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);

            // These two slots, n-1 and n, join the end of the left side to the start of the right
            // side.
            offsetBoundaryLine[numverts - 1].X = proj.X + leftOffsetVertVector.X;
            offsetBoundaryLine[numverts - 1].Y = proj.Y + leftOffsetVertVector.Y;
            offsetBoundaryLine[numverts].X = proj.X + rightOffsetVertVector.X;
            offsetBoundaryLine[numverts].Y = proj.Y + rightOffsetVertVector.Y;

            return offsetBoundaryLine;
        }
        /// <summary>
        /// Offsets a closed polygon outward by offset: one point per input vertex, in the same
        /// order, with no repeated closing point. Vertex i gets the crossing of the left-shifted
        /// incoming and outgoing sides, and the side from the last vertex to the first is included.
        /// A point that lands inside the polygon is reflected through its vertex, so the result
        /// falls outside for either winding. A list that repeats its first vertex makes a
        /// zero-length side and divides by zero.
        /// </summary>
        public static DPoint3d[] OffsetBoundaryAreaXY(List<DPoint3d> vertList, double offset)
        {
            int numverts = vertList.Count;
            DPoint3d[] offsetBoundaryArea = new DPoint3d[numverts];

            DSegment3d segment1 = new DSegment3d();
            DSegment3d segment2 = new DSegment3d();
            DPoint3d smallSegP1 = new DPoint3d();
            DPoint3d smallSegP2 = new DPoint3d();
            DPoint3d smallSegP3 = new DPoint3d();
            DPoint3d smallSegP4 = new DPoint3d();
            double frac, fracO;
            DPoint3d pointOfInterceptionToPoint, poidOfIntersectionForside;
            // Vertex 0's incoming side wraps around from the last vertex.
            DVector3d segmentOneVector = new DVector3d(vertList[numverts - 1], vertList[0]);
            DVector3d segmentTwoVector = new DVector3d(vertList[0], vertList[1]);
            DVector3d leftOffsetVertVector = segmentOneVector.Rotate90CCWXY();
            DVector3d leftOffsetVertVector2 = segmentTwoVector.Rotate90CCWXY();

            leftOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);
            leftOffsetVertVector2.TryScaleToLengthInPlace(offset * segmentTwoVector.Magnitude / segmentTwoVector.MagnitudeXY);

            smallSegP1.X = vertList[numverts - 1].X + leftOffsetVertVector.X;
            smallSegP1.Y = vertList[numverts - 1].Y + leftOffsetVertVector.Y;
            smallSegP2.X = vertList[0].X + leftOffsetVertVector.X;
            smallSegP2.Y = vertList[0].Y + leftOffsetVertVector.Y;
            smallSegP3.X = vertList[0].X + leftOffsetVertVector2.X;
            smallSegP3.Y = vertList[0].Y + leftOffsetVertVector2.Y;
            smallSegP4.X = vertList[1].X + leftOffsetVertVector2.X;
            smallSegP4.Y = vertList[1].Y + leftOffsetVertVector2.Y;

            segment1 = new DSegment3d(smallSegP1, smallSegP2);
            segment2 = new DSegment3d(smallSegP3, smallSegP4);

            bool didTheyIntercept = DSegment3d.IntersectXY(segment1, segment2, out frac, out pointOfInterceptionToPoint, out fracO, out poidOfIntersectionForside);

            if (!didTheyIntercept) offsetBoundaryArea[0] = smallSegP2;
            else offsetBoundaryArea[0] = pointOfInterceptionToPoint;

            // Two clockwise quarter turns negate the vector, which reflects the point through the
            // vertex. For the counter-clockwise square (0,0),(10,0),(10,10),(0,10) with offset 1,
            // the left shift at (0,0) gives (1,1), which is inside, so it becomes (-1,-1).
            if (IsInsidePolygonXY(offsetBoundaryArea[0], vertList))
            {
                segmentOneVector = new DVector3d(vertList[0], offsetBoundaryArea[0]);
                segmentOneVector = segmentOneVector.Rotate90CWXY();
                segmentOneVector = segmentOneVector.Rotate90CWXY();
                offsetBoundaryArea[0].X = segmentOneVector.X + vertList[0].X;
                offsetBoundaryArea[0].Y = segmentOneVector.Y + vertList[0].Y;
            }

            // Interior vertices repeat the same steps: shift both adjacent sides left, intersect
            // them, then reflect the point if it is inside.
            for (int i = 1; i < numverts - 1; i++)
            {
                segmentOneVector = new DVector3d(vertList[i - 1], vertList[i]);
                segmentTwoVector = new DVector3d(vertList[i], vertList[i + 1]);
                leftOffsetVertVector = segmentOneVector.Rotate90CCWXY();
                leftOffsetVertVector2 = segmentTwoVector.Rotate90CCWXY();
                leftOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);
                leftOffsetVertVector2.TryScaleToLengthInPlace(offset * segmentTwoVector.Magnitude / segmentTwoVector.MagnitudeXY);

                smallSegP1.X = vertList[i - 1].X + leftOffsetVertVector.X;
                smallSegP1.Y = vertList[i - 1].Y + leftOffsetVertVector.Y;
                smallSegP2.X = vertList[i].X + leftOffsetVertVector.X;
                smallSegP2.Y = vertList[i].Y + leftOffsetVertVector.Y;
                smallSegP3.X = vertList[i].X + leftOffsetVertVector2.X;
                smallSegP3.Y = vertList[i].Y + leftOffsetVertVector2.Y;
                smallSegP4.X = vertList[i + 1].X + leftOffsetVertVector2.X;
                smallSegP4.Y = vertList[i + 1].Y + leftOffsetVertVector2.Y;

                segment1 = new DSegment3d(smallSegP1, smallSegP2);
                segment2 = new DSegment3d(smallSegP3, smallSegP4);

                didTheyIntercept = DSegment3d.IntersectXY(segment1, segment2, out frac, out pointOfInterceptionToPoint, out fracO, out poidOfIntersectionForside);

                if (!didTheyIntercept) offsetBoundaryArea[i] = smallSegP2;
                else offsetBoundaryArea[i] = pointOfInterceptionToPoint;


                if (IsInsidePolygonXY(offsetBoundaryArea[i], vertList))
                {
                    segmentOneVector = new DVector3d(vertList[i], offsetBoundaryArea[i]);
                    segmentOneVector = segmentOneVector.Rotate90CWXY();
                    segmentOneVector = segmentOneVector.Rotate90CWXY();
                    offsetBoundaryArea[i].X = segmentOneVector.X + vertList[i].X;
                    offsetBoundaryArea[i].Y = segmentOneVector.Y + vertList[i].Y;
                }

            }

            // The last vertex's outgoing side wraps back to vertex 0.
            segmentOneVector = new DVector3d(vertList[numverts - 2], vertList[numverts - 1]);
            segmentTwoVector = new DVector3d(vertList[numverts - 1], vertList[0]);
            leftOffsetVertVector = segmentOneVector.Rotate90CCWXY();
            leftOffsetVertVector2 = segmentTwoVector.Rotate90CCWXY();
            leftOffsetVertVector.TryScaleToLengthInPlace(offset * segmentOneVector.Magnitude / segmentOneVector.MagnitudeXY);
            leftOffsetVertVector2.TryScaleToLengthInPlace(offset * segmentTwoVector.Magnitude / segmentTwoVector.MagnitudeXY);

            smallSegP1.X = vertList[numverts - 2].X + leftOffsetVertVector.X;
            smallSegP1.Y = vertList[numverts - 2].Y + leftOffsetVertVector.Y;
            smallSegP2.X = vertList[numverts - 1].X + leftOffsetVertVector.X;
            smallSegP2.Y = vertList[numverts - 1].Y + leftOffsetVertVector.Y;
            smallSegP3.X = vertList[numverts - 1].X + leftOffsetVertVector2.X;
            smallSegP3.Y = vertList[numverts - 1].Y + leftOffsetVertVector2.Y;
            smallSegP4.X = vertList[0].X + leftOffsetVertVector2.X;
            smallSegP4.Y = vertList[0].Y + leftOffsetVertVector2.Y;

            segment1 = new DSegment3d(smallSegP1, smallSegP2);
            segment2 = new DSegment3d(smallSegP3, smallSegP4);

            didTheyIntercept = DSegment3d.IntersectXY(segment1, segment2, out frac, out pointOfInterceptionToPoint, out fracO, out poidOfIntersectionForside);

            if (!didTheyIntercept) offsetBoundaryArea[numverts - 1] = smallSegP2;
            else offsetBoundaryArea[numverts - 1] = pointOfInterceptionToPoint;

            // The same inside test and reflection as for vertex 0 and the interior vertices.
            if (IsInsidePolygonXY(offsetBoundaryArea[numverts - 1], vertList))
            {
                segmentOneVector = new DVector3d(vertList[numverts - 1], offsetBoundaryArea[numverts - 1]);
                segmentOneVector = segmentOneVector.Rotate90CWXY();
                segmentOneVector = segmentOneVector.Rotate90CWXY();
                offsetBoundaryArea[numverts - 1].X = segmentOneVector.X + vertList[numverts - 1].X;
                offsetBoundaryArea[numverts - 1].Y = segmentOneVector.Y + vertList[numverts - 1].Y;
            }

            return offsetBoundaryArea;
        }
        /// <summary>
        /// Returns units of resolution per master unit for the active model. Element coordinates
        /// are in these units, so a master-unit length is multiplied by this value.
        /// </summary>
        public static double UorInMU()
        {
            var info = model.GetModelInfo();
            return info.UorPerMaster;
        }
        /// <summary>
        /// Thins a point list with Douglas–Peucker, dropping points whose XY distance to the kept
        /// chord is within tolerance, which is given in master units. A null list, or one with
        /// three or fewer points, is returned as the same instance. Otherwise a new list comes back
        /// in input order, always holding the first and last points.
        /// </summary>
        public static List<DPoint3d> DouglasPeuckerXY(List<DPoint3d> initialPoints, double tolerance)
        {
            if (initialPoints == null || initialPoints.Count <= 3)
            {
                return initialPoints;
            }
            // Converts master units to units of resolution, which are the units of the
            // coordinates; for example, 0.5 master units at 10000 units of resolution per master
            // unit becomes 5000.
            tolerance *= UorInMU();
            int firstPoint = 0;                     //fist point
            int lastPoint = initialPoints.Count - 1;  //last point
            List<int> pointIndexToKeep = new List<int>();
            pointIndexToKeep.Add(firstPoint);       //add first and last point, those will always be the original first and last
            pointIndexToKeep.Add(lastPoint);
            // For a closed list, whose last point equals the first, recursion runs against the
            // last distinct point, because a zero-length baseline cannot measure distance. The
            // original last index stays in the keep list, and the last distinct point, an end of
            // that baseline, is kept as well.
            while (initialPoints[firstPoint].Equals(initialPoints[lastPoint]))    //first and last point out of the way
            {
                //In the unusual situation that the first and last points are exactly the same
                --lastPoint;
            }
            // When the last distinct point was stepped back to, it is kept as well. If every point
            // equals the first, the loop above steps lastPoint below zero and the indexer throws
            // ArgumentOutOfRangeException.
            if (lastPoint < initialPoints.Count - 1) pointIndexToKeep.Add(lastPoint);

            // The recursion adds only indices strictly between its two ends, so no index is added
            // twice.
            DouglasPeucker(initialPoints, firstPoint, lastPoint, tolerance, ref pointIndexToKeep); //runs recursive method
            List<DPoint3d> returnPoints = new List<DPoint3d>();
            // Indices arrive in depth-first order, so sorting restores the input order of the
            // points.
            pointIndexToKeep.Sort();
            foreach (int index in pointIndexToKeep)
            {
                returnPoints.Add(initialPoints[index]);
            }
            return returnPoints;
        }

        /// <summary>
        /// Finds the point between firstPoint and lastPoint that lies farthest from the chord
        /// joining them. If it is beyond tolerance, the point is recorded and each half is
        /// processed the same way. A range with no interior points, such as adjacent indices, adds
        /// nothing.
        /// </summary>
        private static void DouglasPeucker(List<DPoint3d> points, int firstPoint, int lastPoint, double tolerance,
            ref List<int> pointIndexToKeep)
        {
            double maxDistance = 0;
            double forTesting;
            int indexFarthest = 0;

            for (int idx = firstPoint + 1; idx < lastPoint; idx++)
            {
                forTesting = PerpLenghtXY(points[firstPoint], points[lastPoint], points[idx]);
                // A strict comparison keeps the earliest of several equally distant points.
                if (forTesting > maxDistance)
                {
                    maxDistance = forTesting;
                    indexFarthest = idx;
                }
            }

            // A point exactly at tolerance is dropped.
            if (maxDistance > tolerance)
            {
                //The farthest point is outside the threshold, so keep that point,
                //and recurse on the two sides of the point that we're keeping.
                pointIndexToKeep.Add(indexFarthest);

                DouglasPeucker(points, firstPoint,
                    indexFarthest, tolerance, ref pointIndexToKeep);
                DouglasPeucker(points, indexFarthest,
                    lastPoint, tolerance, ref pointIndexToKeep);
            }
        }
        /// <summary>
        /// Perpendicular XY distance from c to the infinite line through a and b: the absolute 2D
        /// cross product divided by the length of ab. Example: a=(0,0), b=(10,0), c=(5,3) gives
        /// 30/10 = 3. When a and b share XY, this is 0/0, and the NaN result fails every
        /// greater-than test in DouglasPeucker.
        /// </summary>
        public static double PerpLenghtXY(DPoint3d a, DPoint3d b, DPoint3d c)
        {
            double numerator = System.Math.Abs((a.Y - b.Y) * (c.X) + (b.X - a.X) * (c.Y) + (a.X * b.Y - b.X * a.Y));
            double denominator = System.Math.Sqrt(System.Math.Pow((a.Y - b.Y), 2) + System.Math.Pow((b.X - a.X), 2));
            double distance = numerator / denominator;
            return distance;
        }

        // public method for creating complex shape elements within the model

        public static ComplexShapeElement CreateComplexShape(DPoint3d[] vertices)
        {
            // The shape is created for the active model at call time and is only built here; the
            // caller receives it and owns it.
            ComplexShapeElement chain = new ComplexShapeElement(model, null);
            DSegment3d line = new DSegment3d();

            // One line per consecutive pair of vertices, then a closing line from the last vertex
            // back to the first. An empty array skips the loop and then throws when indexing
            // Length - 1.
            for (int i = 0; i < vertices.Length - 1; ++i) //creating all the lines
            {
                line.StartPoint = vertices[i];
                line.EndPoint = vertices[i + 1];
                LineElement linearElem = new LineElement(model, null, line);
                chain.AddComponentElement(linearElem);
                linearElem.Dispose();
            }

            // Arrays from OffsetBoundaryLineXY and OffsetBoundaryAreaXY do not repeat their first
            // point, so this line closes them. A caller's array that already repeats it gets a
            // zero-length closing line.
            line.StartPoint = vertices[vertices.Length - 1]; //closing final line from last vertex to first vertex
            line.EndPoint = vertices[0];
            LineElement finalElem = new LineElement(model, null, line);
            chain.AddComponentElement(finalElem);
            finalElem.Dispose();

            return chain;
        }

        /// <summary>
        /// Cross product vector1 × vector2, perpendicular to both inputs. Example: (1,0,0) ×
        /// (0,1,0) gives (0,0,1); swapping the arguments gives (0,0,-1).
        /// </summary>
        public static DVector3d VectorMultiplication(DVector3d vector1, DVector3d vector2)
        {
            var vector3d = new DVector3d()
            {
                X = vector1.Y * vector2.Z - vector2.Y * vector1.Z,
                Y = vector1.Z * vector2.X - vector2.Z * vector1.X,
                Z = vector1.X * vector2.Y - vector2.X * vector1.Y
            };

            return vector3d;
        }
    }
}
