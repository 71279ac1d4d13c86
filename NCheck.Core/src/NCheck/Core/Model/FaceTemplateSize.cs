/*
 * Face template sizes; MEDIUM is 0 and is therefore the default.
 */
namespace NCheck.Core.Model
{
    public enum FaceTemplateSize
    {
        MEDIUM,
        LARGE
    }
}
