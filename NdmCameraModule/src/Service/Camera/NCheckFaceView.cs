/*
 * Turns the events of a Neurotec NFace into callbacks on an NdmCamera. Assigning Face moves the
 * subscriptions from the old face to the new one. Image updates produce a preview bitmap, may
 * queue a JPEG in a FaceImageLogger, and flush that queue when quality turns improper. Changes to
 * the face's object collection maintain a map from each tracked NLAttributes to a name such as
 * Face1, and each change to that map reports the full list of names. Property changes on a tracked
 * object are forwarded one at a time, tagged with its name, and Dispose writes any images still
 * queued.
 */
using NCheck.Core.Model;
using Neurotec.Biometrics;
using Neurotec.Images;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Collections.Specialized;
using NCheck.Core.Service.Camera;

namespace NdmCameraModule.Service.Camera
{
    public class NCheckFaceView : IDisposable
    {
        private FaceImageLogger _faceImageLogger;
        private NdmCamera _camera;
        private NFace _face;
        /// <summary>
        /// True once a frame has been queued since the last flush; it gates the flush on quality
        /// failure and in Dispose.
        /// </summary>
        private bool _queueImages = false;
        /// <summary>
        /// Name counter, reset only by a Reset action; removals do not free numbers, so after Face1
        /// and Face2 are added and Face1 is removed, the next object becomes Face3.
        /// </summary>
        private int lastFaceObjectIndex;

        public NFace Face
        {
            get { return _face; }
            set
            {
                // The old face is reset and detached, and an empty name list is reported so
                // listeners drop its objects; assigning the same instance again still runs this
                // reset.
                if (_face != null)
                {
                    _face.Reset();
                    _face.PropertyChanged -= Face_PropertyChanged;
                    _face.Objects.CollectionChanged -= FaceObjects_CollectionChanged;
                    _faceRectangles.Clear();
                    _camera.NFaceView_OnResultAvailable(_camera, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Objects = _faceRectangles.Select(x => (object)x.Value).ToList()
                    });
                }

                _face = value;
                if (_face != null)
                {
                    _face.PropertyChanged += Face_PropertyChanged;
                    _face.Objects.CollectionChanged += FaceObjects_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Keys are the NLAttributes of the face's objects; values are the names used as sender
        /// when their property changes are forwarded.
        /// </summary>
        private Dictionary<object, string> _faceRectangles = new Dictionary<object, string>();

        /// <summary>
        /// Property names forwarded through GetAttributeValue; each must equal an
        /// NBiometricAttributeId member name, because Enum.Parse throws ArgumentException
        /// otherwise.
        /// </summary>
        private List<string> _icaoRelatedAttributes = new List<string>()
        {
            "Smile",
            "DarkGlasses",
            "EyesOpen",
            "MouthOpen",
            "LookingAway",
            "RedEye",
            "FaceDarkness",
            "SkinTone",
            "WashedOut",
            "Pixelation",
            "SkinReflection",
            "GlassesReflection",
            "Sharpness",
            "Saturation",
            "GrayscaleDensity",
            "BackgroundUniformity",
            "Liveness",
        };

        public NCheckFaceView(NdmCamera camera, string appName)
        {
            _camera = camera;
            // Each view builds its own logger, so the queue and the command-line check belong to
            // this view.
            _faceImageLogger = new FaceImageLogger(appName);
        }

        private void Face_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Image changes are handled; other face properties are ignored.
            if (e.PropertyName == nameof(NFace.Image))
            {
                if (sender == null || ((NFace)sender).Image == null)
                    return;

                NFace f = ((NFace)sender);
                // Status is read once so the queue and flush decisions below use the same value.
                NBiometricStatus stat = f.Status;

                if (stat == NBiometricStatus.Ok && _faceImageLogger.CanLog)
                {
                    // Ownership of the saved JPEG buffer passes to the logger.
                    _faceImageLogger.EnqueImage(f.Image.Save(NImageFormat.Jpeg));
                    _queueImages = true;
                }

                Bitmap bmp = f.Image.ToBitmap();
                _camera.NFaceView_OnImagePreview(_camera, new CameraEventArgs(bmp, _camera.Fps));

                // Flushing after the preview means a quality failure writes the run of Ok frames
                // that came before it, up to the logger's cap.
                if (stat == NBiometricStatus.ImproperFaceQuality && _queueImages)
                {
                    _faceImageLogger.SaveImageQueue(_camera.HardwareId);
                    _queueImages = false;
                }
            }
        }

        private void FaceObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every handler is detached and numbering restarts at Face1; the cast holds because
            // only NLAttributes are ever added as keys.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var obj in _faceRectangles)
                {
                    ((NLAttributes)obj.Key).PropertyChanged -= FaceObject_PropertyChanged;
                }

                _faceRectangles.Clear();
                lastFaceObjectIndex = 0;
                _camera.NFaceView_OnResultAvailable(_camera, new BiometricResultEventArgs()
                {
                    Result = BiometricResult.BiometricNotDetected,
                    Objects = _faceRectangles.Select(x => (object)x.Value).ToList()
                });
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Replaced items are removed first so the incoming ones get fresh names.
                if (e.Action == NotifyCollectionChangedAction.Replace && e.OldItems != null)
                {
                    foreach (NLAttributes f in e.OldItems.OfType<NLAttributes>())
                    {
                        if (_faceRectangles.Remove(f))
                            f.PropertyChanged -= FaceObject_PropertyChanged;
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (NLAttributes f in e.NewItems.OfType<NLAttributes>())
                    {
                        // Dictionary.Add throws ArgumentException if the same object is already
                        // tracked.
                        _faceRectangles.Add(f, "Face" + (++lastFaceObjectIndex).ToString());
                        f.PropertyChanged += FaceObject_PropertyChanged;
                    }
                    // Reported only when there were new items; other actions such as Move fall
                    // through with no report.
                    _camera.NFaceView_OnResultAvailable(_camera, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Objects = _faceRectangles.Select(x => (object)x.Value).ToList()
                    });
                }

            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (NLAttributes f in e.OldItems.OfType<NLAttributes>())
                    {
                        // Objects already untracked, for example after a quality failure, are
                        // skipped.
                        if (_faceRectangles.ContainsKey(f))
                        {
                            f.PropertyChanged -= FaceObject_PropertyChanged;
                            _faceRectangles.Remove(f);
                        }
                    }

                    _camera.NFaceView_OnResultAvailable(_camera, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Objects = _faceRectangles.Select(x => (object)x.Value).ToList()
                    });
                }
            }
        }

        private void FaceObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NLAttributes attribs = sender as NLAttributes;

            // Events from objects no longer in the map are ignored.
            if (attribs != null && _faceRectangles.ContainsKey(attribs))
            {
                string objName = _faceRectangles[attribs];

                if (e.PropertyName.Equals(nameof(NLAttributes.LivenessAction)))
                {
                    // The object name rather than the camera is the sender, so the receiver can
                    // tell which face changed, and the result is always BiometricNotDetected here;
                    // the list holds every NLivenessAction member whose bits are all set in the
                    // current value, so a zero-valued member always passes.
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, Enum.GetValues(typeof(NLivenessAction)).OfType<NLivenessAction>().Where(v => (v & attribs.LivenessAction) == v).Select(x => x.ToString()).ToList())
                    });
                }
                else if (e.PropertyName.Equals(nameof(NLAttributes.Yaw)))
                {
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, attribs.Yaw)
                    });
                }
                else if (e.PropertyName.Equals(nameof(NLAttributes.Roll)))
                {
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, attribs.Roll)
                    });
                }
                else if (e.PropertyName.Equals(nameof(NLAttributes.LivenessTargetYaw)))
                {
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, attribs.LivenessTargetYaw)
                    });
                }
                else if (e.PropertyName.Equals(nameof(NLAttributes.BoundingRect)))
                {
                    // Converted to a System.Drawing.Rectangle from the edge coordinates.
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, Rectangle.FromLTRB(attribs.BoundingRect.Left, attribs.BoundingRect.Top, attribs.BoundingRect.Right, attribs.BoundingRect.Bottom))
                    });
                }
                else if (e.PropertyName.Equals("FaceMask"))
                {
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, attribs.GetAttributeValue(Neurotec.Biometrics.NBiometricAttributeId.FaceMask))
                    });
                }
                else if (e.PropertyName.Equals("HeadCovering"))
                {
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, attribs.GetAttributeValue(Neurotec.Biometrics.NBiometricAttributeId.HeadCovering))
                    });
                }
                else if (e.PropertyName.Equals("IcaoWarnings"))
                {

                    // Lists the set warning flags; the zero-valued member is listed only when no
                    // warning bit is set at all.
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, Enum.GetValues(typeof(NIcaoWarnings)).OfType<NIcaoWarnings>().Where(v => (v & attribs.IcaoWarnings) == v && (v != 0 || attribs.IcaoWarnings == 0)).Select(x => x.ToString()).ToList())
                    });
                }
                else if (_icaoRelatedAttributes.Contains(e.PropertyName))
                {
                    // The property name is parsed into the attribute id to read.
                    _camera.NFaceView_OnResultAvailable(objName, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Attribute = (e.PropertyName, attribs.GetAttributeValue((Neurotec.Biometrics.NBiometricAttributeId)Enum.Parse(typeof(Neurotec.Biometrics.NBiometricAttributeId), e.PropertyName)))
                    });
                }

                // Checked after every property change; the object is untracked and the name list
                // resent, and because its handler stays attached, its later events are dropped by
                // the map check above.
                if (attribs.Status == NBiometricStatus.ImproperFaceQuality)
                {
                    _faceRectangles.Remove(attribs);
                    _camera.NFaceView_OnResultAvailable(_camera, new BiometricResultEventArgs()
                    {
                        Result = BiometricResult.BiometricNotDetected,
                        Objects = _faceRectangles.Select(x => (object)x.Value).ToList()
                    });
                }
            }
        }

        public void Dispose()
        {

            // Writes only if something was queued since the last flush, using the camera's
            // hardware id in the file names.
            if (_queueImages)
            {
                _faceImageLogger.SaveImageQueue(_camera.HardwareId);
            }
        }
    }
}
