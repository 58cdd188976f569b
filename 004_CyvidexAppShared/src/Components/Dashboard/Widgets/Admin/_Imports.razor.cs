global using Microsoft.AspNetCore.Components;
global using Microsoft.Extensions.Logging;
