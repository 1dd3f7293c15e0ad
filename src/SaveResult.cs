/*
 * Four result values, explicitly numbered 0 to 3 so each keeps its integer value.
 */
namespace ACME
{
    public enum SaveResult
    {
        Yes = 0,
        No = 1,
        Cancel = 2,
        Error = 3,
    }
}
