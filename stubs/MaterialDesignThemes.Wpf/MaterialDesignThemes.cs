// 替身 (stand-in) for MaterialDesignThemes.Wpf: only the members this program uses; not the real library.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public class DialogHost : ContentControl
    {
        public object Identifier { get; set; }

        /// <summary>
        /// Shows the content in a separate modal window, blocks until it closes, ignores
        /// dialogIdentifier and always yields null; the library's DialogHost.Show opens inside the
        /// matching DialogHost and completes with the dialog's result.
        /// </summary>
        public static Task<object> Show(object content, object dialogIdentifier)
        {
            Window owner = Application.Current?.MainWindow;
            if (owner != null && !owner.IsVisible) owner = null;
            new Window
            {
                Content = content,
                Owner = owner,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            }.ShowDialog();
            return Task.FromResult<object>(null);
        }
    }

    public enum ColorZoneMode { Standard, PrimaryMid }

    public class ColorZone : ContentControl
    {
        ColorZoneMode mode;

        public ColorZone()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(ColorZone)) { VisualTree = border };
        }

        public ColorZoneMode Mode
        {
            get => mode;
            set
            {
                mode = value;
                if (value != ColorZoneMode.PrimaryMid) return;
                Background = new SolidColorBrush(Color.FromRgb(0x3F, 0x51, 0xB5));
                Foreground = Brushes.White;
            }
        }
    }

    public enum PopupBoxPlacementMode { BottomAndAlignLeftEdges, BottomAndAlignRightEdges }

    public class PopupBox : ContentControl
    {
        public PopupBoxPlacementMode PlacementMode { get; set; }
    }

    public enum PackIconKind { Plus, WindowRestore, WindowMaximize, WindowClose }

    public class PackIcon : ContentControl
    {
        PackIconKind kind;

        public PackIcon() => FontFamily = new FontFamily("Segoe UI Symbol");

        public PackIconKind Kind
        {
            get => kind;
            set
            {
                kind = value;
                Content = value switch
                {
                    PackIconKind.Plus => "+",
                    PackIconKind.WindowRestore => "❐",
                    PackIconKind.WindowMaximize => "☐",
                    PackIconKind.WindowClose => "✕",
                    _ => null,
                };
            }
        }
    }

    public interface ITheme
    {
        void SetBaseTheme(Theme baseTheme);
    }

    public class Theme : ITheme
    {
        public static Theme Light => new Theme();
        public static Theme Dark => new Theme { IsDark = true };
        public bool IsDark { get; private set; }
        public void SetBaseTheme(Theme baseTheme) => IsDark = baseTheme.IsDark;
    }

    public class PaletteHelper
    {
        static ITheme current = Theme.Light;
        public ITheme GetTheme() => current;
        /// <summary>
        /// SetTheme only stores the theme here, whereas the library's PaletteHelper also applies it
        /// to the application's resources.
        /// </summary>
        public void SetTheme(ITheme theme) => current = theme;
    }
}
