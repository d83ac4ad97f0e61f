/*
 * Carries the start-page and chapter choices from one flow step to the next.
 */
namespace DRATEREX.Avg
{
    public class FlowCtrl
    {
        public string startPageData = null;
        public string chapterName = null;
    }
}
