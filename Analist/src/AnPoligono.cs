/*
 * A named polygon made of an ordered list of AnVertex items and an integer colour, all read-write.
 */
using System.Collections.Generic;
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
    class AnPoligono
    {
        string m_csName;
        List<AnVertex> m_cListVertex;
        int m_nColore;
        public string Name
        {
            get { return m_csName; }
            set { m_csName = value; }
        }
        /// <summary>
        /// The setter replaces the list reference rather than copying items, so the caller and this
        /// object share one list.
        /// </summary>
        public List<AnVertex> Vertex
        {
            get { return m_cListVertex; }
            set { m_cListVertex = value; }
        }
        /// <summary>
        /// Starts with an empty list so Vertex is never null unless a caller assigns null.
        /// </summary>
        public AnPoligono() 
        {
            m_cListVertex = new List<AnVertex>();
        }

        public int Colore
        {
            get { return m_nColore; }
            set { m_nColore = value; }
        }
    }
}
