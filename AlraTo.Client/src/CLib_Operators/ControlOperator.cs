/*
 * Controls card reading, recognition start, authentication result display, anti-passback clearing
 * and manual operation on the device through UMXPrevLib. Card reading is the only part with state.
 * StartReadCard can launch a watchdog thread, and the base members TimeoutThread and IsRunTimeout
 * are shared between that thread, StopReadCard and ReceivedCardData. Clearing them is how the
 * watchdog is told to stop. onCardReadTimedOut fires only if time runs out first, and
 * onCardReadCompleted fires from ReceivedCardData.
 */
using System.Text;

namespace AlraTo.Client.CLib_Operators
{
    internal class ControlOperator : OperatorBase
    {
        /// <summary>
        /// Raised by ReceivedCardData with the card string taken from CARD_DATA.
        /// </summary>
        public delegate void CardReadCompletedEventHandler(string cardReadCompletedEventArgs);
        public event CardReadCompletedEventHandler onCardReadCompleted;

        /// <summary>
        /// Raised from the watchdog thread, so handlers run on that background thread, not the
        /// caller's.
        /// </summary>
        public delegate void CardReadTimedOutEventHandler();
        public event CardReadTimedOutEventHandler onCardReadTimedOut;


        public ControlOperator(UMXCLockingConnection lockingConnection)
        {
            this.Init(lockingConnection);
        }

        /// <summary>
        /// With a positive timeout a watchdog thread starts, given the timeout as a boxed double.
        /// With zero or less, reading runs until StopReadCard or card data arrives, and
        /// IsCardRunning reports false the whole time.
        /// </summary>
        public void StartReadCard(double timeout)
        {
            this.CheckLockState();

            int retVal = UMXPrevLib.umxc_startCard(PrevHandle, IPAddress, LockUID);
            this._lockingConnection.HandleException(retVal);

            if (timeout > 0)
            {
                this.IsRunTimeout = true;
                this.TimeoutThread = new System.Threading.Thread(_cardThread_TimeOutEvent);
                this.TimeoutThread.Start(timeout);
            }
        }

        /// <summary>
        /// Clearing the flag and the field ends the watchdog; the thread is not joined and quits on
        /// its next check, after up to a second of sleep.
        /// </summary>
        public void StopReadCard()
        {
            this.CheckLockState();

            if (this.TimeoutThread != null)
            {
                this.IsRunTimeout = false;
                this.TimeoutThread = null;
            }

            int retVal = UMXPrevLib.umxc_stopCard(PrevHandle, IPAddress, LockUID);
            this._lockingConnection.HandleException(retVal);
        }

        /// <summary>
        /// Reports only whether a watchdog thread is alive, not whether the device is actually
        /// reading.
        /// </summary>
        public bool IsCardRunning()
        {
            if (this.TimeoutThread == null)
                return false;

            if (this.TimeoutThread.IsAlive == false)
                return false;

            return true;
        }

        /// <summary>
        /// Adds one per second of sleep and fires once the count exceeds the timeout. With 3 it
        /// checks 0, 1, 2 and 3, then fires at 4, about four seconds in; with 2.5 it fires at 3.
        /// The loop quits quietly if IsRunTimeout goes false or TimeoutThread points to another
        /// thread.
        /// </summary>
        private void _cardThread_TimeOutEvent(object timeout)
        {
            double totalTimeCount = 0.0;
            double timeOut = (double)timeout;

            while (this.IsRunTimeout && this.TimeoutThread == System.Threading.Thread.CurrentThread)
            {
                if (totalTimeCount > timeOut)
                {
                    this.StopReadCard();

                    if (this.onCardReadTimedOut != null)
                        this.onCardReadTimedOut();

                    return;
                }
                totalTimeCount++;
                System.Threading.Thread.Sleep(1000);
            }
        }

        public void RequestManualRequest(bool recStart)
        {
            this.CheckLockState();

            CONTROL_DATA indata = new CONTROL_DATA();
            indata.recogStart = recStart;
            indata.result = false;
            indata.cameraInitPos = 0;

            int retVal = UMXPrevLib.umxc_setControl(PrevHandle, IPAddress, LockUID, indata);
            this._lockingConnection.HandleException(retVal);
        }

        /// <summary>
        /// uuid goes into a 33-byte field, and name, wavPath and msg into 129-byte fields. lastName
        /// is filled only for a non-empty name, and recogStart keeps its default.
        /// </summary>
        public void SendAuthResult(string uuid, string name, bool result, string wavPath, string msg)
        {
            this.CheckLockState();

            CONTROL_DATA indata = new CONTROL_DATA();
            indata.uuid = CALTANORConverter.GetBytes(uuid, 33);
            indata.result = result;
            indata.cameraInitPos = 0;
            indata.wavPath = CALTANORConverter.GetBytes(wavPath, 129);
            indata.customText = CALTANORConverter.GetBytes(msg, 129);

            if (string.IsNullOrEmpty(name) == false)
                indata.lastName = CALTANORConverter.GetBytes(name, 129);

            int retVal = UMXPrevLib.umxc_setControl(PrevHandle, IPAddress, LockUID, indata);
            this._lockingConnection.HandleException(retVal);
        }

        public void ClearAPBStatusAll()
        {
            this.CheckLockState();

            int retVal = UMXPrevLib.umxc_clearAPBStatusAll(PrevHandle, IPAddress, LockUID);
            this._lockingConnection.HandleException(retVal);
        }

        public void ClearAPBStatus(string uuid)
        {
            this.CheckLockState();

            int retVal = UMXPrevLib.umxc_clearAPBStatus(PrevHandle, IPAddress, LockUID, uuid);
            this._lockingConnection.HandleException(retVal);
        }

        public void SetManualOperation(int operation)
        {
            this.CheckLockState();
            int retVal = UMXPrevLib.umxc_setManualOperation(PrevHandle, IPAddress, LockUID, operation);
            this._lockingConnection.HandleException(retVal);
        }

        public int GetManualOperationStatus()
        {
            this.CheckLockState();
            var operation = new MANUAL_OPERATION_DATA();
            int retVal = UMXPrevLib.umxc_getManualOperation(PrevHandle, IPAddress, LockUID, ref operation);
            this._lockingConnection.HandleException(retVal);
            return operation.operationStatus;
        }

        /// <summary>
        /// The watchdog is cleared before the event so it stops at its next check; the device
        /// reader itself is not stopped with umxc_stopCard here.
        /// </summary>
        public void ReceivedCardData(CARD_DATA cardData)
        {
            if (this.TimeoutThread != null)
            {
                this.IsRunTimeout = false;
                this.TimeoutThread = null;
            }

            if (this.onCardReadCompleted != null)
                this.onCardReadCompleted(cardData.cardData);
        }

        /// <summary>
        /// This call and ManualRecogNCaptureStop skip CheckLockState, unlike the other device calls
        /// here.
        /// </summary>
        public void ManualRecogNCaptureStart()
        {
            int retVal = UMXPrevLib.umxc_manualRecogNCaptureStart(PrevHandle, IPAddress, LockUID);
            this._lockingConnection.HandleException(retVal);
        }

        public void ManualRecogNCaptureStop()
        {
            int retVal = UMXPrevLib.umxc_manualRecogNCaptureStop(PrevHandle, IPAddress, LockUID);
            this._lockingConnection.HandleException(retVal);
        }
    }
}
