using System.Windows.Forms;
using Teigha.DatabaseServices;
using Teigha.Geometry;
namespace RMMethods
{
    /// <summary>
    /// Общие методы команд
    /// </summary>
    public static class RM
    {
        /// <summary>
        /// Фильтр сообщений: нажатие клавиши прерывает цикл команды
        /// </summary>
        public class MyMessageFilter : IMessageFilter
        {
            /// <summary>
            /// Пользователь нажал клавишу
            /// </summary>
            public bool bCanceled;

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == 0x0100) // WM_KEYDOWN
                {
                    bCanceled = true;
                }
                return false; // Сообщение обрабатывается дальше
            }
        }

        /// <summary>
        /// Добавляет слой с именем sLayerName, если такого слоя в таблице еще нет
        /// </summary>
        public static void LayerAdd(LayerTableRecord layer, string sLayerName, Transaction tr, LayerTable lt)
        {
            if (!lt.Has(sLayerName))
            {
                layer.Name = sLayerName;
                lt.Add(layer);
                tr.AddNewlyCreatedDBObject(layer, true);
            }
        }

        /// <summary>
        /// Фильтр для выбора объектов того же типа, что и obj (для блока - того же блока)
        /// </summary>
        public static void CreatFilterListFromObjToChooseOthers(DBObject obj, out TypedValue[] FltrLst)
        {
            TypedValue dxfName = new TypedValue((int)DxfCode.Start, obj.ObjectId.ObjectClass.DxfName);
            BlockReference blockRef = obj as BlockReference;
            if (blockRef == null)
            {
                FltrLst = new TypedValue[] { dxfName };
            }
            else
            {
                FltrLst = new TypedValue[] { dxfName, new TypedValue((int)DxfCode.BlockName, blockRef.Name) };
            }
        }

        /// <summary>
        /// Рамка объекта: четыре угла его габаритов по обходу
        /// </summary>
        public static void RamObj(Entity ent, out Point3dCollection P3dc)
        {
            Extents3d extents = ent.GeometricExtents;
            Point3d min = extents.MinPoint;
            Point3d max = extents.MaxPoint;
            P3dc = new Point3dCollection();
            P3dc.Add(new Point3d(min.X, min.Y, min.Z));
            P3dc.Add(new Point3d(max.X, min.Y, min.Z));
            P3dc.Add(new Point3d(max.X, max.Y, min.Z));
            P3dc.Add(new Point3d(min.X, max.Y, min.Z));
        }
    }
}
