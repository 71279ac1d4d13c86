/*
 * Extraction modalities: Face 0, Finger 1, Iris 2, by position.
 */
namespace NCheck.Core.Model
{
    public enum ExtractModality
    {
        Face,
        Finger,
        Iris
    }
}
