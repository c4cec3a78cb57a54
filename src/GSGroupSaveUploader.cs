/*
 * Serialises a save, zips it and pushes it to the save service, as an IEnumerator that finishes
 * when the work is done. The constructor starts Upload at once through CoroutineStarter, and
 * MoveNext returns true until IsDone is set. An empty zip result or a push result other than
 * Success sets Error. SubmitedMD5Cache is static and holds the Base64 MD5 of the last zipped
 * payload. GSGoupSocial copies it only when Error is empty.
 */
using System.Collections;
using GSGroupSdk;

public class GSGroupSaveUploader : IEnumerator
{
    private bool _isDone;
    public string Error;

    public static string SubmitedMD5Cache;

    public NetworkModel.GoogleSave GoogleSave;

    public GSGroupSaveUploader(NetworkModel.GoogleSave googleSave)
    {
        GoogleSave = googleSave;
        CoroutineStarter.StartCoroutine(Upload());
    }

    public bool IsDone
    {
        get
        {
            return _isDone;
        }
        private set
        {
            _isDone = value;
        }
    }
    private IEnumerator Upload()
    {
        var data = Thrift.Transport.TMemoryBuffer.Serialize(GoogleSave);
        var zippedData = null as byte[];
        yield return ZipUtil.ZipAsync(data, (bytes) =>
        {
            zippedData = bytes;
        });

        if (zippedData == null || zippedData.Length == 0)
        {
            Error = "some error";
        }
        else
        {
            yield return JcSaveServiceWorker.PushSaveData(zippedData, JcLoginServiceWorker.GetAccessToken(), (result) =>
            {
                if (result == com.selsario.services.SaveServiceResult.Success)
                {

                }
                else
                {
                    Error = "some error";
                }
            });
        }

        // Runs after the push whatever its result, so the cache always holds the latest attempt's
        // hash.
        SubmitedMD5Cache = MD5Util.GetMD5InBase64(zippedData);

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
