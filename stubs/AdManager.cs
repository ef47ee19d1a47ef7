// Stand-in for the ad service the game calls through AdManager: nothing is shown on screen, each
// request loads at once. isBLD is a gate that the service answers false; only a test's own call sets it.
public class AdManager
{
    public static AdManager Instance = new AdManager();

    bool vungleRequested;

    public bool isBLD { get; set; }
    public bool isInterstitialShown { get; private set; }

    public void showAdBanner() { }

    public void requestAdVungle() => vungleRequested = true;

    public void requestAdInterstitial() { }

    public void showAdInterstitial() => isInterstitialShown = true;

    public bool isAdVungleLoaded() => vungleRequested;
}
