/// <summary>
/// Grab lifecycle: free, easing toward the holder's pose, settled.
/// </summary>
public enum TakableState {
    NotTaken,
    Taking,
    Taked
}
