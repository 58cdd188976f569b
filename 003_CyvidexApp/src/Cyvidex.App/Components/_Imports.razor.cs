/*
 * Declares an empty class whose protected Execute method does nothing.
 */
namespace Cyvidex.App.Components
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
