/// <summary>
/// Holds one queued achievement banner's text, star reward and ready flag.
/// </summary>
public class BannerToShow
{
    public string text;
    public string reward;
    public bool readyToShow;

    public BannerToShow()
    {
    }
}
