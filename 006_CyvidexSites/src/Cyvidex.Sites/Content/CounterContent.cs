/*
 * Record for a counter block: a number, its label and an icon string, all defaulted.
 */
namespace Cyvidex.Sites.Content;

public record CounterContent(int Count = 0, string Label = "", string Icon = "");
