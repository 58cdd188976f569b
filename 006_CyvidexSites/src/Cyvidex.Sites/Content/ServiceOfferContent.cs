/*
 * Record for a service offer block with an integer Id defaulting to 0.
 */
namespace Cyvidex.Sites.Content;

public record ServiceOfferContent(int Id = 0, string Name = "", string Description = "", string Image = "");
