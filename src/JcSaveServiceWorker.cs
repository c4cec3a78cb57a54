/*
 * Wraps the save-service calls as Unity coroutines. Each method ensures the manager is
 * initialized, runs the blocking call on a thread-pool thread, and yields once per frame until
 * that thread clears the loading flag.
 */
using System;
using System.Collections;
using System.Threading;
using com.selsario.services;

public class JcSaveServiceWorker
{
    /// <summary>
    /// Calling this is optional, since each method calls JcSaveServiceManager.Init itself, which
    /// only fills values that are still unset.
    /// </summary>
    public static void Init()
    {
        JcSaveServiceManager.Init();
    }

    public static IEnumerator PushSaveData(byte[] saveData, string accessToken, Action<SaveServiceResult> onPush)
    {
        bool loading = true;

        JcSaveServiceManager.Init();

        ThreadPool.QueueUserWorkItem(delegate (object threadContext)
        {
            SaveServiceResult result = JcSaveServiceManager.PushSaveData(saveData, accessToken);
            // The callback runs on the thread-pool thread, not in the coroutine, and before
            // loading is cleared, so it completes before the coroutine ends.
            if (onPush != null)
            {
                onPush(result);
            }

            loading = false;
        });

        while (loading)
        {
            yield return null;
        }
    }

    public static IEnumerator PullSaveData(string accessToken, Action<PullSaveResponse> onPull)
    {
        bool loading = true;

        JcSaveServiceManager.Init();

        ThreadPool.QueueUserWorkItem(delegate (object threadContext)
        {
            PullSaveResponse result = JcSaveServiceManager.PullSaveData(accessToken);
            if (onPull != null)
            {
                onPull(result);
            }

            loading = false;
        });

        while (loading)
        {
            yield return null;
        }
    }

    public static IEnumerator GetMD5lastSave(string accessToken, Action<GetMD5Response> onComplete)
    {
        bool loading = true;

        JcSaveServiceManager.Init();

        ThreadPool.QueueUserWorkItem(delegate (object threadContext)
        {
            GetMD5Response result = JcSaveServiceManager.GetMD5lastSave(accessToken);
            if (onComplete != null)
            {
                onComplete(result);
            }

            loading = false;
        });

        while (loading)
        {
            yield return null;
        }
    }
}
