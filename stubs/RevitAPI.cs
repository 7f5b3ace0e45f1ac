// Plain stand-in for the Revit API (namespace Autodesk.Revit.DB). Revit is the host program and is
// not rebuilt: these are only the types and members that MXFExportHelper calls, plus what a caller
// needs to build their input. Each member holds or computes what it is given.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ operator *(XYZ point, double scale) => new XYZ(point.X * scale, point.Y * scale, point.Z * scale);
    }

    public class Transform
    {
        public XYZ Origin { get; set; } = new XYZ();
        public XYZ BasisX { get; set; } = new XYZ(1, 0, 0);
        public XYZ BasisY { get; set; } = new XYZ(0, 1, 0);
        public XYZ BasisZ { get; set; } = new XYZ(0, 0, 1);

        public XYZ OfPoint(XYZ p) =>
            new XYZ(Origin.X + BasisX.X * p.X + BasisY.X * p.Y + BasisZ.X * p.Z,
                    Origin.Y + BasisX.Y * p.X + BasisY.Y * p.Y + BasisZ.Y * p.Z,
                    Origin.Z + BasisX.Z * p.X + BasisY.Z * p.Y + BasisZ.Z * p.Z);
    }

    public class BoundingBoxXYZ
    {
        public Transform Transform { get; set; } = new Transform();
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class ElementId
    {
        public ElementId(int value) { IntegerValue = value; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public static bool operator ==(ElementId a, ElementId b) => a?.IntegerValue == b?.IntegerValue;
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public override bool Equals(object obj) => obj is ElementId other && other == this;
        public override int GetHashCode() => IntegerValue;
    }

    public class Element
    {
        private readonly Dictionary<BuiltInParameter, Parameter> parameters = new Dictionary<BuiltInParameter, Parameter>();
        public string Name { get; set; }
        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameters.TryGetValue(parameterId, out Parameter parameter) ? parameter : null;
        public void SetParameter(BuiltInParameter parameterId, Parameter parameter) => parameters[parameterId] = parameter;
    }

    public class Material : Element { }

    public class FamilySymbol : Element { }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; set; } = new FamilySymbol();
        public Transform Transform { get; set; } = new Transform();
        public Transform GetTransform() => Transform;
    }

    public class Document
    {
        private readonly List<Element> elements = new List<Element>();

        /// <summary>Holds the element and hands out its id, counted from 1.</summary>
        public ElementId AddElement(Element element)
        {
            elements.Add(element);
            return new ElementId(elements.Count);
        }

        public Element GetElement(ElementId id) =>
            id.IntegerValue >= 1 && id.IntegerValue <= elements.Count ? elements[id.IntegerValue - 1] : null;
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum BuiltInParameter { WINDOW_WIDTH, WINDOW_HEIGHT, FAMILY_ROUGH_WIDTH_PARAM, FAMILY_ROUGH_HEIGHT_PARAM }

    public class Parameter
    {
        private readonly object value;
        public Parameter(int value) { this.value = value; StorageType = StorageType.Integer; }
        public Parameter(double value) { this.value = value; StorageType = StorageType.Double; }
        public Parameter(string value) { this.value = value; StorageType = StorageType.String; }
        public StorageType StorageType { get; }
        public int AsInteger() => value is int i ? i : 0;
        public double AsDouble() => value is double d ? d : 0;
    }

    public class GeometryObject { }

    public class GeometryElement : IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;
        public GeometryElement(params GeometryObject[] objects) { this.objects = objects.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Face
    {
        public ElementId MaterialElementId { get; set; }
    }

    public class FaceArray
    {
        private readonly Face[] faces;
        public FaceArray(Face[] faces) { this.faces = faces; }
        public bool IsEmpty => faces.Length == 0;
        public Face this[int index] => faces[index];
    }

    public class EdgeArray
    {
        public EdgeArray(int size) { Size = size; }
        public int Size { get; }
        public bool IsEmpty => Size == 0;
    }

    /// <summary>An axis-aligned box solid, from its min and max corners in feet. A box that is flat
    /// along any axis has no faces and no edges; otherwise its six faces carry the material id.</summary>
    public class Solid : GeometryObject
    {
        private readonly XYZ min;
        private readonly XYZ max;
        private readonly ElementId materialId;

        public Solid(XYZ min, XYZ max, ElementId materialId)
        {
            this.min = min;
            this.max = max;
            this.materialId = materialId;
        }

        private bool IsFlat => min.X == max.X || min.Y == max.Y || min.Z == max.Z;

        public double SurfaceArea
        {
            get
            {
                double dx = max.X - min.X, dy = max.Y - min.Y, dz = max.Z - min.Z;
                return 2 * (dx * dy + dy * dz + dz * dx);
            }
        }

        public FaceArray Faces =>
            new FaceArray(Enumerable.Range(0, IsFlat ? 0 : 6).Select(i => new Face { MaterialElementId = materialId }).ToArray());

        public EdgeArray Edges => new EdgeArray(IsFlat ? 0 : 12);

        /// <summary>
        /// This stub gives Min and Max in model coordinates with an identity Transform. Revit gives
        /// a box's Min and Max in the coordinates of its Transform, which for Solid.GetBoundingBox
        /// need not be the identity.
        /// </summary>
        public BoundingBoxXYZ GetBoundingBox() => new BoundingBoxXYZ { Min = min, Max = max };

        /// <summary>The box that holds this one's eight corners mapped through the transform.</summary>
        internal Solid MappedBy(Transform transform)
        {
            List<XYZ> corners = new List<XYZ>();
            foreach (double x in new[] { min.X, max.X })
                foreach (double y in new[] { min.Y, max.Y })
                    foreach (double z in new[] { min.Z, max.Z })
                        corners.Add(transform.OfPoint(new XYZ(x, y, z)));
            // Revit's instance geometry is the solid itself transformed. This stub instead returns
            // the axis-aligned box around the mapped corners, which is the same solid only when
            // the transform keeps the box's faces axis-aligned, as 90° turns about Z do.
            return new Solid(new XYZ(corners.Min(c => c.X), corners.Min(c => c.Y), corners.Min(c => c.Z)),
                             new XYZ(corners.Max(c => c.X), corners.Max(c => c.Y), corners.Max(c => c.Z)),
                             materialId);
        }
    }

    public class GeometryInstance : GeometryObject
    {
        public Transform Transform { get; set; } = new Transform();
        public GeometryElement SymbolGeometry { get; set; } = new GeometryElement();

        /// <summary>The symbol geometry with each solid mapped into the instance's position.</summary>
        public GeometryElement GetInstanceGeometry() =>
            new GeometryElement(SymbolGeometry.Select(o => o is Solid solid ? solid.MappedBy(Transform) : o).ToArray());
    }
}
