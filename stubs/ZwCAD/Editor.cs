// Stands in for the CAD host's .NET API: the command line and the view (ZwSoft.ZwCAD.EditorInput).
using System;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Cancel = -5002, Error = -5001, OK = 5100 }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptKeywordOptions
    {
        /// <summary>globalKeywords: the keywords, separated by spaces.</summary>
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords;
            Keywords = (globalKeywords ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
        public string Message { get; }
        public string[] Keywords { get; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] _ids;
        internal SelectionSet(ObjectId[] ids) { _ids = ids; }
        public int Count => _ids.Length;
        public ObjectId[] GetObjectIds() => (ObjectId[])_ids.Clone();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    /// <summary>A document's command line (standard input and output) and its current view.</summary>
    public class Editor
    {
        private ObjectId[] _implied;
        private ViewTableRecord _view = new ViewTableRecord();

        internal Editor(Document document) { Document = document; }

        public Document Document { get; }

        /// <summary>The current user coordinate system; the world system at first.</summary>
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public void WriteMessage(string message) { Console.Out.Write(message); }

        /// <summary>
        /// Prints the prompt and reads one line: OK with the keyword as declared when the line names
        /// one (any case), else Error; Cancel at the end of input.
        /// </summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            Console.Out.Write(options.Message);
            string line = Console.In.ReadLine();
            if (line == null) return new PromptResult(PromptStatus.Cancel, null);
            string keyword = options.Keywords.FirstOrDefault(k => string.Equals(k, line.Trim(), StringComparison.OrdinalIgnoreCase));
            return keyword != null ? new PromptResult(PromptStatus.OK, keyword) : new PromptResult(PromptStatus.Error, line);
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects) { _implied = (ObjectId[])selectedObjects.Clone(); }

        /// <summary>The implied selection; Error when there is none.</summary>
        public PromptSelectionResult SelectImplied() =>
            _implied == null || _implied.Length == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(_implied));

        /// <summary>A copy of the current view.</summary>
        public ViewTableRecord GetCurrentView() => _view.Copy();

        public void SetCurrentView(ViewTableRecord value) { _view = value.Copy(); }
    }
}
