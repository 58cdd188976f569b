/*
 * Exercises three shared helpers by their observable results. The medication-plan barcode parser
 * turns an XML payload into a header, sectioned entries, warnings and a checksum. The site edit
 * token is created with a key, site, user and expiry, then validated against each of those. The
 * paging request and result records clamp their inputs and derive skip, page count and has-more
 * values. Each test runs the valid case first and then the inputs that must be rejected.
 */
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Bmp;
using Cyvidex.Shared.Dtos;
using Cyvidex.Shared.Sites;

namespace Cyvidex.Tests;

public class SharedTests
{
    [Fact]
    public void Bmp_payload_parses_into_sectioned_entries()
    {
        // Three sections cover the cases checked below. The first section has a drug name and
        // dose. The second has no PZN but carries an instruction. The third has only a PZN
        // attribute and no child element.
        const string payload = """
            <MP v="026" l="de-DE"><P g="Max" f="Muster"/><A n="Dr. Hausarzt" t="2024-05-01T10:00:00Z"/>
              <S t="Dauermedikation"><M p="01234567" f="TAB" m="1" d="0" v="1" e="St"><W w="Metoprolol" s="47,5 mg"/></M></S>
              <S t="Bedarfsmedikation"><M f="TRO" t="bei Schmerzen" i="max. 4x tgl."><W w="Metamizol"/></M></S>
              <S t="Temporär"><M p="7654321"/></S>
            </MP>
            """;
        var parsed = BmpUkfParser.Parse(payload);

        Assert.True(parsed.Success);
        Assert.Equal("Dr. Hausarzt", parsed.Header!.IssuingPractitionerName);
        Assert.Equal(new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.Zero), parsed.Header.IssuedAt);
        // The section titled "Dauermedikation" is expected to map to Unspecified, while the other
        // two titles map to their own enum values.
        Assert.Equal([BmpSection.Unspecified, BmpSection.Bedarf, BmpSection.Temporaer], parsed.Entries.Select(e => e.Section));
        var first = parsed.Entries[0];
        // The form code TAB is expected to come back as the label "Tablette", and the morning dose
        // is taken from the m attribute.
        Assert.Equal(("Metoprolol", "47,5 mg", "Tablette", "1", "01234567"), (first.TradeName, first.StrengthText, first.FormLabel, first.DosageMorning, first.Pzn));
        // The hint is the section title in brackets followed by the i attribute; the t attribute
        // does not appear in it.
        Assert.Equal("[Bedarfsmedikation] max. 4x tgl.", parsed.Entries[1].Hinweis);
        // With no name element, the trade name falls back to the prefix "PZN " followed by the p
        // attribute.
        Assert.Equal("PZN 7654321", parsed.Entries[2].TradeName);
        Assert.Equal(64, parsed.Checksum.Length);

        // A well-formed document with a different root fails, just as text that is not XML fails.
        Assert.False(BmpUkfParser.Parse("<html/>").Success);
        Assert.False(BmpUkfParser.Parse("not xml").Success);
        Assert.Contains("Empty barcode payload.", BmpUkfParser.Parse("").Warnings);
        // An entry placed directly under the root, outside any section, is still parsed and gets
        // the Unspecified section.
        Assert.Equal(BmpSection.Unspecified, BmpUkfParser.Parse("<MP><M><W w=\"X\"/></M></MP>").Entries.Single().Section);
    }

    [Fact]
    public void Site_edit_token_validates_only_for_its_site_before_expiry_and_unaltered()
    {
        var site = Guid.NewGuid();
        var user = Guid.NewGuid();
        var now = new DateTimeOffset(2026, 1, 1, 12, 0, 0, TimeSpan.Zero);
        var token = SiteEditToken.Create("secret", site, user, now.AddMinutes(10));

        Assert.True(SiteEditToken.TryValidate("secret", token, site, now, out var who, out var failure));
        Assert.Equal((user, SiteEditTokenFailure.Valid), (who, failure));

        // Expiry is ten minutes after now, so checking at eleven minutes must report Expired.
        Assert.False(SiteEditToken.TryValidate("secret", token, site, now.AddMinutes(11), out _, out failure));
        Assert.Equal(SiteEditTokenFailure.Expired, failure);
        Assert.False(SiteEditToken.TryValidate("secret", token, Guid.NewGuid(), now, out _, out failure));
        Assert.Equal(SiteEditTokenFailure.WrongWebsite, failure);
        Assert.False(SiteEditToken.TryValidate("other-key", token, site, now, out _, out failure));
        Assert.Equal(SiteEditTokenFailure.BadSignature, failure);
        // The user id must appear in the token as 32 hex digits, otherwise Replace would leave the
        // token unchanged and it would still validate.
        var tampered = token.Replace(user.ToString("N"), Guid.NewGuid().ToString("N"));
        Assert.False(SiteEditToken.TryValidate("secret", tampered, site, now, out who, out failure));
        // A failed check must hand back Guid.Empty, not the user id that was altered.
        Assert.Equal((Guid.Empty, SiteEditTokenFailure.BadSignature), (who, failure));
        // Replacing the last three characters with characters that cannot be decoded yields
        // Malformed rather than BadSignature.
        Assert.False(SiteEditToken.TryValidate("secret", token[..^3] + "!!!", site, now, out _, out failure));
        Assert.Equal(SiteEditTokenFailure.Malformed, failure);
        Assert.False(SiteEditToken.TryValidate("secret", "v1.a.b", site, now, out _, out failure));
        Assert.Equal(SiteEditTokenFailure.Malformed, failure);
    }

    [Fact]
    public void Paging_normalises_requests_and_counts_pages()
    {
        // Page -3 is raised to 0, size 5000 is capped at MaxPageSize, Search is trimmed and a
        // whitespace-only SortBy becomes null.
        var request = new PagedRequest(Page: -3, PageSize: 5000, Search: "  ada ", SortBy: " ").Normalised();
        Assert.Equal((0, PagedRequest.MaxPageSize, "ada", null), (request.Page, request.PageSize, request.Search, request.SortBy));
        // Pages count from zero, so Skip is Page times PageSize: 2 × 25 = 50.
        Assert.Equal(50, new PagedRequest(Page: 2, PageSize: 25).Skip);
        Assert.Equal(PagedRequest.DefaultPageSize, new PagedRequest(PageSize: 0).Normalised().PageSize);

        var result = new PagedResult<int>([1, 2], Page: 1, PageSize: 2, TotalCount: 5);
        // Five items at two per page need ceil(5/2) = 3 pages, so zero-based page 1 still has a
        // page after it.
        Assert.Equal((3, true), (result.TotalPages, result.HasMore));
        Assert.False((result with { Page = 2 }).HasMore);
        // An empty result still reports one page.
        Assert.Equal(1, PagedResult<int>.Empty().TotalPages);
    }
}
