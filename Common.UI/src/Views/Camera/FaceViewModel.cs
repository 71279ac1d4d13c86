/*
 * Holds one tracked face's rectangle, yaw, roll, liveness data and quality warnings for binding.
 * UpdateWarnings is the entry point: it stores the warning list, passes it to a lazily created
 * ICAOModel, then recomputes three overlay transforms. Those transforms place an arrow outside the
 * face for a position warning, a yaw hint and a roll hint. Offsets come from Rect's width and
 * height, so Rect should be set before UpdateWarnings for the overlays to line up with the face.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Common.UI.Views.Camera
{
    public class FaceViewModel : Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// Created up front so the update helpers can write to them from the first call.
        /// </summary>
        private ActionTransform _moveTransform = new ActionTransform();
        private ActionTransform _yawTransform = new ActionTransform();
        private ActionTransform _rollTransform = new ActionTransform();
        /// <summary>
        /// Plain auto-property, so changing it raises no change notification.
        /// </summary>
        public string TrackingId { get; set; }

        private Rectangle _rect;
        public Rectangle Rect
        {
            get { return _rect; }
            set { SetProperty(ref _rect, value); }
        }
        private float _yaw;
        public float Yaw
        {
            get { return _yaw; }
            set { SetProperty(ref _yaw, value); }
        }
        private float _roll;
        public float Roll
        {
            get { return _roll; }
            set { SetProperty(ref _roll, value); }
        }
        private float _livenessTargetYaw;
        public float LivenessTargetYaw
        {
            get { return _livenessTargetYaw; }
            set { SetProperty(ref _livenessTargetYaw, value); }
        }
        private List<string> _livenessAction;
        public List<string> LivenessAction
        {
            get { return _livenessAction; }
            set { SetProperty(ref _livenessAction, value); }
        }
        private List<string> _warnings;
        public List<string> Warnings
        {
            get { return _warnings; }
            set { SetProperty(ref _warnings, value); }
        }
        private ICAOModel _icaoData;
        public ICAOModel ICAOData
        {
            get { return _icaoData; }
            set { SetProperty(ref _icaoData, value); }
        }

        public ActionTransform MoveTransform
        {
            get => _moveTransform;
            set => SetProperty(ref _moveTransform, value);
        }

        public ActionTransform YawTransform
        {
            get => _yawTransform;
            set => SetProperty(ref _yawTransform, value);
        }

        public ActionTransform RollTransform
        {
            get => _rollTransform;
            set => SetProperty(ref _rollTransform, value);
        }

        public void UpdateWarnings(List<string> warnings)
        {
            // Set on the field, not through Warnings, so no change notification is raised for
            // Warnings; the three helpers below read this field.
            _warnings = warnings;
            if (warnings != null)
            {
                if (ICAOData == null)
                    ICAOData = new ICAOModel();

                ICAOData.UpdateWarnings(_warnings);


                UpdateMoveAction();
                UpdateYawAction();
                UpdateRollAction();
            }
            else
            {
                // With a null list only ICAOData is cleared; the transforms are not recomputed and
                // keep their last values.
                ICAOData = null;
            }
        }

        private void UpdateMoveAction()
        {
            // Only the first matching warning is used, checked in the order East, West, South,
            // North. Example: with a 100 by 80 rect and TooEast, the arrow goes to (135, 40) with
            // rotation 0, which is 35 pixels right of the right edge at mid-height.
            if (_warnings.Contains("TooEast"))
            {
                MoveTransform.Translation = new Point(Rect.Width + 30 + 5, Rect.Height / 2);
                MoveTransform.Rotation = 0;
                MoveTransform.Show = true;
            }
            else if (_warnings.Contains("TooWest"))
            {
                // Mirrors the TooEast case: 35 pixels left of the left edge, rotated 180 degrees
                // to point the other way.
                MoveTransform.Translation = new Point(-35, Rect.Height / 2);
                MoveTransform.Rotation = 180f;
                MoveTransform.Show = true;
            }
            else if (_warnings.Contains("TooSouth"))
            {
                // In screen coordinates y = -35 lies 35 pixels above the top edge; TooNorth uses
                // the same gap below the bottom edge.
                MoveTransform.Translation = new Point(Rect.Width / 2, -35);
                MoveTransform.Rotation = 270f;
                MoveTransform.Show = true;
            }
            else if (_warnings.Contains("TooNorth"))
            {
                MoveTransform.Translation = new Point(Rect.Width / 2, Rect.Height + 30 + 5);
                MoveTransform.Rotation = 90f;
                MoveTransform.Show = true;
            }
            else
            {
                MoveTransform.Show = false;
            }
        }

        private void UpdateYawAction()
        {
            // YawLeft flips the overlay horizontally and shifts it by Rect.Width so the mirrored
            // content still spans the face rectangle; YawRight draws it unflipped from the origin.
            // YawLeft wins if both are present.
            if (_warnings.Contains("YawLeft"))
            {
                YawTransform.Translation = new Point(Rect.Width, 0);
                YawTransform.Scale = new Point(-1, 1);
                YawTransform.Show = true;
            }
            else if (_warnings.Contains("YawRight"))
            {
                YawTransform.Translation = new Point(0, 0);
                YawTransform.Scale = new Point(1, 1);
                YawTransform.Show = true;
            }
            else
            {
                YawTransform.Show = false;
            }
        }

        private void UpdateRollAction()
        {
            if (_warnings.Contains("RollLeft"))
            {
                RollTransform.Scale = new Point(-1, 1);
                // Height / 2 is integer division, so a height of 81 gives 40.
                RollTransform.Translation = new Point(Rect.Width, Rect.Height / 2);
                RollTransform.Show = true;
            }
            else if (_warnings.Contains("RollRight"))
            {
                RollTransform.Scale = new Point(1, 1);
                RollTransform.Translation = new Point(0, Rect.Height / 2);
                RollTransform.Show = true;
            }
            else
            {
                RollTransform.Show = false;
            }
        }
    }
}
