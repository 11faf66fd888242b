/*
 * Declares the result a closed page passes to its PageResultHandler subscribers.
 */
namespace Gooey
{
    public delegate void PageResultHandler(Page sender, PageResult result);

    public enum PageResult
    {
        None = 0,
        Ok,
        Cancel,
        Yes,
        No,
    }
}
