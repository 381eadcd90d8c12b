/*
 * Button subclass that adds an ImageSource dependency property, with a CLR wrapper that only calls
 * GetValue and SetValue.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace LORVILIA.Code.entity
{
    /// <summary>
    /// 图片按钮
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// Registered with null metadata, so there is no default value and no change callback.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register
            ("ImageSource", typeof(ImageSource), typeof(ImageButton), null);

        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }

            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }
    }
}
