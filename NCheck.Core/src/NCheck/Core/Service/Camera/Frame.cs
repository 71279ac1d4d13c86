/*
 * Holds its own copy of a bitmap, made with new Bitmap, so disposing the caller's image later does
 * not affect it; a null input or a failed copy leaves OriginalImage null.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace NCheck.Core.Service.Camera
{
    [DataContract]
    public class Frame
    {
        private readonly Bitmap _originalImage;

        [IgnoreDataMember]
        public Bitmap OriginalImage => _originalImage;

        public Frame(Bitmap originalImage)
        {
            if (originalImage is not null)
            {
                try
                {
                    _originalImage = new Bitmap(originalImage);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
