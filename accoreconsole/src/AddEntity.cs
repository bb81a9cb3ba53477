/*
 * Converts AutoCAD entities into CadModelLib records: lines, 2D solids, 3D solids and faces,
 * lightweight, 2D and 3D polylines, splines, arcs, ellipses, circles, MText and hatches. Most
 * converters copy layer, colour index, line weight, line type and sort order from the entity and
 * an ExtraAttributes value, and add the entity's Revit id to the shared CommonVariables.RevitIds
 * list. MText and hatches are split into pieces that are stored as a block in a handle-keyed
 * dictionary and placed by a block reference. Solids and faces are meshed into 1-based vertex and
 * normal tables, and hatch boundaries are also written as compact path text. GetCadColor assigns
 * indices from a shared counter, so colour numbers depend on conversion order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Globalization;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.BoundaryRepresentation;

using Autodesk.AutoCAD.Colors;

using accoreconsole;

using CadModelLib;
using CadModelLib.CadModel.Common;
using CadModelLib.CadModel.Entity;
using CadModelLib.CadModel.Block;

using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Runtime;

using Exception = System.Exception;
using static accoreconsole.Tools;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace accoreconsole
{
    /// <summary>
    /// 写入实体类
    /// </summary>
    public partial class AddEntity
    {
        #region 三角形处理
        /// <summary>
        /// Cdecl entry points in the native earcutTriangle library. Each managed array is
        /// marshalled as a C pointer to its first element, with the count arguments passed
        /// alongside. The ref ints are passed by address, so values the native side stores in them
        /// are visible to the caller afterwards.
        /// </summary>
        [DllImport("earcutTriangle.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void triangulate([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] points,
            int pointCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] int[] triangleIndices,
            ref int triangleCount, ref int triangleSize);

        [DllImport("earcutTriangle.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void triangulate2([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] points,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] int[] pointsIndex,
            int pointCount, int pointIndexCount,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] int[] triangleIndices,
            ref int triangleCount);
        [DllImport("earcutTriangle.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeMemory(IntPtr ptr); // 声明外部DLL中的FreeMemory方法
        #endregion 三角形处理


        #region Mtext处理
        /// <summary>
        /// Mtext转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="extraAttributes"></param>
        /// <param name="blockDic"></param>
        /// <returns></returns>
        public static CadEntityByBlockReference CadEntityTextbyMText2(MText ent, ExtraAttributes extraAttributes,
          ref Dictionary<string, CadBlock> blockDic)
        {
            // Turns one MText into a block whose contents are its exploded single-line texts, and
            // returns a reference that places that block with no offset, rotation or scaling. The
            // caller receives only the reference. The text geometry reaches the output only
            // through blockDic, where it is keyed and named by the MText's handle string.
            var cadEntityList = new CadEntityList();
            List<DBText> dBTexts = new List<DBText>();
            // Explode output is not part of the database, so the DBText objects collected here
            // belong to this method. The loop below disposes each one right after converting it.
            GetMTextToDBText(ent, ref dBTexts);

            foreach (DBText subEnt in dBTexts)
            {
                using (subEnt)
                {
                    // extraAttributes is overwritten on every pass, so each text record gets its
                    // own colour index. After the loop, the reference's Color below holds the
                    // index of the last text. With no texts, it keeps whatever value the caller
                    // passed in.
                    extraAttributes.ColorIndex = GetCadColor(subEnt);
                    cadEntityList.CadEntityByTexts.Add(CadEntityTextByDBText(subEnt, extraAttributes));
                }
            }

            // The first conversion of a handle wins. A second call for the same MText keeps the
            // block already stored and only returns a fresh reference.
            if (!blockDic.ContainsKey(ent.Handle.ToString()))
            {
                blockDic.Add(ent.Handle.ToString(), new CadBlock() { Name = ent.Handle.ToString(), Entities = cadEntityList });
            }

            // GetREVITID yields an empty string when the entity has no matching XData, so the
            // shared list can also gain one empty entry. The Contains check keeps each id in the
            // list at most once.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }

            // Identity matrix as a flat array. The exploded texts already carry their final
            // positions, so the reference adds nothing on top, matching Position 0,0,0, Rotation 0
            // and Scale 1,1,1 below.
            var blockTransform = Matrix3d.Identity.ToArray();

            var cadEntityByBlockReference = new CadEntityByBlockReference()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                BlockHandle = ent.Handle.ToString(),
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "INSERT",
                IsInsertBlock = extraAttributes.IsInsertBlock,
                Visible = ent.Visible,
                AutoDelete = ent.AutoDelete,
                Position = new Point(0, 0, 0),
                Rotation = 0,
                Scale = new Point(1, 1, 1),
                REVITID = REVITID,
                Name = ent.Handle.ToString(),//块名称默认为句柄
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z),
                Color = extraAttributes.ColorIndex,
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = Tools.GetLineType(ent),
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort,
                BlockTransform = blockTransform
            };

            return cadEntityByBlockReference;
        }
        #endregion Mtext处理

        #region 直线
        /// <summary>
        /// 直接转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static CadEntityByLine CadEntityByLine(Autodesk.AutoCAD.DatabaseServices.Line ent, ExtraAttributes extraAttributes)
        {
            // Maps a line to a two-vertex record. The handle comes from extraAttributes when that
            // is set, so hatch pieces and other callers can make several records share one handle.
            // Otherwise the line's own handle string is used.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            var lineType = Tools.GetLineType(ent);
            // Position is the midpoint of the end points in X and Y, with Z fixed at 0. For
            // example, start (0,0,5) and end (10,4,5) give (5,2,0). The vertices go through the
            // Point constructor with ReservedDigits, while the midpoint is built without that
            // argument.
            var cadEntityByLine = new CadEntityByLine()
            {

                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "Line",
                Visible = ent.Visible,
                Shape = ent.Closed,
                REVITID = REVITID,
                Color = extraAttributes.ColorIndex,
                Vertices = new List<Point>()
                {
                    new Point(ent.StartPoint.X,ent.StartPoint.Y,ent.StartPoint.Z,Tools.CommonVariables.ReservedDigits),
                    new Point(ent.EndPoint.X,ent.EndPoint.Y,ent.EndPoint.Z,Tools.CommonVariables.ReservedDigits)
                },
                Position = new Point((ent.StartPoint.X + ((ent.EndPoint.X - ent.StartPoint.X) / 2)), (ent.StartPoint.Y + ((ent.EndPoint.Y - ent.StartPoint.Y) / 2)), 0),
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = lineType,
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort
            };
            return cadEntityByLine;
        }

        #endregion 直线

        #region 实体
        /// <summary>
        /// 实体数据转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static CadEntityBySolid CadEntityBySolid(Solid ent, ExtraAttributes extraAttributes)
        {
            // Reads the four corners of a 2D Solid in their stored order as Point0 to Point3.
            // BoundaryData is produced from the same corners; see GetBoundaryData for the order in
            // which the outline visits them and for how a crossed quadrilateral becomes two
            // triangles.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            var lineType = Tools.GetLineType(ent);
            var cadEntityBySolid = new CadEntityBySolid()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "Solid",
                REVITID = REVITID,
                Color = extraAttributes.ColorIndex,
                BoundaryData = GetBoundaryData(ent),
                Point0 = new Point(ent.GetPointAt(0).X, ent.GetPointAt(0).Y, ent.GetPointAt(0).Z, Tools.CommonVariables.ReservedDigits),
                Point1 = new Point(ent.GetPointAt(1).X, ent.GetPointAt(1).Y, ent.GetPointAt(1).Z, Tools.CommonVariables.ReservedDigits),
                Point2 = new Point(ent.GetPointAt(2).X, ent.GetPointAt(2).Y, ent.GetPointAt(2).Z, Tools.CommonVariables.ReservedDigits),
                Point3 = new Point(ent.GetPointAt(3).X, ent.GetPointAt(3).Y, ent.GetPointAt(3).Z, Tools.CommonVariables.ReservedDigits),
                Texture = -1,
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z),
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = lineType,
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort
            };
            return cadEntityBySolid;
        }
        public static CadEntityBySolid CadEntityBySolid3d(Solid3d ent, ExtraAttributes extraAttributes)
        {
            // Returns a record typed Solid3d with the same attribute fields as the other
            // converters. The path that fills the vertex and face tables of a Solid3d from a mesh
            // is the one in CadEntityByFace.
            var Vertices = new List<Point>();
            var VerticesNormal = new List<Point>();
            var Farray = new List<int>();
            var Farray_v = new List<int>();
            var Farray_vn = new List<int>();
            // A failure while opening the boundary representation is logged by exception type and
            // swallowed. The record below is built and returned in every case.
            try
            {
                using (Brep brep = new Brep(ent))
                {
                }
            }
            catch (OutOfMemoryException ex)
            {
                LogHelper.Error("OutOfMemoryException" + ex.ToString());
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                LogHelper.Error("Autodesk.AutoCAD.Runtime.Exception" + ex.ToString());
            }
            catch (Autodesk.AutoCAD.BoundaryRepresentation.Exception ex)
            {
                LogHelper.Error("Autodesk.AutoCAD.BoundaryRepresentation.Exception" + ex.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.Error("堆栈跟踪" + ex.StackTrace);
                LogHelper.Error(ex.ToString());
            }

            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }

            var blockTransform = Matrix3d.Identity.ToArray();

            var cadEntityBySolid = new CadEntityBySolid()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "Solid3d",
                REVITID = REVITID,
                Color = extraAttributes.ColorIndex,
                Vertices = Vertices,
                VerticesNormal = VerticesNormal,
                Farray = Farray,
                Farray_v = Farray_v,
                Farray_vn = Farray_vn,
                Texture = -1,//默认没有贴图
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = Tools.GetLineType(ent),
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort
            };
            return cadEntityBySolid;



        }

        /// <summary>
        /// Chains unordered boundary edges into one vertex loop. Each end point is mapped to the
        /// edges that touch it. The walk starts at the first edge's Vertex1 and repeatedly follows
        /// the first unused edge at the current point. It stops on returning to the start or at a
        /// point with no unused edge. The list must not be empty, because segments[0] is read
        /// without a check.
        /// </summary>
        public static List<Point3d> GetOrderedVertices(List<Autodesk.AutoCAD.BoundaryRepresentation.Edge> segments)
        {
            // 建立端点到线段的映射表，快速查找相连的线段
            var pointToSegmentsMap = new Dictionary<Point3d, List<Autodesk.AutoCAD.BoundaryRepresentation.Edge>>();

            foreach (var segment in segments)
            {
                if (!pointToSegmentsMap.ContainsKey(segment.Vertex1.Point))
                    pointToSegmentsMap[segment.Vertex1.Point] = new List<Autodesk.AutoCAD.BoundaryRepresentation.Edge>();
                if (!pointToSegmentsMap.ContainsKey(segment.Vertex2.Point))
                    pointToSegmentsMap[segment.Vertex2.Point] = new List<Autodesk.AutoCAD.BoundaryRepresentation.Edge>();

                pointToSegmentsMap[segment.Vertex1.Point].Add(segment);
                pointToSegmentsMap[segment.Vertex2.Point].Add(segment);
            }

            // 从第一个线段的端点开始
            Point3d startPoint = segments[0].Vertex1.Point;
            Point3d currentPoint = startPoint;

            List<Point3d> orderedVertices = new List<Point3d> { startPoint };

            HashSet<Autodesk.AutoCAD.BoundaryRepresentation.Edge> visitedSegments = new HashSet<Autodesk.AutoCAD.BoundaryRepresentation.Edge>();

            // Example: edges AB, CD, BC, DA give A, B, C, D. From A the first unused edge is AB,
            // then BC from B and CD from C. DA then returns to A and ends the walk without adding
            // A twice. Where more than two edges share a point, the insertion order of the map's
            // list decides which edge is taken.
            while (true)
            {
                // 找到当前端点未访问过的相邻线段
                var connectedSegment = pointToSegmentsMap[currentPoint]
                    .FirstOrDefault(s => !visitedSegments.Contains(s));

                // With no unused edge at this point the chain is open, and the vertices gathered
                // so far are returned.
                if (connectedSegment == null) break;

                visitedSegments.Add(connectedSegment);

                // 找到连接的另一个端点
                Point3d nextPoint = (connectedSegment.Vertex1.Point == currentPoint) ?
                                     connectedSegment.Vertex2.Point :
                                     connectedSegment.Vertex1.Point;

                if (nextPoint != startPoint)  // 如果不是开始点则加入
                    orderedVertices.Add(nextPoint);
                else
                    break;  // 回到起点结束

                // 更新当前端点
                currentPoint = nextPoint;
            }

            return orderedVertices;
        }


        /// <summary>
        /// 实体数据转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static CadEntityBySolid CadEntityByFace(Entity ent, ExtraAttributes extraAttributes)
        {
            #region 瘦身面问题修复
            // 尝试将Entity转换为质点体
            if (ent is Solid3d solid3d)
            {
                // Solid3d path. The body is meshed through Brep and Mesh2d, and ProcessTriangle
                // fills deduplicated vertex and normal tables. The caller's ColorIndex is first
                // overwritten from the entity's own colour, so both the record and any later use
                // of extraAttributes see that value.
                extraAttributes.ColorIndex = GetCadColor(ent);
                // 记录三角面局部变量
                var Vertices = new List<Point>();
                var VerticesNormal = new List<Point>();
                var Farray = new List<int>();
                Dictionary<Point, int> keyValuePairs_v = new Dictionary<Point, int>();
                Dictionary<Point, int> keyValuePairs_vn = new Dictionary<Point, int>();
                // Both counters start at 1, so the first stored vertex and the first stored normal
                // appear as index 1 in Farray_v and Farray_vn.
                int _index_v = 1;
                int _index_vn = 1;
                var Farray_v = new List<int>();
                var Farray_vn = new List<int>();

                LogHelper.Debug(solid3d.Handle.ToString());
                try
                {

                    // Brep, Mesh2dControl, Mesh2dFilter and Mesh2d are each held in a using block,
                    // so they are released even when meshing throws. The tables keep the triangles
                    // added before any failure.
                    using (Brep brep = new Brep(ent))
                    {
                        using (var control = new Mesh2dControl())
                        {
                            int vertexCount;
                            try
                            {
                                // Counting vertices can throw on some bodies. The fallback of 1
                                // keeps meshing going with a subdivision limit of 1 instead of
                                // abandoning the body.
                                vertexCount = brep.Vertices.Count();
                            }
                            catch (Autodesk.AutoCAD.BoundaryRepresentation.Exception ex)
                            {
                                LogHelper.Error("Failed to get vertex count: " + ex.Message);
                                vertexCount = 1; // Fallback value
                                LogHelper.Debug("vertexCount" + vertexCount.ToString());
                            }
                            // The subdivision cap follows the body's vertex count. For example, a
                            // body with 8 vertices is meshed with MaxSubdivisions 8.
                            control.MaxSubdivisions = (uint)vertexCount;
                            using (Mesh2dFilter filter = new Mesh2dFilter())
                            {
                                filter.Insert(brep, control);

                                // 使用 Mesh2d 将边界表示形式转换为三角面数据
                                using (Mesh2d mesh = new Mesh2d(filter))
                                {
                                    foreach (Element2d face in mesh.Element2ds)
                                    {
                                        LogHelper.Error("element2d" + face.ToString());
                                        // Only elements with three or four nodes are used;
                                        // elements with any other node count add nothing. A quad
                                        // p0..p3 is split along the p0–p2 diagonal into (p0,p1,p2)
                                        // and (p0,p2,p3), keeping the node order in both halves.
                                        if (face.Nodes.Count() == 3)
                                        {
                                            Point3d p0 = face.Nodes.ElementAt(0).Point;
                                            Point3d p1 = face.Nodes.ElementAt(1).Point;
                                            Point3d p2 = face.Nodes.ElementAt(2).Point;
                                            ProcessTriangle(p0, p1, p2, ref Vertices, ref VerticesNormal, ref keyValuePairs_v, ref keyValuePairs_vn, ref _index_v, ref _index_vn, ref Farray_v, ref Farray_vn);
                                        }
                                        else if (face.Nodes.Count() == 4)
                                        {
                                            Point3d p0 = face.Nodes.ElementAt(0).Point;
                                            Point3d p1 = face.Nodes.ElementAt(1).Point;
                                            Point3d p2 = face.Nodes.ElementAt(2).Point;
                                            Point3d p3 = face.Nodes.ElementAt(3).Point;
                                            ProcessTriangle(p0, p1, p2, ref Vertices, ref VerticesNormal, ref keyValuePairs_v, ref keyValuePairs_vn, ref _index_v, ref _index_vn, ref Farray_v, ref Farray_vn);
                                            ProcessTriangle(p0, p2, p3, ref Vertices, ref VerticesNormal, ref keyValuePairs_v, ref keyValuePairs_vn, ref _index_v, ref _index_vn, ref Farray_v, ref Farray_vn);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                catch (OutOfMemoryException ex)
                {
                    LogHelper.Error("OutOfMemoryException" + ex.ToString());
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    LogHelper.Error("Autodesk.AutoCAD.Runtime.Exception" + ex.ToString());

                }
                catch (Autodesk.AutoCAD.BoundaryRepresentation.Exception ex)
                {
                    LogHelper.Error("Autodesk.AutoCAD.BoundaryRepresentation.Exception" + ex.ToString());

                }
                catch (Exception ex)
                {
                    LogHelper.Error("堆栈跟踪" + ex.StackTrace);
                    LogHelper.Error(ex.ToString());
                }

                // Meshing errors were caught above, so this point is reached even for a body that
                // produced no triangles. In that case the record carries empty tables.
                var REVITID = GetREVITID(ent);
                if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
                {
                    Tools.CommonVariables.RevitIds.Add(REVITID);
                }

                CadEntityBySolid cadEntityBySolid = new CadEntityBySolid()
                {
                    Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? solid3d.Handle.ToString() : extraAttributes.Handle,
                    DexId = solid3d.Handle.Value,
                    Layer = solid3d.Layer,
                    OwnerHandle = solid3d.OwnerId.Handle.ToString(),
                    Type = "Solid3d",
                    REVITID = REVITID,
                    Color = extraAttributes.ColorIndex,
                    Vertices = Vertices,
                    VerticesNormal = VerticesNormal,
                    Farray = Farray,
                    Farray_v = Farray_v,
                    Farray_vn = Farray_vn,
                    Texture = -1,//默认没有贴图
                    LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                    LineType = Tools.GetLineType(ent),
                    LinetypeScale = ent.LinetypeScale,
                    Sort = extraAttributes.Sort,
                };

                return cadEntityBySolid;
            }
            // Face path. A 3D face always has four corners, and a triangular face stores its third
            // corner again as the fourth. So equal vertex2 and vertex3 produce one triangle, and
            // any other face produces two.
            if (ent is Autodesk.AutoCAD.DatabaseServices.Face faceent)
            {

                extraAttributes.ColorIndex = GetCadColor(ent);
                var Vertices = new List<Point>();
                var VerticesNormal = new List<Point>();
                var Farray = new List<int>();
                Dictionary<Point, int> keyValuePairs_v = new Dictionary<Point, int>();
                Dictionary<Point, int> keyValuePairs_vn = new Dictionary<Point, int>();
                int _index_v = 1;
                int _index_vn = 1;
                var Farray_v = new List<int>();
                var Farray_vn = new List<int>();
                Point3d vertex0 = faceent.GetVertexAt(0);
                Point3d vertex1 = faceent.GetVertexAt(1);
                Point3d vertex2 = faceent.GetVertexAt(2);
                Point3d vertex3 = faceent.GetVertexAt(3);

                // Example: corners (0,0,0), (1,0,0), (1,1,0), (0,1,0) give triangles (0,1,2) and
                // (0,2,3). After ProcessTriangle, Farray_v is 1,2,3,1,3,4 and Farray_vn is 1,1,
                // since both halves share the normal (0,0,1).
                if (vertex2 == vertex3)
                {
                    ProcessTriangle(faceent.GetVertexAt(0),
                                    faceent.GetVertexAt(1),
                                    faceent.GetVertexAt(2),
                                    ref Vertices,
                                    ref VerticesNormal,
                                    ref keyValuePairs_v,
                                    ref keyValuePairs_vn,
                                    ref _index_v,
                                    ref _index_vn,
                                    ref Farray_v,
                                    ref Farray_vn);

                }
                else
                {
                    ProcessTriangle(faceent.GetVertexAt(0),
                                    faceent.GetVertexAt(1),
                                    faceent.GetVertexAt(2),
                                    ref Vertices,
                                    ref VerticesNormal,
                                    ref keyValuePairs_v,
                                    ref keyValuePairs_vn,
                                    ref _index_v,
                                    ref _index_vn,
                                    ref Farray_v,
                                    ref Farray_vn);
                    ProcessTriangle(faceent.GetVertexAt(0),
                         faceent.GetVertexAt(2),
                         faceent.GetVertexAt(3),
                         ref Vertices,
                         ref VerticesNormal,
                         ref keyValuePairs_v,
                         ref keyValuePairs_vn,
                         ref _index_v,
                         ref _index_vn,
                         ref Farray_v,
                         ref Farray_vn);
                }
                var REVITID = GetREVITID(ent);
                if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
                {
                    Tools.CommonVariables.RevitIds.Add(REVITID);
                }
                var lineType = Tools.GetLineType(ent);
                var cadEntityBySolid = new CadEntityBySolid()
                {
                    Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                    DexId = ent.Handle.Value,
                    Layer = ent.Layer,
                    OwnerHandle = ent.OwnerId.Handle.ToString(),
                    Type = "Face",
                    REVITID = REVITID,
                    Color = extraAttributes.ColorIndex,
                    Vertices = Vertices,
                    VerticesNormal = VerticesNormal,
                    Farray = Farray,
                    Farray_v = Farray_v,
                    Farray_vn = Farray_vn,
                    Texture = -1,//默认没有贴图
                    LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                    LineType = lineType,
                    LinetypeScale = ent.LinetypeScale,
                    Sort = extraAttributes.Sort
                };
                return cadEntityBySolid;
            }
            // Entities that are neither Solid3d nor Face return null, so callers must check the
            // result.
            return null;
            #endregion 瘦身面问题修复
        }


        /// <summary>
        /// Adds one triangle to the shared tables: one normal index goes to _farr_vn and three
        /// vertex indices go to _farr_v, in p0, p1, p2 order. The normal is the unit vector of
        /// (p1−p0)×(p2−p0), so its direction follows the winding of the points. Normals and corners
        /// are built as Point values with 4 as the last constructor argument. A key already in its
        /// dictionary reuses its index; otherwise the running counter is assigned and then
        /// advanced.
        /// </summary>
        public static void ProcessTriangle(Point3d p0, Point3d p1, Point3d p2,
            ref List<Point> Vertices, ref List<Point> VerticeNormals,
            ref Dictionary<Point, int> keyValuePairs_v, ref Dictionary<Point, int> keyValuePairs_vn,
            ref int _index_v, ref int _index_vn,
            ref List<int> _farr_v,
            ref List<int> _farr_vn)
        {
            // one fo normal processing
            Vector3d v1 = new Vector3d(p1.X - p0.X, p1.Y - p0.Y, p1.Z - p0.Z);
            Vector3d v2 = new Vector3d(p2.X - p0.X, p2.Y - p0.Y, p2.Z - p0.Z);
            Vector3d nor = v1.CrossProduct(v2).GetNormal();
            // For (0,0,0), (1,0,0), (0,1,0), the vectors v1 (1,0,0) and v2 (0,1,0) give the cross
            // product (0,0,1). On empty tables this normal gets index 1 and the corners get 1, 2
            // and 3. A later triangle with the same normal only adds another 1 to _farr_vn.
            Point _normal = new Point(nor.X, nor.Y, nor.Z, 4);
            if (!keyValuePairs_vn.ContainsKey(_normal))
            {
                keyValuePairs_vn.Add(_normal, _index_vn++);
                VerticeNormals.Add(_normal);
            }
            _farr_vn.Add(keyValuePairs_vn[_normal]);
            // two fo vertice processing
            Point3d[] ptArr = { p0, p1, p2 };
            for (int i = 0; i < 3; i++)
            {
                // Corners are merged by dictionary key, so two corners share one index only when
                // their Point values are equal as keys.
                Point v = new Point(ptArr[i].X, ptArr[i].Y, ptArr[i].Z, 4);
                if (!keyValuePairs_v.ContainsKey(v))
                {
                    keyValuePairs_v.Add(v, _index_v++);
                    Vertices.Add(v);
                }
                _farr_v.Add(keyValuePairs_v[v]);
            }
        }
        #endregion

        #region 多段线
        /// <summary>
        /// Copies a lightweight polyline's closed flag, elevation and normal, and turns its
        /// segments into AcDbSegment entries through GetVerticeList. The hatch converters also call
        /// this for temporary polylines built from boundary loops.
        /// </summary>
        public static CadEntityByPolyline CadEntityByPolyline(Polyline ent, ExtraAttributes extraAttributes)
        {
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            var lineType = Tools.GetLineType(ent);
            var cadEntityByPolyline = new CadEntityByPolyline()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "Polyline",
                Visible = ent.Visible,
                AutoDelete = ent.AutoDelete,
                Shape = ent.Closed,
                REVITID = REVITID,
                Elevation = ent.Elevation,
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z),
                Color = extraAttributes.ColorIndex,
                Vertices = GetVerticeList(ent.NumberOfVertices, ent),
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = lineType,
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort,
            };
            return cadEntityByPolyline;
        }


        #endregion 多段线

        #region 样条曲线
        /// <summary>
        /// 实体数据转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static CadEntityBySpline CadEntityBySpline(Spline ent, ExtraAttributes extraAttributes)
        {
            // Keeps the spline's degree, closed flag and NURBS knot vector, plus one point list.
            // That list holds the fit points when the spline has fit data, and the control points
            // otherwise.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            var lineType = Tools.GetLineType(ent);
            var cadEntityBySpline = new CadEntityBySpline()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "Spline",
                Visible = ent.Visible,
                Color = extraAttributes.ColorIndex,
                REVITID = REVITID,
                Degree = ent.Degree,
                Closed = ent.Closed,
                Vertices = GetVerticeListBySpline(ent),
                Knots = ent.NurbsData.GetKnots().ToArray(),
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = lineType,
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort,
            };
            return cadEntityBySpline;
        }
        #endregion 样条曲线

        #region 圆弧
        /// <summary>
        /// 实体数据转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static CadEntityByArc CadEntityByArc(Arc ent, ExtraAttributes extraAttributes)
        {
            // AngleLength is the sweep from StartAngle to EndAngle, wrapping through 0 when the
            // end is smaller. For example, start 3π/2 (4.712) and end π/2 (1.571) give 1.571 +
            // 6.283 − 4.712 = 3.142. Centre, Position and Radius are rounded with Math.Round to
            // ReservedDigits, while the angles are copied unrounded.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            var cadEntityByArc = new CadEntityByArc()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Layer = ent.Layer,
                StartAngle = ent.StartAngle,
                EndAngle = ent.EndAngle,
                Center = new Point(Math.Round(ent.Center.X, Tools.CommonVariables.ReservedDigits), Math.Round(ent.Center.Y, Tools.CommonVariables.ReservedDigits), Math.Round(ent.Center.Z, Tools.CommonVariables.ReservedDigits)),
                Position = new Point(Math.Round(ent.Center.X, Tools.CommonVariables.ReservedDigits), Math.Round(ent.Center.Y, Tools.CommonVariables.ReservedDigits), Math.Round(ent.Center.Z, Tools.CommonVariables.ReservedDigits)),
                Radius = Math.Round(ent.Radius, Tools.CommonVariables.ReservedDigits),
                Type = "Arc",
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z),
                Visible = ent.Visible,
                AutoDelete = ent.AutoDelete,
                Color = extraAttributes.ColorIndex,
                REVITID = REVITID,
                AngleLength = ent.EndAngle < ent.StartAngle ? ent.EndAngle + (2 * Math.PI) - ent.StartAngle : ent.EndAngle - ent.StartAngle,
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort

            };
            return cadEntityByArc;
        }
        #endregion 圆弧

        #region 椭圆
        /// <summary>
        /// 实体数据转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static CadEntityByEllipse CadEntityByEllipse(Autodesk.AutoCAD.DatabaseServices.Ellipse ent,
            ExtraAttributes extraAttributes)
        {
            // Angle is measured from the major axis to the world X axis, counterclockwise about Z,
            // in the range 0 to 2π. A major axis along +Y gives 3π/2, and one along +X gives 0.
            // RadiusRatio is rounded to four decimals, and AngleLength uses the same wrap rule as
            // arcs.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            };
            var xAxis = new Vector3d(1, 0, 0);
            double rotationAngle = ent.MajorAxis.GetAngleTo(xAxis, Vector3d.ZAxis);
            var cadEntityByEllipse = new CadEntityByEllipse()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Layer = ent.Layer,
                RadiusRatio = Math.Round(ent.RadiusRatio, 4),
                StartAngle = ent.StartAngle,
                EndAngle = ent.EndAngle,
                StartPoint = new Point(ent.StartPoint.X, ent.StartPoint.Y, ent.StartPoint.Z, Tools.CommonVariables.ReservedDigits),
                EndPoint = new Point(ent.EndPoint.X, ent.EndPoint.Y, ent.EndPoint.Z, Tools.CommonVariables.ReservedDigits),
                StartParam = ent.StartParam,
                EndParam = ent.EndParam,
                Angle = rotationAngle,
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z, Tools.CommonVariables.ReservedDigits),
                MajorAxis = new Point(ent.MajorAxis.X, ent.MajorAxis.Y, ent.MajorAxis.Z, Tools.CommonVariables.ReservedDigits),
                MinorAxis = new Point(ent.MinorAxis.X, ent.MinorAxis.Y, ent.MinorAxis.Z, Tools.CommonVariables.ReservedDigits),
                Center = new Point(ent.Center.X, ent.Center.Y, ent.Center.Z, Tools.CommonVariables.ReservedDigits),
                Position = new Point(ent.Center.X, ent.Center.Y, ent.Center.Z, Tools.CommonVariables.ReservedDigits),
                Lineweight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                Radius = Math.Round(ent.RadiusRatio, Tools.CommonVariables.ReservedDigits),
                MajorRadius = ent.MajorRadius, // 长半轴
                MinorRadius = ent.MinorRadius, // 短半轴
                Type = "Ellipse",
                Visible = ent.Visible,
                AutoDelete = ent.AutoDelete,
                Color = extraAttributes.ColorIndex,
                REVITID = REVITID,
                AngleLength = ent.EndAngle < ent.StartAngle ? ent.EndAngle + (2 * Math.PI) - ent.StartAngle : ent.EndAngle - ent.StartAngle,
                Sort = extraAttributes.Sort
            };
            return cadEntityByEllipse;



        }

        #endregion 椭圆


        #region 圆
        /// <summary>
        /// 实体数据转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static CadEntityByArc CadEntityByCircle(Circle ent, ExtraAttributes extraAttributes)
        {
            // A circle is written as a CadEntityByArc spanning 0 to 2π, with Type Circle and
            // AngleLength 0, so Type is what tells a full circle apart here. The centre goes
            // through Point with ReservedDigits, while Radius is copied as it is.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            var cadEntityByArc = new CadEntityByArc()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Layer = ent.Layer,
                StartAngle = 0,
                EndAngle = 2 * Math.PI,
                Center = new Point(ent.Center.X, ent.Center.Y, ent.Center.Z, CommonVariables.ReservedDigits),
                Position = new Point(ent.Center.X, ent.Center.Y, ent.Center.Z, CommonVariables.ReservedDigits),
                Radius = ent.Radius,
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z),
                Type = "Circle",
                Visible = ent.Visible,
                AutoDelete = ent.AutoDelete,
                Color = extraAttributes.ColorIndex,
                REVITID = REVITID,
                AngleLength = 0,
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort

            };
            return cadEntityByArc;
        }
        #endregion 圆


        #region 3Dpolyline

        /// <summary>
        /// 实体数据转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static CadEntityByPolyline CadEntityByPolyline2d(Autodesk.AutoCAD.DatabaseServices.Polyline2d ent
            , ExtraAttributes extraAttributes)
        {
            // Reuses the Polyline type name and the AcDbSegment list of lightweight polylines.
            // GetVerticeListbyPolyline2d fills that list only for simple 2D polylines, so
            // curve-fit and spline-fit ones come out with no segments.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            var lineType = Tools.GetLineType(ent);
            var cadEntityByPolyline = new CadEntityByPolyline()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "Polyline",
                Visible = ent.Visible,
                AutoDelete = ent.AutoDelete,
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z),
                Shape = ent.Closed,
                REVITID = REVITID,
                Color = extraAttributes.ColorIndex,
                Vertices = GetVerticeListbyPolyline2d(ent),
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = lineType,
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort
            };
            return cadEntityByPolyline;
        }
        public static CadEntityByPolyline3d CadEntityByPolyline3d(Autodesk.AutoCAD.DatabaseServices.Polyline3d ent
            , ExtraAttributes extraAttributes)
        {
            // Keeps the raw vertex positions and the PolyType enum as an int. Reading the vertices
            // opens each one through the active transaction, so this must run inside one.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            var lineType = Tools.GetLineType(ent);
            var cadEntityByPolyline = new CadEntityByPolyline3d()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "Polyline3D",
                Visible = ent.Visible,
                AutoDelete = ent.AutoDelete,
                Shape = ent.Closed,
                REVITID = REVITID,
                Color = extraAttributes.ColorIndex,
                Vertices = GetVerticeListbyPolyline3d(ent),
                PolyType = (int)ent.PolyType,
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = lineType,
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort
            };
            return cadEntityByPolyline;
        }

        #endregion 3Dpolyline


        #region 图案填充
        /// <summary>
        /// Every vertex gets start and end width 0, so the outline is drawn as a plain line.
        /// Closed is not set here. Any failure returns null, and the caller must dispose the
        /// result.
        /// </summary>
        private static Polyline GetPolylineFromBulgeVertexCollection(BulgeVertexCollection bulges)
        {
            try
            {
                // The capacity equals the vertex count, and vertices are inserted in collection
                // order. So index i in the polyline matches index i in the loop, and the bulge at
                // i applies to the segment from vertex i to vertex i+1.
                Polyline pline = new Polyline(bulges.Count);
                for (int i = 0; i < bulges.Count; i++)
                {
                    var v = bulges[i];
                    pline.AddVertexAt(i, v.Vertex, v.Bulge, 0, 0);
                }
                return pline;
            }
            catch
            {

                return null;
            }

        }
        public static CadEntityByHatch CadEntityByHatch(Entity entsource, ExtraAttributes extraAttributes, ref CadEntityList cadEntityList, ref Dictionary<string, CadBlock> blockDic)
        {
            // Copies the hatch's loops into a fresh in-memory Hatch and evaluates it. A single
            // walk over the evaluated loops then produces path text for BoundaryData and line,
            // arc, ellipse, spline and polyline records for a block. The block reference is added
            // to cadEntityList and the hatch record is returned. For non-hatch input, or when an
            // AutoCAD error escapes, the empty record made here is returned.
            var cadEntityByHatch = new CadEntityByHatch();
            // isError marks that the copy could not be evaluated. It switches BoundaryData to an
            // empty string and stops the final Dispose from touching the caller's source hatch.
            bool isError = false;
            try
            {
                if (entsource is Hatch sourceHatch)
                {
                    // The copy is not added to any database. SetDatabaseDefaults gives it default
                    // settings, and only Normal and Elevation are taken from the source before its
                    // loops are appended.
                    Hatch hatch = new Hatch();
                    hatch.SetDatabaseDefaults();
                    hatch.Normal = sourceHatch.Normal;
                    hatch.Elevation = sourceHatch.Elevation;
                    for (int m = 0; m < sourceHatch.NumberOfLoops; m++)
                    {
                        HatchLoop hatchLoop = sourceHatch.GetLoopAt(m);
                        if (hatchLoop.IsPolyline) // HatchLoop是多段线
                        {
                            BulgeVertexCollection bulges = hatchLoop.Polyline;
                            Point2dCollection points2d = new Point2dCollection();
                            DoubleCollection doubles = new DoubleCollection();
                            foreach (BulgeVertex vertex in bulges)
                            {
                                points2d.Add(vertex.Vertex);
                                doubles.Add(vertex.Bulge);
                            }
                            // The paired Add calls keep vertices and bulges index-aligned, and the
                            // loop-type flags of the source loop are passed through unchanged.
                            hatch.AppendLoop(hatchLoop.LoopType, points2d, doubles);
                        }
                        else   // HatchLoop不是多段线
                        {
                            Curve2dCollection curves = hatchLoop.Curves;
                            IntegerCollection integerCollection = new IntegerCollection();
                            // Each edge gets a code by its geometry class: 1 for LineSegment2d, 2
                            // for CircularArc2d, 3 for EllipticalArc2d and 4 for anything else.
                            // The codes line up one to one with the curves passed to AppendLoop.
                            foreach (Curve2d curve in curves)
                            {
                                if (curve is LineSegment2d line)
                                {
                                    integerCollection.Add(1);
                                }
                                else if (curve is CircularArc2d arc)
                                {
                                    integerCollection.Add(2);
                                }
                                else if (curve is EllipticalArc2d ellipticalArc)
                                {
                                    integerCollection.Add(3);
                                }
                                else
                                {
                                    integerCollection.Add(4);
                                }
                            }
                            hatch.AppendLoop(hatchLoop.LoopType, curves, integerCollection);
                        }
                    }
                    try
                    {
                        // Evaluation builds the fill of the copy. The loops read below come from
                        // whichever hatch survives this step.
                        hatch.EvaluateHatch(true);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                        // If evaluation fails, the copy is released, the source hatch is used
                        // from here on and BoundaryData is later written as "".
                        hatch.Dispose();
                        hatch = sourceHatch;
                        isError = true;
                    }
                    // The id is read from the source entity, because the copy was given no XData.
                    var REVITID = GetREVITID(entsource);
                    if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
                    {
                        Tools.CommonVariables.RevitIds.Add(REVITID);
                    }
                    // For each hatch, one StringBuilder collects the path of all loops, and five
                    // lists collect the boundary pieces by kind. The lists are merged into one
                    // block entity list after the loop.
                    var loopCount = hatch.NumberOfLoops;
                    StringBuilder svgPath = new StringBuilder();

                    var curvesLine2d = new List<CadEntityByLine>();
                    var polylines = new List<CadEntityByPolyline>();
                    var curvesEliipses = new List<CadEntityByEllipse>();
                    var curvesArc = new List<CadEntityByArc>();
                    var curvesSpline = new List<CadEntityBySpline>();
                    for (int i = 0; i < loopCount; i++)
                    {
                        HatchLoop hatchLoop1 = hatch.GetLoopAt(i);

                        // Polyline loop. The loop is also turned into a temporary Polyline so its
                        // segments get a record, and the using block disposes it right after
                        // conversion. A null from the helper only skips that record.
                        if (hatchLoop1.IsPolyline)
                        {
                            var bulges = hatchLoop1.Polyline;
                            using (Polyline pline = GetPolylineFromBulgeVertexCollection(bulges))
                            {
                                if (pline != null)
                                {
                                    polylines.Add(CadEntityByPolyline(pline, extraAttributes));
                                }
                            }
                            if (bulges != null && bulges.Count > 0)
                            {
                                Point2d startPoint = bulges[0].Vertex;
                                // A polyline loop is tagged N when IsClockwise holds or nothing has
                                // been written yet. Otherwise it is tagged H.
                                if (IsClockwise(bulges) || svgPath.Length == 0) svgPath.AppendFormat(CultureInfo.InvariantCulture, $" N M{startPoint.X.ToString("f2", CultureInfo.InvariantCulture)},{startPoint.Y.ToString("f2", CultureInfo.InvariantCulture)} ");
                                else svgPath.AppendFormat(CultureInfo.InvariantCulture, $" H M{startPoint.X.ToString("f2", CultureInfo.InvariantCulture)},{startPoint.Y.ToString("f2", CultureInfo.InvariantCulture)} ");
                                // Index (j+1) % Count wraps the last vertex back to the first, so
                                // each polyline loop is traced closed. Example: square
                                // (0,0),(10,0),(10,10),(0,10) with zero bulges, after " N
                                // M0.00,0.00 ", adds "L10.00,0.00 L10.00,10.00 L0.00,10.00
                                // L0.00,0.00 ".
                                for (int j = 0; j < bulges.Count; j++)
                                {
                                    Point2d currentPoint = bulges[j].Vertex;
                                    Point2d nextPoint = bulges[(j + 1) % bulges.Count].Vertex;
                                    double bulge = bulges[j].Bulge;

                                    // The bulge is compared with exactly 0 here, so even a tiny
                                    // nonzero bulge goes through the arc branch.
                                    if (bulge == 0)
                                    {
                                        // 绘制直线段
                                        svgPath.AppendFormat(CultureInfo.InvariantCulture, $"L{nextPoint.X.ToString("f2", CultureInfo.InvariantCulture)},{nextPoint.Y.ToString("f2", CultureInfo.InvariantCulture)} ");
                                    }
                                    else
                                    {
                                        // 绘制圆弧
                                        Point2d center;
                                        double radius, startAngle, endAngle;
                                        bool isCounterClockwise;
                                        CalculateArcParameters(currentPoint, nextPoint, bulge, out center, out radius, out startAngle, out endAngle, out isCounterClockwise);

                                        // The flag is 1 for a clockwise arc (negative bulge) and 0
                                        // for a counterclockwise one. Only the centre is cut to
                                        // two decimals; radius and angles are written with their
                                        // full invariant digits.
                                        int clockwiseFlag = (!isCounterClockwise) ? 1 : 0;
                                        svgPath.AppendFormat(CultureInfo.InvariantCulture, "R{0},{1},{2},{3},{4},{5} ", center.X.ToString("f2", CultureInfo.InvariantCulture), center.Y.ToString("f2", CultureInfo.InvariantCulture), radius, startAngle, endAngle, clockwiseFlag);
                                    }
                                }
                            }
                        }
                        else
                        {
                            var cruves = hatchLoop1.Curves;
                            // Curve loop. The path text comes from
                            // ConvertHatchLoopCurvesToSvgPath, while the records are built in the
                            // loop below, so the two can differ by curve type. For example,
                            // circular arcs become sampled L commands in the path but Arc records
                            // in the block.
                            if (cruves != null && cruves.Count > 0)
                            {
                                Point2d startPoint = cruves[0].StartPoint;
                                if (IsClockwise(cruves) || svgPath.Length == 0) svgPath.AppendFormat(CultureInfo.InvariantCulture, $" N M{startPoint.X.ToString("f2", CultureInfo.InvariantCulture)},{startPoint.Y.ToString("f2", CultureInfo.InvariantCulture)} ");
                                else svgPath.AppendFormat(CultureInfo.InvariantCulture, $" H M{startPoint.X.ToString("f2", CultureInfo.InvariantCulture)},{startPoint.Y.ToString("f2", CultureInfo.InvariantCulture)} ");

                                // This text has L commands and, for a spline edge, an S command
                                // with its control points. Arcs and ellipses are flattened to ten
                                // sample points each.
                                svgPath.Append(ConvertHatchLoopCurvesToSvgPath(hatchLoop1));
                                try
                                {
                                    // Each 2D edge is lifted to 3D at the hatch elevation. It is
                                    // wrapped in a temporary entity outside the database only long
                                    // enough to run the matching converter, then disposed. An
                                    // AutoCAD error on one edge ends the remaining edges of this
                                    // loop but keeps the records already added.
                                    foreach (Curve2d curve in cruves)
                                    {
                                        if (curve is LineSegment2d line)
                                        {
                                            var start3dPoint = new Point3d(line.StartPoint.X, line.StartPoint.Y, hatch.Elevation);
                                            var end3dPoint = new Point3d(line.EndPoint.X, line.EndPoint.Y, hatch.Elevation);
                                            Line dbLine = new Line(start3dPoint, end3dPoint);
                                            curvesLine2d.Add(CadEntityByLine(dbLine, extraAttributes));

                                            dbLine.Dispose();
                                        }
                                        else if (curve is CircularArc2d arc)
                                        {
                                            //循环已经有了，这里直接解析，不需要再次遍历了
                                            Point3d center = new Point3d(arc.Center.X, arc.Center.Y, hatch.Elevation);
                                            double radius = arc.Radius;
                                            double startAngle = arc.StartAngle;
                                            double endAngle = arc.EndAngle;
                                            // An Arc built without a normal lies in the XY plane,
                                            // and the 2D arc's start and end angles are passed
                                            // directly as the Arc's angles.
                                            Arc dbArc = new Arc(center, radius, startAngle, endAngle);
                                            curvesArc.Add(CadEntityByArc(dbArc, extraAttributes));

                                            dbArc.Dispose();
                                        }
                                        else if (curve is EllipticalArc2d ellipticalArc)
                                        {
                                            Point3d center = new Point3d(ellipticalArc.Center.X, ellipticalArc.Center.Y, hatch.Elevation);
                                            Vector3d majorAxis = new Vector3d(ellipticalArc.MajorAxis.X, ellipticalArc.MajorAxis.Y, 0d);
                                            // Example: MajorRadius 4 and MinorRadius 2 give
                                            // radiusRatio 0.5. The major axis keeps its 2D
                                            // direction with Z set to 0.
                                            double radiusRatio = ellipticalArc.MinorRadius / ellipticalArc.MajorRadius;
                                            double startAngle = ellipticalArc.StartAngle;
                                            double endAngle = ellipticalArc.EndAngle;
                                            Ellipse dbEllipse = new Ellipse(center, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis, majorAxis, radiusRatio, startAngle, endAngle);
                                            curvesEliipses.Add(CadEntityByEllipse(dbEllipse, extraAttributes));

                                            dbEllipse.Dispose();
                                        }
                                        else if (curve is CompositeCurve2d || curve is ExternalCurve2d || curve is OffsetCurve2d || curve is NurbCurve2d)
                                        {
                                            // NurbCurve2d is tested here, before the
                                            // SplineEntity2d branch, so NURBS edges become
                                            // 20-point polylines of straight, zero-width segments
                                            // at the hatch elevation.
                                            Point2dCollection points = new Point2dCollection(curve.GetSamplePoints(20));

                                            // 创建一个多段线
                                            Polyline polyline2d = new Polyline();

                                            // 将所有点添加到多段线
                                            for (int pt = 0; pt < points.Count; pt++)
                                            {
                                                polyline2d.AddVertexAt(pt, points[pt], 0, 0, 0);
                                            }

                                            polyline2d.Elevation = hatch.Elevation;
                                            polylines.Add(CadEntityByPolyline(polyline2d, extraAttributes));

                                            polyline2d.Dispose();

                                        }
                                        else if (curve is SplineEntity2d spline)
                                        {
                                            var points = new Point3dCollection();
                                            double startParam = spline.StartParameter;
                                            // Dividing by 29 puts sample 0 at StartParameter and
                                            // sample 29 exactly at EndParameter. For parameters 0
                                            // to 1, the step is 1/29 and the last sample is 29/29
                                            // = 1.
                                            double paramIncrement = (spline.EndParameter - startParam) / 29;   // 30 points

                                            for (int sample = 0; sample < 30; sample++)
                                            {
                                                double param = startParam + sample * paramIncrement;
                                                Point2d pt = spline.EvaluatePoint(param);
                                                points.Add(new Point3d(pt.X, pt.Y, hatch.Elevation));
                                            }

                                            // The samples become fit points of a new Spline, with
                                            // 3 and 0.01 passed as its order and fit-tolerance
                                            // arguments.
                                            var ACADSpline = new Spline(points, 3, 0.01);
                                            curvesSpline.Add(CadEntityBySpline(ACADSpline, extraAttributes));
                                            ACADSpline.Dispose();
                                        }
                                        else
                                        {
                                            // An unhandled curve type adds no record. Its part of
                                            // the path depends only on
                                            // ConvertHatchLoopCurvesToSvgPath.
                                            LogHelper.Debug(curve.GetType().ToString() + " is not supported for SVG conversion.");
                                        }
                                    }
                                }
                                catch (Autodesk.AutoCAD.Runtime.Exception e)
                                {
                                    LogHelper.Error(e.Message + "|" + e.StackTrace);

                                }
                            }
                        }
                    }
                    // None of the loop branches writes a Z, so the path ends with a single Z after
                    // the last loop.
                    if (svgPath.ToString().IndexOf("Z") == -1)
                    {
                        svgPath.AppendFormat("{0}", "Z");
                    }
                    // The pieces were built from the loops' 2D coordinates, with Z at the
                    // elevation. The reference below uses hatch.Ecs as its transform to place
                    // them.
                    var blockEntityList = new CadEntityList();
                    blockEntityList.CadEntityByLine.AddRange(curvesLine2d);
                    blockEntityList.CadEntityByPolylines.AddRange(polylines);
                    blockEntityList.CadEntityByArcs.AddRange(curvesArc);
                    blockEntityList.CadEntityByEllipses.AddRange(curvesEliipses);
                    blockEntityList.CadEntityBySpline.AddRange(curvesSpline);
                    // As with MText, a handle already in blockDic keeps its first block.
                    if (!blockDic.ContainsKey(entsource.Handle.ToString()))
                    {
                        blockDic.Add(entsource.Handle.ToString(), new CadBlock() { Name = entsource.Handle.ToString(), Entities = blockEntityList });
                    }
                    CadEntityByBlockReference cadEntityByBlockReference;
                    if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
                    {
                        Tools.CommonVariables.RevitIds.Add(REVITID);
                    }
                    // Ecs maps the hatch's own coordinate system to world, and ToArray flattens it
                    // into the reference's BlockTransform. Position, Rotation and Scale stay
                    // neutral because the matrix carries the placement.
                    var blockTransform = hatch.Ecs.ToArray();
                    //写入块定义
                    cadEntityByBlockReference = new CadEntityByBlockReference()
                    {
                        Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? entsource.Handle.ToString() : extraAttributes.Handle,
                        BlockHandle = entsource.Handle.ToString(),
                        DexId = entsource.Handle.Value,
                        Layer = entsource.Layer,
                        OwnerHandle = entsource.OwnerId.Handle.ToString(),
                        Type = "INSERT",
                        IsInsertBlock = extraAttributes.IsInsertBlock,
                        Visible = hatch.Visible,
                        AutoDelete = hatch.AutoDelete,
                        Position = new Point(0, 0, 0),
                        Rotation = 0,
                        Scale = new Point(1, 1, 1),
                        REVITID = REVITID,
                        Name = entsource.Handle.ToString(),//块名称默认为句柄
                        Normal = new Point(hatch.Normal.X, hatch.Normal.Y, hatch.Normal.Z),
                        Color = extraAttributes.ColorIndex,
                        AttributeReferences = new List<CadEntityByText>(),
                        LineWeight = Tools.GetLineWeightValue(hatch, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                        LineType = Tools.GetLineType(hatch),
                        LinetypeScale = hatch.LinetypeScale,
                        Sort = extraAttributes.Sort,
                        BlockTransform = blockTransform
                    };
                    // The reference is appended to the caller's list while the hatch record is the
                    // return value, so one call yields two outputs.
                    cadEntityList.CadEntityByBlockReferences.Add(cadEntityByBlockReference);
                    try
                    {
                        // HatchType is fixed at 1 on this path. CadEntityByHatch2 derives it from
                        // the hatch's pattern and gradient flags instead.
                        cadEntityByHatch = new CadEntityByHatch()
                        {
                            BoundaryData = isError ? "" : svgPath.ToString(),
                            DexId = entsource.Handle.Value,
                            OwnerHandle = entsource.OwnerId.Handle.ToString(),
                            Type = "Hatch",
                            Color = extraAttributes.ColorIndex,
                            Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? entsource.Handle.ToString() : extraAttributes.Handle,
                            Layer = entsource.Layer,
                            REVITID = REVITID,
                            Elevation = hatch.Elevation,
                            Normal = new Point(hatch.Normal.X, hatch.Normal.Y, hatch.Normal.Z, CommonVariables.ReservedDigits),
                            Texture = -1,
                            PatternScale = hatch.PatternScale,
                            Sort = extraAttributes.Sort,
                            HatchType = 1,
                        };
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                    {
                        LogHelper.Error(CommonVariables.dwgFileName + ":" + e.ToString() + e.TargetSite.Name);
                    }
                    // When evaluation failed, hatch refers to the caller's source entity, which
                    // must not be disposed here. The private copy was already released in the
                    // catch.
                    if (!isError)
                    {
                        hatch.Dispose();
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime errors are caught; other exception types leave the method.
                // The log line holds the drawing file name and the name of the failing method.
                LogHelper.Error(CommonVariables.dwgFileName + ":" + ex.ToString() + ex.TargetSite.Name);
            }
            return cadEntityByHatch;
        }


        public static CadEntityByHatch CadEntityByHatch2(Entity entsource, ExtraAttributes extraAttributes, ref CadEntityList cadEntityList, ref Dictionary<string, CadBlock> blockDic)
        {
            // Non-hatch input gives an empty record and leaves both ref collections unchanged.
            if (!(entsource is Hatch hatch))
                return new CadEntityByHatch();

            CadEntityByHatch cadEntityByHatch = new CadEntityByHatch();

            try
            {
                // Copies the loops the same way as CadEntityByHatch. Here the copy lives in a
                // using block and is always disposed at the end, and its loops, not the source's,
                // are what the path and pieces are read from.
                using (var newHatch = new Hatch())
                {
                    // 复制原始Hatch属性
                    newHatch.SetDatabaseDefaults();
                    newHatch.Normal = hatch.Normal;
                    newHatch.Elevation = hatch.Elevation;

                    // 重建边界环
                    for (int i = 0; i < hatch.NumberOfLoops; i++)
                    {
                        var loop = hatch.GetLoopAt(i);
                        if (loop.IsPolyline)
                        {
                            var bulges = loop.Polyline;
                            var points = new Point2dCollection();
                            var bulgeArray = new DoubleCollection();
                            foreach (BulgeVertex bv in bulges)
                            {
                                points.Add(bv.Vertex);
                                bulgeArray.Add(bv.Bulge);
                            }
                            newHatch.AppendLoop(loop.LoopType, points, bulgeArray);
                        }
                        else
                        {
                            var curves = loop.Curves;
                            var edgeTypes = new IntegerCollection();
                            foreach (Curve2d curve in curves)
                            {
                                edgeTypes.Add(curve is LineSegment2d ? 1 :
                                             curve is CircularArc2d ? 2 :
                                             curve is EllipticalArc2d ? 3 : 4);
                            }
                            newHatch.AppendLoop(loop.LoopType, curves, edgeTypes);
                        }
                    }

                    try
                    {
                        newHatch.EvaluateHatch(true);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                        // Rethrowing means an evaluation failure is not absorbed here. An AutoCAD
                        // runtime error is logged by the outer catch and the empty record is
                        // returned, while any other exception type leaves the method.
                        throw;
                    }

                    // 生成SVG路径
                    var svgBuilder = new StringBuilder();
                    var entityList = new CadEntityList();

                    for (int i = 0; i < newHatch.NumberOfLoops; i++)
                    {
                        var loop = newHatch.GetLoopAt(i);
                        // The prefix comes from the loop-type flags, not from winding: N when the
                        // External bit is set, and H otherwise. For example, a loop typed External
                        // | Polyline gets N.
                        string command = (loop.LoopType & HatchLoopTypes.External) != 0 ? "N" : "H";

                        if (loop.IsPolyline)
                        {
                            svgBuilder.Append(ProcessPolylineLoop(loop.Polyline, command, extraAttributes, ref entityList));
                        }
                        else
                        {
                            // Curve loops are lifted to the source hatch's elevation, which equals
                            // the copy's, since the copy took it at the top.
                            svgBuilder.Append(ProcessCurveLoop(loop, command, hatch.Elevation, extraAttributes, ref entityList));
                        }
                    }

                    string svgPath = svgBuilder.ToString();
                    Console.WriteLine(svgPath);
                    // The boundary pieces become a block named by the hatch's handle, and a
                    // reference places them by the hatch's ECS.
                    if (!blockDic.ContainsKey(hatch.Handle.ToString()))
                    {
                        blockDic.Add(hatch.Handle.ToString(), new CadBlock() { Name = hatch.Handle.ToString(), Entities = entityList });
                    }
                    // REVITID is the fixed text "revitid" in both records here, and this method
                    // does not update the shared RevitIds list.
                    cadEntityList.CadEntityByBlockReferences.Add(new CadEntityByBlockReference()
                    {
                        Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? hatch.Handle.ToString() : extraAttributes.Handle,
                        BlockHandle = hatch.Handle.ToString(),
                        DexId = hatch.Handle.Value,
                        Layer = hatch.Layer,
                        OwnerHandle = hatch.OwnerId.Handle.ToString(),
                        Type = "INSERT",
                        IsInsertBlock = extraAttributes.IsInsertBlock,
                        Visible = hatch.Visible,
                        AutoDelete = hatch.AutoDelete,
                        Position = new Point(0, 0, 0),
                        Rotation = 0,
                        Scale = new Point(1, 1, 1),
                        REVITID = "revitid",
                        Name = hatch.Handle.ToString(),
                        Normal = new Point(hatch.Normal.X, hatch.Normal.Y, hatch.Normal.Z),
                        Color = extraAttributes.ColorIndex,
                        AttributeReferences = new List<CadEntityByText>(),
                        LineWeight = Tools.GetLineWeightValue(hatch, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                        LineType = Tools.GetLineType(hatch),
                        LinetypeScale = hatch.LinetypeScale,
                        Sort = extraAttributes.Sort,
                        BlockTransform = hatch.Ecs.ToArray()
                    });
                    // HatchType is 3 when IsHatch is set, otherwise 2 when the fill is both solid
                    // and gradient, otherwise 1. For example, IsHatch false, IsSolidFill true and
                    // IsGradient false give 1.
                    cadEntityByHatch = new CadEntityByHatch()
                    {
                        BoundaryData = svgPath,
                        DexId = hatch.Handle.Value,
                        OwnerHandle = hatch.OwnerId.Handle.ToString(),
                        Type = "Hatch",
                        Color = extraAttributes.ColorIndex,
                        Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? hatch.Handle.ToString() : extraAttributes.Handle,
                        Layer = hatch.Layer,
                        REVITID = "revitid",
                        Elevation = hatch.Elevation,
                        Normal = new Point(hatch.Normal.X, hatch.Normal.Y, hatch.Normal.Z, CommonVariables.ReservedDigits),
                        Texture = -1,
                        PatternScale = hatch.PatternScale,
                        Sort = extraAttributes.Sort,
                        HatchType = hatch.IsHatch ? 3 : (hatch.IsSolidFill && hatch.IsGradient ? 2 : 1),
                    };

                    return cadEntityByHatch;

                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                LogHelper.Error("Hatch Optimization Error: " + ex.Message);
            }


            // Reached after a caught AutoCAD error, returning the empty record made at the top.
            // Anything already added to blockDic or cadEntityList before the error stays there.
            return cadEntityByHatch;
        }

        private static string ProcessPolylineLoop(BulgeVertexCollection vertices, string cmd, ExtraAttributes attr, ref CadEntityList entityList)
        {
            // Writes one closed loop: the command letter and a move to the first vertex, then one
            // L or R per vertex with the last wrapping to the first, then "Z ". The loop is also
            // recorded as a polyline in entityList. Null or empty input gives an empty string and
            // no record.
            if (vertices == null || vertices.Count == 0)
                return "";

            var path = new StringBuilder();
            using (var pline = GetPolylineFromBulgeVertexCollection(vertices))
            {
                if (pline != null)
                {
                    entityList.CadEntityByPolylines.Add(CadEntityByPolyline(pline, attr));
                }
            }
            var start = vertices[0].Vertex;
            // Items such as {1:f2} under the invariant culture round to two decimals with a point
            // separator. For example, start (3.456, -1) with cmd N gives " N M3.46,-1.00 ".
            path.AppendFormat(CultureInfo.InvariantCulture, " {0} M{1:f2},{2:f2} ", cmd, start.X, start.Y);

            for (int i = 0; i < vertices.Count; i++)
            {
                var currentVertex = vertices[i].Vertex;
                var nextVertex = vertices[(i + 1) % vertices.Count].Vertex;
                double bulge = vertices[i].Bulge;

                // Bulges within 1e-6 of zero count as straight here, while CadEntityByHatch tests
                // for exactly 0.
                if (Math.Abs(bulge) < 1e-6) // 直线段
                {
                    path.AppendFormat(CultureInfo.InvariantCulture, "L{0:f2},{1:f2} ", nextVertex.X, nextVertex.Y);
                }
                else // 圆弧段
                {
                    // Example with a quarter-circle bulge, tan(π/8) ≈ 0.4142, from (0,0) to (2,0).
                    // The result is centre (1,1), radius 1.414, angles −3π/4 and −π/4 and flag 0,
                    // written as "R1.00,1.00,1.41,-2.3562,-0.7854,0 ".
                    CalculateArcParameters(currentVertex, nextVertex, bulge,
                        out var center, out double radius, out double startAngle, out double endAngle, out bool isCCW);

                    // The final R field is 1 when the bulge is negative (clockwise) and 0
                    // otherwise. Angles are written to four decimals.
                    int clockwiseFlag = isCCW ? 0 : 1;
                    path.AppendFormat(CultureInfo.InvariantCulture,
                        "R{0:f2},{1:f2},{2:f2},{3:f4},{4:f4},{5} ", center.X, center.Y, radius, startAngle, endAngle, clockwiseFlag);
                }
            }

            path.Append("Z ");
            return path.ToString();
        }

        private static string ProcessCurveLoop(HatchLoop loop, string cmd, double elevation, ExtraAttributes attr, ref CadEntityList entityList)
        {
            // Works like ProcessPolylineLoop, but per edge. Lines give L to the end point,
            // circular arcs give R, elliptical arcs give E, and any other curve is sampled into L
            // commands. Each edge also becomes a record at the given elevation. The move goes to
            // the first curve's start, and the trailing "Z " closes the loop.
            var path = new StringBuilder();
            var curves = loop.Curves;

            if (curves == null || curves.Count == 0)
                return "";

            // 起点标记
            var startPoint = curves[0].StartPoint;
            path.AppendFormat(CultureInfo.InvariantCulture,
                " {0} M{1:f2},{2:f2} ", cmd, startPoint.X, startPoint.Y);

            foreach (Curve2d curve in curves)
            {
                switch (curve)
                {
                    case LineSegment2d line:
                        var endPoint = line.EndPoint;
                        path.AppendFormat(CultureInfo.InvariantCulture,
                            "L{0:f2},{1:f2} ", endPoint.X, endPoint.Y);

                        var dbLine = new Line(
                            new Point3d(line.StartPoint.X, line.StartPoint.Y, elevation),
                            new Point3d(endPoint.X, endPoint.Y, elevation));

                        entityList.CadEntityByLine.Add(CadEntityByLine(dbLine, attr));

                        dbLine.Dispose();
                        break;

                    case CircularArc2d arc:
                        var center = arc.Center;
                        double radius = arc.Radius;
                        double startAng = arc.StartAngle;
                        double endAng = arc.EndAngle;
                        // The flag follows the 2D arc's own direction: 1 when IsClockWise holds, 0
                        // otherwise. This is the same meaning as the flag written for polyline
                        // bulges.
                        int clockwiseFlag = arc.IsClockWise ? 1 : 0;

                        path.AppendFormat(CultureInfo.InvariantCulture,
                            "R{0:f2},{1:f2},{2:f2},{3:f4},{4:f4},{5} ", center.X, center.Y, radius, startAng, endAng, clockwiseFlag);

                        var dbArc = new Arc(
                            new Point3d(center.X, center.Y, elevation),
                            radius, startAng, endAng);
                        entityList.CadEntityByArcs.Add(CadEntityByArc(dbArc, attr));

                        dbArc.Dispose();
                        break;

                    case EllipticalArc2d ellipse:
                        var ellipseCenter = ellipse.Center;
                        double axisRatio = ellipse.MinorRadius / ellipse.MajorRadius;
                        var axis = ellipse.MajorAxis;
                        // rotation is the major axis's angle from +X, so the E fields are centre
                        // X, centre Y, major radius, minor/major ratio, rotation, start angle and
                        // end angle. For example, major axis (0,3) with radii 3 and 1.5 gives
                        // ratio 0.50 and rotation 1.5708.
                        double rotation = axis.Angle;

                        path.AppendFormat(CultureInfo.InvariantCulture,
                            "E{0:f2},{1:f2},{2:f2},{3:f2},{4:f4},{5:f4},{6:f4} ", ellipseCenter.X, ellipseCenter.Y, ellipse.MajorRadius, axisRatio, rotation, ellipse.StartAngle, ellipse.EndAngle);

                        var dbEllipse = new Ellipse(
                            new Point3d(ellipseCenter.X, ellipseCenter.Y, elevation),
                            Vector3d.ZAxis,
                            new Vector3d(axis.X, axis.Y, 0),
                            axisRatio,
                            ellipse.StartAngle,
                            ellipse.EndAngle);
                        entityList.CadEntityByEllipses.Add(CadEntityByEllipse(dbEllipse, attr));

                        dbEllipse.Dispose();
                        break;

                    default:
                        // Other curves are sampled at 30 points. The first sample is not written
                        // to the path, since the pen is expected at the curve's start, which
                        // leaves 29 L commands. The same samples form an open, zero-width polyline
                        // record.
                        var sampledPoints = new Point2dCollection(curve.GetSamplePoints(30));

                        using (var pline = new Polyline())
                        {
                            for (int i = 0; i < sampledPoints.Count; i++)
                            {
                                pline.AddVertexAt(i, sampledPoints[i], 0, 0, 0);

                                if (i > 0) // 使用直线连接
                                    path.AppendFormat(CultureInfo.InvariantCulture,
                                        "L{0:f2},{1:f2} ", sampledPoints[i].X, sampledPoints[i].Y);
                            }

                            pline.Closed = false;
                            entityList.CadEntityByPolylines.Add(CadEntityByPolyline(pline, attr));
                        }
                        break;
                }
            }

            path.Append("Z ");
            return path.ToString();
        }

        public static int GetCadColor(Entity ent)
        {
            // ByLayer and ByBlock map to the sentinels −1 and −2. Every other colour method, ByAci
            // included, is packed from its RGB value as R·16⁴ + G·16² + B and looked up in the
            // shared ColorIndexDic. A packed value not seen before takes the current ColorIndex,
            // which then advances. Example: starting at 5, red (16711680) gets 5, green (65280)
            // gets 6, and red seen again returns 5.
            var color = ent.Color;
            switch (ent.Color.ColorMethod)
            {
                case ColorMethod.ByLayer:

                    return -1;
                case ColorMethod.ByBlock:

                    return -2;
                case ColorMethod.ByAci:
                default:
                    var value = color.ColorValue;
                    // Math.Pow returns a double, so the sum is a double that is cast back to int
                    // for the key. The largest value, 255·65536 + 255·256 + 255 = 16777215, fits
                    // in an int.
                    var cadColorvalue = value.R * (Math.Pow(16, 4)) + value.G * (Math.Pow(16, 2)) + value.B;
                    int cadColorIndex = 0;
                    if (!Tools.CommonVariables.ColorIndexDic.ContainsKey((int)cadColorvalue))
                    {
                        Tools.CommonVariables.ColorIndexDic.Add((int)cadColorvalue, Tools.CommonVariables.ColorIndex);
                        cadColorIndex = Tools.CommonVariables.ColorIndex;
                        Tools.CommonVariables.ColorIndex++;
                    }
                    else
                    {
                        cadColorIndex = Tools.CommonVariables.ColorIndexDic[(int)cadColorvalue];
                    }

                    return cadColorIndex;
            }

        }




        // 将HatchLoop转换为SVG路径格式
        public static StringBuilder ConvertHatchLoopCurvesToSvgPath(HatchLoop loop)
        {
            // Lines, sampled circular or elliptical arcs and spline control points add text.
            // Composite, external and offset curves add nothing here.
            StringBuilder svgPath = new StringBuilder();
            // NurbCurve2d is not in the skipped group, so as a SplineEntity2d it reaches
            // ProcessSpline and adds an S command.
            foreach (var curve in loop.Curves)
            {
                if (curve is LineSegment2d line)
                {
                    svgPath.Append(ProcessLineSegment(line));
                }
                else if (curve is CircularArc2d arc)
                {
                    svgPath.Append(ProcessCircularArc(arc));
                }
                else if (curve is EllipticalArc2d ellipticalArc)
                {
                    svgPath.Append(ProcessEllipticalArc(ellipticalArc));
                }
                else if (curve is CompositeCurve2d || curve is ExternalCurve2d || curve is OffsetCurve2d)
                {
                    // CompositeCurve2d 可能有复杂的曲线组成，这里需要进一步处理
                    // ExternalCurve2d 表示外部曲线，需要从文件或数据库中加载
                    // OffsetCurve2d 表示偏移曲线，需要根据父曲线和偏移距离计算
                }
                else if (curve is SplineEntity2d spline)
                {
                    svgPath.Append(ProcessSpline(spline));
                }
                else
                {
                    LogHelper.Debug(curve.GetType().ToString() + " is not supported for SVG conversion.");
                }
            }

            return svgPath;
        }

        private static StringBuilder ProcessLineSegment(LineSegment2d line)
        {
            StringBuilder svgPath = new StringBuilder();

            // Only the end point is written. The start is taken to be wherever the previous
            // command left the pen.
            svgPath.AppendFormat(CultureInfo.InvariantCulture, $"L{line.EndPoint.X.ToString("f2", CultureInfo.InvariantCulture)},{line.EndPoint.Y.ToString("f2", CultureInfo.InvariantCulture)} ");

            return svgPath;
        }

        private static StringBuilder ProcessCircularArc(CircularArc2d arc)
        {
            StringBuilder svgPath = new StringBuilder();
            // Ten sample points along the arc, each written as an L command with two invariant
            // decimals. Formatting happens before AppendFormat, so the thread culture plays no
            // part.
            var arcPoint = arc.GetSamplePoints(10);
            for (int i = 0; i < arcPoint.Length; i++)
            {
                svgPath.AppendFormat("L{0},{1} ", arcPoint[i].X.ToString("f2", CultureInfo.InvariantCulture), (arcPoint[i].Y).ToString("f2", CultureInfo.InvariantCulture));
            }

            return svgPath;
        }

        private static StringBuilder ProcessEllipticalArc(EllipticalArc2d ellipticalArc)
        {
            StringBuilder svgPath = new StringBuilder();
            // Same ten-point sampling as ProcessCircularArc, applied to the elliptical arc.
            var arcPoint = ellipticalArc.GetSamplePoints(10);
            for (int i = 0; i < arcPoint.Length; i++)
            {
                svgPath.AppendFormat("L{0},{1} ", arcPoint[i].X.ToString("f2", CultureInfo.InvariantCulture), (arcPoint[i].Y).ToString("f2", CultureInfo.InvariantCulture));
            }
            return svgPath;
        }


        private static StringBuilder ProcessSpline(SplineEntity2d spline)
        {


            StringBuilder svgPath = new StringBuilder();

            // 检查节点数量是否合理
            if (spline.NumControlPoints < 2)
                return new StringBuilder();

            // The loop starts at index 1, leaving out control point 0. The rest follow S as one
            // comma-separated run with the trailing comma trimmed, and no space is added
            // afterwards. For example, control points (0,0), (5,5), (10,0) give
            // "S5.00,5.00,10.00,0.00".
            svgPath.Append($"S");

            for (int i = 1; i < spline.NumControlPoints; i++)
            {
                var point = spline.GetControlPointAt(i);
                svgPath.AppendFormat(CultureInfo.InvariantCulture, $"{point.X.ToString("f2", CultureInfo.InvariantCulture)},{point.Y.ToString("f2", CultureInfo.InvariantCulture)},");
            }


            return new StringBuilder(svgPath.ToString().TrimEnd(','));

        }




        /// <summary>
        /// Turns a bulge segment into centre, radius and end angles. A positive bulge below 1 puts
        /// the centre to the left of the start→end direction, and a negative one above -1 puts it
        /// to the right; past a half circle the sides swap.
        /// </summary>
        private static void CalculateArcParameters(Point2d start, Point2d end, double bulge,
            out Point2d center, out double radius, out double startAngle, out double endAngle, out bool isCounterClockwise)
        {
            // 计算两点之间的中点和距离
            Point2d midpoint = new Point2d((start.X + end.X) / 2, (start.Y + end.Y) / 2);
            // Worked case: (0,0) to (2,0) with bulge 1, a half circle. The chord is 2 and
            // 2·atan(1) = π/2, so radius = 2/(2·1) = 1. Since 1 − bulge² is 0, the centre offset
            // is 0 and the centre is the midpoint (1,0). The start angle is π, the end angle is 0,
            // and the arc is counterclockwise.
            double chordLength = start.GetDistanceTo(end);

            // 计算半径
            radius = Math.Abs(chordLength / (2 * Math.Sin(2 * Math.Atan(bulge))));

            // 计算弧的偏移角度
            double offsetAngle = Math.Atan(bulge);

            // 计算圆心坐标
            double cosTheta = chordLength / 2 * chordLength / 2;
            // Because radius = chord / (2·|sin(2·atan(bulge))|) is never below half the chord,
            // radius² − (chord/2)² is never negative and the square root stays real. An arc of
            // more than half a circle (|bulge| > 1) has its centre on the other side of the chord.
            double sinTheta = Math.Sqrt(radius * radius - cosTheta) * Math.Sign(1 - bulge * bulge);
            // dx and dy are the chord direction scaled by the signed centre distance. A
            // zero-length chord makes these divisions 0/0, so the centre and angles come out NaN.
            double dy = sinTheta * (end.Y - start.Y) / chordLength;
            double dx = sinTheta * (end.X - start.X) / chordLength;
            if (bulge > 0)
            {
                center = new Point2d(midpoint.X - dy, midpoint.Y + dx);
                isCounterClockwise = true; // 如果bulge是正数，表示弧是逆时针方向
            }
            else
            {
                center = new Point2d(midpoint.X + dy, midpoint.Y - dx);
                isCounterClockwise = false; // 如果bulge是负数，表示弧是顺时针方向
            }

            // 计算起始角度和终止角度
            startAngle = Math.Atan2(start.Y - center.Y, start.X - center.X);
            endAngle = Math.Atan2(end.Y - center.Y, end.X - center.X);
        }

        private static bool IsClockwise(Curve2dCollection curves)
        {
            // Sums (x₂−x₁)(y₂+y₁) over each curve's own start and end points, so arcs count as
            // their chords and gaps between curves are ignored. A sum below zero returns true. For
            // example, a square traced (0,0)→(1,0)→(1,1)→(0,1) sums to −2 and gives true.
            double sum = 0;
            for (int i = 0; i < curves.Count; i++)
            {
                var curve = curves[i];
                if (curve != null)
                {
                    sum += (curve.EndPoint.X - curve.StartPoint.X) * (curve.EndPoint.Y + curve.StartPoint.Y);
                }
            }
            return sum < 0; // 顺时针为负，逆时针为正
        }

        private static bool IsClockwise(BulgeVertexCollection bulgeVertices)
        {
            // Same sum over the vertices, wrapping from the last back to the first, with bulges
            // ignored. An empty collection sums to 0 and returns false.
            double sum = 0;
            for (int i = 0; i < bulgeVertices.Count; i++)
            {
                Point2d current = bulgeVertices[i].Vertex;
                Point2d next = bulgeVertices[(i + 1) % bulgeVertices.Count].Vertex;
                sum += (next.X - current.X) * (next.Y + current.Y);
            }
            return sum < 0; // 顺时针为负，逆时针为正
        }







        /// <summary>
        /// 将顶点坐标转换为顶点的数据的结构
        /// </summary>
        /// <param name="vertexCount"></param>
        /// <param name="polyline"></param>
        /// <returns></returns>
        private static List<AcDbSegment> GetVerticeList(int vertexCount, Polyline polyline)
        {
            // 获取顶点坐标的数据
            List<AcDbSegment> _list = new List<AcDbSegment>();
            // 多段线的方法
            // AllSegmentTypes
            // 输出:
            // End = 2,宽线线段，圆弧，直线
            // Arc = 1 多段线的弧线段
            // Line = 0 多段线的直接
            // MinValue = -1 段的最小类型
            // 参考：https://help.autodesk.com/view/OARX/2018/ENU/?guid=OARX-ManagedRefGuide-Autodesk_AutoCAD_DatabaseServices_SegmentType_Line
            try
            {
                // One entry per segment index. Segment types other than Line and Arc add nothing,
                // so the list can be shorter than vertexCount.
                for (int i = 0; i < vertexCount; i++)
                {
                    // Bulge and widths are read for every index before the type check. Line
                    // segments get a fixed normal of (0,0,1), while arc segments take the arc's
                    // own normal and centre.
                    SegmentType type = polyline.GetSegmentType(i);
                    double bulge = polyline.GetBulgeAt(i);
                    double startwidth = polyline.GetStartWidthAt(i);
                    double endwidth = polyline.GetEndWidthAt(i);
                    if (type == SegmentType.Line)
                    {
                        LineSegment3d segment = polyline.GetLineSegmentAt(i);
                        _list.Add(new AcDbSegment()
                        {
                            EndPoint = new Point(segment.EndPoint.X, segment.EndPoint.Y, segment.EndPoint.Z, CommonVariables.ReservedDigits),
                            StartPoint = new Point(segment.StartPoint.X, segment.StartPoint.Y, segment.StartPoint.Z, CommonVariables.ReservedDigits),
                            Normal = new Point(0, 0, 1),//直线
                            Bulge = bulge,
                            StartWidth = startwidth,
                            EndWidth = endwidth,

                        });
                    }
                    else if (type == SegmentType.Arc)
                    {
                        CircularArc3d segment = polyline.GetArcSegmentAt(i);
                        _list.Add(new AcDbSegment()
                        {
                            EndPoint = new Point(segment.EndPoint.X, segment.EndPoint.Y, segment.EndPoint.Z, CommonVariables.ReservedDigits),
                            StartPoint = new Point(segment.StartPoint.X, segment.StartPoint.Y, segment.StartPoint.Z, CommonVariables.ReservedDigits),
                            CenterPoint = new Point(segment.Center.X, segment.Center.Y, segment.Center.Z, CommonVariables.ReservedDigits),
                            Normal = new Point(segment.Normal.X, segment.Normal.Y, segment.Normal.Z, CommonVariables.ReservedDigits),//弧线
                            Bulge = bulge,
                            StartWidth = startwidth,
                            EndWidth = endwidth,
                        });
                    }
                }
            }

            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // A runtime error stops the walk, and the segments gathered so far are returned.
                LogHelper.Error("获取多段线顶点数据错误: " + ex.Message + " at " + ex.TargetSite.Name);
            }
            return _list;
        }


        /// <summary>
        /// 将顶点坐标转换为顶点的数据的结构
        /// </summary>
        /// <param name="polyline2d"></param>
        /// <returns></returns>
        private static List<AcDbSegment> GetVerticeListbyPolyline2d(Polyline2d polyline2d)
        {

            // 获取顶点坐标的数据
            List<AcDbSegment> _list = new List<AcDbSegment>();
            try
            {
                // Only simple 2D polylines are converted. The Polyline2d is copied into a
                // temporary lightweight Polyline with ConvertFrom, where false leaves the source's
                // ObjectId with the source. Other types skip this block and return an empty list,
                // and the type is logged in every case that does not throw.
                if (polyline2d.PolyType == Poly2dType.SimplePoly)
                {
                    using (Polyline polyline = new Polyline())
                    {
                        //当多段线的类型是Polyline,转换为Polyline
                        polyline.ConvertFrom(polyline2d, false);
                        for (int i = 0; i < polyline.NumberOfVertices; i++)
                        {
                            SegmentType type = polyline.GetSegmentType(i);
                            if (type == SegmentType.Line)
                            {
                                LineSegment3d segment = polyline.GetLineSegmentAt(i);
                                _list.Add(new AcDbSegment()
                                {
                                    EndPoint = new Point(segment.EndPoint.X, segment.EndPoint.Y, segment.EndPoint.Z, CommonVariables.ReservedDigits),
                                    StartPoint = new Point(segment.StartPoint.X, segment.StartPoint.Y, segment.StartPoint.Z, CommonVariables.ReservedDigits),
                                    Bulge = polyline.GetBulgeAt(i),
                                    StartWidth = polyline.GetStartWidthAt(i),
                                    EndWidth = polyline.GetEndWidthAt(i),
                                    Normal = new Point(0, 0, 1),
                                });
                            }
                            else if (type == SegmentType.Arc)
                            {
                                CircularArc3d segment = polyline.GetArcSegmentAt(i);
                                _list.Add(new AcDbSegment()
                                {
                                    EndPoint = new Point(segment.EndPoint.X, segment.EndPoint.Y, segment.EndPoint.Z, CommonVariables.ReservedDigits),
                                    StartPoint = new Point(segment.StartPoint.X, segment.StartPoint.Y, segment.StartPoint.Z, CommonVariables.ReservedDigits),
                                    Bulge = polyline.GetBulgeAt(i),
                                    CenterPoint = new Point(segment.Center.X, segment.Center.Y, segment.Center.Z, CommonVariables.ReservedDigits),
                                    StartWidth = polyline.GetStartWidthAt(i),
                                    EndWidth = polyline.GetEndWidthAt(i),
                                    Normal = new Point(segment.Normal.X, segment.Normal.Y, segment.Normal.Z, CommonVariables.ReservedDigits)
                                });
                            }
                        }
                    }
                }

                LogHelper.Debug("polyline2d.PolyType " + polyline2d.PolyType.ToString());

            }

            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                LogHelper.Error("GetVerticeListbyPolyline2d" + ex.ToString());
            }


            return _list;
        }

        /// <summary>
        /// 将顶点坐标转换为顶点的数据的结构
        /// </summary>
        /// <param name="polyline3d"></param>
        /// <returns></returns>
        private static List<Point> GetVerticeListbyPolyline3d(Polyline3d polyline3d)
        {
            // 获取顶点坐标的数据
            List<Point> _list = new List<Point>();
            try
            {
                // Enumerating a Polyline3d yields its vertex ObjectIds. GetObject opens each one
                // through the current top transaction, so a transaction must be active. The using
                // block disposes the opened vertex after its position is copied.
                foreach (ObjectId id in polyline3d)
                {
                    using (PolylineVertex3d vertex3d = id.GetObject(OpenMode.ForRead) as PolylineVertex3d)
                    {
                        _list.Add(new Point(vertex3d.Position.X, vertex3d.Position.Y, vertex3d.Position.Z, CommonVariables.ReservedDigits));

                    }
                }

            }

            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                LogHelper.Error("GetVerticeListbyPolyline3d" + ex.ToString());
            }


            return _list;
        }







        #region
        /// <summary>
        /// Polyline AddVertices
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        private static Polyline AddPolyline(Point2dCollection pts)
        {
            // Builds an open polyline with zero bulge and zero width from the 2D points in order.
            // Any exception gives null, so callers must check the result.
            try
            {
                var pline = new Polyline();
                for (int i = 0; i < pts.Count; i++)
                {
                    pline.AddVertexAt(i, pts[i], 0, 0, 0);
                }

                return pline;
            }
            catch
            {

                return null;
            }

        }
        #endregion

        private static List<Point> GetVerticeListBySpline(Spline spline)
        {
            // 获取顶点坐标的数据
            List<Point> _list = new List<Point>();
            // Fit points are used when the spline has fit data, and control points otherwise. A
            // point with NaN in any coordinate is left out, so the list can be shorter than
            // NumFitPoints or NumControlPoints. Coordinates are rounded to ReservedDigits.
            if (spline.HasFitData)//拟合数据
            {
                if (spline.NumFitPoints > 0)
                {
                    for (int i = 0; i < spline.NumFitPoints; i++)
                    {
                        var vert = spline.GetFitPointAt(i);
                        if (double.IsNaN(vert.X) == false && double.IsNaN(vert.Y) == false && double.IsNaN(vert.Z) == false)
                        {
                            _list.Add(new Point(Math.Round(vert.X, CommonVariables.ReservedDigits), Math.Round(vert.Y, CommonVariables.ReservedDigits), Math.Round(vert.Z, CommonVariables.ReservedDigits)));
                        }
                    }
                }
            }
            else
            {
                if (spline.NumControlPoints > 0)
                {
                    for (int i = 0; i < spline.NumControlPoints; i++)
                    {
                        var vert = spline.GetControlPointAt(i);
                        if (double.IsNaN(vert.X) == false && double.IsNaN(vert.Y) == false && double.IsNaN(vert.Z) == false)
                        {
                            _list.Add(new Point(Math.Round(vert.X, CommonVariables.ReservedDigits), Math.Round(vert.Y, CommonVariables.ReservedDigits), Math.Round(vert.Z, CommonVariables.ReservedDigits)));
                        }
                    }
                }
            }

            return _list;
        }


        /// <summary>
        /// 获取RevitId
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string GetREVITID(Entity entity)
        {
            try
            {
                // Works on the text form of the XData ResultBuffer. The result is empty when there
                // is no XData, when that text has no "REVIT", when the "(1070,1)(1000," marker is
                // missing, or when any exception occurs. After the marker, the text up to the next
                // ")" is the id.
                string strGid = string.Empty;
                ResultBuffer regAppList = entity.XData;
                if (regAppList == null || regAppList.ToString().IndexOf("REVIT") == -1)
                {
                    return "";
                }
                else if (regAppList.ToString().IndexOf("(1070,1)(1000,") > -1)
                {
                    string temp = regAppList.ToString().Substring(regAppList.ToString().IndexOf("(1070,1)(1000,") + "(1070,1)(1000,".Length);
                    strGid = temp.Substring(0, temp.IndexOf(")"));
                    // An id containing "_" keeps only the part before the first underscore;
                    // otherwise the shared gidPrefixInfo is placed in front. For example, "ab12_7"
                    // gives "ab12", and "12345" gives gidPrefixInfo + "12345".
                    if (strGid.IndexOf("_") > -1)//天正的
                    {
                        return strGid.Split('_')[0];
                    }
                    else
                    {
                        return Tools.CommonVariables.gidPrefixInfo + strGid;
                    }
                }

            }
            catch (Exception)
            {
                return "";
            }
            return "";

        }
        /// <summary>
        /// 文本替换
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        internal static string GetSpecialChar(string txt)
        {
            // Runs in a fixed order. Formatting codes are stripped, the letter codes and %%% are
            // replaced, two multi-code sequences are replaced, \U+ escapes are decoded, and
            // finally any remaining %% code with two or three digits is looked up.
            Regex regSpecSyb = new Regex(@"(%%\d{2,3})");
            Regex regUnicode = new Regex(@"(\\U\+[0-9a-fA-F]{4})");
            #region
            txt = txt.Replace("%%k", "");
            txt = txt.Replace("%%o", "");
            txt = txt.Replace("%%u", "");
            txt = txt.Replace("%%K", "");
            txt = txt.Replace("%%O", "");
            txt = txt.Replace("%%U", "");

            txt = txt.Replace("%%c", "φ");
            txt = txt.Replace("%%C", "φ");
            txt = txt.Replace("%%d", "°");
            txt = txt.Replace("%%D", "°");
            txt = txt.Replace("%%p", "±");
            txt = txt.Replace("%%P", "±");
            // Replacing %%% before the numeric pass keeps it from being read as the start of a %%
            // code. For example, "50%%%" becomes "50%".
            txt = txt.Replace("%%%", "%");
            // These two sequences must be replaced before the numeric regex runs. Otherwise that
            // regex would match "%%140" on its own and leave the trailing digit behind.
            if (txt.ToLower().IndexOf("%%1403%%141") > -1)
            {
                txt = txt.Replace("%%1403%%141", "³");
            }
            if (txt.ToLower().IndexOf("%%1402%%141") > -1)
            {
                txt = txt.Replace("%%1402%%141", "²");
            }
            #endregion
            txt = regUnicode.Replace(txt, new MatchEvaluator(ReplaceHex));

            // Codes missing from HztxtSpecialSymbols are returned as written, so an unknown
            // "%%123" stays in the text.
            return regSpecSyb.Replace(txt, new MatchEvaluator(SpecSybReplacor));
        }

        /// <summary>
        /// 获取面域的边界数据
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static string GetBoundaryData(Solid ent)
        {
            string bound = string.Empty;
            CadModelLib.CadModel.Common.Point p0 = new CadModelLib.CadModel.Common.Point(ent.GetPointAt(0).X, ent.GetPointAt(0).Y, ent.GetPointAt(0).Z, Tools.CommonVariables.ReservedDigits);
            CadModelLib.CadModel.Common.Point p1 = new CadModelLib.CadModel.Common.Point(ent.GetPointAt(1).X, ent.GetPointAt(1).Y, ent.GetPointAt(1).Z, Tools.CommonVariables.ReservedDigits);
            CadModelLib.CadModel.Common.Point p2 = new CadModelLib.CadModel.Common.Point(ent.GetPointAt(2).X, ent.GetPointAt(2).Y, ent.GetPointAt(2).Z, Tools.CommonVariables.ReservedDigits);
            CadModelLib.CadModel.Common.Point p3 = new CadModelLib.CadModel.Common.Point(ent.GetPointAt(3).X, ent.GetPointAt(3).Y, ent.GetPointAt(3).Z, Tools.CommonVariables.ReservedDigits);

            // The default outline visits p0, p1, p3, p2. Example: p0 (0,0), p1 (1,0), p2 (0,1), p3
            // (1,1) gives "M0,0 L1,0,1,1,0,1 Z". Both intersection tests below meet parallel pairs
            // and fail, so this outline stays.
            bound = "M" + p0.X.ToString() + "," + p0.Y.ToString() + " L" + p1.X.ToString() + "," + p1.Y.ToString() + "," + p3.X.ToString() + "," + p3.Y.ToString() + "," + p2.X.ToString() + "," + p2.Y.ToString() + " Z";

            // If edge p0–p1 and edge p2–p3 cross strictly inside both, the outline is replaced by
            // two triangles that meet at the crossing point.
            CadModelLib.CadModel.Common.Point intpt = lineIntersect(p0, p1, p2, p3);
            if (IsBetween(p0.X, p1.X, intpt.X) && IsBetween(p0.Y, p1.Y, intpt.Y) && IsBetween(p2.X, p3.X, intpt.X) && IsBetween(p2.Y, p3.Y, intpt.Y))
            {
                bound = "M" + p0.X.ToString() + "," + p0.Y.ToString() + " L" + p2.X.ToString() + "," + p2.Y.ToString() + "," + intpt.X.ToString() + "," + intpt.Y.ToString() + " ";
                bound = bound + "M" + p1.X.ToString() + "," + p1.Y.ToString() + " L" + p3.X.ToString() + "," + p3.Y.ToString() + "," + intpt.X.ToString() + "," + intpt.Y.ToString() + " Z";
            }

            // The same test for p0–p2 against p1–p3, overriding the previous result when it holds.
            // For example, p0 (0,0), p1 (2,0), p2 (2,2), p3 (0,2) cross at (1,1), giving "M0,0
            // L2,0,1,1 M2,2 L0,2,1,1 Z".
            intpt = lineIntersect(p0, p2, p1, p3);
            if (IsBetween(p0.X, p2.X, intpt.X) && IsBetween(p0.Y, p2.Y, intpt.Y) && IsBetween(p1.X, p3.X, intpt.X) && IsBetween(p1.Y, p3.Y, intpt.Y))
            {
                bound = "M" + p0.X.ToString() + "," + p0.Y.ToString() + " L" + p1.X.ToString() + "," + p1.Y.ToString() + "," + intpt.X.ToString() + "," + intpt.Y.ToString() + " ";
                bound = bound + "M" + p2.X.ToString() + "," + p2.Y.ToString() + " L" + p3.X.ToString() + "," + p3.Y.ToString() + "," + intpt.X.ToString() + "," + intpt.Y.ToString() + " Z";
            }

            return bound;
        }

        /// <summary>
        /// 判断n是否在a和b之间
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        private static bool IsBetween(double a, double b, double n)
        {
            // Strict on both sides, so a value equal to either end does not count. In a coordinate
            // where both ends are equal, no value passes at all.
            return n > Math.Min(a, b) && n < Math.Max(a, b);
        }
        /// <summary>
        /// 线段交点
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        private static CadModelLib.CadModel.Common.Point lineIntersect(CadModelLib.CadModel.Common.Point p0, CadModelLib.CadModel.Common.Point p1, CadModelLib.CadModel.Common.Point p2, CadModelLib.CadModel.Common.Point p3)
        {
            // Each segment becomes the infinite line A·x + B·y = C through its end points, and
            // Cramer's rule solves the pair. For example, (0,0)–(2,2) and (2,0)–(0,2) give A1 2,
            // B1 −2, C1 0, A2 2, B2 2, C2 4 and det_k 8, so the point is (1,1).
            double A1 = p1.Y - p0.Y;
            double B1 = p0.X - p1.X;
            double C1 = A1 * p0.X + B1 * p0.Y;
            double A2 = p3.Y - p2.Y;
            double B2 = p2.X - p3.X;
            double C2 = A2 * p2.X + B2 * p2.Y;
            double det_k = A1 * B2 - A2 * B1;
            // Parallel lines give det_k = 0, and the result is infinite or NaN. IsBetween rejects
            // both, so the plain outline is kept.
            return new CadModelLib.CadModel.Common.Point((B2 * C1 - B1 * C2) / det_k, (A1 * C2 - A2 * C1) / det_k);
        }

        /// <summary>
        /// 获取多行文字内的单行文字对象
        /// </summary>
        /// <param name="mText"></param>
        /// <param name="dBTexts"></param>

        public static void GetMTextToDBText(MText mText, ref List<DBText> dBTexts)
        {
            //炸开
            DBObjectCollection subEntites = new DBObjectCollection();
            // Explode fills the collection with new entities that are not in the database. DBText
            // pieces are handed on to the caller, and nested MText pieces are exploded in turn, so
            // all the text ends up flat in one list. Other entity kinds in the result are skipped.
            mText.Explode(subEntites);
            foreach (Entity ent in subEntites)
            {
                if (ent is DBText dbText)
                {
                    dBTexts.Add(dbText);
                }
                else if (ent is MText mtex)
                {
                    GetMTextToDBText(mtex, ref dBTexts);
                }
            }
        }
        private static string ReplaceHex(System.Text.RegularExpressions.Match match)
        {
            return Regex.Unescape(match.Value.Replace("U+", "u"));
        }

        private static string SpecSybReplacor(Match m)
        {
            string symbol = m.Value;
            // Stored replacements are themselves passed through Regex.Unescape, so the dictionary
            // values can hold escape sequences rather than literal characters.
            if (Tools.CommonVariables.HztxtSpecialSymbols.ContainsKey(symbol))
            {
                return Regex.Unescape(Tools.CommonVariables.HztxtSpecialSymbols[symbol]);
            }
            else
            {
                return symbol;//未找到则返回未改变的值
            }
        }

        /// <summary>
        /// 获取过滤器边框信息
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static SpatialFilter GetSpatialFilter(Entity ent)
        {
            // Follows the entity's extension dictionary to the ACAD_FILTER dictionary and then to
            // its SPATIAL entry. A missing link at any step, or an entry of another type, returns
            // null. Each step opens objects for read through the active transaction, so one must
            // be open, and the returned filter belongs to that transaction.
            SpatialFilter spatialFilter = null;
            string acadFilter = "ACAD_FILTER";
            string spatial = "SPATIAL";
            if (!ent.ExtensionDictionary.IsNull)
            {
                var recordDic = ent.ExtensionDictionary.GetObject(OpenMode.ForRead) as DBDictionary;
                if (recordDic != null && recordDic.Contains(acadFilter))
                {
                    var ACAD_FILTER = recordDic.GetAt(acadFilter).GetObject(OpenMode.ForRead) as DBDictionary;
                    if (ACAD_FILTER != null && ACAD_FILTER.Contains(spatial))
                    {
                        spatialFilter = ACAD_FILTER.GetAt(spatial).GetObject(OpenMode.ForRead) as SpatialFilter;
                    }
                }
            }
            return spatialFilter;
        }
        #endregion 图案填充


    }
}
