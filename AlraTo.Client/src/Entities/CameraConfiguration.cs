/*
 * Maps Mode to a camera mode by exact, case-sensitive match on "Recog" or "Slave". Any other text,
 * including null, gives Menu.
 */
namespace AlraTo.Client.Entities
{
    public class CameraConfiguration
    {
        public int ID;
        public string SerialNumber;
        public string Mode;
        public bool AudioEnabled;
        public bool Success;
        public string Status;

        public Enums.CameraMode GetCameraMode()
        {
            if (Mode == "Recog")
            {
                return Enums.CameraMode.Recog;
            }
            else if (Mode == "Slave")
            {
                return Enums.CameraMode.Slave;
            }
            return Enums.CameraMode.Menu;

        }
    }
}
