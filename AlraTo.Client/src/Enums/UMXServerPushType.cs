using System;

namespace AlraTo.Client.Enums
{
    // 획득 과정에서 서버로 맵핑 및 배치를 수행시키는 Push Type
    public enum UMXServerPushType
    {
        IDENTIFY_IMAGE = 1,
        
        IDENTIFY_FEATURE = 2,
        
        IDENTIFY_MAX = 3
    }
}
