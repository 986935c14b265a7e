/*
 * Runs a drawing command that hides overlapping annotation objects. The user picks one sample
 * MText, text, point or block reference, and RM builds a selection filter from it that selects all
 * similar objects in the drawing. For each match, RM.RamObj gives a frame polygon, and a crossing
 * selection with that polygon looks for other objects. If it finds any, the object moves to a
 * layer that is switched off. All layer changes happen in one transaction, which is committed only
 * after the whole loop ends.
 */
namespace WorkWithBlocks
{
    using HostMgd.ApplicationServices;
    using HostMgd.EditorInput;
    using RMMethods;
    using Teigha.DatabaseServices;
    using Teigha.Geometry;
    using Teigha.Runtime;

    public class ThinBlocks
    {
        /// <summary>
        /// The command is registered under two names, so the same method runs from either the
        /// English or the Russian command name.
        /// </summary>
        [CommandMethod("ThinBlocks"), CommandMethod("ПрячемНаложения")]
        public void ThinChoosenBlocks()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string sNewLayerName = "0 невидимый";
            ProgressMeter pm = new ProgressMeter();
            System.Windows.Forms.Application.DoEvents();
            // The message filter sets bCanceled while the loop runs, so every exit path must
            // remove it again with RemoveMessageFilter.
            RM.MyMessageFilter oFilter = new RM.MyMessageFilter();
            System.Windows.Forms.Application.AddMessageFilter(oFilter);
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord recordSpace = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                LayerTable layerTable = transaction.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                LayerTableRecord NewLayer = new LayerTableRecord();
                // RM.LayerAdd is given the new record, the layer table and the transaction, and
                // NewLayer is turned off right after. Objects moved onto this layer stay in the
                // drawing but are not displayed.
                RM.LayerAdd(NewLayer, sNewLayerName, transaction, layerTable);
                NewLayer.IsOff = true;
                PromptEntityOptions peo = new PromptEntityOptions("\nВыберите пример объекта для прореживания (Блок,Текст,Мтекст или Точка)");
                peo.SetRejectMessage("Это не Блок,Текст,Мтекст или Точка");
                peo.AddAllowedClass(typeof(MText), true);
                peo.AddAllowedClass(typeof(DBText), true);
                peo.AddAllowedClass(typeof(DBPoint), true);
                peo.AddAllowedClass(typeof(BlockReference), true);
                peo.AllowObjectOnLockedLayer = false;
                PromptEntityResult per = doc.Editor.GetEntity(peo);
                // A cancelled or empty pick leaves ObjectId.Null, so the command ends before any
                // selection is made.
                if (per.ObjectId == ObjectId.Null)
                {
                    ed.WriteMessage("\nНет выбранных объектов. Программа завершила работу.");
                    System.Windows.Forms.Application.RemoveMessageFilter(oFilter);
                    return;
                }
                else
                {
                    TypedValue[] FltrLst;
                    // The sample object is the only input to the filter, so the later SelectAll
                    // returns only objects that match it on whatever RM puts into FltrLst.
                    RM.CreatFilterListFromObjToChooseOthers(per.ObjectId.GetObject(OpenMode.ForWrite), out FltrLst);
                    SelectionFilter filter = new SelectionFilter(FltrLst);
                    PromptSelectionResult selRes = ed.SelectAll(filter);
                    if (selRes.Status == PromptStatus.OK)
                    {
                        ObjectIdCollection ObjIds = new ObjectIdCollection(selRes.Value.GetObjectIds());
                        pm.Start("Ищу наложения");
                        // The limit equals the number of selected objects, and MeterProgress runs
                        // once per pass that reaches the end of the loop body.
                        pm.SetLimit(ObjIds.Count);
                        for (int i = 0; i < ObjIds.Count; i++)
                        {
                            // Returning here leaves the using block without Commit, so layer
                            // changes made in earlier passes are not committed.
                            if (oFilter.bCanceled)
                            {
                                pm.Stop();
                                ed.WriteMessage("\nЦикл прерван!");
                                System.Windows.Forms.Application.RemoveMessageFilter(oFilter);
                                return;
                            }
                            DBObject ObjForframe = ObjIds[i].GetObject(OpenMode.ForWrite);
                            Point3dCollection P3dc = new Point3dCollection();
                            // Each branch casts the object to its type by DXF class name so that
                            // the matching RamObj overload builds the frame. A type outside these
                            // four leaves P3dc empty.
                            if (ObjForframe.ObjectId.ObjectClass.DxfName == "MTEXT")
                            {
                                RM.RamObj((MText)ObjForframe, out P3dc);
                            }
                            else
                            {
                                if (ObjForframe.ObjectId.ObjectClass.DxfName == "TEXT")
                                {
                                    RM.RamObj((DBText)ObjForframe, out P3dc);
                                }
                                else
                                {
                                    if (ObjForframe.ObjectId.ObjectClass.DxfName == "POINT")
                                    {
                                        RM.RamObj((DBPoint)ObjForframe, out P3dc);
                                    }
                                    else
                                    {
                                        if (ObjForframe.ObjectId.ObjectClass.DxfName == "INSERT")
                                        {
                                            RM.RamObj((BlockReference)ObjForframe, out P3dc);
                                        }
                                    }
                                }
                            }
                            // The crossing selection uses the frame of the current object, so it
                            // returns every object that touches or lies inside that outline.
                            PromptSelectionResult psrInFram = ed.SelectCrossingPolygon(P3dc);
                            if (psrInFram.Status != PromptStatus.OK)
                            {
                                continue;
                            }
                            ObjectIdCollection IdsInFram = new ObjectIdCollection(psrInFram.Value.GetObjectIds());
                            // The current object always crosses its own frame, so it is removed
                            // first. For example, if block A's frame crosses A and text B, B
                            // remains, the count is 1, and A is moved to the hidden layer.
                            if (IdsInFram.Contains(ObjIds[i]))
                            {
                                IdsInFram.Remove(ObjIds[i]);
                            }
                            if (IdsInFram.Count != 0)
                            {
                                // The object is opened again for write and cast by the same DXF
                                // name test so that its Layer property can be set.
                                if (ObjForframe.ObjectId.ObjectClass.DxfName == "MTEXT")
                                {
                                    (ObjIds[i].GetObject(OpenMode.ForWrite) as MText).Layer = sNewLayerName;
                                }
                                else
                                {
                                    if (ObjForframe.ObjectId.ObjectClass.DxfName == "TEXT")
                                    {
                                        (ObjIds[i].GetObject(OpenMode.ForWrite) as DBText).Layer = sNewLayerName;
                                    }
                                    else
                                    {
                                        if (ObjForframe.ObjectId.ObjectClass.DxfName == "POINT")
                                        {
                                            (ObjIds[i].GetObject(OpenMode.ForWrite) as DBPoint).Layer = sNewLayerName;
                                        }
                                        else
                                        {
                                            if (ObjForframe.ObjectId.ObjectClass.DxfName == "INSERT")
                                            {
                                                (ObjIds[i].GetObject(OpenMode.ForWrite) as BlockReference).Layer = sNewLayerName;
                                            }
                                        }
                                    }
                                }
                            }
                            pm.MeterProgress();
                            // DoEvents keeps the window responsive during the loop and lets the
                            // message filter see a cancel request before the next pass.
                            System.Windows.Forms.Application.DoEvents();
                        }
                        // One commit stores the layer record and every layer change together.
                        transaction.Commit();
                    }
                    else
                    {
                        // This branch runs when SelectAll with the sample's filter does not return
                        // OK.
                        ed.WriteMessage("\nВыбранные объекты отработаны");
                        System.Windows.Forms.Application.RemoveMessageFilter(oFilter);
                        return;
                    }
                }
            }
            pm.Stop();
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Application.RemoveMessageFilter(oFilter);
            ed.WriteMessage("\nПрограмма окончила работу.");
        }
    }
}
