/*
 * Builds a white sprite that fills the screen width and the space above the bottom reserve of
 * banner and colour bar. It then tells the stamp wastebasket where that reserve ends.
 */
using UnityEngine;

public class CanvasBackground : MonoBehaviour
{
	private SpriteRenderer myRenderer;
	private Texture2D whiteBackgroundTexture;
	private Sprite whiteBacgroundSprite;
    private Color32[] colors;

    public float bottomPercentageFree;

    public StampWastebasket stampWastebasket;

	void Awake()
	{
        // Converts the banner share back to pixels, then adds a percentage of the remaining
        // height. Example: screen height 1280 and banner value 90 give 115; with
        // bottomPercentageFree 20, (1280−115)×0.2 = 233, so the reserve is 348 and the texture is
        // 932 high.
        int bannerHeight = Mathf.RoundToInt(AdvertisingManager.instance.GetBannerHeight() / 1000f * Screen.height);
        int spaceForColorBar = bannerHeight + Mathf.RoundToInt((Screen.height - bannerHeight) * bottomPercentageFree / 100);
        int totalHeight = Screen.height - spaceForColorBar;

        gameObject.transform.position = new Vector3(0, spaceForColorBar, 0);

        gameObject.renderer.sortingLayerID = 0;

        myRenderer = gameObject.GetComponent<SpriteRenderer>();
        whiteBackgroundTexture = new Texture2D(Screen.width, totalHeight, TextureFormat.RGB24, false);
        // Pivot at bottom-left and one pixel per unit, so with the one-pixel-per-unit camera the
        // sprite starts at the reserve's top edge and covers whole pixels.
        whiteBacgroundSprite = Sprite.Create(whiteBackgroundTexture, new Rect(0, 0, whiteBackgroundTexture.width, whiteBackgroundTexture.height), new Vector2(0, 0), 1);



        colors = whiteBackgroundTexture.GetPixels32();



        //Fill background
        for(int i = 0; i < colors.Length; i++) {
            colors[i] = Color.white;
        }
        whiteBackgroundTexture.SetPixels32(colors);
        whiteBackgroundTexture.Apply();
        myRenderer.sprite = whiteBacgroundSprite;

        // The wastebasket receives the reserve height and banner height in pixels.
        stampWastebasket.InitWasteBasketBackground(spaceForColorBar, bannerHeight);
	}

	void Update()
	{
	
	}
	
	public void FillCanvasWithColor(Color fillColor)
	{
		myRenderer.sprite = whiteBacgroundSprite;
	}
	
	public void setCanvasToWhite()
	{
		myRenderer.sprite = whiteBacgroundSprite;
	}
}
