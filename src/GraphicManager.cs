/// <summary>
/// Graphic quality, on the scale of the Quality enum: effects run only above their threshold and
/// particle counts are multiplied by it.
/// </summary>
public static class GraphicManager
{
    public static int quality = (int)Quality.High;
}
