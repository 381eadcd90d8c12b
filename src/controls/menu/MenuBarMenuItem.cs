/*
 * Holds only the display title of one menu entry; StockDetailPage passes one to Menu.AddMenuItem
 * together with a click handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace LORVILIA.Code.controls.menu
{
    public class MenuBarMenuItem
    {
        public string menuItemTitle { get; set; }
        public MenuBarMenuItem(string title)
        {
            menuItemTitle = title;
        }
    }
}
