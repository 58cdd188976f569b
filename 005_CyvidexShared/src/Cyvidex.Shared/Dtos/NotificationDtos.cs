/*
 * Defines a notification with a string id, a title, a body, a timestamp and a severity kept as
 * text.
 */
namespace Cyvidex.Shared.Dtos;

public record NotificationDto(string Id, string Title, string Body, DateTimeOffset At, string Severity);
