/// <summary>
/// Called with no arguments when the run's active abilities go off; AdditionalPossibilities.deActivate
/// holds the handlers of the abilities that are on (multicast).
/// </summary>
public delegate void DeActivate();
