/*
 * Small GL helpers. setRT binds a render texture, or null for the screen, as both the graphics
 * target and the active texture. render draws one quad over the 0-1 orthographic viewport with the
 * material's first pass, with v running from 0 at the bottom to 1 at the top.
 */
using UnityEngine;

public class FullScreenRenderer {

    public static void setRT(RenderTexture rt) {
        Graphics.SetRenderTarget(rt);
        RenderTexture.active = rt;
    }
    
    public static void render(Material material) {
        float dx = 0.0f;
        float dy = 0.0f;

        float vTop = 1.0f;
        float vBottom = 0;

        GL.PushMatrix();
        GL.LoadOrtho();
        material.SetPass(0);
        GL.Begin(GL.QUADS);

        GL.TexCoord2(0, vBottom);
        GL.Vertex3(0 - dx, 0 + dy, 0);

        GL.TexCoord2(0, vTop);
        GL.Vertex3(0 - dx, 1 + dy, 0);

        GL.TexCoord2(1, vTop);
        GL.Vertex3(1 - dx, 1 + dy, 0);

        GL.TexCoord2(1, vBottom);
        GL.Vertex3(1 - dx, 0 + dy, 0);

        GL.End();
        GL.PopMatrix();
    }
}
