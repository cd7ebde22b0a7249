// Stand-in for AutoCAD, a host program that can't run here: the namespaces and types the plug-in
// uses, an Editor whose prompts read standard input and write standard output, and a Main that
// loads the plug-in and runs its commands as AutoCAD's command line does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Marks a method the host runs when its command name is typed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }
        public string GlobalName { get; private set; }
    }

    /// <summary>
    /// Loads the plug-in named on the command line, then runs the command named on each line of
    /// standard input until the input ends.
    /// </summary>
    public static class Host
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Dictionary<string, MethodInfo> cCommands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (Type cType in Assembly.LoadFrom(args[0]).GetTypes())
                foreach (MethodInfo cMethod in cType.GetMethods())
                    foreach (CommandMethodAttribute cAttr in cMethod.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                        cCommands[cAttr.GlobalName] = cMethod;
            Console.Write("Command: ");
            for (string csLine; (csLine = Console.ReadLine()) != null; Console.Write("\nCommand: "))
            {
                MethodInfo cMethod;
                if (!cCommands.TryGetValue(csLine.Trim(), out cMethod))
                {
                    Console.Write("Unknown command \"" + csLine.Trim() + "\".");
                    continue;
                }
                try
                {
                    cMethod.Invoke(cMethod.IsStatic ? null : Activator.CreateInstance(cMethod.DeclaringType), null);
                }
                catch (TargetInvocationException ex)
                {
                    Console.Write("\nUnhandled exception: " + ex.InnerException.Message);
                }
            }
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using Autodesk.AutoCAD.EditorInput;

    public static class Application
    {
        static readonly DocumentCollection m_cDocumentManager = new DocumentCollection();
        public static DocumentCollection DocumentManager { get { return m_cDocumentManager; } }
    }

    public class DocumentCollection
    {
        readonly Document m_cDocument = new Document();
        public Document MdiActiveDocument { get { return m_cDocument; } }
    }

    public class Document
    {
        readonly Editor m_cEditor = new Editor();
        public Editor Editor { get { return m_cEditor; } }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK, Cancel, Error }

    public class PromptResult
    {
        public PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }
        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public class PromptIntegerResult : PromptResult
    {
        public PromptIntegerResult(PromptStatus status, int value) : base(status, null) { Value = value; }
        public int Value { get; private set; }
    }

    public class PromptDoubleResult : PromptResult
    {
        public PromptDoubleResult(PromptStatus status, double value) : base(status, null) { Value = value; }
        public double Value { get; private set; }
    }

    /// <summary>
    /// Each prompt reads one line. The end of the input cancels it; an answer the prompt can't take
    /// gives Error and says why.
    /// </summary>
    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        PromptStatus Ask(string csMessage, Func<string, bool> fAccept, string csRefusal)
        {
            Console.Write(csMessage);
            string csLine = Console.ReadLine();
            if (csLine == null)
            {
                Console.Write("*Cancel*");
                return PromptStatus.Cancel;
            }
            if (!fAccept(csLine.Trim()))
            {
                Console.Write(csRefusal);
                return PromptStatus.Error;
            }
            return PromptStatus.OK;
        }

        public PromptResult GetString(string message)
        {
            string csValue = null;
            return new PromptResult(Ask(message, s => (csValue = s) != null, null), csValue);
        }

        public PromptIntegerResult GetInteger(string message)
        {
            int nValue = 0;
            return new PromptIntegerResult(Ask(message, s => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue),
                                               "Requires an integer value."), nValue);
        }

        public PromptDoubleResult GetDouble(string message)
        {
            double dValue = 0;
            return new PromptDoubleResult(Ask(message, s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue),
                                              "Requires numeric value."), dValue);
        }

        /// <summary>
        /// An answer is taken when a keyword starts with it, whatever the case.
        /// </summary>
        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            string csKeyword = null;
            return new PromptResult(Ask(message, s => s != "" && (csKeyword = Array.Find(globalKeywords,
                                            k => k.StartsWith(s, StringComparison.OrdinalIgnoreCase))) != null,
                                        "Invalid option keyword."), csKeyword);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The id of an object in the drawing.
    /// </summary>
    public struct ObjectId
    {
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Only gives the namespace the plug-in imports; no line of it uses a type.</summary>
    internal class NamespacePlaceholder { }
}

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>Only gives the namespace the plug-in imports; no line of it uses a type.</summary>
    internal class NamespacePlaceholder { }
}

namespace Autodesk.AutoCAD.PlottingServices
{
    /// <summary>Only gives the namespace the plug-in imports; no line of it uses a type.</summary>
    internal class NamespacePlaceholder { }
}

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>Only gives the namespace the plug-in imports; no line of it uses a type.</summary>
    internal class NamespacePlaceholder { }
}
