/*
 * Paints one XPS page visual onto rc through a VisualBrush, so the Width and Height that
 * MainWindow sets on the panel decide the page's shown size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OfficeDocs.UserControls
{
    public partial class ContentPanel : UserControl
    {
        Visual _docContent;

        public ContentPanel(Visual vs)
        {
            InitializeComponent();
            this._docContent = vs;
            ApplyVisualContent();
        }

        #region ApplyVisualContent
        private void ApplyVisualContent()
        {
            VisualBrush brush = new VisualBrush();
            // Uniform keeps the page's aspect ratio.
            brush.Stretch = Stretch.Uniform;
            brush.Visual = _docContent;
            rc.Fill = brush;
        }
        #endregion

    }
}
