/*
 * Pairs a bitmap image with a modality named as free text.
 */
using System;
using System.Drawing;

namespace NCheck.Core.Model
{
    public class BiometricData
    {
        public Bitmap Image { get; set; }

        public String Modality { get; set; }                        
    }
}
