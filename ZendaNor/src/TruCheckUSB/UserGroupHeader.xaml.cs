/*
 * Makes a GroupBox's template border ignore mouse hits once the template is applied, provided the
 * template root is a Grid with at least four children.
 */
using System.Windows.Controls;

namespace TruCheckUSB
{
    public class GBClickableHeader : GroupBox
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var main = this.GetVisualChild(0) as Grid;
            if (main == null || main.Children.Count <= 3) return;
            var border = main.Children[3] as Border;
            if (border != null) border.IsHitTestVisible = false;
        }
    }
}
