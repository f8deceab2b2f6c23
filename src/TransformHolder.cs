/// <summary>
/// The reference node of one frame of an animated mesh; the animation only hands it on.
/// </summary>
[System.Serializable]
public class TransformHolder
{
}
