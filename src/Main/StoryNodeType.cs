namespace DRATEREX.Avg
{
    /// <summary>
    /// 结点类型
    /// </summary>
    public enum StoryNodeType
    {
        Dialogue,
        Option,
        Jump
    }

    /// <summary>
    /// 背景切换方式
    /// </summary>
    public enum BackgroundCtrl
    {
        FadeIn
    }
}
