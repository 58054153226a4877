using System;

/// <summary>
/// SaveBundle 이 저장/불러오기 함수를 넘겨주는 저장 데이터
/// </summary>
public interface IBundle
{
    void RegisterEvent(Action save, Action load);
}
