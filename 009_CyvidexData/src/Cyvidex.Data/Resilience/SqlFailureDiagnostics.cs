using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Cyvidex.Data.Resilience;

/// <summary>
/// Walks exception chains through their inner exceptions to extract SQL
/// diagnostic numbers.
/// </summary>
public static class SqlFailureDiagnostics
{
    /// <summary>
    /// Returns the first SQL numeric error and whether the retry-limit wrapper was encountered.
    /// </summary>
    public static (int? SqlErrorNumber, bool RetryLimitExceeded) Describe(Exception exception)
    {
        int? sql = null;
        var retryLimit = false;
        Exception? x = exception;
        while (x is not null)
        {
            if (x is RetryLimitExceededException)
            {
                retryLimit = true;
            }
            // Only the outermost SqlException's number is kept, while the walk continues so a
            // retry-limit wrapper is flagged at any depth.
            if (sql is null && x is Microsoft.Data.SqlClient.SqlException se)
            {
                sql = se.Number;
            }
            x = x.InnerException;
        }

        // A chain with neither type yields (null, false).
        return (sql, retryLimit);
    }
}
