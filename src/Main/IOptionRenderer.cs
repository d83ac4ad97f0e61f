/*
 * The contract AvgStoryTeller uses to give each option view its OptionData before waiting for a
 * choice.
 */
namespace DRATEREX.Avg
{
    public interface IOptionRenderer
    {
        void SetData(OptionData data);
    }
}
