/*
 * Helpers for a client: decode a user's thumbnail from a service response into a Bitmap, test
 * whether a coordinate lies within any restricted circle, build a device's group/person and
 * location labels from registration settings and the device's identify flags, and map the running
 * Windows version to a short name. The methods share only the static logger, and none needs
 * another to be called first. Decoding and label-building exceptions are caught and logged, and
 * those methods then return null or a partly filled result.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Common.UI.Domain;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;

namespace CyviLin.Domain
{
    public static class Util
    {
        /// <summary>
        /// Logger named after the declaring type and shared by every method here.
        /// </summary>
        private static readonly ILogger log = LoggerManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap GetUserImage(INCheckService service, Settings _settings, string systemId)
        {
            if (!String.IsNullOrEmpty(systemId))
            {
                NCheckResponse<byte[]> response = service?.GetUserThumbnail(systemId);
                if (response != null)
                {
                    if (response.ReturnValue != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        try
                        {
                            byte[] imgArr = response.ReturnValue;
                            // The decoded image is copied into a new Bitmap, so the result stays
                            // usable after these using blocks dispose the stream and the Image.
                            using (MemoryStream ms = new MemoryStream(imgArr))
                            {
                                using (Image img = Image.FromStream(ms))
                                {
                                    return new Bitmap(img);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }
                    }
                    else
                    {
                        log.Error("Get user thumbnail return value is null");
                    }
                }
                else
                {
                    log.Error("Get user thumbnail service respone is null");
                }
                // A failing response reaches this point after the else branch above has already
                // logged it, so its status code is added as a second log entry.
                if (response != null && response.StatusCode != NCheckResponseStatus.SUCCESS)
                {
                    log.Error("Get user thumbnail failed: " + response.StatusCode);
                }
            }
            else
            {
                log.Error("systemId is null or empty");
            }
            return null;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckInsideRestrictedArea(double lat, double lon, List<RestrictedLocation> restrictedLocations)
        {
            if (restrictedLocations == null || restrictedLocations.Count() < 1)
            {
                return true;
            }

            foreach (var item in restrictedLocations)
            {
                // Arguments are passed as both latitudes first, then both longitudes, with the
                // entry's value before the point's in each pair.
                if (LocationUtils.CalculateDistance(item.Latitude, lat, item.Longitude, lon) < item.Radius)
                {
                    return true;
                }
            }
            return false;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RegisteredGroupPersonLocationInfo GetRegisretedGroupPersonLocationInfo(ClientInfo clientInfo, Settings settings, DeviceView deviceView)
        {
            var retVal = new RegisteredGroupPersonLocationInfo();
            if (settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone) // Normal CyviLin client
            {
                try
                {
                    if (((int)deviceView.Device.IdentifyPersonTypes & 1) != 0) // User Group info
                    {
                        // A device registered without a Person is treated as a group device and
                        // shows its group's code, or the all-groups label when no group is set;
                        // with a Person, that person's full name is shown instead.
                        retVal.IsUserGroup = settings.RegistrationInfo.DeviceInfo.Person == null;
                        if (retVal.IsUserGroup)
                        {
                            if (settings.RegistrationInfo.DeviceInfo.UserGroup != null)
                            {
                                retVal.UserGroupInfo = settings.RegistrationInfo.DeviceInfo.UserGroup.GroupCode;
                            }
                            else
                            {
                                retVal.UserGroupInfo = Resource.AllUserGroup_Str;
                            }
                        }
                        else
                        {
                            retVal.UserGroupInfo = settings.RegistrationInfo.DeviceInfo.Person.FullName;
                        }
                    }

                    if (((int)deviceView.Device.IdentifyPersonTypes & 2) != 0 && deviceView != null && deviceView.DeviceLocation != null) // Location info
                    {
                        retVal.LocationInfo = deviceView.DeviceLocation.Name;
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
            }
            else // Event Check client
            {
                retVal.UserGroupInfo = Resource.AllUserGroup_Str;
                retVal.IsUserGroup = true;
            }
            return retVal;
        }





        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetOSInfo()
        {
            //Get Operating system information.
            OperatingSystem os = Environment.OSVersion;
            //Get version information about the os.
            Version vs = os.Version;

            //Variable to hold our return value
            string operatingSystem = "";

            // Pre-NT Windows versions are distinguished by the Minor number alone (0, 10, 90).
            if (os.Platform == PlatformID.Win32Windows)
            {
                //This is a pre-NT version of Windows
                switch (vs.Minor)
                {
                    case 0:
                        operatingSystem = "95";
                        break;
                    case 10:
                        if (vs.Revision.ToString() == "2222A")
                            operatingSystem = "98SE";
                        else
                            operatingSystem = "98";
                        break;
                    case 90:
                        operatingSystem = "Me";
                        break;
                    default:
                        break;
                }
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                // NT-based versions are keyed on Major, and Minor splits 5 and 6; for example, 6.1
                // gives "7", and any 6.x above 2 gives "8.1".
                switch (vs.Major)
                {
                    case 3:
                        operatingSystem = "NT 3.51";
                        break;
                    case 4:
                        operatingSystem = "NT 4.0";
                        break;
                    case 5:
                        if (vs.Minor == 0)
                            operatingSystem = "2000";
                        else
                            operatingSystem = "XP";
                        break;
                    case 6:
                        if (vs.Minor == 0)
                            operatingSystem = " Vista";
                        else if (vs.Minor == 1)
                            operatingSystem = "7";
                        else if (vs.Minor == 2)
                            operatingSystem = "8";
                        else
                            operatingSystem = "8.1";
                        break;
                    // Major 10 gives "10" whatever the Minor or Build number is.
                    case 10:
                        operatingSystem = "10";
                        break;
                    default:
                        break;
                }
            }
            return operatingSystem;
        }
    }
}
