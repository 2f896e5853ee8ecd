// Stand-in for QuickBooks' managed utilities: the string helpers the plug-ins call.
namespace ManagedCommon.Utils
{
    public static partial class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
