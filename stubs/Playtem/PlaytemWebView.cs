// Stand-in for the Playtem SDK's web view: a UniWebView that shows nothing, so no advert is ever clicked.
public class PlaytemWebView : UniWebView
{
    public delegate void AdClickedDelegate(UniWebView webView, UniWebViewMessage message);

    public event AdClickedDelegate OnAdClicked;
}
