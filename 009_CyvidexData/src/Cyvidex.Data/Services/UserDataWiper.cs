using Microsoft.EntityFrameworkCore;
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;
using Cyvidex.Domain.Requests;

namespace Cyvidex.Data.Services;

/// <summary>
/// Wipes the data linked to a user across the user-linked tables and reports row counts per table.
/// </summary>
public sealed class UserDataWiper : IUserDataWiper
{
    private readonly TimeProvider clock;
    private const string TombstoneEmailDomain = "@cyvidex.local";

    public UserDataWiper(TimeProvider clock) => this.clock = clock;
}
