// Stand-in for MahApps.Metro.IconPacks (Material icons), which no registry here serves.
// It holds only what the program's files use: a blank placeholder icon with a Kind, and the
// kinds they name. It draws nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    public enum PackIconMaterialKind
    {
        None,
        Alert,
        Cancel,
        CheckCircle,
        Close,
        InformationOutline,
        Magnify,
        UnfoldLessHorizontal,
        UnfoldMoreHorizontal,
        WindowMaximize,
        WindowMinimize
    }

    public class PackIconMaterial : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconMaterialKind), typeof(PackIconMaterial), new PropertyMetadata(PackIconMaterialKind.None));

        public PackIconMaterialKind Kind
        {
            get { return (PackIconMaterialKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }
    }
}
