/// <summary>
/// Called with no arguments when the run's abilities come on; AdditionalPossibilities.activate
/// holds every ability's handler (multicast).
/// </summary>
public delegate void Activate();
