// 替身 (stand-in) for Hardcodet.NotifyIcon.Wpf: only the members this program uses; not the real library.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Markup;
using Forms = System.Windows.Forms;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon { None, Info, Warning, Error }

    public class TaskbarIcon : FrameworkElement
    {
        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
            nameof(ToolTipText), typeof(string), typeof(TaskbarIcon),
            new PropertyMetadata(null, (d, e) => ((TaskbarIcon)d).icon.Text = Limit((string)e.NewValue)));

        /// <summary>
        /// The tray icon is always the generic system application icon in this stub, unlike the
        /// library's TaskbarIcon, which shows the image set through IconSource.
        /// </summary>
        readonly Forms.NotifyIcon icon = new Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Application, Visible = true };

        public TaskbarIcon()
        {
            // A click with any mouse button opens the context menu here, while the library by
            // default opens it only on a right click.
            icon.MouseClick += (s, e) => OpenMenu();
            Dispatcher.ShutdownStarted += (s, e) => { icon.Visible = false; icon.Dispose(); };
        }

        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol) =>
            icon.ShowBalloonTip(5000, title, message, (Forms.ToolTipIcon)symbol); // same order: None, Info, Warning, Error

        public void HideBalloonTip()
        {
            if (!icon.Visible) return;
            icon.Visible = false; // re-adding the icon is the only way WinForms offers to drop a balloon
            icon.Visible = true;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty) icon.Visible = (Visibility)e.NewValue == Visibility.Visible;
        }

        static string Limit(string text) => text != null && text.Length > 63 ? text.Substring(0, 63) : text;

        void OpenMenu()
        {
            if (ContextMenu == null) return;
            ContextMenu.Placement = PlacementMode.MousePoint;
            ContextMenu.IsOpen = true;
            if (PresentationSource.FromVisual(ContextMenu) is HwndSource source) SetForegroundWindow(source.Handle); // so a click elsewhere closes it
        }

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
