/*
 * Carries the status a caller asks a site-form submission to move to.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record UpdateSubmissionStatusRequest(SiteFormSubmissionStatus Status);
