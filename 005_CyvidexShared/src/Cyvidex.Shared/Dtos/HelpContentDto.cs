/*
 * Immutable record holding one help entry, its markdown body, sort position and fallback-language
 * flag.
 */
using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record HelpContentDto(
    Guid Id,
    HelpContentKind Kind,
    HelpCategory Category,
    string Slug,
    string Title,
    string BodyMarkdown,
    bool IsFallbackLanguage,
    int SortOrder);
