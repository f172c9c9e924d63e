using System;

// 강제 업데이트 로딩바 정보
public class PatchStatus
{
    public float Progress;
    public string Description;
}
