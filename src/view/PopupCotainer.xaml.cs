using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;

namespace LORVILIA.Code.view
{
     public static class PopupManager
        {
            // NOTE: add this method to implement close on
            //       'this' popup object itself
            public static void CloseMeAsPopup(this FrameworkElement popupContent)
            {
                var g = popupContent.Parent as Grid;
                if (g != null)
                {
                    var g2 = g.Parent as Grid;
                    if (g2 != null)
                    {
                        var g3 = g2.Parent as Grid;
                        if (g3 != null)
                        {
                            var pc = g3.Parent as PopupCotainer;
                            if (pc != null) pc.Close();
                        }
                    }
                }
            }
        } 
}
