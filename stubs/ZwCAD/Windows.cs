// Stands in for the CAD host's .NET API: the main window and palette sets (ZwSoft.ZwCAD.Windows).
// Palettes can't be shown here: they keep plain state.
using System;
using System.Drawing;

namespace ZwSoft.ZwCAD.Windows
{
    /// <summary>The host's main window; it has no native window here.</summary>
    public class Window
    {
        public IntPtr Handle => IntPtr.Zero;
    }

    public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    public enum StateEventIndex { Show = 0, Hide = 1, ThemeChange = 2 }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }
        public StateEventIndex NewState { get; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    /// <summary>A dockable set of palettes. Visible raises StateChanged with Show or Hide when it changes.</summary>
    public class PaletteSet
    {
        private bool _visible;

        public PaletteSet(string name) { }

        public Icon LightThemedIcon { get; set; }
        public Icon LargeLightThemedIcon { get; set; }
        public Icon DarkThemedIcon { get; set; }
        public Icon LargeDarkThemedIcon { get; set; }
        public DockSides Dock { get; set; }
        public Size MinimumSize { get; set; }
        public IntPtr Handle => IntPtr.Zero;

        public event PaletteSetStateEventHandler StateChanged;

        public void Add(string name, System.Windows.Forms.Control control) { }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }
    }
}
