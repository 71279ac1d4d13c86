/*
 * Turns a Neurotec face-attribute result (NLAttributes) into bindable brushes and text labels for
 * a view of ICAO photo-quality checks. The constructor reads the IcaoWarnings bit flags once and
 * fills the backing fields directly, so no change notifications fire while it runs; later
 * assignments go through Prism's SetProperty and notify bindings. Each check gets a green brush
 * when its warning flag is clear, a red one when it is set, and an orange one when the result
 * cannot be judged. Expression, eye, mouth, lighting and reflection checks go through
 * GetBrushForConfidence; pose, position and image-quality checks go through GetBrushForFlags. Five
 * numeric scores also get a "Name: value" text from GetConfidenceString.
 */
using System.Linq;
using System.Windows.Media;
using Neurotec.Biometrics;
using Prism.Mvvm;

namespace Common.UI.ViewModels
{
    /// <summary>
    /// Immutable in practice after construction: nothing in the class recomputes the brushes, so a
    /// new NLAttributes result needs a new instance.
    /// </summary>
    public class ICAOModel : BindableBase
    {
        /// <summary>
        /// Overall status brush; set only to the indeterminate brush, when there are no attributes
        /// or no face was found, and otherwise left null.
        /// </summary>
        private Brush lblForeBrush;
        private Brush lblFaceDetectedForeBrush;
        private Brush lblExpressionForeBrush;
        private Brush lblDarkGlassesForeBrush;
        private Brush lblBlinkForeBrush;
        private Brush lblMouthOpenForeBrush;
        private Brush lblLookingAwayForeBrush;
        private Brush lblRedEyeForeBrush;
        private Brush lblFaceDarknessForeBrush;
        private Brush lblUnnaturalSkinToneForeBrush;
        private Brush lblBrushsWashedOutForeBrush;
        private Brush lblPixelationForeBrush;
        private Brush lblSkinReflectionForeBrush;
        private Brush lblGlassesReflectionForeBrush;
        private Brush lblRollForeBrush;
        private Brush lblYawForeBrush;
        private Brush lblPitchForeBrush;
        private Brush lblTooCloseForeBrush;
        private Brush lblTooFarForeBrush;
        private Brush lblTooNorthForeBrush;
        private Brush lblTooSouthForeBrush;
        private Brush lblTooWestForeBrush;
        private Brush lblTooEastForeBrush;
        private Brush lblSharpnessForeBrush;
        /// <summary>
        /// The string fields hold display text such as "Sharpness: 87", or "N/A" in place of the
        /// number when the score is above 100.
        /// </summary>
        private string lblSharpness;
        private Brush lblSaturationForeBrush;
        private string lblSaturation;
        private Brush lblGrayscaleDensityForeBrush;
        private string lblGrayscaleDensity;
        private Brush lblBackgroundUniformityForeBrush;
        private string lblBackgroundUniformity;
        private Brush lblLivenessForeBrush;
        private string lblLiveness;

        /// <summary>
        /// Field initializers run before the constructor body, so the constructor always sees these
        /// three defaults unless a derived class changes them first.
        /// </summary>
        private Brush _noWarning = Brushes.Green;
        private Brush _warningBrush = Brushes.Red;
        private Brush _indeterminateBrush = Brushes.Orange;

        /// <summary>
        /// Left null whenever a face was detected, so a binding must cope with a missing brush
        /// here.
        /// </summary>
        public Brush LblForeBrush
        {
            get { return lblForeBrush; }
            set { SetProperty(ref lblForeBrush, value); }
        }
        public Brush LblFaceDetectedForeBrush
        {
            get { return lblFaceDetectedForeBrush; }
            set { SetProperty(ref lblFaceDetectedForeBrush, value); }
        }
        public Brush LblExpressionForeBrush
        {
            get { return lblExpressionForeBrush; }
            set { SetProperty(ref lblExpressionForeBrush, value); }
        }
        public Brush LblDarkGlassesForeBrush
        {
            get { return lblDarkGlassesForeBrush; }
            set { SetProperty(ref lblDarkGlassesForeBrush, value); }
        }
        public Brush LblBlinkForeBrush
        {
            get { return lblBlinkForeBrush; }
            set { SetProperty(ref lblBlinkForeBrush, value); }
        }
        public Brush LblMouthOpenForeBrush
        {
            get { return lblMouthOpenForeBrush; }
            set { SetProperty(ref lblMouthOpenForeBrush, value); }
        }
        public Brush LblLookingAwayForeBrush
        {
            get { return lblLookingAwayForeBrush; }
            set { SetProperty(ref lblLookingAwayForeBrush, value); }
        }
        public Brush LblRedEyeForeBrush
        {
            get { return lblRedEyeForeBrush; }
            set { SetProperty(ref lblRedEyeForeBrush, value); }
        }
        public Brush LblFaceDarknessForeBrush
        {
            get { return lblFaceDarknessForeBrush; }
            set { SetProperty(ref lblFaceDarknessForeBrush, value); }
        }
        public Brush LblUnnaturalSkinToneForeBrush
        {
            get { return lblUnnaturalSkinToneForeBrush; }
            set { SetProperty(ref lblUnnaturalSkinToneForeBrush, value); }
        }
        /// <summary>
        /// Filled from the WashedOut flag and the WashedOut attribute value.
        /// </summary>
        public Brush LblBrushsWashedOutForeBrush
        {
            get { return lblBrushsWashedOutForeBrush; }
            set { SetProperty(ref lblBrushsWashedOutForeBrush, value); }
        }
        public Brush LblPixelationForeBrush
        {
            get { return lblPixelationForeBrush; }
            set { SetProperty(ref lblPixelationForeBrush, value); }
        }
        public Brush LblSkinReflectionForeBrush
        {
            get { return lblSkinReflectionForeBrush; }
            set { SetProperty(ref lblSkinReflectionForeBrush, value); }
        }
        public Brush LblGlassesReflectionForeBrush
        {
            get { return lblGlassesReflectionForeBrush; }
            set { SetProperty(ref lblGlassesReflectionForeBrush, value); }
        }
        public Brush LblRollForeBrush
        {
            get { return lblRollForeBrush; }
            set { SetProperty(ref lblRollForeBrush, value); }
        }
        public Brush LblYawForeBrush
        {
            get { return lblYawForeBrush; }
            set { SetProperty(ref lblYawForeBrush, value); }
        }
        public Brush LblPitchForeBrush
        {
            get { return lblPitchForeBrush; }
            set { SetProperty(ref lblPitchForeBrush, value); }
        }
        public Brush LblTooCloseForeBrush
        {
            get { return lblTooCloseForeBrush; }
            set { SetProperty(ref lblTooCloseForeBrush, value); }
        }
        public Brush LblTooFarForeBrush
        {
            get { return lblTooFarForeBrush; }
            set { SetProperty(ref lblTooFarForeBrush, value); }
        }
        public Brush LblTooNorthForeBrush
        {
            get { return lblTooNorthForeBrush; }
            set { SetProperty(ref lblTooNorthForeBrush, value); }
        }
        public Brush LblTooSouthForeBrush
        {
            get { return lblTooSouthForeBrush; }
            set { SetProperty(ref lblTooSouthForeBrush, value); }
        }
        public Brush LblTooWestForeBrush
        {
            get { return lblTooWestForeBrush; }
            set { SetProperty(ref lblTooWestForeBrush, value); }
        }
        public Brush LblTooEastForeBrush
        {
            get { return lblTooEastForeBrush; }
            set { SetProperty(ref lblTooEastForeBrush, value); }
        }
        public Brush LblSharpnessForeBrush
        {
            get { return lblSharpnessForeBrush; }
            set { SetProperty(ref lblSharpnessForeBrush, value); }
        }
        /// <summary>
        /// Text pairs like this one are set together with the matching flag brush above them, but
        /// the brush depends only on the warning flag and not on the score shown here.
        /// </summary>
        public string LblSharpness
        {
            get { return lblSharpness; }
            set { SetProperty(ref lblSharpness, value); }
        }
        public Brush LblSaturationForeBrush
        {
            get { return lblSaturationForeBrush; }
            set { SetProperty(ref lblSaturationForeBrush, value); }
        }
        public string LblSaturation
        {
            get { return lblSaturation; }
            set { SetProperty(ref lblSaturation, value); }
        }
        public Brush LblGrayscaleDensityForeBrush
        {
            get { return lblGrayscaleDensityForeBrush; }
            set { SetProperty(ref lblGrayscaleDensityForeBrush, value); }
        }
        public string LblGrayscaleDensity
        {
            get { return lblGrayscaleDensity; }
            set { SetProperty(ref lblGrayscaleDensity, value); }
        }
        public Brush LblBackgroundUniformityForeBrush
        {
            get { return lblBackgroundUniformityForeBrush; }
            set { SetProperty(ref lblBackgroundUniformityForeBrush, value); }
        }
        public string LblBackgroundUniformity
        {
            get { return lblBackgroundUniformity; }
            set { SetProperty(ref lblBackgroundUniformity, value); }
        }
        public Brush LblLivenessForeBrush
        {
            get { return lblLivenessForeBrush; }
            set { SetProperty(ref lblLivenessForeBrush, value); }
        }
        public string LblLiveness
        {
            get { return lblLiveness; }
            set { SetProperty(ref lblLiveness, value); }
        }

        /// <summary>
        /// Plain setter without change notification; assigning a new brush after construction
        /// recolors none of the labels already computed.
        /// </summary>
        public Brush NoWarningBrush
        {
            get { return _noWarning; }
            set { _noWarning = value; }
        }

        public Brush WarningBrush
        {
            get { return _warningBrush; }
            set { _warningBrush = value; }
        }

        public Brush IndeterminateBrush
        {
            get { return _indeterminateBrush; }
            set { _indeterminateBrush = value; }
        }

        /// <summary>
        /// A null argument is accepted and yields a model where only LblForeBrush is set; every
        /// other brush and text stays null.
        /// </summary>
        public ICAOModel(NLAttributes _attributes)
        {
            if (_attributes != null)
            {
                var warnings = _attributes.IcaoWarnings;
                // No face short-circuits all other checks: only the overall and face-detected
                // brushes are set, and the remaining brushes and texts stay null rather than
                // green.
                if ((warnings & NIcaoWarnings.FaceNotDetected) == NIcaoWarnings.FaceNotDetected)
                {
                    lblForeBrush = IndeterminateBrush;
                    lblFaceDetectedForeBrush = WarningBrush;
                }
                else
                {
                    lblFaceDetectedForeBrush = NoWarningBrush;
                    // For each confidence-backed check, the warning bit decides red or green, and
                    // the attribute value only matters when the bit is set, to tell a real result
                    // from an out-of-range score.
                    lblExpressionForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.Expression, _attributes.GetAttributeValue(NBiometricAttributeId.Expression));
                    lblDarkGlassesForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.DarkGlasses, _attributes.GetAttributeValue(NBiometricAttributeId.DarkGlasses));
                    lblBlinkForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.Blink, _attributes.GetAttributeValue(NBiometricAttributeId.Blink));
                    lblMouthOpenForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.MouthOpen, _attributes.GetAttributeValue(NBiometricAttributeId.MouthOpen));
                    lblLookingAwayForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.LookingAway, _attributes.GetAttributeValue(NBiometricAttributeId.LookingAway));
                    lblRedEyeForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.RedEye, _attributes.GetAttributeValue(NBiometricAttributeId.RedEye));
                    lblFaceDarknessForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.FaceDarkness, _attributes.GetAttributeValue(NBiometricAttributeId.FaceDarkness));
                    lblUnnaturalSkinToneForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.UnnaturalSkinTone, _attributes.GetAttributeValue(NBiometricAttributeId.UnnaturalSkinTone));
                    lblBrushsWashedOutForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.WashedOut, _attributes.GetAttributeValue(NBiometricAttributeId.WashedOut));
                    lblPixelationForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.Pixelation, _attributes.GetAttributeValue(NBiometricAttributeId.Pixelation));
                    lblSkinReflectionForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.SkinReflection, _attributes.GetAttributeValue(NBiometricAttributeId.SkinReflection));
                    lblGlassesReflectionForeBrush = GetBrushForConfidence(warnings, NIcaoWarnings.GlassesReflection, _attributes.GetAttributeValue(NBiometricAttributeId.GlassesReflection));
                    // Roll, yaw and pitch pass both directions, so either direction's flag alone
                    // turns the label red; for example, YawRight set with YawLeft clear still
                    // gives the warning brush.
                    lblRollForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.RollLeft, NIcaoWarnings.RollRight);
                    lblYawForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.YawLeft, NIcaoWarnings.YawRight);
                    lblPitchForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.PitchDown, NIcaoWarnings.PitchUp);
                    // Distance and framing checks each test one flag, so each edge of the frame
                    // has its own label.
                    lblTooCloseForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.TooNear);
                    lblTooFarForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.TooFar);
                    lblTooNorthForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.TooNorth);
                    lblTooSouthForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.TooSouth);
                    lblTooWestForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.TooWest);
                    lblTooEastForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.TooEast);
                    // Sharpness, saturation, grayscale density, background uniformity and liveness
                    // each set a brush from the flag and a text from the raw attribute value; the
                    // two can disagree, such as a green brush beside "N/A".
                    lblSharpnessForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.Sharpness);
                    lblSharpness = GetConfidenceString("Sharpness", _attributes.GetAttributeValue(NBiometricAttributeId.Sharpness));
                    lblSaturationForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.Saturation);
                    lblSaturation = GetConfidenceString("Saturation", _attributes.GetAttributeValue(NBiometricAttributeId.Saturation));
                    lblGrayscaleDensityForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.GrayscaleDensity);
                    lblGrayscaleDensity = GetConfidenceString("Grayscale Density", _attributes.GetAttributeValue(NBiometricAttributeId.GrayscaleDensity));
                    lblBackgroundUniformityForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.BackgroundUniformity);
                    lblBackgroundUniformity = GetConfidenceString("Background Uniformity", _attributes.GetAttributeValue(NBiometricAttributeId.BackgroundUniformity));
                    lblLivenessForeBrush = GetBrushForFlags(warnings, NIcaoWarnings.Liveness);
                    lblLiveness = GetConfidenceString("Liveness", _attributes.GetAttributeValue(NBiometricAttributeId.LivenessScore));
                }
            }
            else
            {
                // Without attributes there is nothing to judge, so only the overall status is
                // marked indeterminate.
                lblForeBrush = IndeterminateBrush;
            }
        }

        /// <summary>
        /// Picks a brush for one flag using the attribute byte as a validity check. Flag clear
        /// gives green whatever the confidence; flag set with confidence 0 to 100 gives red; flag
        /// set with 101 to 255 gives orange. For example, a set Blink flag with confidence 40 is
        /// red, and with 255 it is orange.
        /// </summary>
        private Brush GetBrushForConfidence(NIcaoWarnings warnings, NIcaoWarnings flag, byte confidence)
        {
            // Masking and comparing to the flag itself requires every bit of the flag to be
            // present in warnings.
            if ((warnings & flag) == flag)
            {
                return confidence <= 100 ? WarningBrush : IndeterminateBrush;
            }

            return NoWarningBrush;
        }

        /// <summary>
        /// Returns red if any of the given flags is fully present in warnings, and green otherwise,
        /// including when no flags are passed. For example, warnings holding PitchUp with flags
        /// PitchDown and PitchUp gives red, while the same warnings checked against TooFar alone
        /// gives green.
        /// </summary>
        private Brush GetBrushForFlags(NIcaoWarnings warnings, params NIcaoWarnings[] flags)
        {
            return flags.Any(f => (f & warnings) == f) ? WarningBrush : NoWarningBrush;
        }

        /// <summary>
        /// Formats a label as the name, a colon and the score; bytes above 100 print as "N/A", so
        /// ("Liveness", 72) gives "Liveness: 72" and ("Liveness", 255) gives "Liveness: N/A".
        /// </summary>
        private string GetConfidenceString(string name, byte value)
        {
            return $"{name}: {(value <= 100 ? value.ToString() : "N/A")}";
        }
    }
}
