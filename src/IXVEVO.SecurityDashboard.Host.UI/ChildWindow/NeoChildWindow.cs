/*
 * A MahApps child window whose look comes from one XAML template. The template holds a dimming
 * overlay and a centred, bordered panel with the title and a close button above the content. The
 * template is parsed once and shared by every instance. Its brushes are dynamic resources, so they
 * follow whatever the application resources hold at the time. OnApplyTemplate connects the close
 * button's click to Close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace IXVEVO.SecurityDashboard.Host.UI.ChildWindow;

/// <summary>
/// The host's dialog: a child window drawn over the console, with its title and a close button
/// (template part PART_CloseButton) above the content. Closing with that button gives no result.
/// </summary>
[TemplatePart(Name = CloseButtonPartName, Type = typeof(ButtonBase))]
public class NeoChildWindow : MahApps.Metro.SimpleChildWindow.ChildWindow
{
    private const string CloseButtonPartName = "PART_CloseButton";

    /// <summary>
    /// Shared by every instance: the first constructor call parses the XAML, and later calls reuse
    /// the result.
    /// </summary>
    private static ControlTemplate? _template;

    public NeoChildWindow()
    {
        Template = _template ??= (ControlTemplate)XamlReader.Parse(
            """
            <ControlTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                             xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
              <Grid Background="{DynamicResource OverlayBrush}">
                <Border HorizontalAlignment="Center" VerticalAlignment="Center" MinWidth="320" MaxWidth="640" Padding="16"
                        Background="{DynamicResource BackgroundBrush}" BorderBrush="{DynamicResource AccentBrush}" BorderThickness="1">
                  <DockPanel>
                    <DockPanel DockPanel.Dock="Top" Margin="0,0,0,12">
                      <Button x:Name="PART_CloseButton" DockPanel.Dock="Right" Content="&#x2715;" AutomationProperties.Name="Close" />
                      <TextBlock Text="{Binding Title, RelativeSource={RelativeSource TemplatedParent}}" FontWeight="SemiBold" TextWrapping="Wrap" />
                    </DockPanel>
                    <ContentPresenter Content="{Binding Content, RelativeSource={RelativeSource TemplatedParent}}" />
                  </DockPanel>
                </Border>
              </Grid>
            </ControlTemplate>
            """);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // If a template has no ButtonBase with this name, no click handler is attached and only
        // other close paths remain.
        if (GetTemplateChild(CloseButtonPartName) is ButtonBase closeButton)
        {
            closeButton.Click += (_, _) => Close();
        }
    }
}
