// Stand-in for the FontAwesome.WPF package (not served by the registries here): an ImageAwesome
// control with the icons the program names and a spin that turns it, drawn as plain text glyphs.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    /// <summary>
    /// Only four icons are defined here, where the package's enum has one value for each Font
    /// Awesome icon.
    /// </summary>
    public enum FontAwesomeIcon { None, Spinner, Check, CheckCircle }

    /// <summary>
    /// This control derives from TextBlock and shows a Unicode character, unlike the package's
    /// ImageAwesome, which is an Image that draws the icon's vector shape.
    /// </summary>
    public class ImageAwesome : TextBlock
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new PropertyMetadata(FontAwesomeIcon.None, (d, e) => ((ImageAwesome)d).Text = Glyph((FontAwesomeIcon)e.NewValue)));

        public static readonly DependencyProperty SpinProperty = DependencyProperty.Register(
            nameof(Spin), typeof(bool), typeof(ImageAwesome),
            new PropertyMetadata(false, (d, e) => ((ImageAwesome)d).SetSpin((bool)e.NewValue)));

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool Spin
        {
            get { return (bool)GetValue(SpinProperty); }
            set { SetValue(SpinProperty, value); }
        }

        public ImageAwesome()
        {
            TextAlignment = TextAlignment.Center;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new RotateTransform();
        }

        private static string Glyph(FontAwesomeIcon icon)
        {
            switch (icon)
            {
                case FontAwesomeIcon.Spinner: return "\u25CC";
                case FontAwesomeIcon.Check: return "\u2713";
                case FontAwesomeIcon.CheckCircle: return "\u2714";
                default: return string.Empty;
            }
        }

        private void SetSpin(bool spin)
        {
            var rotation = (RotateTransform)RenderTransform;
            var turn = spin ? new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever } : null;
            rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
        }
    }
}
