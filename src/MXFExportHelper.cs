using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using MiTekEA.Geometry;
using MiTekEA.MXF;
using MiTekEA.MXF.Utility;

namespace MXFExport
{
    class MXFExportHelper
    {
        #region Member Fields
        private static float m_scaleFactor = 0.3048f; // This value is meters per feet.
        private static float tolDistance = 0.001f;
        #endregion

        #region Helper Methods
        /// <summary>
        /// This method creates an MXF frame part and adds it to the frame
        /// </summary>
        /// <param name="frame"> the mfx frame to add a frame part to</param>
        /// <param name="memberType"> the type of wood member</param>
        /// <param name="woodMemberName"> the name of the wood member </param>
        /// <param name="isStructural"> true if wood member serves a structural purpose</param>
        /// <param name="frameOriginPoint"> frame origin point</param>
        /// <param name="revitSolids"> Revit geometry solids</param>
        public static void
            CreateFrameParts(Autodesk.Revit.DB.Document document,
                             ref MiTekEA.MXF.Frame frame,
                             MiTekEA.MXF.MXFEnums.WoodMemberType memberType,
                             string woodMemberName,
                             bool isStructural,
                             XYZ frameOriginPoint,
                             List<Solid> revitSolids)
        {
            bool isVerticalMember = memberType == MiTekEA.MXF.MXFEnums.WoodMemberType.Fillet;

            // Part names are numbered from 1 in solid order, so reordering revitSolids changes
            // which part gets which name.
            int count = 1;
            foreach (Solid revitSolid in revitSolids)
            {
                MiTekEA.MXF.Part frameMemberPart = frame.Parts.CreateItem();

                // create the MXF geometry
                BoundingBoxXYZ boundingBox = revitSolid.GetBoundingBox();
                XYZ min = boundingBox.Transform.OfPoint(boundingBox.Min);
                XYZ max = boundingBox.Transform.OfPoint(boundingBox.Max);

                // Converts feet to meters, so 10 ft becomes 3.048 m. Every size and outline point
                // below is in meters.
                min *= m_scaleFactor;
                max *= m_scaleFactor;

                double thickness = Math.Abs(max.Y - min.Y);

                // Vertical members (Fillet) run along Z, so their length is the Z extent and their
                // section height is the X extent. Horizontal members swap the two. Y is always
                // taken as the thickness through the wall.
                double length = isVerticalMember ? Math.Abs(max.Z - min.Z) : Math.Abs(max.X - min.X);
                double sectionHeight = isVerticalMember ? Math.Abs(max.X - min.X) : Math.Abs(max.Z - min.Z);

                frameMemberPart.Name = Resources.MXF_PartName + (count++).ToString();
                frameMemberPart.Ply = 1;

                WoodMember woodMember = frameMemberPart.WoodMembers.CreateItem();
                woodMember.Name = woodMemberName;
                woodMember.OverallThickness = (float)thickness;
                woodMember.OverallLength = (float)length;
                woodMember.Ply = 1;
                woodMember.MemberType = memberType;
                woodMember.Structural = isStructural;

                TimberSection timberSection = woodMember.CreateNewTimberSection();
                timberSection.Grade = Resources.MXF_None;
                timberSection.Species = Resources.MXF_None;
                timberSection.Height = (float)sectionHeight;
                timberSection.Thickness = (float)thickness;

                if (!revitSolid.Faces.IsEmpty)
                {
                    // The material is taken from the first face only. Faces with other materials
                    // are ignored.
                    ElementId materialId = revitSolid.Faces[0].MaterialElementId;
                    if (materialId != ElementId.InvalidElementId)
                    {
                        Autodesk.Revit.DB.Material material = document.GetElement(materialId) as Autodesk.Revit.DB.Material;
                        // The as-cast yields null if the id does not resolve to a Material, and
                        // .Name is then read from that null.
                        timberSection.Material = material.Name;
                    }
                    else
                    {
                        timberSection.Material = Resources.MFX_Unkown_Material;
                    }
                }
                else
                {
                    timberSection.Material = Resources.MFX_Unkown_Material;
                }

                List<Point2d> boundingPolygons = new List<Point2d>();

                // since Revit's bounding box is an AABB, it must be adjusted to fit axis
                // alignment of frame. We pad all wood members to be (top-left)(top-right)(bottom-right)(bottom-left)

                boundingPolygons.Add(new Point2d((min.X - frameOriginPoint.X), (min.Z - frameOriginPoint.Z))); // top-left
                boundingPolygons.Add(new Point2d((max.X - frameOriginPoint.X), (min.Z - frameOriginPoint.Z))); // top-right
                boundingPolygons.Add(new Point2d((max.X - frameOriginPoint.X), (max.Z - frameOriginPoint.Z))); // bottom-right
                boundingPolygons.Add(new Point2d((min.X - frameOriginPoint.X), (max.Z - frameOriginPoint.Z))); // bottom--left

                foreach (Point2d point in boundingPolygons)
                {
                    woodMember.FrontFace.Polygon.AddItem(new Point2d(point));
                }

                if (isVerticalMember)
                {
                    // For vertical members the lower edge is points 2 and 3 (the max X side), and
                    // for horizontal members it is points 1 and 2 (the min Z side). The indices
                    // are 1-based and refer to the four polygon points added above, in that order.
                    woodMember.FrontFace.LowerStart = 2;
                    woodMember.FrontFace.LowerEnd = 3;
                    woodMember.FrontFace.UpperEnd = 4;
                    woodMember.FrontFace.UpperStart = 1;
                }
                else
                {
                    woodMember.FrontFace.LowerStart = 1;
                    woodMember.FrontFace.LowerEnd = 2;
                    woodMember.FrontFace.UpperEnd = 3;
                    woodMember.FrontFace.UpperStart = 4;
                }

                // The front face is offset through the wall by the member's Y minimum relative to
                // the frame origin. frameOriginPoint must already be in meters because min has
                // been scaled.
                woodMember.FrontFace.Z = (float)(min.Y - frameOriginPoint.Y);
            }
        }

        /// <summary>
        /// This method creates a MXF frame position and adds it to the building frame
        /// </summary>
        /// <param name="arFamilyInstance"> The Revit family instance</param>
        /// <param name="buildingFrame"> frame to apply the position to</param>
        /// <param name="MXFDoc"> MXF document for database</param>
        /// <param name="frameOriginPoint"> frame origin point</param>
        /// <param name="levelElevation"> absolute level elevation of frame</param>

        public static void CreateFramePosition(FamilyInstance arFamilyInstance, ref BuildingFrame buildingFrame, ref MiTekEA.MXF.Document MXFDoc, XYZ frameOriginPoint, double levelElevation)
        {
            // Scaled to meters so it adds directly to the transformed frame offset below.
            XYZ originPoint = arFamilyInstance.GetTransform().Origin * m_scaleFactor;

            // Quick and dirty -- we'll use our own transformation matrix to shift the
            // the element at the origin by the offset of the frameOriginPoint vector
            // essentially creating our own FrameCoordinates. With the FrameOriginPoint
            // obtained, we use our own transformation matrix to get the Position Origin,
            // X-Axis, Y-Axis and Z-Axis points.

            /// START QUICK AND DIRTY
            Transform transform = arFamilyInstance.GetTransform();

            XYZ scaledOriginPoint = transform.Origin * m_scaleFactor;
            XYZ basisX = transform.BasisX;
            XYZ basisY = transform.BasisY;
            XYZ basisZ = transform.BasisZ;

            TransformationMatrix transformationMatrix = new TransformationMatrix(new Point3d(scaledOriginPoint.X,
                                                                                             scaledOriginPoint.Y,
                                                                                             scaledOriginPoint.Z),
                                                                                             new MiTekEA.Geometry.Vector3d(basisX.X, basisX.Y, basisX.Z),
                                                                                             new MiTekEA.Geometry.Vector3d(basisY.X, basisY.Y, basisY.Z),
                                                                                             new MiTekEA.Geometry.Vector3d(basisZ.X, basisZ.Y, basisZ.Z));

            Vector3d frameOriginPointVector = new Vector3d(frameOriginPoint.X,
                                                           frameOriginPoint.Y,
                                                           frameOriginPoint.Z);
            // The frame origin offset is turned into the instance's axes (no translation), and is
            // added to originPoint once below.
            frameOriginPointVector.TransformBy(transformationMatrix);

            Vector3d XAxisVector = Vector3d.XAxis;
            Vector3d YAxisVector = Vector3d.YAxis;

            XAxisVector.TransformBy(transformationMatrix);
            YAxisVector.TransformBy(transformationMatrix);

            XYZ positionOrigin = new XYZ(originPoint.X + frameOriginPointVector.X,
                                         originPoint.Y + frameOriginPointVector.Y,
                                         (originPoint.Z - levelElevation) + frameOriginPointVector.Z);

            // END QUICK AND DIRTY

            Position position = new Position(MXFDoc);
            position.Origin = new Point3d(positionOrigin.X, positionOrigin.Y, positionOrigin.Z);
            // The axis points are the origin plus unit direction vectors, flattened to the
            // origin's Z.
            position.XAxis = new Point3d(positionOrigin.X + XAxisVector.X,
                                         positionOrigin.Y + XAxisVector.Y,
                                         positionOrigin.Z);
            // The MXF Y axis is taken as world up (+1 in Z), and the transformed Revit Y direction
            // is used as the MXF Z axis. Both axis points are kept at the origin's height.
            position.YAxis = new Point3d(positionOrigin.X,
                                         positionOrigin.Y,
                                         positionOrigin.Z + 1);
            position.ZAxis = new Point3d(positionOrigin.X + YAxisVector.X,
                                         positionOrigin.Y + YAxisVector.Y,
                                         positionOrigin.Z);
            buildingFrame.PositionRef = position;

        }
        /// <summary>
        /// This method applies recursion to the Revit geometry element continuously adding
        /// all the solids to solids, since no more geometry instances are found.
        /// Lastly we establish the Revit element bounding box as a min/max of
        /// all the solid bounding boxes.
        /// </summary>
        public static bool GetGeometryInfo(Autodesk.Revit.DB.Document doc,
                                           GeometryElement geometryElement,
                                           ref List<Solid> solids,
                                           out XYZ localMax,
                                           out XYZ localMin)
        {
            localMin = new XYZ();
            localMax = new XYZ();

            // The extremes start inverted so the first solid sets them. If no solid qualifies, the
            // out values stay at ±double.MaxValue, and the false return tells callers to ignore
            // them.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            double minZ = double.MaxValue;
            double maxZ = double.MinValue;

            foreach (GeometryObject geometryObject in geometryElement)
            {

                if (geometryObject is Solid)
                {
                    Solid solid = geometryObject as Solid;
                    // Solids with no edges or under 1 square foot of area are skipped. These are
                    // usually empty or degenerate.
                    if (!solid.Edges.IsEmpty && solid.SurfaceArea >= 1)
                    {
                        solids.Add(solid);

                        BoundingBoxXYZ boundingBox = solid.GetBoundingBox();

                        XYZ transformedMin = boundingBox.Transform.OfPoint(boundingBox.Min);
                        XYZ transformedMax = boundingBox.Transform.OfPoint(boundingBox.Max);

                        minX = transformedMin.X < minX ? transformedMin.X : minX;
                        maxX = transformedMax.X > maxX ? transformedMax.X : maxX;

                        minY = transformedMin.Y < minY ? transformedMin.Y : minY;
                        maxY = transformedMax.Y > maxY ? transformedMax.Y : maxY;

                        minZ = transformedMin.Z < minZ ? transformedMin.Z : minZ;
                        maxZ = transformedMax.Z > maxZ ? transformedMax.Z : maxZ;

                    }
                }
                else if (geometryObject is GeometryInstance)
                {
                    GeometryInstance geometryInstance = geometryObject as GeometryInstance;
                    if (geometryInstance != null)
                    {
                        XYZ localMaxOut;
                        XYZ localMinOut;

                        // Instance geometry already stands in the instance's position, so nested
                        // solids come back in the same coordinates as top-level ones.
                        var instanceGeometryElement = geometryInstance.GetInstanceGeometry();

                        // The recursion appends to the same list. Because it returns true when the
                        // list holds any solid at all, an instance with no qualifying solids of
                        // its own can still merge inverted extremes, which are harmless since min
                        // and max comparisons ignore them.
                        if (MXFExportHelper.GetGeometryInfo(doc,
                                                            instanceGeometryElement,
                                                            ref solids,
                                                            out localMaxOut,
                                                            out localMinOut))
                        {
                            minX = localMinOut.X < minX ? localMinOut.X : minX;
                            maxX = localMaxOut.X > maxX ? localMaxOut.X : maxX;

                            minY = localMinOut.Y < minY ? localMinOut.Y : minY;
                            maxY = localMaxOut.Y > maxY ? localMaxOut.Y : maxY;

                            minZ = localMinOut.Z < minZ ? localMinOut.Z : minZ;
                            maxZ = localMaxOut.Z > maxZ ? localMaxOut.Z : maxZ;
                        }
                    }
                }
            }

            localMin = new XYZ(minX, minY, minZ);
            localMax = new XYZ(maxX, maxY, maxZ);

            // This is true when the shared list is non-empty, which includes solids added before
            // this call.
            return solids.Count > 0;

        }
        /// <summary>
        /// LEGACY: This method is used to get OpeningWidth and OpeningHeight. Since
        /// almost 99% of openings do not have opening based parameters, we'll attempt
        /// to get the values off our rough opening parameters, if this fails.
        /// </summary>
        /// <param name="opening"> the Revit opening instance</param>
        /// <param name="openingDimensionParameter">Revit opening pertaining BuiltInParameter</param>
        /// <param name="roughOpeningDimensionParameter"> Revit rough openning pertaining to BuiltInParameter</param>
        /// <returns> the value of the desired opening BuiltInParameter </returns>
        public static float GetOpeningDimensionFromParameters(FamilyInstance opening,
                                                              BuiltInParameter openingDimensionParameter,
                                                              BuiltInParameter roughOpeningDimensionParameter)
        {
            float openingDimension = GetDimensionFromSymbolThenInstance(opening, openingDimensionParameter);

            // Compared against tolDistance in meters, because GetDimensionFromSymbolThenInstance
            // has already scaled the value. A result of zero or below 0.001 m counts as missing,
            // and the rough opening parameter is read instead.
            if (openingDimension > tolDistance)
            {
                return openingDimension;
            }
            else
            {
                return GetDimensionFromSymbolThenInstance(opening, roughOpeningDimensionParameter);
            }

        }
        /// <summary>
        /// Gets the Revit BuiltInParameter first from the symbol then from the Revit family instance.
        /// The value is scaled from Revit unit feet to MXF Unit meters.
        /// </summary>
        public static float
            GetDimensionFromSymbolThenInstance(FamilyInstance familyInstance,
                                               BuiltInParameter dimensionParameter)
        {
            double openingDimension = GetParameterDouble(familyInstance.Symbol.get_Parameter(dimensionParameter));

            // Here the raw value is still in feet, so the 0.001 threshold is 0.001 ft, not 0.001
            // m. The symbol value wins whenever it passes this test, and the instance is read only
            // otherwise.
            if (openingDimension > tolDistance)
            {
                return (float)openingDimension * m_scaleFactor;
            }
            else
            {
                openingDimension = GetParameterDouble(familyInstance.get_Parameter(dimensionParameter));
                // When neither the symbol nor the instance has a usable value this returns 0,
                // because GetParameterDouble gives 0.0 for null or non-numeric parameters.
                return (float)openingDimension * m_scaleFactor;
            }
        }
        /// <summary>
        /// This method gets a Parameter type val the invoker then can get the value off of.
        /// </summary>
        /// <param name="param"> the Revit parameter </param>
        /// <returns> the value of the parameter</returns>
        public static double GetParameterDouble(Parameter param)
        {
            double value = 0.0;
            if (param != null)
            {
                switch (param.StorageType)
                {
                    case StorageType.None:
                        break;
                    case StorageType.Integer:
                        // Integer parameters are converted without any unit scaling. String,
                        // ElementId and None storage all give 0.
                        value = param.AsInteger();
                        break;
                    case StorageType.Double:
                        value = param.AsDouble();
                        break;
                    case StorageType.String:
                        break;
                    case StorageType.ElementId:
                        break;
                    default:
                        break;
                }
            }
            return value;
        }
        #endregion
    }
}
