/// <summary>
/// Enum with two activation kinds, Amount and Event; it attaches no behavior.
/// </summary>
public enum ActivationType {
    Amount,
    Event
}
