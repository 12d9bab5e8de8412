using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace thinelement
{
    public class Action
    {
        /// <summary>
        /// The session's active model at each use, so Uor and element creation follow a change of
        /// active model.
        /// </summary>
        public static DgnModel model { get { return Session.Instance.GetActiveDgnModel(); } }

        public static double Uor()
        {
            ModelInfo modelInfo = model.GetModelInfo();
            return modelInfo.UorPerMaster;
        }

        public static void Selection(double toleranceMU)
        {
            // Tolerance is turned into UORs here; for example 0.01 master units at 1000 UOR per
            // master gives 10 UORs.
            double tol = toleranceMU * Uor();

            ElementAgenda elemAgenda = new ElementAgenda();
            Bentley.DgnPlatformNET.SelectionSetManager.BuildAgenda(ref elemAgenda);
            if (elemAgenda.IsEmpty)
            {
                MessageBox.Show("Select elements to thin");
                return;
            }

            uint nCount = elemAgenda.GetCount();
            for (uint i = 0; i < nCount; i++)
            {
                Element elem = elemAgenda.GetEntry(i);
                Action.Thin(elem, tol);
            }

            // The selection is cleared after thinning, since the original elements are deleted
            // from the model.
            Bentley.DgnPlatformNET.SelectionSetManager.EmptyAll();
            Bentley.MstnPlatformNET.Session.Instance.Keyin("update view extended");

        }

        public static void Thin(Element element, double tolerance)
        {
            ElementType type = CheckElement(element);
            if (type == ElementType.Other) return;

            List<DPoint3d> vertexList = GetVertices(element, tolerance); //Перевод в вершины
            // The tolerance is divided back to master units for the simplification, while
            // GetVertices received it in UORs for stroking.
            List<DPoint3d> list = Topology.DouglasPeuckerXY(vertexList, tolerance / Uor()); //Прореживание
            CreateElement(list, element); //Создание элемента из точек
        }

        public enum ElementType //Тип элемента
        {
            Line = 1, //Line
            LineString = 2, //Line String
            ComplexChain = 3, //Complex Chain
            Shape = 4, //Shape
            ComplexShape = 5, //Complex Shape
            Arc = 6, //Discontinuous Arc, Discontinuous Elliptic Arc
            Ellipse = 7, //Closed Ellipse
            BSpline = 8, //BSpline Curve
            Other = 9, //Any other element
        }

        /// <summary>
        /// Matches on the platform's display type name, so these strings must match it exactly,
        /// including the casing of "Bspline Curve".
        /// </summary>
        public static ElementType CheckElement(Element element) //Проверка, какой тип у элемента, и выбор соответствующего варианта
        {
            ElementType type;
            switch (element.TypeName)
            {
                case "Line":
                    type = ElementType.Line;
                    break;

                case "Line String":
                    type = ElementType.LineString;
                    break;

                case "Complex Chain":
                    type = ElementType.ComplexChain;
                    break;

                case "Shape":
                    type = ElementType.Shape;
                    break;

                case "Complex Shape":
                    type = ElementType.ComplexShape;
                    break;

                case "Arc":
                    type = ElementType.Arc;
                    break;

                case "Ellipse":
                    type = ElementType.Ellipse;
                    break;

                case "Bspline Curve":
                    type = ElementType.BSpline;
                    break;

                default:
                    type = ElementType.Other;
                    break;
            }
            return type;
        }

        public static List<DPoint3d> GetVertices(Element element, double tolerance)
        //Получение вершин
        // Источник: https://communities.bentley.com/products/bentley_api/w/programming-with-microstation/47376/querying-vertices-of-an-element-from-a-cell
        {
            CurveVector curveVector = CurvePathQuery.ElementToCurveVector(element); //Каждый элемент переводит в массив кривых

            // The chord tolerance in UORs bounds how far stroked chords may depart from arcs,
            // ellipses and B-splines, so curves become point lists before thinning.
            FacetOptions options = new FacetOptions();
            options.SetCurveDefaultsDefaults();
            options.SetDefaults();
            options.ChordTolerance = tolerance;

            CurveVector strokedCurveVector = curveVector.Stroke(options); //Переводит кривые в набор примитивов

            List<DPoint3d> points = new List<DPoint3d>();
            List<DPoint3d> pointsPerLine = new List<DPoint3d>(); //Нужно для добавления к points конкретного кол-ва точек
            foreach (CurvePrimitive curvePrimitive in strokedCurveVector) //Поиск вершин
            {
                // Each primitive's points are written into the shared buffer and then appended; a
                // primitive that is not a line string adds nothing of its own.
                curvePrimitive.TryGetLineString(pointsPerLine); //Переводит кривую в массив из точек, в переменную pointsPerLine
                points.AddRange(pointsPerLine);
            }
            // Only a point equal to the one before it is dropped, so the joint shared by
            // consecutive primitives appears once, while a vertex that is visited again, such as
            // a closed element's closing point, stays.
            return points.Where((point, k) => k == 0 || !point.Equals(points[k - 1])).ToList(); //Удаление дублирующихся точек и перевод в массив
        }

        public static void ShowDialog(string unparsed)
        {
            if (!FormIsOpened())
            {
                GUI gui = new GUI();
                gui.Name = "MS_ThinElement";
                gui.AttachAsTopLevelForm(ThinElement.MyAddin, true);
                gui.Show();
            }
        }

        public static bool FormIsOpened() //Проверка, открыта ли форма
        {
            foreach (Form openForm in Application.OpenForms)
            {
                if (openForm.Name == "MS_ThinElement") return true;
            }
            return false;
        }

        /// <summary>
        /// Copies level, colour, weight and line style onto the new element, and removes the
        /// original only once the new one is built.
        /// </summary>
        public static void CreateElement(List<DPoint3d> vertList, Element element)
        {
            ElementType type = CheckElement(element);
            ElementPropertiesGetter elemProps = new ElementPropertiesGetter(element); //Получение свойств элемента
            ElementPropertiesSetter setter = new ElementPropertiesSetter(); //Установка свойств элементу
            setter.SetLevel(elemProps.Level);
            setter.SetColor(elemProps.Color);
            setter.SetWeight(elemProps.Weight);
            setter.SetLinestyle(elemProps.LineStyleId, elemProps.LineStyle);


            // Open elements with 3 to 5000 points become one line string; lists of 2 or fewer
            // points match no branch, and the original is left unchanged.
            if ((type == ElementType.Arc || type == ElementType.BSpline || type == ElementType.ComplexChain || type == ElementType.Line || type == ElementType.LineString) && vertList.Count <= 5000 && vertList.Count>2) //Незамкнутые элементы <5000 вершин
            {
                DPoint3d[] points = new DPoint3d[vertList.Count];
                for (int j = 0; j < vertList.Count; j++)
                {
                    points[j] = vertList[j];
                }
                LineStringElement lineStringElement = new LineStringElement(Action.model, null, points);

                setter.Apply(lineStringElement);

                // The original is deleted before the replacement is added, so each selected
                // element is swapped for exactly one new one.
                element.DeleteFromModel();

                lineStringElement.AddToModel();
                return;
            }

            // Above 5000 points the list is cut into 5000-point line strings plus one remainder,
            // each starting at the point where the one before ends, for example 16000 points
            // become 5000+5000+5000+1003.
            if ((type == ElementType.Arc || type == ElementType.BSpline || type == ElementType.ComplexChain || type == ElementType.Line || type == ElementType.LineString) && vertList.Count > 5000)
            //Для элементов с >5000 вершинами делается составной элемент (Line String 5000+5000+5000+1003)
            //Нужно, т.к. в Micro Station нельзя создать элемент с таким кол-вом вершин
            {
                ComplexStringElement complexStringElement = new ComplexStringElement(Action.model, null);
                // Consecutive chunks share their joint point, so chunk j starts at index 4999*j.
                int n = (vertList.Count - 1) / 4999;
                for (int j = 0; j < n; j++)
                {
                    DPoint3d[] points = new DPoint3d[5000];
                    for (int i = 0; i < 5000; i++)
                    {
                        points[i] = vertList[i + 4999 * j];
                    }
                    LineStringElement lineStringElement = new LineStringElement(Action.model, null, points);
                    complexStringElement.AddComponentElement(lineStringElement);
                }
                // The remainder starts at the last chunk's end; it is added only where it holds a
                // segment, that is, two points or more.
                DPoint3d[] remainder = new DPoint3d[vertList.Count - 4999 * n];
                for (int j = 0; j < vertList.Count - 4999 * n; j++)
                {
                    remainder[j] = vertList[j + 4999 * n];
                }
                if (remainder.Length > 1)
                {
                    LineStringElement remainderElement = new LineStringElement(Action.model, null, remainder);
                    complexStringElement.AddComponentElement(remainderElement);
                }
                setter.Apply(complexStringElement);

                element.DeleteFromModel();

                complexStringElement.AddToModel();
                return;
            }


            // Closed types with 3 to 4999 vertices, listed with their closing point, become a single
            // shape; Ellipse is classified yet falls into no branch here, so it is never replaced.
            if ((type == ElementType.Shape || type == ElementType.ComplexShape) && vertList.Count <= 5000 && vertList.Count > 3) //Залитые элементы <5000 вершин
            {
                DPoint3d[] points = new DPoint3d[vertList.Count];
                for (int j = 0; j < vertList.Count; j++)
                {
                    points[j] = vertList[j];
                }
                ShapeElement shapeElement = new ShapeElement(Action.model, null, points);

                setter.Apply(shapeElement);

                element.DeleteFromModel();

                shapeElement.AddToModel();
                return;
            }

            // Large closed results are assembled from 5000-point line strings the same way as open
            // ones, but inside a complex shape; the list ends at its closing point, so the last
            // component ends where the first begins.
            if ((type == ElementType.Shape || type == ElementType.ComplexShape) && vertList.Count > 5000) //Залитые элементы >5000 вершин
            {
                ComplexShapeElement complexShapeElement = new ComplexShapeElement(Action.model, null);
                int n = (vertList.Count - 1) / 4999;
                for (int j = 0; j < n; j++)
                {
                    DPoint3d[] points = new DPoint3d[5000];
                    for (int i = 0; i < 5000; i++)
                    {
                        points[i] = vertList[i + 4999 * j];
                    }
                    LineStringElement lineStringElement = new LineStringElement(Action.model, null, points);
                    complexShapeElement.AddComponentElement(lineStringElement);
                }
                DPoint3d[] remainder = new DPoint3d[vertList.Count - 4999 * n];
                for (int j = 0; j < vertList.Count - 4999 * n; j++)
                {
                    remainder[j] = vertList[j + 4999 * n];
                }
                if (remainder.Length > 1)
                {
                    LineStringElement remainderElement = new LineStringElement(Action.model, null, remainder);
                    complexShapeElement.AddComponentElement(remainderElement);
                }

                setter.Apply(complexShapeElement);

                element.DeleteFromModel();

                complexShapeElement.AddToModel();
                return;
            }

        }
    }

}
