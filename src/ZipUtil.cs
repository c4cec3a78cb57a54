/*
 * Compresses and decompresses byte arrays as zlib data in memory. The async variants queue the
 * work on the thread pool and yield at each end of frame until the worker clears loading.
 * onComplete therefore runs on the worker thread, before the coroutine ends.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Ionic.Zlib;
using UnityEngine;

public class ZipUtil {
    public static byte[] Zip(byte[] bytes) {
        using (var msi = new MemoryStream()) {
            // Disposing the compressor before ToArray flushes its last block into msi; ToArray
            // still works on a closed MemoryStream.
            using (var gs = new ZlibStream(msi, CompressionMode.Compress, CompressionLevel.Default)) {
                gs.Write(bytes, 0, bytes.Length); 
            }
            return msi.ToArray();
        } 
    }

    public static byte[] UnZip(byte[] bytes) {
        using (var msi = new MemoryStream()) {
            // In decompress mode, writing compressed bytes sends the inflated data into msi.
            using (var gs = new ZlibStream(msi, CompressionMode.Decompress, CompressionLevel.Default)) {
                gs.Write(bytes, 0, bytes.Length);  
            }
            return msi.ToArray();
        }
    }

    public static IEnumerator ZipAsync(byte[] bytes, Action<byte[]> onComplete) {
        var loading = true;
        ThreadPool.QueueUserWorkItem(callBack =>
        {
            var zippedBytes = Zip(bytes);
            if (onComplete != null) 
                onComplete(zippedBytes);
            loading = false;
        });
        while (loading) {
            yield return new WaitForEndOfFrame();
        }
    }

    public static IEnumerator UnZipAsync(byte[] bytes, Action<byte[]> onComplete) {
        var loading = true;
        ThreadPool.QueueUserWorkItem(callBack =>
        {
            var unzippedBytes = UnZip(bytes);
            if (onComplete != null) 
                onComplete(unzippedBytes);
            loading = false;
        });
        while (loading) {
            yield return new WaitForEndOfFrame();
        }
    }
}
