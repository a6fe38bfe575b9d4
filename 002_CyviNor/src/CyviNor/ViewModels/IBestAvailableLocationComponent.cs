namespace CyviNor.ViewModels;

/// <summary>
/// Marks the "best available" placeholder locations, which the sorters keep first and which
/// connect to the best server of the whole network.
/// </summary>
public interface IBestAvailableLocationComponent
{
}
