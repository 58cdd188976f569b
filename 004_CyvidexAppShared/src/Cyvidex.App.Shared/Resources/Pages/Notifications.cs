/*
 * Empty sealed type with no members, only a public parameterless constructor.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using System.Resources;

namespace Cyvidex.App.Shared.Resources.Pages
{
    public sealed class Notifications
    {
        public Notifications() { }
    }
}
