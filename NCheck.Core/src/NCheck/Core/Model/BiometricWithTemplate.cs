/*
 * Bundles a bitmap image with its extracted modality and template bytes.
 */
using System.Drawing;

namespace NCheck.Core.Model
{
    public class BiometricWithTemplate
    {
        public ExtractModality ExtractedModality { get; set; }

        public Bitmap Image { get; set; }

        public byte[] Template { get; set; }
    }
}
