using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Analist
{
    /// <summary>
    /// The commands AutoCAD calls. Each asks its answers through the Editor; an answer a prompt
    /// refuses, or a cancelled prompt, ends the command.
    /// </summary>
    public class AnCommands
    {
        /// <summary>
        /// Writes the images of a PDF to files named from the prefix.
        /// </summary>
        [CommandMethod("ANPDFIMAGE")]
        public void AnPdfImage()
        {
            Editor cEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptResult cPdf = cEditor.GetString("\nPDF file: ");
            if (cPdf.Status != PromptStatus.OK)
                return;
            PromptResult cPrefix = cEditor.GetString("\nOutput prefix <PDF path>: ");
            if (cPrefix.Status != PromptStatus.OK)
                return;
            string[] args = cPrefix.StringResult == "" ? new string[] { cPdf.StringResult } : new string[] { cPdf.StringResult, cPrefix.StringResult };
            double dWidth;
            double dHeight;
            string csFileName;
            byte[] imagedata;
            int nResult = AnPdfMng.ExtractImage(args, 0, out dWidth, out dHeight, out csFileName, out imagedata);
            cEditor.WriteMessage("\nResult " + nResult + ", last image " + csFileName + " (" + dWidth + " x " + dHeight + ")");
        }

        /// <summary>
        /// Opens the map window; its Import writes the surface's import XML.
        /// </summary>
        [CommandMethod("ANGOOGLEMAP")]
        public void AnGoogleMap()
        {
            Editor cEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            int nCampioni;
            bool bImportImage;
            bool bTriangle;
            if (!GetSurfaceOptions(cEditor, out nCampioni, out bImportImage, out bTriangle))
                return;
            PromptDoubleResult cLatitude = cEditor.GetDouble("\nMap centre latitude: ");
            if (cLatitude.Status != PromptStatus.OK)
                return;
            PromptDoubleResult cLongitude = cEditor.GetDouble("\nMap centre longitude: ");
            if (cLongitude.Status != PromptStatus.OK)
                return;
            PromptIntegerResult cZoom = cEditor.GetInteger("\nZoom: ");
            if (cZoom.Status != PromptStatus.OK)
                return;
            PromptResult cKey = cEditor.GetString("\nKey: ");
            if (cKey.Status != PromptStatus.OK)
                return;
            using (AnGoogleMapForm cForm = new AnGoogleMapForm(nCampioni, bImportImage, bTriangle, cLatitude.Value, cLongitude.Value, cZoom.Value, cKey.StringResult))
            {
                cForm.ShowDialog();
            }
        }

        /// <summary>
        /// Imports the surface shown by the globe viewer.
        /// </summary>
        [CommandMethod("ANGOOGLEEARTH")]
        public void AnGoogleEarth()
        {
            Editor cEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            int nCampioni;
            bool bImportImage;
            bool bTriangle;
            if (!GetSurfaceOptions(cEditor, out nCampioni, out bImportImage, out bTriangle))
                return;
            new AnpGoogleEarthMng().ImportSurfaceFromGoogleEarth(new EARTHLib.ApplicationGEClass(), nCampioni, bImportImage, bTriangle);
            cEditor.WriteMessage("\nScreenshot saved in " + AnCommon.LocalFolderPathGEImage);
        }

        /// <summary>
        /// Asks the samples and whether to import the image and the triangles. False when a prompt
        /// ends the command.
        /// </summary>
        static bool GetSurfaceOptions(Editor cEditor, out int nCampioni, out bool bImportImage, out bool bTriangle)
        {
            nCampioni = 0;
            bImportImage = false;
            bTriangle = false;
            PromptIntegerResult cCampioni = cEditor.GetInteger("\nSamples: ");
            if (cCampioni.Status != PromptStatus.OK)
                return false;
            nCampioni = cCampioni.Value;
            PromptResult cImage = cEditor.GetKeywords("\nImport image [Yes/No]: ", "Yes", "No");
            if (cImage.Status != PromptStatus.OK)
                return false;
            bImportImage = cImage.StringResult == "Yes";
            PromptResult cTriangle = cEditor.GetKeywords("\nTriangles [Yes/No]: ", "Yes", "No");
            bTriangle = cTriangle.StringResult == "Yes";
            return cTriangle.Status == PromptStatus.OK;
        }
    }
}
