// Stand-in for QuickBooks' QBPrefs COM class: src/ creates it and calls none of its members.
namespace Interop.QBPrefs
{
    public partial class Preferences
    {
    }
}
