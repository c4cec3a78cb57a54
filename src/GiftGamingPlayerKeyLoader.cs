/*
 * Wraps a giftgaming player key request as an enumerator that a coroutine can yield on. Each
 * MoveNext returns true while the web request is pending; once it completes, the error and
 * response text are copied into Error and PlayerKey and iteration ends. Dispose releases the
 * underlying request.
 */
using System.Collections;
using UnityEngine;

public class GiftGamingPlayerKeyLoader : IEnumerator, System.IDisposable
{
    private WWW _www;

    public GiftGamingPlayerKeyLoader(string apiKey)
    {
        var url = string.Format("http://api.giftgaming.com/playerkey?apikey={0}", apiKey);
        _www = new WWW(url);
    }

    public string Error { get; private set; }
    public string PlayerKey { get; private set; }

    public object Current { get; set; }

    public bool MoveNext()
    {
        // Returning true makes the coroutine check again on a later frame.
        if (!_www.isDone)
        {
            return true;
        }

        Error = _www.error;
        PlayerKey = _www.text;

        return false;
    }

    public void Reset()
    {
    }

    public void Dispose()
    {
        _www.Dispose();
    }
}
