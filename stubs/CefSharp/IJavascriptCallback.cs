// Stand-in for CefSharp (the browser of the AppShell host; not served): a JavaScript function handed to .NET.
namespace CefSharp
{
    using System.Threading.Tasks;

    public partial interface IJavascriptCallback
    {
        bool CanExecute { get; }
        Task ExecuteAsync(params object[] parms);
    }
}
