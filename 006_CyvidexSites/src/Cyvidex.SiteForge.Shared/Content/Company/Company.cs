using Cyvidex.SiteForge.Shared.Content.Course;
using Cyvidex.SiteForge.Shared.Content.Team;

namespace Cyvidex.SiteForge.Shared.Content.Company;

/// <summary>
/// Top-level data container for all site content.
/// </summary>
public class Company
{
    /// <summary>
    /// Gets or sets the unique identifier for the company instance.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    
    /// <summary>
    /// Gets or sets the collection of opening hours for the company.
    /// This property represents the days and times the company is open for 
    /// operation, defined in the <see cref="OpeningHours"/> model.
    /// </summary>
    public IEnumerable<OpeningHours> OpeningHours { get; set; } = null!;
    
    /// <summary>
    /// Gets or sets the general information about the company.
    /// Includes data such as name, description, banner image, and other general properties.
    /// </summary>
    public General General { get; set; } = null!;
    
    /// <summary>
    /// Gets or sets the collection of courses offered by the company.
    /// </summary>
    public IEnumerable<Course.Course> Courses { get; set; } = Array.Empty<Course.Course>();
    
    /// <summary>
    /// Gets or sets the contact information of the company.
    /// </summary>
    public Contact Contact { get; set; } = null!;
    
    /// <summary>
    /// Gets or sets the collection of features offered by the company. These features
    /// can represent services, highlights, or attributes that describe what the company
    /// provides to its customers.
    /// </summary>
    public IEnumerable<Feature> Features { get; set; } = Array.Empty<Feature>();
    
    /// <summary>
    /// Gets or sets the collection of service offers provided by the company.
    /// </summary>
    public IEnumerable<ServiceOffer> Services { get; set; } = Array.Empty<ServiceOffer>();
    
    /// <summary>
    /// Gets or sets the collection of testimonials provided by the company.
    /// </summary>
    public IEnumerable<Testimonial> Testimonials { get; set; } = null!;
    
    /// <summary>
    /// Gets or sets the collection of team members associated with the company.
    /// Each team member represents an individual in the organization, including information
    /// such as their role, name, and additional related details.
    /// </summary>
    public IEnumerable<TeamMember> TeamMembers { get; set; } = Array.Empty<TeamMember>();
    
    /// <summary>
    /// Gets or sets the collection of partners associated with the company.
    /// </summary>
    /// <remarks>
    /// Each partner represents an external individual or organization collaborating with the company.
    /// </remarks>
    public IEnumerable<Partner> Partners { get; set; } = null!;
}
