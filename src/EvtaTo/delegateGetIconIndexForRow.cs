/*
 * Declares a callback that takes a row number and returns that row's icon index.
 */
namespace EvtaTo
{
    public delegate int delegateGetIconIndexForRow(int row);
}
