using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <summary>
    /// Drops the <c>IsDeleted</c> condition from the filters of the two
    /// natural-key unique indexes on <c>Comment_Rohlik</c> and
    /// <c>Comment_Srovnej</c>. Soft-deleted rows and live rows then share a
    /// single uniqueness domain on their natural key.
    ///
    /// <para>SQL Server cannot change an index filter in place, so each index
    /// is dropped and recreated. <see cref="Down"/> restores the earlier
    /// filters, which also require <c>[IsDeleted] = 0</c>.</para>
    /// </summary>
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(CyvidexDbContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20260713064951_UnfilterHealthDedupUniqueIndexes")]
    public partial class UnfilterHealthDedupUniqueIndexes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // ---- Drop + recreate UX_Comment_Rohlik_Trim_Url without the IsDeleted arm ----
            migrationBuilder.DropIndex(
                name: "UX_Comment_Rohlik_Trim_Url",
                table: "Comment_Rohlik");

            // Recreating the index as unique with the wider filter fails if a live row and a
            // soft-deleted row already share a non-null Trim and Url, and the migration then
            // stops. Rows with a NULL Trim stay outside the index, so any number of them may share
            // a Url.
            migrationBuilder.CreateIndex(
                name: "UX_Comment_Rohlik_Trim_Url",
                table: "Comment_Rohlik",
                columns: new[] { "Url", "Trim" },
                unique: true,
                filter: "[Trim] IS NOT NULL");

            // ---- Drop + recreate UX_Comment_Srovnej_QType_QSize_QPrice_Url
            //      without the IsDeleted arm ----
            migrationBuilder.DropIndex(
                name: "UX_Comment_Srovnej_QType_QSize_QPrice_Url",
                table: "Comment_Srovnej");

            // Only rows with all four columns non-null are checked. A row with any of them NULL is
            // never compared, even against an exact duplicate.
            migrationBuilder.CreateIndex(
                name: "UX_Comment_Srovnej_QType_QSize_QPrice_Url",
                table: "Comment_Srovnej",
                columns: new[] { "Url", "QType", "QSize", "QPrice" },
                unique: true,
                filter: "[QType] IS NOT NULL AND [QSize] IS NOT NULL AND [QPrice] IS NOT NULL AND [Url] IS NOT NULL");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // ---- Reverse: drop + recreate with the previous filter shape,
            // which only covers rows with IsDeleted = 0.
            migrationBuilder.DropIndex(
                name: "UX_Comment_Rohlik_Trim_Url",
                table: "Comment_Rohlik");

            // This narrower filter covers a subset of the rows the wider index covered, so data
            // that was unique under Up stays unique here.
            migrationBuilder.CreateIndex(
                name: "UX_Comment_Rohlik_Trim_Url",
                table: "Comment_Rohlik",
                columns: new[] { "Url", "Trim" },
                unique: true,
                filter: "[Trim] IS NOT NULL AND [IsDeleted] = 0");

            // The drop must come first because the recreated index reuses the same name.
            migrationBuilder.DropIndex(
                name: "UX_Comment_Srovnej_QType_QSize_QPrice_Url",
                table: "Comment_Srovnej");

            // Column order matches Up, so only the filter differs between the two shapes.
            migrationBuilder.CreateIndex(
                name: "UX_Comment_Srovnej_QType_QSize_QPrice_Url",
                table: "Comment_Srovnej",
                columns: new[] { "Url", "QType", "QSize", "QPrice" },
                unique: true,
                filter: "[QType] IS NOT NULL AND [QSize] IS NOT NULL AND [QPrice] IS NOT NULL AND [Url] IS NOT NULL AND [IsDeleted] = 0");
        }
    }
}
