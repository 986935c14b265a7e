/*
 * Asks the user, in the active document's editor, to pick objects, keeps only lines, arcs,
 * polylines and splines, and hands back their ids.
 */
using HostMgd.ApplicationServices;
using HostMgd.EditorInput;
using Teigha.DatabaseServices;
namespace RMMethods
{
    /// <summary>
    /// Выбор кривых пользователем
    /// </summary>
    public static class CurveSelector
    {
        /// <summary>
        /// Выбор линейных объектов; при отмене или пустом выборе - пустая коллекция
        /// </summary>
        public static void GetSomeCurves(string message, out ObjectIdCollection idColl)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = message;
            // The filter matches on the DXF entity name, and the comma list lets any of these
            // types through, so other objects picked are left out of the result.
            TypedValue[] curveTypes = { new TypedValue((int)DxfCode.Start, "LINE,ARC,LWPOLYLINE,POLYLINE,SPLINE") };
            PromptSelectionResult psr = ed.GetSelection(pso, new SelectionFilter(curveTypes));
            // Any status other than OK, such as a cancel or an empty pick, gives an empty
            // collection rather than null, so callers can loop over idColl without a check.
            idColl = psr.Status == PromptStatus.OK ? new ObjectIdCollection(psr.Value.GetObjectIds()) : new ObjectIdCollection();
        }
    }
}
