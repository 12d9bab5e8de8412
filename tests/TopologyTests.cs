/*
 * Xunit tests pin Topology's XY geometry helpers to worked coordinates: point-in-polygon by ray
 * crossings, line and area offsets, Douglas-Peucker thinning, complex shape building and the cross
 * product. Points turns flat x,y pairs into points with Z zero, and AssertPoints compares whole
 * sequences coordinate by coordinate. The Douglas-Peucker test sets UorPerMaster on the active
 * model, and its expectations assume that value is 1000.
 */
using System.Collections.Generic;
using System.Linq;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using thinelement;
using Xunit;

namespace Tests
{
    public class TopologyTests
    {
        private static List<DPoint3d> Points(params double[] xy)
        {
            // Integer halving drops an odd trailing value, so Points(1,2,3) gives the single point
            // (1,2,0).
            return Enumerable.Range(0, xy.Length / 2).Select(i => new DPoint3d(xy[2 * i], xy[2 * i + 1])).ToList();
        }

        private static void AssertPoints(IEnumerable<DPoint3d> expected, IEnumerable<DPoint3d> actual)
        {
            // Only the actual coordinates are rounded to 9 places, so expected values must be
            // exact; count and order must match too.
            Assert.Equal(expected.Select(p => new[] { p.X, p.Y, p.Z }), actual.Select(p => new[] { p.X, p.Y, p.Z }).Select(c => c.Select(v => System.Math.Round(v, 9)).ToArray()));
        }

        [Fact]
        public void IsInsidePolygonXYCountsCrossingsOfAConcavePolygon()
        {
            List<DPoint3d> u = Points(0, 0, 30, 0, 30, 30, 20, 30, 20, 10, 10, 10, 10, 30, 0, 30);
            Assert.True(Topology.IsInsidePolygonXY(new DPoint3d(5, 5), u));
            Assert.False(Topology.IsInsidePolygonXY(new DPoint3d(40, 5), u));
            // (15,20) lies in the notch between the arms (x 10 to 20, y above 10), so it is
            // outside although it is within the bounding box.
            Assert.False(Topology.IsInsidePolygonXY(new DPoint3d(15, 20), u));
            // A vertex on the ray: the diamond's boundary crosses the ray at (20,10) and touches it at (10,0).
            List<DPoint3d> diamond = Points(10, 0, 20, 10, 10, 20, 0, 10);
            Assert.True(Topology.IsInsidePolygonXY(new DPoint3d(5, 10), diamond));
            Assert.False(Topology.IsInsidePolygonXY(new DPoint3d(5, 0), diamond));
        }

        [Fact]
        public void OffsetBoundaryLineXYExtendsAStraightLineByTheOffsetInXY()
        {
            // The worked example of its comment: (3,0,4) with offset 2 gives an XY part of 2.
            List<DPoint3d> line = new List<DPoint3d> { new DPoint3d(0, 0), new DPoint3d { X = 3, Z = 4 } };
            AssertPoints(Points(-2, 2, 5, 2, 5, -2, -2, -2), Topology.OffsetBoundaryLineXY(line, 2));
        }

        [Fact]
        public void OffsetBoundaryLineXYMitresACornerOnBothSides()
        {
            // Traced: the left side runs from -1,1 through the inner mitre 9,1 to 9,11, then the
            // right side returns through 11,11 and the outer mitre 11,-1 to -1,-1.
            AssertPoints(Points(-1, 1, 9, 1, 9, 11, 11, 11, 11, -1, -1, -1), Topology.OffsetBoundaryLineXY(Points(0, 0, 10, 0, 10, 10), 1));
        }

        [Fact]
        public void OffsetBoundaryAreaXYOffsetsOutsideWhicheverTheWinding()
        {
            AssertPoints(Points(-1, -1, 11, -1, 11, 11, -1, 11), Topology.OffsetBoundaryAreaXY(Points(0, 0, 10, 0, 10, 10, 0, 10), 1));
            // The clockwise input keeps its winding, and each corner still moves outward by 1 in X
            // and in Y.
            AssertPoints(Points(-1, -1, -1, 11, 11, 11, 11, -1), Topology.OffsetBoundaryAreaXY(Points(0, 0, 0, 10, 10, 10, 10, 0), 1));
        }

        [Fact]
        public void DouglasPeuckerXYTakesTheToleranceInMasterUnits()
        {
            Session.Instance.GetActiveDgnModel().UorPerMaster = 1000;
            // 0.01 master units are 10 UORs: 11 from the chord is kept, 1.5 is dropped.
            AssertPoints(Points(0, 0, 1000, 11, 3000, 0), Topology.DouglasPeuckerXY(Points(0, 0, 1000, 11, 2000, 4, 3000, 0), 0.01));
            List<DPoint3d> three = Points(0, 0, 1000, 500, 2000, 0);
            // 1000 master units are 1,000,000 UORs, far more than the middle point's 500, yet the
            // test expects the same list object back.
            Assert.Same(three, Topology.DouglasPeuckerXY(three, 1000));
        }

        [Fact]
        public void CreateComplexShapeHasOneComponentPerSideTheClosingSideIncluded()
        {
            Assert.Equal("Complex Shape | 0 0 0 0 | 0,0,0 10,0,0 ; 10,0,0 10,10,0 ; 10,10,0 0,0,0", Topology.CreateComplexShape(Points(0, 0, 10, 0, 10, 10).ToArray()).Text());
        }

        [Fact]
        public void VectorMultiplicationIsTheCrossProduct()
        {
            DVector3d product = Topology.VectorMultiplication(new DVector3d { X = 1, Y = 2, Z = 3 }, new DVector3d { X = 4, Y = 5, Z = 6 });
            // (2*6-3*5, 3*4-1*6, 1*5-2*4) = (-3, 6, -3).
            Assert.Equal(new[] { -3.0, 6, -3 }, new[] { product.X, product.Y, product.Z });
        }
    }
}
