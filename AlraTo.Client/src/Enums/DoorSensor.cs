using System;

namespace AlraTo.Client.Enums
{
    /// <summary>
    /// 리더 내부 도어 센서 구성
    /// </summary>
    public enum DoorSensor
    {
        Exception = 0,
        GPI1_Low = 1,
        GPI1_High = 2,
        GPI2_Low = 3,
        GPI2_High = 4,
        Unknown = 5,
    }
}
