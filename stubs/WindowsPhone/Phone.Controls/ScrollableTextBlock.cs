// Stand-in for the third-party Phone.Controls.ScrollableTextBlock: a control holding a long text,
// empty at first.
using System.Windows.Controls;

namespace Phone.Controls
{
    public class ScrollableTextBlock : Control
    {
        private string text = "";
        public string Text { get { return text; } set { text = value ?? ""; } }
    }
}
