/*
 * Schedule operation modes with explicit values: Unlock 0, Lock 1, Operation 2.
 */
namespace AlraTo.Client.Entities
{
    public enum Schedule_Operation_Mode         //동작 모드
    {
        Unlock = 0x00,                                  //개방
        Lock = 0x01,                                    //잠금
        Operation = 0x02,                               //운영
    }
}
