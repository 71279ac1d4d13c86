/*
 * Bridges calls from page script to host code. Each lowercase method invokes its matching Action
 * field, so that field must be assigned before script calls it; otherwise the call throws a
 * NullReferenceException.
 */
using System;

namespace ControPanelLiteUI.Domain
{
    public class CallbackObjectForJs
    {
        public Action CatpureAction;
        public Action CatpureIrisAction;
        public Action CatpureFingerAction;
        public Action LogoutAction;
        public Action RedirectToAppAction;
        public Action RegisterPeripheralAction;

        public void captureFace()
        {
            CatpureAction.Invoke();
        }
        public void logout()
        {
            LogoutAction.Invoke();
        }

        public void redirectToApp()
        {
            RedirectToAppAction.Invoke();
        }

        public void registerPeripheral()
        {
            RegisterPeripheralAction.Invoke();
        }
    }
}
