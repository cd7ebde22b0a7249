/*
 * Holds a snapshot of one drawing layer: its name, ObjectId, colour index and hidden, locked and
 * frozen flags. All are plain read-write properties with no link back to the drawing database, so
 * changing a property here alters nothing in the drawing.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.LayerManager;

namespace Analist
{
    public class AnLayer
    {
        string m_csName;
        ObjectId m_cObjectId;
        short m_nColorIndex;
        bool m_bIsHidden;
        bool m_bIsLocked;
        bool m_bIsFrozen;
        public string Name
        {
            get { return m_csName; }
            set { m_csName = value; }
        }
        public ObjectId ObjectId
        {
            get { return m_cObjectId; }
            set { m_cObjectId = value; }
        }
        public short ColorIndex
        {
            get { return m_nColorIndex; }
            set { m_nColorIndex = value; }
        }
        public bool IsHidden
        {
            get { return m_bIsHidden; }
            set { m_bIsHidden = value; }
        }
        public bool IsLocked
        {
            get { return m_bIsLocked; }
            set { m_bIsLocked = value; }
        }
        public bool IsFrozen
        {
            get { return m_bIsFrozen; }
            set { m_bIsFrozen = value; }
        }
        public AnLayer (string csName, ObjectId cObjectId)
        {
            m_cObjectId = cObjectId;
            m_csName = csName;
        }
        /// <summary>
        /// Leaves Name null, ColorIndex 0 and every flag false until the caller sets them, so code
        /// reading Name must allow for null.
        /// </summary>
        public AnLayer(ObjectId cObjectId)
        {
            m_cObjectId = cObjectId;
        }
    }
}
