/*
 * Error codes with explicit values: 100 for a native method error and 101 for a grant-creation
 * error.
 */
namespace QuickBooks.AppShell.Plugins.Common
{
    public enum BusinessLogicErrorCode
    {
        NativeMethodError = 100,
        CreateGrantError = 101,
    }
}
