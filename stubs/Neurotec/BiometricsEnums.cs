// Stand-in for the biometric SDK's enumerations (namespace Neurotec.Biometrics): the statuses,
// types, operations, options, attribute ids and warnings the program names.
using System;

namespace Neurotec.Biometrics
{
    public enum NBiometricStatus
    {
        None = 0,
        Ok = 1,
        Canceled,
        Timeout,
        InternalError,
        BadObject,
        ObjectNotFound,
        MatchNotFound,
        DuplicateId,
        IdNotFound,
        ImproperFaceQuality,
        SpoofDetected,
        FaceSpoofingDetected,
        EyesFaceSpoofDetected,
        LivenessBlinkNotDetected,
        LivenessHeadMovementNotDetected,
    }

    public static class NBiometricTypes
    {
        // A final status ends the operation: there is nothing more to wait for or to retry.
        public static bool IsBiometricStatusFinal(NBiometricStatus status)
        {
            switch (status)
            {
                case NBiometricStatus.Ok:
                case NBiometricStatus.Canceled:
                case NBiometricStatus.ObjectNotFound:
                case NBiometricStatus.MatchNotFound:
                case NBiometricStatus.DuplicateId:
                case NBiometricStatus.IdNotFound:
                    return true;
                default:
                    return false;
            }
        }
    }

    [Flags]
    public enum NBiometricType
    {
        None = 0,
        Face = 1,
        Finger = 2,
        Iris = 4,
    }

    [Flags]
    public enum NBiometricOperations
    {
        None = 0,
        Detect = 1,
        CreateTemplate = 2,
    }

    [Flags]
    public enum NBiometricCaptureOptions
    {
        None = 0,
        Manual = 1,
        Stream = 2,
    }

    public enum NTemplateSize
    {
        Small,
        Medium,
        Large,
    }

    public enum NExtractionScenario
    {
        Verification,
        PhotoIdentification,
        Boosted,
    }

    public enum NAlgorithmOptimization
    {
        Version3 = 3,
    }

    public enum NLivenessMode
    {
        None,
        Passive,
        Active,
        PassiveAndActive,
        Simple,
        Custom,
        PassiveWithBlink,
    }

    [Flags]
    public enum NLivenessAction
    {
        None = 0,
        KeepStill = 1,
        Blink = 2,
        RotateYaw = 4,
        KeepRotatingYaw = 8,
        TurnToCenter = 16,
        TurnLeft = 32,
        TurnRight = 64,
        TurnUp = 128,
        TurnDown = 256,
    }

    [Flags]
    public enum NIcaoWarnings
    {
        None = 0,
        FaceNotDetected = 1 << 0,
        RollLeft = 1 << 1,
        RollRight = 1 << 2,
        YawLeft = 1 << 3,
        YawRight = 1 << 4,
        PitchUp = 1 << 5,
        PitchDown = 1 << 6,
        TooNear = 1 << 7,
        TooFar = 1 << 8,
        TooNorth = 1 << 9,
        TooSouth = 1 << 10,
        TooEast = 1 << 11,
        TooWest = 1 << 12,
        Sharpness = 1 << 13,
        BackgroundUniformity = 1 << 14,
        GrayscaleDensity = 1 << 15,
        Saturation = 1 << 16,
        Expression = 1 << 17,
        DarkGlasses = 1 << 18,
        Blink = 1 << 19,
        MouthOpen = 1 << 20,
        LookingAway = 1 << 21,
        RedEye = 1 << 22,
        FaceDarkness = 1 << 23,
        UnnaturalSkinTone = 1 << 24,
        WashedOut = 1 << 25,
        Pixelation = 1 << 26,
        SkinReflection = 1 << 27,
        GlassesReflection = 1 << 28,
        Liveness = 1 << 29,
    }

    public enum NBiometricAttributeId
    {
        Confidence,
        FaceQuality,
        Liveness,
        LivenessScore,
        FaceMask,
        MaskConfidence,
        HeadCovering,
        HeadwearConfidence,
        Expression,
        Smile,
        EyesOpen,
        DarkGlasses,
        Blink,
        MouthOpen,
        LookingAway,
        RedEye,
        FaceDarkness,
        SkinTone,
        UnnaturalSkinTone,
        WashedOut,
        Pixelation,
        SkinReflection,
        GlassesReflection,
        Sharpness,
        Saturation,
        GrayscaleDensity,
        BackgroundUniformity,
    }

    public enum NEPosition
    {
        Unknown = 0,
        Both = 1,
    }

    public enum NFPosition
    {
        Unknown = 0,
    }
}
