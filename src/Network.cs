/// <summary>
/// Ad placements: AdsManager is asked for a video ad at one of these places.
/// </summary>
public class Network
{
    public enum Place
    {
        MagicBox,
        Revival
    }
}
