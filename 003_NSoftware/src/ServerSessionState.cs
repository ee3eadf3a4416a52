/// <summary>
/// Session lifecycle states numbered 0 to 4: Initial, Connecting, Connected, Closing, Closed.
/// </summary>
internal class ServerSessionState {
    public const int Initial = 0;
    public const int Connecting = 1;
    public const int Connected = 2;
    public const int Closing = 3;
    public const int Closed = 4;
}
