namespace Cyvidex.App.Shared;

public partial class Routes { }
