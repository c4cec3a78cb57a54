using UnityEngine;

/** lines should be divide by fractions, an originate from right border, and disappear on left graph borders. */
public struct PlotAsTexture {
	/// <summary>
	/// Number of valid entries in framePixels; Add must not be called more than maxPixelsPerFrame
	/// times between nextFrame calls or the array overflows.
	/// </summary>
	int pixelsToClear; // count of pixels in framePixels that needed to clear on next frame as used.
	int[] framePixels; // [pixelsToClear] true in structure indices, pixels that will be clear after current frame started
	public int w, h;   // width and height of overall plot graphic 
	Color[] column;    // pixels column for pattern whole texture update
	Color clear;
	public Texture2D graphic; // graphic itself, has width, height size and all colors 
	public int frame, offset, height;  // frame - index binds position of drawing "point", offset - height of one plot, height - height/2. Fractioning present in original code of plotter

	// specify sizes of plot as a texture, must be power of 2 sizes, graphs will be arranged by offset
	// subPlots specify number of fractioning
	// maxPixelsPerFrame specify one texture pixel after framed by another, old lines clears instantly
	public PlotAsTexture(int _w, int _h, int subPlots, int maxPixelsPerFrame) {
		w = _w;
		h = _h;
		graphic = new Texture2D(w, h);
		// With h = 128 and subPlots = 4, each plot band is 32 pixels tall and its midline sits 16
		// pixels up.
		offset = h / subPlots;
		height = offset / 2;
		frame = 0;

		clear = new Color(1f, 1f, 1f, 0.5f); // any but transparent
		Color green = new Color(0f, 1f, 0f, 1f); 
		// Two colors per row: even slots hold the point layer, odd slots hold a green column, so
		// SetPixels with width 2 writes both texture columns at once.
		column = new Color[h*2];
		for (int q = 0; q < h; q++) {
			column[q*2] = clear;
			column[q*2+1] = green;
		}
		framePixels = new int[maxPixelsPerFrame];
		pixelsToClear = 0;
	}
	
	// add pixel at y with color
	public void Add(int y, Color p) {
		// Clamps into the texture and maps row y to its even slot, so y = 5 writes column[10].
		y = Mathf.Clamp(y, 0, h-1) * 2;
		column[y] = p;
		framePixels[pixelsToClear++] = y;
	}

	// take from Add calls as buffer, draw, switch to next plot pixel indexer
	public void nextFrame() {
		// Writes columns frame and frame+1 together; the modulo by w - 1 keeps frame+1 inside the
		// texture.
		graphic.SetPixels(frame,0,2,h, column);
		while (pixelsToClear > 0) {
			// Restores only the slots set this frame, so the buffer is blank for the next frame
			// without a full pass.
			column[framePixels[--pixelsToClear]] = clear;
		}
		frame = (frame + 1) % (w - 1);
	}
}
