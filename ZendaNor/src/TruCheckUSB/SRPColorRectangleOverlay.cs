/*
 * Draws a WPF shape whose geometry is a rectangle sized to the element's own Width and Height.
 */
namespace TruCheckUSB
{
  using System.Windows.Media;
  using System.Windows.Shapes;

  internal class SRPColorRectangleOverlay : Shape
  {
    public System.Windows.Shapes.Rectangle leftEdge;
    public System.Windows.Shapes.Rectangle rightEdge;

    private RectangleGeometry rectGeom;

    public SRPColorRectangleOverlay()
      : base()
    {
      leftEdge = null;
      rightEdge = null;
      // A single geometry instance is reused and updated on each read.
      rectGeom = new RectangleGeometry();
    }

    protected override System.Windows.Media.Geometry DefiningGeometry
    {
      get
      {
        // The rectangle is reset on every read, anchored at the origin, so it follows the current
        // Width and Height.
        rectGeom.Rect = new System.Windows.Rect(0.0, 0.0, this.Width, this.Height);
        return rectGeom;
      }
    }
  }
}
