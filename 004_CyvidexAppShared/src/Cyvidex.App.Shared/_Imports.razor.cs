namespace Cyvidex.App.Shared;

public partial class _Imports { }
