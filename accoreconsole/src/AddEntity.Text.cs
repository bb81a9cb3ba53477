/*
 * Turns a single-line text into the CadEntityByText model that is serialized into the output. The
 * block converter also passes attribute references here, since they are DBTexts. Geometry,
 * justification and mirroring flags come from the entity itself. Colour, font name, TrueType flag,
 * line weight context and draw order come through ExtraAttributes, which the caller fills first. A
 * handle set in ExtraAttributes replaces the entity's own handle; this lets exploded pieces, which
 * have no handle, carry their parent's. The entity's REVIT id is also recorded in the shared
 * RevitIds list.
 */
using Autodesk.AutoCAD.DatabaseServices;

using CadModelLib.CadModel.Common;
using CadModelLib.CadModel.Entity;

namespace accoreconsole
{
    public partial class AddEntity
    {
        #region 单行文字
        /// <summary>
        /// 单行文字转换为CAD实体
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="extraAttributes">Font and FontStyleName come from the style fields the
        /// caller filled (Tools.GetFontName).</param>
        /// <returns></returns>
        public static CadEntityByText CadEntityTextByDBText(DBText ent, ExtraAttributes extraAttributes)
        {
            // The id is added only when it is absent, so RevitIds stays free of duplicates across
            // all converters of one drawing.
            var REVITID = GetREVITID(ent);
            if (!Tools.CommonVariables.RevitIds.Contains(REVITID))
            {
                Tools.CommonVariables.RevitIds.Add(REVITID);
            }
            // The line type is resolved once before the model is built. Line weight is resolved
            // with the block context, so a text inside a block definition can take the block's
            // weight.
            var lineType = Tools.GetLineType(ent);
            // Height and TextHeight both carry the text height; a single-line text has no other
            // height. AlignmentPoint matters for every justification but the left baseline.
            var cadEntityByText = new CadEntityByText()
            {
                Handle = string.IsNullOrEmpty(extraAttributes.Handle) ? ent.Handle.ToString() : extraAttributes.Handle,
                DexId = ent.Handle.Value,
                Layer = ent.Layer,
                OwnerHandle = ent.OwnerId.Handle.ToString(),
                Type = "Text",
                Visible = ent.Visible,
                REVITID = REVITID,
                Color = extraAttributes.ColorIndex,
                Text = GetSpecialChar(ent.TextString),
                Position = new Point(ent.Position.X, ent.Position.Y, ent.Position.Z, Tools.CommonVariables.ReservedDigits),
                AlignmentPoint = new Point(ent.AlignmentPoint.X, ent.AlignmentPoint.Y, ent.AlignmentPoint.Z, Tools.CommonVariables.ReservedDigits),
                AttachmentPoint = (int)ent.Justify,
                Height = ent.Height,
                TextHeight = ent.Height,
                Rotation = ent.Rotation,
                WidthFactor = ent.WidthFactor,
                Thickness = ent.Thickness,
                Normal = new Point(ent.Normal.X, ent.Normal.Y, ent.Normal.Z),
                IsMirroredInX = ent.IsMirroredInX,
                IsMirroredInY = ent.IsMirroredInY,
                Font = extraAttributes.FontStyleName,
                IsTTF = extraAttributes.IsTTF,
                LineWeight = Tools.GetLineWeightValue(ent, extraAttributes.IsInsertBlock, extraAttributes.BlockLineWeight),
                LineType = lineType,
                LinetypeScale = ent.LinetypeScale,
                Sort = extraAttributes.Sort
            };
            return cadEntityByText;
        }
        #endregion 单行文字
    }
}
