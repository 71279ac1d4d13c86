/*
 * Builds the list of frame sources from the static CameraService camera list, wrapping only its
 * first camera in a CameraFrameSource and logging whether one was found. RefreshSources hands
 * re-enumeration to that same static service, and GetSources reads whatever list it currently
 * holds.
 */
using CameraCaptureWrapper.Camera;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Service.Camera;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;

namespace DirectShowCameraCaptureSupport.Service.Camera
{
    public class DirectShowCameraService : ICameraService
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event NotifyCollectionChangedEventHandler CollectionChanged; 

        public IEnumerable<IFrameSource> GetSources()
        {
            List<IFrameSource> l = new List<IFrameSource>();
            // With no cameras the empty list is returned, never null.
            if (CameraService.AvailableCameras.Count() > 0)
            {
                var cameraService = CameraService.AvailableCameras.FirstOrDefault();

                if (cameraService != null)
                {
                    //Info für eine erkannte Kamera
                    Log.Info("CAMERA: " + cameraService.Name + " found");

                    // With three cameras detected, the result still holds one source, for the
                    // first camera.
                    l.Add(new CameraFrameSource(CameraService.AvailableCameras.FirstOrDefault()));

                }
            }
            else
            {
                Log.Info("No Cameras found");
            }

            return l;
        }
        public void RefreshSources()
        {
            CameraService.RefreshAvailableCameras();
        }

        void OnDeviceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The null-conditional call skips raising the event when nothing is subscribed.
            CollectionChanged?.Invoke(this, e);
        }
    }
}
