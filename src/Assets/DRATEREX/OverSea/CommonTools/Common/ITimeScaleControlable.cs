namespace DRATEREX.OverSea
{
    /// <summary>
    /// 受TimeController控制时间缩放的对象
    /// </summary>
    public interface ITimeScaleControlable
    {
        void SetTimeScale(float timeScale);
    }
}
