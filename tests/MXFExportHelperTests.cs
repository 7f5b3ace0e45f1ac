/*
 * Unit tests for MXFExportHelper, run against the Revit and MXF stubs. Inputs are built in feet
 * and outputs are checked in meters at 0.3048 m per foot. The frame-part tests check how box
 * solids become parts and wood members. The position test traces an instance transform into the
 * four points of a frame position. The geometry tests check which solids are collected and the
 * bounds reported. The opening tests check how nominal and rough parameters are read from the
 * symbol and then from the instance.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using MiTekEA.Geometry;
using MiTekEA.MXF;
using Xunit;

namespace MXFExport.Tests
{
    public class MXFExportHelperTests
    {
        /// <summary>
        /// Decimal places that xUnit's precision overload rounds both values to before comparing,
        /// so float results such as the member thickness still match.
        /// </summary>
        private const int Digits = 4;

        private static void AssertPoint(double x, double y, double z, Point3d point)
        {
            Assert.Equal(x, point.X, Digits);
            Assert.Equal(y, point.Y, Digits);
            Assert.Equal(z, point.Z, Digits);
        }

        private static void AssertXYZ(double x, double y, double z, XYZ point)
        {
            Assert.Equal(x, point.X, Digits);
            Assert.Equal(y, point.Y, Digits);
            Assert.Equal(z, point.Z, Digits);
        }

        /// <summary>
        /// A null material gives InvalidElementId, because an ElementId is a class instance and
        /// can't be a default parameter value.
        /// </summary>
        private static Solid Box(double x0, double y0, double z0, double x1, double y1, double z1, ElementId materialId = null) =>
            new Solid(new XYZ(x0, y0, z0), new XYZ(x1, y1, z1), materialId ?? ElementId.InvalidElementId);

        /// <summary>
        /// Every frame-part test uses the name Stud, structural true and a frame origin of (0.1,
        /// 0.05, 0.2). The expected outlines show that this origin is subtracted in meters, after
        /// the solids are converted from feet.
        /// </summary>
        private static Frame CreateParts(Autodesk.Revit.DB.Document document, MXFEnums.WoodMemberType type, params Solid[] solids)
        {
            Frame frame = new Frame();
            MXFExportHelper.CreateFrameParts(document, ref frame, type, "Stud", true, new XYZ(0.1, 0.05, 0.2), new List<Solid>(solids));
            return frame;
        }

        [Fact]
        public void CreateFrameParts_MakesOnePartPerSolidInMeters()
        {
            Autodesk.Revit.DB.Document document = new Autodesk.Revit.DB.Document();
            ElementId spruce = document.AddElement(new Autodesk.Revit.DB.Material { Name = "Spruce" });

            // Two vertical studs 0.5 ft wide in X, 0.25 ft thick in Y and 8 ft tall in Z.
            // Thickness is 0.25 × 0.3048 = 0.0762 m, length is 8 × 0.3048 = 2.4384 m, and height
            // comes from the X width, 0.5 × 0.3048 = 0.1524 m.
            Frame frame = CreateParts(document, MXFEnums.WoodMemberType.Fillet,
                                      Box(1, 0, 0, 1.5, 0.25, 8, spruce), Box(3, 0, 0, 3.5, 0.25, 8, spruce));

            Assert.Equal(new[] { "Part1", "Part2" }, frame.Parts.ConvertAll(p => p.Name));
            Part part = frame.Parts[0];
            WoodMember member = Assert.Single(part.WoodMembers);
            Assert.Equal("Stud", member.Name);
            Assert.Equal(MXFEnums.WoodMemberType.Fillet, member.MemberType);
            Assert.True(member.Structural);
            Assert.Equal(0.0762, member.OverallThickness, Digits);
            Assert.Equal(2.4384, member.OverallLength, Digits);
            Assert.Equal("None", member.TimberSection.Grade);
            Assert.Equal("None", member.TimberSection.Species);
            Assert.Equal(0.1524, member.TimberSection.Height, Digits);
            Assert.Equal(0.0762, member.TimberSection.Thickness, Digits);
            Assert.Equal("Spruce", member.TimberSection.Material);

            // The outline lies in the model X–Z plane, counterclockwise from the lower left. X
            // runs from 0.3048 − 0.1 = 0.2048 to 0.4572 − 0.1 = 0.3572. Y is model Z, from 0 − 0.2
            // = −0.2 to 2.4384 − 0.2 = 2.2384.
            double[,] outline = { { 0.2048, -0.2 }, { 0.3572, -0.2 }, { 0.3572, 2.2384 }, { 0.2048, 2.2384 } };
            Assert.Equal(4, member.FrontFace.Polygon.Count);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(outline[i, 0], member.FrontFace.Polygon[i].X, Digits);
                Assert.Equal(outline[i, 1], member.FrontFace.Polygon[i].Y, Digits);
            }
            // Edge indices count the outline corners from 1, so a vertical member's lower edge is
            // corners 2 to 3 (the right long side) and its upper edge is corners 1 to 4.
            Assert.Equal((2, 3, 1, 4), (member.FrontFace.LowerStart, member.FrontFace.LowerEnd, member.FrontFace.UpperStart, member.FrontFace.UpperEnd));
            // Face Z is the solid's Y minimum in meters less the origin's Y: 0 − 0.05.
            Assert.Equal(-0.05, member.FrontFace.Z, Digits);
            // The second stud at X 3 ft starts at 0.9144 − 0.1 = 0.8144, so each solid keeps its
            // own place in the frame.
            Assert.Equal(0.8144, frame.Parts[1].WoodMembers[0].FrontFace.Polygon[0].X, Digits);
        }

        [Fact]
        public void CreateFrameParts_HorizontalMemberTakesLengthFromXAndHeightFromZ()
        {
            // A 10 ft run along X, 0.5 ft tall. Length comes from X, 10 × 0.3048 = 3.048 m, and
            // height comes from Z, 0.5 × 0.3048 = 0.1524 m, the reverse of the vertical case.
            Frame frame = CreateParts(new Autodesk.Revit.DB.Document(), MXFEnums.WoodMemberType.Plate, Box(0, 0, 0, 10, 0.25, 0.5));

            WoodMember member = frame.Parts[0].WoodMembers[0];
            Assert.Equal(3.048, member.OverallLength, Digits);
            Assert.Equal(0.1524, member.TimberSection.Height, Digits);
            // Horizontal members get edges (1, 2) and (4, 3), which in an outline ordered as above
            // are the bottom and top sides, instead of the vertical (2, 3) and (1, 4).
            Assert.Equal((1, 2, 4, 3), (member.FrontFace.LowerStart, member.FrontFace.LowerEnd, member.FrontFace.UpperStart, member.FrontFace.UpperEnd));
        }

        [Fact]
        public void CreateFrameParts_MaterialIsUnknownForInvalidIdOrNoFaces()
        {
            // The first box carries InvalidElementId. The second is flat along Y, so the stub
            // gives it no faces to read a material from, and the document holds no element 1
            // either.
            Frame frame = CreateParts(new Autodesk.Revit.DB.Document(), MXFEnums.WoodMemberType.Fillet,
                                      Box(0, 0, 0, 1, 1, 1), Box(0, 0, 0, 1, 0, 1, new ElementId(1)));

            Assert.All(frame.Parts, part => Assert.Equal("Unknown", part.WoodMembers[0].TimberSection.Material));
        }

        [Fact]
        public void CreateFramePosition_PlacesFrameByInstanceTransform()
        {
            FamilyInstance instance = new FamilyInstance();
            instance.Transform.Origin = new XYZ(10, 20, 3);
            instance.Transform.BasisX = new XYZ(0, 1, 0);
            instance.Transform.BasisY = new XYZ(-1, 0, 0);
            BuildingFrame buildingFrame = new BuildingFrame();
            MiTekEA.MXF.Document mxfDocument = new MiTekEA.MXF.Document();

            // Origin: instance origin (10, 20, 3) ft = (3.048, 6.096, 0.9144) m, plus the frame
            // origin turned by the bases, (1, 0.5, 0.2) → (−0.5, 1, 0.2), less the last argument
            // 0.5 on Z, gives (2.548, 7.096, 0.6144).
            MXFExportHelper.CreateFramePosition(instance, ref buildingFrame, ref mxfDocument, new XYZ(1, 0.5, 0.2), 0.5);

            Position position = buildingFrame.PositionRef;
            AssertPoint(2.548, 7.096, 0.6144, position.Origin);
            // The axis points lie one meter from the origin. XAxis is along BasisX (0, 1, 0),
            // YAxis is along model Z, and ZAxis is along BasisY (−1, 0, 0).
            AssertPoint(2.548, 8.096, 0.6144, position.XAxis);
            AssertPoint(2.548, 7.096, 1.6144, position.YAxis);
            AssertPoint(1.548, 7.096, 0.6144, position.ZAxis);
        }

        [Fact]
        public void GetGeometryInfo_CollectsInstanceSolidsMappedWithBounds()
        {
            // With identity bases, origin (10, 5, 0) shifts the second box to (12, 5, 0)–(13, 6,
            // 4). Bounds stay in feet, not meters.
            GeometryInstance instance = new GeometryInstance { SymbolGeometry = new GeometryElement(Box(0, 0, 0, 1, 1, 2), Box(2, 0, 0, 3, 1, 4)) };
            instance.Transform.Origin = new XYZ(10, 5, 0);
            List<Solid> solids = new List<Solid>();

            Assert.True(MXFExportHelper.GetGeometryInfo(new Autodesk.Revit.DB.Document(), new GeometryElement(instance), ref solids, out XYZ max, out XYZ min));

            Assert.Equal(2, solids.Count);
            AssertXYZ(12, 5, 0, solids[1].GetBoundingBox().Min);
            AssertXYZ(10, 5, 0, min);
            AssertXYZ(13, 6, 4, max);
        }

        [Fact]
        public void GetGeometryInfo_SkipsSolidsWithNoEdgesOrUnderOneSquareFoot()
        {
            List<Solid> solids = new List<Solid>();
            // The first box has zero height, so the stub gives it no edges. The 0.1 ft cube has
            // area 6 × 0.01 = 0.06 sq ft, under the one-square-foot limit.
            GeometryElement degenerate = new GeometryElement(Box(0, 0, 0, 2, 2, 0), Box(0, 0, 0, 0.1, 0.1, 0.1));

            Assert.False(MXFExportHelper.GetGeometryInfo(new Autodesk.Revit.DB.Document(), degenerate, ref solids, out _, out _));
            Assert.Empty(solids);

            // Area is 2 × (0.25 + 0.125 + 0.125) = 1.0 sq ft exactly, so a solid of one square
            // foot is kept. Assert.Same shows a top-level solid is added as is, not mapped or
            // rebuilt.
            Solid oneSquareFoot = Box(0, 0, 0, 0.5, 0.5, 0.25);
            Assert.True(MXFExportHelper.GetGeometryInfo(new Autodesk.Revit.DB.Document(), new GeometryElement(oneSquareFoot), ref solids, out _, out _));
            Assert.Same(oneSquareFoot, Assert.Single(solids));
        }

        [Fact]
        public void GetGeometryInfo_MergesTopLevelAndNestedBounds()
        {
            GeometryInstance instance = new GeometryInstance { SymbolGeometry = new GeometryElement(Box(0, -1, 0, 1, 2, 2)) };
            instance.Transform.Origin = new XYZ(10, 0, 0);
            List<Solid> solids = new List<Solid>();

            // Bounds join the top-level box (−2, 0, −3)–(0, 5, 1) with the instance box moved 10
            // ft in X to (10, −1, 0)–(11, 2, 2). This gives min (−2, −1, −3) and max (11, 5, 2).
            MXFExportHelper.GetGeometryInfo(new Autodesk.Revit.DB.Document(), new GeometryElement(Box(-2, 0, -3, 0, 5, 1), instance), ref solids, out XYZ max, out XYZ min);

            Assert.Equal(2, solids.Count);
            AssertXYZ(-2, -1, -3, min);
            AssertXYZ(11, 5, 2, max);
        }

        [Fact]
        public void GetOpeningDimensionFromParameters_ReadsNominalInMeters()
        {
            FamilyInstance window = new FamilyInstance();
            window.Symbol.SetParameter(BuiltInParameter.WINDOW_WIDTH, new Parameter(3.0));
            window.Symbol.SetParameter(BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM, new Parameter(4.0));

            // Nominal 3 ft gives 0.9144 m; the rough 4 ft is not used while the nominal is
            // present.
            Assert.Equal(0.9144, MXFExportHelper.GetOpeningDimensionFromParameters(window, BuiltInParameter.WINDOW_WIDTH, BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM), Digits);
        }

        [Fact]
        public void GetOpeningDimensionFromParameters_FallsBackToRoughWhenMissingOrUnderOneMillimeter()
        {
            FamilyInstance window = new FamilyInstance();
            // 0.003 ft is 0.0009144 m, under one millimeter, so width falls back to the rough 4 ft
            // = 1.2192 m.
            window.SetParameter(BuiltInParameter.WINDOW_WIDTH, new Parameter(0.003));
            window.Symbol.SetParameter(BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM, new Parameter(4.0));
            window.SetParameter(BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM, new Parameter(7.0));

            Assert.Equal(1.2192, MXFExportHelper.GetOpeningDimensionFromParameters(window, BuiltInParameter.WINDOW_WIDTH, BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM), Digits);
            // WINDOW_HEIGHT is absent, so height uses the rough 7 ft = 2.1336 m, which is set on
            // the instance rather than the symbol.
            Assert.Equal(2.1336, MXFExportHelper.GetOpeningDimensionFromParameters(window, BuiltInParameter.WINDOW_HEIGHT, BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM), Digits);
        }

        [Fact]
        public void GetDimensionFromSymbolThenInstance_SymbolWinsElseInstance()
        {
            FamilyInstance window = new FamilyInstance();
            window.Symbol.SetParameter(BuiltInParameter.WINDOW_WIDTH, new Parameter(3.0));
            window.SetParameter(BuiltInParameter.WINDOW_WIDTH, new Parameter(5.0));
            window.SetParameter(BuiltInParameter.WINDOW_HEIGHT, new Parameter(6.0));

            // Symbol width 3 ft = 0.9144 m wins over the instance's 5 ft. Height exists only on
            // the instance: 6 ft = 1.8288 m.
            Assert.Equal(0.9144, MXFExportHelper.GetDimensionFromSymbolThenInstance(window, BuiltInParameter.WINDOW_WIDTH), Digits);
            Assert.Equal(1.8288, MXFExportHelper.GetDimensionFromSymbolThenInstance(window, BuiltInParameter.WINDOW_HEIGHT), Digits);
        }

        [Fact]
        public void GetParameterDouble_ReadsIntegersAndDoublesOnly()
        {
            // Values come back unconverted, so 5 stays 5.0 rather than being taken to meters. A
            // string parameter or null gives 0.
            Assert.Equal(5.0, MXFExportHelper.GetParameterDouble(new Parameter(5)));
            Assert.Equal(2.5, MXFExportHelper.GetParameterDouble(new Parameter(2.5)));
            Assert.Equal(0.0, MXFExportHelper.GetParameterDouble(new Parameter("3")));
            Assert.Equal(0.0, MXFExportHelper.GetParameterDouble(null));
        }
    }
}
