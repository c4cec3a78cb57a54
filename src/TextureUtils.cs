/*
 * Packs textures into power-of-two atlases with a binary-tree packer and reports where each
 * texture landed as 0..1 rectangles. Both generators guess a start size from the largest sides and
 * total area, then call DoPack, which builds a fresh Node tree, inserts textures in list order and
 * copies their pixels. A failed insert raises AtlasPackingException; the generator grows the atlas
 * and retries, at most twice before the exception escapes. Node.border_size is static and shared
 * by every tree, so each generator sets it first, and sorting reorders the caller's list in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TextureUtils {

    // Generates one or several atlases from specified textures
    public static List<Texture2D> GenerateTextureAtlases(List<Texture2D> textures, out List<AtlasInfo> atlasInfo, 
        TextureFormat format, bool sortBySize, int maxAtlasSize = 2048) {
        // Multi-atlas packing uses no gap; the shared value may still hold what
        // GenerateTextureAtlas last set.
        Node.border_size = 0;

        if (textures == null || textures.Count == 0) {
            atlasInfo = null;
            return null;
        }

        // A texture that cannot fit alone in one atlas could never be placed by the loop below.
        textures.ForEach(t => {
            if (t.width > maxAtlasSize || t.height > maxAtlasSize) {
                throw new AtlasSizeOverflowException(string.Format(
                    "Texture {0} has size more than maximum atlas size {3}, {1}x{2}",
                    t.name, t.width, t.height, maxAtlasSize));
            }
        });
        
        var atlases = new List<Texture2D>();

        atlasInfo = new List<AtlasInfo>(textures.Count);
        List<Rect> rects = null;
        if (sortBySize) {
            textures.Sort(new TextureComparer());
        }
        // startIndex..endIndex (inclusive) is the slice of textures that goes into the current
        // atlas; each pass of the outer loop builds one atlas from one slice.
        var startIndex = 0;
        var endIndex = 0;
        var atlasIndex = 0;
        while (startIndex < textures.Count) {
            var commonSize = 0;
            var atlasWidth = 4;
            var atlasHeight = 4;
            int i;
            // Grows a 4x4 start by doubling until it covers each texture's sides and the running
            // total area. Example with max 2048 and 1024x1024 textures: after four the atlas is
            // 2048x2048 holding exactly 4M pixels. The fifth pushes width to 4096, so width is
            // clamped and the slice ends at the fourth. The first texture of a pass always fits,
            // so each slice holds at least one.
            for (i = startIndex; i < textures.Count; i++) {

                commonSize += textures[i].width * textures[i].height;

                while (textures[i].width > atlasWidth) {
                    atlasWidth <<= 1;
                }

                while (textures[i].height > atlasHeight) {
                    atlasHeight <<= 1;
                }

                while (commonSize > atlasWidth * atlasHeight) {
                    ExtendSize(ref atlasWidth, ref atlasHeight, maxAtlasSize, false);
                }

                // Only width is compared with the limit; ExtendSize grows width on ties, so once
                // both sides reach the limit the next step lands on width.
                if (atlasWidth > maxAtlasSize) {
                    atlasWidth = maxAtlasSize;
                    break;
                }

                endIndex = i;
            }

            var atlas = new Texture2D(atlasWidth, atlasHeight, format, true) {
                name = "atlas" + atlasIndex
            };

            // The area estimate ignores gaps left by tree splits, so packing can fail. The atlas
            // then grows one step and the slice is repacked. If growth would pass the limit, width
            // is clamped and the slice ends just before the failing texture, which moves to the
            // next atlas. If that texture was the slice's first, end falls below start and DoPack
            // throws.
            try {
	            rects = DoPack(atlas, textures, startIndex, endIndex);
            } catch (AtlasPackingException e) {
                ExtendSize(ref atlasWidth, ref atlasHeight, maxAtlasSize, false);
                if (atlasWidth > maxAtlasSize) {
                    atlasWidth = maxAtlasSize;
                    endIndex = e.Index - 1;
                }

                // A false result from Resize becomes AtlasSizeOverflowException; the following
                // DoPack builds a fresh tree and writes the whole slice again.
                if (!atlas.Resize(atlasWidth, atlasHeight)) {
                    throw new AtlasSizeOverflowException("Atlas resize failed.");
                }
                try {
                    rects = DoPack(atlas, textures, startIndex, endIndex);
                } catch (AtlasPackingException ex) {
                    ExtendSize(ref atlasWidth, ref atlasHeight, maxAtlasSize, false);
                    if (atlasWidth > maxAtlasSize) {
                        atlasWidth = maxAtlasSize;
                        endIndex = ex.Index - 1;
                    }

                    if (!atlas.Resize(atlasWidth, atlasHeight)) {
                        throw new AtlasSizeOverflowException("Atlas resize failed!");
                    }

                    // A third failure is not caught and leaves the method as
                    // AtlasPackingException.
                    rects = DoPack(atlas, textures, startIndex, endIndex);
                }
            }

            // Apply(true) uploads the pixels and rebuilds the mipmap chain the atlas was created
            // with.
            atlas.Apply(true);
            atlases.Add(atlas);
            atlasIndex++;
            // Packed rectangles are in pixels; dividing by the atlas size gives 0..1 values, for
            // example x 512 in a 2048-wide atlas becomes 0.25. Slices are consecutive and appended
            // in order, so atlasInfo[k] describes textures[k] after any sort.
            for (var j = 0; j < rects.Count; j++) {
                var info = new AtlasInfo {
                    Rect = new Rect(rects[j].x / atlas.width, rects[j].y / atlas.height, rects[j].width / atlas.width, rects[j].height / atlas.height),
                    AtlasIndex = atlases.Count - 1
                };
                atlasInfo.Add(info);
            }
            // The next pass starts right after the last texture placed.
            startIndex = endIndex + 1;
            endIndex = startIndex;
        }

        return atlases;
    }

    // Generates one atlas from specified textures, no resizing performed
    // "clearColor" assigns color of the background in the texture atlas, also works as border for batching
    public static Texture2D GenerateTextureAtlas(List<Texture2D> textures, out List<Rect> rects, Color clearColor,
        TextureFormat format = TextureFormat.ARGB32, int maxAtlasSize = 2048, int border_size = 0) {
        rects = null;

        // Node reads this shared gap when splitting, so placed textures are kept border_size
        // pixels apart, with clearColor showing between them.
        Node.border_size = border_size;

        if (textures == null || textures.Count == 0) {
            return null;
        }

        // A 1x1 placeholder; Resize below gives it its real size and fills it with clearColor.
        var atlas = new Texture2D(1, 1, format, false);

        textures.Sort(new TextureComparer());
        
        var commonSize = 0;
        var atlasWidth = 4;
        var atlasHeight = 4;

        foreach (var texture in textures) {
            commonSize += texture.width*texture.height;

            while (texture.width > atlasWidth) {
                atlasWidth <<= 1;
            }

            while (texture.height > atlasHeight) {
                atlasHeight <<= 1;
            }
        }

        if (atlasWidth > maxAtlasSize || atlasHeight > maxAtlasSize) {
            throw new AtlasSizeOverflowException("Atlas size more than : " + maxAtlasSize + ", " + atlasWidth + "x" + atlasHeight);
        }

        // Example: 64x64 and 32x32 textures start at 64x64, but 5120 pixels exceed 4096, so
        // ExtendSize makes it 128x64; passing the limit throws instead.
        while (commonSize > atlasWidth*atlasHeight) {
            ExtendSize(ref atlasWidth, ref atlasHeight, maxAtlasSize);
        }

        Resize(atlasWidth, atlasHeight, atlas, clearColor, true);

        // Each retry grows one step and refills the background, wiping pixels from the failed
        // attempt; a third failure propagates.
        try {
            rects = DoPack(atlas, textures, 0, textures.Count - 1);
        } catch (AtlasPackingException) {
            ExtendSize(ref atlasWidth, ref atlasHeight, maxAtlasSize);
            Resize(atlasWidth, atlasHeight, atlas, clearColor, true);
            try {
                rects = DoPack(atlas, textures, 0, textures.Count - 1);
            } catch (AtlasPackingException) {
                ExtendSize(ref atlasWidth, ref atlasHeight, maxAtlasSize);
                Resize(atlasWidth, atlasHeight, atlas, clearColor, true);
                rects = DoPack(atlas, textures, 0, textures.Count - 1);
            }
        }

        atlas.Apply();

        // Rectangles become 0..1 coordinates in place, in the order of the sorted textures list.
        for (var i = 0; i < rects.Count; i++) {
            rects[i] = new Rect(rects[i].x / atlas.width, rects[i].y/atlas.height, rects[i].width / atlas.width, rects[i].height / atlas.height);
        }

        return atlas;
    }

    /// <summary>
    /// Doubles the shorter side, width on ties, so 4x4 becomes 8x4 and then 8x8. With checkSize,
    /// only width is tested, and passing the limit throws AtlasSizeOverflowException.
    /// </summary>
    private static void ExtendSize(ref int width, ref int height, int maxAtlasSize, bool checkSize = true) {
        if (width <= height)
            width <<= 1;
        else
            height <<= 1;

        if (checkSize && width > maxAtlasSize) {
            throw new AtlasSizeOverflowException("Atlas size more than : " + maxAtlasSize + ", " + width + "x" + height);
        }
    }

    /// <summary>
    /// With clear set, every pixel is filled with background (converted to Color32) and uploaded
    /// without mipmaps; a failed resize throws.
    /// </summary>
    private static void Resize(int width, int height, Texture2D atlas, Color background, bool clear = false) {
        if (!atlas.Resize(width, height)) {
            throw new AtlasSizeOverflowException("Atlas resizing failed");
        }

        if (clear) {
            var colors = new Color32[width * height];

            for (var i = 0; i < width * height; i++) {
                colors[i] = background;
            }

            atlas.SetPixels32(colors);
            atlas.Apply(false);
        }
    }

    /// <summary>
    /// Packs textures[start..end] inclusive into a new tree spanning the whole atlas, so earlier
    /// attempts do not count. Each placed texture's pixels are copied to its node and its pixel
    /// rectangle is recorded in order. The first texture without room raises AtlasPackingException
    /// with its index; pixels written before it stay.
    /// </summary>
    private static List<Rect> DoPack(Texture2D atlas, List<Texture2D> textures, int start, int end) {
        if (start > end) {
            throw new Exception("start > end");
        }

        var rects = new List<Rect>(textures.Count);
        var root = new Node(new Rect(0, 0, atlas.width, atlas.height));

        for (var i = start; i < end + 1; i++) {
            var node = root.Insert(textures[i]);
            if (node != null) {
                atlas.SetPixels((int) node.Rect.x, (int) node.Rect.y, (int) node.Rect.width, (int) node.Rect.height,
                    textures[i].GetPixels());
                rects.Add(node.Rect);
            } else {
                throw new AtlasPackingException("Atlas packing failed!", i);
            }
        }

        return rects;
    }
}

public class AtlasSizeOverflowException : Exception {
    public AtlasSizeOverflowException(string message) : base(message) {}
}

/// <summary>
/// Index is the list position of the texture that found no room; GenerateTextureAtlases ends the
/// current atlas just before it.
/// </summary>
public class AtlasPackingException : Exception {
    public AtlasPackingException(string message, int index) : base(message) {
        Index = index;
    }

    public int Index { get; private set; }
}

/// <summary>
/// Pairs the atlas number with the texture's rectangle inside that atlas in 0..1 coordinates.
/// </summary>
[Serializable]
public class AtlasInfo {
    [SerializeField]
    private int _atlasIndex;
    [SerializeField]
    private Rect _rect;

    public int AtlasIndex {
        get {
            return _atlasIndex;
        }
        set {
            _atlasIndex = value;
        }
    }

    public Rect Rect {
        get {
            return _rect;
        }
        set {
            _rect = value;
        }
    }
}

/// <summary>
/// Node of a binary-tree packer: a leaf is free, holds one texture, or is locked; an inner node
/// splits its rectangle between two children.
/// </summary>
public class Node {
    /// <summary>
    /// Static, so it applies to every tree: the gap Insert leaves between a placed texture and the
    /// remaining space.
    /// </summary>
    public static int border_size = 0;

    private Node[] _childs;
    private Texture2D _texture;
    private bool _locked;
    private Rect _rect;

    public Node() {

    }

    public Node(Rect rect) {
        _rect = rect;
    }

    public Rect Rect {
        get {
            return _rect;
        }
    }

    /// <summary>
    /// Inner nodes try the first child, then the second. A free leaf with an exact fit takes the
    /// texture. A larger leaf splits along the side with more spare room and recurses into the
    /// first child, which matches one texture side. Example: a 256x256 leaf and a 64x32 texture
    /// give dw 192 and dh 224, so it splits into a 256x32 strip and a 256x224 rest. The strip then
    /// splits into 64x32, which takes the texture, and 192x32.
    /// </summary>
    public Node Insert(Texture2D texture) {
        if (_childs != null) {
            var newNode = _childs[0].Insert(texture);
            return newNode ?? _childs[1].Insert(texture);
        } else {
            if (_texture != null || _locked)
                return null;

            if (_rect.width < texture.width || _rect.height < texture.height)
                return null;

            // Найден лист!
            if (_rect.width == texture.width && _rect.height == texture.height) {
                _texture = texture;
                return this;
            }

            _childs = new Node[2];
            _childs[0] = new Node();
            _childs[1] = new Node();

            var dw = (int) _rect.width - texture.width;
            var dh = (int) _rect.height - texture.height;

            if (dw > dh) {
                _childs[0]._rect = new Rect(_rect.x, _rect.y, texture.width, _rect.height);
                _childs[1]._rect = new Rect(_rect.x + texture.width + border_size, _rect.y, _rect.width - texture.width - border_size,
                    _rect.height);
            } else {
                _childs[0]._rect = new Rect(_rect.x, _rect.y, _rect.width, texture.height);
                _childs[1]._rect = new Rect(_rect.x, _rect.y + texture.height + border_size, _rect.width,
                    _rect.height - texture.height - border_size);
            }

            return _childs[0].Insert(texture);
        }
    }

    /// <summary>
    /// Reserves a free region of lockRect's size the way Insert places a texture, but splits
    /// without border_size and marks the leaf locked so later inserts skip it; returns whether room
    /// was found.
    /// </summary>
    public bool Lock(Rect lockRect) {
        if (_childs != null) {
            if (_childs[0].Lock(lockRect))
                return true;
            return _childs[1].Lock(lockRect);
        }
        if (_texture != null || _locked)
            return false;

        if (_rect.width < lockRect.width || _rect.height < lockRect.height)
            return false;

        // Найден лист!
        if (_rect.width == lockRect.width && _rect.height == lockRect.height) {
            _locked = true;
            return true;
        }

        _childs = new Node[2];
        _childs[0] = new Node();
        _childs[1] = new Node();

        var dw = (int) _rect.width - (int) lockRect.width;
        var dh = (int) _rect.height - (int) lockRect.height;

        if (dw > dh) {
            _childs[0]._rect = new Rect(_rect.x, _rect.y, lockRect.width, _rect.height);
            _childs[1]._rect = new Rect(_rect.x + lockRect.width, _rect.y, _rect.width - lockRect.width,
                _rect.height);
        } else {
            _childs[0]._rect = new Rect(_rect.x, _rect.y, _rect.width, lockRect.height);
            _childs[1]._rect = new Rect(_rect.x, _rect.y + lockRect.height, _rect.width,
                _rect.height - lockRect.height);
        }

        return _childs[0].Lock(lockRect);
    }

    public override string ToString() {
        return "NODE : " + _texture.name + " " + _rect;
    }
}

/// <summary>
/// Orders by area, largest first: 64x64 against 32x32 gives -(4096-1024), a negative result, so the
/// 64x64 texture sorts first.
/// </summary>
public class TextureComparer : IComparer<Texture2D> {
    public int Compare(Texture2D x, Texture2D y) {
        return -(x.width * x.height - y.width * y.height);
    }
}
