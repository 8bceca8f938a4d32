using UnityEngine;
/// <summary>
/// Allows to quickly create a simple border for a Text in a 3dFont.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class FontOutliner: MonoBehaviour{
    /// <summary>
    /// The camera that will observe the Text. This should be the camera that
    /// draws this font in the screen.
    /// </summary>
    public Camera fontCamera;
    /// <summary>
    /// The color of the border.
    /// </summary>
    public Color color;
    /// <summary>
    /// If used with a FontFormatter it passes the desired outlinedText.
    /// </summary>
    public Transform textAsset;
    /// <summary>
    /// If checked it wont override the text in the outline.
    /// </summary>
    public bool smartUpdate;
    /// <summary>
    /// Quality of the border. High quality will give a better looking outline.
    /// At least 1, preferably 2
    /// </summary>
    public int quality = 1;
    /// <summary>
    /// How bold is the border, the higher the bolder.
    /// </summary>
    public float size = 2;
    /// <summary>
    /// Multiplies the amount of text used. Should be used with quality 1 to allow 
    /// higher quality with only 1/4 of the cost.
    /// </summary>
    public int density = 1;
    /// <summary>
    /// If followAlpha it will always use the alpha of the related font.
    /// </summary>
    public bool followAlpha = true;

    /// <summary>
    /// If layer is != -1, layer of the outline.
    /// </summary>
    public int layer = -1;
    
    //Automatic variables

    /// <summary>
    ///How the outline will be displaced.
    /// </summary>
    protected Vector2[] displacings;
    /// <summary>
    /// Displacements on screen coordinates of the outline
    /// </summary>
    protected Vector2[] screenDisplacement;
    /// <summary>
    /// Texts of the original TextMesh.
    /// </summary>
    protected TextMesh[] texts;
    /// <summary>
    /// TextMesh to copy from.
    /// </summary>
    protected TextMesh text;
    /// <summary>
    /// FontFormatter of the original Text(if any)
    /// </summary>
    protected FontFormatter formatter;
    /// <summary>
    /// Materials of the outlined.
    /// </summary>
    protected Material[] materials;
    /// <summary>
    /// Vector used to transform displacement from screen units to world units
    /// </summary>
    protected Vector3 displacementVector;
    /// <summary>
    /// Global bounds of the mesh
    /// </summary>
    protected Bounds? oldBounds;

    /// <summary>
    /// Setups the outline.
    /// </summary>
    void Start () {

        //Generate displacements in each direction with proper quality.
        displacings=new Vector2[4*quality*density];
        
        // One copy per direction per density step: quality * 4 directions, each with density
        // copies. For example, quality 2 and density 2 give 16 copies.
        texts = new TextMesh[4*quality*density];
        text = GetComponent<TextMesh>();

        int i = 0;

        for(int j=0;j<quality * 4;j++){
            // Angle step is 2π / (4 * quality). Quality 1 gives 0°, 90°, 180° and 270°; quality 2
            // adds the diagonals every 45°.
            float angle=Mathf.PI*j/(quality * 2);
            for(int k=1;k<=density;k++) {
                // The k-th copy in a direction sits at size / k screen pixels. With size 2 and
                // density 2, the radii are 2 and 1. Pixels become world units in LateUpdate.
                displacings[i] = size / k * new Vector2(Mathf.Cos (angle), Mathf.Sin (angle));
                // Every copy is cloned from textAsset, so textAsset must carry a TextMesh and a
                // Renderer.
                Transform newText = Instantiate(textAsset);
                newText.gameObject.layer = gameObject.layer;
                // Only a layer other than -1 overrides the layer copied from this object.
                if(layer != -1)
                    newText.gameObject.layer = layer;
                newText.parent = transform;
                texts[i]=newText.GetComponent<TextMesh>();
                ++i;
            }
        }

        // Materials are cached once. Renderer.material gives each copy its own instance, so colour
        // changes stay per copy.
        materials = new Material[texts.Length];
        for(int j=0; j<texts.Length; ++j)
            materials[j]=texts[j].GetComponent<Renderer>().material;
        formatter=GetComponent<FontFormatter>();
    }
    /// <summary>
    /// Updates the outline position and text color.
    /// </summary>
    void LateUpdate () {
        //Compute position of displacements
        Bounds bounds = GetComponent<Renderer>().bounds;
        // The world size of one pixel is recomputed only on the first frame or when the bounds
        // move or resize.
        if(oldBounds==null || oldBounds.Value != bounds) {
            //Obtain position of the text in screen units
            float zDepth = fontCamera.WorldToScreenPoint(
                GetComponent<Renderer>().bounds.center).z + 
                text.offsetZ;

            //Obtain units to shift the text
            Vector3 screenOrigin = new Vector3(1, 1, zDepth);
            // Screen points (1,1) and (0,0) at the text's depth differ by exactly one pixel on
            // each axis. Their world difference is the world size of a pixel.
            Vector3 screenBase = new Vector3(0, 0, zDepth);

            displacementVector = 
                fontCamera.ScreenToWorldPoint(screenOrigin) - 
                fontCamera.ScreenToWorldPoint(screenBase);
            // Save old bounds to avoid recalculate displacement in every frame;
            oldBounds = bounds;
        }
        //Move it
        for(int i=0;i<texts.Length;++i){
            //Copy text and its characteristics using smart update, if any.
            string txt;
            // When a FontFormatter is present, the outline shows its outlineText instead of the
            // raw TextMesh text.
            if(formatter)
                txt=formatter.outlineText;
            else
                txt=text.text;

            // Without smartUpdate, text, font settings and position are copied every frame. With
            // it, they are copied only when the text differs, so font changes alone are not picked
            // up.
            bool needUpdateText=!smartUpdate || texts[i].text != txt;

            if(needUpdateText) {
                texts[i].text=txt;
                texts[i].font=text.font;
                texts[i].fontSize=text.fontSize;
                texts[i].fontStyle=text.fontStyle;
                texts[i].alignment=text.alignment;
                texts[i].anchor=text.anchor;
                texts[i].characterSize=text.characterSize;
                texts[i].lineSpacing=text.lineSpacing;
                texts[i].tabSize=text.tabSize;
                texts[i].richText = text.richText;

                //Store its displacement
                Vector3 outDisplacement;
                // Pixel offset times world-per-pixel gives a local offset. z stays 0 so every copy
                // keeps the parent's plane.
                outDisplacement.x=displacings[i].x*displacementVector.x;
                outDisplacement.y=displacings[i].y*displacementVector.y;
                outDisplacement.z=0;
                texts[i].transform.localPosition=outDisplacement;
            }

            Material m=materials[i];
            // followAlpha rewrites every copy's colour each frame and also overwrites the alpha
            // stored in the color field.
            if(followAlpha) {
                color.a = GetComponent<Renderer>().material.color.a;
                m.color=color;
            }
            else if(needUpdateText)
                m.color=color;
        }
    }
}
