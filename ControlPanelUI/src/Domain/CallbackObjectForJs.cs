/*
 * Exposes a set of camel-case public methods, each of which only forwards its arguments to a
 * matching public delegate field and returns that delegate's result, if any. The owner must assign
 * each delegate before its method is called, because invoking an unassigned field throws
 * NullReferenceException. No state is kept beyond the delegate fields themselves.
 */
using System;

namespace ControlPanelUI.Domain
{
    public class CallbackObjectForJs
    {
        public Action CatpureAction;
        /// <summary>
        /// The face, finger and iris guidance delegates receive hint first and title second, which
        /// is the reverse of the public methods' parameter order.
        /// </summary>
        public Action<string, string> CatpureFaceWithGuidanceAction;
        public Action<string, string> CatpureFingerWithGuidanceAction;
        public Action<string, string> CatpureIrisWithGuidanceAction;
        public Action CatpureIrisAction;
        public Action CatpureFingerAction;
        public Action CaptureCodeAction;
        public Action LogoutAction;
        public Action RedirectToAppAction;
        public Action CloseCaptureCodeAction;
        public Action RegisterPeripheralAction;
        public Action<object> SetOauthUserRolesAction;
        public Func<string> GetDeviceProperties;
        public Action<string, string> ExecuteExternalExe;
        public Action<string,string> BarcodeCatpureAction;
        /// <summary>
        /// Shared by readRFID and readRFIDWithGuidance. The plain variant passes null for both
        /// strings, so the handler must accept nulls.
        /// </summary>
        public Action<string,string> RFIDCatpureAction;
        public Action<string,string> LogMessageAction;
        public Func<string> GetEventReportData;
        /// <summary>
        /// Takes the path, method, request body and authorize flag in that order, and returns a
        /// string that executeAPI passes straight back.
        /// </summary>
        public Func<string, string, string, bool,string> ExecuteAPI;

        public void logMessage(string tag, string message)
        {
            LogMessageAction.Invoke(tag, message);
        }

        public void readBarcode()
        {
            // Uses the same delegate as captureCode, so both calls behave identically.
            CaptureCodeAction.Invoke();
        }

        public void readRFID()
        {
            RFIDCatpureAction.Invoke(null, null);
        }

        public void readBarcodeWithGuidance(string title,string hint)
        {
            // Unlike the face, finger and iris guidance methods, this passes title and hint in
            // their declared order.
            BarcodeCatpureAction.Invoke(title,hint);
        }

        public void readRFIDWithGuidance(string title,string hint)
        {
            RFIDCatpureAction.Invoke(title,hint);
        }

        public void captureFace()
        {
            CatpureAction.Invoke();
        }

        public void captureFaceWithGuidance(string title, string hint)
        {
            CatpureFaceWithGuidanceAction.Invoke(hint,title);
        }

        public void captureFingerWithGuidance(string title, string hint)
        {
            CatpureFingerWithGuidanceAction.Invoke(hint, title);
        }

        public void captureIrisWithGuidance(string title, string hint)
        {
            CatpureIrisWithGuidanceAction.Invoke(hint,title);
        }

        public void executeExternalExe(string path, string base64ParamsJson)
        {
            ExecuteExternalExe.Invoke(path,base64ParamsJson);

        }

        public void setOauthUserRoles(object obj)
        {
            // The object is forwarded untyped, and any interpretation of it is left to the
            // assigned delegate.
            SetOauthUserRolesAction.Invoke(obj);
        }

        public string getDeviceProperties()
        {
            return GetDeviceProperties.Invoke();
        }

        public string executeAPI(string path, string method, string requestBody, bool authorize)
        {
            return ExecuteAPI.Invoke(path, method, requestBody, authorize);
        }

        public string getEventReportData()
        {
            return GetEventReportData.Invoke();
        }

        public void logout()
        {
            LogoutAction.Invoke();
        }

        public void captureCode()
        {
            CaptureCodeAction.Invoke();
        }

        public void closeCaptureCode()
        {
            CloseCaptureCodeAction.Invoke();
        }

        public void redirectToApp()
        {
            RedirectToAppAction.Invoke();
        }

        public void captureIris()
        {
            CatpureIrisAction.Invoke();
        }

        public void captureFinger()
        {
            CatpureFingerAction.Invoke();
        }

        public void registerPeripheral()
        {
            RegisterPeripheralAction.Invoke();
        }
    }
}
