// Does the add-in command's part: builds a wall panel and a window with the Revit stand-in, then
// calls MXFExportHelper as the add-in would and prints what it made.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MiTekEA.Geometry;
using MiTekEA.MXF;
using MXFExport;

Autodesk.Revit.DB.Document document = new Autodesk.Revit.DB.Document();
ElementId spruce = document.AddElement(new Autodesk.Revit.DB.Material { Name = "Spruce-Pine-Fir" });

// The panel family: two studs (one with a material, one without), a bottom and a top plate, and a
// chip too small to count. Sizes in feet.
Solid[] studs =
{
    new Solid(new XYZ(0, 0, 0.125), new XYZ(0.125, 0.5, 7.875), spruce),
    new Solid(new XYZ(3.875, 0, 0.125), new XYZ(4, 0.5, 7.875), ElementId.InvalidElementId),
};
Solid[] plates =
{
    new Solid(new XYZ(0, 0, 0), new XYZ(4, 0.5, 0.125), spruce),
    new Solid(new XYZ(0, 0, 7.875), new XYZ(4, 0.5, 8), spruce),
};
Solid chip = new Solid(new XYZ(2, 0, 4), new XYZ(2.1, 0.1, 4.1), spruce);

// Panel instance at (20, 10, 0) ft, turned 90° about Z.
Transform panelTransform = new Transform { Origin = new XYZ(20, 10, 0), BasisX = new XYZ(0, 1, 0), BasisY = new XYZ(-1, 0, 0) };
FamilyInstance panel = new FamilyInstance { Name = "Wall Panel", Transform = panelTransform };
GeometryInstance panelGeometry = new GeometryInstance
{
    Transform = panelTransform,
    SymbolGeometry = new GeometryElement(studs.Concat(plates).Append(chip).ToArray()),
};

List<Solid> solids = new List<Solid>();
bool found = MXFExportHelper.GetGeometryInfo(document, new GeometryElement(panelGeometry), ref solids, out XYZ max, out XYZ min);
Console.WriteLine($"Geometry: {found}, {solids.Count} solids, min ({min.X}, {min.Y}, {min.Z}) ft, max ({max.X}, {max.Y}, {max.Z}) ft");

// The frame is built in the panel's own coordinates, so its parts come from the symbol's solids.
XYZ frameOrigin = new XYZ(0, 0, 0);
Frame frame = new Frame();
MXFExportHelper.CreateFrameParts(document, ref frame, MXFEnums.WoodMemberType.Fillet, "Stud", true, frameOrigin, studs.ToList());
MXFExportHelper.CreateFrameParts(document, ref frame, MXFEnums.WoodMemberType.Plate, "Plate", true, frameOrigin, plates.ToList());
foreach (Part part in frame.Parts)
{
    foreach (WoodMember member in part.WoodMembers)
    {
        FrontFace face = member.FrontFace;
        string outline = string.Join(" ", face.Polygon.Select(p => $"({p.X:0.####}, {p.Y:0.####})"));
        Console.WriteLine($"{part.Name}: {member.Name} {member.MemberType}, length {member.OverallLength:0.####} m, " +
                          $"thickness {member.OverallThickness:0.####} m, height {member.TimberSection.Height:0.####} m, " +
                          $"material {member.TimberSection.Material}, outline {outline}, " +
                          $"lower {face.LowerStart}-{face.LowerEnd}, upper {face.UpperStart}-{face.UpperEnd}, Z {face.Z:0.####}");
    }
}

MiTekEA.MXF.Document mxfDocument = new MiTekEA.MXF.Document();
BuildingFrame buildingFrame = new BuildingFrame();
MXFExportHelper.CreateFramePosition(panel, ref buildingFrame, ref mxfDocument, frameOrigin, 0);
Position position = buildingFrame.PositionRef;
foreach ((string name, Point3d point) in new[] { ("Origin", position.Origin), ("XAxis", position.XAxis), ("YAxis", position.YAxis), ("ZAxis", position.ZAxis) })
{
    Console.WriteLine($"Position {name}: ({point.X:0.####}, {point.Y:0.####}, {point.Z:0.####})");
}

// A window whose nominal height is missing, so its rough-opening height is read.
FamilyInstance window = new FamilyInstance { Name = "Window" };
window.Symbol.SetParameter(BuiltInParameter.WINDOW_WIDTH, new Parameter(3.0));
window.Symbol.SetParameter(BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM, new Parameter(3.25));
window.SetParameter(BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM, new Parameter(5.0));
float width = MXFExportHelper.GetOpeningDimensionFromParameters(window, BuiltInParameter.WINDOW_WIDTH, BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM);
float height = MXFExportHelper.GetOpeningDimensionFromParameters(window, BuiltInParameter.WINDOW_HEIGHT, BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM);
Console.WriteLine($"Opening: width {width:0.####} m, height {height:0.####} m");
