/*
 * Shows any element inside a Popup over a phone page and lets the page's back key close it. Show
 * replaces contentArea's children with the content, opens a new Popup holding this control and
 * subscribes to the page's BackKeyPress; Close undoes both steps. CloseMeAsPopup lets the shown
 * content close its own container without holding a reference to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.ComponentModel;
using Microsoft.Phone.Controls;

namespace LORVILIA.Code.view
{
     public static class PopupManager
        {
            // NOTE: add this method to implement close on
            //       'this' popup object itself
            public static void CloseMeAsPopup(this FrameworkElement popupContent)
            {
                // The content must sit exactly three Grid levels below the container; any other
                // nesting makes this do nothing.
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

    /// <summary>
    /// 弹出框容器：把内容放进 contentArea 后在 Popup 中显示，宿主页面的返回键关闭它
    /// </summary>
    public partial class PopupCotainer : UserControl
    {
        private PhoneApplicationPage basePage;
        private Popup popup;

        public PopupCotainer(PhoneApplicationPage basePage)
        {
            InitializeComponent();
            this.basePage = basePage;
        }

        public bool IsShown
        {
            // True only between Show and Close; false before the first Show.
            get { return popup != null && popup.IsOpen; }
        }

        public void Show(FrameworkElement content)
        {
            contentArea.Children.Clear();
            contentArea.Children.Add(content);
            popup = new Popup();
            popup.Child = this;
            popup.IsOpen = true;
            if (basePage != null)
            {
                basePage.BackKeyPress += BasePage_BackKeyPress;
            }
        }

        public void Close()
        {
            if (basePage != null)
            {
                // Unsubscribing first lets later back presses reach the page normally.
                basePage.BackKeyPress -= BasePage_BackKeyPress;
            }
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }

        private void BasePage_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (IsShown)
            {
                // Cancelling keeps the page from navigating back, so the first back press only
                // closes the popup.
                e.Cancel = true;
                Close();
            }
        }
    }
}
