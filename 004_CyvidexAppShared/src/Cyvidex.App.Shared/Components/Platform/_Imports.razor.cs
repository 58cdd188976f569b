namespace Cyvidex.App.Shared.Components.Platform;

public partial class _Imports;
