// Small working replacement for the MXF object model that MXFExportHelper fills (no registry serves
// it), in the namespaces of the helper's using lines: geometry, item lists, and the frame model.
// Only the members that the helper calls, plus what a caller needs to read the result.
using System;
using System.Collections.Generic;
using MiTekEA.Geometry;
using MiTekEA.MXF.Utility;

namespace MiTekEA.Geometry
{
    public class Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public Point2d(Point2d point) : this(point.X, point.Y) { }
        public double X { get; }
        public double Y { get; }
    }

    public class Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class TransformationMatrix
    {
        public TransformationMatrix(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
            ZAxis = zAxis;
        }
        public Point3d Origin { get; }
        public Vector3d XAxis { get; }
        public Vector3d YAxis { get; }
        public Vector3d ZAxis { get; }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);

        /// <summary>Turns this vector into the matrix's axes, in place. A vector is a direction, so
        /// the matrix's origin is not added.</summary>
        public void TransformBy(TransformationMatrix matrix)
        {
            Vector3d v = this;
            X = matrix.XAxis.X * v.X + matrix.YAxis.X * v.Y + matrix.ZAxis.X * v.Z;
            Y = matrix.XAxis.Y * v.X + matrix.YAxis.Y * v.Y + matrix.ZAxis.Y * v.Z;
            Z = matrix.XAxis.Z * v.X + matrix.YAxis.Z * v.Y + matrix.ZAxis.Z * v.Z;
        }
    }
}

namespace MiTekEA.MXF.Utility
{
    public class ItemList<T> : List<T>
    {
        /// <summary>Makes a new item, adds it to the list and returns it.</summary>
        public T CreateItem()
        {
            T item = Activator.CreateInstance<T>();
            Add(item);
            return item;
        }

        public void AddItem(T item) => Add(item);
    }
}

namespace MiTekEA.MXF
{
    public static class MXFEnums
    {
        public enum WoodMemberType { Fillet, Plate }
    }

    public class Document { }

    public class Position
    {
        public Position(Document document) { Document = document; }
        public Document Document { get; }
        public Point3d Origin { get; set; }
        public Point3d XAxis { get; set; }
        public Point3d YAxis { get; set; }
        public Point3d ZAxis { get; set; }
    }

    public class BuildingFrame
    {
        public Position PositionRef { get; set; }
    }

    public class Frame
    {
        public ItemList<Part> Parts { get; } = new ItemList<Part>();
    }

    public class Part
    {
        public string Name { get; set; }
        public int Ply { get; set; }
        public ItemList<WoodMember> WoodMembers { get; } = new ItemList<WoodMember>();
    }

    public class WoodMember
    {
        public string Name { get; set; }
        public float OverallThickness { get; set; }
        public float OverallLength { get; set; }
        public int Ply { get; set; }
        public MXFEnums.WoodMemberType MemberType { get; set; }
        public bool Structural { get; set; }
        public FrontFace FrontFace { get; } = new FrontFace();
        public TimberSection TimberSection { get; private set; }

        /// <summary>Makes the member's timber section and keeps it on the member.</summary>
        public TimberSection CreateNewTimberSection() => TimberSection = new TimberSection();
    }

    public class TimberSection
    {
        public string Grade { get; set; }
        public string Species { get; set; }
        public string Material { get; set; }
        public float Height { get; set; }
        public float Thickness { get; set; }
    }

    public class FrontFace
    {
        public ItemList<Point2d> Polygon { get; } = new ItemList<Point2d>();
        public int LowerStart { get; set; }
        public int LowerEnd { get; set; }
        public int UpperStart { get; set; }
        public int UpperEnd { get; set; }
        public float Z { get; set; }
    }
}
