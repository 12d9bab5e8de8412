// Stand-in for the CAD host's Bentley.DgnPlatformNET: the drawing's model and elements, the
// selection and the element properties that thinelement calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace Bentley.DgnPlatformNET
{
    public class DgnFile
    {
    }

    public class DgnModel
    {
        internal readonly List<Element> Elements = new List<Element>();
        internal double UorPerMaster = 1;

        public ModelInfo GetModelInfo()
        {
            return new ModelInfo(UorPerMaster);
        }
    }

    public class ModelInfo
    {
        internal ModelInfo(double uorPerMaster)
        {
            UorPerMaster = uorPerMaster;
        }

        /// <summary>Units of resolution, the elements' coordinates, per master unit.</summary>
        public double UorPerMaster { get; private set; }
    }

    public class ElementAgenda
    {
        internal readonly List<Element> Entries = new List<Element>();

        public bool IsEmpty
        {
            get { return Entries.Count == 0; }
        }

        public uint GetCount()
        {
            return (uint)Entries.Count;
        }

        public Element GetEntry(uint index)
        {
            return Entries[(int)index];
        }
    }

    public static class SelectionSetManager
    {
        internal static readonly List<Element> Selection = new List<Element>();

        /// <summary>Fills the agenda with the selected elements.</summary>
        public static void BuildAgenda(ref ElementAgenda agenda)
        {
            agenda.Entries.Clear();
            agenda.Entries.AddRange(Selection);
        }

        public static void EmptyAll()
        {
            Selection.Clear();
        }
    }

    public static class CurvePathQuery
    {
        /// <summary>The element's geometry; a complex element's is its components' in order.</summary>
        public static CurveVector ElementToCurveVector(Element element)
        {
            return new CurveVector(element.Geometry);
        }
    }

    public class ElementPropertiesGetter
    {
        private readonly Element element;

        public ElementPropertiesGetter(Element element)
        {
            this.element = element;
        }

        public int Level { get { return element.Level; } }
        public int Color { get { return element.Color; } }
        public int Weight { get { return element.Weight; } }
        public int LineStyleId { get { return element.LineStyleId; } }
        public object LineStyle { get { return element.LineStyle; } }
    }

    /// <summary>Collects properties, then writes those that were set onto an element.</summary>
    public class ElementPropertiesSetter
    {
        private int? level, color, weight, lineStyleId;
        private object lineStyle;

        public void SetLevel(int level) { this.level = level; }
        public void SetColor(int color) { this.color = color; }
        public void SetWeight(int weight) { this.weight = weight; }

        public void SetLinestyle(int lineStyleId, object lineStyle)
        {
            this.lineStyleId = lineStyleId;
            this.lineStyle = lineStyle;
        }

        public void Apply(Element element)
        {
            element.Level = level ?? element.Level;
            element.Color = color ?? element.Color;
            element.Weight = weight ?? element.Weight;
            if (lineStyleId.HasValue)
            {
                element.LineStyleId = lineStyleId.Value;
                element.LineStyle = lineStyle;
            }
        }
    }
}

namespace Bentley.DgnPlatformNET.Elements
{
    /// <summary>
    /// An element of the model: its type name, its geometry as curve primitives and its
    /// properties. The template of the constructors below is not used: thinelement passes null.
    /// </summary>
    public class Element : IDisposable
    {
        private readonly DgnModel model;
        internal readonly List<CurvePrimitive> Geometry;
        internal int Level, Color, Weight, LineStyleId;
        internal object LineStyle;

        internal Element(DgnModel model, string typeName, params CurvePrimitive[] geometry)
        {
            this.model = model;
            TypeName = typeName;
            Geometry = geometry.ToList();
        }

        public string TypeName { get; private set; }

        public void AddToModel()
        {
            model.Elements.Add(this);
        }

        public void DeleteFromModel()
        {
            model.Elements.Remove(this);
        }

        public void Dispose()
        {
        }

        /// <summary>The element as a line of the drawing.</summary>
        internal string Text()
        {
            return $"{TypeName} | {Level} {Color} {Weight} {LineStyleId} | {string.Join(" ; ", Geometry.Select(primitive => primitive.Text()))}";
        }
    }

    public class LineElement : Element
    {
        public LineElement(DgnModel model, Element template, DSegment3d segment)
            : base(model, "Line", new LineString(new[] { segment.StartPoint, segment.EndPoint }, true)) { }
    }

    public class LineStringElement : Element
    {
        public LineStringElement(DgnModel model, Element template, DPoint3d[] points)
            : base(model, "Line String", new LineString(points, false)) { }
    }

    public class ShapeElement : Element
    {
        /// <summary>A shape is closed back to its first point.</summary>
        public ShapeElement(DgnModel model, Element template, DPoint3d[] points)
            : base(model, "Shape", new LineString(points.Last().Equals(points[0]) ? points : points.Concat(new[] { points[0] }), false)) { }
    }

    public class ComplexStringElement : Element
    {
        public ComplexStringElement(DgnModel model, Element template) : base(model, "Complex Chain") { }

        /// <summary>Takes a copy of the component's geometry.</summary>
        public void AddComponentElement(Element component)
        {
            Geometry.AddRange(component.Geometry);
        }
    }

    public class ComplexShapeElement : Element
    {
        public ComplexShapeElement(DgnModel model, Element template) : base(model, "Complex Shape") { }

        /// <summary>Takes a copy of the component's geometry.</summary>
        public void AddComponentElement(Element component)
        {
            Geometry.AddRange(component.Geometry);
        }
    }
}
