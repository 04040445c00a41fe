// Stands in for the CAD host's .NET API: the application, its documents and system variables
// (ZwSoft.ZwCAD.ApplicationServices and ZwSoft.ZwCAD.ApplicationServices.Core).
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace ZwSoft.ZwCAD.ApplicationServices.Core
{
    /// <summary>The host application: one state, shared with ApplicationServices.Application.</summary>
    public static class Application
    {
        private static readonly Dictionary<string, object> _systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "VERLAN", Environment.GetEnvironmentVariable("ZWCAD_VERLAN") is string v && v.Length > 0 ? v : "en-US" },
            { "COLORTHEME", (short)0 },
            { "TILEMODE", (short)1 },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static DocumentWindowCollection DocumentWindowCollection { get; } = new DocumentWindowCollection();

        public static ZwSoft.ZwCAD.Windows.Window MainWindow { get; } = new ZwSoft.ZwCAD.Windows.Window();

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        /// <summary>The variable's value, or null for a name the table does not hold.</summary>
        public static object GetSystemVariable(string name) =>
            _systemVariables.TryGetValue(name, out object value) ? value : null;

        /// <summary>
        /// Stores the value, converted to the type the variable already has, and raises
        /// SystemVariableChanged when it differs from the old one.
        /// </summary>
        public static void SetSystemVariable(string name, object value)
        {
            if (_systemVariables.TryGetValue(name, out object old) && old != null && value != null)
            {
                value = Convert.ChangeType(value, old.GetType(), System.Globalization.CultureInfo.InvariantCulture);
            }
            _systemVariables[name] = value;
            if (!Equals(old, value))
            {
                SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name));
            }
        }

        /// <summary>No window can be shown here: the window is not opened and the result is null.</summary>
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow) => null;

    }
}

namespace ZwSoft.ZwCAD.ApplicationServices
{
    /// <summary>The host application, as the older namespace names it: forwards to Core.Application.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static DocumentWindowCollection DocumentWindowCollection => Core.Application.DocumentWindowCollection;
        public static ZwSoft.ZwCAD.Windows.Window MainWindow => Core.Application.MainWindow;

        public static event SystemVariableChangedEventHandler SystemVariableChanged
        {
            add { Core.Application.SystemVariableChanged += value; }
            remove { Core.Application.SystemVariableChanged -= value; }
        }

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow) => Core.Application.ShowModalWindow(owner, formToShow);
        public static IntPtr GetMainOwner() => Core.Application.MainWindow.Handle;

        /// <summary>Help can't be shown here: nothing happens.</summary>
        public static void InvokeHelp(string helpFile, string helpTopic) { }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name) { Name = name; }
        public string Name { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    /// <summary>
    /// The open documents. The host starts with one empty drawing; Add opens another and makes it
    /// the active one.
    /// </summary>
    public class DocumentCollection
    {
        private Document _active = new Document("Drawing1.dwg");

        internal DocumentCollection() { }

        /// <summary>
        /// Making another document active raises DocumentToBeDeactivated for the old document,
        /// then DocumentActivated for the new one.
        /// </summary>
        public Document MdiActiveDocument
        {
            get { return _active; }
            set
            {
                if (value == _active) return;
                DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(_active));
                _active = value;
                DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }
        public Document CurrentDocument => MdiActiveDocument;

        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentActivated;

        /// <summary>Opens a new empty drawing named fileName and makes it the active one.</summary>
        public Document Add(string fileName)
        {
            var document = new Document(fileName);
            MdiActiveDocument = document;
            return document;
        }
    }

    public class Document
    {
        internal Document(string name)
        {
            Name = name;
            Database = new Database(true, false);
            Editor = new Editor(this);
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }

        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>Commands can't be run here: the text goes to standard output, where the host would run it.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => Console.Write(command);
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class DocumentWindowFloatedEventArgs : EventArgs { }
    public class DocumentWindowDockedEventArgs : EventArgs { }
    public delegate void MultiDocWindowFloatedEventHandler(object sender, DocumentWindowFloatedEventArgs e);
    public delegate void MultiDocWindowDockedEventHandler(object sender, DocumentWindowDockedEventArgs e);

    /// <summary>The drawing windows; they never float or dock here, so handlers are not kept.</summary>
    public class DocumentWindowCollection
    {
        public event MultiDocWindowFloatedEventHandler DocumentWindowFloated { add { } remove { } }
        public event MultiDocWindowDockedEventHandler DocumentWindowDocked { add { } remove { } }
    }
}
