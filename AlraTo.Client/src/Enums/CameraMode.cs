/*
 * Camera modes numbered from 0; Both follows Unknown, so it is 4.
 */
namespace AlraTo.Client.Enums
{
    public enum CameraMode
    {
        Recog = 0,
        Slave,
        Menu,
        Unknown,
        Both,
    }
}
