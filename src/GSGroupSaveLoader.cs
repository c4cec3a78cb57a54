/*
 * Downloads the player's save from the save service as an IEnumerator that a coroutine can yield
 * on. The constructor starts Load at once through CoroutineStarter. MoveNext returns true until
 * Load sets IsDone, so a caller that yields this object resumes only after the load ends. A failed
 * pull sets Error. A missing or empty payload ends with Error empty and save null. Any other
 * payload is unzipped and deserialised into save.
 */
using System.Collections;
using GSGroupSdk;

public class GSGroupSaveLoader : IEnumerator
{
    private bool _isDone;
    public string Error;
    public NetworkModel.GoogleSave save;

    public GSGroupSaveLoader()
    {
        CoroutineStarter.StartCoroutine(Load());
    }

    public bool IsDone
    {
        get { return _isDone; }
        private set { _isDone = value; }
    }

    private IEnumerator Load()
    {
        var zippedSave = null as byte[];
        yield return JcSaveServiceWorker.PullSaveData(JcLoginServiceWorker.GetAccessToken(), (response) =>
        {
            if (response.Result == com.selsario.services.SaveServiceResult.Success)
            {
                if (response.SaveData != null && response.SaveData.Length > 0)
                {
                    zippedSave = response.SaveData;
                }
                else
                {
                    zippedSave = null;
                }
            }
            else
            {
                Error = "GSGroupSaveLoader error: " + response.Result;
            }
        });

        // Stops before unzipping when the pull reported a failure.
        if (!string.IsNullOrEmpty(Error))
        {
            IsDone = true;
            yield break;
        }

        if (zippedSave != null && zippedSave.Length > 0)
        {
            yield return ZipUtil.UnZipAsync(zippedSave, (result) =>
            {
                save = Thrift.Transport.TMemoryBuffer.DeSerialize<NetworkModel.GoogleSave>(result);
            });
        }

        IsDone = true;
    }

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        return !IsDone;
    }

    public void Reset()
    {

    }
}
