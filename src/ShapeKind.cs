/// <summary>
/// How a circle shape animates (CircleShapeScript): not at all, zooming in or out, or moving.
/// </summary>
public enum ShapeKind
{
    NORMAL,
    ZOOMIN,
    ZOOMOUT,
    MOVE,
}
