/*
 * Tests of data helpers: decoding a CompressedTexture in SD and HD, an Encryptor round trip over
 * files and bytes, and ZipUtil compression both at once and through a coroutine stepped frame by
 * frame.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void CompressedTextureDecodesItsDownsampledImageInSD()
    {
        var source = new Texture2D(3, 2);
        Color32[] pixels = { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255), new Color32(9, 99, 199, 255), new Color32(0, 0, 0, 0), new Color32(255, 255, 255, 128) };
        source.SetPixels32(pixels);
        var asset = ScriptableObject.CreateInstance<CompressedTexture>();
        // The JSON fills the asset's serialized fields: a nominal size of 6 by 4, clamp wrap,
        // point filter, and a 3 by 2 PNG as the downsampled image.
        JsonUtility.FromJsonOverwrite("{\"_name\":\"paint\",\"_width\":6,\"_height\":4,\"_wrapMode\":1,\"_filterMode\":0,\"_downsampledImage\":\"" + Convert.ToBase64String(source.EncodeToPNG()) + "\"}", asset);

        // IsSD is static; it is set only around the read so later tests see the HD path.
        CompressedTexture.IsSD = true;
        var texture = (Texture2D)asset.texture;
        CompressedTexture.IsSD = false;

        Assert.Equal("paint", texture.name);
        // SD gives the 3 pixel wide downsampled image, not the nominal 6.
        Assert.Equal(3, texture.width);
        Assert.Equal(TextureWrapMode.Clamp, texture.wrapMode);
        Assert.Equal(FilterMode.Point, texture.filterMode);
        // Pixels survive the PNG round trip exactly, alpha 0 and 128 included.
        Assert.Equal(pixels, texture.GetPixels().Select(c => (Color32)c).ToArray());
        // A second read returns the same cached texture.
        Assert.Same(texture, asset.texture);
        // A texture that is gone (an unused-assets sweep) is decoded again on the next read.
        UnityEngine.Object.DestroyImmediate(texture);
        CompressedTexture.IsSD = true;
        texture = (Texture2D)asset.texture;
        CompressedTexture.IsSD = false;
        Assert.Equal(pixels, texture.GetPixels().Select(c => (Color32)c).ToArray());
        // Unload reports success and destroys the texture.
        Assert.True(CompressedTexture.Unload(texture));
        Assert.False(texture);
    }

    [Fact]
    public void CompressedTextureBuildsAnHDRenderTextureOfItsSize()
    {
        var asset = ScriptableObject.CreateInstance<CompressedTexture>();
        JsonUtility.FromJsonOverwrite("{\"_name\":\"hd\",\"_width\":6,\"_height\":4,\"_downsampledImage\":\"" + Convert.ToBase64String(new Texture2D(3, 2).EncodeToPNG()) + "\"}", asset);
        // With IsSD false the same kind of asset gives a RenderTexture at the full nominal 6 by 4.
        var texture = (RenderTexture)asset.texture;
        Assert.Equal(6, texture.width);
        Assert.Equal(4, texture.height);
        // CleanUp destroys the render texture.
        asset.CleanUp();
        Assert.False(texture);
    }

    [Fact]
    public void EncryptorDecryptsWhatItEncrypted()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        // 1000 bytes of i times 7, wrapping at 256.
        byte[] data = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
        File.WriteAllBytes(Path.Combine(dir, "plain"), data);

        Encryptor.EncryptFile(Path.Combine(dir, "plain"), Path.Combine(dir, "crypt"));
        byte[] crypt = File.ReadAllBytes(Path.Combine(dir, "crypt"));
        // Only the first 1000 bytes are compared, since the encrypted file may be longer.
        Assert.NotEqual(data, crypt.Take(1000).ToArray());
        Assert.Equal(data, Encryptor.DecryptBytes(crypt));
        Assert.Equal(data, Encryptor.DecryptFileToMemory(Path.Combine(dir, "crypt")));
        Encryptor.DecryptFile(Path.Combine(dir, "crypt"), Path.Combine(dir, "back"));
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "back")));
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// An empty behaviour, only there to host the coroutine.
    /// </summary>
    class Runner : MonoBehaviour
    {
    }

    [Fact]
    public void ZipUtilRestoresWhatItCompressed()
    {
        byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)(i % 10)).ToArray();
        byte[] zipped = ZipUtil.Zip(data);
        // 5000 bytes repeating 0 to 9 must shrink below 500.
        Assert.True(zipped.Length < data.Length / 10);
        Assert.Equal(data, ZipUtil.UnZip(zipped));

        byte[] restored = null;
        var runner = new GameObject("zip").AddComponent<Runner>();
        runner.StartCoroutine(ZipUtil.UnZipAsync(zipped, bytes => restored = bytes));
        // Up to 100 frames, each after 10 ms, for the callback to deliver the bytes.
        for (int i = 0; i < 100 && restored == null; i++)
        {
            System.Threading.Thread.Sleep(10);
            Frames.Step();
        }
        Assert.Equal(data, restored);
        UnityEngine.Object.DestroyImmediate(runner.gameObject);
    }
}
