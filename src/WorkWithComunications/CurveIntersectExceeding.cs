/*
 * Labels height differences where selected curves cross in plan. The first run of a session asks
 * for the number of decimal places, and the static field keeps that answer for later runs. Each
 * selected curve is projected onto a plane, and every pair of projections is tested for crossings.
 * At each crossing a vertical Xline is intersected with both original curves. When it finds at
 * least two points, the absolute Z difference of the first two is rounded and written as a text
 * entity in the current space. The temporary projections and the Xline are disposed before the
 * commit.
 */
using RMMethods;
using System;
using System.Collections.Generic;
using HostMgd.ApplicationServices;
using HostMgd.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
namespace WorkWithComunications
{
    /// <summary>
    /// Расчет превышений в узлах пересечения осей
    /// </summary>
    public class CurveIntersectExceeding
    {
        /// <summary>
        /// Количество знаков после запятой, в привышениях
        /// </summary>
        public static int decimalPlacesNumber = short.MinValue;
        /// <summary>
        /// Расчет превышений в местах пересечения осей
        /// </summary>
        [CommandMethod("CurveIntersectExceeding")]
        [CommandMethod("ПревышениеНаПересечениях")]
        public void CurveIntersExceeding()
        {
            Document docCur = Application.DocumentManager.MdiActiveDocument;
            Database db = docCur.Database;
            Editor ed = docCur.Editor;

            // Projecting onto one common plane drops the elevation difference, so curves at
            // different heights can still be found to cross.
            Plane plane = new Plane(); // На этой плоскости будут спроецированы полилинии, для того, чтобы определить пересечения

            double dif = 0;
            // IntersectWith appends to this collection, so it must be empty before each new pair;
            // the RemoveAt loop below empties it.
            Point3dCollection intersPoints = new Point3dCollection(); // Места пересечения
            // One Xline is reused for every point and never added to the database, so it is
            // disposed on both exit paths.
            Xline xline = new Xline(); // Объект для определения высоты точки

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btrCurr = tr.GetObject(docCur.Database.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                if (decimalPlacesNumber == short.MinValue)
                {
                    PromptIntegerOptions pdo = new PromptIntegerOptions("Введите нужное количество знаков после запятой, в превышениях");
                    // Math.Round accepts only 0 to 15 digits, so this range keeps the later
                    // rounding from throwing.
                    pdo.LowerLimit = 0;
                    pdo.UpperLimit = 15;
                    PromptIntegerResult pir = ed.GetInteger(pdo);
                    if (pir.Status != PromptStatus.OK)
                    {
                        xline.Dispose();
                        return;
                    }
                    decimalPlacesNumber = pir.Value;
                }

                ObjectIdCollection idColl;
                CurveSelector.GetSomeCurves("\nВыберите линейные объекты", out idColl);
                ed.WriteMessage("\nБудет обработано " + idColl.Count.ToString() + " объектов.");
                List<Curve> curves = new List<Curve>();
                List<Curve> flatCurves = new List<Curve>(); // Плоские кривые, спроецированные на плоскость

                for (int i = 0; i < idColl.Count; i++)
                {
                    Curve curve = (Curve)idColl[i].GetObject(OpenMode.ForWrite);
                    // The curves and flatCurves lists are filled in step, so index i refers to the
                    // same object in both.
                    Curve flatCurve = curve.GetOrthoProjectedCurve(plane);
                    curves.Add(curve);
                    flatCurves.Add(flatCurve);
                }

                for (int i = 0; i < flatCurves.Count; i++)
                {
                    // Starting at i + 1 tests each pair once and never tests a curve against
                    // itself.
                    for (int k = i + 1; k < flatCurves.Count; k++)
                    {
                        flatCurves[i].IntersectWith(flatCurves[k], Intersect.OnBothOperands, intersPoints, IntPtr.Zero, IntPtr.Zero); // Определили, есть ли пересечения
                        // With no step, j stays 0; with RemoveAt below, the loop drains
                        // intersPoints one point at a time.
                        for (int j = 0; j < intersPoints.Count;)
                        {
                            Point3dCollection xlinePointColl = new Point3dCollection(); // Точки пересечения с выбранными кривыми
                            // A vertical line through the crossing in plan meets each 3D curve at
                            // its own height above that point.
                            xline.BasePoint = intersPoints[j];
                            xline.UnitDir = Vector3d.ZAxis;
                            xline.IntersectWith(curves[i], Intersect.OnBothOperands, xlinePointColl, IntPtr.Zero, IntPtr.Zero);
                            xline.IntersectWith(curves[k], Intersect.OnBothOperands, xlinePointColl, IntPtr.Zero, IntPtr.Zero);
                            if (xlinePointColl.Count > 1) // Если количество точек больше 1, то есть какие-то выбранные нами две кривые перпендикулярные оси Xline, то необходимо посчитать превышение
                            {
                                // For example, Z values of 12.357 and 10.1 give 2.257, which
                                // becomes 2.26 with two decimal places.
                                dif = Math.Abs(xlinePointColl[0].Z - xlinePointColl[1].Z);
                                dif = Math.Round(dif, decimalPlacesNumber);
                                DBText dBText = new DBText();
                                // ToString uses the current culture, so the decimal separator
                                // follows the system settings.
                                dBText.TextString = dif.ToString();
                                // The text sits at the crossing on the projection plane, not at
                                // the height of either curve.
                                dBText.Position = intersPoints[j];
                                btrCurr.AppendEntity(dBText);
                                tr.AddNewlyCreatedDBObject(dBText, true);
                            }
                            intersPoints.RemoveAt(j);
                        }
                    }
                }
                foreach (Curve flatCurve in flatCurves)
                {
                    // The projections never entered the database, so nothing else frees them.
                    flatCurve.Dispose();
                }
                xline.Dispose();
                // Without the commit, every text created above is discarded.
                tr.Commit();
            }
        }
    }
}
