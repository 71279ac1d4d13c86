/*
 * Shows face-capture liveness guidance. The LivenessAction list of flag strings picks one prompt
 * for GuideText. Yaw and LivenessTargetYaw place a yaw guide, a pointer, a blink marker and a
 * caption along ActionRow. Changing LivenessAction runs UpdateAction, while changing Yaw or
 * LivenessTargetYaw reruns UpdateRotateYaw and UpdateBlink against the current action list, so the
 * marks follow the face as it turns. Each position is an angle scaled by ActionRow.ActualWidth /
 * 90. Helper methods pick brushes and text for warning flags and confidence values, and treat a
 * confidence above 100 as unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NCheck.Core.Resources;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for NFaceViewWPF.xaml
    /// </summary>
    public partial class NFaceViewWPF : UserControl
    {

        /// <summary>
        /// Defaults to false; the change callback shows or collapses the IcaoWarnings element, so
        /// only changes reach that element, not the initial default.
        /// </summary>
        public static readonly DependencyProperty ShowIcaoWarningsProperty
            = DependencyProperty.Register("ShowIcaoWarnings", typeof(bool), typeof(NFaceViewWPF), new FrameworkPropertyMetadata(false, (d, e) => ((NFaceViewWPF)d).OnShowIcaoWarningsChanged(e)));

        /// <summary>
        /// Has no change callback; the value is stored for whatever reads the property.
        /// </summary>
        public static readonly DependencyProperty ShowFaceRectangleProperty =
            DependencyProperty.Register("ShowFaceRectangle", typeof(bool), typeof(NFaceViewWPF), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Set ShowOvel to true if the 3D ovel needs to be displayed in camera view
        /// </summary>
        public static readonly DependencyProperty ShowOvelProperty =
            DependencyProperty.Register("ShowOvel", typeof(bool), typeof(NFaceViewWPF), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The change callback runs UpdateAction; the default is an empty list, so CheckFlag has a
        /// list to search before any value is set.
        /// </summary>
        public static readonly DependencyProperty LivenessActionProperty =
            DependencyProperty.Register("LivenessAction", typeof(List<string>), typeof(NFaceViewWPF), new FrameworkPropertyMetadata(new List<string>(), (d, e) => ((NFaceViewWPF)d).OnLivenessActionChanged(e)));


        /// <summary>
        /// To calculate the guide line/pointer position
        /// </summary>
        public static readonly DependencyProperty YawProperty =
            DependencyProperty.Register("Yaw", typeof(float), typeof(NFaceViewWPF), new FrameworkPropertyMetadata(0f, (d, e) => ((NFaceViewWPF)d).OnYawChanged(e)));


        /// <summary>
        /// To calculate the guide line/pointer position
        /// </summary>
        public static readonly DependencyProperty LivenessTargetYawProperty =
            DependencyProperty.Register("LivenessTargetYaw", typeof(float), typeof(NFaceViewWPF), new FrameworkPropertyMetadata(0f, (d, e) => ((NFaceViewWPF)d).OnLivenessTargetYawChanged(e)));

        /// <summary>
        /// Stored without a change callback, so setting Roll redraws nothing here.
        /// </summary>
        public static readonly DependencyProperty RollProperty =
            DependencyProperty.Register("Roll", typeof(float), typeof(NFaceViewWPF), new FrameworkPropertyMetadata(0f));



        /// <summary>
        /// Registered with a null default and no callback.
        /// </summary>
        public static readonly DependencyProperty IcaoWarningsProperty =
        DependencyProperty.Register("IcaoWarnings", typeof(List<string>), typeof(NFaceViewWPF), new FrameworkPropertyMetadata(default(List<string>)));


        /// <summary>
        /// Used by the brush helpers: green when no flag matches, red for a matched flag, orange
        /// for a matched flag whose confidence is above 100.
        /// </summary>
        private Brush NoWarningBrush = Brushes.Green;
        private Brush WarningBrush = Brushes.Red;
        private Brush IndeterminateBrush = Brushes.Orange;


        public NFaceViewWPF()
        {         
            InitializeComponent();
        }

        [System.ComponentModel.DefaultValue(true)]
        public bool ShowFaceRectangle
        {
            get { return (bool)GetValue(ShowFaceRectangleProperty); }
            set { SetValue(ShowFaceRectangleProperty, value); }
        }

        public bool ShowOvel
        {
            get { return (bool)GetValue(ShowOvelProperty); }
            set { SetValue(ShowOvelProperty, value); }
        }

        public List<string> LivenessAction
        {
            get { return (List<string>)GetValue(LivenessActionProperty); }
            // A null value is replaced with an empty list, so UpdateAction and CheckFlag receive a
            // list from this setter.
            set { SetValue(LivenessActionProperty, value ?? new List<string>()); }
        }

        public float Yaw
        {
            get { return (float)GetValue(YawProperty); }
            set { SetValue(YawProperty, value); }
        }

        public float Roll
        {
            get { return (float)GetValue(RollProperty); }
            set { SetValue(RollProperty, value); }
        }

        public float LivenessTargetYaw
        {
            get { return (float)GetValue(LivenessTargetYawProperty); }
            set { SetValue(LivenessTargetYawProperty, value); }
        }

        public bool ShowIcaoWarnings
        {
            get { return (bool)GetValue(ShowIcaoWarningsProperty); }
            set { SetValue(ShowIcaoWarningsProperty, value); }
        }


        private void OnShowIcaoWarningsChanged(DependencyPropertyChangedEventArgs e)
        {
            // Collapsed rather than Hidden, so the warning area takes no layout space while
            // switched off.
            IcaoWarnings.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnLivenessActionChanged(DependencyPropertyChangedEventArgs e)
        {
            // Writes the new value back through the CLR setter, which swaps null for an empty list
            // before UpdateAction reads it.
            LivenessAction = e.NewValue as List<string>;
            UpdateAction(LivenessAction);
        }


        private void OnLivenessTargetYawChanged(DependencyPropertyChangedEventArgs e)
        {
            // UpdateBlink runs after UpdateRotateYaw and sets the caption last, so when both flags
            // are present the shared caption ends as the blink text.
            UpdateRotateYaw(CheckFlag(LivenessAction, "RotateYaw"));
            UpdateBlink(CheckFlag(LivenessAction, "Blink"));
        }

        private void OnYawChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateRotateYaw(CheckFlag(LivenessAction, "RotateYaw"));
            UpdateBlink(CheckFlag(LivenessAction, "Blink"));
        }

        private void UpdateAction(List<string> action)
        {
            // Stays empty when the list is empty or when no recognised flag matches, which clears
            // GuideText at the end.
            string actionInfo = string.Empty;
            if (action != null && action.Count > 0)
            {
                bool rotateYaw = CheckFlag(action, "RotateYaw"); ;
                bool blink = CheckFlag(action, "Blink");
                bool keepStill = CheckFlag(action, "KeepStill");
                bool keepRotatingYaw = CheckFlag(action, "KeepRotatingYaw");
                bool turnToCenter = CheckFlag(action, "TurnToCenter");
                bool turnLeft = CheckFlag(action, "TurnLeft");
                bool turnRight = CheckFlag(action, "TurnRight");
                bool turnUp = CheckFlag(action, "TurnUp");
                bool turnDown = CheckFlag(action, "TurnDown");
                bool moveCloser = CheckFlag(action, "MoveCloser");
                bool moveBack = CheckFlag(action, "MoveBack");

                // Only the first matching flag in this chain sets the prompt; for example,
                // ["TurnLeft", "Blink"] shows the blink prompt.
                if (blink)
                {
                    actionInfo = Resource.PleaseBlink_Str;
                }
                else if (rotateYaw)
                {
                    actionInfo = Resource.TurnFaceOnTarget_Str;
                }
                else if (keepStill)
                {
                    actionInfo = Resource.PleaseKeepStill_Str;
                }
                else if (keepRotatingYaw)
                {
                    actionInfo = Resource.KeepTurningFaceFromSideToSide_Str;
                }
                else if (turnToCenter)
                {
                    actionInfo = Resource.TurnToCenter_Str;
                }
                else if (turnLeft)
                {
                    actionInfo = Resource.TurnLeft_Str;
                }
                else if (turnRight)
                {
                    actionInfo = Resource.TurnRight_Str;
                }
                else if (turnUp)
                {
                    actionInfo = Resource.TurnUp_Str;
                }
                else if (turnDown)
                {
                    actionInfo = Resource.TurnDown_Str;
                }
                else if (moveCloser)
                {
                    actionInfo = Resource.MoveCloser_Str;
                }
                else if (moveBack)
                {
                    actionInfo = Resource.MoveBack_Str;
                }

                // ActionRow is only made visible for blink or rotate actions; for any other action
                // it keeps its earlier visibility.
                if (blink||rotateYaw)
                {
                    ActionRow.Visibility = Visibility.Visible;
                }
                // Here UpdateBlink runs before UpdateRotateYaw, so with both flags the caption
                // ends as the turn text, which is the reverse of the order in the change handlers.
                UpdateBlink(blink);
                UpdateRotateYaw(rotateYaw);
            }
            else
            {
                // Hidden keeps the row's layout space, unlike the Collapsed state used for the
                // warnings.
                ActionRow.Visibility = Visibility.Hidden;
            }
            GuideText.Text = actionInfo;
        }

        private Brush GetBrushForConfidence(List<string> warnings, string flag, byte confidence)
        {
            // A flag that is present with confidence 255 gives orange, and the same flag with 40
            // gives red; an absent flag gives green whatever the confidence.
            if (warnings != null && warnings.Contains(flag))
            {
                if (confidence > 100)
                    return IndeterminateBrush;
                return WarningBrush;
            }
            else
            {
                return NoWarningBrush;
            }
        }

        private Brush GetBrushForFlags(List<string> warnings, params string[] flags)
        {
            // Any one listed flag that appears in the warnings gives red; null warnings or an
            // empty flag list give green.
            if (warnings != null && flags.Any((f) => warnings.Contains(f)))
            {
                return WarningBrush;
            }
            else
            {
                return NoWarningBrush;
            }
        }

        private bool CheckFlag(List<string> action, string flag)
        {
            // Matching uses List.Contains with default string equality, so flags must match
            // exactly, including case.
            return  action.Contains(flag);
        }

        private string GetConfidenceString(string name, byte value)
        {
            // For example, ("Sharpness", 73) gives "Sharpness: 73", while a value of 255 gives
            // "Sharpness: N/A".
            if (value <= 100)
            {
                return $"{name}: {value}";
            }
            else
            {
                return $"{name}: N/A";
            }
        }



        private void UpdateBlink(bool blink)
        {
            if (blink)
            {
                BlinkGuide.Visibility = Visibility.Visible;
                // The offset is angle × row width / 90: with a width of 360 and a target of 30, X
                // is 120; an angle of 90 moves one full width, and negative angles move the other
                // way.
                BlinkGuidePosition.X = LivenessTargetYaw * ActionRow.ActualWidth / 90;
                ActionGuideText.Text = Resource.Blink_Str;
                ActionGuideTextPosition.X = LivenessTargetYaw * ActionRow.ActualWidth / 90;
            }
            else
            {
                BlinkGuide.Visibility = Visibility.Hidden;
                // The caption is cleared only when it still holds the blink text, so a turn
                // caption set by UpdateRotateYaw survives.
                if (ActionGuideText.Text == Resource.Blink_Str) ActionGuideText.Text = string.Empty;
            }
        }

        private void UpdateRotateYaw(bool rotation)
        {
            if (rotation)
            {
                YawGuide.Visibility = Visibility.Visible;
                // The guide follows the current Yaw while the pointer marks the target, and both
                // use the same width / 90 scale.
                YawGuidePosition.X = Yaw * ActionRow.ActualWidth / 90;

                YawPointer.Visibility = Visibility.Visible;
                YawPointerPosition.X = LivenessTargetYaw * ActionRow.ActualWidth / 90;

                // The arrow is turned 180 degrees while the current yaw is below the target (for
                // example, Yaw -10 and target 20); equal values leave it at 0.
                YawGuideRotation.Angle = Yaw < LivenessTargetYaw ? 180 : 0;
                ActionGuideText.Text = Resource.TurnHere_Str;
                ActionGuideTextPosition.X = LivenessTargetYaw * ActionRow.ActualWidth / 90;
            }
            else
            {
                YawGuide.Visibility = Visibility.Hidden;
                YawPointer.Visibility = Visibility.Hidden;
                // The caption is cleared only when it still holds the turn text, so a blink
                // caption is kept.
                if (ActionGuideText.Text == Resource.TurnHere_Str) ActionGuideText.Text = string.Empty;
            }
        }
    }
}
