/*
 * Declares one callback that updates the dynamic lists chosen by list name.
 */
namespace BelneLia.BatchPlus.Operations.DynamicListManager
{
    public interface IDynamicListManagerUpdate
    {
        void UpdateDynamicLists(string sListName);
    }
}
