/*
 * A phone page whose code only loads its XAML-defined layout and holds no logic.
 */
using Microsoft.Phone.Controls;
using System.Windows;

namespace LORVILIA.Code.view
{
    public partial class PopupProgressBar : PhoneApplicationPage
    {
        public PopupProgressBar()
        {
            InitializeComponent();
        }       
    }
}
