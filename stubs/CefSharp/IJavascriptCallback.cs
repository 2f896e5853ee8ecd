// Stand-in for the browser host (CefSharp): a JavaScript function handed to a JS object's method.
namespace CefSharp
{
    using System.Threading.Tasks;

    public partial interface IJavascriptCallback
    {
        bool CanExecute { get; }

        Task ExecuteAsync(params object[] parms);
    }
}
