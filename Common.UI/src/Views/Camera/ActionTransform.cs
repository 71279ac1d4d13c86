/*
 * Holds one overlay's translation, rotation, scale and visibility as bindable properties. Each
 * setter goes through SetProperty, which raises a change notification only when the new value
 * differs from the stored one.
 */
using System.Drawing;

namespace Common.UI.Views.Camera
{
    public class ActionTransform : Prism.Mvvm.BindableBase
    {

        private Point _translation;
        public Point Translation
        {
            get => _translation;
            set => SetProperty(ref _translation, value);
        }

        private float _rotation;
        public float Rotation
        {
            get => _rotation;
            set => SetProperty(ref _rotation, value);
        }

        /// <summary>
        /// Scale is a Point, so its components are integers; FaceViewModel uses (-1, 1) to mirror
        /// horizontally and (1, 1) for no mirroring.
        /// </summary>
        private Point _scale;
        public Point Scale
        {
            get => _scale;
            set => SetProperty(ref _scale, value);
        }

        private bool _show;
        public bool Show
        {
            get => _show;
            set => SetProperty(ref _show, value);
        }
    }
}
