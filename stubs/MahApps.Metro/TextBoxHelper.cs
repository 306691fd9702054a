// Stand-in for MahApps.Metro.Controls.TextBoxHelper (MahApps.Metro is not served here). Holds only
// the Watermark attached property: a hint text drawn over an empty PasswordBox or TextBox.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MahApps.Metro.Controls;

public static class TextBoxHelper
{
    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
        "Watermark", typeof(string), typeof(TextBoxHelper), new FrameworkPropertyMetadata(string.Empty, OnWatermarkChanged));

    private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Control box)
        {
            return;
        }

        if (box.IsLoaded)
        {
            WatermarkAdorner.Attach(box);
        }
        else
        {
            box.Loaded += (_, _) => WatermarkAdorner.Attach(box);
        }
    }

    /// <summary>Draws the watermark text while the box is empty.</summary>
    private sealed class WatermarkAdorner : Adorner
    {
        private WatermarkAdorner(Control box)
            : base(box)
        {
            IsHitTestVisible = false;
        }

        public static void Attach(Control box)
        {
            AdornerLayer? layer = AdornerLayer.GetAdornerLayer(box);
            if (layer is null)
            {
                return;
            }

            WatermarkAdorner? adorner = layer.GetAdorners(box)?.OfType<WatermarkAdorner>().FirstOrDefault();
            if (adorner is null)
            {
                adorner = new WatermarkAdorner(box);
                layer.Add(adorner);
                if (box is PasswordBox passwordBox)
                {
                    passwordBox.PasswordChanged += (_, _) => adorner.InvalidateVisual();
                }
                else if (box is TextBox textBox)
                {
                    textBox.TextChanged += (_, _) => adorner.InvalidateVisual();
                }
            }

            adorner.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var box = (Control)AdornedElement;
            bool isEmpty;
            if (box is PasswordBox passwordBox)
            {
                using var password = passwordBox.SecurePassword;
                isEmpty = password.Length == 0;
            }
            else
            {
                // Only a PasswordBox or TextBox can count as empty, so on any other control this
                // stub draws nothing; MahApps also shows the watermark on other controls, such as
                // ComboBox, through its styles.
                isEmpty = box is TextBox { Text.Length: 0 };
            }

            string watermark = (string)box.GetValue(WatermarkProperty);
            if (!isEmpty || string.IsNullOrEmpty(watermark))
            {
                return;
            }

            var text = new FormattedText(
                watermark,
                CultureInfo.CurrentUICulture,
                box.FlowDirection,
                new Typeface(box.FontFamily, box.FontStyle, box.FontWeight, box.FontStretch),
                box.FontSize,
                Brushes.Gray,
                VisualTreeHelper.GetDpi(box).PixelsPerDip)
            {
                MaxTextWidth = Math.Max(1, box.ActualWidth - box.Padding.Left - box.Padding.Right - 4),
                Trimming = TextTrimming.CharacterEllipsis,
                MaxLineCount = 1
            };
            drawingContext.DrawText(text, new Point(box.Padding.Left + 4, (box.ActualHeight - text.Height) / 2));
        }
    }
}
