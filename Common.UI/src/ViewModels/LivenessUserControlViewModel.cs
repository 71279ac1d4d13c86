/*
 * Turns liveness state from Neurotec.Biometrics into bindable display state: whether the liveness
 * panel and the blink and yaw guides are visible, the instruction text, and horizontal positions.
 * Setting LivenessAction, YawAngle or TargetYawAngle runs the matching update method after
 * SetProperty, even when the value is unchanged. Angles become horizontal offsets by multiplying
 * by 90 and dividing by 35, so 35 degrees gives 90 and -14 gives -36.
 */
using MaterialDesignThemes.Wpf;
using NCheck.Core.Resources;
using Neurotec.Biometrics;
using Prism.Mvvm;

namespace Common.UI.ViewModels
{
    public class LivenessUserControlViewModel : BindableBase
    {
        private NLivenessAction _livenessAction;
        public NLivenessAction LivenessAction
        {
            get => _livenessAction;
            set
            {
                SetProperty(ref _livenessAction, value);
                OnUpdateLivenessAction();
            }
        }

        private double _yawAngle;
        public double YawAngle
        {
            get => _yawAngle;
            set
            {
                SetProperty(ref _yawAngle, value);
                OnUpdateYawAngle();
            }
        }

        private double _targetYawAngle;
        public double TargetYawAngle
        {
            get => _targetYawAngle;
            set
            {
                SetProperty(ref _targetYawAngle, value);
                OnUpdateTargetYawAngle();
            }
        }

        private bool _showLivenessPanel;
        public bool ShowLivenessPanel
        {
            get => _showLivenessPanel;
            set => SetProperty(ref _showLivenessPanel, value);
        }

        private bool _showBlinkGuide;
        public bool ShowBlinkGuide
        {
            get => _showBlinkGuide;
            set => SetProperty(ref _showBlinkGuide, value);
        }


        private bool _showYawGuide;
        public bool ShowYawGuide
        {
            get => _showYawGuide;
            set => SetProperty(ref _showYawGuide, value);
        }

        private bool _showYawPointer;
        public bool ShowYawPointer
        {
            get => _showYawPointer;
            set => SetProperty(ref _showYawPointer, value);
        }
        private string _guideText;
        public string GuideText
        {
            get => _guideText;
            set => SetProperty(ref _guideText, value);
        }

        private double _blinkGuidePositionX;
        public double BlinkGuidePositionX
        {
            get => _blinkGuidePositionX;
            set => SetProperty(ref _blinkGuidePositionX, value);
        }

        private double _yawPointerPositionX;
        public double YawPointerPositionX
        {
            get => _yawPointerPositionX;
            set => SetProperty(ref _yawPointerPositionX, value);
        }

        private double _yawGuideRotationAngle;
        public double YawGuideRotationAngle
        {
            get => _yawGuideRotationAngle;
            set => SetProperty(ref _yawGuideRotationAngle, value);
        }

        private double _yawGuidePositionX;
        public double YawGuidePositionX
        {
            get => _yawGuidePositionX;
            set => SetProperty(ref _yawGuidePositionX, value);
        }


        private double _guideTextPositionX;
        public double GuideTextPositionX
        {
            get => _guideTextPositionX;
            set => SetProperty(ref _guideTextPositionX, value);
        }

        /// <summary>
        /// The panel starts hidden until an action other than None arrives.
        /// </summary>
        public LivenessUserControlViewModel()
        {
            ShowLivenessPanel = false;
        }

        /// <summary>
        /// Derives panel and guide visibility and GuideText from the action. Blink is tested as a
        /// flag, so it applies to any combined action containing Blink, while the yaw and text
        /// cases need an exact match. When several cases match, the later GuideText assignment
        /// wins. GuideText keeps its previous value for actions not listed here, including None.
        /// </summary>
        private void OnUpdateLivenessAction()
        {
            if (LivenessAction == NLivenessAction.None)
            {
                ShowLivenessPanel = false;
            }
            else
            {
                ShowLivenessPanel = true;
            }

            //Eyeblink control processing
            if ((LivenessAction & NLivenessAction.Blink) == NLivenessAction.Blink)
            {
                ShowBlinkGuide = true;
                // The blink guide is placed from the current face yaw on the same scale as the yaw
                // guide; for example, YawAngle 7 gives 18.
                BlinkGuidePositionX = ((YawAngle * 90) / 35);
                GuideText = Resource.Blink_Str;
            }
            else
            {
                ShowBlinkGuide = false;
            }

            //Head turning processing
            if (LivenessAction == NLivenessAction.RotateYaw)
            {
                ShowYawGuide = true;
                ShowYawPointer = true;
                GuideText = Resource.TurnHere_Str;
            }
            else
            {
                ShowYawGuide = false;
                ShowYawPointer = false;
            }

            //Keep turning processing
            if (LivenessAction == NLivenessAction.KeepRotatingYaw)
            {
                GuideText = Resource.KeepTurningFaceFromSideToSide_Str;
            }

            if (LivenessAction == NLivenessAction.KeepStill)
            {
                GuideText = Resource.PleaseKeepStill_Str;
            }

            if (LivenessAction == NLivenessAction.TurnDown)
            {
                GuideText = Resource.TurnDown_Str;
            }

            if (LivenessAction == NLivenessAction.TurnLeft)
            {
                GuideText = Resource.TurnLeft_Str;
            }

            if (LivenessAction == NLivenessAction.TurnRight)
            {
                GuideText = Resource.TurnRight_Str;
            }
            if (LivenessAction == NLivenessAction.TurnToCenter)
            {
                GuideText = Resource.TurnToCenter_Str;
            }
            if (LivenessAction == NLivenessAction.TurnUp)
            {
                GuideText = Resource.TurnUp_Str;
            }
        }

        /// <summary>
        /// Moves the yaw guide with the face and points it toward the target: rotation is 180 when
        /// the target is at a larger angle, otherwise 0. The text follows the face, except during
        /// KeepStill, when it stays at 0.
        /// </summary>
        private void OnUpdateYawAngle()
        {
            YawGuidePositionX = ((YawAngle * 90) / 35);

            if (LivenessAction == NLivenessAction.KeepStill)
            {
                GuideTextPositionX = 0;
            }
            else
            {
                GuideTextPositionX = ((YawAngle * 90) / 35);
            }

            if (TargetYawAngle > YawAngle)
            {
                YawGuideRotationAngle = 180;
            }
            else
            {
                YawGuideRotationAngle = 0;
            }
        }

        /// <summary>
        /// Places the target pointer on the same scale, so TargetYawAngle -35 gives -90. It also
        /// recomputes the guide direction, since either angle may change first.
        /// </summary>
        private void OnUpdateTargetYawAngle()
        {
            YawPointerPositionX = ((TargetYawAngle * 90) / 35);

            if (TargetYawAngle > YawAngle)
            {
                YawGuideRotationAngle = 180;
            }
            else
            {
                YawGuideRotationAngle = 0;
            }
        }
    }


}
