/*
 * Immutable records describe a website's editable content as a tree: the site holds its pages and
 * team members, and each page holds its blocks. Block content is kept as raw JSON, so each block
 * type can have its own shape.
 */
using System.Text.Json;

namespace Cyvidex.Sites.Content;

/// <summary>
/// Read-only projection of a website's full editable content tree for the admin UI.
/// </summary>
public record SiteEditorDto(
    Guid WebsiteId,
    string Slug,
    string TemplateKey,
    string? DefaultMetaTitle,
    string? DefaultMetaDescription,
    bool IsPublished,
    bool CheckoutEnabled,
    IReadOnlyList<EditorPageDto> Pages,
    IReadOnlyList<EditorTeamMemberDto> Team);

public record EditorPageDto(
    Guid Id,
    string Key,
    string Route,
    int Order,
    string? Title,
    string? MetaDescription,
    bool IsEnabled,
    IReadOnlyList<EditorBlockDto> Blocks);

/// <summary>
/// Content is a nullable JsonElement, so a block may carry no content at all.
/// </summary>
public record EditorBlockDto(
    Guid Id,
    string Type,
    int Order,
    bool IsEnabled,
    JsonElement? Content);

/// <summary>
/// ImageMediaId is nullable, so a member may have no image.
/// </summary>
public record EditorTeamMemberDto(
    Guid Id,
    string Name,
    string? LastName,
    string? Position,
    string? ShortDescription,
    Guid? ImageMediaId,
    bool Expert,
    int Order);
