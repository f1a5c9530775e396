// Stand-in for the GroupBox.Avalonia package, which no registry here serves: a framed box that
// shows its Header above its content, the only members the maker's XAML uses.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;

namespace GroupBox.Avalonia.Controls;

public class GroupBox : HeaderedContentControl
{
    public GroupBox()
    {
        BorderBrush = Brushes.Gray;
        BorderThickness = new Thickness(1);
        CornerRadius = new CornerRadius(8);
        Template = new FuncControlTemplate<GroupBox>((box, scope) => new Border
        {
            [!Border.BorderBrushProperty] = box[!BorderBrushProperty],
            [!Border.BorderThicknessProperty] = box[!BorderThicknessProperty],
            [!Border.CornerRadiusProperty] = box[!CornerRadiusProperty],
            Child = new DockPanel
            {
                Children =
                {
                    new ContentPresenter
                    {
                        Name = "PART_HeaderPresenter",
                        Margin = new Thickness(10, 5),
                        FontWeight = FontWeight.Bold,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        [DockPanel.DockProperty] = Dock.Top,
                        [!ContentPresenter.ContentProperty] = box[!HeaderProperty],
                    }.RegisterInNameScope(scope),
                    new ContentPresenter
                    {
                        Name = "PART_ContentPresenter",
                        [!ContentPresenter.ContentProperty] = box[!ContentProperty],
                    }.RegisterInNameScope(scope),
                },
            },
        });
    }
}
