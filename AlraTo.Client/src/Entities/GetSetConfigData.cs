/*
 * Two plain holders. CameraEyePosition keeps eye centres and an average distance as public fields.
 * DoorStatus types DoorSensor and Relay as enums, while Tamper and RTE stay raw ints.
 */
namespace AlraTo.Client.Entities
{
    public class CameraEyePosition
    {
        public int AvgDistance;
        public int LeftCenterX;
        public int LeftCenterY;
        public int RightCenterX;
        public int RightCenterY;
    }

    public class DoorStatus
    {
        /// <summary>
        /// 0:ｵﾌ,1:ｵﾝ,-1:ｴﾗｰ
        /// </summary>
        public Enums.DoorSensorStatus DoorSensor { get; set; }
        /// <summary>
        /// 0:ｵﾌ,1:ｵﾝ,-1:ｴﾗｰ
        /// </summary>
        public Enums.RelayStatus Relay { get; set; }
        /// <summary>
        /// 0:ｵﾌ,1:ｵﾝ,-1:ｴﾗｰ
        /// </summary>
        public int Tamper { get; set; }
        /// <summary>
        /// 0:ｵﾌ,1:ｵﾝ,-1:ｴﾗｰ
        /// </summary>
        public int RTE { get; set; }
    }
}
