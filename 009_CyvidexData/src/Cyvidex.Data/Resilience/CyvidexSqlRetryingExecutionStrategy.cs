using System.ComponentModel;

using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Cyvidex.Data.Resilience;

/// <summary>
/// SQL Server retrying strategy: adds connect timeout (258, often inside
/// <see cref="RetryLimitExceededException"/>) to EF's built-in transient codes.
/// </summary>
public sealed class CyvidexSqlRetryingExecutionStrategy : SqlServerRetryingExecutionStrategy
{
    /// <summary>
    /// SQL Server connection timeout during session establishment (nested
    /// win32 258 + SqlException 258).
    /// </summary>
    internal const int ConnectTimeoutErrorNumber = 258;

    public CyvidexSqlRetryingExecutionStrategy(ExecutionStrategyDependencies dependencies)
        : base(dependencies)
    {
    }

    protected override bool ShouldRetryOn(Exception exception)
    {
        // Checked before the base decision so a 258 connect timeout is retried even when the
        // built-in transient list would not retry it; every other exception gets the base answer.
        return IsConnectTimeout(exception) || base.ShouldRetryOn(exception);
    }

    /// <summary>
    /// Outer <see cref="SqlException"/> number 258 and nested
    /// <see cref="Win32Exception"/> native code 258 (TDS connect timeout chain).
    /// </summary>
    public static bool IsConnectTimeout(Exception exception)
    {
        if (exception is not Microsoft.Data.SqlClient.SqlException se)
        {
            return false;
        }

        if (se.Number != ConnectTimeoutErrorNumber)
        {
            return false;
        }

        // Both codes must be 258: a SqlException 258 without this Win32Exception inner is not
        // treated as a connect timeout here.
        return se.InnerException is Win32Exception w32
               && w32.NativeErrorCode == ConnectTimeoutErrorNumber;
    }
}
