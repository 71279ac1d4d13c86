/*
 * Keeps the colour and caption state for a face-image quality panel and turns raw warning codes
 * and per-check confidence bytes into it, raising change notifications through Prism's
 * SetProperty. Callers pass the current list of warning code strings to UpdateWarnings, and single
 * named confidence values to UpdateConfidence. The warning list is stored so that a later
 * confidence update can recolour its own check without a new list arriving. For checks that carry
 * a confidence, a brush is green when its warning is absent, red when it is present with a
 * confidence of at most 100, and orange when it is present with a confidence above 100. Both
 * update methods finish by rebuilding ErrorLabels from whichever brushes are red.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Prism.Mvvm;
using Prism.Ioc;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.IO;
using Neurotec.Licensing;

namespace Common.UI.Views.Camera
{
    /// <summary>
    /// Each check has a foreground brush property the view binds to. The checks that report a
    /// numeric score also have a caption string property. Setters go through SetProperty, so
    /// assigning an equal value raises no notification.
    /// </summary>
    public class ICAOModel : BindableBase
    {
        /// <summary>
        /// Overall status colour. It is red when no face was found, green when a warning list
        /// without FaceNotDetected arrives, and orange when UpdateWarnings receives null. It stays
        /// null until UpdateWarnings first runs, because the constructor does not set it.
        /// </summary>
        private Brush lblForeBrush;
        public Brush LblForeBrush { get => lblForeBrush; set => SetProperty(ref lblForeBrush, value); }

        private Brush lblFaceDetectedForeBrush;
        public Brush LblFaceDetectedForeBrush { get => lblFaceDetectedForeBrush; set => SetProperty(ref lblFaceDetectedForeBrush, value); }

        private Brush lblExpressionForeBrush;
        public Brush LblExpressionForeBrush { get => lblExpressionForeBrush; set => SetProperty(ref lblExpressionForeBrush, value); }

        private Brush lblDarkGlassesForeBrush;
        public Brush LblDarkGlassesForeBrush { get => lblDarkGlassesForeBrush; set => SetProperty(ref lblDarkGlassesForeBrush, value); }

        private Brush lblBlinkForeBrush;
        public Brush LblBlinkForeBrush { get => lblBlinkForeBrush; set => SetProperty(ref lblBlinkForeBrush, value); }

        private Brush lblMouthOpenForeBrush;
        public Brush LblMouthOpenForeBrush { get => lblMouthOpenForeBrush; set => SetProperty(ref lblMouthOpenForeBrush, value); }

        private Brush lblLookingAwayForeBrush;
        public Brush LblLookingAwayForeBrush { get => lblLookingAwayForeBrush; set => SetProperty(ref lblLookingAwayForeBrush, value); }

        private Brush lblRedEyeForeBrush;
        public Brush LblRedEyeForeBrush { get => lblRedEyeForeBrush; set => SetProperty(ref lblRedEyeForeBrush, value); }

        private Brush lblFaceDarknessForeBrush;
        public Brush LblFaceDarknessForeBrush { get => lblFaceDarknessForeBrush; set => SetProperty(ref lblFaceDarknessForeBrush, value); }

        private Brush lblUnnaturalSkinToneForeBrush;
        public Brush LblUnnaturalSkinToneForeBrush { get => lblUnnaturalSkinToneForeBrush; set => SetProperty(ref lblUnnaturalSkinToneForeBrush, value); }

        private Brush lblBrushsWashedOutForeBrush;
        public Brush LblBrushsWashedOutForeBrush { get => lblBrushsWashedOutForeBrush; set => SetProperty(ref lblBrushsWashedOutForeBrush, value); }

        private Brush lblPixelationForeBrush;
        public Brush LblPixelationForeBrush { get => lblPixelationForeBrush; set => SetProperty(ref lblPixelationForeBrush, value); }

        private Brush lblSkinReflectionForeBrush;
        public Brush LblSkinReflectionForeBrush { get => lblSkinReflectionForeBrush; set => SetProperty(ref lblSkinReflectionForeBrush, value); }

        private Brush lblGlassesReflectionForeBrush;
        public Brush LblGlassesReflectionForeBrush { get => lblGlassesReflectionForeBrush; set => SetProperty(ref lblGlassesReflectionForeBrush, value); }

        private Brush lblRollForeBrush;
        public Brush LblRollForeBrush { get => lblRollForeBrush; set => SetProperty(ref lblRollForeBrush, value); }

        private Brush lblYawForeBrush;
        public Brush LblYawForeBrush { get => lblYawForeBrush; set => SetProperty(ref lblYawForeBrush, value); }

        private Brush lblPitchForeBrush;
        public Brush LblPitchForeBrush { get => lblPitchForeBrush; set => SetProperty(ref lblPitchForeBrush, value); }

        private Brush lblTooCloseForeBrush;
        public Brush LblTooCloseForeBrush { get => lblTooCloseForeBrush; set => SetProperty(ref lblTooCloseForeBrush, value); }

        private Brush lblTooFarForeBrush;
        public Brush LblTooFarForeBrush { get => lblTooFarForeBrush; set => SetProperty(ref lblTooFarForeBrush, value); }

        private Brush lblTooNorthForeBrush;
        public Brush LblTooNorthForeBrush { get => lblTooNorthForeBrush; set => SetProperty(ref lblTooNorthForeBrush, value); }

        private Brush lblTooSouthForeBrush;
        public Brush LblTooSouthForeBrush { get => lblTooSouthForeBrush; set => SetProperty(ref lblTooSouthForeBrush, value); }

        private Brush lblTooWestForeBrush;
        public Brush LblTooWestForeBrush { get => lblTooWestForeBrush; set => SetProperty(ref lblTooWestForeBrush, value); }

        private Brush lblTooEastForeBrush;
        public Brush LblTooEastForeBrush { get => lblTooEastForeBrush; set => SetProperty(ref lblTooEastForeBrush, value); }

        private Brush lblHeavyFrameForeBrush;
        public Brush LblHeavyFrameForeBrush { get => lblHeavyFrameForeBrush; set => SetProperty(ref lblHeavyFrameForeBrush, value); }

        private Brush lblSharpnessForeBrush;

        public Brush LblSharpnessForeBrush { get => lblSharpnessForeBrush; set => SetProperty(ref lblSharpnessForeBrush, value); }

        /// <summary>
        /// Caption text such as "Sharpness: 42", built by GetConfidenceString. UpdateErrorLabels
        /// copies this text into ErrorLabels when the matching brush is red.
        /// </summary>
        private string lblSharpness;
        public string LblSharpness { get => lblSharpness; set => SetProperty(ref lblSharpness, value); }

        private Brush lblSaturationForeBrush;

        public Brush LblSaturationForeBrush { get => lblSaturationForeBrush; set => SetProperty(ref lblSaturationForeBrush, value); }

        private string lblSaturation;
        public string LblSaturation { get => lblSaturation; set => SetProperty(ref lblSaturation, value); }

        private Brush lblGrayscaleDensityForeBrush;

        public Brush LblGrayscaleDensityForeBrush { get => lblGrayscaleDensityForeBrush; set => SetProperty(ref lblGrayscaleDensityForeBrush, value); }

        private string lblGrayscaleDensity;
        public string LblGrayscaleDensity { get => lblGrayscaleDensity; set => SetProperty(ref lblGrayscaleDensity, value); }

        private Brush lblBackgroundUniformityForeBrush;

        public Brush LblBackgroundUniformityForeBrush { get => lblBackgroundUniformityForeBrush; set => SetProperty(ref lblBackgroundUniformityForeBrush, value); }

        private string lblBackgroundUniformity;
        public string LblBackgroundUniformity { get => lblBackgroundUniformity; set => SetProperty(ref lblBackgroundUniformity, value); }

        private Brush lblLivenessForeBrush;

        public Brush LblLivenessForeBrush { get => lblLivenessForeBrush; set => SetProperty(ref lblLivenessForeBrush, value); }

        private string lblLiveness;
        public string LblLiveness { get => lblLiveness; set => SetProperty(ref lblLiveness, value); }

        /// <summary>
        /// Names of the checks whose brush is currently red, or null when there are none. A new
        /// list is built on every rebuild, so SetProperty sees a different reference and always
        /// notifies.
        /// </summary>
        private List<string> _errorLabels;
        public List<string> ErrorLabels { get => _errorLabels; set => SetProperty(ref _errorLabels, value); }

        /// <summary>
        /// Formats a caption as "name: value". Values above 100 are treated as unavailable. For
        /// example, ("Liveness", 73) gives "Liveness: 73", while ("Liveness", 255) gives "Liveness:
        /// N/A".
        /// </summary>
        private string GetConfidenceString(string name, byte value)
        {
            return string.Format("{0}: {1}", name, value <= 100 ? value.ToString() : "N/A");
        }

        /// <summary>
        /// Last confidence received for each check, kept so that both UpdateWarnings and
        /// UpdateConfidence can choose between red and orange. A byte of 0 to 100 counts as a real
        /// score, and 101 to 255 counts as unknown. Every value starts at 0, so a warning that
        /// arrives before any confidence shows red.
        /// </summary>
        private byte _smileConfidence = 0;
        private byte _darkGlassesConfidence = 0;
        private byte _eyesOpenConfidence = 0;
        private byte _mouthOpenConfidence = 0;
        private byte _lookingAwayConfidence = 0;
        private byte _redEyeConfidence = 0;
        /// <summary>
        /// UpdateConfidence writes the "FaceDarkness" value into _redEye and the "SkinTone" value
        /// into _faceDarkness. _redEyeConfidence receives "RedEye". Both update methods read these
        /// fields in the same pairing.
        /// </summary>
        private byte _redEye = 0;
        private byte _faceDarkness = 0;
        private byte _washedOut = 0;
        private byte _pixelation = 0;
        private byte _skinReflection = 0;
        private byte _glassesReflection = 0;
        private byte _sharpness = 0;
        private byte _saturation = 0;
        private byte _grayscaleDensity = 0;
        private byte _backgroundUniformity = 0;

        private byte _liveness = 0;

        /// <summary>
        /// Most recent non-null warning list from UpdateWarnings. UpdateConfidence checks it with
        /// Contains, so its code strings must match exactly, including case. It holds the caller's
        /// list object itself, so later changes the caller makes to that list are seen here.
        /// </summary>
        private List<string> _warnings = new List<string>();

        /// <summary>
        /// These three brush instances are the only states the code compares against.
        /// UpdateErrorLabels tests with ==, which for Brush is a reference comparison, so a brush
        /// counts as a warning only when it was assigned from _warningBrush.
        /// </summary>
        Brush _noWarning = Brushes.Green;
        Brush _warningBrush = Brushes.Red;
        Brush _indeterminateBrush = Brushes.Orange;

        private System.Drawing.Rectangle? _rect;

        /// <summary>
        /// Starts every per-check brush as green by writing the backing fields directly, which
        /// raises no property-change notifications during construction. The caption strings and
        /// ErrorLabels start null.
        /// </summary>
        public ICAOModel()
        {
            lblFaceDetectedForeBrush = _noWarning;
            lblExpressionForeBrush = _noWarning;
            lblDarkGlassesForeBrush = _noWarning;
            lblBlinkForeBrush = _noWarning;
            lblMouthOpenForeBrush = _noWarning;
            lblLookingAwayForeBrush = _noWarning;
            lblRedEyeForeBrush = _noWarning;
            lblFaceDarknessForeBrush = _noWarning;
            lblUnnaturalSkinToneForeBrush = _noWarning;
            lblBrushsWashedOutForeBrush = _noWarning;
            lblPixelationForeBrush = _noWarning;
            lblSkinReflectionForeBrush = _noWarning;
            lblGlassesReflectionForeBrush = _noWarning;
            lblRollForeBrush = _noWarning;
            lblYawForeBrush = _noWarning;
            lblPitchForeBrush = _noWarning;
            lblTooCloseForeBrush = _noWarning;
            lblTooFarForeBrush = _noWarning;
            lblTooNorthForeBrush = _noWarning;
            lblTooSouthForeBrush = _noWarning;
            lblTooWestForeBrush = _noWarning;
            lblTooEastForeBrush = _noWarning;
            // The chained assignment sets both the sharpness and the saturation brush to green.
            lblSharpnessForeBrush = lblSaturationForeBrush = _noWarning;
            lblGrayscaleDensityForeBrush = _noWarning;
            lblBackgroundUniformityForeBrush = _noWarning;
            lblLivenessForeBrush = _noWarning;
        }

        /// <summary>
        /// Walks the checks in a fixed order and collects a label for each brush that is red. For
        /// the five scored checks it adds the current caption rather than a fixed name, so the list
        /// can hold entries such as "Saturation: N/A". Orange brushes are never listed. After a
        /// FaceNotDetected update, only "Face not detected" appears, because every other brush was
        /// set to orange.
        /// </summary>
        void UpdateErrorLabels()
        {
            List<string> strings = new List<string>();
            if (LblFaceDetectedForeBrush == _warningBrush) strings.Add("Face not detected");
            if (LblExpressionForeBrush == _warningBrush) strings.Add("Expression");
            if (LblDarkGlassesForeBrush == _warningBrush) strings.Add("Dark glasses");
            if (LblBlinkForeBrush == _warningBrush) strings.Add("Blink");
            if (LblMouthOpenForeBrush == _warningBrush) strings.Add("Mouth open");
            if (LblLookingAwayForeBrush == _warningBrush) strings.Add("Looking away");
            if (LblRedEyeForeBrush == _warningBrush) strings.Add("Red eye");
            if (LblFaceDarknessForeBrush == _warningBrush) strings.Add("Face darkness");
            if (LblUnnaturalSkinToneForeBrush == _warningBrush) strings.Add("Unnatural skin tone");
            if (LblBrushsWashedOutForeBrush == _warningBrush) strings.Add("Washed out");
            if (LblPixelationForeBrush == _warningBrush) strings.Add("Pixelation");
            if (LblSkinReflectionForeBrush == _warningBrush) strings.Add("Skin reflection");
            if (LblGlassesReflectionForeBrush == _warningBrush) strings.Add("Glasses reflection");
            if (LblRollForeBrush == _warningBrush) strings.Add("Roll");
            if (LblYawForeBrush == _warningBrush) strings.Add("Yaw");
            if (LblPitchForeBrush == _warningBrush) strings.Add("Pitch");
            if (LblTooCloseForeBrush == _warningBrush) strings.Add("Too close");
            if (LblTooFarForeBrush == _warningBrush) strings.Add("Too far");
            if (LblTooNorthForeBrush == _warningBrush) strings.Add("Too north");
            if (LblTooSouthForeBrush == _warningBrush) strings.Add("Too south");
            if (LblTooEastForeBrush == _warningBrush) strings.Add("Too east");
            if (LblTooWestForeBrush == _warningBrush) strings.Add("too west");
            if (LblHeavyFrameForeBrush == _warningBrush) strings.Add("Heavy frame");
            // If this caption has not been built yet it is null, and the null string is added to
            // the list.
            if (LblSharpnessForeBrush == _warningBrush) strings.Add(LblSharpness);
            if (LblSaturationForeBrush == _warningBrush) strings.Add(LblSaturation);
            if (LblGrayscaleDensityForeBrush == _warningBrush) strings.Add(LblGrayscaleDensity);
            if (LblBackgroundUniformityForeBrush == _warningBrush) strings.Add(LblBackgroundUniformity);
            if (LblLivenessForeBrush == _warningBrush) strings.Add(LblLiveness);
            // An empty result is published as null rather than as an empty list, so bindings on
            // ErrorLabels must accept null.
            if (strings.Count > 0)
            {
                ErrorLabels = strings;
            }
            else
            {
                ErrorLabels = null;
            }
        }

        /// <summary>
        /// Stores one confidence byte by its name and recomputes only the brush linked to it. The
        /// red-versus-orange choice uses the warning list kept from the last UpdateWarnings call.
        /// For example, with "Blink" in that list, ("EyesOpen", 30) turns the blink brush red,
        /// while ("EyesOpen", 200) turns it orange. An unrecognised name changes nothing except the
        /// rebuild of ErrorLabels.
        /// </summary>
        public void UpdateConfidence(string confidence, byte value)
        {
            // Several confidence names differ from the warning codes they are tested against:
            // "Smile" uses "Expression", "EyesOpen" uses "Blink", and "SkinTone" uses
            // "UnnaturalSkinTone". The other cases use the same string for both.
            switch (confidence)
            {
                case "Smile":
                    _smileConfidence = value;
                    // If the stored list holds no "Expression" warning, the brush goes green
                    // whatever the confidence, which also clears any orange left from a
                    // FaceNotDetected state.
                    LblExpressionForeBrush = _warnings.Contains("Expression")
                        ? (_smileConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "DarkGlasses":
                    _darkGlassesConfidence = value;
                    LblDarkGlassesForeBrush = _warnings.Contains("DarkGlasses")
                        ? (_darkGlassesConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "EyesOpen":
                    _eyesOpenConfidence = value;
                    LblBlinkForeBrush = _warnings.Contains("Blink")
                        ? (_eyesOpenConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "MouthOpen":
                    _mouthOpenConfidence = value;
                    LblMouthOpenForeBrush = _warnings.Contains("MouthOpen")
                        ? (_mouthOpenConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "LookingAway":
                    _lookingAwayConfidence = value;
                    LblLookingAwayForeBrush = _warnings.Contains("LookingAway")
                        ? (_lookingAwayConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "RedEye":
                    _redEyeConfidence = value;
                    LblRedEyeForeBrush = _warnings.Contains("RedEye")
                        ? (_redEyeConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "FaceDarkness":
                    _redEye = value;
                    LblFaceDarknessForeBrush = _warnings.Contains("FaceDarkness")
                        ? (_redEye <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "SkinTone":
                    _faceDarkness = value;
                    LblUnnaturalSkinToneForeBrush = _warnings.Contains("UnnaturalSkinTone")
                        ? (_faceDarkness <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "WashedOut":
                    _washedOut = value;
                    LblBrushsWashedOutForeBrush = _warnings.Contains("WashedOut")
                        ? (_washedOut <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "Pixelation":
                    _pixelation = value;
                    LblPixelationForeBrush = _warnings.Contains("Pixelation")
                        ? (_pixelation <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "SkinReflection":
                    _skinReflection = value;
                    LblSkinReflectionForeBrush = _warnings.Contains("SkinReflection")
                        ? (_skinReflection <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                case "GlassesReflection":
                    _glassesReflection = value;
                    LblGlassesReflectionForeBrush = _warnings.Contains("GlassesReflection")
                        ? (_glassesReflection <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    break;
                // The five scored checks only refresh their caption here. Their brushes are set
                // only by UpdateWarnings, so a new score does not change the colour until the next
                // warning list arrives.
                case "Sharpness":
                    _sharpness = value;
                    LblSharpness = GetConfidenceString("Sharpness", _sharpness);
                    break;
                case "Saturation":
                    _saturation = value;
                    LblSaturation = GetConfidenceString("Saturation", _saturation);
                    break;
                case "GrayscaleDensity":
                    _grayscaleDensity = value;
                    LblGrayscaleDensity = GetConfidenceString("Grayscale Density", _grayscaleDensity);
                    break;
                case "BackgroundUniformity":
                    _backgroundUniformity = value;
                    LblBackgroundUniformity = GetConfidenceString("Background Uniformity", _backgroundUniformity);
                    break;
                case "Liveness":
                    _liveness = value;
                    LblLiveness = GetConfidenceString("Liveness", _liveness);
                    break;
            }
            // This runs after every case, including an unknown name, so ErrorLabels always
            // reflects the brushes as they stand after this call.
            UpdateErrorLabels();
        }

        /// <summary>
        /// Assigns the same brush to every per-check property in one chain. Each property setter
        /// raises its own notification. LblForeBrush is not part of the chain.
        /// </summary>
        void SetAllBrushes(Brush brush)
        {
            LblFaceDetectedForeBrush =
            LblExpressionForeBrush =
            LblDarkGlassesForeBrush =
            LblBlinkForeBrush =
            LblMouthOpenForeBrush =
            LblLookingAwayForeBrush =
            LblRedEyeForeBrush =
            LblFaceDarknessForeBrush =
            LblUnnaturalSkinToneForeBrush =
            LblBrushsWashedOutForeBrush =
            LblPixelationForeBrush=
            LblSkinReflectionForeBrush=
            LblGlassesReflectionForeBrush=
            LblRollForeBrush=
            LblYawForeBrush=
            LblPitchForeBrush=
            LblTooCloseForeBrush=
            LblTooFarForeBrush=
            LblTooNorthForeBrush=
            LblTooSouthForeBrush=
            LblTooEastForeBrush=
            LblTooWestForeBrush=
            LblHeavyFrameForeBrush=
            LblSharpnessForeBrush=
            LblSaturationForeBrush=
            LblGrayscaleDensityForeBrush=
            LblBackgroundUniformityForeBrush =
            LblLivenessForeBrush = brush;
        }

        /// <summary>
        /// Applies a new set of warning codes to all checks. For a null list, it resets the stored
        /// warnings to empty and turns only the overall brush orange. It leaves the per-check
        /// brushes and captions as they were, so ErrorLabels can still list earlier red checks. For
        /// a non-null list, it stores the list and recolours every check from it.
        /// </summary>
        public void UpdateWarnings( List<string> warnings)
        {
            if (warnings != null)
            {
                _warnings = warnings;
                // When no face is found, the other checks cannot be judged, so all of them become
                // orange. The face-detected brush is then set red afterwards, so it is the only
                // red entry. That order matters: swapping the two lines would overwrite the red
                // with orange.
                if (warnings.Contains("FaceNotDetected"))
                {
                    LblForeBrush = _warningBrush;
                    SetAllBrushes(_indeterminateBrush);
                    LblFaceDetectedForeBrush = _warningBrush;
                }
                else
                {
                    // A face was found, so every check is recomputed from this list. Brushes whose
                    // warning is absent go back to green, which clears any orange left by a
                    // previous FaceNotDetected update.
                    LblForeBrush = _noWarning;
                    LblFaceDetectedForeBrush = _noWarning;
                    // The scored checks in this block use the stored confidence from earlier
                    // UpdateConfidence calls. A warning that arrives before its confidence is
                    // therefore judged against the last value, or against 0 if none has arrived
                    // yet, which gives red.
                    LblExpressionForeBrush = warnings.Contains("Expression")
                        ? (_smileConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblDarkGlassesForeBrush = warnings.Contains("DarkGlasses")
                        ? (_darkGlassesConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblBlinkForeBrush = warnings.Contains("Blink")
                        ? (_eyesOpenConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblMouthOpenForeBrush = warnings.Contains("MouthOpen")
                        ? (_mouthOpenConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblLookingAwayForeBrush = warnings.Contains("LookingAway")
                        ? (_lookingAwayConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblRedEyeForeBrush = warnings.Contains("RedEye")
                        ? (_redEyeConfidence <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblFaceDarknessForeBrush = warnings.Contains("FaceDarkness")
                        ? (_redEye <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblUnnaturalSkinToneForeBrush = warnings.Contains("UnnaturalSkinTone")
                        ? (_faceDarkness <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblBrushsWashedOutForeBrush = warnings.Contains("WashedOut")
                        ? (_washedOut <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblPixelationForeBrush = warnings.Contains("Pixelation")
                        ? (_pixelation <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblSkinReflectionForeBrush = warnings.Contains("SkinReflection")
                        ? (_skinReflection <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    LblGlassesReflectionForeBrush = warnings.Contains("GlassesReflection")
                        ? (_glassesReflection <= 100 ? _warningBrush : _indeterminateBrush)
                        : _noWarning;
                    // Roll, yaw and pitch each combine two directional codes, and either one turns
                    // the brush red. These checks and the position checks below have no
                    // confidence, so they are only ever red or green here.
                    LblRollForeBrush = (warnings.Contains("RollLeft") || warnings.Contains("RollRight")) ? _warningBrush : _noWarning;
                    LblYawForeBrush = (warnings.Contains("YawLeft") || warnings.Contains("YawRight")) ? _warningBrush : _noWarning;
                    LblPitchForeBrush = (warnings.Contains("PitchDown") || warnings.Contains("PitchUp")) ? _warningBrush : _noWarning;
                    // The code "TooNear" drives the too-close brush. Only the west and east codes
                    // are assigned in the reverse order of UpdateErrorLabels, which does not
                    // matter because each one is independent.
                    LblTooCloseForeBrush = warnings.Contains("TooNear") ? _warningBrush : _noWarning;
                    LblTooFarForeBrush = warnings.Contains("TooFar") ? _warningBrush : _noWarning;
                    LblTooNorthForeBrush = warnings.Contains("TooNorth") ? _warningBrush : _noWarning;
                    LblTooSouthForeBrush = warnings.Contains("TooSouth") ? _warningBrush : _noWarning;
                    LblTooWestForeBrush = warnings.Contains("TooWest") ? _warningBrush : _noWarning;
                    LblTooEastForeBrush = warnings.Contains("TooEast") ? _warningBrush : _noWarning;
                    LblHeavyFrameForeBrush = warnings.Contains("HeavyFrame") ? _warningBrush : _noWarning;
                    // Scored checks are red whenever their code is present, with no
                    // red-versus-orange choice. Each caption is rebuilt from the stored byte so
                    // that the text ErrorLabels copies is current.
                    LblSharpnessForeBrush = warnings.Contains("Sharpness") ? _warningBrush : _noWarning;
                    LblSharpness = GetConfidenceString("Sharpness", _sharpness);
                    LblSaturationForeBrush = warnings.Contains("Saturation") ? _warningBrush : _noWarning;
                    LblSaturation = GetConfidenceString("Saturation", _saturation);
                    LblGrayscaleDensityForeBrush = warnings.Contains("GrayscaleDensity") ? _warningBrush : _noWarning;
                    LblGrayscaleDensity = GetConfidenceString("Grayscale Density", _grayscaleDensity);
                    LblBackgroundUniformityForeBrush = warnings.Contains("BackgroundUniformity") ? _warningBrush : _noWarning;
                    LblBackgroundUniformity = GetConfidenceString("Background Uniformity", _backgroundUniformity);
                    LblLivenessForeBrush = warnings.Contains("Liveness") ? _warningBrush : _noWarning;
                    LblLiveness = GetConfidenceString("Liveness", _liveness);
                }
            }
            else
            {
                // A fresh empty list replaces the stored one. As a result, later UpdateConfidence
                // calls find no warnings and turn their brushes green.
                _warnings = new List<string>();
                LblForeBrush = _indeterminateBrush;
            }
            // This runs on every path, so ErrorLabels is rebuilt even when the list was null and
            // only the overall brush changed.
            UpdateErrorLabels();
        }
    
    }
}
