// Stands in for the program's hidden-string table, which the code calls by number where a string was hidden
// when the program was built. It decodes nothing: every number gives an empty string.
namespace wwycopm88pZQOpZQvP
{
    public static class HATvAinK0qiHRVvEg0
    {
        public static string ALtx5dPCMI(int id)
        {
            return string.Empty;
        }
    }
}
